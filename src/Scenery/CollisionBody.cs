/*
 * Plain serializable physics-body record with sequential layout and no behavior; each setting is a
 * separate public field, and no code here keeps them consistent with each other.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class CollisionBody
    {
        public BoundingSphere Bounds;
        public ushort GroupId;
        public ushort MaskBits;
        public ushort Priority;
        public ushort LayerMask;
        public ushort Flags;
        public Vector3 Offset;
        public bool IsStatic;
        public bool IsTrigger;
        public bool IsSolid;
        public bool HasGravity;
        public bool CanRotate;
        public bool IsHidden;
        public bool IsEnabled;
        public bool IsDirty;
        public ushort Material;
        public ushort Shape;
        public ushort Mode;
        public ushort Index;
        /// <summary>
        /// Order is the only signed 16-bit field here, so it can hold -32768 to 32767.
        /// </summary>
        public short Order;
        public float Mass;
        public float Friction;
        public float Bounce;
        public float Drag;
        public float Density;
    }
}
