/*
 * Collects static helpers that the simulation uses for math, formatting, parsing, graphics and
 * storage, all built on the XNA framework types. Directions follow one convention: a heading in
 * degrees where 0 moves toward -Z and 90 toward -X. ComputeBearing, MoveAlongHeading and
 * IntersectOffsetLines all follow that convention, so they agree with each other. Text results are
 * built from Resources.StringTable entries, and parsers use Convert, so bad input surfaces as the
 * usual FormatException or OverflowException. The only shared mutable state is SharedRandom, which
 * stays null until InitializeRandom runs; FindPath keeps its own A* state in the nested PathState,
 * PriorityQueue and PathNode types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using JalnoNex;

namespace Simulation2
{
    internal class GeometryUtil
    {
        /// <summary>
        /// Public generator shared by all callers. It stays null until InitializeRandom is called,
        /// so any use before that throws NullReferenceException.
        /// </summary>
        public static Random SharedRandom;

        /// <summary>
        /// Replaces SharedRandom with a new Random on every call, so code still holding the old
        /// instance keeps drawing from its own separate sequence.
        /// </summary>
        internal static void InitializeRandom()
        {
            SharedRandom = new Random();
        }

        // Creates a float value that's between 0 and 1
        public static float AddClampedUnit(float value, float delta)
        {
            // The delta is added before clamping, so an input already outside 0..1 is pulled back
            // into range even with a zero delta; 0.9 + 0.3 gives 1.2 and returns 1.
            value += delta;
            return MathHelper.Clamp(value, 0f, 1f);
        }

        // Creates a float value that's between -1 and 1
        public static float AddClampedSigned(float value, float delta)
        {
            // Same order as AddClampedUnit but with the range -1..1: -0.8 + -0.5 gives -1.3 and
            // returns -1.
            value += delta;
            return MathHelper.Clamp(value, -1f, 1f);
        }

        /// <summary>
        /// Values strictly between -10 and 10 get the Text404 string in front of their default
        /// float text, and anything else is returned as plain text. Fractions are kept, so 7.5
        /// keeps its decimals after the prefix.
        /// </summary>
        internal static string FormatPaddedNumber(float value)
        {
            if (value < 10f && value > -10f)
                return Resources.StringTable.Text404() + value;
            else
                return Convert.ToString(value);
        }

        /// <summary>
        /// Splits a signed count of seconds into whole minutes (time.Y) and leftover seconds
        /// (time.Z) by repeated subtraction. It then joins sign, minutes, Text405 and seconds,
        /// padding both numbers with FormatPaddedNumber. For 125 the first loop runs twice, leaving
        /// Y = 2 and Z = 5, and the sign is Text249. For -125 the second loop runs twice, leaving Y
        /// = 2 and Z = -5, which is flipped to 5 and shown after NegativePrefix.
        /// </summary>
        internal static string FormatSecondsAsClock(int seconds)
        {
            var sign = Resources.StringTable.Text48();
            var clock = Resources.StringTable.Text48();
            Vector3 time = new Vector3(0);

            time.Z = seconds;
            time.Y = 0;
            if (seconds > 0)
            {
                // Counts down a copy of seconds in steps of 60 while time.Z drops by the same
                // amount, so Z ends as the remainder below 60.
                for (var remaining = seconds; !(remaining < 60); remaining -= 60)
                {
                    time.Y++;
                    time.Z -= 60;
                }

                sign = Resources.StringTable.Text249();
            }
            else
            {
                // Runs for any input that is not positive and mirrors the loop above, moving
                // time.Z up by 60 each pass so it ends between -59 and 0.
                for (var remaining = seconds; !(remaining > -60); remaining += 60)
                {
                    time.Y++;
                    time.Z += 60;
                }

                sign = Resources.StringTable.NegativePrefix();
            }

            // The remainder is made positive here because the sign is already held separately in
            // sign.
            if (time.Z < 0)
                time.Z *= -1;
            clock = FormatPaddedNumber(time.Y) + Resources.StringTable.Text405() + FormatPaddedNumber(time.Z);

            // RemoveChar drops every '-' from the clock text before the sign is put in front, so
            // the only sign shown is the one chosen above.
            return sign + RemoveChar(clock, '-');
        }

        /// <summary>
        /// Treats the vector as hours (X), minutes (Y) and seconds (Z) and adds seconds. Whole
        /// minutes carry into Y, whole hours into X, and whole days are dropped from X. Example:
        /// (23, 59, 50) plus 15 gives Z = 65, then (23, 60, 5), then (24, 0, 5), then (0, 0, 5).
        /// Carries only happen upward, so a result with Z below zero is returned as it is.
        /// </summary>
        internal static Vector3 AddTimeOffset(Vector3 time, int seconds)
        {
            time.Z += seconds;

            if (time.Z >= 60)
            {
                // The loop counter is an int copy of the total, which truncates any fraction,
                // while the subtraction is applied to time.Z itself. Fractional seconds therefore
                // survive the carry: 65.5 becomes 5.5 with one minute carried.
                for (var remaining = (int)time.Z; !(remaining < 60); remaining -= 60)
                {
                    time.Y++;
                    time.Z -= 60;
                }
            }

            if (time.Y >= 60)
            {
                for (var remaining = (int)time.Y; !(remaining < 60); remaining -= 60)
                {
                    time.X++;
                    time.Y -= 60;
                }
            }

            // Removes whole days; the number of days is not carried anywhere.
            if (time.X >= 24)
            {
                for (var remaining = (int)time.X; !(remaining < 24); remaining -= 24)
                    time.X -= 24;
            }

            return time;
        }

        /// <summary>
        /// Renders hours, minutes and seconds separated by Text405, putting Text404 in front of
        /// each component below 10. Unlike FormatPaddedNumber there is no lower bound, so a
        /// negative component also gets the prefix.
        /// </summary>
        internal static string FormatClockTime(Vector3 time)
        {
            var text = Resources.StringTable.Text48();

            text = (time.X < 10 ? Resources.StringTable.Text404() + time.X : Convert.ToString(time.X)) + Resources.StringTable.Text405();
            text = text + (time.Y < 10 ? Resources.StringTable.Text404() + time.Y : Convert.ToString(time.Y)) + Resources.StringTable.Text405();
            text += time.Z < 10 ? Resources.StringTable.Text404() + time.Z : Convert.ToString(time.Z);

            return text;
        }

        // Creates an absolute float value
        internal static float AbsoluteDifference(float first, float second)
        {
            return Math.Abs(first - second);
        }

        /// <summary>
        /// Moves value in up to two steps per call. First, when rate is positive, it moves toward
        /// target by the fraction 0.0025 × rate of the gap. Then, if limitHigh is set and value
        /// exceeds 21, it is pulled toward 20.5 by 0.28% of the excess. Otherwise, unless holdLow
        /// is set, a positive level pushes values under 25 toward 25 by 0.28% (level 1) or 0.35%
        /// (any higher level). Example: value 10, target 30, rate 4, level 1 gives 10 + 20 × 0.01 =
        /// 10.2, then 10.2 + 14.8 × 0.0028 ≈ 10.241.
        /// </summary>
        internal static float AdjustForSpeedAndAltitude(int level, bool limitHigh, bool holdLow, float value, short target, ushort rate)
        {
            // rate is unsigned, so this step is skipped only when rate is zero. A rate of 400 or
            // more makes the fraction at least 1, so the step reaches or overshoots target.
            if (rate > 0)
                value += (target - value) * (0.0025f * rate);
            if (limitHigh && value > 21f)
                value += (value - 20.5f) * -0.0028f;
            else if (!holdLow && level > 0 && value < 25f)
                value += (25f - value) * (level == 1 ? 0.0028f : 0.0035f);

            return value;
        }

        /// <summary>
        /// Shifts value by an amount chosen from its band and from whether hour falls outside
        /// 8..20. The bands are below -10, below 0, below 10, below 20, below 30, and 30 or above.
        /// Bands are tested in ascending order, so each value takes the first band whose upper
        /// limit it is below. Example: value 15 at hour 22 returns 13, at hour 12 it returns 16,
        /// and value 25 at hour 12 returns 22.
        /// </summary>
        internal static float AdjustByRange(float hour, float value)
        {
            if (value < -10f)
            {
                // Hours 8 and 20 themselves count as inside the range, because both comparisons
                // are strict.
                if (hour < 8f || hour > 20f)
                    return value + 8f;
                else
                    return value + 12f;
            }

            if (value < 0f)
            {
                if (hour < 8f || hour > 20f)
                    return value + 6f;
                else
                    return value + 10f;
            }

            if (value < 10f)
            {
                if (hour < 8f || hour > 20f)
                    return value + 3f;
                else
                    return value + 6f;
            }

            if (value < 20f)
            {
                if (hour < 8f || hour > 20f)
                    return value - 2f;
                else
                    return value + 1f;
            }

            if (value < 30f)
            {
                if (hour < 8f || hour > 20f)
                    return value + 1f;
                else
                    return value - 3f;
            }

            if (hour < 8f || hour > 20f)
                return value + 2f;
            else
                return value + 3f;
        }

        /// <summary>
        /// Rebuilds the string one character at a time, starting from Text48 and appending each
        /// character that differs from removed. Every occurrence is dropped and the order of the
        /// rest is kept.
        /// </summary>
        internal static string RemoveChar(string text, char removed)
        {
            var result = Resources.StringTable.Text48();

            var source = text;
            for (var i = 0; i < source.Length; i++)
            {
                var current = source[i];
                if (current != removed)
                    result += char.ToString(current);
            }

            return result;
        }

        // Calculates the angle of a direction from one Vector3D to another
        internal static float ComputeBearing(Vector3 from, Vector3 to)
        {
            // After conversion, Math.Atan gives -90..90 degrees and loses the quadrant; the +180
            // below restores it. The ratio is float division, so equal Z values give ±Infinity and
            // a clean ±90 instead of an exception.
            var angle = Math.Atan((to.X - from.X) / (to.Z - from.Z));

            angle = MathHelper.ToDegrees((float)angle);

            // Adding 180 when the target lies at or beyond from along +Z makes the result match
            // MoveAlongHeading. From the origin, target (0,0,-10) gives 0, target (0,0,10) gives
            // 180, and target (-10,0,0) gives -90 + 180 = 90. Results therefore range from just
            // above -90 up to 270, not 0..360.
            if (from.Z <= to.Z)
                angle += 180;

            return (float)angle;
        }

        // Calculates the angle of a direction from one Vector2D to another
        internal static float ComputeBearing2D(Vector2 from, Vector2 to)
        {
            // Same computation as ComputeBearing, with the vector's Y playing the role of Z, so it
            // pairs with MoveAlongHeading2D.
            var angle = Math.Atan((to.X - from.X) / (to.Y - from.Y));

            angle = MathHelper.ToDegrees((float)angle);

            if (from.Y <= to.Y)
                angle += 180;

            return (float)angle;
        }

        // Calculates the distance between two angles
        internal static float WrapAngleDifference(float first, float second, bool absolute = false)
        {
            // Returns first minus second folded into -180..180 when absolute is false, or its size
            // when absolute is true. Examples: (10, 350) gives -340 + 360 = 20; (350, 10) gives
            // 340 - 360 = -20, or 20 with absolute; (10, 30) gives -20, or 20 with absolute.
            var difference = first - second;

            // This branch skips the absolute flip because, for inputs in 0..360, the wrapped
            // result here is already positive.
            if (difference < -180f)
                difference += 360f;
            else if (difference < 0f && difference >= -180f && absolute)
                difference *= -1f;
            else if (difference > 180f)
            {
                difference -= 360f;
                if (absolute)
                    difference *= -1f;
            }

            return difference;
        }

        /// <summary>
        /// Moves position in the XZ plane by distance along heading (in degrees) and leaves Y
        /// untouched. Heading 0 subtracts distance from Z and heading 90 subtracts it from X; a
        /// negative distance moves the opposite way.
        /// </summary>
        internal static Vector3 MoveAlongHeading(Vector3 position, float heading, float distance)
        {
            position.X -= (float)Math.Sin(MathHelper.ToRadians(heading)) * distance;
            position.Z -= (float)Math.Cos(MathHelper.ToRadians(heading)) * distance;
            return position;
        }

        /// <summary>
        /// Same step as MoveAlongHeading, with the vector's Y standing in for Z.
        /// </summary>
        internal static Vector2 MoveAlongHeading2D(Vector2 position, float heading, float distance)
        {
            position.X -= (float)Math.Sin(MathHelper.ToRadians(heading)) * distance;
            position.Y -= (float)Math.Cos(MathHelper.ToRadians(heading)) * distance;
            return position;
        }

        // Changes a 2D position from a perspective
        internal static Vector3 MoveAlongHeadings(Vector3 position, float firstHeading, float firstDistance, float secondHeading, float secondDistance)
        {
            // Applies two moves one after the other. Each is a plain vector offset, so their order
            // does not change the final point.
            position = MoveAlongHeading(position, firstHeading, firstDistance);
            return MoveAlongHeading(position, secondHeading, secondDistance);
        }

        // Create a bezier curve
        internal static Vector3 EvaluateBezier(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Cubic Bézier in Bernstein form: (1-t)³p0 + 3(1-t)²t p1 + 3(1-t)t² p2 + t³p3. t = 0
            // returns p0 and t = 1 returns p3, and at t = 0.5 the weights are 0.125, 0.375, 0.375
            // and 0.125. The curve bends toward p1 and p2 without passing through them, and t
            // outside 0..1 extrapolates.
            var u = 1f - t;
            var tt = t * t;
            var uu = u * u;
            var uuu = uu * u;
            var ttt = tt * t;
            var point = uuu * p0;
            point += 3f * uu * t * p1;
            point += 3f * u * tt * p2;
            point += ttt * p3;
            return point;
        }

        // Create a Catmull-Rom curve
        internal static Vector3 EvaluateCatmullRom(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // MathHelper.CatmullRom interpolates each axis between the middle two points, giving
            // p1 at t = 0 and p2 at t = 1, while p0 and p3 only shape the tangents.
            return new Vector3
            {
                X = MathHelper.CatmullRom(p0.X, p1.X, p2.X, p3.X, t),
                Y = MathHelper.CatmullRom(p0.Y, p1.Y, p2.Y, p3.Y, t),
                Z = MathHelper.CatmullRom(p0.Z, p1.Z, p2.Z, p3.Z, t)
            };
        }

        // Resize bounding boxes by including new values
        public static void ExpandVectorBounds(ref Vector3[] bounds, Vector3 point)
        {
            // bounds needs at least two entries: index 0 is the running minimum and index 1 the
            // running maximum, each axis updated on its own. The elements are structs stored in
            // the array, so the writes land directly in the caller's array.
            if (bounds[0].X > point.X)
                bounds[0].X = point.X;
            if (bounds[0].Y > point.Y)
                bounds[0].Y = point.Y;
            if (bounds[0].Z > point.Z)
                bounds[0].Z = point.Z;

            if (bounds[1].X < point.X)
                bounds[1].X = point.X;
            if (bounds[1].Y < point.Y)
                bounds[1].Y = point.Y;
            if (bounds[1].Z < point.Z)
                bounds[1].Z = point.Z;
        }

        /// <summary>
        /// Same per-axis min/max growth as ExpandVectorBounds. box is passed by ref because
        /// BoundingBox is a struct, and changes made to a copy would be lost.
        /// </summary>
        public static void ExpandBoundingBox(ref BoundingBox box, Vector3 point)
        {
            if (box.Min.X > point.X)
                box.Min.X = point.X;
            if (box.Min.Y > point.Y)
                box.Min.Y = point.Y;
            if (box.Min.Z > point.Z)
                box.Min.Z = point.Z;

            if (box.Max.X < point.X)
                box.Max.X = point.X;
            if (box.Max.Y < point.Y)
                box.Max.Y = point.Y;
            if (box.Max.Z < point.Z)
                box.Max.Z = point.Z;
        }

        // Rotation matrices by float
        internal static Matrix RotationXDegrees(float degrees)
        {
            // Converts degrees to radians here, so every rotation helper below takes degrees.
            return Matrix.CreateRotationX(MathHelper.ToRadians(degrees));
        }

        internal static Matrix RotationYDegrees(float degrees)
        {
            return Matrix.CreateRotationY(MathHelper.ToRadians(degrees));
        }

        internal static Matrix RotationZDegrees(float degrees)
        {
            return Matrix.CreateRotationZ(MathHelper.ToRadians(degrees));
        }

        // Rotation matrices by string
        internal static Matrix RotationXFromString(string degrees)
        {
            // Parses with Convert.ToSingle, which follows the current culture's number format. A
            // non-matching decimal separator raises FormatException, and a null string parses as
            // 0.
            return Matrix.CreateRotationX(MathHelper.ToRadians(Convert.ToSingle(degrees)));
        }

        internal static Matrix RotationYFromString(string degrees)
        {
            return Matrix.CreateRotationY(MathHelper.ToRadians(Convert.ToSingle(degrees)));
        }

        internal static Matrix RotationZFromString(string degrees)
        {
            return Matrix.CreateRotationZ(MathHelper.ToRadians(Convert.ToSingle(degrees)));
        }

        /// <summary>
        /// XNA multiplies row vectors on the left, so in A * B * C the rotation A is applied first.
        /// X is always applied first, followed by Y then Z, or by Z then Y when zBeforeY is set.
        /// Swapping the last two changes the result whenever both of those angles are nonzero.
        /// </summary>
        internal static Matrix EulerRotationOrdered(Vector3 rotation, bool zBeforeY = false)
        {
            if (zBeforeY)
                return RotationXDegrees(rotation.X) * RotationZDegrees(rotation.Z) * RotationYDegrees(rotation.Y);
            else
                return RotationXDegrees(rotation.X) * RotationYDegrees(rotation.Y) * RotationZDegrees(rotation.Z);
        }

        /// <summary>
        /// Same X, then Y, then Z order as EulerRotationOrdered without zBeforeY.
        /// </summary>
        internal static Matrix EulerRotationXYZ(float x, float y, float z)
        {
            return RotationXDegrees(x) * RotationYDegrees(y) * RotationZDegrees(z);
        }

        // Yaw, pitch, roll by Vector3
        internal static Matrix YawPitchRollFromVector(Vector3 rotation)
        {
            // Maps rotation.Y to yaw, rotation.X to pitch and rotation.Z to roll.
            // CreateFromYawPitchRoll applies roll, then pitch, then yaw, so the result differs
            // from EulerRotationXYZ for the same three angles.
            return Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y), MathHelper.ToRadians(rotation.X), MathHelper.ToRadians(rotation.Z));
        }

        // Yaw, pitch, roll by float
        internal static Matrix YawPitchRollDegrees(float x, float y, float z)
        {
            return Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(y), MathHelper.ToRadians(x), MathHelper.ToRadians(z));
        }

        // X, Y, Z or X, Z, Y rotation by string
        internal static Matrix EulerRotationFromStrings(string x, string y, string z, bool zBeforeY)
        {
            // String version of EulerRotationOrdered: each angle is parsed as degrees and the same
            // X-first ordering applies.
            if (zBeforeY)
            {
                return Matrix.CreateRotationX(MathHelper.ToRadians(Convert.ToSingle(x))) *
                       Matrix.CreateRotationZ(MathHelper.ToRadians(Convert.ToSingle(z))) *
                       Matrix.CreateRotationY(MathHelper.ToRadians(Convert.ToSingle(y)));
            }

            return Matrix.CreateRotationX(MathHelper.ToRadians(Convert.ToSingle(x))) *
                   Matrix.CreateRotationY(MathHelper.ToRadians(Convert.ToSingle(y))) *
                   Matrix.CreateRotationZ(MathHelper.ToRadians(Convert.ToSingle(z)));
        }

        /// <summary>
        /// Builds the shortest rotation that turns Vector3.Forward (0, 0, -1) onto the unit
        /// direction pointing from to back toward from. If the two are already aligned it returns
        /// identity, and if they are opposite it returns a half turn. Otherwise it uses the
        /// half-angle form q = (cross / s, s / 2) with s = √(2(1 + dot)). Example: from (1,0,0) to
        /// the origin gives target (1,0,0), dot 0, s = √2 and cross (0,-1,0), so q ≈ (0, -0.707, 0,
        /// 0.707), a quarter turn about Y.
        /// </summary>
        internal static Quaternion QuaternionFromDirection(Vector3 from, Vector3 to)
        {
            var direction = Vector3.Normalize(from - to);
            var forward = Vector3.Forward;
            var target = direction;

            forward.Normalize();
            target.Normalize();

            var dot = Vector3.Dot(forward, target);
            if (dot >= 1f)
            {
                return Quaternion.Identity;
            }

            // Catches nearly opposite vectors, where 1 + dot approaches zero and the division by s
            // below would blow up.
            if (dot < -0.999999f)
            {
                // With forward fixed at (0,0,-1), this cross product is (0,1,0), so the half turn
                // is about the Y axis.
                var axis = Vector3.Cross(Vector3.UnitX, forward);

                if (axis.LengthSquared() == 0f)
                {
                    axis = Vector3.Cross(Vector3.UnitY, forward);
                }

                axis.Normalize();

                return Quaternion.CreateFromAxisAngle(axis, MathHelper.Pi);
            }
            else
            {
                var scale = (float)Math.Sqrt((1f + dot) * 2f);
                var inverseScale = 1f / scale;

                var cross = Vector3.Cross(forward, target);

                // The vector part is the cross product divided by s and the scalar part is s / 2;
                // the Normalize keeps the quaternion at unit length despite rounding.
                var rotation = new Quaternion(inverseScale * cross, 0.5f * scale);
                rotation.Normalize();

                return rotation;
            }
        }

        // The vertical angle between two points
        public static float ComputeElevationAngle(Vector3 from, Vector3 to)
        {
            // Treats the two points as a right triangle: height is the vertical leg, flatDistance
            // the horizontal leg and distance the hypotenuse. AngleOppositeFirst then gives the
            // angle at from, opposite the height leg. Example: from the origin to (3, 4, 0), the
            // flat leg is 3 (only X and Z count), height -4 and distance 5, giving acos(18/30) ≈
            // 53.13 degrees, positive because to is higher.
            var flatFrom = new Vector2(from.X, from.Z);
            var flatTo = new Vector2(to.X, to.Z);
            var height = from.Y - to.Y;
            var flatDistance = Vector2.Distance(flatFrom, flatTo);
            var distance = Vector3.Distance(from, to);
            var angle = AngleOppositeFirst(height, flatDistance, distance);

            if (from.Y > to.Y)
                return angle = angle * -1f;
            else
                return angle;
        }

        /// <summary>
        /// Law of cosines: returns, in degrees, the angle opposite side b of a triangle with sides
        /// a, b and c; for 3, 4, 5 it gives acos(18/30) ≈ 53.13. Sides that cannot form a triangle
        /// push the cosine outside -1..1, and Math.Acos then returns NaN.
        /// </summary>
        public static float AngleOppositeSecond(float a, float b, float c)
        {
            var angle = (float)Math.Acos((a * a + c * c - b * b) / (2f * a * c));

            return MathHelper.ToDegrees(angle);
        }

        /// <summary>
        /// Same law of cosines for the angle opposite side a; for 3, 4, 5 it gives acos(32/40) ≈
        /// 36.87 degrees. Only a squared is used, so a negative a, as ComputeElevationAngle passes,
        /// acts like its size.
        /// </summary>
        public static float AngleOppositeFirst(float a, float b, float c)
        {
            var angle = (float)Math.Acos((b * b + c * c - a * a) / (2f * b * c));

            return MathHelper.ToDegrees(angle);
        }

        /// <summary>
        /// Returns 1127.6641 / distance × heightDifference / 19.68, then multiplies it by (1 +
        /// heightDifference × factor). The sign is negative when fromHeight is above toHeight.
        /// Example: heights 0 to 19.68 over distance 1127.6641 give 1 × 1.05904 ≈ 1.059.
        /// </summary>
        internal static float ComputeSpeedCorrection(float fromHeight, float toHeight, float distance, float factor = 0.003f)
        {
            float heightDifference = Math.Abs(fromHeight - toHeight);
            var correction = 1127.6641f / distance * (fromHeight > toHeight ? -1 : 1) * heightDifference / 19.68f;

            return correction * (1f + heightDifference * factor);
        }

        /// <summary>
        /// Same formula as ComputeSpeedCorrection, using the full 3D distance between the points
        /// and taking the heights from their Y components.
        /// </summary>
        internal static float ComputeSpeedCorrectionVector(Vector3 from, Vector3 to, float factor = 0.003f)
        {
            var distance = Vector3.Distance(from, to);
            var heightDifference = Math.Abs(from.Y - to.Y);
            var correction = 1127.6641f / distance * (from.Y > to.Y ? -1 : 1) * heightDifference / 19.68f;

            return correction * (1f + heightDifference * factor);
        }

        // Convert meters to inches
        internal static float ParseMetersToInches(string meters)
        {
            // Parses a number and multiplies it by SimConstants.InchesPerMeter, following
            // Convert.ToSingle's culture rules.
            return Convert.ToSingle(meters) * SimConstants.InchesPerMeter;
        }

        /// <summary>
        /// Parses three components and, when scale is true (the default), multiplies the whole
        /// vector by SimConstants.InchesPerMeter. ParseMeshData uses the scaled form for vertex
        /// positions.
        /// </summary>
        internal static Vector3 ParseVector3Scaled(string x, string y, string z, bool scale = true)
        {
            var vector = new Vector3
            {
                X = Convert.ToSingle(x),
                Y = Convert.ToSingle(y),
                Z = Convert.ToSingle(z)
            };
            if (scale)
                return vector * SimConstants.InchesPerMeter;
            else
                return vector;
        }

        internal static float ParseSpeedConverted(string speed)
        {
            return Convert.ToSingle(speed) * SimConstants.SpeedUnitsPerKmh;
        }

        /// <summary>
        /// Same rule as FormatPaddedNumber: values strictly between -10 and 10 get the Text404
        /// prefix.
        /// </summary>
        internal static string FormatPaddedValue(float value)
        {
            if (value < 10f && value > -10f)
                return Resources.StringTable.Text404() + value;
            else
                return Convert.ToString(value);
        }

        /// <summary>
        /// Adds delta but only clamps on the side it moved toward. A negative delta floors at 0, a
        /// positive delta caps at maximum, and a zero delta returns value untouched even if it lies
        /// outside 0..maximum. Example: (3, -5, 10) gives 0 and (8, 5, 10) gives 10.
        /// </summary>
        internal static float MoveTowardLimited(float value, float delta, float maximum)
        {
            if (delta < 0)
            {
                value -= delta * -1f;
                if (value < 0f)
                    value = 0f;
            }
            else if (delta > 0)
            {
                value += delta;
                if (value > maximum)
                    value = maximum;
            }

            return value;
        }

        // Simple method to quickly create a SoundEffectInstance
        internal static SoundEffectInstance LoadSoundInstance(string fileName, float volume = 1f)
        {
            // Opens fileName under the SoundPath prefix through TitleContainer, decodes it with
            // SoundEffect.FromStream, and returns a new instance with its volume set.
            var stream = TitleContainer.OpenStream(Resources.StringTable.SoundPath() + fileName);
            var effect = SoundEffect.FromStream(stream);
            var instance = effect.CreateInstance();
            instance.Volume = volume;
            return instance;
        }

        // Puts a string into an insert position of a string array
        internal static string[] InsertStringAt(string[] source, string value, int position)
        {
            // Builds a copy one element longer. Slots before position copy source directly,
            // position receives value, and later slots copy source shifted by one: ["a","b"] with
            // "x" at 1 gives ["a","x","b"]. position must be between 0 and source.Length; any
            // other value never sets inserted, and the last slot then throws
            // IndexOutOfRangeException.
            var inserted = false;
            var result = new string[source.Count()
                + 1];
            for (var i = 0; i < result.Count(); i++)
            {
                if (position == i)
                {
                    result[i] = value;
                    inserted = true;
                }
                else
                {
                    if (inserted)
                        result[i] = source[i - 1];
                    else
                        result[i] = source[i];
                }
            }

            return result;
        }

        // Combine two float values by X and Y axis
        internal static float ComputeHypotenuse(float x, float y)
        {
            // Euclidean length of (x, y); 3 and 4 give 5.
            var length = x * x + y * y;

            length = (float)Math.Sqrt(length);

            return length;
        }

        /// <summary>
        /// Rebuilds vertex normals in place and returns the same array. Every normal is cleared,
        /// each triangle's unit face normal is added to its three vertices, and each sum is
        /// normalized. A shared vertex therefore ends up with the averaged direction of its faces,
        /// each face weighted equally. indices must hold whole triangles, because a length that is
        /// not a multiple of 3 reads past its end.
        /// </summary>
        internal static VertexPositionNormalTexture[] RecalculateNormals(VertexPositionNormalTexture[] vertices, int[] indices)
        {
            for (var i = 0; i < vertices.Count(); i++)
                vertices[i].Normal = Vector3.Zero;

            for (var i = 0; i < indices.Count(); i += 3)
            {
                var first = vertices[indices[i]].Position;
                var second = vertices[indices[i + 1]].Position;
                var third = vertices[indices[i + 2]].Position;
                // (first - second) × (first - third) equals (second - first) × (third - first), so
                // the normal follows the right-hand rule for the winding first, second, third;
                // reversing the index order flips it.
                var normal = Vector3.Cross(first - second, first - third);

                normal.Normalize();

                vertices[indices[i]].Normal += normal;
                vertices[indices[i + 1]].Normal += normal;
                vertices[indices[i + 2]].Normal += normal;
            }

            // Normalizing happens only after every face has been added, turning each accumulated
            // sum into a unit direction.
            for (var i = 0; i < vertices.Count(); i++)
                vertices[i].Normal.Normalize();

            vertices[0].Normal = Vector3.Down;

            return vertices;
        }

        /// <summary>
        /// Same three passes as RecalculateNormals, applied to the VertexMultitextured layout.
        /// </summary>
        internal static VertexMultitextured[] RecalculateNormalsMultitextured(VertexMultitextured[] vertices, int[] indices)
        {
            for (var i = 0; i < vertices.Count(); i++)
                vertices[i].Normal = Vector3.Zero;

            for (var i = 0; i < indices.Count(); i += 3)
            {
                var first = vertices[indices[i]].Position;
                var second = vertices[indices[i + 1]].Position;
                var third = vertices[indices[i + 2]].Position;
                var normal = Vector3.Cross(first - second, first - third);

                normal.Normalize();

                vertices[indices[i]].Normal += normal;
                vertices[indices[i + 1]].Normal += normal;
                vertices[indices[i + 2]].Normal += normal;
            }

            for (var i = 0; i < vertices.Count(); i++)
                vertices[i].Normal.Normalize();

            vertices[0].Normal = Vector3.Down;

            return vertices;
        }

        /// <summary>
        /// Takes the raw Math.Atan of the X over Z offset and checks it against heading plus or
        /// minus coneWidth / 200, together with a range check on the 3D distance. If both hold it
        /// returns that distance; otherwise it returns 0.
        /// </summary>
        public static float GetDistanceInCone(float coneWidth, float range, Vector3 target, Vector3 origin, float heading)
        {
            var angle = (float)Math.Atan((target.X - origin.X) / (target.Z - origin.Z));
            var distance = Vector3.Distance(origin, target);

            if (angle <= heading + coneWidth / 2f / 100f && angle >= heading - coneWidth / 2f / 100f && distance <= range)
                return distance;
            else
                return 0f;
        }

        // Check if something's on target
        public static bool IsWithinAngleTolerance(float coneWidth, Vector3 target, Vector3 origin, float heading)
        {
            // Same Atan test as GetDistanceInCone, without the range check.
            var angle = (float)Math.Atan((target.X - origin.X) / (target.Z - origin.Z));

            if (angle <= heading + coneWidth / 2f / 100f && angle >= heading - coneWidth / 2f / 100f)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Advances a bouncing value by one step and returns the new position, passing back
        /// amplitude, velocity and direction through the out parameters for the next call. Velocity
        /// grows toward the current direction by 5 × |amplitude − position| × stiffness × deltaTime
        /// and stops growing once it reaches 5 × |amplitude − position|. When position passes
        /// amplitude in the direction of travel, the direction flips and amplitude becomes
        /// amplitude / −damping, so with damping 2 the targets go 1, −0.5, 0.25 and so on.
        /// </summary>
        internal static float StepSpring(float deltaTime, float damping, float stiffness, float position, float amplitude, float velocity, bool rising, out float newAmplitude,
            out float newVelocity, out bool newRising)
        {
            var force = amplitude - position;
            if (force < 0)
                force *= -1f;
            force *= 5;
            if (!rising && velocity > -force)
                velocity -= force * stiffness * deltaTime;
            if (rising && velocity < force)
                velocity += force * stiffness * deltaTime;

            if (position > amplitude & rising)
            {
                rising = false;
                amplitude /= -damping;
            }
            else if (position < amplitude && !rising)
            {
                rising = true;
                amplitude /= -damping;
            }

            // Once the amplitude falls below 0.0001 in size, position and velocity are also
            // zeroed, so the motion ends exactly at rest.
            if (amplitude < 0.0001f && amplitude > -0.0001f)
            {
                amplitude = 0f;
                position = 0f;
                velocity = 0f;
            }
            else
                position += velocity * deltaTime;

            newAmplitude = amplitude;
            newVelocity = velocity;
            newRising = rising;

            return position;
        }

        /// <summary>
        /// Pulls value toward zero in one step. The local rate becomes (rate + 2) × value × −6, and
        /// value moves by that times deltaTime. Example: value 1, rate 0 and deltaTime 0.01 give
        /// rate −12 and value 0.88. When the new value is within 0.1 of zero and the local rate is
        /// below 1 in size, the result snaps to 0; the adjusted rate is not returned.
        /// </summary>
        internal static float ApplyDamping(float deltaTime, float value, float rate)
        {
            if (value != 0f)
            {
                rate += 2f;
                rate *= value * -6f;
                value += rate * deltaTime;

                if (Math.Abs(value) < 0.1f && Math.Abs(rate) < 1f)
                    value = 0f;
            }

            return value;
        }

        /// <summary>
        /// When |distance| exceeds 0.1, current is replaced with 1127.6641 / distance × |from − to|
        /// / 19.68, then its sign is flipped whenever distance and direction have opposite signs.
        /// Since distance already carries its sign into the first expression, the result takes the
        /// sign of direction, or of distance when direction is 0. Example: distance −1127.6641,
        /// |from − to| 19.68 and direction 1 give −1, which is flipped to 1.
        /// </summary>
        internal static float ComputeScaledSpeed(float current, float from, float to, float distance, float direction)
        {
            if (Math.Abs(distance) > 0.1f)
            {
                current = 1127.6641f / distance * Math.Abs(from - to) / 19.68f;

                if (distance > 0f && direction < 0f)
                    current *= -1;
                if (direction > 0f && distance < 0f)
                    current *= -1;
            }

            return current;
        }

        internal static void CopyStream(Stream source, Stream destination)
        {
            var buffer = new byte[4096];
            int read;
            // Copies until Read returns 0, writing only the bytes actually read on each pass;
            // neither stream is flushed or closed here.
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Returns raw gzip bytes of the UTF-8 text with no length header, so DecompressToString
        /// reads this output and DecompressFromBase64 does not.
        /// </summary>
        internal static byte[] CompressString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);

            using (var input = new MemoryStream(bytes))
            using (var output = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray so its final block reaches
                // output. Disposing it also closes output, which MemoryStream.ToArray still
                // allows.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    CopyStream(input, gzip);
                }

                return output.ToArray();
            }
        }

        /// <summary>
        /// Reverses CompressString by inflating the whole gzip payload into memory and decoding it
        /// as UTF-8; input that is not gzip makes GZipStream throw while reading.
        /// </summary>
        internal static string DecompressToString(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(input, CompressionMode.Decompress))
                {
                    CopyStream(gzip, output);
                }

                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        /// <summary>
        /// Draws source once into a render target created with mipmaps, then copies each level of
        /// that target into a new mipmapped Texture2D. The target is unbound before its data is
        /// read back, and the using block disposes it while the copy is returned. spriteBatch is
        /// taken by ref but never reassigned.
        /// </summary>
        internal static Texture2D RenderToMipmappedTexture(ref SpriteBatch spriteBatch, GraphicsDevice device, Texture2D source)
        {
            using (RenderTarget2D target = new RenderTarget2D(device, source.Width, source.Height, true, SurfaceFormat.Color,
                       DepthFormat.None, 0, RenderTargetUsage.DiscardContents))
            {
                device.SetRenderTarget(target);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearWrap, DepthStencilState.None,
                    RasterizerState.CullNone);

                spriteBatch.Draw(source, Vector2.Zero, Color.White);

                spriteBatch.End();

                device.SetRenderTarget(null);

                var result = new Texture2D(device, source.Width, source.Height, true, SurfaceFormat.Color);

                // Sized for level 0 and reused for every level, since each smaller level needs
                // fewer elements; count limits each copy to the current level.
                var pixels = new Color[source.Width * source.Height];

                for (var level = 0; level < target.LevelCount; level++)
                {
                    // Each level halves the size but never goes below 1: a 256 × 128 source gives
                    // 128 × 64 at level 1, 2 × 1 at level 7 and 1 × 1 at level 8.
                    var width = Math.Max(1, target.Width >> level);
                    var height = Math.Max(1, target.Height >> level);
                    var count = width * height;
                    target.GetData(level, null, pixels, 0, count);
                    result.SetData(level, null, pixels, 0, count);
                }

                return result;
            }
        }

        // Wrap string to another line if it's too long
        public static string WrapText(SpriteFont font, string text, float maxWidth, float scale, bool singleLine = false)
        {
            // Greedy word wrap. Words split on spaces and tabs (empty entries dropped) are each
            // measured with a leading WordSeparator at the given scale. When a word would bring
            // the line to maxWidth or beyond, Text343 is appended and the line restarts with that
            // word. With singleLine, the first overflow returns everything so far, including that
            // Text343, plus TruncationMarker. Otherwise words are joined with WordSeparator,
            // except at the start and right after a break.
            var result = Resources.StringTable.Text48();

            var words = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            float lineWidth = 0f;
            float wordWidth = 0f;

            foreach (var word in words)
            {
                wordWidth = font.MeasureString(Resources.StringTable.WordSeparator() + word).X * scale;

                if (lineWidth + wordWidth >= maxWidth)
                {
                    result += Resources.StringTable.Text343();
                    lineWidth = 0f;
                    if (singleLine)
                        return result + Resources.StringTable.TruncationMarker();
                }
                else if (result != Resources.StringTable.Text48())
                    result += Resources.StringTable.WordSeparator();

                lineWidth += wordWidth;
                result += word;
            }

            return result;
        }


        /// <summary>
        /// Fills a width × height texture by calling colorAt once per pixel with its linear index.
        /// SetData lays pixels out row by row, so index i is column i % width of row i / width.
        /// </summary>
        public static Texture2D CreateTextureFromFunction(GraphicsDevice device, int width, int height, Func<int, Color> colorAt)
        {
            var texture = new Texture2D(device, width, height);

            var pixels = new Color[width * height];

            for (var i = 0; i < pixels.Count(); i++)
            {
                pixels[i] = colorAt(i);
            }

            texture.SetData(pixels);
            return texture;
        }

        /// <summary>
        /// Averages two angles along the shorter arc: when they are more than 180 apart, the
        /// smaller one is raised by 360, and a result of 360 or more is wrapped down once.
        /// Examples: 10 and 30 give 20; 350 and 10 give (350 + 370) / 2 = 360, which wraps to 0.
        /// </summary>
        public static float AverageAngle(float first, float second)
        {
            var angle = 0f;
            if (first > second)
                angle = first - second;
            else
                angle = second - first;

            if (angle > 180f)
            {
                if (first > second)
                    second += 360f;
                else
                    first += 360;
            }

            angle = (first + second) / 2f;

            if (angle >= 360f)
                angle -= 360f;

            return angle;
        }

        /// <summary>
        /// Parses a text mesh: '/' separates vertices from faces, '_' separates entries and ';'
        /// separates values. Each vertex is x;y;z;u;v, with the position scaled through
        /// ParseVector3Scaled and the normal preset to Up. Each face is three vertex indices.
        /// Example: "0;0;0;0;0_1;0;0;1;0_0;0;1;0;1/0;1;2" gives three vertices and indices [2, 1,
        /// 0].
        /// </summary>
        public static VertexPositionNormalTexture[] ParseMeshData(out int[] indices, string data)
        {
            string[] parts = data.Split('/');
            string[] vertexEntries = parts[0].Split('_');
            string[] faceEntries = parts[1].Split('_');
            ushort index = 0;

            VertexPositionNormalTexture[] vertices =
                new VertexPositionNormalTexture[vertexEntries.Count()];
            indices = new int[faceEntries.Count() * 3];

            for (ushort i = 0; i < vertexEntries.Count(); i++)
            {
                var values = vertexEntries[i].Split(';');
                vertices[i] = new VertexPositionNormalTexture(ParseVector3Scaled(values[0], values[1], values[2]), Vector3.Up,
                    new Vector2(Convert.ToSingle(values[3]), Convert.ToSingle(values[4])));
            }

            for (ushort i = 0; i < faceEntries.Count(); i++)
            {
                var values = faceEntries[i].Split(';');
                // The three indices are stored in reverse, which flips each triangle's winding and
                // so the direction RecalculateNormals gives it. Convert.ToUInt16 limits every
                // index to 0..65535.
                indices[index++] = Convert.ToUInt16(values[2]);
                indices[index++] = Convert.ToUInt16(values[1]);
                indices[index++] = Convert.ToUInt16(values[0]);
            }

            return vertices;
        }

        // Intersection of two lines, each given by a point and a heading
        public static Vector3 IntersectOffsetLines(Vector3 firstPoint, Vector3 secondPoint, float firstHeading, float secondHeading)
        {
            var firstEnd = MoveAlongHeading(firstPoint, firstHeading, 100f);
            var secondEnd = MoveAlongHeading(secondPoint, secondHeading, 100f);

            return IntersectLines2D(firstPoint, firstEnd, secondPoint, secondEnd);
        }

        // Find where two lines intersect, and where they don't
        public static Vector3 IntersectLines2D(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            //   make 2D
            p1.Y = p1.Z;
            p2.Y = p2.Z;
            p3.Y = p3.Z;
            p4.Y = p4.Z;

            // Each line becomes a·x + b·z = c through its two points, and Cramer's rule solves the
            // pair. Example: (0,0)–(10,10) and (0,10)–(10,0) give a1 = 10, b1 = −10, c1 = 0, a2 =
            // −10, b2 = −10, c2 = −100 and determinant −200, so x = 5 and z = 5.
            var a1 = p2.Y - p1.Y; //   (p2.y - p1.y);
            var b1 = p1.X - p2.X; //   (p1.x - p2.x);
            var c1 = (a1 * p1.X) + (b1 * p1.Y);
            var a2 = p4.Y - p3.Y; //   (p4.y - p3.y);
            var b2 = p3.X - p4.X; //   (p3.x - p4.x);
            var c2 = (a2 * p3.X) + (b2 * p3.Y);
            var determinant = (a1 * b2) - (a2 * b1);
            // A zero determinant means the lines are parallel or identical, and the result is then
            // Vector3.Zero, the same value a crossing at the origin gives.
            if (determinant == 0f)
            {
                return Vector3.Zero;
            }

            var x = ((b2 * c1) - (b1 * c2)) / determinant;
            var z = ((a1 * c2) - (a2 * c1)) / determinant;
            // The result's Y is always 0; the input heights are not used.
            return new Vector3(x, 0, z);
        }

        // Smooth transition from one number to another
        public static float InterpolateByRatio(float from, float to, float total, float elapsed)
        {
            // Linear interpolation by the fraction elapsed / total: from 10 to 20 with total 4 and
            // elapsed 1 gives 12.5. The fraction is not clamped, so an elapsed beyond total
            // carries the result past to.
            return from - ((from - to) * (elapsed / total));
        }

        // Change any number into the 0-360 range
        public static float NormalizeAngle360(float angle)
        {
            // The result lies in 0..360 inclusive: 720 becomes 360 and −30 becomes 330. Each pass
            // moves one full turn, so very large inputs take correspondingly many passes.
            while (angle > 360f)
                angle -= 360f;
            while (angle < 0f)
                angle += 360f;
            return angle;
        }

        // Resize an array and insert a new value
        public static void AppendVector3(ref Vector3[] array, Vector3 value)
        {
            // Array.Resize allocates a new array one element longer, copies the old elements and
            // replaces the caller's reference, so every append costs a full copy. The new value
            // goes at the last index, and a null array fails on Length.
            Array.Resize(ref array, array.Length + 1);
            array[array.GetUpperBound(0)] = value;
        }

        public static void AppendMatrix(ref Matrix[] array, Matrix value)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.GetUpperBound(0)] = value;
        }

        public static void AppendBoundingBox(ref BoundingBox[] array, BoundingBox value)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.GetUpperBound(0)] = value;
        }

        public static void AppendFloat(ref float[] array, float value)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.GetUpperBound(0)] = value;
        }

        public static void AppendString(ref string[] array, string value)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.GetUpperBound(0)] = value;
        }

        // Compress and decompress with gzip and base64
        public static string CompressToBase64(string text)
        {
            // Output format: base64 of a 4-byte BitConverter header holding the UTF-8 byte count,
            // followed by the gzip data. DecompressFromBase64 reads that header to size its
            // buffer.
            var bytes = Encoding.UTF8.GetBytes(text);
            var stream = new MemoryStream();

            // leaveOpen is true so stream stays usable after the GZipStream is disposed. The
            // dispose flushes the final gzip block, and stream is then rewound and read back.
            using (var gzip = new GZipStream(stream, CompressionMode.Compress, true))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }

            stream.Position = 0;
            var compressed = new byte[stream.Length];

            stream.Read(compressed, 0, compressed.Length);

            // The header goes first: the compressed bytes are copied starting at offset 4 and the
            // length fills bytes 0 to 3. Example: 1000 UTF-8 bytes compressed to 300 give 304
            // bytes before base64.
            var buffer = new byte[compressed.Length + 4];

            Buffer.BlockCopy(compressed, 0, buffer, 4, compressed.Length);

            Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, buffer, 0, 4);

            return Convert.ToBase64String(buffer);
        }

        public static string DecompressFromBase64(string text)
        {
            // Input equal to Text48 returns Text48 without decoding, and invalid base64 raises
            // FormatException from Convert.FromBase64String.
            if (text != Resources.StringTable.Text48())
            {
                var data = Convert.FromBase64String(text);

                using (var stream = new MemoryStream())
                {
                    // The header gives the exact decompressed size, so buffer is allocated once.
                    // The read loop stops when buffer is full or the gzip data ends, and any bytes
                    // left unfilled decode as '\0' characters.
                    int length = BitConverter.ToInt32(data, 0);
                    stream.Write(data, 4, data.Length - 4);

                    var buffer = new byte[length];

                    // stream was just written to, so it must be rewound before GZipStream reads
                    // from it.
                    stream.Position = 0;

                    using (var gzip = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        var offset = 0;
                        int read;
                        while (offset < buffer.Length && (read = gzip.Read(buffer, offset, buffer.Length - offset)) > 0)
                            offset += read;
                    }

                    return Encoding.UTF8.GetString(buffer);
                }
            }

            return Resources.StringTable.Text48();
        }

        // Generate a bounding box from a VertexPositionNormalTexture
        public static BoundingBox ComputeBounds(ref VertexPositionNormalTexture[] vertices)
        {
            // Seeds the minimum corner at +50,000,000 and the maximum at −50,000,000 so the first
            // vertex replaces both. An empty array returns that inverted box unchanged.
            var bounds = new[]
            {
                new Vector3(50000000f),
                new Vector3(-50000000f)
            };

            for (var i = 0; i < vertices.Count(); i++)
                ExpandVectorBounds(ref bounds, vertices[i].Position);
            return new BoundingBox(bounds[0], bounds[1]);
        }

        // Return a bounding box from any location, with any size
        public static BoundingBox CreateCubeBounds(Vector3 center, float halfSize)
        {
            // Cube around center reaching halfSize along every axis: center (1,2,3) with halfSize
            // 2 gives (−1,0,1) to (3,4,5). A negative halfSize gives a box whose Min lies above
            // its Max.
            return new BoundingBox(center - (Vector3.One * halfSize), center + (Vector3.One * halfSize));
        }

        public static BoundingSphere CreateSphereBetween(Vector3 first, Vector3 second)
        {
            // first is overwritten with the midpoint before the distance is taken, so the radius
            // is half the gap: (0,0,0) and (10,0,0) give center (5,0,0) and radius 5.
            first = (first + second) / 2;

            return new BoundingSphere(first, Vector3.Distance(first, second));
        }

        /// <summary>
        /// Linear falloff from maximum at zero distance down to 0 at range: distance 2 with range
        /// 10 and maximum 1 gives 0.8. Anything beyond range returns 0, and the clamp keeps the
        /// result within 0..maximum.
        /// </summary>
        public static float ComputeFalloff(Vector3 from, Vector3 to, float range, float maximum = 1)
        {
            var distance = Vector3.Distance(from, to);

            if (distance > range)
                return 0f;

            var value = (1f - (distance / range)) * maximum;

            return MathHelper.Clamp(value, 0f, maximum);
        }

        public static string JoinWithSeparator(string text, string addition, string separator)
        {
            // separator is added only when text differs from Text48, so repeated calls starting
            // from Text48 place separators only between items.
            if (text != Resources.StringTable.Text48())
                text += separator;
            text += addition;
            return text;
        }

        /// <summary>
        /// Maps Text207 to 0, Text206 to 1 and ThirdModeName to 2. Any other string also returns 0,
        /// the same code as Text207.
        /// </summary>
        public static int ParseModeCode(string mode)
        {
            var selector = mode;
            if (selector != Resources.StringTable.Text207())
            {
                if (selector != Resources.StringTable.Text206())
                {
                    if (selector != Resources.StringTable.ThirdModeName())
                    {
                        return 0;
                    }

                    return 2;
                }

                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Adds up file lengths in bytes across directory and, through recursion, all of its
        /// subdirectories. Nothing here catches access or I/O errors, so they reach the caller.
        /// </summary>
        public static long GetDirectorySize(DirectoryInfo directory)
        {
            long size = 0L;
            var files = directory.GetFiles();

            foreach (var file in files)
                size += file.Length;

            var subdirectories = directory.GetDirectories();
            foreach (var subdirectory in subdirectories)
                size += GetDirectorySize(subdirectory);

            return size;
        }

        /// <summary>
        /// Copies pixel data into a new 256 × 512 texture; the pixel array has exactly that many
        /// elements, so source must have the same dimensions.
        /// </summary>
        public static Texture2D CopyTextureData(GraphicsDeviceManager graphics, Texture2D source)
        {
            var texture = new Texture2D(graphics.GraphicsDevice, 256, 512);
            var pixels = new Color[256 * 512];

            source.GetData(pixels);

            texture.SetData(pixels);
            return texture;
        }

        public static string[] SplitKeyValue(string line)
        {
            // Splits on '=', removes every Text102 from the last part only, and trims all parts. A
            // line without '=' yields one element, and a value that contains '=' is split into
            // extra parts.
            var parts = line.Split('=');
            parts[parts.Count() - 1] = parts[parts.Count() - 1].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
            for (var i = 0; i < parts.Count(); i++)
                parts[i] = parts[i].Trim();
            return parts;
        }

        /// <summary>
        /// Returns only zeros, never the number itself. Starting at limit 10, it returns digits
        /// zeros as soon as value is below limit; otherwise it lowers digits by one and multiplies
        /// limit by 10. Examples: (5, 3) gives "000", (42, 3) gives "00", and (4200, 3) runs out of
        /// digits and returns Text48.
        /// </summary>
        public static string PadWithZeros(int value, int digits)
        {
            var limit = 10;

            while (digits > 0)
            {
                if (value < limit)
                    return new string('0', digits);
                digits--;
                limit *= 10;
            }

            return Resources.StringTable.Text48();
        }

        /// <summary>
        /// Copies the area rectangle out of a row-major array with rows sourceWidth long into a new
        /// row-major array of area.Width × area.Height. The source index is (x + area.X) + (y +
        /// area.Y) × sourceWidth, so for area (4, 2, 2, 2) in a width-10 image, result[0] comes
        /// from index 24. An area that extends outside the source makes the indexing throw.
        /// </summary>
        public static Color[] CropColorArray(Color[] pixels, int sourceWidth, Rectangle area)
        {
            var result = new Color[area.Width * area.Height];

            for (var x = 0; x < area.Width; x++)
            {
                for (var y = 0; y < area.Height; y++)
                    result[x + (y * area.Width)] = pixels[x + area.X + ((y + area.Y) * sourceWidth)];
            }

            return result;
        }

        /// <summary>
        /// Cuts a horizontal-cross image into the six faces of a cube map, so the cross must be at
        /// least 4 × faceSize wide and 3 × faceSize high. The middle row holds NegativeX,
        /// PositiveZ, PositiveX and NegativeZ from left to right, with PositiveY above and
        /// NegativeY below the second cell.
        /// </summary>
        public static TextureCube CreateCubeFromCross(GraphicsDevice device, Texture2D cross, int faceSize)
        {
            var pixels = new Color[cross.Width * cross.Height];
            cross.GetData(pixels);

            var cube = new TextureCube(device, faceSize, false, SurfaceFormat.Color);

            cube.SetData(CubeMapFace.NegativeZ, CropColorArray(pixels, cross.Width, new Rectangle(faceSize * 3, faceSize, faceSize, faceSize)));

            cube.SetData(CubeMapFace.NegativeY, CropColorArray(pixels, cross.Width, new Rectangle(faceSize, faceSize * 2, faceSize, faceSize)));

            cube.SetData(CubeMapFace.NegativeX, CropColorArray(pixels, cross.Width, new Rectangle(0, faceSize, faceSize, faceSize)));

            cube.SetData(CubeMapFace.PositiveZ, CropColorArray(pixels, cross.Width, new Rectangle(faceSize, faceSize, faceSize, faceSize)));

            cube.SetData(CubeMapFace.PositiveY, CropColorArray(pixels, cross.Width, new Rectangle(faceSize, 0, faceSize, faceSize)));

            cube.SetData(CubeMapFace.PositiveX, CropColorArray(pixels, cross.Width, new Rectangle(faceSize * 2, faceSize, faceSize, faceSize)));

            return cube;
        }

        // Checks if there's a dash at the beginning of a string
        public static bool IsNegativeNumber(string text)
        {
            // A string equal to Text48 returns false without being indexed; any other string
            // returns true only when its first character is '-'.
            if (text != Resources.StringTable.Text48())
                if (text[0] == '-')
                    return true;
            return false;
        }

        /// <summary>
        /// Lists all directories under basePath + ContentFolder that match the GetString525
        /// pattern, at any depth. For each it opens MapPathPrefix + name + MapFileSuffix through
        /// TitleContainer and reads the lines as key=value pairs. The first name whose GetString569
        /// entry equals key's decimal text is returned, and Text48 is returned when none matches.
        /// </summary>
        public static string FindDirectoryByKey(int key, string basePath)
        {
            string[] directories = Directory.GetDirectories(basePath + Resources.StringTable.ContentFolder(), Resources.StringTable.GetString525(),
                SearchOption.AllDirectories);

            for (var i = 0; i < directories.Length; i++)
            {
                // Text307 is replaced by Text138 before the path is split on '/', and the last
                // segment becomes the directory name.
                directories[i] = directories[i].Replace(Resources.StringTable.Text307(), Resources.StringTable.Text138());
                var segments = directories[i].Split('/');
                var stream = TitleContainer.OpenStream(Resources.StringTable.MapPathPrefix() + segments[segments.Length - 1] + Resources.StringTable.MapFileSuffix());
                var reader = new StreamReader(stream, Encoding.Default, true);
                while (reader.Peek() > -1)
                {
                    var entry = SplitKeyValue(reader.ReadLine());
                    // The && reads entry[1] only when the key matches, so a line without '=' fails
                    // only if its single part equals GetString569.
                    if (entry[0] == Resources.StringTable.GetString569() && entry[1] == Convert.ToString(key))
                        return segments[segments.Length - 1];
                }
            }

            return Resources.StringTable.Text48();
        }

        // Verifies if a string contains only regulars characters, numbers and symbols
        public static bool IsValidCharset(string text)
        {
            // Every character must appear in AllowedCharacters, and the first one that does not
            // returns false; text with no characters returns true.
            var allowed = Resources.StringTable.AllowedCharacters();

            var source = text;
            for (var i = 0; i < source.Length; i++)
            {
                var current = source[i];
                if (!allowed.Contains(char.ToString(current)))
                    return false;
            }

            return true;
        }

        // Calculates the horizontal distance between two points
        public static float ComputeDistance2D(Vector3 from, Vector3 to)
        {
            var flatFrom = new Vector2(from.X, from.Z);
            var flatTo = new Vector2(to.X, to.Z);

            return Vector2.Distance(flatFrom, flatTo);
        }

        /// <summary>
        /// Each part goes through Convert.ToInt16, so values outside −32768..32767 raise
        /// OverflowException even though the array holds ints. Empty parts, such as those from a
        /// trailing separator, raise FormatException.
        /// </summary>
        public static int[] SplitToIntArray(string text, char separator)
        {
            var parts = text.Split(separator);
            var values = new int[parts.Length];

            for (var i = 0; i < parts.Length; i++)
                values[i] = Convert.ToInt16(parts[i]);

            return values;
        }

        public static float ComputeCircumference(float radius)
        {
            return MathHelper.Pi * radius * 2f;
        }

        /// <summary>
        /// Returns the second space-separated token of the first line. Consecutive spaces produce
        /// empty tokens, and fewer than two tokens throws IndexOutOfRangeException.
        /// </summary>
        public static string GetSecondToken(string[] lines)
        {
            var tokens = lines[0].Split(' ');
            return tokens[1];
        }

        public static bool StartsWithMarker(string[] lines)
        {
            // A null array returns false, but an empty array or a null first line still throws.
            return lines != null ? lines[0].StartsWith(Resources.StringTable.MarkerPrefix()) : false;
        }

        /// <summary>
        /// A* search in which each node links to at most two others, through its MaterialIndex and
        /// TextureIndex values used as indices into nodes. Each step costs the 3D distance between
        /// positions, and the estimate is the straight-line distance to goal. On reaching goal it
        /// walks Parents back to start and returns the indices from start to goal. If start equals
        /// goal it returns [start], and an unreachable goal returns an empty array.
        /// </summary>
        public static int[] FindPath(List<ModelInstance2> nodes, int start, int goal)
        {
            var state = default(PathState);

            state.Points = nodes;
            state.GoalIndex = goal;
            state.Frontier = new PriorityQueue<int>();
            state.Visited = new HashSet<int>();
            state.Parents = new Dictionary<int, int?>();
            state.Costs = new Dictionary<int, float>();

            state.Frontier.Enqueue(start, 0f);
            // The null parent marks start, so the walk-back loop turns it into −1 and stops there.
            state.Parents[start] = null;
            state.Costs[start] = 0f;

            PathNode current = default(PathNode);
            while (state.Frontier.GetCount() > 0)
            {
                // The queue has no way to lower an existing entry's priority, so a node can be
                // queued several times. A stale copy may be dequeued after the node was already
                // expanded, and expanding it again changes nothing because RelaxNeighbor accepts
                // only strictly cheaper costs.
                current.Index = state.Frontier.Dequeue();
                current.Data = state.Points[current.Index];

                if (current.Index == state.GoalIndex)
                {
                    var path = new List<int>();
                    while (current.Index != -1)
                    {
                        path.Add(current.Index);
                        int? parent = state.Parents[current.Index];
                        current.Index = parent.HasValue ? parent.GetValueOrDefault() : -1;
                    }

                    path.Reverse();
                    return path.ToArray();
                }

                // Visited is filled when a node is expanded, not when it is queued, so
                // RelaxNeighbor skips only neighbors that were already expanded.
                state.Visited.Add(current.Index);

                if (current.Data.MaterialIndex.HasValue)
                    RelaxNeighbor(current.Data.MaterialIndex.Value, ref state, ref current);
                if (current.Data.TextureIndex.HasValue)
                    RelaxNeighbor(current.Data.TextureIndex.Value, ref state, ref current);
            }

            return Array.Empty<int>();
        }

        /// <summary>
        /// Relaxes one edge: the cost through current is its recorded cost plus the distance
        /// between the two positions. A neighbor seen for the first time, or reached more cheaply,
        /// gets current as its parent, the new cost, and a queue entry with priority cost plus
        /// straight-line distance to goal. Example: current cost 5, edge length 3 and goal 4 away
        /// give cost 8 and priority 12.
        /// </summary>
        private static void RelaxNeighbor(int neighbor, ref PathState state, ref PathNode current)
        {
            if (state.Visited.Contains(neighbor))
                return;
            float cost = state.Costs[current.Index] + Vector3.Distance(current.Data.Position, state.Points[neighbor].Position);

            if (!state.Costs.ContainsKey(neighbor) || cost < state.Costs[neighbor])
            {
                state.Parents[neighbor] = current.Index;
                state.Costs[neighbor] = cost;
                float estimate = Vector3.Distance(state.Points[neighbor].Position,
                    state.Points[state.GoalIndex].Position);
                state.Frontier.Enqueue(neighbor, cost + estimate);
            }
        }

        /// <summary>
        /// Binary min-heap stored in a list: slot i has children at 2i + 1 and 2i + 2 and its
        /// parent at (i − 1) / 2, so items[0] holds the lowest priority after every operation.
        /// </summary>
        private class PriorityQueue<T0>
        {
            private readonly List<Tuple<T0, float>> items = new List<Tuple<T0, float>>();

            public int GetCount()
            {
                return items.Count;
            }

            public void Enqueue(T0 item, float priority)
            {
                items.Add(Tuple.Create(item, priority));

                // Sift-up: the new item swaps with its parent while it is strictly smaller, so an
                // equal priority stays below the earlier entry. Example: [2, 5, 3] plus 1 starts
                // at slot 3, swaps with the 5 and then the 2, and ends as [1, 2, 3, 5].
                for (var i = items.Count - 1; i > 0 && items[i].Item2 < items[(i - 1) / 2].Item2; i = (i - 1) / 2)
                {
                    var parent = items[(i - 1) / 2];
                    items[(i - 1) / 2] = items[i];
                    items[i] = parent;
                }
            }

            /// <summary>
            /// Removes and returns the lowest-priority item, throwing InvalidOperationException
            /// with EmptyQueueMessage when empty. The last item moves into the root and sinks,
            /// swapping with its smaller child until neither child is lower.
            /// </summary>
            public T0 Dequeue()
            {
                if (items.Count == 0)
                    throw new InvalidOperationException(Resources.StringTable.EmptyQueueMessage());

                T0 first = items[0].Item1;
                // With a single item, the last slot is the root, so it is copied onto itself and
                // then removed, leaving the list empty.
                items[0] = items[items.Count - 1];
                items.RemoveAt(items.Count - 1);

                var index = 0;

                while (index * 2 + 1 < items.Count)
                {
                    var child = index * 2 + 1;
                    if (index * 2 + 2 < items.Count && items[index * 2 + 2].Item2 < items[child].Item2)
                        child = index * 2 + 2;
                    if (items[index].Item2 <= items[child].Item2)
                    {
                        break;
                    }

                    var swapped = items[index];
                    items[index] = items[child];
                    items[child] = swapped;
                    index = child;
                }

                return first;
            }
        }

        /// <summary>
        /// Pairs a node index with the node read from PathState.Points, so RelaxNeighbor can use
        /// the current position without looking it up again.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct PathNode
        {
            public int Index;
            public ModelInstance2 Data;
        }

        /// <summary>
        /// Holds the search state shared by FindPath and RelaxNeighbor. It is passed by ref, so
        /// GoalIndex and the collection references are shared rather than copied on each call.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct PathState
        {
            public HashSet<int> Visited;
            public Dictionary<int, float> Costs;
            public List<ModelInstance2> Points;
            public Dictionary<int, int?> Parents;
            public int GoalIndex;
            public PriorityQueue<int> Frontier;
        }
    }
}
