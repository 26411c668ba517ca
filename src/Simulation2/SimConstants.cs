/*
 * Shared numeric settings for the simulation: unit conversions, grid and map sizes, motion tuning,
 * view distances, the config file name and buffer sizes.
 */
using Microsoft.Xna.Framework;

namespace Simulation2
{
    class SimConstants
    {
        /// <summary>
        /// Pi is cut to four decimals, while QuarterPi holds the float value of π/4, so Pi / 4 is
        /// slightly smaller than QuarterPi.
        /// </summary>
        public const float Pi = 3.1415f;
        public const float InchesPerMeter = 39.36f;
        public const float SpeedUnitsPerKmh = 11.1749f;
        public const ushort GridWidth = 240;
        public const ushort GridHeight = 180;
        public const ushort GridDepth = 30;
        public const ushort MapWidth = 600;
        public const ushort FrameRate = 60;
        public const ushort MapHeight = 1200;
        public const float ScaleFactor = 3f;
        /// <summary>
        /// TrackLength is 5.5 × InchesPerMeter and TrackWidth is 0.3 × InchesPerMeter.
        /// </summary>
        public const float TrackLength = 216.48001f;
        public const float TrackWidth = 11.808001f;
        /// <summary>
        /// MapSizeInches is 1500 × InchesPerMeter and MapTileInches is 200 × InchesPerMeter.
        /// </summary>
        public const float MapSizeInches = 59040f;
        public const float MapTileInches = 7872f;
        public const float SpeedConversion = 1.0573f;
        public const float Damping = 0.9f;
        public const float QuarterPi = 0.7853982f;
        public const float Friction = 0.4f;
        public const float Gravity = 1.5f;
        public const float SpeedCap = 35f;

        public const float UnitScale = 1f;
        public const int LaneCount = 4;
        public const float ViewDistance = 15000f,
            ViewHeight = 15000f,
            ViewRange = 15000f,
            ViewLimit = 15000f;
        public const float MaxAngle = 157f;

        public const string ConfigFileName = "konf.txt";

        /// <summary>
        /// readonly fixes only the reference, so the three elements can still be changed at run
        /// time.
        /// </summary>
        public static readonly float[] GainTable = new[] { 49f, 3f, .25f };

        /// <summary>
        /// Static and not readonly, so any code can reassign it; each component is 5E7.
        /// </summary>
        public static Vector3 InfiniteBounds = new Vector3(5E7f);

        /// <summary>
        /// These sizes are mutable static fields, not constants.
        /// </summary>
        public static int BufferSizeLarge = 1024;
        public static int BufferSizeMedium = 512;
        public static int BufferSizeSmall = 256;
    }
}
