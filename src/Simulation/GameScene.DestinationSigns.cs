/*
 * Sets up a route run and then drives it. FormatText either shows one of eight fixed sign sets
 * when the route equals StringTable.Text404, or parses the route's slash-separated data into timed
 * stop arrivals, sign text, announcements and spawned pedestrians. ShowSignText queues text on
 * each sign material or pre-renders paged stop lists. AnimateSigns later turns queued text into
 * textures once a countdown kept in Shininess runs out. SpawnPedestrians fills the pedestrians
 * list from the arrivals, and SetVolume, BoardPedestrians, FindNearestVehicle and the counting
 * methods move them between stop, door and vehicle while keeping passengerCount,
 * waitingPassengerCount and activeAgentCount. FormatText appends to arrivals without clearing it,
 * so ClearArrivals resets that list and the counters between runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;
using System.Linq;
using Resources;
using Simulation2;

namespace Simulation
{
	internal partial class GameScene : IGameScreen
	{
		/// <summary>
		/// Returns StringTable.Text48 followed by one StringTable.Text138-separated entry for each
		/// times line found in the route data. It also fills arrivals, the sign text, the camera
		/// stop list, the announcer and the pedestrians as side effects.
		/// </summary>
		public string FormatText(string routeName, bool useHostTime, string variant = "A")
		{
			string result = StringTable.Text48();
			// The true branch handles the special route value and needs no route data from the
			// feed; the false branch parses the data returned by feed.GetLineData.
			switch (routeName == StringTable.Text404())
			{
				case true:
					// Each known variant sets a translated header, shows a fixed sign set and
					// reports the driver to the feed. If variant matches none of the eight, only
					// the camera stop list below is updated, using whatever headerText already
					// holds.
					if (variant == StringTable.tp())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zo());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aic()), environment.GameWorld.Translate(StringTable.aic()), StringTable.ZM(), true, StringTable.Text48(), StringTable.Text183(), StringTable.Text48(), StringTable.Text48());
						feed.SendStatus(StringTable.aiD() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.tQ())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zQ());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aiE()), environment.GameWorld.Translate(StringTable.aiE()), StringTable.ZS(), true, StringTable.Text48(), StringTable.Text181(), StringTable.Text48(), StringTable.Text183());
						feed.SendStatus(StringTable.aie() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.tq())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zr());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aiF()), environment.GameWorld.Translate(StringTable.aiF()), StringTable.RK(), true, StringTable.Text48(), StringTable.Text181(), StringTable.Text48(), StringTable.vt());
						feed.SendStatus(StringTable.aif() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.GetString466())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zT());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aiG()), environment.GameWorld.Translate(StringTable.aig()), StringTable.RJ(), true, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
						feed.SendStatus(StringTable.aiH() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.tR())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zu());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aih()), environment.GameWorld.Translate(StringTable.aih()), StringTable.Text48(), true, StringTable.Text48(), StringTable.ZH(), StringTable.Text48(), StringTable.ZH());
						feed.SendStatus(StringTable.aiI() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.tr())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zW());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aii()), environment.GameWorld.Translate(StringTable.aiJ()), StringTable.Text48(), false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
						feed.SendStatus(StringTable.aij() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.tS())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zx());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aiK()), environment.GameWorld.Translate(StringTable.aiK()), StringTable.Text48(), false, StringTable.Text48(), StringTable.vt(), StringTable.Text48(), StringTable.vt());
						feed.SendStatus(StringTable.aik() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					else if (variant == StringTable.ts())
					{
						config.headerText = environment.GameWorld.Translate(StringTable.zZ());
						ShowSignText(StringTable.Text48(), environment.GameWorld.Translate(StringTable.aiL()), environment.GameWorld.Translate(StringTable.ail()), StringTable.Text48(), true, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.vt());
						feed.SendStatus(StringTable.aiM() + driverId.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + feed.GetClientTag());
					}
					// The stop list for this branch is the header plus a suffix, placed at a fixed
					// position of (1,1,1) instead of at a station.
					cameraController.LoadStopList(config.headerText + StringTable.aim(), new Vector3(1f));
					break;
				case false:
					{
						string destination = StringTable.Text48();
						string via = StringTable.Text48();
						string extra = StringTable.Text48();
						string stopNames = StringTable.Text48();
						string stopIndices = StringTable.Text48();
						string[] announcements = Array.Empty<string>();
						// These 30-slot arrays are only placeholders; a stop line replaces both of
						// them with arrays sized from the data.
						string[] stopIds = new string[30];
						string[] names = new string[30];
						Vector3 stopPosition = new Vector3(0f);
						string routeData = feed.GetLineData(routeName, variant);
						// Slot 0 holds the anchor stop id, and the StringTable.GetString443 marker
						// there means no insertion is active. The other slots are filled only when
						// an insertion line is parsed.
						string[] insertion = new string[]
						{
							StringTable.GetString443(), null, null, null, null
						};
						float demandFactor = 1f;
						using (StringReader reader = new StringReader(routeData))
						{
							// insertIndex lives outside the line loop, so the position found on a
							// stop line is still known when a later times line splices in the
							// extra interval.
							int insertIndex = 0;
							string line;
							while ((line = reader.ReadLine()) != null)
							{
								string[] parts = line.Split(new char[]
								{
									'/'
								});
								// The checks below are independent ifs on the first field, so a
								// line's kind depends only on parts[0]. Apart from the delay and
								// demand pair, every kind is tested on each line.
								bool isHeaderLine = parts[0] == StringTable.Text404();
								if (isHeaderLine)
								{
									destination = parts[2].Replace(StringTable.aCZ(), StringTable.Text342());
									destination = destination.Replace(StringTable.aCY(), StringTable.Text138());
									via = parts[4];
									// A sixth field is taken as the extra text only when the line
									// has exactly six fields; with more, it is ignored.
									bool hasExtra = parts.Count<string>() == 6;
									if (hasExtra)
									{
										extra = parts[5];
									}
								}
								bool isInsertionLine = parts[0] == StringTable.Text341();
								if (isInsertionLine)
								{
									// Insertion fields separated by ':' are: anchor stop id,
									// inserted stop id, chance, interval before, and interval
									// after the inserted stop.
									insertion = parts[1].Split(new char[]
									{
										':'
									});
									int chance = Convert.ToInt16(insertion[2]);
									// The insertion is kept only when Next(0, chance) returns 1.
									// For chance 4 that is one draw in four; for chance 1 the draw
									// is always 0, so the insertion is always dropped.
									bool skipInsertion = random.Next(0, chance) != 1;
									if (skipInsertion)
									{
										insertion[0] = StringTable.GetString443();
									}
								}
								bool isStopLine = parts[0] == StringTable.Text94();
								if (isStopLine)
								{
									stopIds = parts[1].Split(new char[]
									{
										':'
									});
									bool hasInsertion = insertion[0] != StringTable.GetString443();
									if (hasInsertion)
									{
										// Finds the first stop equal to the anchor. If none
										// matches, insertIndex keeps its earlier value (0 at the
										// start) and the increment below then places the new stop
										// at index 1.
										for (int k = 0; k < stopIds.Count<string>(); k++)
										{
											bool isMatch = stopIds[k] == insertion[0];
											if (isMatch)
											{
												insertIndex = k;
												break;
											}
										}
										// The increment puts the inserted stop right after the
										// anchor. For example, anchor A in A:B:C gives insertIndex
										// 1, so the stops become A:X:B:C.
										insertIndex++;
										stopIds = GeometryUtil.InsertStringAt(stopIds, insertion[1], insertIndex);
									}
									stopIds = indexer.KeepNamedIds(stopIds, true);
									// names comes from the filtered ids, and the arrival loop
									// later reads names[index] for each id, so both arrays are
									// expected to line up.
									names = indexer.JoinNames(stopIds, true).Split(new char[]
									{
										'|'
									});
									bool hasNames = names.Count<string>() > 3;
									if (hasNames)
									{
										ushort counter = 0;
										// counter hits 3 at j = 3, 6, 9 and so on, so every third
										// name is sampled and the last two names are never taken.
										// With 10 names the loop runs j = 0..7 and keeps names 3
										// and 6.
										for (ushort j = 0; j < names.Count<string>() - 2; j += 1)
										{
											bool isThird = counter == 3;
											if (isThird)
											{
												bool hasStopNames = stopNames != StringTable.Text48();
												if (hasStopNames)
												{
													stopNames += StringTable.Text342();
													stopIndices += StringTable.Text342();
												}
												stopNames += names[(int)j];
												// Indices are appended alongside the names and are
												// later split on '|' into sampleIndices.
												stopIndices = stopIndices + j;
												counter = 0;
											}
											counter += 1;
										}
									}
								}
								bool isTimesLine = parts[0] == StringTable.GetString530();
								if (isTimesLine)
								{
									// stopPosition uses the first stop id, so a stop line must
									// come before the times line or the 30-slot placeholder is
									// read.
									stopPosition = indexer.GetStationPosition((int)Convert.ToInt16(stopIds[0]), 2, false);
									DateTime departure = environment.Clock.cas;
									bool fromHost = useHostTime;
									if (fromHost)
									{
										departure = feed.FixedTime;
									}
									else
									{
										string[] stops = distanceScaler.GetHourlyStops(routeName, variant);
										// A new departure is looked up when there is no hourly
										// list, when lastTag is not in it, or when a different
										// route was configured. Otherwise the stored arrivalTime
										// is reused.
										bool needsDeparture = stops == null || Array.IndexOf<string>(stops, lastTag) == -1 || configPath != routeName;
										if (needsDeparture)
										{
											departure = distanceScaler.FindNextDeparture(routeName, variant, startTime).Item1;
										}
										else
										{
											departure = arrivalTime;
										}
										// With more than one hourly departure, the schedule is
										// advanced past the one just taken.
										bool hasSeveralStops = distanceScaler.GetHourlyStops(routeName, variant).Length > 1;
										if (hasSeveralStops)
										{
											distanceScaler.AdvanceDeparture(routeName, variant, departure);
										}
									}
									// Drops the seconds so every arrival time lands on a whole
									// minute.
									departure = departure.AddSeconds((double)(-(double)departure.Second));
									int column = 2;
									// Times split into three columns: before 06:00 or after 19:59
									// use column 3, 06–09 and 13–16 use column 1, and 10–12 and
									// 17–19 use column 2. For example, 07:42 uses 1, 11:15 uses 2
									// and 21:05 uses 3.
									bool isNight = departure.Hour < 6 || departure.Hour > 19;
									if (isNight)
									{
										column = 3;
									}
									else
									{
										bool isPeak = departure.Hour < 10 && departure.Hour > 5 || departure.Hour < 17 && departure.Hour > 12;
										if (isPeak)
										{
											column = 1;
										}
										else
										{
											column = 2;
										}
									}
									int stopCount = stopIds.Count<string>();
									string[] intervals = new string[stopCount];
									bool insertionActive = insertion[0] != StringTable.GetString443();
									if (insertionActive)
									{
										string[] baseIntervals = parts[column].Split(new char[]
										{
											':'
										});
										// The after-interval is inserted at the new stop's slot
										// and the slot before it is overwritten. For example,
										// intervals 3:4 with insertion at index 1, before 1 and
										// after 2 give 1:2:4, so A→X is 1 minute, X→B is 2 and B→C
										// is 4.
										intervals = GeometryUtil.InsertStringAt(baseIntervals, insertion[4], insertIndex);
										intervals[insertIndex - 1] = insertion[3];
									}
									else
									{
										intervals = parts[column].Split(new char[]
										{
											':'
										});
									}
									int index = 0;
									// Each stop gets the current time before its interval is
									// added, so the first stop gets the departure itself. Stops
									// past the end of the intervals keep the last time.
									foreach (string stopId in stopIds)
									{
										FileTimestamp arrival = new FileTimestamp();
										arrival.CreatedAt = departure;
										arrival.FileName = names[index];
										arrival.Version = Convert.ToUInt16(stopId);
										arrivals.Add(arrival);
										bool hasInterval = index < intervals.Count<string>();
										if (hasInterval)
										{
											// Intervals are parsed as Int16 minutes, so a
											// non-numeric entry throws here.
											departure = departure.AddMinutes((double)Convert.ToInt16(intervals[index]));
										}
										index++;
									}
									result = result + StringTable.Text138() + parts[1];
								}
								bool isDelayLine = parts[0] == StringTable.GetString533();
								if (isDelayLine)
								{
									parts[1] = parts[1].Replace(StringTable.Text342(), StringTable.Text48());
									// The delay line sets delayLimit for the run after
									// StringTable.Text342 is stripped out; a value outside the
									// ushort range throws.
									delayLimit = Convert.ToUInt16(parts[1]);
								}
								else
								{
									bool isDemandLine = parts[0] == StringTable.GetString534();
									if (isDemandLine)
									{
										parts[1] = parts[1].Replace(StringTable.Text342(), StringTable.Text48());
										// The demand is stored in tenths: 15 becomes 1.5. It
										// becomes the rate for SpawnPedestrians.
										demandFactor = (float)Convert.ToInt16(parts[1]);
										demandFactor /= 10f;
									}
								}
								bool isAnnouncementLine = parts[0] == StringTable.ain();
								if (isAnnouncementLine)
								{
									// Announcement entries are ';'-separated and passed unchanged
									// to the announcer.
									announcements = parts[1].Split(new char[]
									{
										';'
									});
								}
							}
						}
						bool hasIndices = stopIndices != StringTable.Text48();
						if (hasIndices)
						{
							string[] indexParts = stopIndices.Split(new char[]
							{
								'|'
							});
							// sampleIndices is replaced only when at least one name was sampled;
							// otherwise it keeps its previous contents.
							sampleIndices = new ushort[indexParts.Count<string>()];
							for (ushort k = 0; k < sampleIndices.Count<ushort>(); k += 1)
							{
								sampleIndices[(int)k] = Convert.ToUInt16(indexParts[(int)k]);
							}
						}
						// Formats the same nine slots that ShowSignText uses, so the sign text can
						// be applied later from effectName.
						effectName = string.Format(StringTable.uL(), new object[]
						{
							routeName,
							destination,
							via,
							extra,
							StringTable.Text404(),
							stopNames,
							StringTable.Text48(),
							StringTable.Text48(),
							StringTable.Text48()
						});
						// Starts the run at the first arrival; arrivals must be non-empty here or
						// this index throws.
						currentStopId = arrivals[0].Version;
						currentStopIndex = 0;
						arrivalIndex = 0;
						arrivalCount = arrivals.Count<FileTimestamp>();
						// Pedestrians are spawned after arrivals is complete because spawning
						// picks destinations from later arrivals.
						SpawnPedestrians(demandFactor);
						stopHeading = indexer.GetRecordLevel(currentStopId);
						feed.SendStatus(string.Concat(new object[]
						{
							StringTable.aiO(),
							routeName,
							StringTable.Text249(),
							variant,
							StringTable.Mr(),
							driverId.Replace(StringTable.GetString603(), StringTable.Text48()),
							StringTable.Mr(),
							arrivals[0].CreatedAt.Hour,
							StringTable.Text405(),
							arrivals[0].CreatedAt.Minute,
							StringTable.Mr(),
							arrivals.Count<FileTimestamp>(),
							StringTable.Mr(),
							feed.GetClientTag()
						}));
						string summary = StringTable.Text48();
						Vector3[] positions = new Vector3[arrivals.Count];
						string[] stationNames = new string[arrivals.Count];
						bool[] enabledFlags = new bool[arrivals.Count];
						for (int n = 0; n < arrivals.Count<FileTimestamp>(); n++)
						{
							FileTimestamp entry = arrivals[n];
							positions[n] = indexer.GetStationPosition(entry.Version, 2, false);
							stationNames[n] = indexer.GetRecordName(entry.Version);
							enabledFlags[n] = indexer.IsRecordEnabled(entry.Version);
							bool hasSummary = summary != StringTable.Text48();
							if (hasSummary)
							{
								summary += StringTable.Text342();
							}
							// The summary lists, for each arrival, its name, its time in the
							// StringTable.UD format and an enabled marker, separated so
							// LoadStopList can show them. The camera is centred on the current
							// stop's level-0 position.
							summary = summary + entry.FileName + StringTable.Text138() + entry.CreatedAt.ToString(StringTable.UD()) + StringTable.Text138() + ((indexer.IsRecordEnabled(entry.Version)) ? StringTable.Text94() : StringTable.Text404());
						}
						cameraController.LoadStopList(summary, indexer.GetStationPosition(currentStopId, 0, false));
						announcer.Initialize(positions, stationNames, enabledFlags, announcements);
						break;
					}
			}
			return result;
		}

		/// <summary>
		/// Clears the per-run lists and counters that FormatText, SpawnPedestrians and SetVolume
		/// build up; footerText is reset as well.
		/// </summary>
		public void ClearArrivals()
		{
			arrivals.Clear();
			pedestrians.Clear();
			passengerCount = 0;
			waitingPassengerCount = 0;
			activeAgentCount = 0;
			arrivedCount = 0;
			countR = 0;
			footerText = StringTable.Text48();
		}

		/// <summary>
		/// Assigns text to every sign material in signDisplays, chosen by its column count and
		/// heading. Simple signs get text queued in ShaderName for AnimateSigns, while wide side
		/// and rear signs with a stop list get fully rendered page textures.
		/// </summary>
		public void ShowSignText(string line, string frontText, string sideText, string rearText, bool highlight, string stopList, string frontExtra = "", string frontSuffix = "", string sideExtra = "")
		{
			bool rearBuilt = false;
			bool sideBuilt = false;
			for (ushort i = 0; i < signDisplays.Count; i += 1)
			{
				MaterialData material = signDisplays[(int)i];
				// Multi-frame signs wait for flagAb and single-frame signs wait for flagI. When a
				// sign is not ready, the arguments are saved in effectName and the call returns,
				// leaving later signs untouched.
				bool notReady = !flagAb && material.Frames >= 2 || (material.Frames <= 1 && !flagI);
				if (notReady)
				{
					effectName = string.Format(StringTable.uL(), new object[]
					{
						line,
						frontText,
						sideText,
						rearText,
						highlight ? StringTable.Text94() : StringTable.Text404(),
						stopList,
						frontExtra,
						frontSuffix,
						sideExtra
					});
					return;
				}
				else
				{
					// Tests run from widest down, so the order matters. 130 columns is a front
					// sign, 115 columns facing 0° or 180° takes sideText, 115 otherwise is a side
					// sign, 105 not facing 0°/180° falls through to the rear branch, and 60 gets
					// rearText.
					bool isWide = material.Columns > 120;
					if (isWide)
					{
						material.ShaderName = backgroundRenderer.HyphenateText(line, frontText, material.Columns, highlight, frontExtra, frontSuffix);
						// Quality 0 makes AnimateSigns start rendering from the first row segment.
						material.Quality = 0;
					}
					else
					{
						bool isFrontFacing = material.Columns >= 100 && (material.Ambient.Y == 0f || material.Ambient.Y == 180f);
						if (isFrontFacing)
						{
							material.ShaderName = backgroundRenderer.HyphenateText(line, sideText, material.Columns, highlight, frontExtra, frontSuffix);
							material.Quality = 0;
						}
						else
						{
							bool isSide = material.Columns >= 110;
							if (isSide)
							{
								bool hasStops = stopList != StringTable.Text48() && line != StringTable.Text404();
								if (hasStops)
								{
									bool notBuilt = !sideBuilt;
									if (notBuilt)
									{
										bool inverted = false;
										// Inverted rendering is used for the special line id or
										// when custom sign texts are on.
										bool useInverted = lineId == StringTable.Text404() || customSignTexts;
										if (useInverted)
										{
											inverted = true;
										}
										string[] stops = stopList.Split(new char[]
										{
											'|'
										});
										// One page per stop plus a final page with the side text
										// alone. stopListPageCount is shared with the rear branch,
										// which overwrites it.
										stopListPageCount = (ushort)(stops.Count<string>() + 1);
										stopListPage = 0;
										normalTextures = new Texture2D[(int)stopListPageCount];
										for (ushort j = 0; j < stops.Count<string>(); j += 1)
										{
											// Each page renders the side text followed by one stop
											// into the render target, then copies it into a
											// texture of the sign's column width.
											normalTextures[(int)j] = backgroundRenderer.RenderGlyphRow(null, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, 0, material.Columns, backgroundRenderer.HyphenateText(line, sideText + StringTable.Text342() + stops[(int)j], material.Columns, highlight, sideExtra, StringTable.Text48()), inverted);
											normalTextures[(int)j] = backgroundRenderer.CopyTargetToTexture(normalTextures[(int)j], material.Columns);
										}
										normalTextures[(int)(stopListPageCount - 1)] = backgroundRenderer.RenderGlyphRow(null, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, 0, material.Columns, backgroundRenderer.HyphenateText(line, sideText + StringTable.Text342(), material.Columns, highlight, sideExtra, StringTable.Text48()), inverted);
										normalTextures[(int)(stopListPageCount - 1)] = backgroundRenderer.CopyTargetToTexture(normalTextures[(int)(stopListPageCount - 1)], material.Columns);
										// Flags keep several side signs in one call from
										// rebuilding the shared normalTextures array.
										sideBuilt = true;
									}
								}
								else
								{
									material.ShaderName = backgroundRenderer.HyphenateText(line, sideText, material.Columns, highlight, sideExtra, StringTable.Text48());
									material.Quality = 0;
								}
							}
							else
							{
								bool isRear = material.Columns >= 80;
								if (isRear)
								{
									bool hasRearStops = stopList != StringTable.Text48() && line != StringTable.Text404();
									if (hasRearStops)
									{
										bool rearNotBuilt = !rearBuilt;
										if (rearNotBuilt)
										{
											string[] rearStops = stopList.Split(new char[]
											{
												'|'
											});
											stopListPageCount = (ushort)(rearStops.Count<string>() + 1);
											// Rear pages go to secondaryTextures and are always
											// rendered inverted, unlike the side pages.
											secondaryTextures = new Texture2D[(int)stopListPageCount];
											for (ushort k = 0; k < rearStops.Count<string>(); k += 1)
											{
												secondaryTextures[(int)k] = backgroundRenderer.RenderGlyphRow(null, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, 0, material.Columns, backgroundRenderer.HyphenateText(line, sideText + StringTable.Text342() + rearStops[(int)k], material.Columns, highlight, sideExtra, StringTable.Text48()), true);
												secondaryTextures[(int)k] = backgroundRenderer.CopyTargetToTexture(secondaryTextures[(int)k], material.Columns);
											}
											secondaryTextures[(int)(stopListPageCount - 1)] = backgroundRenderer.RenderGlyphRow(null, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, 0, material.Columns, backgroundRenderer.HyphenateText(line, sideText + StringTable.Text342(), material.Columns, highlight, sideExtra, StringTable.Text48()), true);
											secondaryTextures[(int)(stopListPageCount - 1)] = backgroundRenderer.CopyTargetToTexture(secondaryTextures[(int)(stopListPageCount - 1)], material.Columns);
											rearBuilt = true;
										}
									}
									else
									{
										material.ShaderName = backgroundRenderer.HyphenateText(line, sideText, material.Columns, highlight, sideExtra, StringTable.Text48());
										material.Quality = 0;
									}
								}
								else
								{
									material.ShaderName = backgroundRenderer.HyphenateText(line, rearText, material.Columns, highlight, StringTable.Text48(), StringTable.Text48());
									material.Quality = 0;
								}
							}
						}
					}
				}
				// The modified material is written back into the list so the new text and quality
				// persist.
				signDisplays[(int)i] = material;
			}
		}

		/// <summary>
		/// Renders queued sign text when the countdown in Shininess drops below zero. This happens
		/// only while flagI is set, and backTextures[i] receives a copy of each result.
		/// </summary>
		public void AnimateSigns(float elapsed, bool immediate = false)
		{
			immediate = true;
			bool enabled = flagI;
			if (enabled)
			{
				for (ushort i = 0; i < signDisplays.Count<MaterialData>(); i += 1)
				{
					MaterialData material = signDisplays[(int)i];
					bool hasPending = material.ShaderName != StringTable.Text48();
					if (hasPending)
					{
						// The countdown falls by 7 per unit of elapsed, so a reset to 1 waits
						// about 0.14 and a reset to 0.04 about 0.006.
						material.Shininess -= 7f * elapsed;
						bool due = material.Shininess < 0f;
						if (due)
						{
							bool isSingleFrame = material.Frames <= 1;
							if (isSingleFrame)
							{
								// In the Kabina camera, or when immediate is set, the whole text
								// is drawn at once.
								bool showWhole = environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || immediate;
								if (showWhole)
								{
									material.NormalMap = backgroundRenderer.RenderGlyphRow(material.NormalMap, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, material.Quality, material.Columns, material.ShaderName, true);
									material.ShaderName = StringTable.Text48();
								}
								else
								{
									material.Shininess = 0.04f;
									// Otherwise only the first '.'-separated segment is drawn;
									// Quality is raised and the remaining segments are rejoined
									// with StringTable.NZ so later countdowns draw one row per
									// segment.
									string[] segments = material.ShaderName.Split(new char[]
									{
										'.'
									});
									material.NormalMap = backgroundRenderer.RenderGlyphRow(material.NormalMap, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, material.Quality, material.Columns, segments[0], true);
									material.ShaderName = StringTable.Text48();
									bool hasMore = segments.Count<string>() > 1;
									if (hasMore)
									{
										material.Quality++;
										for (ushort j = 1; j < segments.Count<string>(); j += 1)
										{
											bool needsSeparator = material.ShaderName != StringTable.Text48();
											if (needsSeparator)
											{
												material.ShaderName += StringTable.NZ();
											}
											material.ShaderName += segments[(int)j];
										}
									}
								}
							}
							else
							{
								bool inverted = false;
								bool useInverted = lineId == StringTable.Text404() || customSignTexts;
								if (useInverted)
								{
									inverted = true;
								}
								// Multi-frame signs draw the whole text in one pass and then wait
								// a full countdown of 1.
								material.Shininess = 1f;
								material.NormalMap = backgroundRenderer.RenderGlyphRow(material.NormalMap, material.IsTwoSided, material.AmbientColor, material.DiffuseColor, material.SpecularColor, material.Frames, material.Quality, material.Columns, material.ShaderName, inverted);
								material.ShaderName = StringTable.Text48();
							}
							backTextures[(int)i] = backgroundRenderer.CopyTargetToTexture(material.NormalMap, material.Columns);
						}
						signDisplays[(int)i] = material;
					}
				}
			}
		}

		/// <summary>
		/// Counts pedestrians whose IsEnabled is set; a pedestrian counts once no matter where it
		/// is.
		/// </summary>
		public int CountReadyPedestrians()
		{
			int count = 0;
			for (int i = 0; i < pedestrians.Count<SimulationState>(); i++)
			{
				SimulationState pedestrian = pedestrians[i];
				bool ready = pedestrian.IsEnabled;
				if (ready)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Handles pedestrians still waiting at the current stop (StartIndex matches and not
		/// aboard). A full vehicle or a departing one leaves them behind with WasLit set; ones
		/// within 20 of the vehicle otherwise board directly.
		/// </summary>
		public void BoardPedestrians(bool departing)
		{
			for (int i = 0; i < pedestrians.Count<SimulationState>(); i++)
			{
				SimulationState pedestrian = pedestrians[i];
				bool waitingHere = pedestrian.StartIndex == currentStopId && !pedestrian.WasVisible;
				if (waitingHere)
				{
					if (blocked)
					{
						pedestrian.WasLit = true;
						pedestrian.IsVisible = false;
					}
					else if (pedestrian.Pitch < 20f && !departing)
					{
						// Direct boarding moves one person from the waiting count to the passenger
						// count.
						passengerCount++;
						waitingPassengerCount--;
					}
					else
					{
						pedestrian.WasLit = true;
					}
					pedestrian.IsVisible = false;
					// Hidden pedestrians are turned to face 90° from the destination's bounds
					// line, and OffsetY mirrors that heading.
					Vector3[] bounds = indexer.GetTimetableBounds(pedestrian.EndIndex);
					float bearing = GeometryUtil.ComputeBearing(bounds[1], bounds[0]);
					pedestrian.OffsetZ = bearing + 90f;
					pedestrian.OffsetY = pedestrian.OffsetZ;
					pedestrians[i] = pedestrian;
				}
			}
		}

		/// <summary>
		/// For each arrival except the last, adds waiting pedestrians whose number depends on the
		/// stop's capacity, position along the route, half-hour demand curve, day factor, weather
		/// and rate.
		/// </summary>
		public void SpawnPedestrians(float rate)
		{
			for (int stopCount = arrivals.Count, i = 0; i < stopCount - 1; i++)
			{
				FileTimestamp stop = arrivals[i];
				float dayFactor = 1f;
				// A clock day value of 6 or any hour before 19 gives 0.4. Otherwise a day value of
				// 0 gives 0.2, and any other case keeps 1.0.
				if (environment.Clock.VratitDenVtydnu() == 6 || environment.Clock.cas.Hour < 19)
				{
					dayFactor -= 0.6f;
				}
				else if (environment.Clock.VratitDenVtydnu() == 0)
				{
					dayFactor -= 0.8f;
				}
				// Day values 5 and 6 add an evening boost for hours 19–23. For example, day 5 at
				// 21:00 gives 1.0 + 0.6 = 1.6, and day 6 at 20:00 gives 0.4 + 0.5 = 0.9.
				if (environment.Clock.VratitDenVtydnu() == 5 || environment.Clock.VratitDenVtydnu() == 6)
				{
					if (environment.Clock.cas.Hour == 19)
					{
						dayFactor += 0.3f;
					}
					else if (environment.Clock.cas.Hour == 20)
					{
						dayFactor += 0.5f;
					}
					else if (environment.Clock.cas.Hour == 21)
					{
						dayFactor += 0.6f;
					}
					else if (environment.Clock.cas.Hour == 22)
					{
						dayFactor += 0.5f;
					}
					else if (environment.Clock.cas.Hour == 23)
					{
						dayFactor += 0.2f;
					}
				}
				// Half-hour slot from 0 to 47, used to index curveTable. For example, 14:35 gives
				// 29.
				int slot = environment.Clock.cas.Hour * 2 + (environment.Clock.cas.Minute > 29 ? 1 : 0);
				// 100 / stopCount is integer division, so with 8 stops each step is 12. Stop 0
				// then gets 0.88 and stop 5 gets 0.28, so fewer people wait further along the
				// route.
				double falloff = (100 - 100 / stopCount * (i + 1)) / 100d;
				int waiting = indexer.GetTimetableLimit(stop.Version, 0);
				// A stop limit of 40 or more spawns nobody; lower limits leave more room for a
				// random draw of up to 39 - waiting.
				if (waiting < 40)
				{
					// Convert.ToInt16 rounds to the nearest integer. For example, waiting 10
					// drawing 20 with falloff 0.88, curve 1 and day 1 gives 17.6, which rounds to
					// 18.
					int count = Convert.ToInt16(random.Next(0, 40 - waiting) * falloff * curveTable[slot] * dayFactor);
					float weather = (demandTwo + cloudCover + demandThree) / 300f;
					float scale = rate * weather;
					// The weather term averages three values against 300. A sum of 150 with rate
					// 1.5 scales 18 to 13.5, which truncates to 13.
					count = (int)(count * scale);
					if (count > 0)
					{
						for (int j = 0; j < count; j++)
						{
							SimulationState pedestrian = new SimulationState();
							pedestrian.FrameCount = 0;
							pedestrian.IsVisible = false;
							pedestrian.StartIndex = stop.Version;
							pedestrian.IsSelected = true;
							pedestrian.Opacity = random.Next(20);
							pedestrian.LayerIndex = 1;
							pedestrian.IsEnabled = false;
							if (i + 1 < stopCount)
							{
								bool searching = true;
								int chance = 0;
								int destination = 0;
								while (searching)
								{
									// Draws a later stop until one is accepted. A limit of 40 is
									// never accepted; others are multiplied by a random factor
									// that is larger for larger limits, then accepted when Next(1,
									// chance) returns 1.
									destination = arrivals[random.Next(i + 1, stopCount)].Version;
									chance = indexer.GetTimetableLimit(destination, 1);
									if (chance != 40)
									{
										if (chance > 4 && chance < 8)
										{
											chance *= random.Next(1, 3);
										}
										else if (chance > 7 && chance < 15)
										{
											chance *= random.Next(3, 5);
										}
										else
										{
											chance *= random.Next(5, 8);
										}
										if (random.Next(1, chance) == 1)
										{
											pedestrian.EndIndex = destination;
											searching = false;
										}
									}
								}
							}
							pedestrian.WasVisible = false;
							pedestrian.WasLit = false;
							// About one pedestrian in three gets RowCount 4–6, ColumnCount 1 and
							// IsFrozen; the rest get RowCount 0–3.
							if (random.Next(3) == 1)
							{
								pedestrian.RowCount = random.Next(4, 7);
								pedestrian.ColumnCount = 1;
								pedestrian.IsFrozen = true;
							}
							else
							{
								pedestrian.RowCount = random.Next(0, 4);
								pedestrian.ColumnCount = 0;
								pedestrian.IsFrozen = false;
							}
							// ColorIndex 30–44 is later used as the walking speed in SetVolume.
							pedestrian.ColorIndex = random.Next(30, 45);
							pedestrians.Add(pedestrian);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the closest door that is not hidden and matches the feed's door
		/// side. Mode 0 allows every door, mode 1 only MeshIndex 1, and mode 2 MeshIndex 0 or 2.
		/// </summary>
		public int FindNearestVehicle(Vector3 position)
		{
			float bestDistance = 1E+09f;
			// If no door matches, the fallback is index 1, or 0 with one door, or -1 with no
			// doors.
			int best = Math.Min(1, doors.Count - 1);
			for (int i = 0; i < doors.Count<ObjectSettings>(); i++)
			{
				ObjectSettings door = doors[i];
				bool available = !door.IsHidden;
				if (available)
				{
					ushort mode = feed.GetDoorSide();
					bool matches;
					bool allDoors = mode == 0;
					if (allDoors)
					{
						matches = true;
					}
					else
					{
						bool frontOnly = mode == 1 && door.MeshIndex == 1;
						if (frontOnly)
						{
							matches = true;
						}
						else
						{
							matches = (mode == 2 && (door.MeshIndex == 0 || door.MeshIndex == 2));
						}
					}
					if (matches)
					{
						float distance = Vector3.Distance(door.Offset, position);
						bool closer = distance < bestDistance;
						if (closer)
						{
							bestDistance = distance;
							best = i;
						}
					}
				}
			}
			return best;
		}

		/// <summary>
		/// Moves pedestrians between platform, door and vehicle each frame. It acts only when
		/// nearestDistance is below 150, the vehicle is within 2000 of the current stop and its
		/// heading is within 10° of stopHeading.
		/// </summary>
		public void SetVolume(float elapsed)
		{
			// This per-stop height is added when a pedestrian steps up to the door and is also
			// passed to Walk.
			float heightOffset = indexer.GetRecordScale(currentStopId);
			if (nearestDistance < 150f)
			{
				bool slowed = false;
				bool approaching = false;
				bool vehicleAtStop = Vector3.Distance(landmarks[0].Origin, indexer.GetStationPosition(currentStopId, 2, false)) < 2000f && GeometryUtil.WrapAngleDifference((float)stopHeading, headPosition.Y, true) < 10f;
				if (vehicleAtStop)
				{
					for (int i = 0; i < pedestrians.Count; i++)
					{
						SimulationState pedestrian = pedestrians[i];
						if (pedestrian.IsVisible)
						{
							if (!pedestrian.WasVisible && !pedestrian.WasLit)
							{
								// While crossing is not allowed and the crowd is below 100,
								// waiting pedestrians head to a point 25 outside their nearest
								// door; this also halves every later walker's speed this frame.
								if (crowdLevel < 100f && !crossingAllowed)
								{
									pedestrian.LayerIndex = FindNearestVehicle(pedestrian.LastPosition);
									Vector3 target = GetSpotPosition(pedestrian.LayerIndex);
									approaching = true;
									target = GeometryUtil.MoveAlongHeading(target, headPosition.Y + 90f, 25f);
									pedestrian.Pitch = Vector3.Distance(pedestrian.LastPosition, target);
									pedestrian.OffsetZ = GeometryUtil.ComputeBearing(pedestrian.LastPosition, target);
								}
								// FrameCount tracks boarding: 0 means walking to the door, 1 means
								// at the door, and 2 means walking 25 inside.
								if (pedestrian.FrameCount == 1 && doors[pedestrian.LayerIndex].IsEnabled && crossingAllowed)
								{
									Vector3 inside = GetSpotPosition(pedestrian.LayerIndex);
									inside = GeometryUtil.MoveAlongHeading(inside, headPosition.Y - 90f, 25f);
									inside.Y = pedestrian.LastPosition.Y;
									pedestrian.Pitch = Vector3.Distance(pedestrian.LastPosition, inside);
									pedestrian.OffsetZ = GeometryUtil.ComputeBearing(pedestrian.LastPosition, inside);
									pedestrian.FrameCount = 2;
								}
								if (pedestrian.FrameCount == 0 && crossingAllowed)
								{
									pedestrian.LayerIndex = FindNearestVehicle(pedestrian.LastPosition);
									Vector3 door = GetSpotPosition(pedestrian.LayerIndex);
									door = GeometryUtil.MoveAlongHeading(door, headPosition.Y + 90f, 25f);
									door.Y = pedestrian.LastPosition.Y;
									pedestrian.Pitch = Vector3.Distance(pedestrian.LastPosition, door);
									pedestrian.OffsetZ = GeometryUtil.ComputeBearing(pedestrian.LastPosition, door);
									if (pedestrian.Pitch < 10f)
									{
										// Capacity comes from the two offsets minus 15, scaled by
										// scaleB. For example, offsets 40 and 35 with scaleB 1
										// give 60 places.
										int capacity = (int)((offsets[0] + offsets[1] - 15) * scaleB);
										if (capacity > passengerCount)
										{
											pedestrian.LastPosition.Y = GetSpotPosition(pedestrian.LayerIndex).Y + heightOffset;
											pedestrian.FrameCount = 1;
											blocked = false;
										}
										else if (!blocked)
										{
											// The full-vehicle notice plays once; blocked then
											// stays set until someone can step up, and
											// BoardPedestrians reads it too.
											config.PlayNotice(2, 6, environment.GameWorld.Translate(StringTable.aio()));
											blocked = true;
										}
									}
								}
							}
							// An aboard pedestrian with IsEnabled clear and Pitch under 80 lowers
							// the passenger and active counts.
							if (pedestrian.WasVisible && !pedestrian.IsEnabled && pedestrian.Pitch < 80f)
							{
								passengerCount--;
								activeAgentCount--;
							}
							// Pitch holds the remaining distance to the target; above 5 the
							// pedestrian still walks, otherwise the arrival handling below runs.
							if (pedestrian.Pitch > 5f)
							{
								pedestrian.IsLit = false;
								slowed = false;
								// A pedestrian who is not aboard is held while activeAgentCount is
								// nonzero and either negative or someone aboard is waiting at the
								// same door, unless the pedestrian is more than 60 away.
								bool mayMove = !(activeAgentCount != 0 && (activeAgentCount <= 0 || CountWaitingPedestrians(pedestrian.LayerIndex) != 0u) && !pedestrian.WasVisible) || pedestrian.Pitch > 60f;
								if (mayMove)
								{
									// Only the first visible, non-left-behind pedestrian in the
									// same aboard state within 30 and within 25° ahead counts.
									// Between 20 and 30 away it slows the walker; closer and
									// heading the same way (within 100°) it stops the walker via
									// IsLit; closer and heading otherwise it slows the walker.
									for (int j = 0; j < pedestrians.Count<SimulationState>(); j++)
									{
										SimulationState other = pedestrians[j];
										if (other.IsVisible && !other.WasLit)
										{
											float gap = Vector3.Distance(other.LastPosition, pedestrian.LastPosition);
											if (gap < 30f && pedestrian.WasVisible == other.WasVisible)
											{
												float bearing = GeometryUtil.ComputeBearing(pedestrian.LastPosition, other.LastPosition);
												if (GeometryUtil.WrapAngleDifference(pedestrian.OffsetZ, bearing, true) < 25f)
												{
													if (gap > 20f)
													{
														slowed = true;
													}
													else if (GeometryUtil.WrapAngleDifference(pedestrian.OffsetZ, other.OffsetZ, true) < 100f)
													{
														pedestrian.IsLit = true;
													}
													else
													{
														slowed = true;
													}
													break;
												}
											}
										}
									}
									if (!pedestrian.IsLit || !flagZ && pedestrian.WasVisible)
									{
										// A walker within 30 of a door that is not yet visible
										// after the brake is released makes it visible with
										// priority 0.
										if (brakeReleased && pedestrian.Pitch < 30f && !doors[pedestrian.LayerIndex].IsVisible)
										{
											doors[pedestrian.LayerIndex].IsVisible = true;
											doors[pedestrian.LayerIndex].Priority = 0;
										}
										bool moving = doors[pedestrian.LayerIndex].IsEnabled || pedestrian.FrameCount == 0 && pedestrian.Pitch > 20f || pedestrian.WasVisible && pedestrian.Pitch < 90f;
										if (moving)
										{
											// Speed starts at the pedestrian's ColorIndex. For
											// example, 40 slowed and 70 away gives 40 / 2.5 × 2 =
											// 32.
											float speed = pedestrian.ColorIndex;
											if (slowed | approaching)
											{
												speed /= 2.5f;
											}
											if (flagO && pedestrian.Pitch > 15f)
											{
												speed *= 3f;
											}
											else if (pedestrian.Pitch > 120f)
											{
												speed *= 3f;
											}
											else if (pedestrian.Pitch > 60f)
											{
												speed *= 2f;
											}
											pedestrian.Walk(speed, elapsed, hud, heightOffset);
										}
									}
								}
							}
							else
							{
								// An aboard pedestrian who reaches the destination stop leaves the
								// vehicle and the counts.
								if (pedestrian.WasVisible && currentStopId == pedestrian.EndIndex)
								{
									pedestrian.WasVisible = false;
									pedestrian.IsVisible = false;
									passengerCount--;
									activeAgentCount--;
								}
								else if (crossingAllowed && currentStopId == pedestrian.StartIndex && pedestrian.FrameCount == 2)
								{
									pedestrian.IsVisible = false;
									pedestrian.WasVisible = true;
									passengerCount++;
									waitingPassengerCount--;
									pedestrian.Pitch = 80f;
									Vector3[] bounds = indexer.GetTimetableBounds(pedestrian.EndIndex);
									float bearing = GeometryUtil.ComputeBearing(bounds[1], bounds[0]);
									pedestrian.OffsetZ = bearing + 90f;
									pedestrian.OffsetY = pedestrian.OffsetZ;
								}
							}
							pedestrians[i] = pedestrian;
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts aboard pedestrians assigned to the given door who are riding to the current stop,
		/// are not left behind and still have Pitch above 70. SetVolume uses this count to hold
		/// boarders at that door.
		/// </summary>
		public uint CountWaitingPedestrians(int spot)
		{
			uint count = 0u;
			for (int i = 0; i < pedestrians.Count<SimulationState>(); i++)
			{
				SimulationState pedestrian = pedestrians[i];
				bool skip = pedestrian.LayerIndex != spot || pedestrian.EndIndex != currentStopId || !pedestrian.WasVisible || pedestrian.WasLit || pedestrian.Pitch <= 70f;
				if (!skip)
				{
					count += 1u;
				}
			}
			return count;
		}
	}
}
