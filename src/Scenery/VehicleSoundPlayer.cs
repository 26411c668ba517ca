/*
 * Queues and plays spoken stop announcements for a vehicle moving along a list of stops.
 * Initialize builds one sound point per stop from parallel arrays and attaches extra sound groups.
 * Update is called repeatedly with the vehicle's state: it starts queued sounds one at a time and
 * turns flags into announcements of the current or next stop. Those flags come from SetTarget,
 * RequestTarget, Trigger or Update's own distance, door and signal checks. Initialize must run
 * before Update, which indexes soundPoints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Resources;

namespace Scenery
{
    internal class VehicleSoundPlayer
    {
        private SoundPoint[] soundPoints;
        private readonly SoundEffectInstance gongSound;
        private readonly SoundEffectInstance nextStopSound;
        private readonly SoundEffectInstance finalStopNextSound;
        private readonly SoundEffectInstance finalStopSound;
        private readonly SoundEffectInstance noticeSound;
        private readonly SoundEffectInstance requestStopSound;
        /// <summary>
        /// The instance last started; the next queued sound starts only once this one reports
        /// Stopped. It begins as the gong, which stays stopped until played.
        /// </summary>
        private SoundEffectInstance currentSound;
        private int nextIndex;
        private int lastIndex;

        private readonly Queue<SoundEffectInstance> queue = new Queue<SoundEffectInstance>();
        private int currentIndex = 0;
        /// <summary>
        /// Modes 1 to 3 select the conditions checked in Update; mode 0 leaves announcing to
        /// Trigger.
        /// </summary>
        private readonly int nextMode = 0;
        private readonly int currentMode = 0;
        /// <summary>
        /// One-shot requests: Update enqueues the matching sounds and then clears them.
        /// </summary>
        private bool announceCurrent = false;
        private bool announceNext = false;
        /// <summary>
        /// Set when a notice comes due before the next stop was announced; the notice then joins
        /// that announcement.
        /// </summary>
        private bool noticePending;
        private readonly string voiceFolder;
        private bool enabled = false;
        private bool wasDoorsOpen = false;
        private bool hornRequested = false;
        /// <summary>
        /// Falls by twice deltaTime on each Update. While it is positive, Update stops after the
        /// current-stop block unless the doors have just opened.
        /// </summary>
        private float cooldown = 0f;
        private float distanceToStop = 0f;
        private float distanceFromAnnounced = 0f;
        private bool wasHoldSignal = false;
        private bool nextAnnounced = true;
        private bool currentAnnounced = false;

        /// <summary>
        /// Loads the six fixed sounds. Only the gong's path depends on gongVariant; the spoken ones
        /// depend on voiceFolder.
        /// </summary>
        public VehicleSoundPlayer(
          char gongVariant, string voiceFolder, int nextMode
        , int currentMode)
        {
            this.voiceFolder = voiceFolder;
            gongSound = Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text86()
              + gongVariant + StringTable.Text87(), 1);
            nextStopSound = Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text88()
              + this.voiceFolder + StringTable.Text89(), 1);
            finalStopNextSound = Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text88()
              + this.voiceFolder + StringTable.Text90(), 1);
            finalStopSound = Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text88()
              + this.voiceFolder + StringTable.Text91(), 1);
            noticeSound = Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text88()
              + this.voiceFolder + StringTable.Text92(), 1);
            requestStopSound = Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text88()
              + this.voiceFolder + StringTable.Text93(), 1);
            this.nextMode = nextMode;
            this.currentMode = currentMode;
            currentSound = gongSound;
        }
        public void Update(
            int stopIndex, Vector3 position
          , bool isEnabled, float deltaTime, float speed
          , bool doorsOpen, bool holdSignal
          , int stopCounter, int blockCount
          , bool suppressNotice)
        {
            // Clamping keeps both indices inside soundPoints: with 5 points, a nextIndex of 5 left
            // by next mode 1 becomes 4 before it is used below.
            stopIndex = MathHelper.Clamp(stopIndex, 0
              , soundPoints.Length - 1);
            nextIndex = MathHelper.Clamp(nextIndex, 0
              , soundPoints.Length - 1);
            enabled = isEnabled;
            cooldown -= 2 * deltaTime;
            // Playback runs before anything is enqueued, so sounds queued during this call start
            // on a later call.
            if (queue.Count > 0
             && currentSound.State == SoundState.Stopped)
            {
                currentSound = queue.Dequeue();
                currentSound.Play();
            }
            // A current-stop announcement is the gong, the stop name, every group with IsLooped
            // false and, at the last stop, the final-stop sound.
            if (announceCurrent)
            {
                queue.Enqueue(gongSound);
                queue.Enqueue(soundPoints[stopIndex].GetSound());
                foreach (SoundGroup group in soundPoints[stopIndex]
                  .Groups)
                {
                    if (group.IsLooped) continue;
                    foreach (var sound in group.Sounds)
                        queue.Enqueue(sound);
                }
                if (stopIndex == soundPoints.Length - 1)
                {
                    queue.Enqueue(finalStopSound);
                }
                announceCurrent = false;
                // Rearms the next-stop logic everywhere except at the last stop.
                nextAnnounced = stopIndex == soundPoints.Length - 1;
            }
            // Returning here also skips the bookkeeping at the end, so wasDoorsOpen, wasHoldSignal
            // and lastIndex keep their older values.
            if (cooldown > 0f
             && (!doorsOpen || wasDoorsOpen)) return;
            // A next-stop announcement is the next-stop phrase and the name, then a request-stop
            // prompt if HasBrake and the final-stop-next sound for the last point. It ends with
            // every group with IsLooped true and any pending notice.
            if (announceNext)
            {
                queue.Enqueue(nextStopSound);
                queue.Enqueue(soundPoints[nextIndex].GetSound());
                if (soundPoints[nextIndex].HasBrake)
                    queue.Enqueue(requestStopSound);
                if (nextIndex == soundPoints.Length - 1)
                {
                    queue.Enqueue(finalStopNextSound);
                }
                foreach (SoundGroup group in soundPoints[nextIndex]
                  .Groups)
                {
                    if (!group.IsLooped) continue;
                    foreach (var sound in group.Sounds)
                        queue.Enqueue(sound);
                }
                if (noticePending)
                {
                    queue.Enqueue(noticeSound);
                    noticePending = false;
                }
                announceNext = false;
            }
            // When the doors have just closed, clears currentAnnounced. A 1-in-29 draw (Next(1,
            // 30) returns 1 to 29) then raises the horn, but only with stopCounter above 6 and
            // blockCount not positive. The same draw plays or defers the notice.
            if (!doorsOpen && wasDoorsOpen && !suppressNotice)
            {
                currentAnnounced = false;
                if (Simulation2.GeometryUtil.SharedRandom
                  .Next(1, 30) == 1 && stopCounter > 
                  6 && !(blockCount > 0))
                {
                    hornRequested = true;
                    if (nextAnnounced) queue.Enqueue(noticeSound);
                    else noticePending = true;
                }
            }
            distanceToStop = soundPoints[stopIndex].DistanceTo(position);
            if (!currentAnnounced)
            {
                // Mode 1 fires within 1600 of the stop when enabled, and mode 2 also needs speed
                // under 230. Mode 3 waits for open doors while enabled. Open doors alone fire
                // modes 1 and 2.
                switch (currentMode)
                {
                    case 1:
                        if ((distanceToStop < 1600f && enabled) | doorsOpen)
                        {
                            announceCurrent = true;
                            currentAnnounced = true;
                            currentIndex = stopIndex;
                        }
                        break;
                    case 2:
                        if ((distanceToStop < 1400f && speed < 230f && enabled) | doorsOpen)
                        {
                            announceCurrent = true;
                            currentAnnounced = true;
                            currentIndex = stopIndex;
                        }
                        break;
                    case 3:
                        if (doorsOpen && enabled)
                        {
                            announceCurrent = true;
                            currentAnnounced = true;
                            currentIndex = stopIndex;
                        }
                        break;
                }
            }
            if (nextAnnounced == false)
            {
                // Mode 1 announces stopIndex + 1 at once. Mode 2 waits for the hold signal to drop
                // or the doors to close, uses the previous call's stop plus one and sets cooldown
                // to 9. Mode 3 waits until the vehicle is more than 400 from the stop last
                // announced as current, with the doors shut and no current announcement marked,
                // then announces stopIndex itself.
                switch (nextMode)
                {
                    case 1:
                        nextIndex = stopIndex + 1;
                        announceNext = true;
                        nextAnnounced = true;
                        break;
                    case 2:
                        if ((wasHoldSignal && !holdSignal) || (!doorsOpen && wasDoorsOpen))
                        {
                            nextIndex = lastIndex + 1;
                            announceNext = true;
                            nextAnnounced = true;
                            cooldown = 9f;
                        }
                        break;
                    case 3:
                        if (distanceFromAnnounced > 400f && !currentAnnounced
                          && !doorsOpen)
                        {
                            nextIndex = stopIndex;
                            announceNext = true;
                            nextAnnounced = true;
                        }
                        break;
                }
            }
            // After a full pass, cooldown is at least 2, so the next call still sees it positive
            // unless 2 * deltaTime reaches 2.
            if (cooldown < 2f) cooldown = 2f;
            // Measured from the stop last announced as current, for next mode 3 on the following
            // call.
            distanceFromAnnounced = soundPoints[currentIndex]
              .DistanceTo(position);
            // Saved so the next call can detect changes in the doors and the hold signal.
            wasDoorsOpen = doorsOpen;
            wasHoldSignal = holdSignal;
            lastIndex = stopIndex;
        }
        /// <summary>
        /// positions and hasBrakes must be at least as long as names. soundPoints is rebuilt, which
        /// drops any groups attached earlier.
        /// </summary>
        public void Initialize(Vector3[] positions,
            string[] names, bool[] hasBrakes,
            string[] groupDefinitions)
        {
            currentIndex = 0;
            soundPoints =
              new SoundPoint[names.Length];
            for (int i = 0; i <
              names.Length; i++)
                soundPoints[i] =
                  new SoundPoint(positions[i],
                    names[i],
                    hasBrakes[i], voiceFolder);
            // Each definition splits on ':' into an index, a flag compared with
            // StringTable.Text94() and a comma-separated name list. An unparsable index becomes 0,
            // an out-of-range one is clamped, and fewer than three parts throws.
            foreach (var definition in groupDefinitions)
            {
                var parts
                  = definition.Split(new[] { ':' });
                int index;
                if (int.TryParse(parts[0],
                  out int parsed))
                    index = parsed;
                else
                    index = 0;
                index = MathHelper
                  .Clamp(index, 0,
                    soundPoints
                    .Length - 1);
                SoundGroup group
                  = new SoundGroup(parts[1]
                    == StringTable.Text94(),
                      parts[2]
                      .Split(new[] { ',' }),
                      voiceFolder);
                soundPoints[index]
                  .Groups
                  .Add(group);
            }
            // Leaves the player disabled until an Update passes isEnabled.
            currentAnnounced = false;
            enabled = false;
        }
        /// <summary>
        /// A negative index becomes 0. announce = true queues the next stop now and marks it done.
        /// false clears both flags, so Update's next-mode rules can announce later.
        /// </summary>
        public void SetTarget(int index,
          bool announce = true)
        {
            nextIndex = index < 0 ?
              0 : index;
            announceNext = announce;
            nextAnnounced = announce;
            currentAnnounced = false;
        }
        /// <summary>
        /// With nextMode 0 it only clears currentAnnounced. Otherwise it announces again if
        /// currentMode is 3 or the next stop wasn't announced yet; nextAnnounced never returns to
        /// false here.
        /// </summary>
        public void RequestTarget(int index)
        {
            currentAnnounced = false;
            if (nextMode != 0)
            {
                nextIndex = index;
                announceNext = currentMode == 3 || !nextAnnounced;
                nextAnnounced = announceNext
                  || nextAnnounced;
            }
        }
        /// <summary>
        /// A new index rearms the next announcement. With currentMode 0 and distanceToStop under
        /// 1800 from the last Update, it announces index as current. Failing that, with nextMode 0
        /// and nothing announced, it announces index as next.
        /// </summary>
        public void Trigger(int index)
        {
            if (!(nextIndex == index))
                nextAnnounced = false;
            if (distanceToStop < 1800f
              && !currentAnnounced
                && currentMode == 0)
            {
                currentIndex = index;
                announceCurrent = true;
                currentAnnounced = true;
            }
            else if ((!nextAnnounced &&
              !currentAnnounced) && nextMode
                == 0)
            {
                nextIndex = index;
                announceNext = true;
                nextAnnounced = true;
            }
        }
        /// <summary>
        /// Read-and-clear: returns true once for each horn request raised in Update.
        /// </summary>
        public bool TakeHornRequest()
        {
            if (hornRequested)
            {
                hornRequested = false;
                return true;
            }
            return false;
        }
        public static string BasePath = StringTable.Text48();
        private class SoundPoint
        {
            private readonly
              SoundEffectInstance sound;
            private readonly
              Vector3 position;
            public readonly bool HasBrake;

            public readonly List<SoundGroup> Groups = new List<SoundGroup>();
            public SoundPoint(
                  Vector3 u
                , string name
                , bool hasBrake
                , string folder)
            {
                position = u;
                HasBrake = hasBrake;
                // Falls back to StringTable.FallbackSoundName() when the named file isn't found.
                sound = File
                  .Exists(StringTable.SoundsFolderPath() +
                    folder +
                    StringTable.Text138() + name + StringTable.Text87())
                    ? Simulation2.GeometryUtil.LoadSoundInstance(StringTable.Text88()
                      + folder + StringTable.Text138() + name + StringTable.Text87()
                      , 1)
                    : Simulation2.GeometryUtil.LoadSoundInstance(StringTable.FallbackSoundName()
                      , 1);
            }
            public SoundEffectInstance GetSound()
            {
                return sound;
            }
            public float DistanceTo(Vector3 cil)
            {
                return Vector3.Distance(
                  position, cil);
            }
        }
        /// <summary>
        /// Extra sounds attached to a stop; IsLooped decides whether they follow the current-stop
        /// or the next-stop announcement.
        /// </summary>
        private class SoundGroup
        {
            public readonly bool IsLooped;
            public readonly
              SoundEffectInstance[] Sounds;
            public SoundGroup(bool isLooped
              , string[] names
              , string folder)
            {
                IsLooped = isLooped;
                // One instance per name, with the same fallback as SoundPoint for missing files.
                Sounds =
                  new SoundEffectInstance[names.Length];
                for (int i = 0;
                  i < names.Length; i++)
                    Sounds[i] =
                      File.Exists(StringTable.SoundsFolderPath()
                      + folder +
                        StringTable.Text138() + names[i] + StringTable.Text87())
                        ? Simulation2.GeometryUtil.LoadSoundInstance(
                        StringTable.Text88() + folder
                        + StringTable.Text138() + names[i] + StringTable.Text87()
                        , 1)
                        : Simulation2.GeometryUtil.LoadSoundInstance(StringTable.FallbackSoundName()
                        , 1);
            }
        }
    }
}
