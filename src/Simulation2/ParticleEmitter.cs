/*
 * Field-only record for an emitter: origin, extent, pivot and normal vectors, texture and effect
 * names, lifetime, size, spread and gravity, image adjustment values, and a capacity with an
 * emitted count.
 */
namespace Simulation2
{
    using System;
    using Microsoft.Xna.Framework;

    internal class ParticleEmitter
    {
        public int Index;

        public Vector3 Origin;

        public Vector3 Extent;

        public Vector3 Pivot;

        public Vector3 Normal;

        public float Lifetime;

        public string Texture;

        public string Effect;

        public float Intensity;

        public Vector2 Size;

        public float Spread;

        public float Gravity;

        public int Capacity;

        public int Emitted;

        public float Alpha;

        public float Brightness;

        public float Contrast;

        public float Saturation;

        public Vector3 Tint;

        public int Frame;

        /// <summary>
        /// As a class field, the array reference stays null until a caller assigns one.
        /// </summary>
        public int[] Sequence;
    }
}
