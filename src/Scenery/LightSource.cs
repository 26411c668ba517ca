/*
 * Plain light record with sequential layout; Color is a Vector3, and no code here clamps Intensity
 * or Range or orders InnerAngle against OuterAngle.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class LightSource
    {
        public Microsoft.Xna.Framework.Vector3 Color;
        public float Intensity;
        public float Range;
        public float InnerAngle;
        public float OuterAngle;
        public int Kind;
        public int Shadows;
        public int Priority;
        public bool IsEnabled;
        public bool IsStatic;
    }
}
