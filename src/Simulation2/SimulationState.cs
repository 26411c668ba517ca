/*
 * Holds display and animation flags for one moving object, and Walk advances it by one time step.
 */
using System;
using Microsoft.Xna.Framework;

namespace Simulation2
{
    class SimulationState
    {
        public bool IsVisible;
        public bool WasVisible;
        public bool IsLit;
        public bool WasLit;
        public bool IsEnabled;
        public int FrameCount;
        public Vector3 LastPosition;
        public float OffsetX;
        public float OffsetY;
        public float OffsetZ;
        public int StartIndex;
        public int EndIndex;
        public float Opacity;
        public bool IsSelected;
        public int RowCount;
        public int ColumnCount;
        public bool IsFrozen;
        public float Pitch;
        public int ColorIndex;
        public int LayerIndex;
        public float Volume;
        public bool IsLooping;

        public void Walk(float speed, float elapsed, Scenery.TerrainMap terrain, float heightOffset)
        {
            // Volume sweeps between −0.6·speed and +0.6·speed at 1.65·speed per second, and
            // IsLooping flips at each bound. For speed 2 the bounds are ±1.2 and the rate is 3.3,
            // so one sweep takes about 0.73 s.
            if (IsLooping)
            {
                Volume += speed * 1.65f * elapsed;
                if (Volume > speed * 0.6f)
                {
                    IsLooping = false;
                }
            }
            else
            {
                Volume -= speed * 1.65f * elapsed;
                if (Volume < -speed * 0.6f)
                {
                    IsLooping = true;
                }
            }
            // OffsetY eases toward OffsetZ at twice the wrapped difference per second and snaps to
            // it once the gap is under 0.03.
            float turn = GeometryUtil.WrapAngleDifference(OffsetY, OffsetZ, false);
            if (Math.Abs(turn) < 0.03f)
            {
                OffsetY = OffsetZ;
            }
            else
            {
                OffsetY -= turn * 2f * elapsed;
            }
            // The move follows the target heading OffsetZ, not the eased OffsetY, over
            // speed·elapsed.
            LastPosition = GeometryUtil.MoveAlongHeading(LastPosition, OffsetZ, speed * elapsed);
            // Y is replaced by the terrain height plus heightOffset, so the object follows the
            // ground.
            LastPosition.Y = terrain.GetHeightAt(LastPosition, true) + heightOffset;
            Pitch -= speed * elapsed;
        }
    }
}
