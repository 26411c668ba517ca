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
    }
}
