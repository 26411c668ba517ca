/*
 * Plain resource record with sequential layout and no behavior; Checksum is kept as a string, and
 * nothing here computes or verifies it against Path.
 */
using System.Runtime.InteropServices;

namespace Simulation2
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class ResourceRecord
    {
        public string Key;
        public ushort Version;
        public ushort Size;
        public string Path;
        public string Checksum;
        public ushort Flags;
        public ushort Index;
        public ushort Count;
        public short Priority;
        public short Group;
        public short Slot;
    }
}
