/*
 * Plain serializable record for a culling volume with sequential layout; Matrix and Bounds are
 * stored as given, not derived here from Center, Near, Far, Width or Height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class CullSpace
    {
        public Vector3 Center;
        public Matrix Matrix;
        public float Near;
        public bool IsOrtho;
        public bool IsEnabled;
        public float Far;
        public ushort Width;
        public ushort Height;
        public ushort Mode;
        public BoundingSphere Bounds;
    }
}
