/*
 * Advances every entry of trains by one frame. For each train it refreshes its route membership
 * and trigger sphere, integrates Weight from Health, and rebuilds Damage, a distance-to-obstacle
 * value whose Label and Mass record which check set it. It then moves its zones along the node
 * graph, repositions its bogie signs and reacts to trackside sensors. UpdateVehicles edits each
 * train through an EntityHolder, which OwnerEntityFilter's predicate also reads, and stores it
 * back into trains at the end of each pass; zones, bogies and overheadWires entries are likewise
 * read, changed and written back. The obstacle and timetable checks run only while cameraZoom is
 * negative, and the Group countdown and Branch recheck only while hasSignalUpdate is set; both
 * fields are reset at the end of the call.
 */
using Microsoft.Xna.Framework;
using Resources;
using System;
using System.Linq;

namespace Simulation2
{
   internal partial class EntityQueries
   {
      /// <summary>
      /// With force set, a train's zones, bogie signs and sensors are updated even when its Weight
      /// is 0, so positions can be refreshed for stationary trains. The method can return early
      /// when routing removes a train, which leaves the trains below the current index unprocessed
      /// for this call and skips the cameraZoom and hasSignalUpdate resets at the bottom.
      /// </summary>
      public void UpdateVehicles(bool force = false)
      {
         // Declared once for the whole call but reset to false before each sign's zone search, so
         // its value only ever describes the current sign.
         bool bogieMatched = false;
         // Trains are visited from the last index down to 0; trains[0] also serves as the
         // reference point for leaderDistance further down, and for trains[0] itself that distance
         // is 0.
         int index = this.trains.Count - 1;
         while (index >= 0)
         {
            // The holder wraps the train so the same object can be handed to OwnerEntityFilter
            // later; every change goes through box.Entity and reaches the list only at the
            // write-back before index is decremented.
            EntityQueries.EntityHolder box = new EntityQueries.EntityHolder()
            {
               Entity = this.trains[index]
            };
            // While either flag is set, Scale runs as a sawtooth: it falls by 5 per second and
            // jumps back to 3 once it drops below -3, so one cycle from 3 to -3 takes about 1.2
            // seconds. Sensor type 4 sets these flags and restarts Scale at 3.
            if (box.Entity.IsVisible || box.Entity.IsActive)
            {
               box.Entity.Scale = box.Entity.Scale - 5f * this.deltaTime;
               if (box.Entity.Scale < -3f)
               {
                  box.Entity.Scale = 3f;
               }
            }
            // The trigger sphere sits midway between the two bound centres and its radius is 0.6
            // of their separation, so with centres 1000 apart the radius is 600 and the sphere
            // reaches 100 past each centre.
            box.Entity.TriggerBounds.Center = (box.Entity.Bounds.Center + box.Entity.HitBounds.Center) / 2f;
            box.Entity.TriggerBounds.Radius = Vector3.Distance(box.Entity.Bounds.Center, box.Entity.HitBounds.Center) * 0.6f;
            // An unassigned train takes the first route whose MidZone meets its trigger sphere,
            // provided the route is active or lists the train's Slot or Team among its Waypoints.
            // Routes that intersect but fail both tests are skipped and the search continues.
            if (box.Entity.Index == -1)
            {
               int routeIndex = 0;
               while (routeIndex < this.routeDefinitions.Length)
               {
                  if (this.routeDefinitions[routeIndex].MidZone.Intersects(box.Entity.TriggerBounds))
                  {
                     if (this.routeDefinitions[routeIndex].IsActive)
                     {
                        box.Entity.Index = routeIndex;
                        break;
                     }
                     else if (Enumerable.Contains<int>(this.routeDefinitions[routeIndex].Waypoints, box.Entity.Slot) || Enumerable.Contains<int>(this.routeDefinitions[routeIndex].Waypoints, box.Entity.Team))
                     {
                        box.Entity.Index = routeIndex;
                        break;
                     }
                  }
                  routeIndex++;
               }
            }
            else if (!this.routeDefinitions[box.Entity.Index].MidZone.Intersects(box.Entity.TriggerBounds))
            {
               // Leaving the assigned route's MidZone only clears Index; a new route is looked up
               // on the next call, not in this one.
               box.Entity.Index = -1;
            }
            // Only trains with a Kind of 0 or more get any of the following logic; Kind is the
            // identifier matched against vehicles, overheadWires, zones, bogies and other trains.
            if (box.Entity.Kind > -1)
            {
               bool isBlocked = false;
               // Every vehicles entry whose Number equals Kind gets IsLeader copied from IsHidden,
               // and the train counts as blocked if any such entry is IsBlocked or now IsLeader.
               for (int i = 0; i < this.vehicles.Count; i++)
               {
                  if (this.vehicles[i].Number == box.Entity.Kind)
                  {
                     this.vehicles[i].IsLeader = box.Entity.IsHidden;
                     if (this.vehicles[i].IsBlocked || this.vehicles[i].IsLeader)
                     {
                        isBlocked = true;
                     }
                  }
               }
               // Health is recomputed only for an unblocked, loaded train whose Order countdown
               // has finished; in every other case it is forced to -50, which drives Weight down
               // below.
               if (!isBlocked && box.Entity.Order <= 0 && box.Entity.IsLoaded)
               {
                  box.Entity.Health = this.ComputeSpeedAdjustment(box.Entity.Damage, box.Entity.Weight, box.Entity.Mass, box.Entity.Flags, box.Entity.Quota);
               }
               else
               {
                  box.Entity.Health = -50f;
               }
               // A Damage between 0 and 20, exclusive, while Weight exceeds 88 drops Weight
               // straight to 0 instead of letting it decay.
               if (box.Entity.Damage < 20f && box.Entity.Damage > 0f && box.Entity.Weight > 88f)
               {
                  box.Entity.Weight = 0f;
               }
               // Health of exactly 0 leaves Weight unchanged. A negative Health lowers Weight at
               // 1.3 times its size per second, so -50 removes 65 per second.
               if (box.Entity.Health <= 0f)
               {
                  if (box.Entity.Health < 0f)
                  {
                     box.Entity.Weight = box.Entity.Weight + box.Entity.Health * 1.3f * this.deltaTime;
                  }
               }
               else
               {
                  float limit = 770f;
                  if (box.Entity.Health < 25f)
                  {
                     // Below 25 the cap grows as Health shrinks: Health 13 keeps 770, while Health
                     // 10 gives 770 / (10 / 13) = 1001.
                     limit = 770f / (box.Entity.Health / 13f);
                  }
                  // The gain shrinks as Weight nears 1.05 times limit and turns negative beyond
                  // it. For example, Weight 0 and Health 10 give 1.05 × 14 = 14.7 per second. With
                  // Health 50 the balance point is 808.5, which the clamp below holds at 770.
                  float acceleration = (1.05f - box.Entity.Weight / limit) * (box.Entity.Health * 1.4f);
                  box.Entity.Weight = box.Entity.Weight + acceleration * this.deltaTime;
               }
               // Every path above ends here, so Weight always leaves this step between 0 and 770.
               box.Entity.Weight = MathHelper.Clamp(box.Entity.Weight, 0f, 770f);
               // Range is advanced per call, not per second: Weight 385 with a maxSpeed of 770
               // adds 2.35. A single 360 is added or removed, so only one wrap is made per call.
               box.Entity.Range = box.Entity.Range + box.Entity.Weight / this.maxSpeed * 4.7f;
               if (box.Entity.Range > 360f)
               {
                  box.Entity.Range = box.Entity.Range - 360f;
               }
               else if (box.Entity.Range < 0f)
               {
                  box.Entity.Range = box.Entity.Range + 360f;
               }
               // Paused overheadWires entries that belong to this train adjust their Speed toward
               // the sampled Turn value, and each modified copy is stored back at the end of the
               // iteration.
               for (int j = 0; j < this.overheadWires.Count; j++)
               {
                  if (this.overheadWires[j].Id == box.Entity.Kind && this.overheadWires[j].Paused)
                  {
                     EntityQueries.Pedestrian wire = this.overheadWires[j];
                     if (box.Entity.Weight > 0f || wire.Turn == 0f)
                     {
                        // Resampling happens only while the train has Weight or Turn is still 0.
                        // The sample point is taken from Position, Radius and Target.X, and Mode
                        // is both passed in and replaced, so each sample depends on the previous
                        // one.
                        float[] heights = this.interpolator.SampleHeights(this.OffsetByHeading(box.Entity.Position, box.Entity.Radius, wire.Target.X), wire.Mode);
                        wire.Turn = heights[0];
                        wire.Mode = (int)heights[1];
                     }
                     if (wire.Turn == 0f)
                     {
                        // A Turn still 0 after sampling gets a fixed fallback, so the comparisons
                        // below always see a positive Turn.
                        wire.Turn = 216.48f;
                     }
                     float factor = 1f;
                     // Gap within 1 of Turn leaves Speed alone. For example, Gap 220 against Turn
                     // 216.48 satisfies 219 ≥ 216.48, and with a positive Wait, Speed falls by 6
                     // per second.
                     if (wire.Gap - 1f >= wire.Turn && wire.Turn > 0f)
                     {
                        if (wire.Wait > 0f)
                        {
                           wire.Speed = wire.Speed - 6f * factor * this.deltaTime;
                        }
                        else if (wire.Wait < 0f)
                        {
                           wire.Speed = wire.Speed + 6f * factor * this.deltaTime;
                        }
                     }
                     else if (wire.Gap + 1f < wire.Turn || wire.Turn == 0f)
                     {
                        // Below Turn, Speed is pushed the opposite way, but only once the
                        // shortfall exceeds 3. Gap 210 against Turn 216.48 gives 6.48 and acts,
                        // while a shortfall of 2 does nothing.
                        float difference = wire.Turn - wire.Gap;
                        if (difference > 3f)
                        {
                           if (wire.Wait > 0f)
                           {
                              wire.Speed = wire.Speed + 6f * factor * this.deltaTime;
                           }
                           else if (wire.Wait < 0f)
                           {
                              wire.Speed = wire.Speed - 6f * factor * this.deltaTime;
                           }
                        }
                     }
                     // Wait bounds the size of Speed, and its sign chose the direction of the
                     // pushes above.
                     wire.Speed = MathHelper.Clamp(wire.Speed, -wire.Wait, wire.Wait);
                     this.overheadWires[j] = wire;
                  }
               }
               // Friction holds the leaderDistance stored on the previous scan, so the sound logic
               // only runs for trains that were within 12000 of trains[0]; farther trains have
               // Angle zeroed.
               if (box.Entity.Friction < 12000f)
               {
                  // A moving, non-verified train with Health above 10 and Weight between 2 and 5
                  // can start a sound cue. Angle becomes 0, 1 or 2, and Group is set to 5 so the
                  // trigger cannot repeat until Group counts down.
                  if (box.Entity.Health > 10f && box.Entity.Weight > 2f && box.Entity.Weight < 5f && box.Entity.Angle <= 0f && !box.Entity.IsVerified && box.Entity.Group == 0)
                  {
                     box.Entity.Angle = GeometryUtil.SharedRandom.Next(0, 3);
                     box.Entity.Group = 5;
                  }
                  // Group only counts down in calls where hasSignalUpdate is set, so the cooldown
                  // lasts five such calls rather than five frames.
                  if (box.Entity.Group > 0 && this.hasSignalUpdate)
                  {
                     box.Entity.Group--;
                  }
                  // Both ambient sounds share one volume, computed from the train's Position, the
                  // camera position and a 6000 falloff distance.
                  if (box.Entity.Angle != 0f)
                  {
                     float volume = GeometryUtil.ComputeFalloff(box.Entity.Position, this.context.Camera.PoziceKamery(), 6000f, 1f);
                     this.ambientSounds[5].Volume = volume;
                     this.ambientSounds[6].Volume = volume;
                  }
                  // An Angle of 2 plays sound 5 and falls by 5 per second, so it reaches 1 after
                  // about 0.2 seconds. It then switches to sound 6 and is cleared. An Angle of
                  // exactly 1 goes straight to sound 6 in the same call.
                  if (box.Entity.Angle > 1f)
                  {
                     this.ambientSounds[5].Play();
                     this.ambientSounds[6].Stop();
                     box.Entity.Angle = box.Entity.Angle - 5f * this.deltaTime;
                  }
                  if (box.Entity.Angle <= 1f && box.Entity.Angle != 0f)
                  {
                     this.ambientSounds[5].Stop();
                     this.ambientSounds[6].Play();
                     box.Entity.Angle = 0f;
                  }
               }
               else
               {
                  box.Entity.Angle = 0f;
               }
               // Height falls by 7 per second until it passes -20 and then resets to 0, so it
               // cycles without outside input.
               if (box.Entity.Height > -20f)
               {
                  box.Entity.Height = box.Entity.Height - 7f * this.deltaTime;
               }
               else
               {
                  box.Entity.Height = 0f;
               }
               // Each time Height dips below -0.6, one Sequence step is used and Height is bumped
               // back up. Because Next(5, 30) / 10 is integer division, Height becomes 0, 1 or 2.
               // When the last step is used, IsEnabled is set.
               if (box.Entity.Sequence > 0)
               {
                  if (box.Entity.Height < -0.6f)
                  {
                     box.Entity.Height = GeometryUtil.SharedRandom.Next(5, 30) / 10;
                     box.Entity.Sequence--;
                     if (box.Entity.Sequence == 0)
                     {
                        box.Entity.IsEnabled = true;
                     }
                  }
               }
               // The obstacle, timetable and collisionVehicles checks run only in calls made while
               // cameraZoom is negative; the end of the method sets it back to 1.
               if (this.cameraZoom < 0f)
               {
                  float leaderDistance = Vector3.Distance(box.Entity.Position, this.trains[0].Position);
                  // A train whose distance to trains[0] grew since the last scan is disabled. A
                  // closer one within 4000 that is neither enabled nor verified is enabled when
                  // stationary, and otherwise with a 1-in-12 chance per scan.
                  if (box.Entity.Friction < leaderDistance)
                  {
                     box.Entity.IsEnabled = false;
                  }
                  else if (leaderDistance < 4000f && !box.Entity.IsEnabled && !box.Entity.IsVerified)
                  {
                     if (box.Entity.Weight == 0f || GeometryUtil.SharedRandom.Next(0, 12) == 1)
                     {
                        box.Entity.IsEnabled = true;
                     }
                     // Within a random 45 to 69 multiples of InchesPerMeter, a Sequence of 1 to 4
                     // steps is started, which later re-enables the train through the Height
                     // cycle.
                     if (leaderDistance < GeometryUtil.SharedRandom.Next(45, 70) * SimConstants.InchesPerMeter)
                     {
                        box.Entity.Sequence = (ushort)GeometryUtil.SharedRandom.Next(1, 5);
                        box.Entity.Height = GeometryUtil.SharedRandom.Next(5, 30) / 10;
                     }
                  }
                  // Stored so the next scan can tell whether the distance grew, and so the sound
                  // gate can use it.
                  box.Entity.Friction = leaderDistance;
                  // The scan walks forward from the train's own node and fraction (Slot and Speed)
                  // and looks for another train occupying the path. blockingId -2 means nothing
                  // has been found yet.
                  int node = box.Entity.Slot;
                  int blockingId = -2;
                  float travelled = 0f;
                  float gap = 0f;
                  float progress = box.Entity.Speed;
                  // Only the unvisited part of the current node counts: Speed 0.25 on a node whose
                  // GetHeight is 800 gives 600.
                  float length = (1f - progress) * this.GetHeight(node);
                  bool clear = true;
                  bool collided = false;
                  box.Entity.Damage = 0f;
                  // Damage is reset to 0 and doubles as the loop condition, so the loop ends as
                  // soon as some other train sets it, or by one of the breaks below.
                  while (box.Entity.Damage == 0f)
                  {
                     for (int k = 0; k < this.trains.Count; k++)
                     {
                        if (k != index)
                        {
                           // A train whose Slot equals its Team, and whose trigger sphere touches
                           // another train on the same Slot, counts as collided when that train's
                           // Speed is greater than this train's Speed and its Rotation is less
                           // than it. Damage 1 with Mass 0 marks this case.
                           if (box.Entity.Slot == box.Entity.Team && box.Entity.TriggerBounds.Intersects(this.trains[k].TriggerBounds))
                           {
                              if (this.trains[k].Slot == box.Entity.Slot && this.trains[k].Speed > box.Entity.Speed && this.trains[k].Rotation < box.Entity.Speed)
                              {
                                 box.Entity.Damage = 1f;
                                 box.Entity.Mass = 0f;
                                 box.Entity.Label = string.Concat(StringTable.afl(), this.trains[k].Kind);
                                 collided = true;
                                 break;
                              }
                           }
                           // Trains whose Team node is the scanned node, and whose Rotation lies
                           // ahead of the scan position, become candidates. The nearest one by
                           // centre distance, minus 120, is kept as the blocker.
                           if (this.trains[k].Team == node && progress < this.trains[k].Rotation)
                           {
                              gap = Vector3.Distance(box.Entity.Bounds.Center, this.trains[k].HitBounds.Center);
                              if (box.Entity.Damage == 0f || box.Entity.Damage > gap)
                              {
                                 box.Entity.Damage = gap - 120f;
                                 blockingId = this.trains[k].Kind;
                                 clear = false;
                              }
                           }
                        }
                     }
                     if (collided)
                     {
                        break;
                     }
                     // The search gives up, treating the way as clear, once the accumulated node
                     // amounts would exceed 6000.
                     if (travelled + length > 6000f)
                     {
                        travelled = 0f;
                        clear = true;
                        break;
                     }
                     else if (box.Entity.Damage == 0f)
                     {
                        // When nothing was found on this node, the whole node is added to
                        // travelled and the scan moves to the next node from its start. A next
                        // node of -1 ends the search as clear.
                        travelled = travelled + length;
                        gap = 0f;
                        node = this.GetNextNode(node);
                        progress = 0f;
                        if (node == -1)
                        {
                           travelled = 0f;
                           clear = true;
                           break;
                        }
                        else
                        {
                           length = this.GetHeight(node);
                        }
                     }
                  }
                  // After a collision, the values set in the loop are kept. Otherwise a clear path
                  // resets Damage and Mass, and a found blocker has its distance recomputed from
                  // its current HitBounds.
                  if (!collided)
                  {
                     if (clear)
                     {
                        box.Entity.Damage = 0f;
                        box.Entity.Mass = 0f;
                     }
                     else if (blockingId > -2)
                     {
                        for (int m = 0; m < this.trains.Count; m++)
                        {
                           if (this.trains[m].Kind == blockingId)
                           {
                              box.Entity.Label = string.Concat(StringTable.afM(), blockingId);
                              // Mass takes the blocker's value from GetVehicleSpeed, so later code
                              // can see what the obstacle ahead is doing.
                              box.Entity.Mass = this.GetVehicleSpeed(blockingId);
                              box.Entity.Damage = Vector3.Distance(box.Entity.Bounds.Center, this.trains[m].HitBounds.Center) - 120f;
                              // The 120 offset can push the distance below 1; it is raised to 1 so
                              // a blocked train never ends up with the "no obstacle" value 0. For
                              // example, centres 100 apart give -20, which becomes 1.
                              if (box.Entity.Damage < 1f)
                              {
                                 box.Entity.Damage = 1f;
                              }
                           }
                        }
                     }
                  }
                  // For a verified train, IsLocked is on whenever it is stationary or has any
                  // obstacle distance.
                  if (box.Entity.IsVerified)
                  {
                     if (box.Entity.Weight == 0f || box.Entity.Damage > 0f)
                     {
                        box.Entity.IsLocked = true;
                     }
                     else
                     {
                        box.Entity.IsLocked = false;
                     }
                     // The stop point from the clock is a node and a fraction; when its node
                     // differs from the GetValue result it is converted through indexMap.IndexOf
                     // before use.
                     int stopNode = this.GetValue(0, (ushort)0, box.Entity.Owner, box.Entity.Name);
                     float[] stopInfo = this.clock.GetStopPoint(stopNode, box.Entity.Owner, box.Entity.Name, (short)0);
                     if (stopInfo[0] != stopNode)
                     {
                        stopInfo[0] = this.indexMap.IndexOf((int)stopInfo[0]);
                     }
                     float stopDistance = Vector3.Distance(this.GetNodePosition((int)stopInfo[0], stopInfo[1]), box.Entity.Position);
                     // The stop becomes the obstacle only if it is nearer than the current Damage,
                     // or there is none, and it lies on the train's current node either directly
                     // or through FindNodeIndex.
                     if ((stopDistance < box.Entity.Damage || box.Entity.Damage == 0f) && ((int)stopInfo[0] == box.Entity.Slot || this.FindNodeIndex((int)stopInfo[0]) == box.Entity.Slot))
                     {
                        // A train above 110 Weight that is within 100 of the stop gets Damage 1
                        // rather than the real distance.
                        if (box.Entity.Weight > 110f && stopDistance < 100f)
                        {
                           box.Entity.Damage = 1f;
                        }
                        else
                        {
                           box.Entity.Damage = stopDistance;
                        }
                        box.Entity.Label = StringTable.Mq();
                        box.Entity.Mass = 0f;
                     }
                     // When the seconds since LastSeen are still below the line's dwell time, the
                     // train drops its verified and locked state and its obstacle distance.
                     int elapsedSeconds = this.context.Clock.VratitRozdilSekund(box.Entity.LastSeen);
                     if (elapsedSeconds < this.clock.GetDwellTime(box.Entity.Owner, box.Entity.Name))
                     {
                        box.Entity.IsVerified = false;
                        box.Entity.IsLocked = false;
                        box.Entity.Damage = 0f;
                     }
                  }
                  else
                  {
                     // Owners equal to the Text404 string have no timetable stop checks; the
                     // remaining trains compare their distance to their current stop, the point at
                     // fraction 0.97 of the node from GetValue, against the previous call's
                     // distance stored in Armor.
                     if (box.Entity.Owner != StringTable.Text404())
                     {
                        int stopNode = this.GetValue(box.Entity.Level, (ushort)0, box.Entity.Owner, box.Entity.Name);
                        float stopDistance = Vector3.Distance(this.GetNodePosition(stopNode, 0.97f), box.Entity.Bounds.Center);
                        // A distance larger than last time means the train is moving away from the
                        // stop. Within 200 it is held with Damage 1. Between 200 and 1000 the stop
                        // is treated as passed.
                        if (box.Entity.Armor < stopDistance)
                        {
                           if (stopDistance < 200f)
                           {
                              box.Entity.Label = StringTable.afm();
                              box.Entity.Damage = 1f;
                              box.Entity.Mass = 0f;
                           }
                           else if (stopDistance < 1000f)
                           {
                              // Passing the last stop in History stops the train outright by
                              // zeroing Weight and forcing Health to -50.
                              if (box.Entity.Level + 1 == box.Entity.History.Length)
                              {
                                 box.Entity.Weight = 0f;
                                 box.Entity.Health = -50f;
                              }
                              else
                              {
                                 // For an earlier stop, the matching lights2 timetable supplies a
                                 // label for a console message, and Level moves on to the next
                                 // stop.
                                 for (int l = 0; l < this.lights2.Count; l++)
                                 {
                                    if (this.lights2[l].Title == box.Entity.Owner && this.lights2[l].Description == box.Entity.Name)
                                    {
                                       string stopLabel = this.carModel.GetRecordLabel(this.lights2[l].Starts[box.Entity.Level], (ushort)2);
                                       Console.WriteLine(StringTable.afN(), new object[] { box.Entity.Kind, box.Entity.Owner, box.Entity.Name, stopLabel, Math.Round((double)(box.Entity.Weight / 11f), 0) });
                                       break;
                                    }
                                 }
                                 box.Entity.Level += 1;
                              }
                           }
                        }
                        else if (stopDistance < box.Entity.Damage || box.Entity.Damage == 0f)
                        {
                           // While the train approaches its stop, the stop becomes the obstacle if
                           // it is the nearest one so far.
                           box.Entity.Label = StringTable.afn();
                           box.Entity.Damage = stopDistance;
                           box.Entity.Mass = 0f;
                        }
                        // Saved for the comparison on the next scan.
                        box.Entity.Armor = stopDistance;
                        // Order counts down once per scan, not per second. At 3 the train is made
                        // visible again, and at 0 the stop is completed and Level advances.
                        if (box.Entity.Order > 0)
                        {
                           box.Entity.Order--;
                           if (box.Entity.Order == 3)
                           {
                              box.Entity.IsHidden = false;
                           }
                           else if (box.Entity.Order == 0)
                           {
                              // Tier, the unit flag for this stop's Counts entry and Rank are
                              // settled before Level is incremented, so they all refer to the stop
                              // just completed.
                              box.Entity.Tier = this.GetTimeOfDayCode(box.Entity.Category);
                              if (box.Entity.IsHidden)
                              {
                                 Console.WriteLine(StringTable.afO(), box.Entity.Kind);
                              }
                              DialogLine dialog = this.clock.GetLineInfo(box.Entity.Owner, box.Entity.Name);
                              this.carModel.SetUnitFlag(dialog.Counts[box.Entity.Level]);
                              box.Entity.IsHidden = false;
                              // TimeSpan.Minutes is the minutes component only, so Rank stays
                              // between -59 and 59 however far the train is from its schedule.
                              box.Entity.Rank = (this.context.Clock.cas - box.Entity.History[box.Entity.Level]).Minutes;
                              box.Entity.Level++;
                              // Reaching the end of History starts the next trip. The filter holds
                              // the same box so MatchesBoxedOwner can compare timetables against
                              // this train while its Owner and Name are being replaced.
                              if (box.Entity.Level == box.Entity.History.Length)
                              {
                                 EntityQueries.OwnerEntityFilter filter = new EntityQueries.OwnerEntityFilter();
                                 filter.Box = box;
                                 bool dispatched = false;
                                 Tuple<DateTime, string> next = this.FindNextDeparture(filter.Box.Entity.Owner, EntityQueries.NormalizeCode(filter.Box.Entity.Name), default(DateTime));
                                 // The second '-' separated part of the next departure's text
                                 // becomes the key for dispatching and for the new Name, so that
                                 // text needs at least one '-'.
                                 filter.Key = next.Item2.Split(new char[] { '-' })[1];
                                 if (!filter.Box.Entity.IsDeleted)
                                 {
                                    dispatched = this.TryDispatchRoute(filter.Box.Entity.Owner, filter.Key, next.Item1);
                                 }
                                 // When the route was dispatched, or the train was already marked
                                 // deleted, the train is retargeted to the schedule named by its
                                 // timetable, or by the line's Category, or by the zn fallback.
                                 // That text must also contain a '-'.
                                 if (dispatched || filter.Box.Entity.IsDeleted)
                                 {
                                    EntityQueries.Timetable timetable = this.lights2.FirstOrDefault<EntityQueries.Timetable>(new Func<EntityQueries.Timetable, bool>(filter.MatchesBoxedOwner));
                                    string schedule = timetable == null ? this.clock.GetLineInfo(filter.Box.Entity.Owner, filter.Key)?.Category : timetable.Schedule;
                                    schedule = schedule ?? StringTable.zn();
                                    string[] parts = schedule.Split(new char[] { '-' });
                                    filter.Box.Entity.Owner = parts[0];
                                    filter.Box.Entity.Name = parts[1];
                                    filter.Box.Entity.History = null;
                                    filter.Box.Entity.IsDeleted = true;
                                    DialogLine nextDialog = this.clock.GetLineInfo(filter.Box.Entity.Owner, filter.Box.Entity.Name);
                                    if (filter.Box.Entity.Owner != StringTable.Text404() && nextDialog != null)
                                    {
                                       DateTime? firstDeparture = this.GetFirstDeparture(filter.Box.Entity.Owner, next.Item2.Split(new char[] { '-' })[1])?.LastSeen;
                                       // Without a first departure, the start is the next whole
                                       // minute: 42 seconds past the minute gains 18 seconds. Two
                                       // minutes are then added either way.
                                       DateTime start = firstDeparture ?? this.context.Clock.cas.AddSeconds(60 - this.context.Clock.cas.Second);
                                       start = start.AddMinutes(2);
                                       filter.Box.Entity.Level = 0;
                                       filter.Box.Entity.Rank = 0;
                                       filter.Box.Entity.LastSeen = start;
                                       filter.Box.Entity.History = this.ComputeTimes(filter.Box.Entity.Owner, filter.Box.Entity.Name, filter.Box.Entity.LastSeen, nextDialog.Widths);
                                       filter.Box.Entity.IsVerified = true;
                                    }
                                 }
                                 else
                                 {
                                    // When not dispatched, the train keeps its Owner and runs the
                                    // next departure itself, with History rebuilt from that
                                    // departure's time.
                                    filter.Box.Entity.Level = 0;
                                    filter.Box.Entity.Name = next.Item2.Split(new char[] { '-' })[1];
                                    filter.Box.Entity.LastSeen = next.Item1;
                                    filter.Box.Entity.Rank = 0;
                                    filter.Box.Entity.History = this.ComputeTimes(filter.Box.Entity.Owner, filter.Box.Entity.Name, filter.Box.Entity.LastSeen, null);
                                    filter.Box.Entity.IsVerified = true;
                                 }
                                 // Label texts are refreshed after either branch so they show the
                                 // new Owner and Name.
                                 this.UpdateLabelTexts(filter.Box.Entity.Kind, filter.Box.Entity.Owner, filter.Box.Entity.Name);
                              }
                              else
                              {
                                 // Flagged stops that follow are skipped, except that each one is
                                 // kept when the random draw below GetWeight returns exactly 1.
                                 while (this.IsFlagged(box.Entity.Level, box.Entity.Owner, box.Entity.Name))
                                 {
                                    if (GeometryUtil.SharedRandom.Next(this.GetWeight(box.Entity.Level, box.Entity.Owner, box.Entity.Name)) != 1)
                                    {
                                       box.Entity.Level += 1;
                                    }
                                    else
                                    {
                                       break;
                                    }
                                 }
                              }
                           }
                        }
                        else if (stopDistance < 600f && box.Entity.Weight == 0f)
                        {
                           // A stationary train within 600 of its stop starts dwelling: it is
                           // hidden and given an Order countdown of 8 to 17 scans.
                           box.Entity.IsHidden = true;
                           box.Entity.Order = GeometryUtil.SharedRandom.Next(8, 18);
                           // Arriving early at any stop but the last stretches the dwell to the
                           // seconds left until the scheduled time, capped at 180. For example, 95
                           // seconds early gives 85 to 104.
                           if (this.context.Clock.cas.AddSeconds((double)box.Entity.Order) < box.Entity.History[box.Entity.Level] && box.Entity.Level < box.Entity.History.Length - 1)
                           {
                              int waitSeconds = Math.Abs((int)(box.Entity.History[box.Entity.Level] - this.context.Clock.cas).TotalSeconds);
                              box.Entity.Order = waitSeconds > 180 || waitSeconds < 0 ? 180 : waitSeconds + GeometryUtil.SharedRandom.Next(-10, 10);
                           }
                        }
                     }
                     // A deleted train whose Owner and Name equal the Text404 and tp strings is
                     // removed once it is beyond 30000 from the camera, or beyond 8000 and outside
                     // the camera frustum check.
                     if (box.Entity.IsDeleted)
                     {
                        if (box.Entity.Owner == StringTable.Text404() && box.Entity.Name == StringTable.tp())
                        {
                           float cameraDistance = Vector3.Distance(this.context.Camera.PoziceKamery(), box.Entity.Position);
                           if (cameraDistance > 30000f || cameraDistance > 8000f && !this.context.Camera.JeKolizeFrustum(box.Entity.TriggerBounds, 0))
                           {
                              Console.WriteLine(StringTable.afo(), box.Entity.Kind, box.Entity.Owner, box.Entity.Name);
                              this.RemoveObjectsById(box.Entity.Kind);
                              index--;
                              // The continue skips the rest of this train's update, including the
                              // write-back to trains[index], and moves on to the next lower index.
                              continue;
                           }
                        }
                     }
                  }
                  // Each collisionVehicles entry within 2500 becomes the obstacle when both its
                  // rotace and its bearing from the train fall within the given angles of Radius
                  // minus 180. It must also be nearer than the current Damage, and its rychlost is
                  // copied into Mass.
                  int collisionIndex = 0;
                  while (collisionIndex < this.collisionVehicles.Length)
                  {
                     float vehicleDistance = Vector3.Distance(this.collisionVehicles[collisionIndex].pozice, box.Entity.Bounds.Center);
                     if (vehicleDistance < 2500f)
                     {
                        if (GeometryUtil.WrapAngleDifference(this.collisionVehicles[collisionIndex].rotace, box.Entity.Radius - 180f, true) < 30f)
                        {
                           float bearing = GeometryUtil.ComputeBearing(box.Entity.Bounds.Center, this.collisionVehicles[collisionIndex].pozice);
                           if (GeometryUtil.WrapAngleDifference(bearing, box.Entity.Radius - 180f, false) < 25f && vehicleDistance > 0f && (box.Entity.Damage > vehicleDistance || box.Entity.Damage == 0f))
                           {
                              box.Entity.Label = StringTable.afP();
                              box.Entity.Damage = vehicleDistance;
                              box.Entity.Mass = this.collisionVehicles[collisionIndex].rychlost;
                           }
                        }
                     }
                     collisionIndex++;
                  }
               }
               // Zones are placed in list order. The zone with Radius 0 is moved by Weight, and
               // every other zone of the train is placed relative to the zone processed just
               // before it, so a train's Radius-0 zone must come first among its zones.
               if (box.Entity.Weight > 0f || force)
               {
                  // These carry one zone's node, fraction, rates and origin into the placement of
                  // the next zone of the same train.
                  Vector3 previousOrigin = box.Entity.Position;
                  float previousPitch = 0f;
                  int previousSteps = 0;
                  float previousLeft = 0f;
                  float previousTop = 0f;
                  int zoneIndex = 0;
                  while (zoneIndex < this.zones.Count)
                  {
                     if (this.zones[zoneIndex].Parent == box.Entity.Kind)
                     {
                        EntityQueries.Zone zone = this.zones[zoneIndex];
                        if (zone.Radius == 0f)
                        {
                           // Left was set to 1 / length / 1.2, so Pitch grows by Weight × dt /
                           // (length × 1.2). For example, Weight 120 with dt 0.5 on a node of
                           // length 500 adds 0.1.
                           zone.Pitch = zone.Pitch + box.Entity.Weight * this.deltaTime * zone.Left;
                           if (zone.Pitch > 1f || zone.Pitch < 0f)
                           {
                              // lastEventIndex carries Priority into the GetNodeInfo call;
                              // whatever it holds afterwards becomes the new Priority, and it is
                              // then reset to -1.
                              if (box.Entity.Priority > -1)
                              {
                                 this.lastEventIndex = box.Entity.Priority;
                              }
                              // Crossing the end of the node subtracts 1 from Pitch and loads the
                              // next node's number and length from GetNodeInfo, so 1.1 becomes 0.1
                              // on the new node.
                              zone.Pitch = zone.Pitch - 1f;
                              float[] nodeInfo = this.GetNodeInfo(zone.Steps, false, false);
                              zone.Steps = (ushort)nodeInfo[0];
                              zone.Left = 1f / nodeInfo[1] / 1.2f;
                              zone.Top = nodeInfo[1];
                              if (box.Entity.Priority > -1)
                              {
                                 box.Entity.Priority = this.lastEventIndex;
                                 this.lastEventIndex = -1;
                              }
                              // Routing onto the new node can fail, or the node can be
                              // blockedNodeId. Either way the train is removed and the whole call
                              // ends at once, so the current train is not written back.
                              bool routeBlocked = this.TryRouteTrain(index, zone.Steps, box.Entity.Team);
                              if (routeBlocked)
                              {
                                 this.RemoveObjectsById(box.Entity.Kind);
                                 Console.WriteLine(StringTable.afp(), box.Entity.Kind, box.Entity.Owner, box.Entity.Name);
                                 return;
                              }
                              if (zone.Steps == this.blockedNodeId)
                              {
                                 this.RemoveObjectsById(box.Entity.Kind);
                                 Console.WriteLine(StringTable.afQ(), box.Entity.Kind, box.Entity.Owner, box.Entity.Name);
                                 return;
                              }
                              // IsLoaded, which gates the Health computation on the next call,
                              // follows whether the newly entered node is free.
                              box.Entity.IsLoaded = this.IsNodeFree(zone.Steps);
                           }
                           zone.Extent = this.GetNodePosition(zone.Steps, zone.Pitch);
                           // Slot and Speed always mirror the Radius-0 zone's node and fraction,
                           // and the obstacle scan starts from them.
                           box.Entity.Slot = zone.Steps;
                           box.Entity.Speed = zone.Pitch;
                        }
                        else
                        {
                           // Trailing zones start at the previous zone's position and step
                           // backward by Radius, crossing onto earlier nodes from GetNodeInfo with
                           // its second argument true.
                           float remaining = zone.Radius;
                           zone.Pitch = previousPitch;
                           zone.Left = previousLeft;
                           zone.Steps = previousSteps;
                           zone.Extent = previousOrigin;
                           zone.Top = previousTop;
                           while (remaining > 0f)
                           {
                              float scale = 1f / zone.Top;
                              float step = scale * remaining;
                              // For example, Pitch 0.2 on a length-500 node with Radius 300 needs
                              // 0.6. The first 0.2 is used up, 200 remains, and the tiny negative
                              // Pitch forces a move to the previous node. On a length-400 node the
                              // remaining 200 is 0.5, giving Pitch 0.5.
                              if (zone.Pitch <= step)
                              {
                                 step -= zone.Pitch;
                                 remaining = step / scale;
                                 zone.Pitch = -1E-08f;
                              }
                              else
                              {
                                 zone.Pitch = zone.Pitch - step;
                                 remaining = 0f;
                              }
                              if (zone.Pitch < 0f)
                              {
                                 zone.Pitch = zone.Pitch + 1f;
                                 float[] nodeInfo = this.GetNodeInfo(zone.Steps, true, false);
                                 zone.Steps = (ushort)nodeInfo[0];
                                 zone.Left = 1f / nodeInfo[1] / 1.2f;
                                 zone.Top = nodeInfo[1];
                              }
                           }
                           zone.Extent = this.GetNodePosition(zone.Steps, zone.Pitch);
                        }
                        // A second backward walk of twice Uv.X from the zone's point fills the
                        // Yaw, Repeats, Right, Bottom and Normal fields in the same way. Extent
                        // and Normal then give the zone's bearing in Tangent.Y.
                        float span = zone.Uv.X * 2f;
                        zone.Yaw = zone.Pitch;
                        zone.Repeats = zone.Steps;
                        zone.Right = zone.Left;
                        zone.Normal = zone.Extent;
                        zone.Bottom = zone.Top;
                        while (span > 0f)
                        {
                           float scale = 1f / zone.Bottom;
                           float step = scale * span;
                           if (zone.Yaw <= step)
                           {
                              step -= zone.Yaw;
                              span = step / scale;
                              zone.Yaw = -1E-08f;
                           }
                           else
                           {
                              zone.Yaw = zone.Yaw - step;
                              span = 0f;
                           }
                           if (zone.Yaw < 0f)
                           {
                              zone.Yaw = zone.Yaw + 1f;
                              float[] nodeInfo = this.GetNodeInfo(zone.Repeats, true, false);
                              zone.Repeats = (ushort)nodeInfo[0];
                              zone.Right = 1f / nodeInfo[1] / 1.2f;
                              zone.Bottom = nodeInfo[1];
                           }
                        }
                        zone.Normal = this.GetNodePosition(zone.Repeats, zone.Yaw);
                        zone.Tangent.Y = GeometryUtil.ComputeBearing(zone.Extent, zone.Normal);
                        // Origin is computed by OffsetByHeading from Extent, along that bearing,
                        // over a distance of Uv.X.
                        zone.Origin = this.OffsetByHeading(zone.Extent, zone.Tangent.Y, zone.Uv.X);
                        if (zone.Radius == 0f)
                        {
                           // The Radius-0 zone places Bounds.Center at distance Frame on the
                           // reverse bearing, while a closed zone places HitBounds.Center at
                           // distance Phase on the forward bearing. Both centres feed the trigger
                           // sphere and the distance checks.
                           box.Entity.Bounds.Center = this.OffsetByHeading(zone.Origin, zone.Tangent.Y - 180f, (float)box.Entity.Frame);
                        }
                        else if (zone.Closed)
                        {
                           box.Entity.HitBounds.Center = this.OffsetByHeading(zone.Origin, zone.Tangent.Y, (float)box.Entity.Phase);
                        }
                        // Only this zone's values are handed on, so each zone is positioned
                        // relative to the one before it.
                        previousOrigin = zone.Origin;
                        previousLeft = zone.Left;
                        previousSteps = zone.Steps;
                        previousPitch = zone.Pitch;
                        previousTop = zone.Top;
                        zone.Tangent.Z = this.GetNodeHeight(zone.Steps, zone.Pitch);
                        // A closed zone defines Team and Rotation. When the node behind changes,
                        // TryRouteTrain is called again, but its result is not checked here.
                        if (zone.Closed)
                        {
                           if (box.Entity.Team != zone.Repeats)
                           {
                              this.TryRouteTrain(index, box.Entity.Slot, zone.Repeats);
                           }
                           box.Entity.Team = zone.Repeats;
                           box.Entity.Rotation = zone.Yaw;
                        }
                        this.zones[zoneIndex] = zone;
                     }
                     zoneIndex++;
                  }
                  // First pass over the bogie signs: each sign belonging to this train takes its
                  // position and height from the zone whose Index equals its Hash.
                  ushort bogieIndex = 0;
                  while (bogieIndex < this.bogies.Count)
                  {
                     if (this.bogies[bogieIndex].Order == box.Entity.Kind)
                     {
                        EntityQueries.Sign sign = this.bogies[bogieIndex];
                        bogieMatched = false;
                        int zoneSlot = 0;
                        while (zoneSlot < this.zones.Count)
                        {
                           if (this.zones[zoneSlot].Index != sign.Hash || this.zones[zoneSlot].Parent != box.Entity.Kind)
                           {
                              zoneSlot++;
                           }
                           else
                           {
                              EntityQueries.Zone zone = this.zones[zoneSlot];
                              sign.Location = zone.Origin;
                              sign.Size.Z = zone.Tangent.Z;
                              bogieMatched = true;
                              // Flags 0 orients the sign toward the origin of the next zone in the
                              // list, so that matching zone must be followed by another zone.
                              if (sign.Flags == 0)
                              {
                                 sign.Size.Y = GeometryUtil.ComputeBearing(sign.Location, this.zones[zoneSlot + 1].Origin) - 180f;
                                 sign.Size.X = this.ComputeGradientFactor(this.zones[zoneSlot + 1].Origin, sign.Location);
                                 sign.Placement = this.BuildTransform(sign.Size, sign.Location, 0f, 0f);
                              }
                              else if (sign.Flags == 1)
                              {
                                 // Flags 1 places Min and Max at distance Duration on either side
                                 // of Location along the zone's reverse bearing. These ends are
                                 // used by the neighbour signs in the second pass.
                                 sign.Size.Y = zone.Tangent.Y - 180f;
                                 sign.Min = this.OffsetByHeading(sign.Location, sign.Size.Y, sign.Duration);
                                 sign.Max = this.OffsetByHeading(sign.Location, sign.Size.Y - 180f, sign.Duration);
                                 if (zone.Extent.Y != zone.Normal.Y)
                                 {
                                    // The slope between Extent and Normal, which lie 2 × Uv.X
                                    // apart, is scaled to Duration and halved. For example,
                                    // heights 10 and 6 with Uv.X 200 and Duration 50 give 0.5,
                                    // raising Min and lowering Max by that amount.
                                    float rise = zone.Extent.Y - zone.Normal.Y;
                                    rise = 1f / zone.Uv.X * sign.Duration * rise;
                                    rise /= 2f;
                                    sign.Min.Y = sign.Min.Y + rise;
                                    sign.Max.Y = sign.Max.Y - rise;
                                 }
                                 sign.Size.X = this.ComputeGradientFactor(sign.Max, sign.Min);
                                 sign.Placement = this.BuildTransform(sign.Size, sign.Location, 0f, 0f);
                              }
                              break;
                           }
                        }
                        // A sign with no matching zone keeps its old Location and averages its
                        // height with the next later sign of the same train. That later sign has
                        // not been updated yet in this pass, so its height is from the previous
                        // call.
                        if (!bogieMatched)
                        {
                           ushort nextBogie = 0;
                           while (nextBogie < this.bogies.Count)
                           {
                              if (this.bogies[nextBogie].Order != box.Entity.Kind || nextBogie <= bogieIndex)
                              {
                                 nextBogie++;
                              }
                              else
                              {
                                 sign.Size.Z = (sign.Size.Z + this.bogies[nextBogie].Size.Z) / 2f;
                                 break;
                              }
                           }
                        }
                        this.bogies[bogieIndex] = sign;
                     }
                     bogieIndex = (ushort)(bogieIndex + 1);
                  }
                  // The second pass runs after every sign's Location, Min and Max are current. It
                  // orients Flags 2 and 3 signs toward the next sign's Min and Flags 4 signs
                  // toward the previous sign's Max, so those neighbours must exist at m + 1 or m -
                  // 1.
                  for (int m = 0; m < this.bogies.Count; m++)
                  {
                     if (this.bogies[m].Order == box.Entity.Kind)
                     {
                        EntityQueries.Sign sign = this.bogies[m];
                        if (sign.Flags != 2)
                        {
                           if (sign.Flags != 3)
                           {
                              if (sign.Flags == 4)
                              {
                                 EntityQueries.Sign previousSign = this.bogies[m - 1];
                                 sign.Size.Y = GeometryUtil.ComputeBearing(sign.Location, previousSign.Max);
                                 sign.Size.X = this.ComputeGradientFactor(sign.Location, previousSign.Max);
                                 sign.Placement = this.BuildTransform(sign.Size, sign.Location, 0f, 0f);
                              }
                           }
                           else
                           {
                              // A Flags 3 sign is also moved onto the previous sign's Max before
                              // being turned toward the next sign.
                              EntityQueries.Sign previousSign = this.bogies[m - 1];
                              EntityQueries.Sign nextSign = this.bogies[m + 1];
                              sign.Location = previousSign.Max;
                              sign.Size.Y = GeometryUtil.ComputeBearing(sign.Location, nextSign.Min) - 180f;
                              sign.Size.X = this.ComputeGradientFactor(nextSign.Min, sign.Location);
                              sign.Placement = this.BuildTransform(sign.Size, sign.Location, 0f, 0f);
                           }
                        }
                        else
                        {
                           EntityQueries.Sign nextSign = this.bogies[m + 1];
                           sign.Size.Y = GeometryUtil.ComputeBearing(sign.Location, nextSign.Min) - 180f;
                           sign.Size.X = this.ComputeGradientFactor(nextSign.Min, sign.Location);
                           sign.Placement = this.BuildTransform(sign.Size, sign.Location, 0f, 0f);
                        }
                        this.bogies[m] = sign;
                     }
                  }
                  // Sensors on the Radius-0 zone's node fire while Pitch is within 0.04 of their
                  // Threshold, for example between 0.46 and 0.54 for 0.5. The same node and
                  // fraction also start the look-ahead below.
                  int sensorNode = 0;
                  float sensorProgress = 0f;
                  int leadZone = 0;
                  while (leadZone < this.zones.Count)
                  {
                     if (this.zones[leadZone].Parent == box.Entity.Kind && this.zones[leadZone].Radius == 0f)
                     {
                        EntityQueries.Zone zone = this.zones[leadZone];
                        sensorNode = zone.Steps;
                        sensorProgress = zone.Pitch;
                        ushort laneIndex = 0;
                        while (laneIndex < this.lanes.Count)
                        {
                           EntityQueries.Sensor sensor = this.lanes[laneIndex];
                           // A sensor applies when its Pattern contains this train's Owner,
                           // Text249 and Name, equals Text48, or lacks Text249 altogether. Version
                           // holds the last fired lane, so a sensor fires once instead of on every
                           // frame spent inside its window.
                           if (sensor.Category == zone.Steps && laneIndex != box.Entity.Version
                              && (sensor.Pattern.Contains(box.Entity.Owner + StringTable.Text249() + box.Entity.Name) || sensor.Pattern == StringTable.Text48() || !sensor.Pattern.Contains(StringTable.Text249()))
                              && sensor.Threshold - 0.04f < zone.Pitch && sensor.Threshold + 0.04f > zone.Pitch)
                           {
                              box.Entity.Version = laneIndex;
                              if (sensor.Type == 0)
                              {
                                 // Type 0 sets Flags, which is passed to ComputeSpeedAdjustment on
                                 // the next call.
                                 box.Entity.Flags = (uint)sensor.Layer;
                              }
                              else if (sensor.Type == 3)
                              {
                                 // Type 3 records the sensor's Layer as Priority. An aspect of 4
                                 // ahead holds the train with Damage 5 and stores the lane in
                                 // Branch so the hold can be rechecked on signal updates.
                                 box.Entity.Priority = sensor.Layer;
                                 int aspect = this.TraceSignalAhead(sensor.Layer, sensor.Category, box.Entity.Kind, box.Entity.Position);
                                 if (aspect == 4)
                                 {
                                    box.Entity.Label = StringTable.afq();
                                    box.Entity.Branch = laneIndex;
                                    box.Entity.Damage = 5f;
                                    box.Entity.Mass = 0f;
                                 }
                              }
                              else if (sensor.Type == 4)
                              {
                                 // Type 4 selects one of three visibility states and restarts
                                 // Scale at 3; any other Layer changes nothing.
                                 switch (sensor.Layer)
                                 {
                                    case 0:
                                    {
                                       box.Entity.IsVisible = false;
                                       box.Entity.IsActive = false;
                                       box.Entity.Scale = 3f;
                                       break;
                                    }
                                    case 1:
                                    {
                                       box.Entity.IsActive = true;
                                       box.Entity.IsVisible = false;
                                       box.Entity.Scale = 3f;
                                       break;
                                    }
                                    case 2:
                                    {
                                       box.Entity.IsVisible = true;
                                       box.Entity.IsActive = false;
                                       box.Entity.Scale = 3f;
                                       break;
                                    }
                                 }
                              }
                              else if (sensor.Type == 5)
                              {
                                 // Type 5 starts a sound cue with an Angle from 1 to Layer - 1,
                                 // which the sound logic above plays on later calls. This requires
                                 // Layer to be at least 1.
                                 box.Entity.Angle = (float)GeometryUtil.SharedRandom.Next(1, sensor.Layer);
                              }
                           }
                           laneIndex = (ushort)(laneIndex + 1);
                        }
                        // Position and Radius are refreshed from the Radius-0 zone; the
                        // look-ahead, the wire sampling and collisionVehicles use these values.
                        box.Entity.Position = zone.Origin;
                        box.Entity.Radius = zone.Tangent.Y;
                        break;
                     }
                     else
                     {
                        leadZone++;
                     }
                  }
                  // The look-ahead checks at most four nodes and stops once the start of the next
                  // node is 4000 or more away in a straight line, once a stop is found, or once no
                  // next node exists.
                  float sensorDistance = 0f;
                  float scanned = 0f;
                  ushort remainingNodes = 4;
                  bool stopFound = false;
                  while (scanned < 4000f && remainingNodes > 0 && !stopFound && sensorNode >= 0)
                  {
                     ushort laneIndex = 0;
                     while (laneIndex < this.lanes.Count)
                     {
                        if (this.lanes[laneIndex].Category == sensorNode)
                        {
                           EntityQueries.Sensor sensor = this.lanes[laneIndex];
                           if (sensor.Type == 1 || sensor.Type == 3 || sensor.Type == 10 || sensor.Type == 11 || sensor.Type == 14)
                           {
                              // Only sensor types 1, 3, 10, 11 and 14 lying ahead of the train's
                              // fraction are considered, and only on the first node; later nodes
                              // are searched from fraction 0.
                              if (sensor.Threshold > sensorProgress && (sensor.Pattern == StringTable.Text48() || !sensor.Pattern.Contains(StringTable.Text249()) || sensor.Pattern.Contains(box.Entity.Owner + StringTable.Text249() + box.Entity.Name)))
                              {
                                 sensorDistance = Vector3.Distance(this.GetNodePosition(sensor.Category, sensor.Threshold), box.Entity.Position);
                                 // A sensor only matters when nearer than the current obstacle.
                                 // Further sensors on the same node are still checked after a stop
                                 // is found and can replace it only when nearer.
                                 if (sensorDistance < box.Entity.Damage || box.Entity.Damage == 0f)
                                 {
                                    // timeToReach is distance / 1.5 / Weight. For example, 150 at
                                    // Weight 120 gives about 0.83, too close to stop, so the train
                                    // passes. A stationary train uses 1.1 and always stops.
                                    float timeToReach = 1.1f;
                                    if (box.Entity.Weight > 0f)
                                    {
                                       timeToReach = sensorDistance / 1.5f / box.Entity.Weight;
                                    }
                                    if (sensor.Type == 1)
                                    {
                                       // With a Fallback of -1 or lower the aspect comes from
                                       // carModel.GetAspect; otherwise Layer is used directly as
                                       // the aspect.
                                       int aspect = 2;
                                       if (sensor.Fallback > -1)
                                       {
                                          aspect = sensor.Layer;
                                       }
                                       else
                                       {
                                          aspect = this.carModel.GetAspect(sensor.Layer, true);
                                       }
                                       bool mustStop = false;
                                       // Aspect 2 stops the train. Any other non-zero aspect stops
                                       // it only when the Pattern contains "S" but not ZQ followed
                                       // by that aspect. Aspect 0 never stops it here.
                                       if (aspect == 2)
                                       {
                                          mustStop = timeToReach > 1f;
                                       }
                                       else if (aspect != 0 && !sensor.Pattern.Contains(string.Concat(StringTable.ZQ(), aspect)) && sensor.Pattern.Contains("S"))
                                       {
                                          mustStop = timeToReach > 1f;
                                       }
                                       if (mustStop)
                                       {
                                          box.Entity.Label = StringTable.afR();
                                          box.Entity.Damage = sensorDistance;
                                          box.Entity.Mass = 0f;
                                          stopFound = true;
                                       }
                                    }
                                    else if (sensor.Type == 3)
                                    {
                                       if (box.Entity.Priority == -1)
                                       {
                                          box.Entity.Priority = sensor.Layer;
                                       }
                                       // Type 3 asks TrySetSwitch for the sensor's node; a result
                                       // of 4 holds the train at the sensor.
                                       ushort switchState = this.TrySetSwitch(sensor.Category, (short)box.Entity.Kind, box.Entity.Position, (ushort)sensor.Layer, false, false);
                                       if (switchState == 4)
                                       {
                                          box.Entity.Label = StringTable.afr();
                                          box.Entity.Damage = sensorDistance;
                                          box.Entity.Mass = 0f;
                                          stopFound = true;
                                       }
                                    }
                                    else if (sensor.Type == 10)
                                    {
                                       // Type 10 always holds the train 160 beyond the sensor
                                       // distance. A nearly stationary train within 200 also calls
                                       // AlignSensorToTrain.
                                       if (box.Entity.Weight < 2f && sensorDistance < 200f)
                                       {
                                          this.AlignSensorToTrain(sensor.Layer, box.Entity.Kind);
                                       }
                                       box.Entity.Label = StringTable.afS();
                                       box.Entity.Damage = sensorDistance + 160f;
                                       box.Entity.Mass = 0f;
                                       stopFound = true;
                                    }
                                    else if (sensor.Type == 11)
                                    {
                                       // Type 11 holds the train only while IsRouteOccupied
                                       // reports its Options as taken by another train.
                                       if (this.IsRouteOccupied(sensor.Options, box.Entity.Kind))
                                       {
                                          box.Entity.Label = StringTable.afs();
                                          box.Entity.Damage = sensorDistance;
                                          box.Entity.Mass = 0f;
                                          stopFound = true;
                                       }
                                    }
                                    else if (sensor.Type == 14)
                                    {
                                       for (int c = 0; c < this.controlLinks.Count; c++)
                                       {
                                          // Type 14 holds the train when a controlLinks entry for
                                          // Layer has its slot, whose number is Pattern converted
                                          // to Int16, set above -2 to another train's Kind.
                                          // Pattern must therefore be numeric text within the
                                          // Int16 range.
                                          if (this.controlLinks[c].Kind == sensor.Layer && this.controlLinks[c].Links[Convert.ToInt16(sensor.Pattern)] > -2 && this.controlLinks[c].Links[Convert.ToInt16(sensor.Pattern)] != box.Entity.Kind)
                                          {
                                             box.Entity.Label = StringTable.afT();
                                             box.Entity.Damage = sensorDistance;
                                             box.Entity.Mass = 0f;
                                             stopFound = true;
                                             break;
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                        laneIndex = (ushort)(laneIndex + 1);
                     }
                     // After each node the remaining count drops. The next node is scanned from
                     // fraction 0, and scanned is the straight-line distance to its start.
                     remainingNodes--;
                     sensorProgress = 0f;
                     sensorNode = this.GetNextNode(sensorNode);
                     if (sensorNode <= -1)
                     {
                        remainingNodes = 0;
                     }
                     else
                     {
                        scanned = Vector3.Distance(this.GetNodePosition(sensorNode, 0f), box.Entity.Position);
                     }
                  }
               }
               // The held signal is rechecked only on signal-update calls. A Branch of 0 means no
               // hold, and the hold is dropped once the aspect ahead is no longer 4.
               if (this.hasSignalUpdate)
               {
                  if (box.Entity.Branch > 0)
                  {
                     int aspect = this.TraceSignalAhead(this.lanes[box.Entity.Branch].Layer, this.lanes[box.Entity.Branch].Category, box.Entity.Kind, box.Entity.Position);
                     if (aspect == 4)
                     {
                        box.Entity.Label = StringTable.aft();
                        box.Entity.Damage = 5f;
                     }
                     else
                     {
                        box.Entity.Branch = 0;
                     }
                  }
               }
            }
            // Stores the edited copy back; every change made through box.Entity above becomes
            // visible only at this point.
            this.trains[index] = box.Entity;
            index--;
         }
         // Resetting to 1 means the obstacle and timetable block runs again only after cameraZoom
         // is made negative once more.
         if (this.cameraZoom < 0f)
         {
            this.cameraZoom = 1f;
         }
         // The signal-update flag is used for exactly one call, so Group countdowns and Branch
         // rechecks happen once for each time the flag is set.
         this.hasSignalUpdate = false;
      }
   }
}
