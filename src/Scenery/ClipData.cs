/*
 * Plain mutable record with no behaviour, holding a named clip's playback settings with frame,
 * event and sound fields.
 */
namespace Scenery
{
    class ClipData
    {
        /// <summary>
        /// Being a ushort, Frame ranges 0 through 65535.
        /// </summary>
        public ushort Frame;

        public string Event;

        public string Sound;

        public string ClipName;

        public int Repeat;

        public float Speed;

        public float Blend;

        public int Priority;

        public bool Paused;

        public bool Loop;

        public bool Reverse;

        public int Start;

        public float Time;

        public bool Enabled;
    }
}
