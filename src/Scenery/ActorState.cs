/*
 * Plain data holder for one actor with no behavior; fields keep their declared order for
 * marshaling, and the class is marked serializable.
 */
using Microsoft.Xna.Framework;
using System;
using System.Runtime.InteropServices;

namespace Scenery
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class ActorState
    {
        /// <summary>
        /// Unsigned 16-bit, so it holds only 0 to 65535.
        /// </summary>
        public ushort Health;
        public Vector3 Heading;
        public Vector3 Target;
        public string Name;
        public int State;
        public string Animation;
        public int Frame;
        public int Team;
        public Vector3 Destination;
        public Vector3 Facing;
        public bool IsAlive;
        public BoundingSphere Hitbox;
    }
}
