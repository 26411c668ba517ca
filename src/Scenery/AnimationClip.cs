/*
 * Plain data for one animation clip, with public fields, no behavior and no layout attributes;
 * nothing here checks that FirstFrame stays at or below LastFrame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Scenery
{
    internal class AnimationClip
    {
        public int Duration;
        public bool IsLooped;
        public float Rate;
        public bool Reverse;
        public Vector3 RootMotion;
        public int FirstFrame;
        public string ClipName;
        public int LastFrame;
        public bool IsPlaying;
        public int Repeats;
        public Vector3 Offset;
        public float Blend;
        public int Tracks;
    }
}
