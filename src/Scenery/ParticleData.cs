/*
 * Plain particle-effect record with sequential layout and no behavior; Frames is stored apart from
 * Rows and Columns and is not computed from them.
 */
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class ParticleData
    {
        public uint Lifetime;
        public string TextureName;
        public ushort Frames;
        public string EffectName;
        public ushort Rows;
        public ushort Columns;
        public bool IsLooping;
        public float Speed;
        public Microsoft.Xna.Framework.Vector3 Gravity;
        public Microsoft.Xna.Framework.Vector3 Spread;
        public float Fade;
        public bool IsActive;
    }
}
