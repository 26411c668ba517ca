/*
 * Plain sprite record with sequential layout; LocalMatrix and WorldMatrix are stored as given, and
 * nothing here recomputes either from Position, Rotation, Width, Height or Depth.
 */
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class SpriteInfo
    {
        public ushort Sheet;
        public string Path;
        public Microsoft.Xna.Framework.Vector3 Position;
        public float Rotation;
        public float Width;
        public float Height;
        public float Depth;
        public Microsoft.Xna.Framework.Matrix LocalMatrix;
        public Microsoft.Xna.Framework.Matrix WorldMatrix;
        public bool IsVisible;
    }
}
