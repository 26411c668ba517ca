/*
 * Looks up and edits the screen's scene collections (Signs, Platforms, Stations, Timetable,
 * Switches, SpeedLimits, Doors, Crossings, Tunnels, Waypoints, Bridges), either by an id field or
 * by distance to a point. The nearest-point searches share one pattern: they ignore anything 1500
 * or more away, keep the closest match, and overwrite the returned vector's Y with an id, so
 * callers read X and Z as a position and Y as an identifier. The door methods probe forward in
 * 70-unit steps, change the door they hit, and write it back into Doors. AddLabel stores templates
 * that MoveLabel turns into Crossings through AddFence, and IsPointShielded later reads those
 * Crossings. BuildDescription turns signs and platforms into text and stores that text in Signals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Scenery;
using Resources;

namespace Simulation2 {
	partial class GameScreen {

		/// <summary>
		/// Builds one line per kept sign and per kept platform with the Text2374 format: name, X
		/// and Z rounded to one decimal, then four optional columns. isBuilt stays false until the
		/// text has been stored in Signals, so an exception partway through leaves it false.
		/// </summary>
		public string BuildDescription() {

			isBuilt = false;

			// Both loops skip any model name or tag in this list. Text2285 appears twice, which
			// does not change what Contains returns.
			string[] excluded = new string[] { StringTable.Text2293(), StringTable.Text2277(), StringTable.Text2278(), StringTable.Text2279(), StringTable.Text2280(), StringTable.Text2281(), StringTable.Text2282(),
				StringTable.Text2283(), StringTable.Text2284(), StringTable.Text2285(), StringTable.Text2286(), StringTable.StationSignName(), StringTable.Text1542(), StringTable.Text1539(),
				StringTable.Text1606(), StringTable.Text2373(), StringTable.Text1563(), StringTable.Text1543(), StringTable.Text2285(), StringTable.Text2378(), StringTable.Text2379(),
				StringTable.Text2287(), StringTable.Text2288(), StringTable.Text2289(), StringTable.Text2290(), StringTable.Text2291(), StringTable.Text2292(), StringTable.Text2380() };

			global::Scenery.MeshInstance sign;
			global::Scenery.SceneNode platform;

			StringBuilder text = new StringBuilder();
			Vector3 position;

			string rotationY = StringTable.Text48();
			string scale = StringTable.Text48();
			string rotationX = StringTable.Text48();
			string rotationZ = StringTable.Text48();
			string name = StringTable.Text48();
			string lastName = StringTable.Text48();

			// Sorting by model name puts equal names next to each other, so the name column can be
			// blanked for repeats further down.
			global::Scenery.MeshInstance[] sorted = Signs.OrderBy(first => first.ModelName).ToArray();

			for (int i = 0; i < sorted.Length; i++) {
				sign = sorted[i];
				position = sign.WorldMatrix.Translation;
				// Names whose first character is 'k' are skipped as well. An empty ModelName would
				// throw here, because index 0 is read.
				if (!excluded.Contains(sign.ModelName) && sign.ModelName[0] != 'k') {
					// A column holds the Text48 value when its source is zero; otherwise it is
					// Text138 followed by the number. Y is printed unrounded, while scale, X and Z
					// are rounded to one decimal.
					rotationY = sign.Position.Y == 0 ? StringTable.Text48() : StringTable.Text138() + sign.Position.Y;
					scale = sign.Scale == 0 ? StringTable.Text48() : StringTable.Text138() + (float)Math.Round(sign.Scale, 1);
					rotationX = sign.Position.X == 0 ? StringTable.Text48() : StringTable.Text138() + (float)Math.Round(sign.Position.X, 1);
					rotationZ = sign.Position.Z == 0 ? StringTable.Text48() : StringTable.Text138() + (float)Math.Round(sign.Position.Z, 1);
					// After sorting, a name equal to the previous one prints as Text48, so only
					// the first item of a run shows its name. lastName carries over from the sign
					// loop into the platform loop.
					name = sign.ModelName == lastName ? StringTable.Text48() : sign.ModelName;
					lastName = sign.ModelName;
					// These three lines fill gaps. A column still at Text48 becomes Text1709 when
					// any column to its right has a value, which keeps later columns in their
					// positions. Example: Y=0, scale=0, X=0, Z=2.3 turns Y, scale and X into
					// Text1709 and prints Z.
					if (rotationY == StringTable.Text48() && (scale != StringTable.Text48() || rotationX != StringTable.Text48() || rotationZ != StringTable.Text48())) rotationY = StringTable.Text1709();
					if (scale == StringTable.Text48() && (rotationX != StringTable.Text48() || rotationZ != StringTable.Text48())) scale = StringTable.Text1709();
					if (rotationX == StringTable.Text48() && rotationZ != StringTable.Text48()) rotationX = StringTable.Text1709();
					text.Append(string.Format(StringTable.Text2374(), name, Math.Round(position.X, 1), Math.Round(position.Z, 1), rotationY, scale, rotationX, rotationZ));
				}
			}
			// Sorts Platforms in place by Tag, so the list keeps this order for every other method
			// that uses it.
			Platforms.Sort((first, second) => first.Tag.CompareTo(second.Tag));
			for (int i = 0; i < Platforms.Count; i++) {
				platform = Platforms[i];
				position = platform.Pose.Translation;
				if (!excluded.Contains(platform.Tag)) {
					// For platforms, the columns come from Velocity and Radius instead: X and Z
					// are rounded to whole numbers and Radius to one decimal.
					rotationY = platform.Velocity.Y == 0 ? StringTable.Text48() : StringTable.Text138() + platform.Velocity.Y;
					scale = platform.Radius == 0 ? StringTable.Text48() : StringTable.Text138() + (float)Math.Round(platform.Radius, 1);
					rotationX = platform.Velocity.X == 0 ? StringTable.Text48() : StringTable.Text138() + Math.Round(platform.Velocity.X, 0);
					rotationZ = platform.Velocity.Z == 0 ? StringTable.Text48() : StringTable.Text138() + Math.Round(platform.Velocity.Z, 0);
					name = platform.Tag == lastName ? StringTable.Text48() : platform.Tag;
					lastName = platform.Tag;
					if (rotationY == StringTable.Text48() && (scale != StringTable.Text48() || rotationX != StringTable.Text48() || rotationZ != StringTable.Text48())) rotationY = StringTable.Text1709();
					if (scale == StringTable.Text48() && (rotationX != StringTable.Text48() || rotationZ != StringTable.Text48())) scale = StringTable.Text1709();
					if (rotationX == StringTable.Text48() && rotationZ != StringTable.Text48()) rotationX = StringTable.Text1709();
					text.Append(string.Format(StringTable.Text2374(), name, Math.Round(position.X, 1), Math.Round(position.Z, 1), rotationY, scale, rotationX, rotationZ));
				}
			}
			// exportText goes after all entries. The Text2381 slot in Signals is cleared before
			// the new text is set.
			text.Append(exportText);
			Signals.ClearText(StringTable.Text2381(), StringTable.Text48());
			Signals.SetText(StringTable.Text2381(), text.ToString(), StringTable.Text48());
			isBuilt = true;

			return text.ToString();

		}

		/// <summary>
		/// Returns the State of the last station whose Health equals id, because the loop has no
		/// break and later matches overwrite earlier ones. Returns 0 when nothing matches.
		/// </summary>
		public int GetZoneGroup(int id) {
			int group = 0;
			foreach (ActorState station in Stations) {
				if (station.Health == id) group = station.State;
			}
			return group;
		}

		/// <summary>
		/// Slots 0-3 hold the station's four vectors and slot 4's X holds its State. An index
		/// outside Stations throws.
		/// </summary>
		public Vector3[] GetZoneCorners(int index) {
			Vector3[] corners = new Vector3[5];
			ActorState station = Stations[index];
			corners[0] = station.Heading;
			corners[1] = station.Target;
			corners[2] = station.Facing;
			corners[3] = station.Destination;
			corners[4].X = station.State;
			return corners;
		}

		/// <summary>
		/// Returns the Speed of the first Timetable record whose Lifetime equals id, or 0 when none
		/// does.
		/// </summary>
		public float GetRecordScale(int id) {
			for (int i = 0; i < Timetable.Count; i++) if (Timetable[i].Lifetime == id) return Timetable[i].Speed;
			return 0;
		}

		/// <summary>
		/// Only switches closer than 1500 can win. When none is that close, the zero vector is
		/// returned. The winner's Y is replaced by its GroupId.
		/// </summary>
		public Vector3 FindNearestBeacon(Vector3 target) {

			Vector3 nearest;
			nearest = new Vector3();
			float minDistance = 1500;
			for (int i = 0; i < Switches.Count; i++) {
				CollisionBody body = Switches[i];

				float distance = Vector3.Distance(body.Offset, target);
				if (minDistance > distance) {
					minDistance = distance;
					nearest = body.Offset;
					nearest.Y = body.GroupId;

				}
			}
			return nearest;
		}

		/// <summary>
		/// Modes 0 and 1 search stations by Facing and put Health in Y. Mode 2 searches Timetable
		/// by Spread and puts Lifetime in Y. Any other mode returns the zero vector.
		/// </summary>
		public Vector3 FindNearestZoneCenter(Vector3 target, int mode = 0) {
			Vector3 nearest;
			nearest = new Vector3();
			float minDistance = 1500;
			if (mode == 0 || mode == 1) {
				for (int i = 0; i < Stations.Count; i++) {
					float distance = Vector3.Distance(Stations[i].Facing, target);
					if (minDistance > distance) {
						minDistance = distance;
						nearest = Stations[i].Facing;
						nearest.Y = Stations[i].Health;

					}
				}

			} else if (mode == 2) {
				for (int i = 0; i < Timetable.Count; i++) {
					float distance = Vector3.Distance(Timetable[i].Spread, target);
					if (minDistance > distance) {
						minDistance = distance;
						nearest = Timetable[i].Spread;
						nearest.Y = Timetable[i].Lifetime;

					}
				}
			}
			return nearest;
		}

		/// <summary>
		/// Undoes UpdatePlacedObject's elevation step: Scale is subtracted from the translation's Y
		/// and returned as elevation, and Position is returned as the rotation. The extra 2 that
		/// UpdatePlacedObject adds for names starting with 's' stays in the returned Y.
		/// </summary>
		public Vector3 GetPlacedPosition(out Vector3 rotation, out float elevation, int index) {
			global::Scenery.MeshInstance sign = Signs[index];
			Vector3 position = sign.WorldMatrix.Translation;
			position.Y -= sign.Scale;
			elevation = sign.Scale;
			rotation = sign.Position;
			return position;

		}

		/// <summary>
		/// For signs, Scale holds the elevation and Position holds the rotation angles. Example:
		/// position (10,0,5), elevation 3 and a name starting with 's' give a translation Y of 5
		/// and Scale 3.
		/// </summary>
		public void UpdatePlacedObject(int index, Vector3 position, Vector3 rotation, float elevation) {
			global::Scenery.MeshInstance sign = Signs[index];
			if (sign.ModelName[0] == 's') position.Y += 2;
			position.Y += elevation;
			// Rotation comes first and translation second, so the mesh turns about its own origin
			// before it is moved into place.
			sign.WorldMatrix = GeometryUtil.EulerRotationOrdered(rotation, true) * Matrix.CreateTranslation(position);
			sign.Scale = elevation;
			sign.Position = rotation;
			// Bounds is rebuilt from the model at MaterialId and the new world matrix, so it
			// follows the moved sign.
			sign.Bounds = JalnoNex.Mesh3D.VytvoritBoundingSphere(Assets.GetModel(sign.MaterialId), sign.WorldMatrix);
			Signs[index] = sign;
			return;

		}

		/// <summary>
		/// Returns the first sign in list order, not the closest one, whose model name is in the
		/// marker list and which lies within 40 of target. A Text2388 sign is returned 35 lower.
		/// Returns the zero vector when none qualifies.
		/// </summary>
		public Vector3 FindNearbyMarker(Vector3 target) {

			Vector3 result = Vector3.Zero;
			string[] markers = new string[] { StringTable.Text2382(), StringTable.Text2383(), StringTable.Text2384(), StringTable.Text2385(), StringTable.Text2386(), StringTable.Text2387(), StringTable.GetString529(), StringTable.Text2388(), StringTable.Text2389(), StringTable.Text2390() };
			for (int i = 0; i < Signs.Count; i++) {


				if (markers.Contains(Signs[i].ModelName)) {
					if (Vector3.Distance(Signs[i].WorldMatrix.Translation, target) < 40) {
						if (Signs[i].ModelName == StringTable.Text2388()) {

							Vector3 lowered = Signs[i].WorldMatrix.Translation;
							lowered.Y -= 35;
							return lowered;

						}
						return Signs[i].WorldMatrix.Translation;

					}
				}


			}
			return result;

		}

		/// <summary>
		/// kind chooses sections by Count: kind 1 needs exactly 6, kind 0 needs fewer than 5, and
		/// kind 2 needs 11 to 18. minDistance only tightens on a section that matches, so a nearer
		/// section that does not match never hides a farther one that does. Y carries Offset.
		/// </summary>
		public Vector3 FindNearestSection(Vector3 target, ushort kind) {

			Vector3 nearest;
			nearest = new Vector3();
			float minDistance = 1500;
			for (int i = 0; i < SpeedLimits.Count; i++) {
				Entity section = SpeedLimits[i];
				float distance = Vector3.Distance(section.Origin, target);
				if (minDistance > distance) {
					if (kind == 1 && section.Count == 6) {

						minDistance = distance;
						nearest = section.Origin;
						nearest.Y = section.Offset;
					} else if (kind == 0 && section.Count < 5) {
						minDistance = distance;
						nearest = section.Origin;
						nearest.Y = section.Offset;
					} else if (kind == 2 && section.Count >= 11 && section.Count <= 18) {
						minDistance = distance;
						nearest = section.Origin;
						nearest.Y = section.Offset;
					}
				}
			}
			return nearest;

		}

		/// <summary>
		/// Returns the first sign in list order whose name starts with 'x' and lies within range,
		/// as X, Y, Z and Position.Y. Otherwise it returns target with 0 as the fourth value.
		/// </summary>
		public float[] FindMarkerAlongPath(Vector3 target, float range) {
			float maxDistance = range;
			foreach (global::Scenery.MeshInstance sign in Signs) {
				Vector3 position = sign.WorldMatrix.Translation;
				if (sign.ModelName[0] == 'x') {
					float distance = Vector3.Distance(position, target);
					if (distance < maxDistance) return new float[] { position.X, position.Y, position.Z, sign.Position.Y };

				}
			}
			return new float[] { target.X, target.Y, target.Z, 0 };
		}

		/// <summary>
		/// Returns IsAlive of the first station whose Health equals id, or false when none does.
		/// </summary>
		public bool IsZoneActive(int id) {
			bool active = false;
			foreach (ActorState station in Stations) {
				if (station.Health == id) {
					active = station.IsAlive;
					break;
				}
			}
			return active;
		}

		/// <summary>
		/// Uses the same lookup as IsZoneActive but returns Frame. Unlike GetZoneGroup, it stops at
		/// the first match.
		/// </summary>
		public int GetZoneState(int id) {
			int state = 0;
			foreach (ActorState station in Stations) {
				if (station.Health == id) {
					state = station.Frame;
					break;
				}
			}
			return state;
		}

		public bool IsRecordEnabled(int id) {

			// Returns IsLooping of the first Timetable record with a matching Lifetime, or false.
			for (int i = 0; i < Timetable.Count; i++) if (Timetable[i].Lifetime == id) return Timetable[i].IsLooping;
			return false;

		}

		public int GetRecordHeight(int id) {
			// Rounds the average of Rows and Columns with Math.Round, which sends halves to the
			// even number: Rows 30 and Columns 45 give 37.5, which becomes 38. Returns 40 when no
			// record matches.
			for (int i = 0; i < Timetable.Count; i++) if (Timetable[i].Lifetime == id) return (int)Math.Round((Timetable[i].Rows + Timetable[i].Columns) / 2f);
			return 40;
		}

		public string GetRecordName(int id) {
			for (int i = 0; i < Timetable.Count; i++) {
				ParticleData record = Timetable[i];
				if (record.Lifetime == id) return record.EffectName;
			}
			return StringTable.Text1660();
		}

		public int GetRecordLevel(int id) {
			for (int i = 0; i < Timetable.Count; i++) {
				ParticleData record = Timetable[i];
				// The int cast drops Fade's fraction toward zero, so 2.9 becomes 2.
				if (record.Lifetime == id) return (int)record.Fade;
			}
			return 0;
		}

		/// <summary>
		/// kind 2 searches Timetable and returns TextureName. Any other kind searches Stations by
		/// Health and returns Name. Returns Text48 when nothing matches.
		/// </summary>
		public string GetRecordLabel(int id, ushort kind) {

			if (kind == 2) {
				for (int i = 0; i < Timetable.Count; i++) {
					ParticleData record = Timetable[i];
					if (record.Lifetime == id) return record.TextureName;
				}
			} else {
				for (int i = 0; i < Stations.Count; i++) {
					ActorState station = Stations[i];
					if (station.Health == id) return station.Name;
				}
			}
			return StringTable.Text48();

		}

		public ushort GetRecordKind(int id) {
			// Returns Frames of the first matching record, or 0.
			for (ushort i = 0; i < Timetable.Count; i++) if (Timetable[i].Lifetime == id) return Timetable[i].Frames;
			return 0;
		}

		public void SetOrigin(Vector3 position, float elevation) {
			origin = position;
			originElevation = elevation;
			return;
		}

		/// <summary>
		/// Returns 0 only when Bridges is empty. If the list has items, an index outside it throws.
		/// </summary>
		public int GetSignalValue(int index) {
			if (Bridges.Count > 0) {
				ModelRenderer2 bridge = Bridges[index];
				return bridge.Layer;
			} else return 0;
		}

		public int GetDefaultSignal() {
			return 0;
		}

		/// <summary>
		/// State 1 sets Layer to 1, turns on CastsShadow and sets accumulatedTime to 50000. State 0
		/// sets Layer to 9. Any other state changes nothing, though the bridge is still written
		/// back.
		/// </summary>
		public void SetSignal(int state, int index) {
			ModelRenderer2 bridge = Bridges[index];
			if (state == 1) {
				bridge.Layer = state;
				bridge.CastsShadow = true;
				accumulatedTime = 50000;
			} else if (state == 0) bridge.Layer = 9;
			Bridges[index] = bridge;
		}

		/// <summary>
		/// Moves position by distance along heading. For each door that is not looped, it tests up
		/// to five probes 70 apart (0, 70, 140, 210, 280) for one within 70 of RootMotion. The
		/// first hit ends the search: a Reverse door gives 3 and stays unchanged; any other door
		/// becomes looped with Repeats 0 and LastFrame 10 and gives 1. No hit gives 2. Example:
		/// RootMotion 140 straight ahead is hit by the third probe at distance 0.
		/// </summary>
		public int UpdateVehicles(Vector3 position, int heading, int distance) {
			int result = 2;
			position = GeometryUtil.MoveAlongHeading(position, (float)heading, (float)distance);
			for (int i = 0; i < Doors.Count; i++) {
				Vector3 probe = position;
				AnimationClip clip = Doors[i];
				if (clip.IsLooped == false) {
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 3;

						else {
							clip.IsLooped = true;
							clip.Repeats = 0;
							clip.LastFrame = 10;
							result = 1;
							Doors[i] = clip;
						}
						break;

					}

					// Each following probe moves another 70 along the same heading.
					probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 70);
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 3;

						else {
							clip.IsLooped = true;
							clip.Repeats = 0;
							clip.LastFrame = 10;
							result = 1;
							Doors[i] = clip;
						}
						break;
					}

					probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 70);
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 3;
						else {
							clip.IsLooped = true;
							clip.LastFrame = 10;
							clip.Repeats = 0;
							result = 1;
							Doors[i] = clip;
						}
						break;

					}
					probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 70);
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 3;
						else {
							clip.IsLooped = true;
							clip.LastFrame = 10;
							clip.Repeats = 0;
							result = 1;
							Doors[i] = clip;
						}
						break;
					}
					probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 70);
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 3;
						else {
							clip.IsLooped = true;
							clip.LastFrame = 10;
							clip.Repeats = 0;
							result = 1;
							Doors[i] = clip;
						}
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Mirrors UpdateVehicles, with four differences: heading is turned 180 so the probes go
		/// backward; only looped doors are tested; there are three probes (0, 70, 140); and a hit
		/// un-loops the door without touching LastFrame. Reverse gives 5, a normal hit gives 1 and
		/// no hit gives 4.
		/// </summary>
		public int UpdateVehicleStates(Vector3 position, int heading, int distance) {
			int result = 4;
			heading -= 180;
			position = GeometryUtil.MoveAlongHeading(position, (float)heading, (float)distance);
			for (int i = 0; i < Doors.Count; i++) {
				Vector3 probe = position;
				AnimationClip clip = Doors[i];
				if (clip.IsLooped) {
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 5;

						else {
							clip.IsLooped = false;
							clip.Repeats = 0;
							result = 1;
							Doors[i] = clip;
						}
						break;

					}

					probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 70);
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 5;
						else {
							clip.IsLooped = false;
							clip.Repeats = 0;
							result = 1;
							Doors[i] = clip;
						}
						break;

					}

					probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 70);
					if (Vector3.Distance(probe, clip.RootMotion) < 70) {
						if (clip.Reverse) result = 5;

						else {
							clip.IsLooped = false;
							clip.Repeats = 0;
							result = 1;
							Doors[i] = clip;
						}
						break;

					}
				}
			}
			return result;
		}

		/// <summary>
		/// Queues a waypoint whose Y ControlSound later overwrites.
		/// </summary>
		public void AddSoundEvent(Vector3 position, int index) {
			Waypoint waypoint = new Waypoint();
			waypoint.Position = position;
			waypoint.Index = index;
			PendingRoutes.Add(waypoint);
			return;
		}

		public void ControlSound(float level) {
			// -10 means stop: the first engine sound stops, ResetRequested is cleared and all
			// queued waypoints are dropped. Any other level calls Play again and sets each pending
			// waypoint's Y to level.
			if (level == -10) {
				engineSounds[0].Stop();
				ResetRequested = false;
				PendingRoutes.Clear();
			} else {
				engineSounds[0].Play();
				for (int i = 0; i < PendingRoutes.Count; i++) {
					Waypoint waypoint = PendingRoutes[i];
					waypoint.Position.Y = level;
					PendingRoutes[i] = waypoint;
				}

			}
			return;

		}

		public void AddMeshBlock(Vector3 center, ushort enterEvent, int tag, ushort extents, ushort exitEvent, ushort group, ushort mask, ushort filter, bool isArmed = true, bool isOneShot = true, ushort priority = 0) {
			TriggerVolume block = new TriggerVolume();
			block.Center = center;
			block.EnterEvent = enterEvent;
			block.Extents = extents;
			block.ExitEvent = exitEvent;
			block.Group = group;
			block.Mask = mask;
			block.Filter = filter;
			block.Priority = priority;
			block.IsOneShot = isOneShot;
			block.IsArmed = isArmed;
			// tag is cut to 16 bits, so 70000 is stored as 4464.
			block.Tag = (ushort)tag;
			Blocks.Add(block);
		}

		/// <summary>
		/// A sign named Text2391 takes priority, and its translation and Position are returned.
		/// Otherwise the points come from LoadAnchorPoints, which must return at least one element
		/// because index 0 is read. A zero first point has its Y forced to -300.
		/// </summary>
		public Vector3[] GetStartEndPoints() {
			Vector3[] points;
			for (int i = 0; i < Signs.Count; i++) if (Signs[i].ModelName == StringTable.Text2391()) return new Vector3[] { Signs[i].WorldMatrix.Translation, Signs[i].Position };

			points = LoadAnchorPoints(StringTable.Text2391());
			if (points[0] == Vector3.Zero) points[0].Y = -300;

			return points;
		}

		/// <summary>
		/// type chooses the axes to extend: 0 is X, 1 is Y, 2 is Z, 3 is X and Y, 4 is none. length
		/// 0 uses the short bases and length 1 uses the long bases, with the other axes set to 1.
		/// Example: type 3, length 1, extra 5 gives (65, 55, 1). Unlisted combinations return zero.
		/// </summary>
		public Vector3 GetFormationOffset(int type, int length, int extra) {
			Vector3 offset = new Vector3(0);
			if (type == 0) {

				if (length == 0) {
					offset.X = 30 + extra;
					offset.Y = 0;
					offset.Z = 0;
				} else if (length == 1) {
					offset.X = 60 + extra;
					offset.Y = 1;
					offset.Z = 1;
				}

			} else if (type == 1) {

				if (length == 0) {
					offset.X = 0;
					offset.Y = 20 + extra;
					offset.Z = 0;
				} else if (length == 1) {
					offset.X = 1;
					offset.Y = 50 + extra;
					offset.Z = 1;
				}
			} else if (type == 2) {
				if (length == 0) {
					offset.X = 0;
					offset.Y = 0;
					offset.Z = 10 + extra;
				} else if (length == 1) {
					offset.X = 1;
					offset.Y = 1;
					offset.Z = 40 + extra;

				}
			} else if (type == 3) {

				if (length == 0) {
					offset.X = 30 + extra;
					offset.Y = 20 + extra;
					offset.Z = 0;
				} else if (length == 1) {
					offset.X = 60 + extra;
					offset.Y = 50 + extra;
					offset.Z = 1;

				}
			} else if (type == 4) {
				if (length == 0) {
					offset.X = 0;
					offset.Y = 0;
					offset.Z = 0;
				} else if (length == 1) {
					offset.X = 1;
					offset.Y = 1;
					offset.Z = 1;
				}
			}
			return offset;

		}

		/// <summary>
		/// Only waypoints within 800 are walked. Each walk checks 13 probe points at 0, 60, …, 720
		/// along heading. The point computed after the last move is never checked. Returns true as
		/// soon as any checked probe is closer than radius.
		/// </summary>
		public bool IsPathBlocked(Vector3 position, int heading, int radius) {

			bool searching = true;
			for (int i = 0; i < Waypoints.Count; i++) {
				searching = true;
				Vector3 probe = position;
				float distance = Vector3.Distance(probe, Waypoints[i]);
				if (distance < 800) {
					int steps = 0;
					while (searching) {
						if (distance < radius) return true;
						probe = GeometryUtil.MoveAlongHeading(probe, (float)heading, 60);
						distance = Vector3.Distance(probe, Waypoints[i]);
						if (steps > 11) searching = false;
						steps++;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Waypoints becomes the caller's list, so later changes made through either reference show
		/// up in both.
		/// </summary>
		public void SetBlockedPoints(List<Vector3> points) {
			Waypoints.Clear();
			Waypoints = points;
			return;
		}

		/// <summary>
		/// Returns the Health of the first station whose Hitbox meets sphere and whose State lies
		/// within 15 of heading according to WrapAngleDifference. Returns -1 when no station
		/// qualifies.
		/// </summary>
		public short FindIntersectingZone(BoundingSphere sphere, float heading) {
			for (ushort i = 0; i < Stations.Count; i++) {
				ActorState station = Stations[i];
				if (station.Hitbox.Intersects(sphere)) if (GeometryUtil.WrapAngleDifference(heading, station.State, true) < 15) return (short)station.Health;
			}
			return -1;

		}

		/// <summary>
		/// IsPointShielded reads Rate as the walk heading and Lifetime as the walk length.
		/// </summary>
		public void AddFence(Vector3 position, float heading, float distance, float rate, float lifetime) {
			Emitter crossing = new Emitter();
			crossing.Position = GeometryUtil.MoveAlongHeading(position, heading, distance);
			crossing.Rate = rate;
			crossing.Lifetime = lifetime;
			Crossings.Add(crossing);
			return;

		}

		/// <summary>
		/// Stores a template for MoveLabel: Value offsets the heading, Version is the distance,
		/// Timeout offsets the heading used as Rate, and Retries is the lifetime.
		/// </summary>
		public void AddLabel(string key, float value, int version, float timeout, int retries) {
			ConfigEntry entry = new ConfigEntry();
			entry.Key = key;
			entry.Value = value;
			entry.Version = version;
			entry.Timeout = timeout;
			entry.Retries = retries;
			Tunnels.Add(entry);
			return;

		}

		/// <summary>
		/// Each entry with a matching key adds its own crossing, so duplicate keys add several
		/// crossings.
		/// </summary>
		public void MoveLabel(string key, Vector3 position, float heading) {
			foreach (ConfigEntry entry in Tunnels) {
				if (entry.Key == key) {
					AddFence(position, entry.Value + heading, (float)entry.Version, entry.Timeout + heading, (float)entry.Retries);
				}
			}
			return;

		}

		/// <summary>
		/// Each crossing or door is tried only when point lies within its length plus 10. The walk
		/// itself then decides. Doors use Offset as the start, Blend as the heading and Tracks as
		/// the length.
		/// </summary>
		public bool IsPointShielded(Vector3 point, float range) {

			if (Crossings != null) {
				for (int i = 0; i < Crossings.Count; i++) {
					if (Vector3.Distance(Crossings[i].Position, point) < Crossings[i].Lifetime + 10) {
						if (CanReachWithin(Crossings[i].Position, point, Crossings[i].Rate, Crossings[i].Lifetime)) return true;

					}
				}
			}

			foreach (AnimationClip door in Doors) {
				if (Vector3.Distance(door.Offset, point) < door.Tracks + 10) {
					if (CanReachWithin(door.Offset, point, door.Blend, door.Tracks)) return true;

				}
			}
			return false;
		}

		/// <summary>
		/// Steps from start along heading and uses up length: 95 per step while more than 100 away,
		/// 10 per step otherwise. Returns true once within 10. Example: target 150 straight ahead
		/// with length 120 steps to 55, 45, 35 and 25 away, then length runs out and it returns
		/// false. A length of zero or less returns false at once.
		/// </summary>
		public bool CanReachWithin(Vector3 start, Vector3 target, float heading, float length) {

			while (length > 0) {
				float distance = Vector3.Distance(start, target);
				if (distance < 1 * 10) return true;
				if (distance > 100) {
					length -= 9.5f * 10;
					start = GeometryUtil.MoveAlongHeading(start, heading, 9.5f * 10);
				} else {
					length -= 1 * 10;
					start = GeometryUtil.MoveAlongHeading(start, heading, 10);
				}
			}
			return false;
		}

		public void Initialize(TrafficRenderer scene, EntityQueries rig) {
			CurrentScene = scene;
			cameraRig = rig;
			return;

		}

		/// <summary>
		/// Appends Text1848 to left until left plus right, measured and scaled, reaches width, then
		/// appends right. This pushes right toward the far edge.
		/// </summary>
		private string PadText(string left, string right, float fontScale, float width) {

			while (LargeFont.MeasureString(left + right).X * fontScale < width) left += StringTable.Text1848();
			left += right;
			return left;

		}

		/// <summary>
		/// style chooses the offset, the width and which strings go on the left or right. The 3-5
		/// and 9-11 groups add a second padded row after Text343. A style not listed leaves text as
		/// Text48 and the offset as zero.
		/// </summary>
		public void AddTextLabel(ushort style, Vector3 position, float heading, string first, string second, string third, string fourth) {
			Vector3 offset = Vector3.Zero;
			float fontScale = 0.1f;
			float width = 40;
			string text = StringTable.Text48();
				switch (style) {
					case 0:
					case 6:
					case 14:
					case 18:
					offset = new Vector3(0.498f, 2.725f, -0.09f);
						text = PadText(first, second, fontScale, width);
						break;
					case 1:
					case 7:
					case 15:
					case 19:
					offset = new Vector3(0.56f, 2.725f, -0.09f);
						text = PadText(second, first, fontScale, width);
						break;
					case 2:
					case 8:
					case 16:
					case 20:
					width = 38;
						offset = new Vector3(0.498f, 2.725f, -0.09f);
						text = PadText(first, second, fontScale, width);
						break;
					case 3:
					case 9:
						offset = new Vector3(0.498f, 2.725f, -0.09f);
						text = PadText(first, second, fontScale, width);
					text += StringTable.Text343();
						text += PadText(third, fourth, fontScale, width);
						break;
					case 4:
					case 10:
						offset = new Vector3(0.56f, 2.725f, -0.09f);
						text = PadText(second, first, fontScale, width);
					text += StringTable.Text343();
						text += PadText(fourth, third, fontScale, width);
						break;
					case 5:
					case 11:
						offset = new Vector3(0.498f, 2.725f, -0.09f);
						width = 38;
						text = PadText(first, second, fontScale, width);
					text += StringTable.Text343();
						text += PadText(third, fourth, fontScale, width);
						break;
					case 12:
					case 13:
						text = first;
						offset = new Vector3(0, 2.647f, -0.09f);
						// The expression reduces to the scaled measured width. Example: a measured
						// 200 at scale 0.1 gives 20, half of that is 10, and X grows by 0.25.
						float textWidth = 38 - (38 - (LargeFont.MeasureString(text).X * fontScale));
						float halfWidth = (textWidth / 2);
						offset.X += (0.025f * halfWidth);
						break;
					case 17:
						width = 36;
						fontScale = 0.08f;
						text = string.Format(StringTable.Text2392(), first, second, third, fourth);
						offset = new Vector3(0f, 0.75f, -0.09f);
						float boardWidth = width - (width - (LargeFont.MeasureString(text).X * fontScale));
						float halfBoard = boardWidth / 2;
						offset.X += (0.025f * halfBoard);
						break;
				}

			// Styles 6-11 use layer 0, styles 12-17 use layer 2, and all others use layer 7.
			ushort layer = 7;
			if (style >= 6 && style <= 11) {
				layer = 0;
			} else if (style >= 12 && style <= 17) {
				layer = 2;
			}

			offset *= SimConstants.InchesPerMeter;

			// Z moves the label forward along heading and X moves it sideways at heading+90. Y is
			// added to the terrain height under the original position.
			Vector3 labelPosition = GeometryUtil.MoveAlongHeading(position, heading, offset.Z);
			labelPosition = GeometryUtil.MoveAlongHeading(labelPosition, heading + 90, offset.X);
			labelPosition.Y += Terrain.GetHeightAt(position, true);
			labelPosition.Y += offset.Y;
			AddFloatingText(text, layer, labelPosition, Vector3.Zero, heading, fontScale, 500, 2, false);
			return;
		}

		/// <summary>
		/// Reads dataBuffer line by line and splits each line on '/'. A first field equal to
		/// Text2393 or Text2394 starts a section. Inside a section, lines whose first field is
		/// Text48 or one of those markers each become a point, including the marker line. Any other
		/// first field ends the section. Returns null when no points were found.
		/// </summary>
		public Vector3[] ParseTrackPoints() {

			string data = dataBuffer.ToString();
			string[] parts;

			bool inSection = false;

			List<Vector3> points = new List<Vector3>();

			using (StringReader reader = new StringReader(data)) {

				string line;

				while ((line = reader.ReadLine()) != null) {
					if (line != StringTable.Text48()) {
						line = line.Trim();
						parts = line.Split('/');
						if (parts[0] == StringTable.Text2393() || parts[0] == StringTable.Text2394()) inSection = true;

						if (inSection) {

							if (parts[0] != StringTable.Text48() && parts[0] != StringTable.Text2393() && parts[0] != StringTable.Text2394()) {
								inSection = false;
							} else {
								// X comes from field 1 and Z from field 2. Y comes from field 4
								// when the line has more than four fields, otherwise it is 0, and
								// the terrain height is added afterwards. Convert.ToSingle uses
								// the current culture and throws on text it cannot parse.
								Vector3 point = new Vector3(Convert.ToSingle(parts[1]), parts.Length > 4 ? Convert.ToSingle(parts[4]) : 0, Convert.ToSingle(parts[2]));
								point.Y += Terrain.GetHeightAt(point, false);
								points.Add(point);
							}
						}
					}
				}
			}
			if (points.Count > 0) return points.ToArray(); else return null;
		}
	}
}
