/*
 * Pairs a sound instance with a position and priority; nothing here plays or disposes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Scenery
{
    internal class SoundPlayer
    {
        public SoundEffectInstance Instance;

        public Vector3 Position;

        public ushort Priority;
    }
}
