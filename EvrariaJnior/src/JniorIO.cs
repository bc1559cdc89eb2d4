/*
 * One input or output as the monitor packets carry it; JniorConnection reads the public fields in
 * order. An input slot is 8 bytes (state, flags, a reserved word and a usage counter), an output
 * slot is its state byte. The expansion modules' channels use the same layout.
 */
using System;

namespace Evraria.Jnior
{
    public class JniorInputs
    {
        public byte State;
        public byte Flags;
        public Int16 Reserved;
        public Int32 Counter;
    }

    public class JniorOutputs
    {
        public byte State;
    }

    public class ExternalJniorInputs : JniorInputs
    {
    }

    public class ExternalJniorOutputs : JniorOutputs
    {
    }
}
