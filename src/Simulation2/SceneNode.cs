/*
 * Holds a node's stage, priority and shape numbers, prefix, suffix and sprite strings, two flags,
 * amplitude, frequency and phase, direction and anchor vectors, a local and a global matrix, and
 * an order value.
 */
namespace Simulation2
{
    using Microsoft.Xna.Framework;

    internal class SceneNode
    {
        public int Stage;

        public int Priority;

        public int Shape;

        public string Prefix;

        public string Suffix;

        public string Sprite;

        public bool IsFlipped;

        public bool IsTransparent;

        public float Amplitude;

        public float Frequency;

        public float Phase;

        public Vector3 Direction;

        public Vector3 Anchor;

        public Matrix LocalMatrix;

        public Matrix GlobalMatrix;

        public ushort Order;
    }
}
