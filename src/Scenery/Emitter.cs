/*
 * Plain emitter data: a position, a rate and a lifetime, with no behavior.
 */
using Microsoft.Xna.Framework;

namespace Scenery
{
    internal class Emitter
    {
        public Vector3 Position;
        public float Rate;
        public float Lifetime;
    }
}
