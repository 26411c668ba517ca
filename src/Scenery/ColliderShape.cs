/*
 * Plain collider record with sequential layout: an id, a bounding sphere, a signed kind and
 * unsigned flags.
 */
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class ColliderShape
    {
        public ushort Id;
        public Microsoft.Xna.Framework.BoundingSphere Bounds;
        public short Kind;
        public ushort Flags;
    }
}
