/*
 * Plain waypoint record with sequential layout: a position and an int index.
 */
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class Waypoint
    {
        public Microsoft.Xna.Framework.Vector3 Position;
        public int Index;
    }
}
