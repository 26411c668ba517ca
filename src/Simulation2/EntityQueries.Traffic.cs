/*
 * Provides traffic queries and updates over the shared state of EntityQueries: sensors in lanes,
 * junction nodes and segments, vehicle records in trains, zones, sound channels, and timetable
 * rows in lights2. LoadTrackRecord fills lanes and crossings from text, and LoadTimetable fills
 * lights2. The route helpers then look rows up by Title and Description and read the per-hour
 * Stops, Routes and Weekdays arrays at the hour of context.Clock.cas. TryDispatchRoute,
 * SpawnMissingVehicles and ChooseBestRoute weigh those values against counts of matching trains
 * entries and call FillGaps or EnsureVisibleStop. Entries with Kind -1 act as pending vehicles:
 * AddSpawner appends them, RegisterVehicle fills the first one and ActivateVehicle routes it,
 * while the nested classes carry captured values for LINQ and List predicates.
 */
namespace Simulation2
{
	internal partial class EntityQueries
	{
		/// <summary>
		/// Looks for a lanes entry to switch to, searching the node in currentStop and then the one
		/// GetNextNode returns from it, two nodes in all. A candidate must differ from
		/// currentIndex, have Category equal to the node and Type 3, and its node position (from
		/// GetNodePosition with its Threshold) must be closer than 1000 units to position. The
		/// first candidate found decides: its index is returned unless TraceSignalAhead gives 4.
		/// With no candidate, or on aspect 4, currentIndex comes back unchanged.
		/// </summary>
		public int FindNearbyTrackNode(Microsoft.Xna.Framework.Vector3 position, string owner, string name, int currentIndex)
		{
			int remaining = 2;
			int node = this.currentStop;
			while (remaining > 0)
			{
				for (int i = 0; i < this.lanes.Count; i++)
				{
					// The Pattern test accepts a sensor when its Pattern contains owner, the
					// Text249 entry and name joined in that order, when it equals the Text48
					// entry, or when it lacks the Text249 entry entirely. A Pattern that contains
					// the Text249 entry but not this owner and name, and is not the Text48 entry,
					// is rejected.
					if (currentIndex != i && this.lanes[i].Category == node && this.lanes[i].Type == 3 && Microsoft.Xna.Framework.Vector3.Distance(position, this.GetNodePosition(node, this.lanes[i].Threshold)) < 1000f && (this.lanes[i].Pattern.Contains(owner + Resources.StringTable.Text249() + name) || this.lanes[i].Pattern == Resources.StringTable.Text48() || !this.lanes[i].Pattern.Contains(Resources.StringTable.Text249())))
					{
						int aspect = this.TraceSignalAhead(this.lanes[i].Layer, node, -1, position);
						// Aspect 4 ends the search at once with currentIndex; later sensors on
						// this node or the next are not tried.
						if (aspect == 4)
						{
							return currentIndex;
						}
						return i;
					}
				}
				// Moves on to the following node; remaining starts at 2, so at most the current
				// node and one next node are scanned.
				node = this.GetNextNode(node);
				remaining--;
			}
			return currentIndex;
		}

		/// <summary>
		/// Hands the same two models from loadedModels, by reference, to DrawModels on every
		/// junction node in array order.
		/// </summary>
		public void UpdateJunctionMeters()
		{
			for (int i = 0; i < this.junctionNodes.Length; i++)
			{
				this.junctionNodes[i].DrawModels(ref this.loadedModels[Resources.StringTable.Text3179()].Model, ref this.loadedModels[Resources.StringTable.Text3181()].Model);
			}
		}

		/// <summary>
		/// Sets a junction's alignment and the matching sensor's Layer. AlignLeft and AlignRight
		/// mark the segment of the junction's Group as Locked and use layer 0; any other alignment
		/// uses layer 2 and leaves Locked as it was. Only the first lanes entry of Type 1 whose
		/// Fallback equals node is updated; if there is none, only the junction state changes.
		/// SetState runs last, after the lock and the layer are written.
		/// </summary>
		private void SetJunctionSignal(int node, Alignment alignment)
		{
			int layer = 2;
			if (alignment == Alignment.AlignLeft || alignment == Alignment.AlignRight)
			{
				this.segments[this.junctionNodes[node].Group].Locked = true;
				layer = 0;
			}
			for (int i = 0; i < this.lanes.Count; i++)
			{
				if (this.lanes[i].Type == 1 && this.lanes[i].Fallback == node)
				{
					this.lanes[i].Layer = layer;
					break;
				}
			}
			this.junctionNodes[node].SetState(alignment);
		}

		/// <summary>
		/// Returns the distance from the junction position to the Bounds centre of the first trains
		/// entry, in list order, whose Kind equals the Count of the junction's segment; it is not a
		/// minimum over all vehicles. When no entry matches, 5000 is returned, so a caller
		/// comparing against a smaller threshold sees no vehicle.
		/// </summary>
		private float DistanceToNearestVehicle(int node)
		{
			for (int i = 0; i < this.trains.Count; i++)
			{
				if (this.trains[i].Kind == this.segments[this.junctionNodes[node].Group].Count)
				{
					return Microsoft.Xna.Framework.Vector3.Distance(this.junctionNodes[node].GetPosition(), this.trains[i].Bounds.Center);
				}
			}
			return 5000f;
		}

		/// <summary>
		/// Turns one split text record into a lanes entry, a crossing trigger or a focus point. The
		/// fields are [1] type, [2] value, [3] x and [4] z, plus optional [5] pattern and [6]
		/// extra, which both default to the Text48 entry; fields[0] is not read. Convert throws on
		/// text that is not numeric or is out of range for the target type, such as a negative x in
		/// the unsigned 16-bit field, so a malformed record aborts the load.
		/// </summary>
		private void LoadTrackRecord(string[] fields)
		{
			int type = System.Convert.ToUInt16(fields[1]);
			// Only type 0 scales its value: the value is read as a 16-bit integer, multiplied by
			// SimConstants.SpeedUnitsPerKmh and truncated toward zero. Every other type keeps the
			// raw 16-bit value.
			int value = (type == 0) ? ((int)((float)System.Convert.ToInt16(fields[2]) * SimConstants.SpeedUnitsPerKmh)) : System.Convert.ToInt16(fields[2]);
			int x = (int)System.Convert.ToUInt16(fields[3]);
			float z = System.Convert.ToSingle(fields[4]);
			string pattern = (fields.Length >= 6) ? fields[5] : Resources.StringTable.Text48();
			string extra = (fields.Length >= 7) ? fields[6] : Resources.StringTable.Text48();
			// Type 6 needs at least four ':'-separated parts in extra: [0] the name suffix for the
			// map and the event, [1] and [2] flags compared with the Text94 entry, and [3] the
			// range as a 16-bit integer. Fewer parts throw IndexOutOfRangeException.
			if (type == 6)
			{
				string[] parts = extra.Split(new char[]
				{
					':'
				});
				this.LoadMap(Resources.StringTable.Text3249() + parts[0], Resources.StringTable.Text3250() + parts[0]);
				Trigger trigger = new Trigger();
				trigger.Armed = parts[1] == Resources.StringTable.Text94();
				trigger.Triggered = parts[2] == Resources.StringTable.Text94();
				trigger.EventName = Resources.StringTable.Text3249() + parts[0];
				// z goes into the Y component here, and the terrain height sampled at that anchor
				// is then added to Y.
				trigger.Anchor = new Microsoft.Xna.Framework.Vector3((float)x, z, 0f);
				trigger.Anchor.Y += this.heightMap.GetHeightAt(trigger.Anchor, true);
				trigger.Range = System.Convert.ToInt16(parts[3]);
				// Spread is set only for the three listed event names: 88 or 106 when Armed, and 0
				// when not. Other names keep whatever Spread a new Trigger starts with.
				if (trigger.EventName == Resources.StringTable.Text3198())
				{
					trigger.Spread = (trigger.Armed ? 88f : 0f);
				}
				else
				{
					if (trigger.EventName == Resources.StringTable.Text3199())
					{
						trigger.Spread = (trigger.Armed ? 106f : 0f);
					}
					else
					{
						if (trigger.EventName == Resources.StringTable.Text3200())
						{
							trigger.Spread = (trigger.Armed ? 106f : 0f);
						}
					}
				}
				// value becomes the new trigger's index before it is added. For example, with two
				// crossings already loaded it is 2, so the sensor created below refers to this
				// trigger.
				value = this.crossings.Count;
				this.crossings.Add(trigger);
			}
			else
			{
				// Type 8 with value 1 or 2 only records a focus point (x, z) and adds no sensor.
				if (type == 8 && value == 1)
				{
					this.focusStartNode = new Microsoft.Xna.Framework.Vector2((float)x, z);
				}
				else
				{
					if (type == 8 && value == 2)
					{
						this.focusEndNode = new Microsoft.Xna.Framework.Vector2((float)x, z);
					}
				}
			}
			// A sensor is added for every type except 8, and for type 8 only when value is 0; type
			// 8 with value 3 or more produces nothing.
			if ((type == 8 && value == 0) || type != 8)
			{
				this.lanes.Add(new Sensor(type, value, x, z, pattern, -1));
			}
		}

		/// <summary>
		/// Empties one slot of a control link: Tags gets -1, Links gets -2 and Notes gets the
		/// Text3109 entry, which is also what GetTrackLabel returns for unknown codes. A -2 in
		/// Links is the empty-slot mark that the branches below test. Level 0 links also reset the
		/// slot's Label and set the car model entity at Indices[slot] to state 0. idleTime is
		/// zeroed first on every call.
		/// </summary>
		private void ResetSignalGroup(int link, int slot)
		{
			this.idleTime = 0f;
			this.controlLinks[link].Tags[slot] = -1;
			this.controlLinks[link].Links[slot] = -2;
			this.controlLinks[link].Notes[slot] = Resources.StringTable.Text3109();
			if (this.controlLinks[link].Level == 0)
			{
				this.controlLinks[link].Labels[slot] = Resources.StringTable.Text3109();
				this.carModel.SetEntityState(this.controlLinks[link].Indices[slot], 0, 0);
			}
			// Slot 0 also clears Title. For a three-slot link that is Enabled with slot 2 already
			// empty, it disables the link, and when slot 1 is empty too and Level is 0 it resets
			// the entity for slot 1. The slot 1 and slot 2 branches read Links[2] and Links[1]
			// without a length check, so they expect a link with three slots.
			if (slot == 0)
			{
				this.controlLinks[link].Title = Resources.StringTable.Text3109();
				if (this.controlLinks[link].Links.Length == 3 && this.controlLinks[link].Enabled && this.controlLinks[link].Links[2] == -2)
				{
					this.controlLinks[link].Enabled = false;
					if (this.controlLinks[link].Links[1] == -2 && this.controlLinks[link].Level == 0)
					{
						this.carModel.SetEntityState(this.controlLinks[link].Indices[1], 0, 0);
					}
				}
			}
			else
			{
				if (slot == 1)
				{
					if (this.controlLinks[link].Links[2] == -2)
					{
						this.carModel.SetEntityState(this.controlLinks[link].Indices[2], 0, 0);
					}
				}
				else
				{
					// Slot 2 resets the slot 1 entity only when slot 1 is empty and the link is
					// disabled; unlike slot 0, this branch does not check Level.
					if (slot == 2 && this.controlLinks[link].Links[1] == -2 && !this.controlLinks[link].Enabled)
					{
						this.carModel.SetEntityState(this.controlLinks[link].Indices[1], 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Maps the codes 10, 20, 30, 40, 50 and 60 to one of two families of labels, chosen by
		/// alternate. Any other code, such as 15 or 0, falls through to the Text3109 entry in
		/// either family.
		/// </summary>
		private string GetTrackLabel(int code, bool alternate = false)
		{
			if (alternate)
			{
				switch (code)
				{
				case 10:
					return Resources.StringTable.Text3251();
				case 20:
					return Resources.StringTable.Text3117();
				case 30:
					return Resources.StringTable.Text3119();
				case 40:
					return Resources.StringTable.Text3121();
				case 50:
					return Resources.StringTable.Text3123();
				case 60:
					return Resources.StringTable.Text3125();
				}
			}
			else
			{
				switch (code)
				{
				case 10:
					return Resources.StringTable.Text3252();
				case 20:
					return Resources.StringTable.Text3127();
				case 30:
					return Resources.StringTable.Text3129();
				case 40:
					return Resources.StringTable.Text3131();
				case 50:
					return Resources.StringTable.Text3133();
				case 60:
					return Resources.StringTable.Text3135();
				}
			}
			return Resources.StringTable.Text3109();
		}

		/// <summary>
		/// Sets result to false when the name of platforms[controlLinks[link].Group] equals one of
		/// the four listed entries, and to true otherwise. Mode 0 then returns true only for the
		/// listed names, mode 1 returns true only for unlisted names, and any other mode returns
		/// true. For example, a listed name gives result false, so mode 0 returns true and mode 1
		/// returns false.
		/// </summary>
		private bool ShouldHoldSignal(int link, int mode)
		{
			bool result = true;
			string name = this.platforms[this.controlLinks[link].Group].Name;
			if (name == Resources.StringTable.GetString563() || name == Resources.StringTable.Text1259() || name == Resources.StringTable.Text1261() || name == Resources.StringTable.Text3253())
			{
				result = false;
			}
			if ((mode == 0 && result) || (mode == 1 && !result))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Mode 0 uses a four-name list and distance; any other mode uses a three-name list without
		/// Text1265 and ignores distance. In mode 0 a negative distance returns the Text48 entry
		/// before active is checked. When active, mode 0 returns Text2622 for names outside the
		/// list and Text182 for names inside it; when inactive, it returns Text2631. Other modes
		/// treat active the same way with the shorter list, while inactive swaps the two results:
		/// Text182 outside the list and Text2622 inside.
		/// </summary>
		private string ChooseStatusLabel(string name, bool active, float distance, int mode = 0)
		{
			if (mode == 0)
			{
				if (distance < 0f)
				{
					return Resources.StringTable.Text48();
				}
				if (active)
				{
					if (name != Resources.StringTable.GetString563() && name != Resources.StringTable.Text1259() && name != Resources.StringTable.Text1262() && name != Resources.StringTable.Text1265())
					{
						return Resources.StringTable.Text2622();
					}
					return Resources.StringTable.Text182();
				}
				else
				{
					return Resources.StringTable.Text2631();
				}
			}
			else
			{
				if (active)
				{
					if (name != Resources.StringTable.GetString563() && name != Resources.StringTable.Text1259() && name != Resources.StringTable.Text1262())
					{
						return Resources.StringTable.Text2622();
					}
					return Resources.StringTable.Text182();
				}
				else
				{
					if (name != Resources.StringTable.GetString563() && name != Resources.StringTable.Text1259() && name != Resources.StringTable.Text1262())
					{
						return Resources.StringTable.Text182();
					}
					return Resources.StringTable.Text2622();
				}
			}
		}

		/// <summary>
		/// Stores the caller's array reference in collisionVehicles, then rebuilds collisionList
		/// from scratch and returns it as a new array, so earlier results stay unchanged. Each
		/// trains entry with Kind above -1 whose heights[Team] is open adds at most one element.
		/// That element is built from the entry's HitBounds centre, the Tangent.Y of the first
		/// Closed zone whose Parent equals its Kind, and its Weight. Pending entries with Kind -1,
		/// and entries with no such zone, add nothing.
		/// </summary>
		public JalnoNex.KolizeDoprava[] UpdateCollisions(JalnoNex.KolizeDoprava[] collisions)
		{
			this.collisionVehicles = collisions;
			this.collisionList.Clear();
			for (int i = 0; i < this.trains.Count; i++)
			{
				if (this.trains[i].Kind > -1 && this.heights[this.trains[i].Team].IsOpen)
				{
					for (int j = 0; j < this.zones.Count; j++)
					{
						if (this.zones[j].Parent == this.trains[i].Kind && this.zones[j].Closed)
						{
							this.collisionList.Add(new JalnoNex.KolizeDoprava(this.trains[i].HitBounds.Center, this.zones[j].Tangent.Y, this.trains[i].Weight));
							break;
						}
					}
				}
			}
			return this.collisionList.ToArray();
		}

		/// <summary>
		/// Decides for one owner/name route whether a vehicle is surplus. SpawnMissingVehicles runs
		/// first, so the counts below include any gaps it filled. Enumerable.First throws
		/// InvalidOperationException when lights2 has no row whose Title and Description equal
		/// owner and name exactly.
		/// </summary>
		private bool TryDispatchRoute(string owner, string name, System.DateTime time)
		{
			OwnerNameFilter filter = new OwnerNameFilter();
			filter.OwnerName = owner;
			filter.EntityName = name;
			filter.Queries = this;
			this.SpawnMissingVehicles(filter.OwnerName);
			// surplus is the route's wait time minus the live matching vehicles minus 1. For
			// example, a wait of 3.5 with two vehicles gives 0.5, so a stop is ensured; with four
			// vehicles it gives -1.5.
			double surplus = this.GetRouteWaitTime(filter.OwnerName, filter.EntityName) - (double)System.Linq.Enumerable.Count<EntityRecord>(this.trains, new System.Func<EntityRecord, bool>(filter.MatchesOwnerEntity)) - 1.0;
			// hourly is the Weekdays count for the current clock hour minus the live matching
			// vehicles last seen in that same date and hour. A target of 2 with 3 such vehicles
			// gives -1.
			int hourly = System.Linq.Enumerable.First<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesRecord)).Weekdays[this.context.Clock.cas.Hour] - System.Linq.Enumerable.Count<EntityRecord>(this.trains, new System.Func<EntityRecord, bool>(filter.IsStaleOwnerEntity));
			// hourEnded holds when time falls in a different hour from the clock and Routes has no
			// usable minute for time's hour.
			bool hourEnded = time.Hour != this.context.Clock.cas.Hour && this.GetStopTimeAtHour(filter.OwnerName, filter.EntityName, time.Hour) < 0;
			if (surplus > 0.0)
			{
				// The row is looked up by normalized Description, so a route and its counterpart
				// code match each other. If there is no such row, nothing is ensured and false is
				// returned.
				Timetable timetable = System.Linq.Enumerable.FirstOrDefault<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesRecordByKey));
				if (timetable == null)
				{
					return false;
				}
				int lastStart = timetable.Starts.Length - 1;
				// start is the clock moved back by Interval minutes with its seconds removed. For
				// example, 10:15:42 with Interval 12 gives 10:03:00; sub-second parts are kept.
				System.DateTime start = this.context.Clock.cas.AddMinutes((double)(-(double)timetable.Interval)).AddSeconds((double)(-(double)this.context.Clock.cas.Second));
				// Both index arguments are the last Starts index; an empty Starts gives -1.
				this.EnsureVisibleStop(filter.OwnerName, EntityQueries.NormalizeCode(filter.EntityName), lastStart, lastStart, start);
			}
			else
			{
				// Returns true when surplus and hourly are both negative, or when hourEnded; a
				// surplus of exactly 0 still returns true if hourEnded. The non-short-circuit |
				// evaluates both sides, which has no side effects here.
				if ((surplus < 0.0 && hourly < 0) | hourEnded)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Acts only when the live vehicles owned by category outnumber the category's rows that
		/// have a positive Weekdays count at the current hour. It then calls FillGaps for each row
		/// of the category that has a positive wait time and no vehicle with its exact Title and
		/// Description. That match counts deleted records too, so a route whose only records are
		/// deleted is not refilled here.
		/// </summary>
		private void SpawnMissingVehicles(string category)
		{
			OwnerCategoryFilter filter = new OwnerCategoryFilter();
			filter.Category = category;
			filter.Queries = this;
			if (System.Linq.Enumerable.Count<EntityRecord>(this.trains, new System.Func<EntityRecord, bool>(filter.MatchesOwnerCategory)) > System.Linq.Enumerable.Count<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesHourlyRecord)))
			{
				// ToList takes a copy first, so the loop iterates a snapshot rather than lights2
				// itself while FillGaps runs.
				System.Collections.Generic.List<Timetable> list = System.Linq.Enumerable.ToList<Timetable>(System.Linq.Enumerable.Where<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesCategoryRecord)));
				foreach (Timetable current in list)
				{
					PairFilter ownerFilter = new PairFilter();
					ownerFilter.Record = current;
					int count = System.Linq.Enumerable.Count<EntityRecord>(this.trains, new System.Func<EntityRecord, bool>(ownerFilter.MatchesRecordAndName));
					double wait = this.GetRouteWaitTime(ownerFilter.Record.Title, ownerFilter.Record.Description);
					if (count == 0 && wait > 0.0)
					{
						this.FillGaps(ownerFilter.Record.Title, ownerFilter.Record.Description, this.GetDefaultStopTime(ownerFilter.Record.Title, ownerFilter.Record.Description));
					}
				}
			}
		}

		/// <summary>
		/// Maps a code to its paired code. Four pairs swap both ways (2059/2060, 2061/466,
		/// 2062/2063, 2064/2065), eight further entries (2066 to 2073) map one way onto a member of
		/// those pairs, and any other string comes back unchanged. Because the swaps reverse,
		/// applying the mapping twice to a swapped code returns the original. MatchesRecordByKey
		/// normalizes both sides, so 2066 and 2059 both become 2060 and count as equal.
		/// </summary>
		private static string NormalizeCode(string code)
		{
			// key keeps the input for every comparison, because code is reassigned. The else-if
			// chain stops after the first hit, so at most one mapping applies.
			string key = code;
			if (key == Resources.StringTable.Text2059())
			{
				code = Resources.StringTable.Text2060();
			}
			else if (key == Resources.StringTable.Text2060())
			{
				code = Resources.StringTable.Text2059();
			}
			else if (key == Resources.StringTable.Text2061())
			{
				code = Resources.StringTable.GetString466();
			}
			else if (key == Resources.StringTable.GetString466())
			{
				code = Resources.StringTable.Text2061();
			}
			else if (key == Resources.StringTable.Text2062())
			{
				code = Resources.StringTable.Text2063();
			}
			else if (key == Resources.StringTable.Text2063())
			{
				code = Resources.StringTable.Text2062();
			}
			else if (key == Resources.StringTable.Text2064())
			{
				code = Resources.StringTable.Text2065();
			}
			else if (key == Resources.StringTable.Text2065())
			{
				code = Resources.StringTable.Text2064();
			}
			else if (key == Resources.StringTable.Text2066())
			{
				code = Resources.StringTable.Text2060();
			}
			else if (key == Resources.StringTable.Text2067())
			{
				code = Resources.StringTable.Text2059();
			}
			else if (key == Resources.StringTable.Text2068())
			{
				code = Resources.StringTable.GetString466();
			}
			else if (key == Resources.StringTable.Text2069())
			{
				code = Resources.StringTable.Text2061();
			}
			else if (key == Resources.StringTable.Text2070())
			{
				code = Resources.StringTable.Text2063();
			}
			else if (key == Resources.StringTable.Text2071())
			{
				code = Resources.StringTable.Text2062();
			}
			else if (key == Resources.StringTable.Text2072())
			{
				code = Resources.StringTable.Text2065();
			}
			else if (key == Resources.StringTable.Text2073())
			{
				code = Resources.StringTable.Text2064();
			}
			return code;
		}

		/// <summary>
		/// Moves each vehicle's Distance between 0 and Angle like a gauge, at Mass per second
		/// scaled by deltaTime. Undamaged leaders with Priority 0 or 1 fill while below Angle, and
		/// IsBlocked is set once Distance reaches Angle. Leaders with other Priority values do not
		/// fill but can still set IsBlocked. All other vehicles drain while above 0 and clear
		/// IsBlocked once at or below 0, so IsBlocked changes only at the two ends. Steps are not
		/// clamped, so Distance can pass Angle or drop below 0 by up to one step.
		/// </summary>
		public void UpdateGaugeLevels()
		{
			for (ushort i = 0; (int)i < this.vehicles.Count; i += 1)
			{
				if (this.vehicles[(int)i].IsLeader && !this.vehicles[(int)i].IsDamaged)
				{
					if (this.vehicles[(int)i].Priority == 0)
					{
						if (this.vehicles[(int)i].Distance < this.vehicles[(int)i].Angle)
						{
							this.vehicles[(int)i].Distance += this.vehicles[(int)i].Mass * this.deltaTime;
						}
					}
					else
					{
						if (this.vehicles[(int)i].Priority == 1 && this.vehicles[(int)i].Distance < this.vehicles[(int)i].Angle)
						{
							this.vehicles[(int)i].Distance += this.vehicles[(int)i].Mass * this.deltaTime;
						}
					}
					if (this.vehicles[(int)i].Distance >= this.vehicles[(int)i].Angle)
					{
						this.vehicles[(int)i].IsBlocked = true;
					}
				}
				else
				{
					if (this.vehicles[(int)i].Priority == 0)
					{
						if (this.vehicles[(int)i].Distance > 0f)
						{
							this.vehicles[(int)i].Distance -= this.vehicles[(int)i].Mass * this.deltaTime;
						}
					}
					else
					{
						// Priority 1 drains more slowly while Distance is between 0 and 10, at
						// Mass minus 5. With Mass 8 and deltaTime 0.5 it drops 1.5 per call there
						// instead of 4. Priority values other than 0 and 1 do not drain at all.
						if (this.vehicles[(int)i].Priority == 1)
						{
							if (this.vehicles[(int)i].Distance < 10f && this.vehicles[(int)i].Distance > 0f)
							{
								this.vehicles[(int)i].Distance -= (this.vehicles[(int)i].Mass - 5f) * this.deltaTime;
							}
							else
							{
								if (this.vehicles[(int)i].Distance > 0f)
								{
									this.vehicles[(int)i].Distance -= this.vehicles[(int)i].Mass * this.deltaTime;
								}
							}
						}
					}
					if (this.vehicles[(int)i].Distance <= 0f)
					{
						this.vehicles[(int)i].IsBlocked = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns an acceleration change from a vehicle's speed, the gap to a leading vehicle and
		/// the speed limit. A base value comes from speedLimit minus speed: above 110 gives the
		/// full acceleration, above 11 gives two thirds of it, below -110 gives -35, below -11
		/// gives -15, and anything else gives 0. A positive distanceAhead means a leader exists;
		/// the distance band and the closing speed (speed minus leadSpeed) then replace the base,
		/// except where a band leaves it alone.
		/// </summary>
		private float ComputeSpeedAdjustment(float distanceAhead, float speed, float leadSpeed, float speedLimit, int acceleration)
		{
			float adjustment = 0f;
			float limitGap = speedLimit - speed;
			if (limitGap > 110f)
			{
				adjustment = (float)acceleration;
			}
			else
			{
				if (limitGap > 11f)
				{
					adjustment = (float)acceleration / 1.5f;
				}
				else
				{
					if (limitGap < -110f)
					{
						adjustment = -35f;
					}
					else
					{
						if (limitGap < -11f)
						{
							adjustment = -15f;
						}
						else
						{
							adjustment = 0f;
						}
					}
				}
			}
			// Bands by distance: under 100 always brakes (-100, -70 or -30); under 280 gives -70,
			// -50, -30 or 0; under 1100 gives -50, -20, 0 or +5; under 1500 gives -50 or 0 for
			// large gaps and keeps the base otherwise. Under 4000 and under 5000 only very large
			// gaps brake, and 5000 or more keeps the base. Example: limit 300, speed 150, lead 20,
			// distance 200, acceleration 30 gives a base of 30; the gap of 130 in the 100 to 280
			// band gives -50, and the later rules leave -50.
			if (distanceAhead > 0f)
			{
				float speedGap = speed - leadSpeed;
				if (distanceAhead < 100f)
				{
					if (distanceAhead == 1f)
					{
						adjustment = -200f;
					}
					if (speedGap > 110f)
					{
						adjustment = -100f;
					}
					else
					{
						if (speedGap > 44f)
						{
							adjustment = -70f;
						}
						else
						{
							adjustment = -30f;
						}
					}
				}
				else
				{
					if (distanceAhead < 280f)
					{
						if (speedGap > 220f)
						{
							adjustment = -70f;
						}
						else
						{
							if (speedGap > 110f)
							{
								adjustment = -50f;
							}
							else
							{
								if (speedGap > 55f)
								{
									adjustment = -30f;
								}
								else
								{
									adjustment = 0f;
								}
							}
						}
					}
					else
					{
						if (distanceAhead < 1100f)
						{
							if (speedGap > 165f)
							{
								adjustment = -50f;
							}
							else
							{
								if (speedGap > 110f)
								{
									adjustment = -20f;
								}
								else
								{
									if (speedGap > 55f)
									{
										adjustment = 0f;
									}
									else
									{
										adjustment = 5f;
									}
								}
							}
						}
						else
						{
							if (distanceAhead < 1500f)
							{
								if (speedGap > 330f)
								{
									adjustment = -50f;
								}
								else
								{
									if (speedGap > 110f)
									{
										adjustment = 0f;
									}
								}
							}
							else
							{
								if (distanceAhead < 4000f)
								{
									if (speedGap > 385f)
									{
										adjustment = -50f;
									}
								}
								else
								{
									if (distanceAhead < 5000f && speedGap > 550f)
									{
										adjustment = -30f;
									}
								}
							}
						}
					}
				}
				// A leader closer than 20 with speed above 55 overrides every band result with
				// -150.
				if (distanceAhead < 20f && speed > 55f)
				{
					adjustment = -150f;
				}
			}
			// These final adjustments apply with or without a leader. Beyond 80 units, below speed
			// 110, and with exactly 0 so far, the result becomes 20. Otherwise, between 400 and
			// 1001 units and below speed 165, it becomes 10 and replaces even a braking value,
			// e.g. -20 at distance 500, speed 150 and gap 120.
			if (distanceAhead > 80f && speed < 110f && adjustment == 0f)
			{
				adjustment = 20f;
			}
			else
			{
				if (distanceAhead > 400f && distanceAhead < 1001f && speed < 165f)
				{
					adjustment = 10f;
				}
			}
			return adjustment;
		}

		/// <summary>
		/// Returns the Weight of the first trains entry whose Kind equals kind, or 0 when there is
		/// none. foundIndex keeps the match index, or -1, for later use, and IsVehicleStopped
		/// overwrites it the same way.
		/// </summary>
		private float GetVehicleSpeed(int kind)
		{
			KindFilter filter = new KindFilter();
			filter.Value = kind;
			this.foundIndex = this.trains.FindIndex(new System.Predicate<EntityRecord>(filter.MatchesValue));
			if (this.foundIndex > -1)
			{
				return this.trains[this.foundIndex].Weight;
			}
			return 0f;
		}

		/// <summary>
		/// Returns IsVisible of the first trains entry with this Kind, or false when there is none;
		/// like GetVehicleSpeed, it leaves the index in foundIndex.
		/// </summary>
		private bool IsVehicleStopped(int kind)
		{
			KindFilter filter = new KindFilter();
			filter.Value = kind;
			this.foundIndex = this.trains.FindIndex(new System.Predicate<EntityRecord>(filter.MatchesValue));
			if (this.foundIndex > -1)
			{
				return this.trains[this.foundIndex].IsVisible;
			}
			return false;
		}

		/// <summary>
		/// Adds one pending zone and one pending vehicle record at position. Index and Parent -1 on
		/// the zone, and Kind -1 on the record, are the marks that RegisterVehicle and
		/// ActivateVehicle look for, so their next calls use the earliest pending entries. Both
		/// bounding spheres start with radius 20 at position, and LastSeen is the clock's current
		/// time.
		/// </summary>
		public void AddSpawner(string owner, string name, Microsoft.Xna.Framework.Vector3 position, int repeats, string category)
		{
			Zone zone = new Zone();
			zone.Index = -1;
			zone.Parent = -1;
			zone.Yaw = 0f;
			zone.Repeats = repeats;
			zone.Left = 0f;
			zone.Origin = position;
			zone.Closed = true;
			this.zones.Add(zone);
			EntityRecord record = new EntityRecord();
			record.Category = category;
			record.Priority = -1;
			record.Kind = -1;
			record.Owner = owner;
			record.Name = name;
			record.LastSeen = this.clock.CurrentTime;
			record.IsVerified = true;
			record.Position = position;
			record.Weight = 0f;
			record.Bounds = new Microsoft.Xna.Framework.BoundingSphere(position, 20f);
			record.HitBounds = new Microsoft.Xna.Framework.BoundingSphere(position, 20f);
			this.trains.Add(record);
		}

		/// <summary>
		/// Maps a signal code to an aspect: 4 gives 3; 5, 17 and 19 give 1; 18 and 21 give 0; 20
		/// gives 2; any other code gives -1.
		/// </summary>
		private int MapSignalAspect(int code)
		{
			switch (code)
			{
			case 4:
				return 3;
			case 5:
				return 1;
			case 17:
				return 1;
			case 18:
				return 0;
			case 19:
				return 1;
			case 20:
				return 2;
			case 21:
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Takes a reported vehicle state, and currentStop becomes slot, which FindNearbyTrackNode
		/// starts from. activeAmbient and hornSoundIndex are reset to -1 on each call and then
		/// chosen from heights[slot]: ToId when weight exceeds 250, and FromId when weight exceeds
		/// 440 or FromId is 2. The chosen horn channel's volume and pitch then move toward targets
		/// derived from weight, one step per call scaled by deltaTime.
		/// </summary>
		public void RegisterVehicle(int slot, int team, float rotation, float speed, float weight, bool visible, int rank, Microsoft.Xna.Framework.Vector3 position, string owner, string name, System.DateTime lastSeen, System.DateTime[] history, int level, bool unverified, Microsoft.Xna.Framework.Vector3 boundsCenter, Microsoft.Xna.Framework.Vector3 hitCenter)
		{
			this.currentStop = slot;
			this.activeAmbient = -1;
			this.hornSoundIndex = -1;
			if (this.heights[slot].ToId > -1 && weight > 250f)
			{
				this.activeAmbient = this.heights[slot].ToId;
			}
			if (this.heights[slot].FromId > -1 && (weight > 440f || this.heights[slot].FromId == 2))
			{
				this.hornSoundIndex = this.heights[slot].FromId;
			}
			if (this.hornSoundIndex > -1)
			{
				float volume = 0f;
				float pitch = 0f;
				// For channel 2 the volume target is weight/440, and the pitch target is
				// 440/weight minus 1.5, clamped to ±0.15. Weight 220 gives volume 0.5 and a pitch
				// of 0.5 clamped to 0.15; weight 440 gives 1 and -0.15. Pitch rises at 0.1 per
				// second but falls at 0.3 per second.
				if (this.hornSoundIndex == 2)
				{
					volume = weight / 440f;
					pitch = 440f / weight - 1.5f;
					pitch = Microsoft.Xna.Framework.MathHelper.Clamp(pitch, -0.15f, 0.15f);
					if (pitch > this.channel1Sounds[this.hornSoundIndex].Pitch)
					{
						this.channel1Sounds[this.hornSoundIndex].Pitch = GeometryUtil.AddClampedSigned(this.channel1Sounds[this.hornSoundIndex].Pitch, 0.1f * this.deltaTime);
					}
					else
					{
						this.channel1Sounds[this.hornSoundIndex].Pitch = GeometryUtil.AddClampedSigned(this.channel1Sounds[this.hornSoundIndex].Pitch, -0.3f * this.deltaTime);
					}
				}
				else
				{
					// Other channels target 1 - (770 - weight)/380, e.g. weight 580 gives 0.5 and
					// weight 770 gives 1.
					volume = 1f - (770f - weight) / 380f;
				}
				// Volume moves toward the target by 0.2 per second in either direction, rather
				// than jumping to it.
				if (volume > this.channel1Sounds[this.hornSoundIndex].Volume)
				{
					this.channel1Sounds[this.hornSoundIndex].Volume = GeometryUtil.AddClampedUnit(this.channel1Sounds[this.hornSoundIndex].Volume, 0.2f * this.deltaTime);
				}
				else
				{
					this.channel1Sounds[this.hornSoundIndex].Volume = GeometryUtil.AddClampedUnit(this.channel1Sounds[this.hornSoundIndex].Volume, -0.2f * this.deltaTime);
				}
			}
			// Any channel with volume above 0 is started if it is stopped. Every channel except
			// the horn whose volume is at least 0.02 fades at 0.25 per second; once it falls below
			// 0.02 it is stopped and set to exactly 0, so the Play check above does not restart
			// it.
			for (int i = 0; i < this.channel1Sounds.Count; i++)
			{
				if (this.channel1Sounds[i].Volume > 0f)
				{
					if (this.channel1Sounds[i].State == Microsoft.Xna.Framework.Audio.SoundState.Stopped)
					{
						this.channel1Sounds[i].Play();
					}
					if (i != this.hornSoundIndex && this.channel1Sounds[i].Volume >= 0.02f)
					{
						this.channel1Sounds[i].Volume = GeometryUtil.AddClampedUnit(this.channel1Sounds[i].Volume, -0.25f * this.deltaTime);
						if (this.channel1Sounds[i].Volume < 0.02f)
						{
							this.channel1Sounds[i].Stop();
							this.channel1Sounds[i].Volume = 0f;
						}
					}
				}
			}
			// Only the first pending zone (Index and Parent -1, as AddSpawner creates) takes the
			// position; team goes to both Repeats and Steps, and speed goes to both Yaw and Pitch.
			for (ushort zoneIndex = 0; (int)zoneIndex < this.zones.Count; zoneIndex += 1)
			{
				if (this.zones[(int)zoneIndex].Index == -1 && this.zones[(int)zoneIndex].Parent == -1)
				{
					Zone zone = this.zones[(int)zoneIndex];
					zone.Origin = position;
					zone.Repeats = team;
					zone.Yaw = speed;
					zone.Steps = team;
					zone.Pitch = speed;
					this.zones[(int)zoneIndex] = zone;
					break;
				}
			}
			// Only the first record with Kind -1 is filled, and IsVerified is the inverse of
			// unverified. Kind itself stays -1, so the next call and ActivateVehicle match the
			// same record again, and UpdateCollisions still skips it.
			for (ushort trainIndex = 0; (int)trainIndex < this.trains.Count; trainIndex += 1)
			{
				if (this.trains[(int)trainIndex].Kind == -1)
				{
					EntityRecord record = this.trains[(int)trainIndex];
					record.Slot = slot;
					record.Speed = speed;
					record.Team = team;
					record.Rotation = rotation;
					record.LastSeen = lastSeen;
					record.History = history;
					record.Level = level;
					record.IsVerified = !unverified;
					record.Weight = weight;
					record.Owner = owner;
					record.Name = name;
					record.Position = position;
					record.Bounds.Center = boundsCenter;
					record.HitBounds.Center = hitCenter;
					record.IsVisible = visible;
					record.Rank = rank;
					this.trains[(int)trainIndex] = record;
					break;
				}
			}
		}

		/// <summary>
		/// Routes the first record with Kind -1 through TryRouteTrain, passing its index, Slot and
		/// Team. Slot and Team are overwritten only by arguments of 0 or more, so the -1 defaults
		/// keep the stored values. Nothing happens when there is no pending record.
		/// </summary>
		public void ActivateVehicle(int slot = -1, int team = -1)
		{
			for (ushort i = 0; (int)i < this.trains.Count; i += 1)
			{
				if (this.trains[(int)i].Kind == -1)
				{
					if (slot > -1)
					{
						this.trains[(int)i].Slot = slot;
					}
					if (team > -1)
					{
						this.trains[(int)i].Team = team;
					}
					this.TryRouteTrain((int)i, this.trains[(int)i].Slot, this.trains[(int)i].Team);
					break;
				}
			}
		}

		/// <summary>
		/// Follows node links until it finds a lanes entry of Type 0 whose Category equals node,
		/// then returns that entry's Layer. Otherwise node is replaced by each heights index whose
		/// Id equals the current node; because node changes inside the scan, later entries are
		/// compared with the new value. For example, 5 can become 2 and then 4 in one pass. 202
		/// means no heights entry linked the node, and 201 means 100 passes went by without a Type
		/// 0 sensor, which also ends cycles.
		/// </summary>
		public uint ResolveNextTrack(int node)
		{
			ushort attempts = 100;
			while (attempts > 0)
			{
				for (int i = 0; i < this.lanes.Count; i++)
				{
					Sensor sensor = this.lanes[i];
					if (sensor.Category == node && sensor.Type == 0)
					{
						return (uint)sensor.Layer;
					}
				}
				bool found = false;
				for (int j = 0; j < this.heights.Length; j++)
				{
					if (this.heights[j].Id == node)
					{
						node = j;
						found = true;
					}
				}
				if (!found)
				{
					return 202u;
				}
				attempts -= 1;
			}
			return 201u;
		}

		/// <summary>
		/// Appends one Timetable per line to lights2, then validates aliases; a null or empty list
		/// changes nothing. Aliases is null when Tag is null and is Tag split on ':' otherwise.
		/// Interval is the sum of Ends, e.g. Ends of 5, 7 and 3 give 15, which GetRouteWaitTime and
		/// TryDispatchRoute use.
		/// </summary>
		public void LoadTimetable(System.Collections.Generic.List<DialogLine> lines)
		{
			if (lines != null && System.Linq.Enumerable.Any<DialogLine>(lines))
			{
				foreach (DialogLine line in lines)
				{
					Timetable timetable = new Timetable();
					timetable.Title = line.Speaker;
					timetable.Description = line.Title;
					timetable.Aliases = line.Tag?.Split(new char[]
					{
						':'
					});
					timetable.Starts = line.Counts;
					timetable.Ends = line.Widths;
					timetable.Stops = line.Labels;
					timetable.Routes = line.Options;
					timetable.Interval = System.Linq.Enumerable.Sum(timetable.Ends);
					timetable.Schedule = line.Category;
					timetable.Weekdays = line.Rewards;
					timetable.Note = line.Footer;
					string joined = Resources.StringTable.Text48();
					string[] entries = line.Sound.Split(new char[]
					{
						'/'
					});
					for (int i = 0; i < entries.Length; i++)
					{
						string[] pair = entries[i].Split(new char[]
						{
							':'
						});
						// Sound entries are separated by '/'. Entries without a ':' are skipped,
						// and pair[0] must parse as a 16-bit integer or Convert throws.
						if (pair.Length < 2)
						{
							continue;
						}
						joined = GeometryUtil.JoinWithSeparator(joined, string.Concat(this.indexMap.IndexOf((int)System.Convert.ToInt16(pair[0])), Resources.StringTable.Text405(), pair[1]), Resources.StringTable.Text138());
					}
					this.lights2.Add(timetable);
				}
				// Validation runs only after every line is added, so an alias can name a row
				// loaded later in the same list; rows from earlier calls are validated again too.
				foreach (Timetable current in this.lights2)
				{
					this.ValidateRoute(current);
				}
			}
		}

		/// <summary>
		/// When Aliases begins with the marker that GeometryUtil.StartsWithMarker checks for, its
		/// second token names another row with the same Title by Description, and that row's
		/// Aliases array is shared into this one. A row never matches itself, because
		/// CategoryNameFilter compares references. If no row matches, a message with the Title, the
		/// Text51 entry, the Description and the key goes to the console, and Aliases stays as
		/// loaded.
		/// </summary>
		private void ValidateRoute(Timetable timetable)
		{
			RecordHolder holder = new RecordHolder();
			holder.Record = timetable;
			if (GeometryUtil.StartsWithMarker(holder.Record.Aliases))
			{
				CategoryNameFilter filter = new CategoryNameFilter();
				filter.Holder = holder;
				filter.Key = GeometryUtil.GetSecondToken(filter.Holder.Record.Aliases);
				Timetable match = System.Linq.Enumerable.FirstOrDefault<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesRecordKey));
				if (match == null)
				{
					System.Console.WriteLine(Resources.StringTable.Text3254(), filter.Holder.Record.Title + Resources.StringTable.Text51() + filter.Holder.Record.Description, filter.Key);
				}
				else
				{
					filter.Holder.Record.Aliases = match.Aliases;
				}
			}
		}

		/// <summary>
		/// Returns a per-route target that callers compare with vehicle counts: (Interval + 2)
		/// divided by the Stops value for this hour, plus that hour's Weekdays count. Interval 15,
		/// a Stops value of 10 and a Weekdays count of 1 give 17/10 + 1 = 2.7. A Stops value below
		/// 1, including the -1 for a missing entry, returns 0 without reading Weekdays. First
		/// throws when no row matches exactly, and Weekdays must have an entry for the clamped
		/// hour.
		/// </summary>
		private double GetRouteWaitTime(string category, string key)
		{
			KeyPairFilter filter = new KeyPairFilter();
			filter.Category = category;
			filter.Key = key;
			Timetable timetable = System.Linq.Enumerable.First<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesCategoryKey));
			int interval = this.GetDefaultStopTime(timetable.Title, timetable.Description);
			if (interval < 1)
			{
				return 0.0;
			}
			int hour = Microsoft.Xna.Framework.MathHelper.Clamp(this.context.Clock.cas.Hour, 0, 23);
			return (double)(timetable.Interval + 2) / (double)interval + timetable.Weekdays[hour];
		}

		/// <summary>
		/// Sums the positive wait times of all rows with this Title and rounds up, e.g. 2.7 and 1.2
		/// give 4. No rows, or no positive values, give 0, and the cast to short expects the total
		/// to fit in 16 bits.
		/// </summary>
		private short GetTotalRouteTime(string category)
		{
			CategoryFilter filter = new CategoryFilter();
			filter.Category = category;
			double total = 0.0;
			System.Collections.Generic.List<Timetable> list = System.Linq.Enumerable.ToList<Timetable>(System.Linq.Enumerable.Where<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesCategoryOnly)));
			foreach (Timetable current in list)
			{
				double wait = this.GetRouteWaitTime(current.Title, current.Description);
				if (wait > 0.0)
				{
					total += wait;
				}
			}
			return (short)System.Math.Ceiling(total);
		}

		/// <summary>
		/// Picks the Description of the row under this Title that has the fewest vehicles per unit
		/// of wait time. First throws when the label has no rows, and the first row's Description
		/// is also the result when no row has a positive wait. Example: row A with 2 vehicles and
		/// wait 4 scores 0.5, and row B with 1 vehicle and wait 3 scores about 0.33, so B wins;
		/// ties keep the earlier row.
		/// </summary>
		private string ChooseBestRoute(string label)
		{
			CategoryFilter filter = new CategoryFilter();
			filter.Category = label;
			System.Collections.Generic.List<Timetable> list = System.Linq.Enumerable.ToList<Timetable>(System.Linq.Enumerable.Where<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesCategoryOnly)));
			string best = System.Linq.Enumerable.First<Timetable>(list).Description;
			double bestRatio = double.MaxValue;
			foreach (Timetable current in list)
			{
				PairFilter pairFilter = new PairFilter();
				pairFilter.Record = current;
				int count = System.Linq.Enumerable.Count<EntityRecord>(this.trains, new System.Func<EntityRecord, bool>(pairFilter.MatchesRecordAndName));
				double wait = this.GetRouteWaitTime(pairFilter.Record.Title, pairFilter.Record.Description);
				// An empty route is filled first and then recounted with deleted records excluded,
				// so its score reflects what FillGaps added. Both each row's score and the final
				// choice are logged to the console.
				if (count == 0 && wait > 0.0)
				{
					this.FillGaps(pairFilter.Record.Title, pairFilter.Record.Description, this.GetDefaultStopTime(pairFilter.Record.Title, pairFilter.Record.Description));
					count = System.Linq.Enumerable.Count<EntityRecord>(this.trains, new System.Func<EntityRecord, bool>(pairFilter.IsPresentRecordAndName));
					wait = this.GetRouteWaitTime(pairFilter.Record.Title, pairFilter.Record.Description);
				}
				if (wait > 0.0)
				{
					double ratio = (double)count / wait;
					System.Console.WriteLine(Resources.StringTable.Text3255(), new object[]
					{
						pairFilter.Record.Title,
						pairFilter.Record.Description,
						ratio,
						count,
						wait
					});
					if (ratio < bestRatio)
					{
						bestRatio = ratio;
						best = pairFilter.Record.Description;
					}
				}
			}
			System.Console.WriteLine(Resources.StringTable.Text3256(), best);
			return best;
		}

		/// <summary>
		/// Reads Stops at the clamped hour as an integer. -1 stands for no matching row, no Stops
		/// array, an array too short for the hour, or text that does not parse, so a stored -1
		/// looks the same as a missing value.
		/// </summary>
		private int GetRouteStopTime(string category, string key, int hour)
		{
			KeyPairFilter filter = new KeyPairFilter();
			filter.Category = category;
			filter.Key = key;
			Timetable timetable = System.Linq.Enumerable.FirstOrDefault<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesCategoryKey));
			if (timetable == null)
			{
				return -1;
			}
			hour = Microsoft.Xna.Framework.MathHelper.Clamp(hour, 0, 23);
			if (timetable.Stops == null || hour >= timetable.Stops.Length)
			{
				return -1;
			}
			string text = timetable.Stops[hour];
			int result;
			if (int.TryParse(text, out result))
			{
				return result;
			}
			return -1;
		}

		/// <summary>
		/// Returns the Stops value at the clock's current hour; GetRouteWaitTime divides by it, and
		/// the departure methods step by it in minutes.
		/// </summary>
		private int GetDefaultStopTime(string category, string key)
		{
			return this.GetRouteStopTime(category, key, this.context.Clock.cas.Hour);
		}

		/// <summary>
		/// Does the same lookup as GetRouteStopTime but over Routes; the departure methods use the
		/// result as the minute within the hour and read -1 as missing.
		/// </summary>
		private int GetStopTimeAtHour(string label, string key, int hour)
		{
			KeyPairFilter filter = new KeyPairFilter();
			filter.Category = label;
			filter.Key = key;
			Timetable timetable = System.Linq.Enumerable.FirstOrDefault<Timetable>(this.lights2, new System.Func<Timetable, bool>(filter.MatchesCategoryKey));
			if (timetable == null)
			{
				return -1;
			}
			hour = Microsoft.Xna.Framework.MathHelper.Clamp(hour, 0, 23);
			if (timetable.Routes == null || hour >= timetable.Routes.Length)
			{
				return -1;
			}
			string text = timetable.Routes[hour];
			int result;
			if (int.TryParse(text, out result))
			{
				return result;
			}
			return -1;
		}

		/// <summary>
		/// Returns the first departure strictly after a reference time. The reference is the
		/// LastSeen of GetFirstDeparture's result, or the clock when that result is null, but never
		/// earlier than earliest. Stepping starts in the reference hour at the Routes minute of the
		/// clock's hour and adds the Stops interval, or 5 when that is missing or below 1. Example:
		/// minute 5, interval 15 and reference 10:52 step through 10:05, 10:20, 10:35, 10:50 and
		/// 11:05; if hour 11 has a Stops entry and a Routes minute of 3, the result becomes 11:03.
		/// A Routes minute above 59 makes the DateTime constructor throw.
		/// </summary>
		public System.DateTime GetNextDeparture(string category, string key, System.DateTime earliest)
		{
			int minute = this.GetStopTimeAtHour(category, key, this.context.Clock.cas.Hour);
			if (minute < 0)
			{
				minute = 0;
			}
			System.DateTime last = this.GetFirstDeparture(category, key)?.LastSeen ?? this.context.Clock.cas;
			if (last < earliest)
			{
				last = earliest;
			}
			// The reference's seconds are dropped, so a slot equal to the reference minute does
			// not count as after it, and the loop steps past it.
			System.DateTime next = new System.DateTime(last.Year, last.Month, last.Day, last.Hour, minute, 0);
			int interval = this.GetDefaultStopTime(category, key);
			if (interval < 1)
			{
				interval = 5;
			}
			while (next <= last)
			{
				next = next.AddMinutes((double)interval);
			}
			if (last.Hour != next.Hour && this.GetRouteStopTime(category, key, next.Hour) != -1)
			{
				minute = this.GetStopTimeAtHour(category, key, next.Hour);
				if (minute < 0)
				{
					minute = 0;
				}
				next = next.AddMinutes((double)(-(double)next.Minute)).AddMinutes((double)minute);
			}
			return next;
		}

		/// <summary>
		/// Uses the same stepping as GetNextDeparture but anchors on time itself, with the Routes
		/// minute for time's hour and no record lookup. The result is the first slot strictly after
		/// time, and the interval still comes from the clock's current hour, not from time's hour.
		/// </summary>
		private System.DateTime GetPreviousDeparture(string category, string key, System.DateTime time)
		{
			int minute = this.GetStopTimeAtHour(category, key, time.Hour);
			if (minute < 0)
			{
				minute = 0;
			}
			System.DateTime next = new System.DateTime(time.Year, time.Month, time.Day, time.Hour, minute, 0);
			int interval = this.GetDefaultStopTime(category, key);
			if (interval < 1)
			{
				interval = 5;
			}
			while (next <= time)
			{
				next = next.AddMinutes((double)interval);
			}
			if (time.Hour != next.Hour && this.GetRouteStopTime(category, key, next.Hour) != -1)
			{
				minute = this.GetStopTimeAtHour(category, key, next.Hour);
				if (minute < 0)
				{
					minute = 0;
				}
				next = next.AddMinutes((double)(-(double)next.Minute)).AddMinutes((double)minute);
			}
			return next;
		}

		/// <summary>
		/// Builds a time-ordered schedule with three successive departures for each stop that
		/// GetHourlyStops lists for the route. Each departure is computed from the previous one, so
		/// the three rise strictly. A time already in the list is pushed on by one second until it
		/// is free, e.g. two stops at 10:05:00 give 10:05:00 and 10:05:01, because SortedList.Add
		/// throws on a duplicate key. Each value joins the category, the Text249 entry and the
		/// stop.
		/// </summary>
		private System.Collections.Generic.SortedList<System.DateTime, string> BuildDepartureSchedule(string category, string key, System.DateTime start)
		{
			System.Collections.Generic.SortedList<System.DateTime, string> schedule = new System.Collections.Generic.SortedList<System.DateTime, string>();
			string[] stops = this.GetHourlyStops(category, key);
			foreach (string stop in stops)
			{
				System.DateTime time = start;
				for (int i = 0; i < 3; i++)
				{
					System.DateTime departure = this.GetPreviousDeparture(category, stop, time);
					while (schedule.ContainsKey(departure))
					{
						departure = departure.AddSeconds(1.0);
					}
					schedule.Add(departure, category + Resources.StringTable.Text249() + stop);
					time = departure;
				}
			}
			return schedule;
		}

		/// <summary>
		/// Mutable box shared with filter objects, so a filter sees whatever Entity the box holds
		/// when it runs.
		/// </summary>
		private sealed class EntityHolder
		{
			public EntityRecord Entity;
		}

		/// <summary>
		/// Pairs an entity with the owning EntityQueries so a filter can reach its lists.
		/// </summary>
		private sealed class EntityContext
		{
			public EntityQueries Queries;
			public EntityRecord Entity;
		}

		private sealed class RecordHolder
		{
			public Timetable Record;
		}

		/// <summary>
		/// Predicate state for matching trains entries by Kind.
		/// </summary>
		private sealed class KindFilter
		{
			public int Value;

			public bool MatchesValue(EntityRecord record)
			{
				return record.Kind == this.Value;
			}
		}

		private sealed class CategoryFilter
		{
			public string Category;

			public bool MatchesCategoryOnly(Timetable record)
			{
				return record.Title == this.Category;
			}
		}

		private sealed class KeyPairFilter
		{
			public string Category;
			public string Key;

			public bool MatchesCategoryKey(Timetable record)
			{
				return record.Title == this.Category && record.Description == this.Key;
			}
		}

		/// <summary>
		/// MatchesRecordAndName counts deleted records as matches; IsPresentRecordAndName excludes
		/// them.
		/// </summary>
		private sealed class PairFilter
		{
			public Timetable Record;

			public bool MatchesRecordAndName(EntityRecord entity)
			{
				return entity.Owner == this.Record.Title && entity.Name == this.Record.Description;
			}

			public bool IsPresentRecordAndName(EntityRecord entity)
			{
				return !entity.IsDeleted && this.MatchesRecordAndName(entity);
			}
		}

		/// <summary>
		/// Filter bound to one owner and name; Queries gives the stale-entity test access to the
		/// simulation clock.
		/// </summary>
		private sealed class OwnerNameFilter
		{
			public string OwnerName;
			public string EntityName;
			public EntityQueries Queries;

			public bool MatchesOwnerEntity(EntityRecord entity)
			{
				return !entity.IsDeleted && entity.Owner == this.OwnerName && entity.Name == this.EntityName;
			}

			/// <summary>
			/// True for live matches last seen in the clock's current date and hour; records from
			/// the same hour on another day do not count.
			/// </summary>
			public bool IsStaleOwnerEntity(EntityRecord entity)
			{
				return this.MatchesOwnerEntity(entity) && entity.LastSeen.Date == this.Queries.context.Clock.cas.Date && entity.LastSeen.Hour == this.Queries.context.Clock.cas.Hour;
			}

			public bool MatchesRecord(Timetable record)
			{
				return record.Title == this.OwnerName && record.Description == this.EntityName;
			}

			/// <summary>
			/// Compares normalized codes on both sides, so a row whose Description is a route's
			/// counterpart code matches.
			/// </summary>
			public bool MatchesRecordByKey(Timetable record)
			{
				return record.Title == this.OwnerName && EntityQueries.NormalizeCode(record.Description) == EntityQueries.NormalizeCode(this.EntityName);
			}
		}

		private sealed class OwnerCategoryFilter
		{
			public string Category;
			public EntityQueries Queries;

			public bool MatchesOwnerCategory(EntityRecord entity)
			{
				return !entity.IsDeleted && entity.Owner == this.Category;
			}

			public bool MatchesCategoryRecord(Timetable record)
			{
				return record.Title == this.Category;
			}

			/// <summary>
			/// Bounds-checks the hour against Weekdays before reading it and requires a positive
			/// count, so rows without an entry for that hour are not counted.
			/// </summary>
			public bool MatchesHourlyRecord(Timetable record)
			{
				int hour = Microsoft.Xna.Framework.MathHelper.Clamp(this.Queries.context.Clock.cas.Hour, 0, 23);
				return record.Title == this.Category && record.Weekdays != null && hour < record.Weekdays.Length && record.Weekdays[hour] > 0;
			}
		}

		private sealed class OwnerEntityFilter
		{
			public EntityHolder Box;
			public string Key;

			public bool MatchesBoxedOwner(Timetable record)
			{
				return record.Title == this.Box.Entity.Owner && record.Description == this.Key;
			}
		}

		/// <summary>
		/// Excludes the holder's own row by reference, so a row cannot resolve an alias to itself.
		/// </summary>
		private sealed class CategoryNameFilter
		{
			public RecordHolder Holder;
			public string Key;

			public bool MatchesRecordKey(Timetable record)
			{
				return record != this.Holder.Record && record.Title == this.Holder.Record.Title && record.Description == this.Key;
			}
		}

		/// <summary>
		/// Compares one Id against a different field for each item type; MatchesEntityId matches by
		/// Kind, like KindFilter.
		/// </summary>
		private sealed class IdFieldFilter
		{
			public int Id;

			public bool MatchesTicketId(Billboard item) { return item.Variant == this.Id; }
			public bool MatchesActionId(Zone item) { return item.Parent == this.Id; }
			public bool MatchesEventId(Sign item) { return item.Order == this.Id; }
			public bool MatchesRangeId(Stop2 item) { return item.Id == this.Id; }
			public bool MatchesModeId(Pedestrian item) { return item.Id == this.Id; }
			public bool MatchesGroupId(Crossing item) { return item.Key == this.Id; }
			public bool MatchesLinkId(Tree item) { return item.Tag == this.Id; }
			public bool MatchesPathId(Vehicle item) { return item.Number == this.Id; }
			public bool MatchesBatchId(Path2 item) { return item.Source == this.Id; }
			public bool MatchesChunkId(Decal item) { return item.Stage == this.Id; }
			public bool MatchesTileId(Marker item) { return item.Stage == this.Id; }
			public bool MatchesEntityId(EntityRecord item) { return item.Kind == this.Id; }
		}

		private sealed class ShortKeyFilter
		{
			public ushort Index;

			public bool MatchesIndex(ModelInstance2 item)
			{
				return item.LodIndex == this.Index;
			}
		}

		private sealed class IndexTable
		{
			public int Count;
			public int[] Values;
		}

		/// <summary>
		/// Reads the node from Table.Values at Index on every call; zones whose Parent equals
		/// Table.Count, or that are not Closed, never match.
		/// </summary>
		private sealed class IndexFilter
		{
			public IndexTable Table;
			public int Index;

			public bool MatchesIndexedValue(Zone zone)
			{
				int node = this.Table.Values[this.Index];
				return zone.Parent != this.Table.Count && zone.Steps == node && zone.Closed;
			}
		}

		/// <summary>
		/// Both tests match a sign by Order against RangeKey.Id; MatchesPrimary then compares Hash
		/// with Phase, and MatchesSecondary compares it with Delay.
		/// </summary>
		private sealed class SlotFilter
		{
			public EntityHolder Holder;
			public Stop2 RangeKey;

			public bool MatchesPrimary(Sign sign)
			{
				return sign.Order == this.RangeKey.Id && sign.Hash == this.RangeKey.Phase;
			}

			public bool MatchesSecondary(Sign sign)
			{
				return sign.Order == this.RangeKey.Id && sign.Hash == this.RangeKey.Delay;
			}
		}

		private sealed class PrimaryFilter
		{
			public EntityHolder Holder;
			public Vehicle Vehicle;

			public bool MatchesPath(Sign sign)
			{
				return sign.Order == this.Vehicle.Number && sign.Hash == this.Vehicle.LaneOffset;
			}
		}

		/// <summary>
		/// Reads vehicles[Slot] at call time, so the filter follows changes to that vehicle's
		/// Number and LaneOffset.
		/// </summary>
		private sealed class PathFilter
		{
			public EntityContext Context;
			public ushort Slot;

			public bool MatchesContextEntry(Sign sign)
			{
				return sign.Order == this.Context.Queries.vehicles[this.Slot].Number && sign.Hash == this.Context.Queries.vehicles[this.Slot].LaneOffset;
			}
		}
	}
}
