/*
 * Public-field record for one placed mesh: index and name, location, rotation and placement
 * matrix, size and range values, a timer with a sequence index, raw uint flags and several
 * booleans. It has no methods, so each field keeps its type default until set.
 */
namespace Simulation2
{
    using System;
    using Microsoft.Xna.Framework;

    internal class MeshInstance
    {
        public int Index;

        public string Name;

        public Vector3 Location;

        public Vector3 Rotation;

        public uint Flags;

        public float Width;

        public float Height;

        public int Zone;

        public bool IsActive;

        public float Depth;

        public float Range;

        public bool IsLooping;

        public float Timer;

        public int SequenceIndex;

        public Matrix Placement;

        public bool IsVisible;

        public bool IsCollidable;

        public bool IsStatic;

        public bool IsSelected;
    }
}
