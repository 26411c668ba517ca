/*
 * Answers timetable questions for lines and routes, and spawns trains to match, using the
 * Timetable entries in lights2 (matched on Title and Description) and the live EntityRecord list
 * in trains. GetStopsForHour resolves the stop names a route uses in a given hour, and most
 * queries build on it. RebuildSchedules reads the clock and uses those stops to place up to three
 * scheduled departures per timetable. It then back-fills earlier trains through FillGaps and
 * EnsureVisibleStop, and finally tops up each timetable's train count. The same class also caches
 * sounds, textures and models by key, picks a random label for a line, and clears all trains.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Simulation2
{
	internal partial class EntityQueries
	{
		/// <summary>
		/// Returns the earliest departure time and its joined line/stop text, because a SortedList
		/// keeps its keys in ascending order. The result is null only when the table is empty.
		/// </summary>
		public Tuple<DateTime, string> FindNextDeparture(string line, string route, DateTime time = default(DateTime))
		{
			SortedList<DateTime, string> sortedList = this.BuildTimeTable(line, route, time);
			bool flag = sortedList == null || !sortedList.Any<KeyValuePair<DateTime, string>>();
			Tuple<DateTime, string> result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = new Tuple<DateTime, string>(sortedList.Keys[0], sortedList.Values[0]);
			}
			return result;
		}

		/// <summary>
		/// Each hourly stop contributes one entry, keyed by its next departure time. Two stops with
		/// the same departure time make SortedList.Add throw ArgumentException.
		/// </summary>
		private SortedList<DateTime, string> BuildTimeTable(string line, string route, DateTime time)
		{
			SortedList<DateTime, string> sortedList = new SortedList<DateTime, string>();
			string[] array = this.GetHourlyStops(line, route);
			foreach (string text in array)
			{
				sortedList.Add(this.GetNextDeparture(line, text, time), line + StringTable.Text249() + text);
			}
			return sortedList;
		}

		/// <summary>
		/// Picks the record for this exact line and route that has the newest LastSeen, or null if
		/// there is none.
		/// </summary>
		private EntityRecord FindLatestDeparture(string line, string route)
		{
			return (from s in this.trains
			where s.Owner == line && s.Name == route
			orderby s.LastSeen descending
			select s).FirstOrDefault<EntityRecord>();
		}

		/// <summary>
		/// GetRecentDepartures sorts newest first, so this returns the most recently seen train,
		/// not the oldest.
		/// </summary>
		public EntityRecord GetFirstDeparture(string line, string route)
		{
			return this.GetRecentDepartures(line, route).FirstOrDefault<EntityRecord>();
		}

		/// <summary>
		/// The candidate names are the current hour's stops plus the second dash-separated part of
		/// the timetable's Schedule. If Schedule holds no dash, indexing [1] throws.
		/// </summary>
		private List<EntityRecord> GetRecentDepartures(string line, string route)
		{
			List<string> list = this.GetHourlyStops(line, route).ToList<string>();
			string schedule = (from f in this.lights2
			where f.Title == line && f.Description == route
			select f).FirstOrDefault<Timetable>()?.Schedule;
			bool flag = schedule != null;
			if (flag)
			{
				list.Add(schedule.Split(new char[]
				{
					'-'
				})[1]);
			}
			// Keeps at most five of the line's trains whose Name is one of the candidates, newest
			// LastSeen first.
			return (from s in this.trains
			where s.Owner == line && list.Contains(s.Name)
			orderby s.LastSeen descending
			select s).Take(5).ToList<EntityRecord>();
		}

		public string[] GetHourlyStops(string line, string route)
		{
			return this.GetStopsForHour(line, route, this.context.Clock.cas.Hour);
		}

		/// <summary>
		/// Aliases holds one entry per hour of the day. For example, with Aliases[8] = "A,B", hour
		/// 8 gives {"A","B"}.
		/// </summary>
		public string[] GetStopsForHour(string line, string route, int hour)
		{
			Timetable timetable = (from f in this.lights2
			where f.Title == line && f.Description == route
			select f).FirstOrDefault<Timetable>();
			// Without a timetable or aliases, the route is its own single stop, so the result is
			// never empty.
			bool flag = timetable == null || timetable.Aliases == null;
			string[] result;
			if (flag)
			{
				result = new string[]
				{
					route
				};
			}
			else
			{
				// Clamping keeps hours outside 0..23 in range, and a short Aliases array is
				// handled by the length check below.
				hour = MathHelper.Clamp(hour, 0, 23);
				string text = (hour < timetable.Aliases.Length) ? timetable.Aliases[hour] : null;
				// An empty alias, or one equal to the separator text, falls back to the route
				// itself.
				result = ((string.IsNullOrEmpty(text) || text == StringTable.Text249()) ? new string[]
				{
					route
				} : text.Split(new char[]
				{
					','
				}));
			}
			return result;
		}

		public void AdvanceDeparture(string line, string route, DateTime time)
		{
			// Takes the newest recent departure whose LastSeen falls in the same hour as time.
			EntityRecord record = this.GetRecentDepartures(line, route).FindAll((EntityRecord p) => time.Hour == p.LastSeen.Hour).FirstOrDefault<EntityRecord>();
			string[] array = this.GetStopsForHour(line, route, time.Hour);
			// The rename only goes ahead for a verified train still named after the route, in an
			// hour that has at least two stops.
			bool flag = record == null || record.Name != route || !record.IsVerified || array.Length < 2;
			if (!flag)
			{
				Console.WriteLine(StringTable.aFq(), new object[]
				{
					record.Kind,
					record.Owner,
					record.Name,
					record.LastSeen
				});
				// Switches the train to the first stop of that hour whose name differs from the
				// route.
				int num = Array.IndexOf<string>(array, array.FirstOrDefault((string x) => x != route));
				Console.WriteLine(StringTable.aFR());
				record.Name = array[num];
				// History is rebuilt from LastSeen with the new stop's intervals, so the arrival
				// times match the new name.
				record.History = this.ComputeTimes(record.Owner, record.Name, record.LastSeen, null);
				this.UpdateLabelTexts(record.Kind, record.Owner, record.Name);
			}
		}

		public bool HasMultipleStops(string line, string route)
		{
			Timetable timetable = this.lights2.FirstOrDefault((Timetable f) => f.Title == line && f.Description == route);
			bool flag = timetable == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// A known timetable counts as multi-stop only if the current hour lists more than
				// one stop.
				result = (this.GetHourlyStops(line, route).Length > 1);
			}
			return result;
		}

		public void RebuildSchedules(string departureKey)
		{
			bool flag = this.lights2.Count == 0;
			if (!flag)
			{
				DateTime time = this.context.Clock.cas;
				// When the key equals the Text48 marker, a key is built from the clock's hour,
				// minute and second. The parsing below then reads its parts 2 to 4 as the target
				// time of day.
				bool isEmptyKey = departureKey == StringTable.Text48();
				if (isEmptyKey)
				{
					departureKey = string.Concat(new object[]
					{
						StringTable.aFr(),
						time.Hour,
						StringTable.Text249(),
						time.Minute,
						StringTable.Text249(),
						time.Second
					});
				}
				string[] array = departureKey.Split(new char[]
				{
					'-'
				});
				// The target time always falls on the clock's current date. Parts that are not
				// numeric make Convert.ToInt16 throw.
				DateTime endTime = new DateTime(time.Year, time.Month, time.Day, (int)Convert.ToInt16(array[2]), (int)Convert.ToInt16(array[3]), (int)Convert.ToInt16(array[4]));
				List<string> list = new List<string>();
				int num = 0;
				while (num < this.lights2.Count)
				{
					Timetable timetable = this.lights2[num];
					int interval = this.GetDefaultStopTime(timetable.Title, timetable.Description);
					// Line/route pairs already scheduled through an earlier timetable are skipped.
					// So is any timetable whose default stop time is below 1.
					bool skip = list.Contains(timetable.Title + StringTable.Text249() + timetable.Description) || interval < 1;
					if (!skip)
					{
						SortedList<DateTime, string> sortedList = this.BuildDepartureSchedule(timetable.Title, timetable.Description, time);
						// endIndex stays -1 unless the key's line and route appear among the
						// departures. IndexOfKey also returns -1 when endTime is not an exact key.
						bool containsKeyRoute = sortedList.Values.Distinct<string>().Contains(array[0] + StringTable.Text249() + array[1]);
						int endIndex = -1;
						int routeCount = sortedList.Values.Distinct<string>().Count<string>();
						bool flag5 = containsKeyRoute;
						if (flag5)
						{
							endIndex = sortedList.IndexOfKey(endTime);
						}
						for (int i = 0; i < sortedList.Count; i++)
						{
							// At most three departures are placed per timetable.
							bool limitReached = i >= 3;
							if (limitReached)
							{
								break;
							}
							string[] lineAndRoute = sortedList.Values[i].Split(new char[]
							{
								'-'
							});
							int startNode = this.GetValue(0, 0, lineAndRoute[0], lineAndRoute[1]);
							float[] stopPoint = this.clock.GetStopPoint(startNode, lineAndRoute[0], lineAndRoute[1], (short)i);
							// If GetStopPoint returns a node other than the start node, the stop
							// point is mapped to that node's position in indexMap.
							bool isOtherNode = stopPoint[0] != (float)startNode;
							if (isOtherNode)
							{
								stopPoint[0] = (float)this.indexMap.IndexOf((int)stopPoint[0]);
							}
							Console.WriteLine(StringTable.aFS(), new object[]
							{
								lineAndRoute[0],
								lineAndRoute[1],
								i,
								stopPoint[0],
								stopPoint[1]
							});
							// The departure matching the key is not spawned again. Its stop point
							// is kept in channelLevels, and the existing train is advanced
							// instead.
							bool isKeyDeparture = endIndex == i && containsKeyRoute;
							if (isKeyDeparture)
							{
								this.channelLevels = stopPoint;
								this.AdvanceDeparture(array[0], array[1], endTime);
							}
							else
							{
								this.LoadRoute((ushort)stopPoint[0], stopPoint[1], lineAndRoute[0], lineAndRoute[1], sortedList.Keys[i], 0, true, StringTable.Text48(), 1);
							}
							// Placement stops at the key departure when its route is present; if
							// endIndex is -1, that is after the first entry. Otherwise it stops
							// after one entry for a single route and after two entries for two or
							// more routes.
							bool isLast = (containsKeyRoute && i >= endIndex) || (!containsKeyRoute && (routeCount == 1 || (routeCount >= 2 && i >= 1)));
							if (isLast)
							{
								break;
							}
						}
						list.AddRange(sortedList.Values.Distinct<string>());
						// Once the scheduled departures are placed, FillGaps back-fills earlier
						// trains along the route at the default stop time.
						this.FillGaps(timetable.Title, timetable.Description, interval);
					}
					num++;
				}
				foreach (Timetable timetable in this.lights2)
				{
					string text = this.ChooseBestRoute(timetable.Title);
					// Uses the last start of the first timetable that has this Title, so every
					// route of a line shares that stop index.
					int lastStopIndex = this.lights2.First((Timetable f) => f.Title == timetable.Title).Starts.Length - 1;
					int trainCount = this.trains.Count((EntityRecord p) => p.Owner == timetable.Title && timetable.Description == p.Name);
					short neededTrains = this.GetTotalRouteTime(timetable.Title);
					// When fewer trains exist than GetTotalRouteTime returns, only one train is
					// added per timetable on each call.
					bool needsTrain = (int)neededTrains - trainCount > 0;
					if (needsTrain)
					{
						// The extra train starts at the last stop, dated one Interval before now
						// with the seconds removed. For example, 10:17:42 with Interval 10 gives
						// 10:07:00.
						this.LoadRoute(this.GetValue(lastStopIndex, 0, timetable.Title, text), 0.8f, timetable.Title, text, this.context.Clock.cas.AddMinutes((double)(-timetable.Interval)).AddSeconds((double)(-this.context.Clock.cas.Second)), lastStopIndex, false, StringTable.Text48(), 1);
					}
				}
			}
		}

		private void FillGaps(string line, string route, int interval)
		{
			int i = 1;
			int num = 0;
			int[] array = this.GetIntervals(line, route);
			DateTime dateTime = this.GetPreviousDeparture(line, route, this.context.Clock.cas);
			// For example, with the previous departure 4.5 minutes before the clock, Subtract
			// gives -4.5 and Ceiling gives -4. With interval 10 that makes 14, and after
			// subtracting array[0] = 3 it leaves 11 minutes still to cover.
			int remainingMinutes = interval - (int)Math.Ceiling(dateTime.Subtract(this.context.Clock.cas).TotalMinutes);
			remainingMinutes -= array[0];
			while (i < array.Length)
			{
				// Walks forward along the route's segment durations until one interval's worth of
				// travel time is used up.
				while (remainingMinutes > 0 && i < array.Length)
				{
					remainingMinutes -= array[i];
					i++;
				}
				// Stops already occupied, as IsStopActive reports, are stepped over and counted in
				// num.
				while (i < array.Length && this.IsStopActive(i, line, route))
				{
					num++;
					i++;
				}
				// If the route ends before the interval is used up, no further gap remains to
				// fill.
				bool flag = remainingMinutes > 0;
				if (flag)
				{
					break;
				}
				// Each back-filled train is dated one interval earlier than the one before it.
				dateTime = dateTime.AddMinutes((double)(-interval));
				remainingMinutes = interval;
				this.EnsureVisibleStop(line, route, i, array.Length, dateTime);
				// Stepping back over the skipped active stops means their durations count toward
				// the next interval.
				i -= num;
				num = 0;
			}
		}

		private void EnsureVisibleStop(string line, string route, int start, int count, DateTime time)
		{
			// Searches backward from start down to index 1 for a stop more than 20000 units from
			// the camera. If none is found, it searches forward from start.
			int num = start;
			bool flag = false;
			while (num > 0)
			{
				Vector3 b = this.GetNodePosition(this.FindNodeIndex(this.GetValue(num, 0, line, route)), 0.5f);
				bool isFar = Vector3.Distance(this.context.Camera.PoziceKamery(), b) > 20000f;
				if (isFar)
				{
					flag = true;
					break;
				}
				num--;
			}
			bool notFound = !flag;
			if (notFound)
			{
				num = start;
			}
			while (num < count && !flag)
			{
				Vector3 nodePosition = this.GetNodePosition(this.FindNodeIndex(this.GetValue(num, 0, line, route)), 0.5f);
				bool isFar = Vector3.Distance(this.context.Camera.PoziceKamery(), nodePosition) > 20000f;
				if (isFar)
				{
					flag = true;
					break;
				}
				num++;
			}
			// No train is placed when every stop from 1 to count-1 is within 20000 units of the
			// camera.
			bool flag5 = flag;
			if (flag5)
			{
				this.LoadRoute(this.FindNodeIndex(this.GetValue(num, 0, line, route)), 0.5f, line, route, time, num, false, StringTable.Text48(), 1);
			}
		}

		private bool IsStopActive(int index, string line, string route)
		{
			int num = this.GetValue(index, 0, line, route);
			for (int i = 0; i < this.segments.Length; i++)
			{
				bool flag = this.segments[i].Indices.Contains(num);
				if (flag)
				{
					// A stop counts as active when any segment containing its node has Count above
					// -2. The segment indexed by that segment's Level can also satisfy this.
					bool isActive = this.segments[i].Count > -2 || this.segments[this.segments[i].Level].Count > -2;
					if (isActive)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the matching timetable's Ends array, or { 0 } when nothing matches.
		/// </summary>
		public int[] GetIntervals(string line, string route)
		{
			ushort num = 0;
			while ((int)num < this.lights2.Count)
			{
				bool flag = this.lights2[(int)num].Title == line && this.lights2[(int)num].Description == route;
				if (flag)
				{
					return this.lights2[(int)num].Ends;
				}
				num += 1;
			}
			return new int[1];
		}

		/// <summary>
		/// Times accumulate from start. For example, start 10:00 with intervals {3,5} gives 10:00,
		/// 10:03 and 10:08. The array always has one more entry than intervals.
		/// </summary>
		public DateTime[] ComputeTimes(string line, string route, DateTime start, int[] intervals = null)
		{
			bool flag = intervals == null;
			if (flag)
			{
				intervals = this.GetIntervals(line, route);
			}
			DateTime[] array = new DateTime[intervals.Length + 1];
			array[0] = start;
			for (int i = 0; i < intervals.Length; i++)
			{
				array[i + 1] = array[i].AddMinutes((double)intervals[i]);
			}
			return array;
		}

		/// <summary>
		/// Mode 0 returns the kind of the index-th start record and mode 1 returns the raw start
		/// value. A line equal to Text404 gives 0.
		/// </summary>
		public int GetValue(int index, ushort mode, string line, string route)
		{
			bool flag = line == StringTable.Text404();
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				for (ushort num = 0; num < this.lights2.Count; num += 1)
				{
					bool isMatch = this.lights2[(int)num].Title == line && this.lights2[(int)num].Description == route;
					if (isMatch)
					{
						bool wantsKind = mode == 0;
						if (wantsKind)
						{
							// Starts[index] has no bounds check here, unlike the fallback below,
							// which returns 0 when index is out of range.
							return this.carModel.GetRecordKind(this.lights2[(int)num].Starts[index]);
						}
						bool wantsRaw = mode == 1;
						if (wantsRaw)
						{
							return this.lights2[(int)num].Starts[index];
						}
					}
				}
				// Only a timetable match with mode 0 or 1 returns early. Every other case,
				// including other modes, falls back to the clock's line info.
				int[] values = this.clock.GetLineInfo(line, route).Counts;
				bool inRange = index < values.Length;
				if (inRange)
				{
					bool wantsKind = mode == 0;
					if (wantsKind)
					{
						result = this.carModel.GetRecordKind(values[index]);
					}
					else
					{
						bool wantsRaw = mode == 1;
						if (wantsRaw)
						{
							result = values[index];
						}
						else
						{
							result = 0;
						}
					}
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		private bool IsFlagged(int index, string line, string route)
		{
			ushort num = 0;
			while ((int)num < this.lights2.Count)
			{
				bool flag = this.lights2[(int)num].Title == line && this.lights2[(int)num].Description == route;
				if (flag)
				{
					// Answers from the first matching timetable. Without a match the result is
					// false.
					return this.carModel.IsRecordEnabled(this.lights2[(int)num].Starts[index]);
				}
				num += 1;
			}
			return false;
		}

		private int GetWeight(int index, string line, string route)
		{
			ushort num = 0;
			while ((int)num < this.lights2.Count)
			{
				bool flag = this.lights2[(int)num].Title == line && this.lights2[(int)num].Description == route;
				if (flag)
				{
					// Without a matching timetable the weight defaults to 40.
					return this.carModel.GetRecordHeight(this.lights2[(int)num].Starts[index]);
				}
				num += 1;
			}
			return 40;
		}

		public void PlaySound(int id, string name, int channel, float volume = 1f)
		{
			// Channels 0, 1 and 2 each have their own cache keyed by id. The sound loads only the
			// first time an id appears, and volume is set only then. Any other channel does
			// nothing.
			bool flag = channel == 0 && !this.ambientSounds.ContainsKey(id);
			if (flag)
			{
				this.ambientSounds.Add(id, this.LoadSoundEffect(name));
				this.ambientSounds[id].Volume = volume;
			}
			else
			{
				flag = (channel == 1 && !this.channel1Sounds.ContainsKey(id));
				if (flag)
				{
					this.channel1Sounds.Add(id, this.LoadSoundEffect(name));
					this.channel1Sounds[id].Volume = volume;
				}
				else
				{
					flag = (channel == 2 && !this.ambientSounds2.ContainsKey(id));
					if (flag)
					{
						this.ambientSounds2.Add(id, this.LoadSoundEffect(name));
						this.ambientSounds2[id].Volume = volume;
					}
				}
			}
		}

		/// <summary>
		/// Loads through the content manager only once per key; later calls with the same key
		/// ignore path.
		/// </summary>
		public void LoadTexture(string key, string path)
		{
			bool flag = !this.textures.ContainsKey(key);
			if (flag)
			{
				this.textures.Add(key, this.contentManager.Load<Texture2D>(path));
			}
		}

		public void LoadMap(string key, string path)
		{
			bool flag = !this.loadedModels.ContainsKey(key);
			if (flag)
			{
				// The loading text shows the key and the original path, before the replacement
				// below.
				this.clock.SetLoadingText(StringTable.aFs() + key + StringTable.ma() + path);
				path = path.Replace(StringTable.Text307(), StringTable.Text138());
				this.loadedModels.Add(key, new CachedModel(this.contentManager, path));
			}
		}

		private string PickLabel(string line, out int kind)
		{
			kind = 1;
			bool flag = this.clock.IsNightLine(line);
			bool flag2 = true;
			string text = StringTable.aFT();
			string text2 = StringTable.aFt();
			string text3 = StringTable.aFT();
			string fleetStyle = this.clock.GetFleetStyle();
			string[] array = new string[]
			{
				StringTable.aFU(),
				StringTable.aFu(),
				StringTable.aFV(),
				StringTable.aFv(),
				StringTable.aFW()
			};
			// An unrecognised fleet style is replaced by one of the five known styles, picked at
			// random.
			bool unknownStyle = !array.Contains(fleetStyle);
			if (unknownStyle)
			{
				fleetStyle = array[GeometryUtil.SharedRandom.Next(0, array.Length)];
			}
			string text5 = fleetStyle;
			// Sets the three candidate labels for the style. Any label a style does not set keeps
			// its aFT/aFt/aFT default.
			if (text5 == StringTable.aFU())
			{
				text = StringTable.aFT();
				text2 = StringTable.aFt();
				text3 = StringTable.aFT();
			}
			else if (text5 == StringTable.aFu())
			{
				text = StringTable.aFw();
				text2 = StringTable.aFX();
				text3 = StringTable.aFx();
			}
			else if (text5 == StringTable.aFV())
			{
				text = StringTable.aFY();
				text2 = StringTable.aFy();
			}
			else if (text5 == StringTable.aFv())
			{
				text = StringTable.aFZ();
				text3 = StringTable.aFZ();
			}
			else if (text5 == StringTable.aFW())
			{
				text = StringTable.aFY();
				text2 = StringTable.aFy();
			}
			bool flag4 = flag;
			string result;
			if (flag4)
			{
				// Random.Next(1, 3) yields 1 or 2, so this is an even chance. On this branch night
				// lines otherwise get aFt.
				bool flag5 = GeometryUtil.SharedRandom.Next(1, 3) == 2;
				if (flag5)
				{
					result = StringTable.aFy();
				}
				else
				{
					bool flag6 = GeometryUtil.SharedRandom.Next(1, 3) == 2 && !flag2;
					if (flag6)
					{
						result = StringTable.aFz();
					}
					else
					{
						result = StringTable.aFt();
					}
				}
			}
			else
			{
				// On day lines, Next(1, 5) == 2 gives aFy with a chance of 1 in 4.
				bool flag7 = GeometryUtil.SharedRandom.Next(1, 5) == 2;
				if (flag7)
				{
					result = StringTable.aFy();
				}
				else
				{
					// Next(1, 4) == 2, a chance of 1 in 3, selects kind 2 and an even pick between
					// text and text3.
					bool flag8 = GeometryUtil.SharedRandom.Next(1, 4) == 2;
					if (flag8)
					{
						kind = 2;
						bool flag9 = GeometryUtil.SharedRandom.Next(1, 3) == 2;
						if (flag9)
						{
							result = text;
						}
						else
						{
							result = text3;
						}
					}
					else
					{
						bool flag10 = GeometryUtil.SharedRandom.Next(1, 5) == 2 && !flag2;
						if (flag10)
						{
							result = StringTable.aFz();
						}
						else
						{
							bool flag11 = GeometryUtil.SharedRandom.Next(1, 3) == 2;
							if (flag11)
							{
								result = text2;
							}
							else
							{
								// Lines with weekend service on days where VratitDenVtydnu returns
								// 6 or 0 use kind 1 with text or text3. Everything else falls back
								// to text2.
								bool hasWeekendService = this.clock.HasWeekendService(line);
								if (hasWeekendService)
								{
									bool isWeekend = this.context.Clock.VratitDenVtydnu() == 6 || this.context.Clock.VratitDenVtydnu() == 0;
									if (isWeekend)
									{
										kind = 1;
										bool flag14 = GeometryUtil.SharedRandom.Next(1, 3) == 2;
										if (flag14)
										{
											return text;
										}
										return text3;
									}
								}
								result = text2;
							}
						}
					}
				}
			}
			return result;
		}

		public void ClearDepartures()
		{
			// The loop ends only if RemoveObjectsById takes the record at trains[0] out of trains.
			while (this.trains.Count > 0)
			{
				this.RemoveObjectsById(this.trains[0].Kind);
			}
		}
	}
}
