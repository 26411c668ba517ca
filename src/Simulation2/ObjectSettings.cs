/*
 * Plain settings record for an object: position and offset vectors, speed, acceleration and drag,
 * texture and mesh indices, short rotation and elevation, scale, opacity, priority and visibility
 * flags, with no methods.
 */
namespace Simulation2
{
    using Microsoft.Xna.Framework;

    internal class ObjectSettings
    {
        public Vector3 Position;

        public float MaxSpeed;

        public float Acceleration;

        public float Drag;

        public bool IsVisible;

        public bool IsSolid;

        public bool IsEnabled;

        public ushort TextureIndex;

        public ushort MeshIndex;

        public bool IsAnimated;

        public short Rotation;

        public short Elevation;

        public float Scale;

        public Vector3 Offset;

        public bool IsHidden;

        public float Opacity;

        public int Priority;
    }
}
