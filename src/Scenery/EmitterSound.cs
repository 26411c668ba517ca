/*
 * Plain record pairing a sound instance with position, volume, pitch, range and transform; nothing
 * here creates, plays or disposes the instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class EmitterSound
    {
        public Vector3 Position;
        public float Volume;
        public float Pitch;
        public float Range;
        public SoundEffectInstance Instance;
        public Matrix Transform;
    }
}
