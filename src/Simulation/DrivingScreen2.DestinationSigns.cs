using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using Simulation2;
using static JalnoNex.Kamera;

namespace Simulation
{
	internal partial class DrivingScreen2 : IGameScreen
	{
		public void Initialize()
		{
			this.interaction.suppressRender = true;
			string command = this.interaction.statusMessage;
			if (!(command == StringTable.Text48()))
			{
				this.interaction.statusMessage = StringTable.Text48();
				string[] parts = command.Split(new Char[]
				{
					'/'
				});
				if (!(parts[0] != StringTable.Text404()))
				{
					this.isResetting = false;
					this.context.IsDirty = (true);
					this.isVisible = (false);
					this.musicName = ((parts[1]));
					this.effectName = ((parts[2]));
					this.lastCheckpoint = ((this.inputState.ResolveRoute(this.musicName, this.effectName)));
					this.textureName = ((StringTable.Text48()));
					this.fontName = ((StringTable.Text48()));
					this.isSpectating = (false);
					this.isCustomized = (false);
					this.ResetRouteState();
					this.FormatText(this.musicName, false, this.effectName);
					this.Refresh();
					this.meshRenderer.LoadPathData(this.musicName, this.effectName);
					this.context.IsDirty = (false);
					this.interaction.showDialog = (false);
					this.sfxTrack = ((System.Convert.ToUInt16(0)));
					this.isPhotoMode = (false);
					this.isLeftPressed = (false);
					this.isGameOver = (false);
					this.cabEngaged = (false);
				}
				else if (parts[0] == StringTable.Text94() && !this.isHeadlampAuto)
				{
					this.interaction.StartSession(false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
				}
				else if (parts[0] == StringTable.GetString529())
				{
					ushort stopIndex = (ushort)(System.Convert.ToUInt16(parts[1]));
					if (stopIndex != this.gear)
					{
						if (stopIndex > this.gear)
						{
							this.sfxTrack = (ushort)((stopIndex - this.gear) * 4);
							if (this.sfxTrack > this.menuIndex)
							{
								this.sfxTrack = (this.menuIndex);
							}
							this.messages.PlayNotice((ushort)2, (short)10, (string.Format(this.context.GameWorld.Translate(StringTable.aiC()), this.sfxTrack)));
						}
						this.gear = (stopIndex);
						this.isResetting = (false);
						this.UpdateStopState(true);
						for (int i = 0; i < this.landmarks.Count; i++)
						{
							if (i == (int)this.gear)
							{
								if (this.landmarks.Count - 1 == i + 2)
								{
									this.isResetting = (true);
								}
								this.currentRoute = ((this.landmarks[i].Count));
								TimedRecord record = this.landmarks[i];
								record.IsActive = true;
								this.landmarks[i] = record;
							}
							else
							{
								if (i != (int)this.gear && this.landmarks[i].IsActive)
								{
									TimedRecord record = this.landmarks[i];
									record.IsActive = (false);
									this.landmarks[i] = record;
								}
							}
						}
						this.interaction.ResetSelection();
						this.isPitStop = ((this.meshRenderer.IsRecordEnabled(this.currentRoute)));
						this.playerIndex = ((this.meshRenderer.GetZoneGroup(this.currentRoute)));
						this.emissiveLevel = (0f);
						this.Refresh();
						this.isHornOn = (false);
						for (int j = 0; j < this.pickups.Count; j++)
						{
							if (this.pickups[j].EndIndex == this.currentRoute && this.pickups[j].WasVisible && !this.pickups[j].WasLit)
							{
								this.gauges[(int)this.pickups[j].LayerIndex].Latched = (true);
							}
						}
						this.audioManager.SetTarget((ushort)this.gear, true);
					}
				}
				else if (parts[0] != StringTable.GetString530())
				{
					if (parts[0] == StringTable.GetString531())
					{
						string labelKey = StringTable.Text48();
						this.isVisible = (true);
						this.difficultyLevel = 0;
						this.colorIndex = 0;
						int signIndex = 1;
						while ((ushort)signIndex < 5)
						{
							if (parts[signIndex] != StringTable.Text48())
							{
								labelKey = (System.IO.File.ReadAllText(parts[signIndex]).Split(new Char[]
								{
									'_'
								})[3]);
							}
							else
							{
								labelKey = (StringTable.Text48());
							}
							int i = 0;
							while (i < this.boneBindings.Count)
							{
								PlacedModel value = this.boneBindings[i];
								if (value.MaterialId <= 32 && (ushort)signIndex == 4)
								{
									value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
									value.Priority = (0);
									this.boneBindings[i] = value;
								}
								else
								{
									if (value.MaterialId <= 90 && (ushort)signIndex == 3)
									{
										value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
										value.Priority = (0);
										this.boneBindings[i] = value;
									}
									else
									{
										if (value.MaterialId <= 120 && (ushort)signIndex == 2)
										{
											value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
											value.Priority = (0);
											this.boneBindings[i] = value;
										}
										else
										{
											if (value.MaterialId > 120 && (ushort)signIndex == 1)
											{
												value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
												value.Priority = (0);
												this.boneBindings[i] = value;
											}
										}
									}
								}
								i++;
							}
							signIndex++;
						}
					}
				}
			}
			this.interaction.suppressRender = (false);
		}

		private void DrawModel(Model model, Matrix world)
		{
			Matrix[] transforms = ((new Matrix[model.Bones.Count]));
			model.CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh modelMesh in model.Meshes)
			{
				foreach (BasicEffect basicEffect in modelMesh.Effects)
				{
					basicEffect.View = (this.context.Camera.MaticeView());
					basicEffect.Projection = (this.context.Camera.MaticeProjection());
					basicEffect.World = (transforms[modelMesh.ParentBone.Index] * world);
				}
				modelMesh.Draw();
			}
		}

		public void Resume()
		{
			this.worldMatrix = ((GeometryUtil.RotationXDegrees(this.cabRotation.X)));
			this.viewMatrix = ((GeometryUtil.RotationYDegrees(this.cabRotation.Y)));
			this.projectionMatrix = ((GeometryUtil.RotationZDegrees(this.progressValue - this.cabRotation.Z - this.airDensity)));
			this.bones[0] = ((Matrix.CreateTranslation(-this.carPosition) * this.projectionMatrix * this.worldMatrix * this.viewMatrix * Matrix.CreateTranslation(new Vector3(this.lightDirection.X, this.lightDirection.Y + this.carPosition.Y + this.modelCenter.Y, this.lightDirection.Z))));
		}

		public void UpdateRotation()
		{
			this.cameraOffset = ((Matrix.CreateRotationY(MathHelper.ToRadians(11.25f * this.panPosition))));
		}

		public void SendHudState()
		{
			this.messages.stage = ((this.bestLap));
			this.messages.brakeValue = ((this.blurAmount));
			this.messages.powerValue = ((this.isCrashed ? 0f : this.brakeBias));
			this.messages.needleActive = this.isHeadlampAuto;
			this.messages.displayedCount = ((this.occupiedSlots));
			this.messages.speedLabel = ((Convert.ToString(System.Math.Truncate((double)(this.brightness / SimConstants.SpeedUnitsPerKmh)))));
			this.messages.currentSpeed = ((this.brightness / SimConstants.SpeedUnitsPerKmh));
			this.messages.speed = ((this.alphaValue));
			this.messages.gearSelector = (((short)this.crashCount));
			this.messages.ApplySeatFlags(this.GetActiveFlags(), this.actorController.GetPartState(SlotKind.Slot6), this.actorController.GetPartState(SlotKind.Slot5), this.expressMode, this.isHornOn, this.brakeApplied, this.bellStarted, this.progressValue != 0f, this.actorController.GetState(false), this.actorController.GetPartState(SlotKind.Slot4), this.alphaValue < 35f, this.hornArmed, this.armedForStop && !this.hasCheckpoint, this.isRightPressed, !this.emergencyBraking && this.isDrifting && this.brakePressure < 100f, this.emergencyBraking, this.doorsOpen);
			this.messages.SetRunning(this.context.Light.jeTma);
		}

		public void Pause2()
		{
			this.interaction.Draw();
		}

		public int GetIndex(bool useMaximum = false)
		{
			if (useMaximum)
			{
				return (int)this.maxHealth;
			}
			return (int)this.checkpointTimes[((int)((ushort)1))];
		}

		public string GetLabel()
		{
			return StringTable.Text48();
		}

		public string GetName()
		{
			return (this.alphaValue.ToString() + StringTable.Mr() + this.difficulty + StringTable.Mr() + this.nearPlane.ToString() + StringTable.Mr() + ((int)this.cabPosition.X).ToString() + StringTable.Mr() + ((int)this.cabPosition.Z).ToString() + StringTable.Mr() + ((int)this.cabRotation.Y).ToString() + StringTable.Mr() + this.inputState.GetClientTag());
		}

		public bool[] GetActiveFlags()
		{
			bool[] flags = ((new bool[this.gauges.Count]));
			for (int i = 0; i < this.gauges.Count; i++)
			{
				if (this.gauges[i].IsMoving || this.gauges[i].IsOpen())
				{
					flags[i] = true;
				}
				else
				{
					flags[i] = false;
				}
			}
			return flags;
		}

		public string GetDescription()
		{
			this.fuelLevel = 0f;
			return (this.musicName + StringTable.Text249() + this.effectName + StringTable.Ri() + this.defaultFolder + StringTable.Ri() + this.pickupCount + StringTable.Ri() + this.occupiedSlots + StringTable.Ri() + this.currentRoute);
		}

		public void SetSpeed(float ana)
		{
			for (int i = 0; i < this.gauges.Count; i++)
			{
				if (this.bestLap > 0 || (this.bestLap == 0 && this.gauges[i].StartMode == 1))
				{
					if (this.gauges[i].WasActive && !this.gauges[i].IsOpen())
					{
						this.soundInstances2[this.gauges[i].MainLabel].Stop();
						if (this.gauges[i].VariantIndex != 1 && this.gauges[i].StartMode == 1 && this.soundInstances2.ContainsKey(StringTable.ajI()))
						{
							this.soundInstances2[StringTable.ajI()].Play();
						}
						else
						{
							this.soundInstances2[this.gauges[i].SecondaryLabel].Play();
						}
					}
					else
					{
						if (!this.gauges[i].WasActive && this.gauges[i].IsOpen())
						{
							this.soundInstances2[this.gauges[i].SecondaryLabel].Stop();
							this.soundInstances2[this.gauges[i].MainLabel].Play();
						}
					}
					this.gauges[i].Animate(ana);
				}
			}
		}

		public bool CanAccept(ushort value)
		{
			return value == this.previousGear && this.brightness < 250f;
		}

		public string FormatText(string text, bool want, string title = "A")
		{
			this.difficultyLevel = (ushort)0;
			this.colorIndex = (ushort)0;
			string result = (StringTable.Text48());
			if (text == StringTable.Text404())
			{
				if (title == StringTable.tp())
				{
					this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zo()));
					this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aic()), this.context.GameWorld.Translate(StringTable.aic()), StringTable.ZM(), true, StringTable.Text48(), StringTable.Text183(), StringTable.Text48(), StringTable.Text48());
					this.inputState.SendStatus(StringTable.aiD() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
				}
				else
				{
					if (title == StringTable.tQ())
					{
						this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zQ()));
						this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aiE()), this.context.GameWorld.Translate(StringTable.aiE()), StringTable.ZS(), true, StringTable.Text48(), StringTable.Text181(), StringTable.Text48(), StringTable.Text183());
						this.inputState.SendStatus(StringTable.aie() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
					}
					else
					{
						if (title == StringTable.tq())
						{
							this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zr()));
							this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aiF()), this.context.GameWorld.Translate(StringTable.aiF()), StringTable.RK(), true, StringTable.Text48(), StringTable.Text181(), StringTable.Text48(), StringTable.vt());
							this.inputState.SendStatus(StringTable.aif() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
						}
						else
						{
							if (title == StringTable.GetString466())
							{
								this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zT()));
								this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aiG()), this.context.GameWorld.Translate(StringTable.aig()), StringTable.RJ(), true, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
								this.inputState.SendStatus(StringTable.aiH() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
							}
							else
							{
								if (title == StringTable.tR())
								{
									this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zu()));
									this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aih()), this.context.GameWorld.Translate(StringTable.aih()), StringTable.Text48(), true, StringTable.Text48(), StringTable.ZH(), StringTable.Text48(), StringTable.ZH());
									this.inputState.SendStatus(StringTable.aiI() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
								}
								else
								{
									if (title == StringTable.tr())
									{
										this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zW()));
										this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aii()), this.context.GameWorld.Translate(StringTable.aiJ()), StringTable.Text48(), false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
										this.inputState.SendStatus(StringTable.aij() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
									}
									else
									{
										if (title == StringTable.tS())
										{
											this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zx()));
											this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aiK()), this.context.GameWorld.Translate(StringTable.aiK()), StringTable.Text48(), false, StringTable.Text48(), StringTable.vt(), StringTable.Text48(), StringTable.vt());
											this.inputState.SendStatus(StringTable.aik() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
										}
										else
										{
											if (title == StringTable.ts())
											{
												this.messages.headerText = (this.context.GameWorld.Translate(StringTable.zZ()));
												this.UpdateLabelTextures(StringTable.Text48(), this.context.GameWorld.Translate(StringTable.aiL()), this.context.GameWorld.Translate(StringTable.ail()), StringTable.Text48(), true, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.vt());
												this.inputState.SendStatus(StringTable.aiM() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.aid() + this.inputState.GetClientTag());
											}
										}
									}
								}
							}
						}
					}
				}
				this.interaction.LoadStopList(this.messages.headerText + StringTable.aim(), new Vector3(1f));
			}
			else
			{
				string routeName = StringTable.Text48();
				string routeCode = (StringTable.Text48());
				string routeExtra = (StringTable.Text48());
				string stopIndexes = (StringTable.Text48());
				string stopNames = (StringTable.Text48());
				string[] groupDefinitions = System.Array.Empty<string>();
				string[] stopIds = ((new string[30]));
				string[] stopLabels = ((new string[30]));
				Vector3 firstStopPosition = ((new Vector3(0f)));
				string lineData = (this.inputState.GetLineData(text, title));
				string[] extraStop = new string[5];
				extraStop[0] = StringTable.GetString443();
				float passengerFactor = 1f;
				using (StringReader stringReader = new StringReader(lineData))
				{
					string line;
					int insertIndex = 0;
					while ((line = stringReader.ReadLine()) != null)
					{
						string[] fields = line.Split(new Char[]
						{
							'/'
						});
						if (fields[0] == StringTable.Text404())
						{
							routeName = fields[2].Replace(StringTable.aCZ(), StringTable.Text342());
							routeName = routeName.Replace(StringTable.aCY(), StringTable.Text138());
							routeCode = fields[4];
							if (fields.Count<string>() == 6)
							{
								routeExtra = fields[5];
							}
						}
						if (fields[0] == StringTable.Text341())
						{
							extraStop = fields[1].Split(new Char[]
							{
								':'
							});
							short odds = System.Convert.ToInt16(extraStop[2]);
							if (this.random.Next(0, (int)odds) != 1)
							{
								extraStop[0] = StringTable.GetString443();
							}
						}
						if (fields[0] == StringTable.Text94())
						{
							stopIds = fields[1].Split(new Char[]
							{
								':'
							});
							if (extraStop[0] != StringTable.GetString443())
							{
								for (int m = 0; m < stopIds.Count<string>(); m++)
								{
									if (stopIds[m] == extraStop[0])
									{
										insertIndex = m;
										break;
									}
								}
								insertIndex++;
								stopIds = GeometryUtil.InsertStringAt(stopIds, extraStop[1], insertIndex);
							}
							stopIds = this.meshRenderer.KeepNamedIds(stopIds, false);
							stopLabels = this.meshRenderer.JoinNames(stopIds, false).Split(new Char[]
							{
								'|'
							});
							if (stopLabels.Count<string>() > 3)
							{
								ushort step = 0;
								for (ushort i = 0; i < stopLabels.Count<string>() - 2; i++)
								{
									if (step == 3)
									{
										if (stopNames != StringTable.Text48())
										{
											stopNames += StringTable.Text342().ToString();
											stopIndexes += StringTable.Text342().ToString();
										}
										stopNames += (stopLabels[(int)i]);
										stopIndexes = (stopIndexes + i);
										step = 0;
									}
									step++;
								}
							}
						}
						if (fields[0] == StringTable.GetString530())
						{
							DateTime cas = this.context.Clock.cas;
							firstStopPosition = ((this.meshRenderer.GetStationPosition((int)System.Convert.ToInt16(stopIds[0]), (ushort)0, false)));
							if (want)
							{
								if (this.inputState.UseFixedTime)
								{
									cas = this.inputState.FixedTime;
								}
								else
								{
									float startDelay = (Vector3.Distance(firstStopPosition, this.cabPosition) / 300f);
									startDelay += (float)GeometryUtil.SharedRandom.Next(120, 240);
									startDelay = MathHelper.Clamp(startDelay, 60f, 900f);
									cas = cas.AddSeconds((double)startDelay);
								}
							}
							else
							{
								cas = this.interaction.currentTime;
							}
							cas = cas.AddSeconds((double)(-(double)cas.Second));
							int timesField = 2;
							if (cas.Hour < 6 || cas.Hour > 19)
							{
								timesField = 3;
							}
							else
							{
								if ((cas.Hour < 10 && cas.Hour > 5) || (cas.Hour < 17 && cas.Hour > 12))
								{
									timesField = 1;
								}
								else
								{
									timesField = 2;
								}
							}
							int stopCount = stopIds.Count<string>();
							string[] travelTimes = ((new string[stopCount]));
							if (extraStop[0] != StringTable.GetString443())
							{
								string[] routeTimes = fields[timesField].Split(new Char[]
								{
									':'
								});
								travelTimes = GeometryUtil.InsertStringAt(routeTimes, extraStop[4], insertIndex);
								travelTimes[insertIndex - 1] = extraStop[3];
							}
							else
							{
								travelTimes = fields[timesField].Split(new Char[]
								{
									':'
								});
							}
							int stopIndex = 0;
							foreach (string s in stopIds)
							{
								TimedRecord record = new TimedRecord();
								if (stopIndex == 0)
								{
									record.IsActive = true;
									this.currentRoute = ((System.Convert.ToInt16(s)));
								}
								else
								{
									record.IsActive = false;
								}
								record.IsLoaded = (false);
								record.Timestamp = (cas);
								record.Position = (this.meshRenderer.GetStationPosition((int)System.Convert.ToInt16(s), (ushort)0, false));
								record.Label = (stopLabels[stopIndex]);
								record.Count = (System.Convert.ToInt16(s));
								this.landmarks.Add(record);
								if (stopIndex < travelTimes.Count<string>())
								{
									cas = cas.AddMinutes((double)System.Convert.ToInt16(travelTimes[stopIndex]));
								}
								stopIndex++;
							}
							result = (result + StringTable.Text138() + fields[1]);
						}
						if (fields[0] == StringTable.GetString533())
						{
							fields[1] = fields[1].Replace(StringTable.Text342(), StringTable.Text48());
							this.menuIndex = ((System.Convert.ToUInt16(fields[1])));
						}
						else if (fields[0] == StringTable.GetString534())
						{
							fields[1] = fields[1].Replace(StringTable.Text342(), StringTable.Text48());
							passengerFactor = (float)(System.Convert.ToInt16(fields[1]));
							passengerFactor /= 10f;
						}
						if (fields[0] == StringTable.ain())
						{
							groupDefinitions = fields[1].Split(new Char[]
							{
								';'
							});
						}
					}
				}
				if (stopIndexes != StringTable.Text48())
				{
					string[] indexes = stopIndexes.Split(new char[]
					{
						Convert.ToChar("|")
					});
					this.roadIndices = ((new ushort[indexes.Count<string>()]));
					for (ushort i = 0; i < (ushort)this.roadIndices.Count<ushort>(); i += 1)
					{
						this.roadIndices[(int)i] = (Convert.ToUInt16(indexes[(int)i]));
					}
				}
				this.trackName = (string.Format(StringTable.uL(), new object[]
				{
					text,
					routeName,
					routeCode,
					routeExtra,
					StringTable.Text404(),
					stopNames,
					StringTable.Text48(),
					StringTable.Text48(),
					StringTable.Text48()
				}));
				this.gear = (0);
				this.SpawnPassengers(passengerFactor);
				this.playerIndex = ((this.meshRenderer.GetZoneGroup(this.currentRoute)));
				this.inputState.SendStatus(StringTable.aiO() + text + StringTable.Text249() + title + StringTable.Mr() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.Mr() + this.landmarks[0].Timestamp.Hour.ToString() + StringTable.Text405() + this.landmarks[0].Timestamp.Minute.ToString() + StringTable.Mr() + this.landmarks.Count<TimedRecord>().ToString() + StringTable.Mr() + this.inputState.GetClientTag());
				string stopList = (StringTable.Text48());
				var stopPositions = (new Microsoft.Xna.Framework.Vector3[this.landmarks.Count]);
				var stationNames = (new string[this.landmarks.Count]);
				var stopsEnabled = ((new bool[this.landmarks.Count]));
				for (int i = 0; i < this.landmarks.Count<TimedRecord>(); i++)
				{
					TimedRecord record = this.landmarks[i];
					stopPositions[i] = this.meshRenderer.GetStationPosition(record.Count, (ushort)0, true);
					stationNames[i] = this.meshRenderer.GetRecordName(record.Count);
					stopsEnabled[i] = this.meshRenderer.IsRecordEnabled(record.Count);
					if (stopList != StringTable.Text48())
					{
						stopList += StringTable.Text342().ToString();
					}
					stopList = (stopList + record.Label + StringTable.Text138() + record.Timestamp.ToString(StringTable.UD()) + StringTable.Text138() + (this.meshRenderer.IsRecordEnabled(record.Count) ? StringTable.Text94() : StringTable.Text404()));
				}
				this.interaction.LoadStopList(stopList, this.meshRenderer.GetStationPosition(this.currentRoute, (ushort)0, false));
				this.audioManager.Initialize(stopPositions, stationNames, stopsEnabled, groupDefinitions);
			}
			return result;
		}

		public void ResetRouteState()
		{
			this.landmarks.Clear();
			this.pickups.Clear();
			this.occupiedSlots = (0);
			this.deathCount = ((this.queuedAhead = (0)));
			this.shieldCount = ((this.rank = (0)));
			this.languageCode = ((StringTable.Text48()));
		}

		public void UpdateLabelTextures(string dName, string oznaceni, string nazev, string aDruh, bool BUSvyjizd, string aCile, string aCasyCil = "", string retezId = "", string suzeID = "")
		{
			bool wallTexturesBuilt = false;
			bool alternateTexturesBuilt = false;
			int i = 0;
			while (i < this.boneBindings.Count)
			{
				PlacedModel value = this.boneBindings[i];
				if (!(this.isRunning || value.ModelId < 2) || (value.ModelId <= 1 && !this.isReversing))
				{
					this.trackName = (string.Format(StringTable.uL(), new object[]
					{
						dName,
						oznaceni,
						nazev,
						aDruh,
						BUSvyjizd ? StringTable.Text94() : StringTable.Text404(),
						aCile,
						aCasyCil,
						retezId,
						suzeID
					}));
					return;
				}
				if (value.MaterialId > 120)
				{
					value.Label = (this.sceneLoader.HyphenateText(dName, oznaceni, value.MaterialId, BUSvyjizd, aCasyCil, retezId));
					value.Priority = (0);
				}
				else
				{
					if (value.MaterialId >= 110)
					{
						if (!(aCile == StringTable.Text48()) && dName != StringTable.Text404())
						{
							if (!alternateTexturesBuilt)
							{
								bool singleColor = this.musicName == StringTable.Text404() || this.isVisible;
								string[] destinations = aCile.Split(new Char[]
								{
									Convert.ToChar("|")
								});
								this.difficultyLevel = ((ushort)(destinations.Count<string>() + 1));
								this.colorIndex = ((0));
								this.alternateTextures = ((new Texture2D[(int)this.difficultyLevel]));
								for (ushort destinationIndex = 0; destinationIndex < (ushort)destinations.Count<string>(); destinationIndex += 1)
								{
									this.alternateTextures[(int)destinationIndex] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342() + destinations[(int)destinationIndex], value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), singleColor));
									this.alternateTextures[(int)destinationIndex] = (this.sceneLoader.CopyTargetToTexture(this.alternateTextures[(int)destinationIndex], value.MaterialId));
								}
								this.alternateTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342(), value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), singleColor));
								this.alternateTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.CopyTargetToTexture(this.alternateTextures[(int)this.difficultyLevel - 1], value.MaterialId));
								alternateTexturesBuilt = true;
							}
						}
						else
						{
							value.Label = (this.sceneLoader.HyphenateText(dName, nazev, value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()));
							value.Priority = (0);
						}
					}
					else
					{
						if (value.MaterialId >= 80)
						{
							if (!(aCile == StringTable.Text48()) && dName != StringTable.Text404())
							{
								if (!wallTexturesBuilt)
								{
									string[] destinations = aCile.Split(new Char[]
									{
										Convert.ToChar("|")
									});
									this.difficultyLevel = ((ushort)(destinations.Count<string>() + 1));
									this.wallTextures = ((new Texture2D[(int)this.difficultyLevel]));
									for (ushort destinationIndex = 0; destinationIndex < (ushort)destinations.Count<string>(); destinationIndex += 1)
									{
										this.wallTextures[(int)destinationIndex] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342() + destinations[(int)destinationIndex], value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), (bool)true));
										this.wallTextures[(int)destinationIndex] = (this.sceneLoader.CopyTargetToTexture(this.wallTextures[(int)destinationIndex], value.MaterialId));
									}
									this.wallTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342(), value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), (bool)true));
									this.wallTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.CopyTargetToTexture(this.wallTextures[(int)this.difficultyLevel - 1], value.MaterialId));
									wallTexturesBuilt = true;
								}
							}
							else
							{
								value.Label = (this.sceneLoader.HyphenateText(dName, nazev, value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()));
								value.Priority = (0);
							}
						}
						else
						{
							value.Label = (this.sceneLoader.HyphenateText(dName, aDruh, value.MaterialId, BUSvyjizd, StringTable.Text48(), StringTable.Text48()));
							value.Priority = (0);
						}
					}
				}
				this.boneBindings[i] = value;
				i++;
			}
		}

		public void AdvanceTextureAnimation(float ana, bool force = false)
		{
			force = true;
			if (this.isReversing)
			{
				for (ushort modelIndex = 0; modelIndex < this.boneBindings.Count<PlacedModel>(); modelIndex += 1)
				{
					PlacedModel value = this.boneBindings[(int)modelIndex];
					if (value.Label != StringTable.Text48())
					{
						value.Scale -= 7f * ana;
						if (value.Scale < 0f)
						{
							if (value.ModelId <= 1)
							{
								if (this.context.Camera.typ == CameraType.Kabina || force)
								{
									value.SecondaryTexture = (this.sceneLoader.RenderGlyphRow(value.SecondaryTexture, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, value.Priority, value.MaterialId, value.Label, true));
									value.Label = (StringTable.Text48());
								}
								else
								{
									value.Scale = 0.04f;
									string[] labelParts = value.Label.Split(new Char[]
									{
										'.'
									});
									value.SecondaryTexture = (this.sceneLoader.RenderGlyphRow(value.SecondaryTexture, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, value.Priority, value.MaterialId, labelParts[0], true));
									value.Label = (StringTable.Text48());
									if (labelParts.Count<string>() > 1)
									{
										value.Priority++;
										for (ushort i = 1; i < (ushort)labelParts.Count<string>(); i += 1)
										{
											if (value.Label != StringTable.Text48())
											{
												value.Label += StringTable.NZ();
											}
											value.Label += (labelParts[(int)i]);
										}
									}
								}
							}
							else
							{
								bool singleColor = this.musicName == StringTable.Text404() || this.isVisible;
								value.Scale = 1f;
								value.SecondaryTexture = (this.sceneLoader.RenderGlyphRow(value.SecondaryTexture, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, value.Priority, value.MaterialId, value.Label, singleColor));
								value.Label = (StringTable.Text48());
							}
							this.carTextures[(int)modelIndex] = (this.sceneLoader.CopyTargetToTexture(value.SecondaryTexture, value.MaterialId));
						}
						this.boneBindings[(int)modelIndex] = value;
					}
				}
			}
		}

		public int CountPending()
		{
			int pending = 0;
			for (int i = 0; i < this.pickups.Count<SimulationState>(); i++)
			{
				SimulationState state = this.pickups[i];
				if (!state.WasLit)
				{
					pending++;
				}
			}
			return pending;
		}

		public void UpdateStopState(bool clear)
		{
			for (int i = 0; i < this.pickups.Count<SimulationState>(); i++)
			{
				SimulationState state = this.pickups[i];
				if (state.StartIndex == this.currentRoute && !state.WasVisible)
				{
					if (state.Pitch < 20f && state.FrameCount == 1 && !clear)
					{
						state.WasVisible = true;
						state.IsVisible = false;
						this.occupiedSlots++;
						this.deathCount--;
						Vector3[] bounds = this.meshRenderer.GetTimetableBounds(state.EndIndex);
						float bearing = (GeometryUtil.ComputeBearing(bounds[1], bounds[0]));
						state.OffsetZ = bearing + 90f;
					}
					else
					{
						state.WasLit = true;
						state.IsVisible = false;
						Vector3[] bounds = this.meshRenderer.GetTimetableBounds(state.EndIndex);
						float bearing = (GeometryUtil.ComputeBearing(bounds[1], bounds[0]));
						state.OffsetZ = bearing + 90f;
					}
					this.pickups[i] = state;
				}
				else
				{
					if (state.EndIndex == this.currentRoute && state.WasVisible)
					{
						state.WasVisible = false;
						state.IsVisible = false;
						this.queuedAhead--;
						this.occupiedSlots--;
						this.pickups[i] = state;
					}
				}
			}
		}

		public void SpawnPassengers(float normalizace)
		{
			int stopCount = (this.landmarks.Count);
			for (int i = 0; i < stopCount - 1; i++)
			{
				TimedRecord record = (this.landmarks[i]);
				float demandFactor = 1f;
				if (this.context.Clock.VratitDenVtydnu() == 6 || this.context.Clock.cas.Hour < 19)
				{
					demandFactor -= 0.6f;
				}
				else
				{
					if (this.context.Clock.VratitDenVtydnu() == 0)
					{
						demandFactor -= 0.8f;
					}
				}
				if (this.context.Clock.VratitDenVtydnu() == 5 || this.context.Clock.VratitDenVtydnu() == 6)
				{
					if (this.context.Clock.cas.Hour == 19)
					{
						demandFactor += 0.3f;
					}
					else
					{
						if (this.context.Clock.cas.Hour == 20)
						{
							demandFactor += 0.5f;
						}
						else
						{
							if (this.context.Clock.cas.Hour == 21)
							{
								demandFactor += 0.6f;
							}
							else
							{
								if (this.context.Clock.cas.Hour == 22)
								{
									demandFactor += 0.5f;
								}
								else
								{
									if (this.context.Clock.cas.Hour == 23)
									{
										demandFactor += 0.2f;
									}
								}
							}
						}
					}
				}
				int halfHour = (int)(this.context.Clock.cas.Hour * 2 + (this.context.Clock.cas.Minute > 29 ? 1 : 0));
				double remainingShare = ((double)(100 - 100 / stopCount * (i + 1)) / 100.0);
				int value = (this.meshRenderer.GetTimetableLimit(record.Count, 0));
				int passengerCount = (Convert.ToInt16(this.random.Next(0, 40 - value) * remainingShare * this.heightProfile[halfHour] * demandFactor));
				float conditionFactor = (this.headingAngle + this.boilerPressure + this.cameraDistance + this.fuelLevel2) / 400f;
				float scale = normalizace * conditionFactor;
				passengerCount = ((int)((float)passengerCount * scale));
				if (passengerCount > 0)
				{
					for (int j = 0; j < passengerCount; j++)
					{
						SimulationState state = new SimulationState();
						state.FrameCount = 0;
						state.IsVisible = (false);
						state.StartIndex = (record.Count);
						state.IsSelected = (true);
						state.Opacity = (this.random.Next(20));
						state.LayerIndex = 1;
						if (i + 1 < stopCount)
						{
							bool searching = true;
							int destination = 0;
							int odds = 0;
							while (searching)
							{
								destination = this.landmarks[this.random.Next(i + 1, stopCount)].Count;
								odds = this.meshRenderer.GetTimetableLimit(destination, 1);
								if (odds > 4 && odds < 8)
								{
									odds = (odds * this.random.Next(1, 3));
								}
								else
								{
									if (odds > 7 && odds < 15)
									{
										odds = (odds * this.random.Next(3, 5));
									}
									else
									{
										odds = (odds * this.random.Next(5, 8));
									}
								}
								if (this.random.Next(1, odds) == 1)
								{
									state.EndIndex = (destination);
									searching = false;
								}
							}
						}
						state.WasVisible = (false);
						state.WasLit = (false);
						if (this.random.Next(3) == 1)
						{
							state.RowCount = (this.random.Next(4, 7));
							state.ColumnCount = (1);
							state.IsFrozen = (true);
						}
						else
						{
							state.RowCount = (this.random.Next(0, 4));
							state.ColumnCount = (0);
							state.IsFrozen = (false);
						}
						state.ColorIndex = (this.random.Next(30, 45));
						this.pickups.Add(state);
					}
				}
			}
		}

		public int FindNearestIndex(Microsoft.Xna.Framework.Vector3 position)
		{
			float nearestDistance = (4000f);
			int result = (1);
			int doorSide = this.inputState.GetDoorSide();
			for (int i = 0; i < this.gauges.Count; i++)
			{
				if (doorSide == 0 || (doorSide == 1 && this.gauges[i].StartMode == 1) || (doorSide == 2 && (this.gauges[i].StartMode == 0 || this.gauges[i].StartMode == 2)))
				{
					float distance = (Vector3.Distance(this.gauges[i].PivotOffset, position));
					if (distance < nearestDistance)
					{
						nearestDistance = (distance);
						result = (i);
					}
				}
			}
			return result;
		}
	}
}
