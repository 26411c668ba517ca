/*
 * Advances one frame of the simulation held by EntityQueries, with every rate scaled by the
 * elapsed seconds. On a repeating timer it re-aligns junction signals from the trains in range.
 * Each frame it also steps a numbered phase sequence, driven by the lead train trains[0] against
 * boundsNear and boundsFar, which feeds brakeForce, rise, sweepAngle and the defaultStates light
 * codes. Once per whole second of game time it blinks those codes, advances late phases and
 * expires platforms, and on a separate idle timer it binds nearby trains to control links and
 * steps each link slot through a tag sequence. It then redraws changed billboards, opens or closes
 * crossings, tests train contacts into breached, fades ambient sounds and calls UpdateVehicles.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Scenery;
using Resources;

namespace Simulation2
{
    partial class EntityQueries
    {
        /// <summary>
        /// elapsed drives every rate and timer below. gameTime supplies only the whole-second
        /// counter, and keyboard is kept as previousKeyboard at the end.
        /// </summary>
        public void Update(GameTime gameTime, KeyboardState keyboard, MouseState mouse, float elapsed)
        {
            // The ambient fade near the end reads this copy rather than elapsed.
            deltaTime = elapsed;
            cameraZoom -= 1f * elapsed;
            // cameraZoom and idleTime both fall by one per second. idleTime gates the control-link
            // scan further down, which sets it again.
            idleTime -= 1f * elapsed;
            // Whole seconds are compared with lastSecond both in the phase block and in the
            // platform loop, so that work runs once per second.
            int second = (int)gameTime.TotalGameTime.TotalSeconds;
            UpdateGaugeLevels();
            // The timer falls at 0.81 per second and is reset to 1 after the junction pass, so
            // that pass runs about every 1.23 seconds (1 / 0.81).
            spawnTimer -= 0.81f * elapsed;
            
            if (spawnTimer <= 0f)
            {
                // Junction state 0 reacts to the first train reported in range. State 1 ignores
                // trains and follows only the Count of its Group segment.
                for (int i = 0; i < junctionNodes.Length; i++)
                {
                    if (junctionNodes[i].State == 0)
                    {
                        for (int t = 0; t < trains.Count; t++)
                        {
                            if (junctionNodes[i].IsInRange(trains[t].Slot, trains[t].Bounds.Center))
                            {
                                // With a Variant segment, that segment must be unlocked with Count
                                // -2. If the Group segment also has Count -2, the junction aligns
                                // left once no train is in the Variant block. Otherwise it aligns
                                // right only when the nearest vehicle is over 4000 away and
                                // exactly one train is in the Group block.
                                if (junctionNodes[i].Variant > -1)
                                {
                                    if (!segments[junctionNodes[i].Variant].Locked && segments[junctionNodes[i].Variant].Count == -2) 
                                    {
                                        if (segments[junctionNodes[i].Group].Count == -2)
                                        {
                                            if (CountTrainsInBlock(junctionNodes[i].Variant) == 0) SetJunctionSignal(i, Alignment.AlignLeft);
                                        }
                                        else if (DistanceToNearestVehicle(i) > 4000f && CountTrainsInBlock(junctionNodes[i].Group) == 1) SetJunctionSignal(i, Alignment.AlignRight);
                                    }
                                }
                                else if (segments[junctionNodes[i].Group].Count == -2) SetJunctionSignal(i, Alignment.AlignLeft);
                                // The search ends at the first train in range whether or not a
                                // signal changed, so later trains are not checked for this
                                // junction.
                                break;
                            }
                        }
                    }
                    else if (junctionNodes[i].State == 1)
                    {
                        if (segments[junctionNodes[i].Group].Count == -2)
                        {
                            // Radius, truncated to int, is the entity index passed to carModel.
                            // State 0 goes with the left alignment, and state 2 with the center
                            // alignment below.
                            carModel.SetEntityState((int)junctionNodes[i].Radius, 0, 0);
                            SetJunctionSignal(i, Alignment.AlignLeft);
                        }
                        else 
                        {
                            carModel.SetEntityState((int)junctionNodes[i].Radius, 2, 0);
                            SetJunctionSignal(i, Alignment.AlignCenter);
                        }
                    }
                }
                // The array has one entry per train in list order, each being that train's Slot
                // mapped through indexMap.
                int[] slots = new int[trains.Count];
                for (int t = 0; t < trains.Count; t++) slots[t] = indexMap[trains[t].Slot];
                carModel.UpdateLightControllers(slots);
                spawnTimer = 1f;
            }
            // Runs every frame, independent of the timer above.
            for (int i = 0; i < junctionNodes.Length; i++) junctionNodes[i].Animate(elapsed);
            // Phase 0 leaves the sequence idle. Phases 1–2 wait on boundsNear, 3–4 raise and lower
            // rise, 5–6 wait on boundsFar, and 7–8 raise and lower again. From 9 onward climbSpeed
            // only drains.
            if (phase > 0)
            {
                if (phase < 3)
                {
                    if (phase == 1)
                    {
                        // The lead train's distance picks code 6, 7 or 8 for defaultStates[1]. For
                        // example, 120 gives 7, while 190 or more leaves the code to the blink
                        // below.
                        float distance =  Vector3.Distance(boundsNear.Center, trains[0].Bounds.Center);
                        if (distance < 90f) defaultStates[1] = 6;
                        else if (distance < 140f) defaultStates[1] = 7;
                        else if (distance < 190f) defaultStates[1] = 8;
                    }
                    // Entering boundsNear moves phase 1 to 2, and in phase 2 a Weight below 4
                    // moves on to 3. Leaving the box while in phase 2 skips straight to 5, past
                    // the raise.
                    if (trains[0].Bounds.Intersects(boundsNear))
                    {
                        if (phase == 1) SetPhase(2);
                        else if (trains[0].Weight < 4f) SetPhase(3);
                    }
                    else if (phase == 2) SetPhase(5);
                }
                else if (phase == 3)
                {
                    // climbSpeed rises 100 per second and may end slightly above 50. brakeForce
                    // accumulates climbSpeed × 9 per second in every phase from 3 to 8.
                    if (climbSpeed < 50f) climbSpeed += 100f * elapsed;

                    brakeForce += climbSpeed * 9f * elapsed;
                    // rise starts in the same frame climbSpeed reaches 50, at 3 per second, so 0
                    // to 50 takes about 16.7 seconds before phase 4.
                    if (climbSpeed >= 50f && rise < 50f) rise += 3f * elapsed;
                    else if (rise >= 50f) SetPhase(4);
                }
                else if (phase == 4)
                {
                    // When rise is at or below 0 phase 5 starts, so rise can end a little under 0.
                    if (rise > 0f) rise -= 3f * elapsed;
                    else SetPhase(5);
                    brakeForce += climbSpeed * 9f * elapsed;
                }
                else if (phase == 5 || phase == 6)
                {
                    // In phases 5 and 6 climbSpeed drains to exactly 0, while offsetX grows toward
                    // 50 and sweepAngle accumulates offsetX × 9 per second.
                    if (climbSpeed > 0f) climbSpeed -= 100f * elapsed;
                    else if (climbSpeed <= 0f) climbSpeed = 0f;

                    if (offsetX < 50f) offsetX += 100f * elapsed;

                    sweepAngle += offsetX * 9f * elapsed;
                    brakeForce += climbSpeed * 9f * elapsed;
                    if (phase == 5)
                    {
                        // This uses the same banding as phase 1 but measures to HitBounds with
                        // tighter bands: below 50 gives 6, below 100 gives 7 and below 150 gives
                        // 8, for defaultStates[2].
                        float distance = Vector3.Distance(boundsNear.Center, trains[0].HitBounds.Center);
                        if (distance < 50f) defaultStates[2] = 6;
                        else if (distance < 100f) defaultStates[2] = 7;
                        else if (distance < 150f) defaultStates[2] = 8;
                    }
                    // Reaching boundsFar in phase 5 arms one crossing and moves to 6, and in phase
                    // 6 a Weight under 4 moves to 7. Leaving boundsFar during phase 6 jumps to 9,
                    // skipping the second raise.
                    if (trains[0].HitBounds.Intersects(boundsFar))
                    {
                        if (phase == 5)
                        {
                            // Only the first lane whose Category equals endNodeId and whose
                            // Threshold is exactly 0.706f is used, and its Layer indexes
                            // crossings. Phase 6 is set even when no lane matches.
                            for (ushort l = 0; l < lanes.Count; l++)
                                if (lanes[l].Category == endNodeId && lanes[l].Threshold == 0.706f)
                                {
                                    Trigger crossing = crossings[lanes[l].Layer];
                                    // Armed makes the crossing loop below widen that crossing's
                                    // Spread toward its maximum.
                                    crossing.Armed = true;
                                    crossings[lanes[l].Layer] = crossing;
                                    break;
                                }
                            SetPhase(6);
                        }
                        else if (trains[0].Weight < 4f) SetPhase(7);
                    }
                    else if (phase == 6) SetPhase(9);
                }
                else if (phase == 7)
                {
                    // Phase 7 mirrors phase 3 but also winds offsetX back to 0, so sweepAngle
                    // slows while rise climbs to 50 for phase 8.
                    if (climbSpeed < 50f) climbSpeed += 100f * elapsed;

                    if (offsetX > 0f) offsetX -= 100f * elapsed;
                    else if (offsetX <= 0f) offsetX = 0f;

                    sweepAngle += offsetX * 9f * elapsed;
                    brakeForce += climbSpeed * 9f * elapsed;
                    if (climbSpeed >= 50f && rise < 50f) rise += 3f * elapsed;
                    else if (rise >= 50f) SetPhase(8);
                }
                else if (phase == 8)
                {
                    if (rise > 0f) rise -= 3f * elapsed;
                    else SetPhase(9);
                    brakeForce += climbSpeed * 9f * elapsed;
                }
                else if (phase >= 9)
                {
                    // From phase 9 only climbSpeed keeps draining; rise, offsetX and brakeForce
                    // are left as they are.
                    if (climbSpeed > 0f) climbSpeed -= 100f * elapsed;
                    else if (climbSpeed <= 0f) climbSpeed = 0f;
                }
            }
            if (lastSecond != second)
            {
                // hasSignalUpdate is set here and is not cleared anywhere in this method.
                hasSignalUpdate = true;
                // In phases 9 to 24 the phase advances by one per second, so 9 reaches 25 after 16
                // seconds and stays there.
                if (phase > 0)
                {
                    if (phase == 1)
                    {
                        // defaultStates[0] swaps between 0 and 1, and defaultStates[1] swaps
                        // between 0 and 5. A value outside those pairs, such as 6 to 8 from the
                        // distance bands, is left alone that second.
                        if (defaultStates[0] == 1) defaultStates[0] = 0;
                        else if (defaultStates[0] == 0) defaultStates[0] = 1;
                        if (defaultStates[1] == 5) defaultStates[1] = 0;
                        else if (defaultStates[1] == 0) defaultStates[1] = 5;
                    }
                    else if (phase == 5)
                    {
                        // Phase 5 blinks the next pair: defaultStates[1] between 0 and 1, and
                        // defaultStates[2] between 0 and 5.
                        if (defaultStates[1] == 1) defaultStates[1] = 0;
                        else if (defaultStates[1] == 0) defaultStates[1] = 1;
                        if (defaultStates[2] == 5) defaultStates[2] = 0;
                        else if (defaultStates[2] == 0) defaultStates[2] = 5;
                    }
                    else if (phase >= 9 && phase < 25) SetPhase((ushort)(phase + 1));
                    // This check runs in every active phase. It takes the first zone whose Index
                    // and Parent are both -1 and measures to the node position of lane
                    // activeStateCode.
                    int zoneIndex = zones.FindIndex(zone => zone.Index == -1 && zone.Parent == -1);
                    if (zoneIndex > -1)
                    {
                        float zoneDistance = Vector3.Distance(zones[zoneIndex].Origin, GetNodePosition(lanes[activeStateCode].Category, lanes[activeStateCode].Threshold));
                        // Closer than 50 raises the alarm. Once it is raised, a distance over 1100
                        // ends the sequence by setting phase to 0 directly. Between 50 and 1100
                        // nothing changes.
                        if (zoneDistance < 50f && !alarmRaised) alarmRaised = true;
                        else if (zoneDistance > 1100f && alarmRaised)
                        {
                            phase = 0;
                            alarmRaised = false;
                        }
                    }
                }
                else
                {
                    // While idle, defaultStates[0] alternates between 2 and 4 each second, and any
                    // other value becomes 2.
                    if (defaultStates[0] == 2) defaultStates[0] = 4;
                    else defaultStates[0] = 2;
                }
            }
            int targetNode = 0;
            for (ushort p = 0; p < platforms.Count; p++)
            {
                ModelInstance2 platform = platforms[p];
                if (platform.IsVisible)
                {
                    // A visible platform turns toward a positive limit while IsDirty and a
                    // negative one while not, at 4 per second, with LocalMatrix rebuilt as a Y
                    // rotation of Scale degrees. The three named platforms stop at +1 instead of
                    // +1.6, and only the first of them also stops at −1 instead of −1.6. A step
                    // can overshoot a limit slightly.
                    if (platform.IsDirty && platform.Scale < ((platform.Name == StringTable.Mh() || platform.Name == StringTable.Mi() || platform.Name == StringTable.MI()) ? 1f : 1.6f))
                    {
                        platform.Scale += 4f * elapsed;
                        platform.LocalMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(platform.Scale));
                    }
                    else if (!platform.IsDirty && platform.Scale > (platform.Name == StringTable.Mh() ? -1f : -1.6f))
                    {
                        platform.Scale -= 4f * elapsed;
                        platform.LocalMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(platform.Scale));
                    }
                }
                else
                {
                    // A hidden platform returns Scale toward 0: dirty ones come down from above
                    // and clean ones come up from below.
                    if (platform.IsDirty && platform.Scale > 0f)
                    {
                        platform.Scale -= 4f * elapsed;
                        platform.LocalMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(platform.Scale));
                    }
                    else if (!platform.IsDirty && platform.Scale < 0f)
                    {
                        platform.Scale += 4f * elapsed;
                        platform.LocalMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(platform.Scale));
                    }
                }
                // PrimitiveCount -2 marks a platform as inactive; any other value keeps the fade
                // and expiry running.
                if (platform.PrimitiveCount > -2)
                {
                    // FadeDistance sweeps down at 15 per second and wraps from below -3 back to 3,
                    // a cycle of about 0.4 seconds (6 / 15).
                    platform.FadeDistance -= 15f * elapsed;
                    if (platform.FadeDistance < -3f) platform.FadeDistance = 3f;
                    if (lastSecond != second)
                    {
                        // LodIndex counts whole seconds. When it reaches 1, a zone naming the
                        // platform's StartIndex or Id in Steps or Repeats renews it for 240
                        // seconds. With no such zone the platform is deactivated.
                        platform.LodIndex--;
                        if (platform.LodIndex == 1)
                        {
                            for (ushort z = 0; z < zones.Count; z++)
                                if (zones[z].Steps == platform.StartIndex || zones[z].Steps == platform.Id || zones[z].Repeats == platform.StartIndex || zones[z].Repeats == platform.Id)
                                {
                                    platform.LodIndex = 240;
                                    break;
                                }
                            if (platform.LodIndex == 1)
                            {
                                platform.PrimitiveCount = -2;
                                platform.LodIndex = 0;
                            }
                        }
                        // The target is the Repeats of the first closed zone whose Parent equals
                        // this PrimitiveCount, translated from a platform Id to that platform's
                        // StartIndex. With no match it stays 0. If the next node after the
                        // platform's StartIndex or Id is the target, the platform is deactivated.
                        targetNode = 0;
                        for (ushort z = 0; z < zones.Count; z++)
                            if (zones[z].Parent == platform.PrimitiveCount && zones[z].Closed)
                            {
                                targetNode = zones[z].Repeats;
                                break;
                            }
                        for (int k = 0; k < platforms.Count; k++)
                        {
                            if (platforms[k].Id == targetNode)
                            {
                                targetNode = platforms[k].StartIndex;
                                break;
                            }
                        }
                        if (GetNextNode(platform.StartIndex) == targetNode)
                        {
                            platform.PrimitiveCount = -2;
                            platform.LodIndex = 0;
                        }
                        else if (GetNextNode(platform.Id) == targetNode)
                        {
                            platform.PrimitiveCount = -2;
                            platform.LodIndex = 0;
                        }
                    }
                }
                else if (platform.FadeDistance < 3f)
                {
                    platform.FadeDistance -= 15f * elapsed;
                    if (platform.FadeDistance < -3f) platform.FadeDistance = 3f;
                }
                platforms[p] = platform;
            }

            // Any slot holding a train sets idleTime to 0.1, so scans repeat every tenth of a
            // second while work is pending. nearest collects the closest candidate distance found
            // for free slots.
            if (idleTime <= 0f)
            {
                float nearest = 10000f;
                float dist; float best = 10000f;
                for (int c = 0; c < controlLinks.Count; c++)
                {
                    for (int slot = 0; slot < controlLinks[c].Links.Length; slot++)
                    {
                        // Each slot whose tag is not -1 adds the frame step to Scale, so a link
                        // with three such slots grows three times as fast.
                        if (controlLinks[c].Tags[slot] != -1)
                        {
                            controlLinks[c].Scale += 1f * elapsed;
                        }
                        // Links[slot] holds a bound train Kind, and -2 marks a free slot that the
                        // else branch fills.
                        if (controlLinks[c].Links[slot] > -2)
                        {
                            bool allowed = true;
                            RenderItem link = controlLinks[c];
                            idleTime = 0.1f;
                            // The tags run -1 then 0 after entity state 2 is set. Tag 0 applies
                            // the change and moves to 1 once allowed, 1 writes labels and moves to
                            // 2, and 2 moves to 3 after the train passes, else back to 1. Tags 3
                            // to 49 count up once per scan, and 50 resets the group.
                            if (link.Tags[slot] == -1)
                            {
                                if (link.Level == 0) carModel.SetEntityState(link.Indices[slot], 2, 0);
                                link.Tags[slot] = 0;
                            }
                            else if (link.Tags[slot] == 0)
                            {
                                if (slot == 0)
                                {
                                    // A Locked link takes state 1 or 0 from its Group platform's
                                    // visibility and clears Locked. Otherwise each Names entry is
                                    // split on '-' into three parts.
                                    int state = -1;
                                    bool held;
                                    if (link.Locked)
                                    {
                                        state = platforms[link.Group].IsVisible ? 1 : 0;
                                        link.Locked = false;
                                    }
                                    else
                                    {
                                        for (int n = 0; n < link.Names.Length; n++)
                                        {
                                            string[] parts = link.Names[n].Split('-');
                                            for (int t = 0; t < trains.Count; t++)
                                            {
                                                if (trains[t].Kind == link.Links[slot])
                                                {
                                                    // Only the first train with the slot's Kind is
                                                    // tested per entry. It matches when Owner equals
                                                    // part 0 and Name equals part 1, or when part 1 is
                                                    // Text404(). Part 2 then becomes the state, and a
                                                    // later match overrides an earlier one; for example,
                                                    // "A-B-3" against owner A and name B gives 3.
                                                    if (trains[t].Owner == parts[0] && (trains[t].Name == parts[1] || parts[1] == StringTable.Text404())) state = Convert.ToInt16(parts[2]);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (state == -1) state = link.Slot;
                                    held = ShouldHoldSignal(c, state);
                                    // On a three-slot link a held signal waits if slot 1 is bound
                                    // and past tag 0. Otherwise slot 1's entity gets state 2, and
                                    // Enabled records this.
                                    if (link.Links.Length == 3 & held)
                                    {
                                        if (link.Links[1] > -2 && link.Tags[1] > 0) allowed = false;
                                        else
                                        {
                                            carModel.SetEntityState(link.Indices[1], 2, 0);
                                            link.Enabled = true;
                                        }
                                    }
                                    // When not allowed, the tag stays 0 and the step is retried on
                                    // the next scan.
                                    if (allowed) TrySetSwitch(FindNodeIndex(link.Alternates[0]), link.Links[0], link.Center, state, true, false);
                                }
                                else if (slot == 1)
                                {
                                    // Slot 1 hides the Count platform unless slot 0 is bound with
                                    // Enabled set, or slot 2 is bound.
                                    if (link.Links[0] > -2 && link.Enabled) allowed = false;
                                    if (link.Links[2] > -2) allowed = false;
                                    if (allowed)
                                    {
                                        platforms[link.Count].IsVisible = false;
                                        carModel.SetEntityState(link.Indices[2], 2, 0);
                                    }
                                }
                                else if (slot == 2)
                                {
                                    // Slot 2 shows the Count platform unless slot 1 is bound while
                                    // Enabled is false.
                                    if (link.Links[1] > -2 && !link.Enabled) allowed = false;
                                    if (allowed)
                                    {
                                        platforms[link.Count].IsVisible = true;
                                        carModel.SetEntityState(link.Indices[1], 2, 0);
                                    }
                                }
                                if (allowed) link.Tags[slot] = 1;
                            }
                            else if (link.Tags[slot] == 1)
                            {
                                // Slot 0 reports on the Group platform and slots 1 and 2 on the
                                // Count platform, and the label picks Variant or Tier by that
                                // platform's visibility. The title always reads the Group
                                // platform's visibility.
                                int platformIndex = slot == 0 ? link.Group : link.Count;
                                if (link.Level == 0)
                                {
                                    link.Title = StringTable.adu() + ChooseStatusLabel(platforms[platformIndex].Name, platforms[link.Group].IsVisible, 0f, 0);
                                    link.Labels[slot] = GetTrackLabel(platforms[platformIndex].IsVisible ? link.Variant : link.Tier, true);
                                    carModel.SetEntityState(link.Indices[slot], 0, 0);
                                }
                                // Notes are written at every Level; the title, labels and entity
                                // state are written only at Level 0.
                                link.Notes[slot] = GetTrackLabel(platforms[platformIndex].IsVisible ? link.Variant : link.Tier, false);
                                link.Tags[slot] = 2;
                            }
                            else if (link.Tags[slot] == 2)
                            {
                                // The slot reaches 3 once its train's Team equals the node after
                                // Alternates[slot], or once the train is over 8000 from the
                                // center. Until then the tag falls back to 1, so the labels are
                                // rewritten every other scan.
                                for (int t = 0; t < trains.Count; t++)
                                {
                                    if (trains[t].Kind == link.Links[slot] && (trains[t].Team == GetNextNode(link.Alternates[slot]) || Vector3.Distance(trains[t].Position, link.Center) > 8000f))
                                    {
                                        link.Tags[slot] = 3;
                                        break;
                                    }
                                }
                                if (link.Tags[slot] == 2) link.Tags[slot] = 1;
                            }
                            else if (link.Tags[slot] >= 50)
                            {
                                // The link is stored before the reset and read back after it, so
                                // the reset works on the current tags and the final write-back
                                // keeps its changes.
                                controlLinks[c] = link;
                                ResetSignalGroup(c, slot);
                                link = controlLinks[c];
                            }
                            else if (link.Tags[slot] >= 3) link.Tags[slot]++;
                            // Whatever the tag, the slot is reset when no train has the bound
                            // Kind, or when that train is over 8000 from the link center.
                            bool found = false;
                            for (int t = 0; t < trains.Count; t++)
                                if (trains[t].Kind == link.Links[slot])
                                {
                                    found = true;
                                    if (Vector3.Distance(trains[t].Position, link.Center) > 8000f)
                                    {
                                        controlLinks[c] = link;
                                        ResetSignalGroup(c, slot);
                                        link = controlLinks[c];
                                    }
                                }
                            if (!found)
                            {
                                controlLinks[c] = link;
                                ResetSignalGroup(c, slot);
                                link = controlLinks[c];
                            }
                            controlLinks[c] = link;
                        }
                        else
                        {
                            // A free slot takes the nearest train not already bound to this link,
                            // within 8000 at Level 0 or 4000 otherwise. The train's Slot must be
                            // reached within 8 FindNodeIndex hops from Alternates[slot], and the
                            // walk stops at any node 7600 or more from the center.
                            int candidate = -2;
                            best = 10000f;
                            for (int t = 0; t < trains.Count; t++)
                            {
                                dist = Vector3.Distance(controlLinks[c].Center, trains[t].Position);
                                if (best > dist)
                                {
                                    if (!controlLinks[c].Links.Contains(trains[t].Kind))
                                    {
                                        if (dist < (controlLinks[c].Level == 0 ? 8000f : 4000f))
                                        {
                                            int hops = 8; int node = controlLinks[c].Alternates[slot];
                                            while (hops > 0)
                                            {
                                                if (node == trains[t].Slot)
                                                {
                                                    best = dist;
                                                    candidate = t;
                                                    break;
                                                }
                                                if (Vector3.Distance(heights[node].Position, controlLinks[c].Center) < 7600f) node = FindNodeIndex(node);
                                                else break;
                                                hops--;
                                            }
                                        }
                                    }
                                }
                            }
                            if (candidate > -2) controlLinks[c].Links[slot] = trains[candidate].Kind;
                            // best stays 10000 when no candidate was found.
                            if (nearest > best) nearest = best;
                        }
                    }
                }
                // idleTime is still at or below zero only when no slot held a train; otherwise the
                // 0.1 set above stands.
                if (idleTime <= 0f) idleTime = nearest < 11000f ? 1f : 4f;
            }
            for (ushort b = 0; b < labels.Count; b++)
            {
                // Any label other than Text48() marks a billboard that needs redrawing, and layers
                // 80 to 100 pass true as the last flag. Resetting the label to Text48() keeps the
                // billboard from being rendered again until a new label arrives.
                if (labels[b].Label != StringTable.Text48())
                {
                    Billboard billboard = labels[b];
                    if (billboard.Layer >= 80 && billboard.Layer <= 100)
                        billboard.Texture = animator.RenderGlyphRow(billboard.Texture, billboard.Highlighted, billboard.Primary, billboard.Secondary, billboard.Accent, billboard.Slot, 0, billboard.Layer, billboard.Label, true);
                    else billboard.Texture = animator.RenderGlyphRow(billboard.Texture, billboard.Highlighted, billboard.Primary, billboard.Secondary, billboard.Accent, billboard.Slot, 0, billboard.Layer, billboard.Label, false);
                    billboard.Texture = animator.CopyTargetToTexture(billboard.Texture, billboard.Layer);
                    billboard.Label = StringTable.Text48();
                    labels[b] = billboard;
                }
            }
            for (ushort n = 0; n < crossings.Count; n++)
            {
                Trigger crossing = crossings[n];
                // Armed crossings open and unarmed ones close, and the clamp lands on the frame
                // after a step passes the limit. The first name opens to 88 at 4 per second (about
                // 22 seconds from 0), and the other two open to 106 at 5 per second. Other names
                // are stored back unchanged.
                if (crossing.EventName == StringTable.aeN())
                {
                    if (crossing.Armed && crossing.Spread < 88f) crossing.Spread += 4f * elapsed;
                    else if (crossing.Armed && crossing.Spread > 88f) crossing.Spread = 88f;
                    else if (!crossing.Armed && crossing.Spread > 0f) crossing.Spread -= 4f * elapsed;
                    else if (!crossing.Armed && crossing.Spread < 0f) crossing.Spread = 0f;
                }
                else if (crossing.EventName == StringTable.aen())
                {
                    if (crossing.Armed && crossing.Spread < 106f) crossing.Spread += 5f * elapsed;
                    else if (crossing.Armed && crossing.Spread > 106f) crossing.Spread = 106f;
                    else if (!crossing.Armed && crossing.Spread > 0f) crossing.Spread -= 5f * elapsed;
                    else if (!crossing.Armed && crossing.Spread < 0f) crossing.Spread = 0f;
                }
                else if (crossing.EventName == StringTable.aeO())
                {
                    if (crossing.Armed && crossing.Spread < 106f) crossing.Spread += 5f * elapsed;
                    else if (crossing.Armed && crossing.Spread > 106f) crossing.Spread = 106f;
                    else if (!crossing.Armed && crossing.Spread > 0f) crossing.Spread -= 5f * elapsed;
                    else if (!crossing.Armed && crossing.Spread < 0f) crossing.Spread = 0f;
                }
                crossings[n] = crossing;
            }

            // A Kind -1 train only sets breached. It counts when its Bounds touch another train's
            // HitBounds with positive Weight, or its HitBounds touch another train's Bounds with
            // negative Weight, and the second case stops the other train with Weight 0 and Health
            // -20. Any other train whose Bounds hit another's HitBounds stops itself the same way.
            for (ushort i = 0; i < trains.Count; i++)
            {
                EntityRecord train = trains[i];
                for (ushort j = 0; j < trains.Count; j++)
                {
                    if (i == j) continue;
                    EntityRecord other = trains[j];
                    if (train.Kind == -1)
                    {
                        // Nothing in this method clears breached, so after it is set, Kind -1
                        // trains are not tested again here.
                        if (!breached)
                        {
                            if (train.Bounds.Intersects(other.HitBounds) && train.Weight > 0f)
                            {
                                breached = true;
                            }
                            else if (train.HitBounds.Intersects(other.Bounds) && train.Weight < 0f)
                            {
                                breached = true;
                                other.Weight = 0f;
                                other.Health = -20f;
                                trains[j] = other;
                            }
                        }
                    }
                    else
                    {
                        if (train.Bounds.Intersects(other.HitBounds))
                        {
                            train.Weight = 0f;
                            train.Health = -20f;
                            trains[i] = train;
                            break;
                        }
                    }
                }
            }
            // When no contact set breached, Kind -1 trains are also tested against every blocker
            // sphere, using both of their boxes.
            if (!breached)
            {
                for (ushort i = 0; i < trains.Count; i++)
                {
                    EntityRecord train = trains[i];
                    if (train.Kind == -1)
                    {
                        foreach (BoundingSphere blocker in blockers)
                        {
                            if (blocker.Intersects(train.Bounds) || blocker.Intersects(train.HitBounds))
                            {
                                breached = true;
                                break;
                            }
                        }
                    }
                }
            }

            // Only activeAmbient fades in, at 0.05 per second up to 0.65. Every other sound fades
            // out at 0.15 per second and is paused and zeroed at 0.02 or below. Play is called
            // each frame for any sound above 0.
            for (int i = 0; i < ambientSounds2.Count; i++)
            {
                if (activeAmbient == i)
                {
                    if (ambientSounds2[i].Volume < 0.65f) ambientSounds2[i].Volume = GeometryUtil.AddClampedUnit(ambientSounds2[i].Volume, 0.05f * deltaTime);
                }
                else
                {
                    if (ambientSounds2[i].Volume > 0.02f) ambientSounds2[i].Volume = GeometryUtil.AddClampedUnit(ambientSounds2[i].Volume, -0.15f * deltaTime);
                    else {
                        ambientSounds2[i].Pause();
                        ambientSounds2[i].Volume = 0f;
                    }
                }
                if (ambientSounds2[i].Volume > 0f) ambientSounds2[i].Play();
            }
            // The first paused frame only picks loopIndex, and fading in at 0.5 per second up to
            // 0.75 starts on the next frame. When unpaused, the loop fades out at the same rate,
            // then it is paused and loopIndex returns to -1.
            if (isPaused)
            {
                if (loopIndex == -1) loopIndex = GetVariantIndex(heights[currentStop].Priority);
                else
                {
                    if (ambientSounds[loopIndex].Volume < 0.75f) ambientSounds[loopIndex].Volume = GeometryUtil.AddClampedUnit(ambientSounds[loopIndex].Volume, 0.5f * elapsed);
                    ambientSounds[loopIndex].Play();
                }
            }
            else
            {
                if (loopIndex > -1)
                {
                    if (ambientSounds[loopIndex].Volume > 0.02f) ambientSounds[loopIndex].Volume = GeometryUtil.AddClampedUnit(ambientSounds[loopIndex].Volume, -0.5f * elapsed);
                    else
                    {
                        ambientSounds[loopIndex].Pause();
                        loopIndex = -1;
                    }
                }
            }

            UpdateVehicles(false);
            // lastSecond is updated last, so both once-per-second checks above saw the same change
            // of second.
            lastSecond = second;
            previousKeyboard = keyboard;
        }
    }
}
