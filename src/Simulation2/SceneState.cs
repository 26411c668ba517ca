/*
 * Mutable container for one scene object's values: position, size and scale with their offsets,
 * two matrices, motion limits, angles, timing and progress, and lane and segment indices.
 */
using Microsoft.Xna.Framework;

namespace Simulation2
{
    class SceneState
    {
        public Vector3 Origin;
        public Vector3 OriginOffset;
        public Vector3 Size;
        public Vector3 SizeOffset;
        public Vector3 Scale;
        public Vector3 ScaleOffset;
        /// <summary>
        /// Both matrices start as all-zero matrices, not Matrix.Identity, because the constructor
        /// sets nothing.
        /// </summary>
        public Matrix PrimaryMatrix;
        public Matrix SecondaryMatrix;
        public float MaxSpeed;
        public float Acceleration;
        public float Braking;
        public bool IsActive;
        public float Heading;
        public float Elevation;
        public float Distance;
        public float Duration;
        public float DurationLeft;
        public float Progress;
        public float ProgressRate;
        public float Threshold;
        public float ThresholdScale;
        public float Weight;

        public ushort LaneIndex;
        public ushort SegmentIndex;
        public bool IsBlocked;

        public SceneState()
        {
        }
    }
}
