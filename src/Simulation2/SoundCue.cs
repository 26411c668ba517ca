/*
 * Plain record of a cue name and path, with tier, level, slot, group and volume values.
 */
namespace Simulation2
{
    internal class SoundCue
    {
        public int Tier;

        public int Level;

        public string Name;

        public string Path;

        public ushort Slot;

        public ushort Group;

        public float Volume;
    }
}
