/*
 * Plain node data with no behavior; Radius and Extent are separate fields, and nothing here keeps
 * them in step.
 */
using Microsoft.Xna.Framework;

namespace Scenery
{
    internal class SceneNode
    {
        public Matrix Pose;
        public Vector3 Velocity;
        public string Tag;
        public ushort Layer;
        public float Weight;
        public BoundingSphere Extent;
        public float Radius;
    }
}
