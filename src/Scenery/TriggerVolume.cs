/*
 * Plain serializable trigger record with sequential layout; every integer field is unsigned
 * 16-bit, so Extents holds only whole numbers from 0 to 65535.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class TriggerVolume
    {
        public ushort Extents;
        public Vector3 Center;
        public ushort EnterEvent;
        public ushort ExitEvent;
        public ushort Group;
        public ushort Mask;
        public ushort Filter;
        public ushort Priority;
        public ushort Tag;
        public bool IsOneShot;
        public bool IsArmed;
    }
}
