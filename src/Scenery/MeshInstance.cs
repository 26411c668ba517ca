/*
 * Plain serializable record placing one named model in the world; WorldMatrix and Bounds are
 * stored as given, not computed here from Position or Scale.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class MeshInstance
    {
        public Vector3 Position;
        public ushort MaterialId;
        public bool IsVisible;
        public string ModelName;
        public Matrix WorldMatrix;
        public float Scale;
        public BoundingSphere Bounds;
    }
}
