/*
 * Exception carrying only a message, thrown to stop an update step.
 */
using System;

namespace JniorUpdateLibrary.LoaderTypes
{
    class UpdateFailedException : Exception
    {
        public UpdateFailedException(string message)
            : base(message)
        {
        }
    }
}
