/*
 * Plain serializable data for a set of bones with sequential layout; Count is stored apart from
 * BoneIndices and is not derived from the array's length.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class BoneSet
    {
        public ushort Skeleton;
        public int[] BoneIndices;
        public float Weight;
        public Vector3 Offset;
        public float Threshold;
        public int Count;
        public Vector3 Scale;
        public float Blend;
        public bool IsBlended;
    }
}
