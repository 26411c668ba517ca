/*
 * Simulates passengers at and between stops, and draws the vehicle with its doors. SpawnVehicles
 * fills EffectList with new passengers for each stop. Refresh places those whose StartIndex equals
 * Level around the current stop, and PlaceVehiclesOnNodes sends on-board passengers whose EndIndex
 * equals Level out through random doors. SetVolume walks every visible passenger each frame and
 * boards or removes them, and ResolveApproach settles whoever is left when the vehicle moves off.
 * These steps share EffectList, ProjectileList (the doors, whose PivotOffset and open state steer
 * the walking), Level, passengerCount and the waitingPassengers and alightingPassengers tallies;
 * the rest of the file tears down state, renders models through BasicEffect, clamps status values
 * and builds report entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using Simulation2;

namespace Simulation
{
    internal partial class DrivingScreen : IGameScreen
    {

        /// <summary>
        /// Settles every passenger tied to the current stop when the vehicle moves off. Anyone
        /// still outside at this stop is either taken aboard (close to a door and already admitted)
        /// or marked WasLit and hidden. On-board passengers whose destination is Level are dropped.
        /// Both tallies are zeroed first, and passengerCount is raised or lowered in step with
        /// WasVisible, as SetVolume does.
        /// </summary>
        public void ResolveApproach ( bool departing )
        {
            waitingPassengers = 0;
            alightingPassengers = 0;
            for ( int i = 0; i < EffectList.Count() ; i++ )
                {
                    SimulationState passenger = EffectList[i];
                    // WasVisible marks a passenger who is on board, so an entry that started here
                    // without it is still outside at the stop.
                    if ( passenger.StartIndex == Level && !passenger.WasVisible )
                        {
                            // Pitch is the remaining walking distance, and SetVolume sets
                            // FrameCount 1 after the capacity check has admitted the passenger. An
                            // admitted passenger within 20 units of the door therefore counts as
                            // boarded, unless departing is true, in which case everyone outside
                            // falls to the else branch.
                            if ( passenger.Pitch < 20f && passenger.FrameCount == 1 && !departing )
                                {
                                    passenger.WasVisible = true;
                                    passenger.IsVisible = false;
                                    passengerCount++;
                                    // The heading comes from the bearing between the destination
                                    // stop's two timetable points, turned by 90 degrees; a bearing
                                    // of 30 gives OffsetZ 120.
                                    Vector3[] points = gameScreen.GetTimetableBounds( passenger.EndIndex );
                                    float bearing = GeometryUtil.ComputeBearing ( points[1], points[0] );
                                    passenger.OffsetZ = bearing + 90f;
                                }
                            else
                                {
                                    // WasLit marks a passenger left behind at this stop. Hidden
                                    // entries are skipped by SetVolume, and CountWaitingAt and
                                    // PlaceVehiclesOnNodes also exclude WasLit entries. StartIndex
                                    // is kept, so Refresh shows them again if Level returns to
                                    // this stop.
                                    passenger.WasLit = true;
                                    passenger.IsVisible = false;
                                    Vector3[] endPoints = gameScreen.GetTimetableBounds( passenger.EndIndex );
                                    float bearing = GeometryUtil.ComputeBearing ( endPoints[1], endPoints[0] );
                                    passenger.OffsetZ = bearing + 90f;
                                };
                            EffectList[i] = passenger;
                        }
                    else if ( passenger.EndIndex == Level && passenger.WasVisible )
                        {
                            // An on-board passenger whose destination is Level is removed here
                            // even if SetVolume has not finished walking them away from the door.
                            passenger.WasVisible = false;
                            passenger.IsVisible = false;
                            passengerCount--;
                            EffectList[i] = passenger;
                        };
                };
        }

        /// <summary>
        /// Generates new passengers for each stop in ActorList except the last. A random base count
        /// is scaled by the stop's position on the route, a half-hourly Curve value, a day factor
        /// from the clock, the mean of four status values and the caller's rate. Each new passenger
        /// gets a destination among the later stops, picked by weighted rejection, plus random
        /// values for walking speed and other fields. Entries are appended to EffectList with
        /// IsVisible false until Refresh places them.
        /// </summary>
        public void SpawnVehicles ( float rate )
        {
            // stopCount is read once. The loop ends one short, so the final stop produces no
            // passengers, and with fewer than two stops nothing is generated.
            for ( int stopCount = ActorList.Count, stop = 0; stop < stopCount - 1; stop++ )
                {
                    CueState cue = ActorList[stop];
                    float dayFactor = 1f;
                    // When VratitDenVtydnu() returns 6, or at any hour before 19, dayFactor falls
                    // to 0.4. A result of 0 lowers it to 0.2 only from hour 19 onward, because
                    // earlier hours already took the first branch.
                    if ( resources.Clock.VratitDenVtydnu() == 6 || resources.Clock.cas.Hour < 19 )
                        {
                            dayFactor -= 0.6f;
                        }
                    else if ( resources.Clock.VratitDenVtydnu() == 0 )
                        {
                            dayFactor -= 0.8f;
                        };
                    // For VratitDenVtydnu() values 5 and 6, the hours 19 to 23 add a bonus on top.
                    // With 5 at 21:00, dayFactor is 1 + 0.6 = 1.6; with 6 at 21:00, it is 0.4 +
                    // 0.6 = 1.0.
                    if ( resources.Clock.VratitDenVtydnu() == 5 || resources.Clock.VratitDenVtydnu() == 6 )
                        {
                            if ( resources.Clock.cas.Hour == 19 )
                                {
                                    dayFactor += 0.3f;
                                }
                            else if ( resources.Clock.cas.Hour == 20 )
                                {
                                    dayFactor += 0.5f;
                                }
                            else if ( resources.Clock.cas.Hour == 21 )
                                {
                                    dayFactor += 0.6f;
                                }
                            else if ( resources.Clock.cas.Hour == 22 )
                                {
                                    dayFactor += 0.5f;
                                }
                            else if ( resources.Clock.cas.Hour == 23 )
                                {
                                    dayFactor += 0.2f;
                                };
                        }
                    // halfHour indexes Curve by half-hour slot, 0 to 47. For example, 14:45 gives
                    // 14*2 + 1 = 29, and 14:29 gives 28.
                    int halfHour = resources.Clock.cas.Hour*2 + (resources.Clock.cas.Minute > 29 ? 1 : 0);
                    // positionFactor falls along the route, so later stops generate fewer
                    // passengers. 100/stopCount is integer division: with 7 stops it is 14, giving
                    // (100-14)/100 = 0.86 for stop 0 and (100-84)/100 = 0.16 for stop 5.
                    double positionFactor = (100-100/stopCount*(stop+1))/100d;
                    // The stop's first timetable limit shrinks the random range; with rating 10
                    // the base draw comes from Rng.Next(0, 30).
                    int rating = gameScreen.GetTimetableLimit( cue.Count, 0 );
                    // Convert.ToInt16 rounds the double product to the nearest integer, ties to
                    // even, and throws OverflowException outside the Int16 range. Example: a draw
                    // of 20, positionFactor 0.86, a Curve entry of 0.5 and dayFactor 1 give 8.6,
                    // which rounds to 9.
                    int count = Convert.ToInt16 ( Rng.Next ( 0, 40-rating )*positionFactor*Curve[halfHour]*dayFactor );
                    // moodFactor is the sum of mood, sickness, cleanliness and fatigue over 400.
                    // Values 80, 60, 90 and 70 give 300/400 = 0.75.
                    float moodFactor = (mood+sickness+cleanliness+fatigue)/400f;
                    float scale = rate*moodFactor;
                    // The cast truncates toward zero, so 9 passengers at scale 0.75 become 6. Any
                    // scale that leaves the product under 1 yields no passengers for this stop.
                    count = (int)(count*scale);
                    if ( count > 0 )
                        {
                            for ( int n = 0; n < count; n++ )
                                {
                                    SimulationState passenger = new SimulationState (  );
                                    passenger.FrameCount = 0;
                                    passenger.IsVisible = false;
                                    // StartIndex stores the stop's Count value, the number that
                                    // Level is compared with in Refresh, ResolveApproach and
                                    // SetVolume.
                                    passenger.StartIndex = cue.Count;
                                    passenger.IsSelected = true;
                                    passenger.Opacity = Rng.Next ( 20 );
                                    // LayerIndex indexes ProjectileList. It starts at 1, and
                                    // SetVolume and PlaceVehiclesOnNodes later assign the door
                                    // actually used.
                                    passenger.LayerIndex = 1;
                                    if ( stop+1 < stopCount )
                                        {
                                            // Picks a destination by rejection. A random later
                                            // stop is drawn, and its second timetable limit is
                                            // scaled by a random multiplier that grows with the
                                            // limit. The stop is accepted when Rng.Next(1, weight)
                                            // returns 1, so larger weights make acceptance less
                                            // likely. The loop repeats until some stop is
                                            // accepted.
                                            bool searching = true;
                                            int weight = 0;
                                            int target = 0;
                                            while ( searching )
                                                {
                                                    target = ActorList[Rng.Next ( stop+1, stopCount )].Count;
                                                    weight = gameScreen.GetTimetableLimit( target, 1 );
                                                    // Limits 5 to 7 use Rng.Next(1, 3), 8 to 14 use
                                                    // Rng.Next(3, 5), and every other value uses
                                                    // Rng.Next(5, 8). A limit of 6 with factor 2 becomes
                                                    // 12, and a limit of 3 with factor 5 becomes 15.
                                                    if ( weight > 4 && weight < 8 )
                                                        {
                                                            weight = weight*Rng.Next ( 1, 3 );
                                                        }
                                                    else if ( weight > 7 && weight < 15 )
                                                        {
                                                            weight = weight*Rng.Next ( 3, 5 );
                                                        }
                                                    else
                                                        {
                                                            weight = weight*Rng.Next ( 5, 8 );
                                                        };
                                                    if ( Rng.Next ( 1, weight ) == 1 )
                                                        {
                                                            passenger.EndIndex = target;
                                                            searching = false;
                                                        };
                                                };
                                        };
                                    passenger.WasVisible = false;
                                    passenger.WasLit = false;
                                    // A draw of 1 from Rng.Next(3) sets IsFrozen with RowCount 4
                                    // to 6 and ColumnCount 1. The other draws clear IsFrozen and
                                    // give RowCount 0 to 3.
                                    if ( Rng.Next ( 3 ) == 1 )
                                        {
                                            passenger.RowCount = Rng.Next ( 4, 7 );
                                            passenger.ColumnCount = 1;
                                            passenger.IsFrozen = true;
                                        }
                                    else
                                        {
                                            passenger.RowCount = Rng.Next ( 0, 4 );
                                            passenger.ColumnCount = 0;
                                            passenger.IsFrozen = false;
                                        };
                                    // ColorIndex, 30 to 44, is the walking speed in SetVolume.
                                    // Times 15, it is also the distance at which a waiting
                                    // passenger reacts to the arriving vehicle. Refresh draws it
                                    // again when it places the passenger.
                                    passenger.ColorIndex = Rng.Next ( 30, 45 );
                                    EffectList.Add ( passenger );
                                };
                        };
                };
        }

        // Metoda
        public int FindNearestNode ( Vector3 position )
        {
            // Returns the index of the nearest door in ProjectileList on the side given by
            // host.GetDoorSide(). Side 0 accepts every door, 1 accepts only StartMode 1, and 2
            // accepts StartMode 0 or 2. Distances of 4000 or more are ignored, and when no
            // eligible door is closer the result stays 1, so callers then use ProjectileList[1].
            float bestDistance = 4000f; int bestIndex = 1; int side = host.GetDoorSide();
            for ( int i = 0; i < ProjectileList.Count; i++ )
                {
                    if ( (side == 0) || (side == 1 && ProjectileList[i].StartMode == 1) || (side == 2 && (ProjectileList[i].StartMode == 0 || ProjectileList[i].StartMode == 2)) )
                        {
                            float distance = Vector3.Distance ( ProjectileList[i].PivotOffset, position );
                            if ( distance < bestDistance )
                                {
                                    bestDistance = distance; bestIndex = i;
                                };
                        };
                };
            return bestIndex;
        }

        // Metoda
        public void SetVolume ( float elapsed )
        {
            // Advances every visible passenger by one frame of elapsed time. A passenger still
            // waiting outside is aimed at a point beside a door and moves through FrameCount 0
            // (heading for the outside point), 1 (admitted by the capacity check) and 2 (heading
            // through the finished door). The walk then yields to other passengers and may open
            // doors automatically; when Pitch reaches zero the passenger boards or, if alighting,
            // is removed. slowed is declared outside the loop, so a value set for one passenger
            // carries into the next until a branch clears it.
            bool blocked = false; bool slowed = false;
            bool hurried = false;
            for ( int i = 0; i < EffectList.Count() ; i++ )
                {
                    SimulationState passenger = EffectList[i];
                    if ( passenger.IsVisible )
                        {
                            // Only passengers still outside at their start stop and not left
                            // behind run the approach logic.
                            if ( !passenger.WasVisible && !passenger.WasLit )
                                {
                                    // reach scales with speed; ColorIndex 40 reacts within 600
                                    // units.
                                    float reach = passenger.ColorIndex*15;
                                    // While the vehicle is within 15 degrees of stopHeading,
                                    // slower than 140 and with its doors closed, a nearby
                                    // passenger is re-aimed every frame at a point 25 units from
                                    // the nearest eligible door, on the rotation.Y-90 side. Its
                                    // walk therefore converges on that door before the doors open.
                                    if ( GeometryUtil.WrapAngleDifference ( rotation.Y, stopHeading, true ) < 15f && Vector3.Distance ( passenger.LastPosition, position ) < reach && speed < 140f && !doorsOpen )
                                        {
                                            passenger.LayerIndex = FindNearestNode ( passenger.LastPosition );
                                            Vector3 doorPoint = ProjectileList[passenger.LayerIndex].PivotOffset;
                                            doorPoint = GeometryUtil.MoveAlongHeading ( doorPoint, rotation.Y-90f, 25f );
                                            passenger.Pitch = Vector3.Distance ( passenger.LastPosition, doorPoint );
                                            passenger.OffsetZ = GeometryUtil.ComputeBearing ( passenger.LastPosition, doorPoint );
                                        };
                                    // An admitted passenger (FrameCount 1) waits until its door
                                    // reports Finished while doorsOpen is set. It then gets a
                                    // target 25 units on the rotation.Y+90 side, opposite the
                                    // waiting point, and moves to FrameCount 2.
                                    if ( passenger.FrameCount == 1 )
                                        {
                                            if ( ProjectileList[passenger.LayerIndex].Finished && doorsOpen )
                                                {
                                                    Vector3 entryPoint = ProjectileList[passenger.LayerIndex].PivotOffset;
                                                    entryPoint = GeometryUtil.MoveAlongHeading ( entryPoint, rotation.Y+90f, 25f );
                                                    passenger.Pitch = Vector3.Distance ( passenger.LastPosition, entryPoint );
                                                    passenger.OffsetZ = GeometryUtil.ComputeBearing ( passenger.LastPosition, entryPoint );
                                                    passenger.FrameCount = 2;
                                                };
                                        };
                                    // While the doors are open, a passenger in FrameCount 0 is
                                    // re-aimed every frame at its nearest door's outside point.
                                    // Once within 10 units, it asks for admission.
                                    if ( passenger.FrameCount == 0 && doorsOpen )
                                        {
                                            passenger.LayerIndex = FindNearestNode ( passenger.LastPosition );
                                            Vector3 waitPoint = ProjectileList[passenger.LayerIndex].PivotOffset;
                                            waitPoint = GeometryUtil.MoveAlongHeading ( waitPoint, rotation.Y-90f, 25f );
                                            passenger.Pitch = Vector3.Distance ( passenger.LastPosition, waitPoint );
                                            passenger.OffsetZ = GeometryUtil.ComputeBearing ( passenger.LastPosition, waitPoint );
                                            if ( passenger.Pitch < 10f )
                                                {
                                                    // With Pair values 60 and 45 and capacityFactor 1,
                                                    // capacity is (60+45-15)*1 = 90, and passengers are
                                                    // admitted while passengerCount is below 90.
                                                    int capacity = (int)((Pair[0]+Pair[1]-15)*capacityFactor);
                                                    if ( capacity > passengerCount )
                                                        {
                                                            passenger.FrameCount = 1;
                                                            capacityMessageShown = false;
                                                        }
                                                    else
                                                        {
                                                            // When the vehicle is full, the notice is shown
                                                            // once. capacityMessageShown stays set until a later
                                                            // passenger is admitted, so the notice does not
                                                            // repeat every frame for every waiting passenger.
                                                            if ( !capacityMessageShown)
                                                                {
                                                                    hud.PlayNotice ( 2, 6, resources.GameWorld.Translate ( StringTable.CapacityMessageKey() ) );
                                                                    capacityMessageShown = true;
                                                                };
                                                        };
                                                };
                                        };
                                };
                            // blocked is reset for each passenger so that the neighbour scan below
                            // can stop at the first passenger that blocks this one.
                            blocked = false;
                            // A Pitch above zero means the target is not reached yet; zero or
                            // below sends the passenger to the arrival branch.
                            if ( passenger.Pitch > 0f )
                                {
                                    // Decides whether this passenger may walk this frame. An
                                    // on-board passenger always passes, as does any passenger with
                                    // Pitch above 60. A passenger outside also passes when
                                    // alightingPassengers is zero. When the tally is positive, the
                                    // passenger waits while CountWaitingAt finds someone alighting
                                    // at the same door with Pitch above 70, that is, during their
                                    // first 30 units from the start value of 100; a negative tally
                                    // also holds the passenger.
                                    if ( !(alightingPassengers != 0 && (alightingPassengers <= 0 || CountWaitingAt ( passenger.LayerIndex ) != 0u) && !passenger.WasVisible) || passenger.Pitch > 60f )
                                        {
                                            int index = 0;
                                            bool found = false;
                                            // Scans other visible passengers who were not left
                                            // behind. index mirrors the foreach position so that
                                            // the passenger itself is skipped, and once one
                                            // neighbour blocks, the rest are ignored.
                                            foreach ( SimulationState other in EffectList )
                                                {
                                                    if ( other.IsVisible && !blocked && index != i && !other.WasLit )
                                                        {
                                                            float distance = Vector3.Distance ( other.LastPosition, passenger.LastPosition );
                                                            if ( distance < 30f )
                                                                {
                                                                    // Only passengers in the same state interact, either
                                                                    // both on board or both outside, so a boarding
                                                                    // passenger and an alighting passenger do not affect
                                                                    // each other.
                                                                    if ( (passenger.WasVisible && other.WasVisible) || (!passenger.WasVisible && !other.WasVisible) )
                                                                        {
                                                                            float bearing = GeometryUtil.ComputeBearing ( passenger.LastPosition, other.LastPosition );
                                                                            float heading = passenger.OffsetZ;
                                                                            // The other passenger counts only if it lies within
                                                                            // 25 degrees of this passenger's heading. Between 20
                                                                            // and 30 units it merely slows this one. Under 20
                                                                            // units, a neighbour heading within 50 degrees the
                                                                            // same way makes this one stop (IsLit), while one
                                                                            // facing elsewhere slows it. For example, headings
                                                                            // 100 and 130 stop the rear passenger, but 100 and
                                                                            // 200 only slow it.
                                                                            if ( GeometryUtil.WrapAngleDifference ( passenger.OffsetZ, bearing, true ) < 25f )
                                                                                {
                                                                                    if ( distance > 20f ) slowed = true;
                                                                                    else
                                                                                        {
                                                                                            float otherHeading = other.OffsetZ+360f;
                                                                                            heading+=360f;
                                                                                            if ( otherHeading > heading-50f && otherHeading < heading+50f )
                                                                                                {
                                                                                                    passenger.IsLit = true;
                                                                                                }
                                                                                            else
                                                                                                {
                                                                                                    slowed = true;
                                                                                                };
                                                                                        };
                                                                                    blocked = true;
                                                                                }
                                                                            else
                                                                                {
                                                                                    // A neighbour outside the 25-degree cone clears both
                                                                                    // the hold and the slowdown.
                                                                                    passenger.IsLit = false; slowed = false;
                                                                                };
                                                                        };
                                                                }
                                                            else
                                                                {
                                                                    // A neighbour 30 or more units away also clears both
                                                                    // flags. When no neighbour blocks, the last one
                                                                    // examined decides these flags.
                                                                    passenger.IsLit = false; slowed = false;
                                                                };
                                                            found = true;
                                                        };
                                                    index++;
                                                };
                                            // With no qualifying neighbour at all, a hold left
                                            // from an earlier frame is released.
                                            if ( !found) passenger.IsLit = false;
                                            // IsLit keeps the passenger in place for this frame,
                                            // with no automatic door opening and no movement.
                                            if ( !passenger.IsLit )
                                                {
                                                    // Doors open by themselves when autoDoors is on and
                                                    // the passenger is within 30 units of its target.
                                                    // For vehicleType 0 only doors with StartMode 1 open
                                                    // this way, while vehicle types above 0 open the
                                                    // assigned door whatever its mode.
                                                    if ( autoDoors && passenger.Pitch < 30f )
                                                        {
                                                            if ( !ProjectileList[passenger.LayerIndex].IsOpen() )
                                                                {
                                                                    if ( vehicleType > 0 ||(vehicleType == 0 && ProjectileList[passenger.LayerIndex].StartMode == 1) )
                                                                        {
                                                                            ProjectileList[passenger.LayerIndex].SetOpen ( true, false );
                                                                            // The door sound plays once. bellPlayed is cleared
                                                                            // in Draw, so later automatic openings stay silent
                                                                            // until then.
                                                                            if ( bellEnabled && !bellPlayed )
                                                                                {
                                                                                    bellPlayed = true;
                                                                                    if ( SoundCache.ContainsKey ( StringTable.DoorSoundKey() ) ) SoundCache[StringTable.DoorSoundKey()].Play();
                                                                                };
                                                                        };
                                                                };
                                                        };
                                                    // && binds tighter than ||. The passenger therefore
                                                    // moves when its door is Finished, or while it is
                                                    // still in FrameCount 0 and more than 20 units away.
                                                    // Waiting passengers close in on the door before it
                                                    // finishes opening and then wait about 20 units
                                                    // away.
                                                    if ( ProjectileList[passenger.LayerIndex].Finished || passenger.FrameCount == 0 && passenger.Pitch > 20f )
                                                        {
                                                            // Speed per second starts at ColorIndex and is
                                                            // halved when slowed. It is then multiplied by 2.5
                                                            // when passengersHurry is set and more than 15 units
                                                            // remain, or else doubled beyond 60 units.
                                                            // ColorIndex 40 gives 20 when slowed, 100 when
                                                            // hurrying and 80 when far away.
                                                            float step = passenger.ColorIndex;
                                                            if ( slowed | hurried ) step /= 2f;
                                                            if ( passengersHurry && passenger.Pitch > 15f ) step *= 2.5f;
                                                            else if ( passenger.Pitch > 60f ) step *= 2f;
                                                            // Volume swings between about -0.6*step and
                                                            // +0.6*step at 1.65*step per second, with IsLooping
                                                            // giving the direction. For step 40 it moves 66
                                                            // units per second between -24 and 24, turning
                                                            // roughly every 0.73 seconds.
                                                            if ( passenger.IsLooping )
                                                                {
                                                                    passenger.Volume += step*1.65f*elapsed;
                                                                    if ( passenger.Volume > step*0.6f) passenger.IsLooping = false;
                                                                }
                                                            else
                                                                {
                                                                    passenger.Volume -= step*1.65f*elapsed;
                                                                    if ( passenger.Volume < -step*0.6f) passenger.IsLooping = true;
                                                                };
                                                            // Position advances along OffsetZ and is snapped to
                                                            // the terrain height. Pitch drops by the same
                                                            // distance, so it counts down to the target and
                                                            // reaches zero on arrival.
                                                            passenger.LastPosition = GeometryUtil.MoveAlongHeading ( passenger.LastPosition, passenger.OffsetZ, step*elapsed );
                                                            passenger.LastPosition.Y = terrain.GetHeightAt( passenger.LastPosition, true );
                                                            passenger.Pitch -= step*elapsed;
                                                        };
                                                };
                                        };
                                }
                            else
                                {
                                    // On arrival, an on-board passenger at its destination
                                    // disappears and leaves both tallies, ending the walk that
                                    // PlaceVehiclesOnNodes started.
                                    if ( passenger.WasVisible && (Level == passenger.EndIndex) )
                                        {
                                            passenger.WasVisible = false; passenger.IsVisible = false; passengerCount--; alightingPassengers--;
                                        }
                                    else
                                        {
                                            // A passenger who has walked through the door in
                                            // FrameCount 2 boards only while the doors are open at
                                            // its start stop; otherwise the check repeats each
                                            // frame.
                                            if ( doorsOpen && (Level == passenger.StartIndex && passenger.FrameCount == 2) )
                                                {
                                                    passenger.IsVisible = false; passenger.WasVisible = true; passengerCount++; waitingPassengers--;
                                                    // The heading comes from the destination stop's
                                                    // timetable points plus 90, as in ResolveApproach.
                                                    passenger.Pitch = 80f;
                                                    Vector3[] points = gameScreen.GetTimetableBounds( passenger.EndIndex );
                                                    float bearing = GeometryUtil.ComputeBearing ( points[1], points[0] );
                                                    passenger.OffsetZ = bearing+90f;
                                                };
                                        };
                                };
                            EffectList[i] = passenger;
                        };
                };
        }

        // Metoda
        public uint CountWaitingAt ( int node )
        {
            // Counts on-board passengers leaving at this stop who are assigned to door node and
            // still have more than 70 units to walk. PlaceVehiclesOnNodes starts them at 100, so
            // each counts only during its first 30 units. SetVolume uses a non-zero result to hold
            // boarders at that door.
            uint count = 0;
            for ( int i = 0; i < EffectList.Count(); i++ )
                {
                    SimulationState passenger = EffectList[i];
                    if ( passenger.LayerIndex == node && passenger.EndIndex == Level && passenger.WasVisible && !passenger.WasLit && passenger.Pitch > 70f ) count++;
                };
            return count;
        }

        // Metoda
        public void PlaceVehiclesOnNodes (  )
        {
            // Sends every on-board passenger whose destination is Level out through a random door
            // on the side given by host.GetDoorSide(), using the same side rules as
            // FindNearestNode. Each chosen door is latched and opened.
            UInt16 side = host.GetDoorSide();
            List<int> candidates = new List<int>();
            for ( int i = 0; i < ProjectileList.Count; i++ )
                {
                    if ( (side == 0) || ( side == 1 && ProjectileList[i].StartMode == 1) || (side == 2 && (ProjectileList[i].StartMode == 0 || ProjectileList[i].StartMode == 2)) )
                        {
                            candidates.Add ( i );
                        };
                };
            // Without an eligible door, no one is placed and the passengers stay on board until
            // ResolveApproach removes them.
            if ( candidates.Count == 0 ) return;
            for ( int j = 0; j < EffectList.Count; j++ )
                {
                    if ( EffectList[j].EndIndex == Level && EffectList[j].WasVisible && !EffectList[j].WasLit )
                        {
                            EffectList[j].LayerIndex = candidates[Rng.Next ( candidates.Count() )];
                            ProjectileList[EffectList[j].LayerIndex].Latched = true;
                            ProjectileList[EffectList[j].LayerIndex].SetOpen ( true, false );
                            EffectList[j].IsVisible = true;
                            // The passenger starts 15 units from the door pivot on the
                            // rotation.Y+90 side, the side SetVolume uses as the boarding entry
                            // point, and faces the pivot. With Pitch 100, it walks through the
                            // door and ends 85 units beyond it.
                            EffectList[j].LastPosition = GeometryUtil.MoveAlongHeading ( ProjectileList[EffectList[j].LayerIndex].PivotOffset, rotation.Y+90f, 15f );
                            EffectList[j].OffsetZ = GeometryUtil.ComputeBearing ( EffectList[j].LastPosition, ProjectileList[EffectList[j].LayerIndex].PivotOffset );
                            EffectList[j].Pitch = 100f;
                        };
                };
        }

        // Metoda
        public Vector3 FindSpawnPosition ( float x, float z, int length, float heading )
        {
            // Picks a random point for a waiting passenger in a strip beside the stop line that
            // starts at (x, z). It retries while the point lies within 30 units of a visible
            // passenger already at this stop. attempts caps the retries at length, after which the
            // last point is used even if crowded.
            bool searching = true; bool occupied = false; int attempts = 0;
            // Y is fixed at 6 here; Refresh replaces it with the terrain height.
            Vector3 origin = new Vector3 ( x, 6f, z );
            Vector3 result = new Vector3 ( 0f );
            while ( searching )
                {
                    occupied = false;
                    int range = length;
                    // Four draws in five shorten range to a random value below length/1.8, and one
                    // in five keeps the full length. range is then raised to at least 41 so that
                    // Rng.Next(40, range) has a valid span. With length 200, a shortened range
                    // lies between 41 and 110.
                    if ( Rng.Next ( 5 ) != 2 ) range = Rng.Next ( (int)(length/1.8f) );
                    if ( range < 41 ) range = 41;
                    result = GeometryUtil.MoveAlongHeading ( origin, heading, Rng.Next ( 40, range ) );
                    // The point is then pushed sideways by 10 to 74 units along heading+90.
                    result = GeometryUtil.MoveAlongHeading ( result, heading+90f, Rng.Next ( 10, 75 ) );
                    for ( int i = 0; i < EffectList.Count; i++ )
                        {
                            SimulationState passenger = EffectList[i];
                            if ( passenger.StartIndex == Level && passenger.IsVisible )
                                {
                                    if ( Vector3.Distance ( result, passenger.LastPosition ) < 30f )
                                        {
                                            occupied = true; break;
                                        };
                                };
                        };
                    // ++attempts is evaluated only when the point was occupied, so only rejected
                    // points count toward the limit.
                    if ( !occupied || ++attempts > length )
                        {
                            return result;
                        };
                };
            return result;
        }

        // Metoda
        public void Refresh (  )
        {
            // Prepares the current stop. It reads the stop's two timetable points, places every
            // passenger who starts here and is not on board, and recounts waitingPassengers and
            // alightingPassengers from EffectList.
            stopPoints = gameScreen.GetTimetableBounds( Level );
            float length = Vector3.Distance ( stopPoints[0], stopPoints[1] );
            // heading is ComputeBearing(stopPoints[1], stopPoints[0]), the same argument order
            // used for destination headings, and spawn points are laid along it from
            // stopPoints[1].
            float heading = GeometryUtil.ComputeBearing ( stopPoints[1], stopPoints[0] );
            waitingPassengers = 0;
            alightingPassengers = 0;
            for ( int i = 0; i < EffectList.Count; i++ )
                {
                    SimulationState passenger = EffectList[i];
                    // Only WasVisible is tested, so passengers marked WasLit by an earlier
                    // ResolveApproach are placed and shown again, with their WasLit flag left as
                    // it is.
                    if ( passenger.StartIndex == Level && !passenger.WasVisible )
                        {
                            passenger.LastPosition = FindSpawnPosition ( stopPoints[1].X, stopPoints[1].Z, (int)length, heading );
                            passenger.LastPosition.Y = terrain.GetHeightAt( passenger.LastPosition, true );
                            // Waiting passengers face 70 to 89 degrees off the stop heading, and
                            // FrameCount 0 restarts the boarding sequence in SetVolume.
                            passenger.OffsetZ = heading-Rng.Next ( 70, 90 );
                            passenger.IsVisible = true;
                            passenger.ColorIndex = Rng.Next ( 30, 45 );
                            passenger.FrameCount = 0;
                            EffectList[i] = passenger;
                            waitingPassengers++;
                        }
                    else
                        {
                            if ( passenger.EndIndex == Level && passenger.WasVisible ) alightingPassengers++;
                        };
                    // isVisible is set once any alighting passenger has been counted. It is not
                    // cleared here, so a true value from an earlier call remains when no one
                    // alights.
                    if ( alightingPassengers > 0 ) isVisible = true;
                };
        }

        // Metoda
        public int CountByStartNode ( int node )
        {
            // Counts every entry whose StartIndex is node, whether or not it has boarded.
            int count = 0;
            foreach ( SimulationState passenger in EffectList )
                {
                    if ( passenger.StartIndex == node ) count++;
                };
            return count;
        }

        // Metoda
        public int CountByEndNode ( int node )
        {
            // Counts every entry whose EndIndex is node, whether or not it has boarded.
            int count = 0;
            foreach ( SimulationState passenger in EffectList )
                {
                    if ( passenger.EndIndex == node ) count++;
                };
            return count;
        }

        // Metoda
        public void PlayStartSounds (  )
        {
            // Starts the departure. indicatorTimer gets 3, the departure sound plays, the waiting
            // sound stops if loaded, and parts Slot5 and Slot6 are switched on when leftActive or
            // rightActive is set. The departure sound is looked up directly, so its key has to be
            // present in SoundCache.
            indicatorTimer = 3f;
            SoundCache[StringTable.DepartSoundKey()].Play();
            if ( SoundCache.ContainsKey ( StringTable.WaitSoundKey() ) ) SoundCache[StringTable.WaitSoundKey()].Stop();
            if ( leftActive ) inputHandler.SetPartState ( SlotKind.Slot5, true, false );
            if ( rightActive ) inputHandler.SetPartState ( SlotKind.Slot6, true, false );
        }

        // Metoda
        public void ApplyDamage ( int level )
        {
            // Records a collision. It stores level, plays crashSound, lowers fatigue, sickness and
            // mood in proportion to impactForce, and lowers Phase by 0 to 2. With impactForce 120,
            // fatigue drops by 3, sickness by about 0.27 and mood by 2.
            damageLevel = level;
            crashSound.Play();
            fatigue -= impactForce/40f;
            sickness -= impactForce/450f;
            Phase -= Rng.Next ( 3 );
            mood -= impactForce/60f;
            // Clamping follows the subtractions so that no value stays below zero, and impactForce
            // is zeroed only after all three uses.
            ClampNonNegative();
            speed = 0f; impactForce = 0f;
        }

        // Metoda
        public void Draw (  )
        {
            // Tears down the driving session. It stops the looping and ambient sounds, releases
            // transforms, drops the model arrays, empties every list and cache, resets flags and
            // counters, and nulls the sound references. cabinScreen.isRunning and needsReset end
            // up true.
            SoundCache[StringTable.LoopSoundKey()].Stop();
            engineRunning = false; engineStarting = false;
            transforms.ReleaseResources();
            stepCounter = 0;
            SoundCache[StringTable.AmbientSoundKey()].Stop();
            Indices = null; BoneTransforms = null; Models = null;
            ActorList.Clear(); ProjectileList.Clear(); EffectList.Clear(); boneNodes.Clear(); ModelCache.Clear(); TextureCache.Clear();
            tickCounter = 0; hasArrived = false; hasDeparted = false; isBoarding = false; engineRunning = false;
            stopCounter = 0; lapCounter = 0;
            rpm = 0f;
            idleSound.Stop();
            if ( turboSound != null ) turboSound.Stop();
            if ( coastSound != null ) coastSound.Stop();
            if ( brakeHissSound != null ) brakeHissSound.Stop();
            cabinScreen.isRunning = true;
            autoDoors = false;
            for ( int i = 0; i < ProjectileList.Count; i++ ) ProjectileList[i].SetOpen ( false, false );
            rightActive = false; leftActive = false; bellPlayed = false; needsReset = true;
            auxSound1 = null; coastSound = null; auxSound2 = null; auxSound3 = null; auxSound4 = null;
            auxSound5 = null; ActiveSound = null; idleSound = null; stopSound = null;
            auxSound6 = null; brakeHissSound = null; coastSound = null; turboSound = null;
            signals = null;
            hasTurboSounds = false;
            bellEnabled = false;
            isInMirrorSection = false;
            isArticulated = false;
        }

        // Metoda
        public void SetEnabled ( bool hidden )
        {
            // Renders the vehicle when hidden is false: the Models pass, the doors through
            // DrawVehicleModels, an optional driver and an optional overlay. angle is the camera
            // rotation relative to rotation.Y. Outside the Kabina and mirror views, the Models
            // pass runs before the doors when angle is in [0, 167) and after them otherwise, so
            // the draw order follows the camera direction.
            if ( !hidden )
                {
                    float angle = GeometryUtil.WrapAngleDifference ( resources.Camera.RotaceKamery(), rotation.Y, false );
                    if ( angle >= 0f && angle < 167f )
                        {
                            if ( resources.Camera.typ != JalnoNex.Kamera.CameraType.Kabina && !resources.Camera.pohledLeveZrcatko && !resources.Camera.pohledPraveZrcatko )
                                {
                                    for ( UInt16 index = 0; index < Models.Count() ; index++ )
                                        {
                                            Matrix[] bones = new Matrix[Models[(int)index].Bones.Count];
                                            Models[(int)index].CopyAbsoluteBoneTransformsTo ( bones );
                                            foreach ( ModelMesh mesh in Models[(int)index].Meshes )
                                                {
                                                    foreach ( BasicEffect effect in mesh.Effects )
                                                        {
                                                            effect.FogEnabled = resources.Light.jeMlha;
                                                            effect.FogColor = resources.Light.mlhaBarva;
                                                            effect.FogStart = 100f;
                                                            effect.FogEnd = resources.Light.mlhaKonec;
                                                            effect.LightingEnabled = true;
                                                            effect.DirectionalLight0.Enabled = true;
                                                            effect.DirectionalLight0.Direction = resources.Light.smer;
                                                            effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                                            effect.AmbientLightColor = resources.Light.barvaV1;
                                                            effect.View = resources.Camera.MaticeView();
                                                            effect.Projection = resources.Camera.MaticeProjection();
                                                            // Indices picks the body section for each model: 0
                                                            // uses Transforms[0], and any other value uses
                                                            // Transforms[1]. In XNA's row-vector order, the
                                                            // world matrix applies the mesh's absolute bone
                                                            // transform first, then the model's BoneTransforms
                                                            // entry, then the section transform.
                                                            if ( Indices[(int)index] == 0 )
                                                                {
                                                                    effect.World = bones[mesh.ParentBone.Index]*BoneTransforms[(int)index]*Transforms[0];
                                                                }
                                                            else
                                                                {
                                                                    effect.World = bones[mesh.ParentBone.Index]*BoneTransforms[(int)index]*Transforms[1];
                                                                };
                                                        };
                                                    mesh.Draw();
                                                };
                                        };
                                };
                        };
                    // The inner typ != Kabina can only be false when typ is Kabina, so this
                    // reduces to one rule. Doors, driver and overlay are drawn unless the camera
                    // is Kabina while sceneData.isLoading is set and pohledPraveZrcatko is not,
                    // and pohledLeveZrcatko forces drawing.
                    if ( !(resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && (sceneData.isLoading || resources.Camera.typ != JalnoNex.Kamera.CameraType.Kabina) && !resources.Camera.pohledPraveZrcatko) || resources.Camera.pohledLeveZrcatko )
                        {
                            DrawVehicleModels();
                            if ( showDriver )
                                {
                                    Matrix[] driverBones = new Matrix[driverModel.Bones.Count];
                                    driverModel.CopyAbsoluteBoneTransformsTo ( driverBones );
                                    foreach ( ModelMesh driverMesh in driverModel.Meshes )
                                        {
                                            foreach ( BasicEffect effect in driverMesh.Effects )
                                                {
                                                    effect.FogEnabled = resources.Light.jeMlha;
                                                    effect.FogColor = resources.Light.mlhaBarva;
                                                    effect.FogStart = 100f;
                                                    effect.FogEnd = resources.Light.mlhaKonec;
                                                    effect.LightingEnabled = true;
                                                    effect.DirectionalLight0.Enabled = true;
                                                    effect.DirectionalLight0.Direction = resources.Light.smer;
                                                    effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                                    effect.AmbientLightColor = resources.Light.barvaV1;
                                                    effect.View = resources.Camera.MaticeView();
                                                    effect.Projection = resources.Camera.MaticeProjection();
                                                    // The driver uses the first section's transform and
                                                    // is lifted by 1.12 minus driverOffset.Y.
                                                    effect.World = driverBones[driverMesh.ParentBone.Index]*Transforms[0]*Matrix.CreateTranslation ( new Vector3 ( 0f, -driverOffset.Y+1.12f, 0f ) );
                                                };
                                            driverMesh.Draw();
                                        };
                                };
                            // This is the second placement of the Models pass, used when angle
                            // lies outside [0, 167) and the earlier pass was therefore skipped.
                            if ( angle < 0f || angle >= 167f )
                                {
                                    if ( resources.Camera.typ != JalnoNex.Kamera.CameraType.Kabina && !resources.Camera.pohledLeveZrcatko && !resources.Camera.pohledPraveZrcatko )
                                        {
                                            for ( UInt16 index = 0; index < Models.Count() ; index++ )
                                                {
                                                    Matrix[] bones = new Matrix[Models[(int)index].Bones.Count];
                                                    Models[(int)index].CopyAbsoluteBoneTransformsTo ( bones );
                                                    foreach ( ModelMesh mesh in Models[(int)index].Meshes )
                                                        {
                                                            foreach ( BasicEffect effect in mesh.Effects )
                                                                {
                                                                    effect.FogEnabled = resources.Light.jeMlha;
                                                                    effect.FogColor = resources.Light.mlhaBarva;
                                                                    effect.FogStart = 100f;
                                                                    effect.FogEnd = resources.Light.mlhaKonec;
                                                                    effect.LightingEnabled = true;
                                                                    effect.DirectionalLight0.Enabled = true;
                                                                    effect.DirectionalLight0.Direction = resources.Light.smer;
                                                                    effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                                                    effect.AmbientLightColor = resources.Light.barvaV1;
                                                                    effect.View = resources.Camera.MaticeView();
                                                                    effect.Projection = resources.Camera.MaticeProjection();
                                                                    if ( Indices[(int)index] == 0 )
                                                                        {
                                                                            effect.World = bones[mesh.ParentBone.Index]*BoneTransforms[(int)index]*Transforms[0];
                                                                        }
                                                                    else
                                                                        {
                                                                            effect.World = bones[mesh.ParentBone.Index]*BoneTransforms[(int)index]*Transforms[1];
                                                                        };
                                                                };
                                                            mesh.Draw();
                                                        };
                                                };
                                        };
                                };
                            // The rear overlay is drawn only for articulated vehicles, with the
                            // second section's transform.
                            if ( showOverlay )
                                {
                                    gameScreen.DrawModelInstance( overlayFront, Transforms[0], overlayParam, 1f );
                                    if ( isArticulated ) gameScreen.DrawModelInstance( overlayRear, Transforms[1], overlayParam, 1f );
                                };
                        };
                    // In the Kabina view without mirror views, the Models are drawn last. No fog
                    // properties are written here, so each effect keeps the fog values from its
                    // last pass.
                    if ( resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && !resources.Camera.pohledLeveZrcatko && !resources.Camera.pohledPraveZrcatko )
                        {
                            for ( UInt16 index = 0; index < Models.Count() ; index++ )
                                {
                                    Matrix[] bones = new Matrix[Models[(int)index].Bones.Count];
                                    Models[(int)index].CopyAbsoluteBoneTransformsTo ( bones );
                                    foreach ( ModelMesh mesh in Models[(int)index].Meshes )
                                        {
                                            foreach ( BasicEffect effect in mesh.Effects )
                                                {
                                                    effect.LightingEnabled = true;
                                                    effect.DirectionalLight0.Enabled = true;
                                                    effect.DirectionalLight0.Direction = resources.Light.smer;
                                                    effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                                    effect.AmbientLightColor = resources.Light.barvaV1;
                                                    effect.View = resources.Camera.MaticeView();
                                                    effect.Projection = resources.Camera.MaticeProjection();
                                                    if ( Indices[(int)index] == 0 )
                                                        {
                                                            effect.World = bones[mesh.ParentBone.Index]*BoneTransforms[(int)index]*Transforms[0];
                                                        }
                                                    else
                                                        {
                                                            effect.World = bones[mesh.ParentBone.Index]*BoneTransforms[(int)index]*Transforms[1];
                                                        };
                                                };
                                            mesh.Draw();
                                        };
                                };
                        };
                }
        }

        // Metoda
        private void DrawVehicleModels (  )
        {
            // Draws each door in ProjectileList as two leaves, Main and Secondary, each with an
            // optional extra model. A leaf is rotated about Y by its slide angle, moved by its
            // pivot (and by its start position unless AnimationMode is 3), then placed with
            // Transforms[1] when StartMode is 2 and Transforms[0] otherwise. Initialized negates
            // both the slide angle and the pivot.
            for ( int i = 0; i < ProjectileList.Count; i++ )
                {
                    Matrix translation;
                    // Multiplying the translation by StartPos and the translation by the pivot
                    // gives a single translation by their sum; AnimationMode 3 leaves out the
                    // start position.
                    if ( ProjectileList[i].AnimationMode == 3 ) translation = Matrix.CreateTranslation ( ProjectileList[i].Initialized ? ProjectileList[i].MainPivot*-1f : ProjectileList[i].MainPivot );
                    else translation = Matrix.CreateTranslation ( ProjectileList[i].MainStartPos )*Matrix.CreateTranslation ( ProjectileList[i].Initialized ? ProjectileList[i].MainPivot*-1f : ProjectileList[i].MainPivot );
                    gameScreen.DrawModel( ProjectileList[i].MainModel, ProjectileList[i].MainBoneTransforms, GeometryUtil.RotationYDegrees ( ProjectileList[i].Initialized ? -ProjectileList[i].MainSlide : ProjectileList[i].MainSlide )*translation*Transforms[ProjectileList[i].StartMode == 2 ? 1 : 0] );
                    if ( ProjectileList[i].FrontModel != null )
                        {
                            // The Main extra model is turned by MainAngle + 90 before its slide
                            // and start position. Unlike the leaf, it uses MainSlide without the
                            // Initialized sign flip and without the pivot.
                            Matrix rotation = GeometryUtil.RotationYDegrees ( ProjectileList[i].MainAngle+90f );
                            foreach ( ModelMesh mesh in ProjectileList[i].FrontModel.Meshes )
                                {
                                    foreach ( BasicEffect effect in mesh.Effects )
                                        {
                                            effect.FogEnabled = resources.Light.jeMlha;
                                            effect.FogColor = resources.Light.mlhaBarva;
                                            effect.FogStart = 100f;
                                            effect.FogEnd = resources.Light.mlhaKonec;
                                            effect.LightingEnabled = true;
                                            effect.DirectionalLight0.Enabled = true;
                                            effect.DirectionalLight0.Direction = resources.Light.smer;
                                            effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                            effect.AmbientLightColor = resources.Light.barvaV1;
                                            effect.View = resources.Camera.MaticeView();
                                            effect.Projection = resources.Camera.MaticeProjection();
                                            effect.World = rotation*GeometryUtil.RotationYDegrees ( ProjectileList[i].MainSlide )*Matrix.CreateTranslation ( ProjectileList[i].MainStartPos )*Transforms[ProjectileList[i].StartMode == 2 ? 1 : 0];
                                        };
                                    mesh.Draw();
                                };
                        };
                    if ( ProjectileList[i].AnimationMode == 3 ) translation = Matrix.CreateTranslation ( ProjectileList[i].Initialized ? ProjectileList[i].SecondaryPivot*-1f : ProjectileList[i].SecondaryPivot );
                    else translation = Matrix.CreateTranslation ( ProjectileList[i].SecondaryStartPos )*Matrix.CreateTranslation ( ProjectileList[i].Initialized ? ProjectileList[i].SecondaryPivot*-1f : ProjectileList[i].SecondaryPivot );
                    gameScreen.DrawModel( ProjectileList[i].SecondaryModel, ProjectileList[i].SecondaryBoneTransforms, GeometryUtil.RotationYDegrees ( ProjectileList[i].Initialized ? -ProjectileList[i].SecondarySlide : ProjectileList[i].SecondarySlide )*translation*Transforms[ProjectileList[i].StartMode == 2 ? 1 : 0] );
                    if ( ProjectileList[i].FrontBaseModel != null )
                        {
                            // The Secondary extra model is turned by SecondaryAngle - 270 degrees,
                            // converted to radians with MathHelper. It then follows the same
                            // slide, start position and section transform.
                            float secondaryRadians = MathHelper.ToRadians ( ProjectileList[i].SecondaryAngle-270f );
                            Matrix secondaryRotation = Matrix.CreateRotationY ( secondaryRadians );
                            foreach ( ModelMesh mesh in ProjectileList[i].FrontBaseModel.Meshes )
                                {
                                    foreach ( BasicEffect effect in mesh.Effects )
                                        {
                                            effect.FogEnabled = resources.Light.jeMlha;
                                            effect.FogColor = resources.Light.mlhaBarva;
                                            effect.FogStart = 100f;
                                            effect.FogEnd = resources.Light.mlhaKonec;
                                            effect.LightingEnabled = true;
                                            effect.DirectionalLight0.Enabled = true;
                                            effect.DirectionalLight0.Direction = resources.Light.smer;
                                            effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                            effect.AmbientLightColor = resources.Light.barvaV1;
                                            effect.View = resources.Camera.MaticeView();
                                            effect.Projection = resources.Camera.MaticeProjection();
                                            effect.World = secondaryRotation*GeometryUtil.RotationYDegrees ( ProjectileList[i].SecondarySlide )*Matrix.CreateTranslation ( ProjectileList[i].SecondaryStartPos )*Transforms[ProjectileList[i].StartMode == 2 ? 1 : 0];
                                        };
                                    mesh.Draw();
                                };
                        };
                };
        }

        // Get
        public bool IsRunning (  )
        {
            // Reads cabinScreen.isRunning, which SetActive writes and Draw sets to true.
            return cabinScreen.isRunning;
        }

        // Set
        public void SetActive ( bool running )
        {
            cabinScreen.isRunning = running;
        }

        // Metoda
        public void OnStopped (  )
        {
            // Shuts the engine down. For vehicleType 0, it starts a cabinScreen session with
            // Text48 in all four text slots and clears isAnnounced. For vehicleType 1, it switches
            // Slot0 off. Engine state and timers are then reset, the engine sounds stop and
            // stopSound plays.
            engineStarting = false;
            if ( vehicleType == 0 )
                {
                    // boneNodes needs at least one entry here, and Draw clears it.
                    if ( boneNodes[0].ModelId == 1 ) displayResetDelay = 900;
                    cabinScreen.StartSession( false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48() );
                    isAnnounced = false;
                }
            else if ( vehicleType == 1 ) inputHandler.SetPartState ( SlotKind.Slot0, false, false );
            compressorTimer = 0f; isClosing = false;
            engineRunning = false; rpm = 0f;
            idleSound.Stop();
            // turboSound, coastSound and brakeHissSound are used without null checks when
            // hasTurboSounds is set, and coastSound is used again when isInMirrorSection is set.
            // Those flags have to be false while the sounds are null, as Draw leaves them.
            if ( hasTurboSounds )
                {
                    turboSound.Stop();
                    coastSound.Stop();
                    brakeHissSound.Stop();
                };
            if ( isInMirrorSection ) coastSound.Stop();
            stopSound.Play();
        }

        // Metoda
        public void ClampNonNegative (  )
        {
            // Raises every status value that went negative back to zero; ApplyDamage calls it
            // after its subtractions. No upper bound is applied here.
            if ( sleep < 0f ) sleep = 0;
            if ( Timer < 0f ) Timer = 0;
            if ( hunger < 0f ) hunger = 0;
            if ( sickness < 0f ) sickness = 0;
            if ( fatigue < 0f ) fatigue = 0;
            if ( stress < 0f ) stress = 0;
            if ( thirst < 0f ) thirst = 0;
            if ( cleanliness < 0f ) cleanliness = 0;
            if ( Phase < 0 ) Phase = 0;
            if ( mood < 0f ) mood = 0;
            if ( wounds < 0 ) wounds = 0;
            if ( bruises < 0 ) bruises = 0;
        }

        // Metoda
        public string GetTitle (  )
        {
            // Fills StatusFormat with twelve values in a fixed order, Phase first and wounds last,
            // so the placeholders in StatusFormat have to follow that order.
            return String.Format ( StringTable.StatusFormat(), Phase, Timer, hunger, thirst, fatigue, stress, cleanliness, sleep, sickness, mood, bruises, wounds );
        }

        // Metoda
        public void BuildSummaryText (  )
        {
            // Builds hud.pendingText from the entries with IsHidden set: their Group numbers
            // joined by Text342, then Text342 and the sum of their Kind values. text starts as
            // Text48, and the separator is added only once text differs from it, so none precedes
            // the first group. For example, Groups 1 and 4 with Kinds 3 and 2 give Text48, 1,
            // Text342, 4, Text342, 5.
            int total = 0; string text = StringTable.Text48();
            for ( int i = 0; i < reportEntries.Count; i++ )
                {
                    LabelEntry entry = reportEntries[i];
                    if ( entry.IsHidden )
                        {
                            if ( text != StringTable.Text48() ) text += StringTable.Text342();
                            total += entry.Kind; text += entry.Group;
                        };
                };
            hud.pendingText = text+StringTable.Text342()+total;
        }

        // Metoda
        public void AddLabelEntry ( bool renumber, int kind = 0, bool locked = false, int level = 0, string name = "", UInt16 index = 0 )
        {
            // With renumber set, only the Group values of existing entries are renumbered and the
            // other arguments are ignored; otherwise one new entry built from them is appended.
            if ( renumber )
                {
                    UInt16 lockedCount = 0; UInt16 freeCount = 0; UInt16 lockedRank = 0; UInt16 freeRank = 0;
                    for ( int i = 0; i < reportEntries.Count() ; i++ )
                        {
                            LabelEntry entry = reportEntries[i];
                            if ( entry.IsLocked ) lockedCount++;
                            if ( !entry.IsLocked ) freeCount++;
                        };
                    // When both locked and free entries exist, locked entries are numbered 1, 2,
                    // and so on in list order, and free entries start at lockedCount + 3. For
                    // example, two locked and three free entries get 1, 2 and 5, 6, 7. If all
                    // entries are of one kind, or the list is empty, they are numbered 0, 1, 2,
                    // and so on.
                    if ( lockedCount > 0 && freeCount > 0 )
                        {
                            lockedRank = 1; freeRank = 2;
                            for ( int i = 0; i < reportEntries.Count() ; i++ )
                                {
                                    LabelEntry entry = reportEntries[i];
                                    if ( entry.IsLocked )
                                        {
                                            entry.Group = lockedRank; lockedRank++;
                                        }
                                    else
                                        {
                                            entry.Group = (UInt16)(freeRank+lockedCount+1); freeRank++;
                                        };
                                    reportEntries[i] = entry;
                                };
                        }
                    else
                        {
                            for ( int i = 0; i < reportEntries.Count() ; i++ )
                                {
                                    LabelEntry entry = reportEntries[i];
                                    entry.Group = freeRank;
                                    reportEntries[i] = entry; freeRank++;
                                };
                        };
                }
            else
                {
                    LabelEntry newEntry = new LabelEntry();
                    newEntry.Kind = (UInt16)kind;
                    newEntry.IsLocked = locked;
                    // In an unchecked context the casts keep only the low bits, so kind 70000
                    // becomes 4464 and level 300 becomes 44. The entry starts hidden, so
                    // BuildSummaryText includes it, with Group 0 until a renumber call.
                    newEntry.Level = (byte)level;
                    newEntry.Name = name;
                    newEntry.IsHidden = true;
                    newEntry.Group = 0;
                    newEntry.Index = index;
                    reportEntries.Add ( newEntry );
                };
        }
    }
}
