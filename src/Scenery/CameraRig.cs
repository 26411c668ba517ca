/*
 * Plain camera data with sequential layout; Projection is stored as given, not computed here from
 * Fov, Near or Viewport.
 */
using Microsoft.Xna.Framework;
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class CameraRig
    {
        public string Name;
        public Vector3 Position;
        public float Fov;
        public int Mode;
        public Matrix Projection;
        public Vector2 Viewport;
        public float Near;
        public ushort Priority;
    }
}
