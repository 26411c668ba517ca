/*
 * Advances one frame of the scene's simulation, reading the elapsed game time, the keyboard state
 * and the host's camera and clock. Work that scales with frame time (animation ramps, sound
 * volumes, movement) runs every call, while timetable steps, spawning and countdowns run only on
 * the first call of each new whole game second. That gate compares the current second with
 * currentLevelIndex, which is written only at the very end of Update, so every gated block in
 * between sees the same answer. Per-item state lives in the lists Bridges, Switches, Trains,
 * Doors, Aspects and checkpoints; Trains entries link back to Switches entries by index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using JalnoNex;

namespace Simulation2
{
	internal partial class GameScreen
	{
		/// <summary>
		/// Runs once per frame. trackDeparture lets a switch release once its train is moving away,
		/// and viewMode 2 turns on the distance-based pitch drop and the emitter sounds.
		/// </summary>
		public void Update(GameTime gameTime, KeyboardState keyboardState, bool isActive, bool trackDeparture, ushort viewMode)
		{
			// HelpText is rebuilt from scratch each frame: it starts from Text48 and gets the X, Y
			// and Z of each sign whose ModelName matches wc() appended, with separators between
			// them. Signs is iterated through a ToArray copy.
			HelpText = Resources.StringTable.Text48();
			foreach (var sign in Signs.ToArray())
			{
				if (sign.ModelName == Resources.StringTable.wc())
				{
					HelpText = HelpText + sign.Position.X + Resources.StringTable.ma() + sign.Position.Y + Resources.StringTable.ma() + sign.Position.Z + Resources.StringTable.Text343();
				}
			}
			// Whole seconds of total game time. A difference from currentLevelIndex, which holds
			// the previous call's value, marks the first frame of a new second.
			int currentSecond = (int)gameTime.TotalGameTime.TotalSeconds;
			// Frame time in seconds, used as dt for every rate below. For example, 16.67 ms gives
			// 0.01667, so "Glow -= 20 * ParticleTime" lowers Glow by 20 per second whatever the
			// frame rate.
			ParticleTime = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0);
			for (ushort bridgeIndex = 0; bridgeIndex < Bridges.Count; bridgeIndex = (ushort)(bridgeIndex + 1))
			{
				// The entry is copied into a local, changed, and stored back at the end of the
				// iteration so the changes persist in Bridges.
				global::Scenery.ModelRenderer2 bridge = Bridges[(int)bridgeIndex];
				bridge.IsVisible = true;
				if (bridge.IsVisible)
				{
					// CastsShadow gates a nine-stage sequence whose current stage is held in
					// Layer. Each stage ramps some of Glow, Scale, Fade, Pulse, Spin, Opacity and
					// Tint toward a limit at a fixed rate per second, and moves to the next stage
					// once its exit test holds. Stage 9 finishes by clearing CastsShadow and
					// setting Layer to 0.
					if (bridge.CastsShadow)
					{
						if (bridge.Layer == 1)
						{
							bridge.IsAnimated = true;
							// Tint grows at 25 per second and sets how far along heading Group the
							// tracked point lies from Offset.
							bridge.Tint += 25f * ParticleTime;
							engineSounds[0].Play();
							Vector3 position = GeometryUtil.MoveAlongHeading(bridge.Offset, (float)bridge.Group, bridge.Tint - 15f);
							float distance = Vector3.Distance(position, origin);
							// accumulatedTime holds the previous frame's distance, so this test
							// detects the first frame the point starts moving away from origin.
							// For example, distances of 30, 20, 12 and then 13 switch to stage 2
							// on the frame that reads 13.
							if (distance > accumulatedTime)
							{
								bridge.Layer = 2;
							}
							// Within 15 units of origin, stage 2's Glow and Scale ramps already
							// begin here.
							if (distance < 15)
							{
								if (bridge.Glow > -80f)
								{
									bridge.Glow -= 20f * ParticleTime;
								}
								if (bridge.Scale < 70f)
								{
									bridge.Scale += 20f * ParticleTime;
								}
							}
							// The distance is stored for the next frame's comparison.
							accumulatedTime = distance;
						}
						else if (bridge.Layer == 2)
						{
							engineSounds[0].Stop();
							engineSounds[1].Play();
							if (bridge.Glow > -80f)
							{
								bridge.Glow -= 20f * ParticleTime;
							}
							if (bridge.Scale < 70f)
							{
								bridge.Scale += 20f * ParticleTime;
							}
							if (bridge.Fade < 150f)
							{
								bridge.Fade += 300f * ParticleTime;
							}
							if (bridge.Pulse < 20f)
							{
								bridge.Pulse += 5f * ParticleTime;
							}
							// The ramps can overshoot by up to one frame's step, so the exit test
							// uses >= and <=. Starting from 0, Pulse needs 4 s at 5 per second to
							// reach 20, and Glow needs 4 s at 20 per second to reach -80.
							if (bridge.Fade >= 150f && bridge.Pulse >= 20f && bridge.Glow <= -80f)
							{
								bridge.Layer = 3;
							}
						}
						else if (bridge.Layer == 3)
						{
							engineSounds[1].Play();
							if (bridge.Pulse < 90f)
							{
								bridge.Pulse += 5f * ParticleTime;
							}
							if (bridge.Spin < 70f)
							{
								bridge.Spin += 5f * ParticleTime;
							}
							// Spin goes from 0 to 70 in 14 s. On entering stage 4, originElevation
							// gets 60 added, which stage 5 later drains.
							if (bridge.Spin >= 70f)
							{
								bridge.Layer = 4;
								originElevation += 60f;
							}
						}
						else if (bridge.Layer == 4)
						{
							engineSounds[1].Play();
							if (bridge.Pulse > 20f)
							{
								bridge.Pulse -= 5f * ParticleTime;
							}
							if (bridge.Spin > 0f)
							{
								bridge.Spin -= 5f * ParticleTime;
							}
							// Glow, Scale and Opacity only start returning once Spin has fallen
							// below 40. The stage ends when Glow is back at 0.
							if (bridge.Spin < 40f)
							{
								if (bridge.Glow < 0f)
								{
									bridge.Glow += 20f * ParticleTime;
								}
								if (bridge.Scale > 0f)
								{
									bridge.Scale -= 20f * ParticleTime;
								}
								if (bridge.Opacity < 150f)
								{
									bridge.Opacity += 300f * ParticleTime;
								}
							}
							if (bridge.Glow >= 0f)
							{
								bridge.Layer = 5;
							}
						}
						else if (bridge.Layer == 5)
						{
							engineSounds[0].Play();
							engineSounds[1].Play();
							if (bridge.Pulse > 20f)
							{
								bridge.Pulse -= 5f * ParticleTime;
							}
							if (bridge.Spin > 0f)
							{
								bridge.Spin -= 5f * ParticleTime;
							}
							if (bridge.Fade > 0f)
							{
								bridge.Fade -= 200f * ParticleTime;
							}
							// Tint and originElevation drop together at 20 per second. The 60
							// added at stage 3 therefore takes 3 s to drain, after which the stage
							// moves on to 6.
							if (originElevation > 0f)
							{
								bridge.Tint -= 20f * ParticleTime;
								originElevation -= 20f * ParticleTime;
							}
							else
							{
								bridge.Layer = 6;
							}
						}
						else if (bridge.Layer == 6)
						{
							engineSounds[0].Stop();
							engineSounds[1].Play();
							if (bridge.Glow > -80f)
							{
								bridge.Glow -= 20f * ParticleTime;
							}
							if (bridge.Scale < 70f)
							{
								bridge.Scale += 20f * ParticleTime;
							}
							if (bridge.Opacity > 0f)
							{
								bridge.Opacity -= 200f * ParticleTime;
							}
							if (bridge.Fade < 150f)
							{
								bridge.Fade += 300f * ParticleTime;
							}
							if (bridge.Pulse < 20f)
							{
								bridge.Pulse += 5f * ParticleTime;
							}
							if (bridge.Fade >= 150f && bridge.Pulse >= 20f && bridge.Glow <= -80f)
							{
								bridge.Layer = 7;
							}
						}
						else if (bridge.Layer == 7)
						{
							engineSounds[1].Play();
							if (bridge.Pulse < 90f)
							{
								bridge.Pulse += 5f * ParticleTime;
							}
							if (bridge.Spin < 70f)
							{
								bridge.Spin += 5f * ParticleTime;
							}
							// The strict > means Spin has to pass 70 before stage 8 begins.
							if (bridge.Spin > 70f)
							{
								bridge.Layer = 8;
							}
						}
						else if (bridge.Layer == 8)
						{
							engineSounds[1].Stop();
							if (bridge.Pulse > 0f)
							{
								bridge.Pulse -= 10f * ParticleTime;
							}
							if (bridge.Spin > 0f)
							{
								bridge.Spin -= 10f * ParticleTime;
							}
							if (bridge.Fade > 0f)
							{
								bridge.Fade -= 200f * ParticleTime;
							}
							if (bridge.Glow < 0f)
							{
								bridge.Glow += 20f * ParticleTime;
							}
							if (bridge.Scale > 0f)
							{
								bridge.Scale -= 20f * ParticleTime;
							}
							// Stage 8 decays at 10 per second and ends once Glow is back to 0 and
							// Pulse has reached 0.
							if (bridge.Glow >= 0f && bridge.Pulse <= 0f)
							{
								bridge.Layer = 9;
							}
						}
						else if (bridge.Layer == 9)
						{
							if (bridge.Pulse > 0f)
							{
								bridge.Pulse -= 15f * ParticleTime;
							}
							if (bridge.Spin > 0f)
							{
								bridge.Spin -= 15f * ParticleTime;
							}
							if (bridge.Fade > 0f)
							{
								bridge.Fade -= 200f * ParticleTime;
							}
							if (bridge.Opacity > 0f)
							{
								bridge.Opacity -= 200f * ParticleTime;
							}
							if (bridge.Glow < 0f)
							{
								bridge.Glow += 30f * ParticleTime;
							}
							if (bridge.Scale > 0f)
							{
								bridge.Scale -= 30f * ParticleTime;
							}
							// Stage 9 decays at faster rates and keeps lowering Tint until it
							// reaches -500. Only then is the sequence switched off.
							if (bridge.Tint > -500f)
							{
								bridge.Tint -= 20f * ParticleTime;
							}
							else
							{
								bridge.CastsShadow = false;
								bridge.Layer = 0;
								bridge.IsAnimated = true;
							}
						}
					}
					// Whatever the stage, Opacity and Fade act as speeds for Alpha and Brightness,
					// which wrap back by 360. For example, Opacity 150 adds 900 per second. Only
					// one 360 is subtracted per frame.
					if (bridge.Opacity > 0f)
					{
						bridge.Alpha += bridge.Opacity * 6f * ParticleTime;
						if (bridge.Alpha > 360f)
						{
							bridge.Alpha -= 360f;
						}
					}
					if (bridge.Fade > 0f)
					{
						bridge.Brightness += bridge.Fade * 6f * ParticleTime;
						if (bridge.Brightness > 360f)
						{
							bridge.Brightness -= 360f;
						}
					}
				}
				Bridges[(int)bridgeIndex] = bridge;
			}
			if (currentLevelIndex != currentSecond)
			{
				// CooldownTimer counts down one per second only while ActiveIndex is below 1000.
				// When it reaches 0 it reloads to 15 and ActiveIndex becomes 1000, which stops the
				// countdown.
				if (CooldownTimer > 0 && ActiveIndex < 1000)
				{
					CooldownTimer--;
					if (CooldownTimer == 0)
					{
						CooldownTimer = 15;
						ActiveIndex = 1000;
					}
				}
				if (isBuilt)
				{
					SortPlatforms();
				}
				// IsPaused is recomputed once per second. It is set if any collision box
				// intersects the camera's kolizniKouleKamery, or if the camera is below Y -50. The
				// height test sits inside the loop, so it is only reached when collisionBoxes has
				// entries.
				IsPaused = false;
				foreach (var box in collisionBoxes)
				{
					if (box.Intersects(Host.Camera.kolizniKouleKamery) || Host.Camera.PoziceKamery().Y < -50f)
					{
						IsPaused = true;
						break;
					}
				}
			}
			// A sawtooth that falls from 1.7 to -1.7 at 2.7 per second and then jumps back, giving
			// a period of about 1.26 s.
			ambientPhase -= 2.7f * ParticleTime;
			if (ambientPhase <= -1.7f)
			{
				ambientPhase = 1.7f;
			}
			if (currentLevelIndex != currentSecond)
			{
				// Counts seconds, so Particles.RefreshVisible runs once every 10 seconds.
				maxRetries--;
				if (maxRetries <= 0)
				{
					maxRetries = 10;
					Particles.RefreshVisible();
				}
				// Only sensors with Released equal to 1 take part. They act on the Aspects whose
				// Size equals the sensor's Buttons during the last minute before an hour. If the
				// next hour equals Axes, the first schedule below runs; if it equals Pressed, the
				// second one runs. For example, a clock reading of 13:59:45 with Axes 14 hits the
				// first schedule's second-45 step. Each step runs at most once, on the frame where
				// the game second changes.
				for (ushort sensorIndex = 0; sensorIndex < Sensors.Count; sensorIndex = (ushort)(sensorIndex + 1))
				{
					if (Sensors[(int)sensorIndex].Released != 1)
					{
						continue;
					}
					if (Host.Clock.cas.Hour + 1 == Sensors[(int)sensorIndex].Axes && Host.Clock.cas.Minute == 59)
					{
						if (Host.Clock.cas.Second == 45)
						{
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size == Sensors[(int)sensorIndex].Buttons)
								{
									Aspects[(int)aspectIndex].Flags = 3;
									Aspects[(int)aspectIndex].Slot = 1;
									ApplyEntityState(Aspects[(int)aspectIndex].Version, 1, -1);
								}
							}
						}
						else if (Host.Clock.cas.Second == 50)
						{
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size == Sensors[(int)sensorIndex].Buttons)
								{
									Aspects[(int)aspectIndex].Flags = 2;
									Aspects[(int)aspectIndex].Count = 0;
									ApplyEntityState(Aspects[(int)aspectIndex].Version, 2, -1);
								}
							}
						}
						else if (Host.Clock.cas.Second == 57)
						{
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size == Sensors[(int)sensorIndex].Buttons)
								{
									string part = GetNamePart(Aspects[(int)aspectIndex].Size, Aspects[(int)aspectIndex].Checksum, Aspects[(int)aspectIndex].Count, true);
									short value = 0;
									short extra = 0;
									// A part is either "value,extra", a single number, or equal to
									// Text48, which counts as -10. Convert.ToInt16 throws on text
									// that is not numeric or lies outside the short range.
									if (part.Contains(","))
									{
										string[] parts = part.Split(',');
										value = Convert.ToInt16(parts[0]);
										extra = Convert.ToInt16(parts[1]);
									}
									else if (part == Resources.StringTable.Text48())
									{
										value = -10;
									}
									else
									{
										value = Convert.ToInt16(part);
									}
									if (value > 0)
									{
										Aspects[(int)aspectIndex].Flags = 3;
										ApplyEntityState(Aspects[(int)aspectIndex].Version, 3, extra);
									}
								}
							}
						}
						else if (Host.Clock.cas.Second == 59)
						{
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size != Sensors[(int)sensorIndex].Buttons)
								{
									continue;
								}
								string part = GetNamePart(Aspects[(int)aspectIndex].Size, Aspects[(int)aspectIndex].Checksum, Aspects[(int)aspectIndex].Count, true);
								short value = 0;
								short extra = 0;
								if (part.Contains(","))
								{
									string[] parts = part.Split(',');
									value = Convert.ToInt16(parts[0]);
									extra = Convert.ToInt16(parts[1]);
								}
								else if (part == Resources.StringTable.Text48())
								{
									value = -10;
								}
								else
								{
									value = Convert.ToInt16(part);
								}
								// At second 59 every matching aspect goes back to Slot 0 and
								// restarts its per-second countdown. Index becomes |value| and
								// Priority keeps the sign. For example, "5,2" gives Index 5 and
								// Priority 5, while the Text48 case gives Index 10 and Priority
								// -10.
								if (value > 0)
								{
									Aspects[(int)aspectIndex].Flags = 0;
									ApplyEntityState(Aspects[(int)aspectIndex].Version, 0, extra);
								}
								Aspects[(int)aspectIndex].Slot = 0;
								Aspects[(int)aspectIndex].Index = (ushort)Math.Abs(value);
								Aspects[(int)aspectIndex].Priority = value;
							}
						}
					}
					else
					{
						if (Host.Clock.cas.Hour + 1 != Sensors[(int)sensorIndex].Pressed || Host.Clock.cas.Minute != 59)
						{
							continue;
						}
						// In the Pressed schedule, aspects with Flags 0 or 3 go to state 1 at
						// second 47, and the others go to state 2.
						if (Host.Clock.cas.Second == 47)
						{
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size == Sensors[(int)sensorIndex].Buttons)
								{
									Aspects[(int)aspectIndex].Slot = 1;
									if (Aspects[(int)aspectIndex].Flags == 0 || Aspects[(int)aspectIndex].Flags == 3)
									{
										Aspects[(int)aspectIndex].Flags = 1;
										ApplyEntityState(Aspects[(int)aspectIndex].Version, 1, -1);
									}
									else
									{
										Aspects[(int)aspectIndex].Flags = 2;
										ApplyEntityState(Aspects[(int)aspectIndex].Version, 2, -1);
									}
								}
							}
						}
						else if (Host.Clock.cas.Second == 50)
						{
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size == Sensors[(int)sensorIndex].Buttons)
								{
									Aspects[(int)aspectIndex].Flags = 2;
									ApplyEntityState(Aspects[(int)aspectIndex].Version, 2, -1);
								}
							}
						}
						else
						{
							// Any second other than 47, 50 or 59 does nothing for this sensor.
							if (Host.Clock.cas.Second != 59)
							{
								continue;
							}
							for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
							{
								if (Aspects[(int)aspectIndex].Size == Sensors[(int)sensorIndex].Buttons)
								{
									Aspects[(int)aspectIndex].Slot = 2;
									ApplyEntityState(Aspects[(int)aspectIndex].Version, 4, -1);
								}
							}
						}
					}
				}
				// Finds the first aspect with Slot 0 and Index 4. It then scans up to four
				// ':'-separated segments after position Count, and acts on those starting with a,
				// b, c or d. The first condition that EvaluateCondition accepts is handled, and
				// conditionMet then stops both loops, so at most one condition fires per second.
				short aspectValue = 999;
				bool conditionMet = false;
				for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
				{
					if (Aspects[(int)aspectIndex].Slot != 0 || Aspects[(int)aspectIndex].Index != 4)
					{
						continue;
					}
					string[] segments = Aspects[(int)aspectIndex].Checksum.Split(':');
					string segment = Resources.StringTable.Text48();
					for (int i = 1; i < 5; i++)
					{
						// Skips offsets that fall past the end of the array. For example,
						// "x:a2:5:b1" with Count 0 tests "a2" and "b1", skips "5" because it does
						// not start with a letter, and skips i = 4 because 0 >= 4 - 4.
						if (Aspects[(int)aspectIndex].Count >= segments.Length - i)
						{
							continue;
						}
						segment = segments[Aspects[(int)aspectIndex].Count + i];
						if (segment[0] != 'a' && segment[0] != 'b' && segment[0] != 'c' && segment[0] != 'd')
						{
							continue;
						}
						if (EvaluateCondition(Aspects[(int)aspectIndex].Size, segment))
						{
							MarkActive(Aspects[(int)aspectIndex].Size);
							// The digits after the letter select the note kind, so "a2" gives 2.
							// The first note with a matching Id and Kind then rewrites the
							// Checksum of every aspect that shares this Size.
							ushort noteKind = Convert.ToUInt16(segment.Substring(1));
							for (ushort noteIndex = 0; noteIndex < Notes.Count; noteIndex = (ushort)(noteIndex + 1))
							{
								if (Notes[(int)noteIndex].Id == Aspects[(int)aspectIndex].Size && Notes[(int)noteIndex].Kind == noteKind)
								{
									for (ushort otherIndex = 0; otherIndex < Aspects.Count; otherIndex = (ushort)(otherIndex + 1))
									{
										if (Aspects[(int)otherIndex].Size == Aspects[(int)aspectIndex].Size)
										{
											Aspects[(int)otherIndex].Checksum = ResolveVariant(Aspects[(int)otherIndex].Checksum, Notes[(int)noteIndex].Name, Notes[(int)noteIndex].Title, Notes[(int)noteIndex].Description, Notes[(int)noteIndex].Owner, noteKind);
										}
									}
									break;
								}
							}
							conditionMet = true;
							break;
						}
					}
					if (conditionMet)
					{
						break;
					}
				}
				// Every aspect in Slot 0 loses one from Index each second. Two seconds before zero
				// for negative Priority, or three for positive, the next entry is looked up ahead
				// of time. At zero, the held Group is applied and the countdown restarts from
				// |Group|.
				for (ushort aspectIndex = 0; aspectIndex < Aspects.Count; aspectIndex = (ushort)(aspectIndex + 1))
				{
					if (Aspects[(int)aspectIndex].Slot != 0)
					{
						continue;
					}
					Aspects[(int)aspectIndex].Index--;
					aspectValue = 999;
					if (Aspects[(int)aspectIndex].Priority < 0 && Aspects[(int)aspectIndex].Index == 2)
					{
						// Entries that parse to 999 are skipped by moving Count forward. When
						// Count already points at the last segment, Checksum is reset from Path,
						// Count returns to 0 and UpdateActiveTimer is called. The loop ends at the
						// first entry that is not 999.
						while (aspectValue == 999)
						{
							string part = GetNamePart(Aspects[(int)aspectIndex].Size, Aspects[(int)aspectIndex].Checksum, Aspects[(int)aspectIndex].Count, false);
							short extra = 0;
							if (part.Contains(","))
							{
								string[] parts = part.Split(',');
								aspectValue = Convert.ToInt16(parts[0]);
								extra = Convert.ToInt16(parts[1]);
							}
							else if (part == Resources.StringTable.Text48())
							{
								aspectValue = -10;
							}
							else
							{
								aspectValue = Convert.ToInt16(part);
							}
							if (aspectValue == 999)
							{
								// The number of separators equals the index of the last segment.
								// For example, "1:2:3" has 2 separators, so Count 2 is the last
								// entry.
								if (Aspects[(int)aspectIndex].Checksum.Split(':').Length - 1 == Aspects[(int)aspectIndex].Count)
								{
									Aspects[(int)aspectIndex].Checksum = Aspects[(int)aspectIndex].Path;
									Aspects[(int)aspectIndex].Count = 0;
									UpdateActiveTimer(Aspects[(int)aspectIndex].Size);
								}
								else
								{
									Aspects[(int)aspectIndex].Count += 1;
								}
							}
							else if (aspectValue > 0)
							{
								// A positive next value while Priority is negative switches early
								// to state 3. A value that is not positive is only stored in
								// Group.
								Aspects[(int)aspectIndex].Group = aspectValue;
								Aspects[(int)aspectIndex].Flags = 3;
								ApplyEntityState(Aspects[(int)aspectIndex].Version, 3, extra);
							}
							else
							{
								Aspects[(int)aspectIndex].Group = aspectValue;
							}
						}
					}
					else if (Aspects[(int)aspectIndex].Priority > 0 && Aspects[(int)aspectIndex].Index == 3)
					{
						while (aspectValue == 999)
						{
							string part = GetNamePart(Aspects[(int)aspectIndex].Size, Aspects[(int)aspectIndex].Checksum, Aspects[(int)aspectIndex].Count, false);
							short extra = 0;
							if (part.Contains(","))
							{
								string[] parts = part.Split(',');
								aspectValue = Convert.ToInt16(parts[0]);
								extra = Convert.ToInt16(parts[1]);
							}
							else if (part == Resources.StringTable.Text48())
							{
								aspectValue = -10;
							}
							else
							{
								aspectValue = Convert.ToInt16(part);
							}
							if (aspectValue == 999)
							{
								if (Aspects[(int)aspectIndex].Checksum.Split(':').Length - 1 == Aspects[(int)aspectIndex].Count)
								{
									Aspects[(int)aspectIndex].Checksum = Aspects[(int)aspectIndex].Path;
									Aspects[(int)aspectIndex].Count = 0;
									UpdateActiveTimer(Aspects[(int)aspectIndex].Size);
								}
								else
								{
									Aspects[(int)aspectIndex].Count += 1;
								}
							}
							else if (aspectValue < 0)
							{
								Aspects[(int)aspectIndex].Group = aspectValue;
								Aspects[(int)aspectIndex].Flags = 1;
								ApplyEntityState(Aspects[(int)aspectIndex].Version, 1, extra);
							}
							else
							{
								Aspects[(int)aspectIndex].Group = aspectValue;
								ApplyEntityState(Aspects[(int)aspectIndex].Version, 0, extra);
							}
						}
					}
					else if (Aspects[(int)aspectIndex].Index == 0)
					{
						if (Aspects[(int)aspectIndex].Group > 0)
						{
							Aspects[(int)aspectIndex].Flags = 0;
							ApplyEntityState(Aspects[(int)aspectIndex].Version, 0, -1);
						}
						else
						{
							Aspects[(int)aspectIndex].Flags = 2;
							ApplyEntityState(Aspects[(int)aspectIndex].Version, 2, -1);
						}
						if (Aspects[(int)aspectIndex].Checksum.Split(':').Length - 1 == Aspects[(int)aspectIndex].Count)
						{
							Aspects[(int)aspectIndex].Checksum = Aspects[(int)aspectIndex].Path;
							Aspects[(int)aspectIndex].Count = 0;
							UpdateActiveTimer(Aspects[(int)aspectIndex].Size);
						}
						else
						{
							Aspects[(int)aspectIndex].Count += 1;
						}
						Aspects[(int)aspectIndex].Index = (ushort)Math.Abs(Aspects[(int)aspectIndex].Group);
						Aspects[(int)aspectIndex].Priority = Aspects[(int)aspectIndex].Group;
					}
				}
			}
			// brightness is a sawtooth that falls from 0.55 to -0.55 at 1 per second, giving a 1.1
			// s period. BlinkPhase rises while it is negative and BlinkOffset rises while it is
			// positive, so the two alternate. Each rises at 6 per second, falls at 4 per second,
			// and is clamped to 0..1. Setting brightness to 0.55 elsewhere restarts the cycle.
			brightness -= 1f * ParticleTime;
			if (brightness < -0.55f)
			{
				brightness = 0.55f;
			}
			if (brightness < 0f && BlinkPhase < 1f)
			{
				BlinkPhase += 6f * ParticleTime;
			}
			else if (brightness >= 0f && BlinkPhase > 0f)
			{
				BlinkPhase -= 4f * ParticleTime;
			}
			if (brightness > 0f && BlinkOffset < 1f)
			{
				BlinkOffset += 6f * ParticleTime;
			}
			else if (brightness <= 0f && BlinkOffset > 0f)
			{
				BlinkOffset -= 4f * ParticleTime;
			}
			BlinkPhase = MathHelper.Clamp(BlinkPhase, 0f, 1f);
			BlinkOffset = MathHelper.Clamp(BlinkOffset, 0f, 1f);
			// lineHeight cycles 11 down to 0 once per second. The spawn test below needs
			// lineHeight to be 10, so spawning is tried once every 12 seconds.
			if (currentSecond != currentLevelIndex)
			{
				lineHeight--;
				if (lineHeight < 0)
				{
					lineHeight = 11;
				}
			}
			ushort switchIndex = 0;
			while (switchIndex < Switches.Count)
			{
				global::Scenery.CollisionBody body = Switches[(int)switchIndex];
				if (currentSecond != currentLevelIndex)
				{
					// Bodies with Flags 100 measure their road distance every 4 seconds, using the
					// Order countdown. Mass holds the previous measurement, so "distance < Mass"
					// means approaching. For example, with Drag 1000 the body is shown within 1600
					// and triggered within 1000 while approaching. Moving away beyond 2000 sets
					// IsEnabled.
					if (body.Flags == 100)
					{
						body.Order--;
						if (body.Order <= 0)
						{
							body.Order = 4;
							float distance = cameraRig.NearestRoadDistance(body.Offset);
							if (distance < body.Drag * 1.6f)
							{
								body.IsHidden = false;
							}
							else
							{
								body.IsHidden = true;
								body.CanRotate = false;
								body.IsEnabled = false;
							}
							if (!body.IsHidden)
							{
								if (distance < body.Mass)
								{
									body.IsEnabled = false;
									if (!body.CanRotate && distance < body.Drag)
									{
										body.CanRotate = true;
										body.Material = body.Shape;
										// Triggering starts the Material countdown from Shape and
										// restarts the blink cycle in its positive half.
										brightness = 0.55f;
									}
								}
								else if (distance > body.Mass && distance > 2000f)
								{
									body.IsEnabled = true;
								}
							}
							body.Mass = distance;
						}
					}
					else if (lineHeight == 10 && Vector3.Distance(body.Offset, Host.Camera.poziceVozidla) < 24000f && GeometryUtil.SharedRandom.Next(1, (int)body.Priority) == 1 && HasNoTrain((int)switchIndex))
					{
						global::Scenery.BoneSet train = new global::Scenery.BoneSet();
						// Skeleton stores the switch index so the train loop can reset this body
						// later. Threshold is the heading of travel, reversed for half of the
						// spawns, and Weight is the speed per second.
						train.Skeleton = switchIndex;
						train.Threshold = body.Friction;
						train.Weight = body.LayerMask * 1.1f;
						train.IsBlended = false;
						if (GeometryUtil.SharedRandom.Next(0, 2) == 1)
						{
							train.Threshold -= 180f;
						}
						bool randomCars = false;
						ushort variant = 0;
						ushort leadCount = 0;
						ushort carCount = 0;
						// Flags 0 gives a short train of 0 to 4 entries, filled randomly below.
						if (body.Flags == 0)
						{
							randomCars = true;
							leadCount = 1;
							carCount = (ushort)GeometryUtil.SharedRandom.Next(0, 5);
						}
						else if (body.Flags == 1)
						{
							// Flags 1 gives, one time in seven, a slower train of 4 to 9 random
							// cars. Otherwise it is a blended set of one entry, or two entries
							// unless VratitDenVtydnu returns 0 or 6.
							if (GeometryUtil.SharedRandom.Next(0, 7) == 1)
							{
								train.Weight /= 1.3f;
								randomCars = true;
								leadCount = 1;
								carCount = (ushort)GeometryUtil.SharedRandom.Next(4, 10);
							}
							else
							{
								train.IsBlended = true;
								if (Host.Clock.VratitDenVtydnu() == 0 || Host.Clock.VratitDenVtydnu() == 6)
								{
									train.BoneIndices = new int[1] { StringIds[41] };
								}
								else
								{
									train.BoneIndices = new int[2] { StringIds[41], StringIds[42] };
								}
							}
						}
						else if (body.Flags == 2 || body.Flags == 3)
						{
							// For Flags 2 and 3, one time in three the variant is 1, or, one time
							// in three within that, 2 or 3 at even odds. Failing that, one time in
							// eight takes the blended path.
							if (GeometryUtil.SharedRandom.Next(0, 3) == 1)
							{
								if (GeometryUtil.SharedRandom.Next(0, 3) == 1)
								{
									variant = ((GeometryUtil.SharedRandom.Next(0, 2) != 1) ? ((ushort)2) : ((ushort)3));
								}
								else
								{
									variant = 1;
								}
							}
							else if (GeometryUtil.SharedRandom.Next(0, 8) == 1)
							{
								train.IsBlended = true;
								train.BoneIndices = new int[2] { StringIds[41], StringIds[42] };
							}
							else
							{
								variant = 0;
							}
							switch (variant)
							{
							// Variant 0 makes 4 to 9 entries: the first is StringIds[16] or [17]
							// at random, and the rest are [18].
							case 0:
								carCount = (ushort)GeometryUtil.SharedRandom.Next(4, 10);
								train.BoneIndices = new int[carCount];
								{
									for (ushort carIndex = 0; carIndex < carCount; carIndex = (ushort)(carIndex + 1))
									{
										if (carIndex == 0)
										{
											if (GeometryUtil.SharedRandom.Next(0, 2) == 1)
											{
												train.BoneIndices[0] = StringIds[16];
											}
											else
											{
												train.BoneIndices[0] = StringIds[17];
											}
										}
										else
										{
											train.BoneIndices[(int)carIndex] = StringIds[18];
										}
									}
									break;
								}
							case 1:
								{
									randomCars = true;
									carCount = (ushort)GeometryUtil.SharedRandom.Next(6, 42);
									// More than 14 cars gets two leading entries, and the speed is
									// divided by 1.5.
									leadCount = (ushort)((carCount <= 14) ? 1 : 2);
									train.Weight /= 1.5f;
									train.BoneIndices = new int[carCount];
									break;
								}
							case 2:
								train.BoneIndices = new int[3]
								{
									StringIds[21],
									StringIds[21],
									StringIds[21]
								};
								break;
							case 3:
								train.BoneIndices = new int[2]
								{
									(GeometryUtil.SharedRandom.Next(0, 2) != 1) ? StringIds[17] : StringIds[16],
									(GeometryUtil.SharedRandom.Next(0, 2) != 1) ? StringIds[16] : StringIds[17]
								};
								break;
							}
						}
						if (randomCars)
						{
							// Random fill: entry 0 is StringIds[21], entry 1 is also [21] when
							// there are two leads, and each remaining entry is [19] one time in
							// three, otherwise [20]. For example, 20 cars with two leads gives 2
							// [21] entries and 18 random ones.
							train.BoneIndices = new int[carCount];
							for (ushort carIndex = 0; carIndex < carCount; carIndex = (ushort)(carIndex + 1))
							{
								if (carIndex == 0)
								{
									train.BoneIndices[0] = StringIds[21];
									continue;
								}
								if (leadCount == 2 && carIndex == 1)
								{
									train.BoneIndices[(int)carIndex] = StringIds[21];
									continue;
								}
								if (GeometryUtil.SharedRandom.Next(0, 3) == 1)
								{
									train.BoneIndices[(int)carIndex] = StringIds[19];
								}
								else
								{
									train.BoneIndices[(int)carIndex] = StringIds[20];
								}
							}
						}
						// The train starts 13000 units behind the switch, opposite its heading. It
						// waits Count seconds, drawn between Index - 5 and Index + 14, and has
						// 40000 units of travel in Blend. Mode 6 activates the switch 6 seconds
						// after the spawn.
						train.Offset = GeometryUtil.MoveAlongHeading(body.Offset, train.Threshold - 180f, 13000f);
						train.Count = GeometryUtil.SharedRandom.Next(body.Index - 5, body.Index + 15);
						train.Blend = 40000f;
						Trains.Add(train);
						body.IsHidden = false;
						body.Mode = 6;
					}
					if (body.Mode > 0)
					{
						body.Mode--;
						if (body.Mode == 0)
						{
							body.CanRotate = true;
							body.Material = body.Shape;
							brightness = 0.55f;
						}
					}
					// Once active, Material counts down once per second. At 0, and unless the body
					// is enabled, each moving train linked to this switch drives the approach
					// sounds and the release check.
					if (body.CanRotate)
					{
						if (body.Material > 0)
						{
							body.Material--;
						}
						else if (body.Material == 0 && !body.IsEnabled)
						{
							foreach (global::Scenery.BoneSet activeTrain in Trains)
							{
								if (activeTrain.Skeleton != switchIndex || activeTrain.Count != 0)
								{
									continue;
								}
								float trainDistance = Vector3.Distance(activeTrain.Scale, body.Offset);
								if (landSound.State == SoundState.Stopped)
								{
									float cameraDistance = Vector3.Distance(activeTrain.Offset, Host.Camera.PoziceKamery());
									if (cameraDistance < 40000f)
									{
										if (activeTrain.IsBlended)
										{
											// The Brightness compared here is the previous train
											// distance stored just below.
											if (Brightness < 7500f)
											{
												shotSound.Play();
											}
										}
										else if (Vector3.Distance(activeTrain.Offset, Host.Camera.PoziceKamery()) < ((activeTrain.Weight > 440f) ? 4000 : 2500))
										{
											landSound.Play();
										}
									}
								}
								Brightness = trainDistance;
								// With trackDeparture set, the body is released once its train is
								// moving away, meaning the distance is growing against the stored
								// Mass, and is more than 1800 away.
								if (trackDeparture && trainDistance > body.Mass && body.Mass != 0f && trainDistance > 1800f)
								{
									body.IsEnabled = true;
								}
								body.Mass = (int)trainDistance;
							}
						}
					}
					// An idle body toggles HasGravity once per second, but a body that is not
					// hidden always has it cleared, so only hidden bodies blink.
					if (!body.CanRotate && body.Mode == 0 && !body.IsEnabled)
					{
						body.HasGravity = !body.HasGravity;
					}
					if (!body.IsHidden)
					{
						body.HasGravity = false;
					}
				}
				// Bounce eases toward HasGravity at 6 per second, taking about 0.17 s for a full
				// swing, and is clamped to 0..1.
				if (body.HasGravity && body.Bounce < 1f)
				{
					body.Bounce += 6f * ParticleTime;
				}
				else if (!body.HasGravity && body.Bounce > 0f)
				{
					body.Bounce -= 6f * ParticleTime;
				}
				body.Bounce = MathHelper.Clamp(body.Bounce, 0f, 1f);
				if (body.CanRotate)
				{
					if (body.IsTrigger)
					{
						// Sounds stop once a solid body has finished tilting, because IsDirty is
						// then set.
						if (!body.IsSolid || !body.IsDirty)
						{
							float range = 3000f;
							float pitch = 0f;
							// Only for Flags 100 bodies seen from the Kabina camera in view mode
							// 2: the range drops to 1500. Within 200 units, while still
							// approaching compared with the previous distance stored in Density,
							// the current pitch is lowered at 0.2 per second until it reaches
							// -0.1.
							if (body.Flags == 100 && viewMode == 2 && Host.Camera.typ == Kamera.CameraType.Kabina)
							{
								range = 1500f;
								float cameraDistance = Vector3.Distance(Host.Camera.PoziceKamery(), body.Offset);
								if (cameraDistance < 1500f)
								{
									pitch = ((body.MaskBits != 0) ? jumpSound.Pitch : crashSound.Pitch);
									if (cameraDistance < 200f && cameraDistance < body.Density && pitch > -0.1f)
									{
										pitch -= 0.2f * ParticleTime;
									}
									pitch = MathHelper.Clamp(pitch, -1f, 1f);
								}
								else
								{
									pitch = 0f;
								}
								body.Density = cameraDistance;
							}
							// MaskBits 0 or 2 uses crashSound and 1 uses jumpSound. Any other
							// value plays nothing. Volume falls off with distance over range.
							if (body.MaskBits == 0 || body.MaskBits == 2)
							{
								crashSound.Play();
								crashSound.Pitch = pitch;
								crashSound.Volume = GeometryUtil.ComputeFalloff(body.Offset, Host.Camera.PoziceKamery(), range, 1f);
							}
							else if (body.MaskBits == 1)
							{
								jumpSound.Play();
								jumpSound.Pitch = pitch;
								jumpSound.Volume = GeometryUtil.ComputeFalloff(body.Offset, Host.Camera.PoziceKamery(), range, 1f);
							}
						}
					}
					// Tilts every SwitchModels entry on this body's GroupId forward each frame.
					// IsDirty marks that Rotation has passed -84.
					if (body.IsSolid && body.Material == 0 && !body.IsEnabled)
					{
						for (int modelIndex = 0; modelIndex < SwitchModels.Count; modelIndex++)
						{
							global::Scenery.SpriteInfo model = SwitchModels[modelIndex];
							if (model.Sheet == body.GroupId)
							{
								float[] tilt = ApplyTilt(model.Rotation, model.Height, model.Depth, model.Width, ParticleTime, true);
								model.Rotation = tilt[0];
								model.Height = tilt[1];
								model.Depth = (float)tilt[2];
								if (model.Rotation < -84f && !body.IsDirty)
								{
									body.IsDirty = true;
								}
								SwitchModels[modelIndex] = model;
							}
						}
					}
				}
				// A released body fades landSound at 0.5 per second, from 0.7 to 0 in 1.4 s. Solid
				// bodies tilt back and are reset only once Rotation is above -1. Non-solid bodies
				// reset at once, and Flags 100 bodies keep Mass as their last road distance.
				if (body.IsEnabled)
				{
					if (landSound.State == SoundState.Playing && body.Flags < 100)
					{
						float volume = landSound.Volume;
						volume -= 0.5f * ParticleTime;
						if (volume < 0f)
						{
							volume = 0f;
						}
						landSound.Volume = volume;
					}
					if (body.IsSolid)
					{
						for (ushort modelIndex = 0; modelIndex < SwitchModels.Count; modelIndex = (ushort)(modelIndex + 1))
						{
							if (SwitchModels[(int)modelIndex].Sheet == body.GroupId)
							{
								global::Scenery.SpriteInfo model = SwitchModels[(int)modelIndex];
								float[] tilt = ApplyTilt(model.Rotation, model.Height, model.Depth, model.Width, ParticleTime, false);
								model.Rotation = tilt[0];
								model.Height = tilt[1];
								model.Depth = (float)tilt[2];
								if (model.Rotation > -1f && body.IsDirty)
								{
									body.IsDirty = false;
								}
								SwitchModels[(int)modelIndex] = model;
							}
						}
						if (!body.IsDirty)
						{
							body.Material = body.Shape;
							body.CanRotate = false;
							body.Mass = 0;
						}
					}
					else
					{
						body.Material = body.Shape;
						body.CanRotate = false;
						if (body.Flags < 100)
						{
							body.Mass = 0;
						}
					}
				}
				Switches[(int)switchIndex] = body;
				switchIndex = (ushort)(switchIndex + 1);
			}
			// Once per second, each train's start delay counts down. A train whose Blend has run
			// out resets its linked switch through Skeleton, restores both sound volumes to 0.7,
			// and is removed.
			for (ushort trainIndex = 0; trainIndex < Trains.Count; trainIndex = (ushort)(trainIndex + 1))
			{
				if (currentSecond != currentLevelIndex)
				{
					if (Trains[(int)trainIndex].Count > 0)
					{
						Trains[(int)trainIndex].Count--;
					}
					if (Trains[(int)trainIndex].Blend < 0f)
					{
						Switches[(int)Trains[(int)trainIndex].Skeleton].Mass = 0;
						Switches[(int)Trains[(int)trainIndex].Skeleton].IsEnabled = false;
						Switches[(int)Trains[(int)trainIndex].Skeleton].Material = Switches[(int)Trains[(int)trainIndex].Skeleton].Shape;
						Switches[(int)Trains[(int)trainIndex].Skeleton].IsDirty = false;
						Switches[(int)Trains[(int)trainIndex].Skeleton].IsHidden = true;
						landSound.Volume = 0.7f;
						shotSound.Volume = 0.7f;
						Trains.RemoveAt((int)trainIndex);
						continue;
					}
				}
				// A started train moves Weight × dt along its heading and spends the same amount
				// of Blend. For example, at Weight 440 it passes its switch after about 29.5 s and
				// is removed after about 91 s. The last moving train in list order sets both sound
				// volumes.
				if (Trains[(int)trainIndex].Count == 0)
				{
					Trains[(int)trainIndex].Offset = GeometryUtil.MoveAlongHeading(Trains[(int)trainIndex].Offset, Trains[(int)trainIndex].Threshold, Trains[(int)trainIndex].Weight * ParticleTime);
					Trains[(int)trainIndex].Blend -= Trains[(int)trainIndex].Weight * ParticleTime;
					shotSound.Volume = GeometryUtil.ComputeFalloff(Trains[(int)trainIndex].Offset, Host.Camera.PoziceKamery(), 4000f, 1f);
					landSound.Volume = shotSound.Volume;
				}
			}
			for (ushort doorIndex = 0; doorIndex < Doors.Count; doorIndex = (ushort)(doorIndex + 1))
			{
				global::Scenery.AnimationClip door = Doors[(int)doorIndex];
				// Duration selects the speed: 0 gives 40 per second, 1 gives 3, and anything else
				// gives 8.
				float speed = 8f;
				if (door.Duration == 0)
				{
					speed = 40f;
				}
				else if (door.Duration == 1)
				{
					speed = 3f;
				}
				if (door.IsLooped)
				{
					// A playing door stays open by counting LastFrame down once per second. At 0
					// it closes if the vehicle is more than 580 away; otherwise it holds for
					// another 5 seconds.
					if (door.IsPlaying)
					{
						if (door.LastFrame > 0)
						{
							if (currentSecond != currentLevelIndex)
							{
								door.LastFrame--;
							}
						}
						else if (Vector3.Distance(Host.Camera.poziceVozidla, door.RootMotion) > 580f)
						{
							door.IsLooped = false;
							door.Repeats = 0;
						}
						else
						{
							door.LastFrame = 5;
						}
					}
					// Rate runs from 0 to 86. Duration 0 maps it onto Tracks counting down from
					// 86. Duration 1 slides Offset sideways by Rate / 86 × 454, so Rate 43 gives
					// 227.
					if (door.Rate < 86f)
					{
						door.Rate += speed * ParticleTime;
						if (door.Duration == 0)
						{
							door.Tracks = 86 - (int)door.Rate;
						}
						else if (door.Duration == 1)
						{
							door.Offset = GeometryUtil.MoveAlongHeading(door.RootMotion, door.FirstFrame + 90, door.Rate / 86f * 454f);
						}
					}
				}
				else if (door.Rate > 0f)
				{
					door.Rate -= speed * ParticleTime;
					if (door.Duration == 0)
					{
						door.Tracks = 86 - (int)door.Rate;
					}
					else if (door.Duration == 1)
					{
						door.Offset = GeometryUtil.MoveAlongHeading(door.RootMotion, door.FirstFrame + 90, door.Rate / 86f * 454f);
					}
				}
				Doors[(int)doorIndex] = door;
			}
			for (ushort soundIndex = 0; soundIndex < Sounds.Count; soundIndex = (ushort)(soundIndex + 1))
			{
				// Linear falloff: volume = 1 − distance / Priority. For example, Priority 1000 at
				// distance 250 gives 0.75. Beyond Priority the sound is stopped. Play is called
				// every frame while in range.
				float distance = Vector3.Distance(Host.Camera.PoziceKamery(), Sounds[(int)soundIndex].Position);
				float volume = 1f - distance / Sounds[(int)soundIndex].Priority;
				if (volume < 0f)
				{
					if (Sounds[(int)soundIndex].Instance.State == SoundState.Playing)
					{
						Sounds[(int)soundIndex].Instance.Stop();
						Sounds[(int)soundIndex].Instance.Volume = 0f;
					}
				}
				else
				{
					volume = MathHelper.Clamp(volume, 0f, 1f);
					Sounds[(int)soundIndex].Instance.Play();
					Sounds[(int)soundIndex].Instance.Volume = volume;
				}
			}
			// Checkpoints are re-rolled on every frame whose clock reads exactly 00:00:00 or
			// 05:00:00. This is not gated by the second change, so it can repeat within that
			// second. Height 1 is always enabled. Height 2 is enabled one time in six, or at 05:00
			// with an extra even chance, giving 7 in 12.
			if ((Host.Clock.cas.Hour == 5 || Host.Clock.cas.Hour == 0) && Host.Clock.cas.Minute == 0 && Host.Clock.cas.Second == 0)
			{
				for (ushort checkpointIndex = 0; checkpointIndex < checkpoints.Count; checkpointIndex = (ushort)(checkpointIndex + 1))
				{
					global::Scenery.CullSpace checkpoint = checkpoints[(int)checkpointIndex];
					if (checkpoint.Height == 1)
					{
						checkpoint.IsEnabled = true;
					}
					else if (checkpoint.Height == 2 && (GeometryUtil.SharedRandom.Next(0, 6) == 1 || (Host.Clock.cas.Hour >= 5 && Host.Clock.cas.Hour <= 23 && GeometryUtil.SharedRandom.Next(0, 2) == 1)))
					{
						checkpoint.IsEnabled = true;
					}
					else
					{
						checkpoint.IsEnabled = false;
					}
					// Mode 2 is always on at 05:00 and on at even odds at 00:00.
					if (checkpoint.Mode == 1)
					{
						checkpoint.IsOrtho = true;
					}
					else if (checkpoint.Mode == 2 && (GeometryUtil.SharedRandom.Next(0, 2) == 1 || (Host.Clock.cas.Hour >= 5 && Host.Clock.cas.Hour <= 23)))
					{
						checkpoint.IsOrtho = true;
					}
					else
					{
						checkpoint.IsOrtho = false;
					}
					checkpoints[(int)checkpointIndex] = checkpoint;
				}
			}
			// Far cycles from 0 to 1 once per second for every checkpoint that is enabled or
			// ortho.
			for (ushort checkpointIndex = 0; checkpointIndex < checkpoints.Count; checkpointIndex = (ushort)(checkpointIndex + 1))
			{
				global::Scenery.CullSpace checkpoint = checkpoints[(int)checkpointIndex];
				if (checkpoint.IsEnabled || checkpoint.IsOrtho)
				{
					checkpoint.Far += 1f * ParticleTime;
					if (checkpoint.Far >= 1f)
					{
						checkpoint.Far = 0f;
					}
					checkpoints[(int)checkpointIndex] = checkpoint;
				}
			}
			if (viewMode == 2)
			{
				float emitterDistance = 0f;
				for (ushort emitterIndex = 0; emitterIndex < Emitters.Count; emitterIndex = (ushort)(emitterIndex + 1))
				{
					global::Scenery.EmitterSound emitter = Emitters[(int)emitterIndex];
					if (!(emitter.Volume > 0f))
					{
						continue;
					}
					// Volume serves as a kind code: 1 advances Pitch at 100 per second and 2 at
					// 800 per second, wrapping to 0 at 360. Only kind 2 plays a sound.
					if (emitter.Volume == 1f)
					{
						emitter.Pitch += 100f * ParticleTime;
					}
					else if (emitter.Volume == 2f)
					{
						emitter.Pitch += 800f * ParticleTime;
					}
					if (emitter.Pitch >= 360f)
					{
						emitter.Pitch = 0;
					}
					if (emitter.Volume == 2f)
					{
						emitterDistance = Vector3.Distance(Host.Camera.PoziceKamery(), emitter.Position);
						if (emitterDistance < 2000f)
						{
							emitter.Instance.Play();
							float pitch = emitter.Instance.Pitch;
							// Equal to 1 − distance / 2000 inside the range, so 500 units gives
							// 0.75. The pitch drop mirrors the switch sounds, with a 220-unit
							// limit and Range holding the previous distance.
							float volume = Math.Abs(1f * emitterDistance / 2000f - 1f);
							if (emitterDistance < 220f && emitterDistance < emitter.Range && pitch > -0.1f)
							{
								pitch -= 0.2f * ParticleTime;
							}
							emitter.Instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
							emitter.Instance.Pitch = MathHelper.Clamp(pitch, -1f, 1f);
							emitter.Range = emitterDistance;
						}
						else if (emitter.Instance.State == SoundState.Playing)
						{
							emitter.Instance.Stop();
							emitter.Instance.Volume = 0f;
							emitter.Instance.Pitch = 0.05f;
						}
					}
					Emitters[(int)emitterIndex] = emitter;
				}
			}
			// Storing the current second makes later frames in this second skip the gated blocks.
			currentLevelIndex = currentSecond;
			keyboard = keyboardState;
		}
	}
}
