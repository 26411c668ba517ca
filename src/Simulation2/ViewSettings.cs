/*
 * Settings record with kind, shape, side and segment counts, an identifier, scale, centre, world
 * matrix, elevation and slot.
 */
namespace Simulation2
{
    using Microsoft.Xna.Framework;

    internal class ViewSettings
    {
        public ushort Kind;

        public int ShapeCount;

        public int Sides;

        public int Segments;

        public string Identifier;

        public Vector2 Scale;

        public Vector3 Center;

        public Matrix World;

        public float Elevation;

        public int Slot;

        /// <summary>
        /// The explicit false is the same as the bool default.
        /// </summary>
        public bool IsEnabled = false;
    }
}
