/*
 * Holds a view matrix together with a channel, a source name and four float values for gain,
 * delay, attack and release.
 */
namespace Simulation2
{
    using Microsoft.Xna.Framework;

    internal class MeshTransform
    {
        public Matrix View;

        public ushort Channel;

        public string Source;

        public float Gain;

        public float Delay;

        public float Attack;

        public float Release;
    }
}
