/*
 * Plain save record with sequential layout; X and Y are signed 16-bit, holding -32768 to 32767,
 * while Id, Kind and Version are unsigned 16-bit.
 */
using Microsoft.Xna.Framework;
using System.Runtime.InteropServices;

namespace Simulation2
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class SaveRecord
    {
        public ushort Id;
        public ushort Kind;
        public ushort Version;
        public short X;
        public short Y;
        public string Name;
        public string Title;
        public string Description;
        public string Owner;
        public BoundingSphere Bounds;
    }
}
