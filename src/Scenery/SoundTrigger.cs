/*
 * Plain trigger data: a position, an int trigger, and one-shot and playing flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Scenery
{
    internal class SoundTrigger
    {
        public Vector3 Position;

        public int Trigger;

        public bool IsOneShot;

        public bool IsPlaying;
    }
}
