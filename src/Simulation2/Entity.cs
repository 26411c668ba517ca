/*
 * Plain entity record with sequential layout; Offset is the only signed 16-bit field, and
 * Transform and Origin are stored as given.
 */
using Microsoft.Xna.Framework;
using System.Runtime.InteropServices;

namespace Simulation2
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class Entity
    {
        public ushort Flags;
        public short Offset;
        public ushort Kind;
        public ushort Count;
        public ushort Owner;
        public ushort Slot;
        public Matrix Transform;
        public Vector3 Origin;
        public float Mass;
    }
}
