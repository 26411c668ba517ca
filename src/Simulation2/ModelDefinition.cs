/*
 * Carries one model's identifier, lock flag, title, description, category and tag, its bounds as
 * min and max corners, and a transform matrix. It also stores velocities and a set of float
 * physical values such as mass, friction and damping. There is no logic, and fields start at their
 * type defaults.
 */
namespace Simulation2
{
    using Microsoft.Xna.Framework;

    internal class ModelDefinition
    {
        public uint Id;

        public bool IsLocked;

        public string Title;

        public string Description;

        public string Category;

        public Vector3 MinBounds;

        public Vector3 MaxBounds;

        public Matrix Transform;

        public float Elasticity;

        public float Friction;

        public string Tag;

        public float Weight;

        public ushort Layer;

        public Vector3 Velocity;

        public Vector3 AngularVelocity;

        public float Damping;

        public float Threshold;

        public float Pressure;

        public float Depth;

        public float Mass;

        public float Thickness;

        public bool IsVisibleInEditor;

        public bool IsSelectable;
    }
}
