/*
 * Small record of ushort code, index and order values, two booleans, a note string and a byte
 * status.
 */
namespace Simulation2
{
    using System;

    internal class RenderFlags
    {
        public ushort Code;

        public ushort Index;

        public bool IsFixed;

        public ushort Order;

        public bool IsHidden;

        public string Note;

        public byte Status;
    }
}
