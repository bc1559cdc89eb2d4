/*
 * The event that reports an error of a transfer; a handler may replace the exception with one that
 * explains it better.
 */
using System;

namespace Evraria
{
    public delegate void ExceptionHandler(object sender, ExceptionEventArgs args);

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; set; }
    }
}
