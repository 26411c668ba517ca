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
			string text = this.interaction.statusMessage;
			if (!(text == StringTable.Text48()))
			{
				this.interaction.statusMessage = StringTable.Text48();
				string[] array = text.Split(new Char[]
				{
					'/'
				});
				if (!(array[0] != StringTable.Text404()))
				{
					this.isResetting = false;
					this.context.IsDirty = (true);
					this.isVisible = (false);
					this.musicName = ((array[1]));
					this.effectName = ((array[2]));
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
				else if (array[0] == StringTable.Text94() && !this.isHeadlampAuto)
				{
					this.interaction.StartSession(false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
				}
				else if (array[0] == StringTable.GetString529())
				{
					ushort num2 = (ushort)(System.Convert.ToUInt16(array[1]));
					if (num2 != this.gear)
					{
						if (num2 > this.gear)
						{
							this.sfxTrack = (ushort)((num2 - this.gear) * 4);
							if (this.sfxTrack > this.menuIndex)
							{
								this.sfxTrack = (this.menuIndex);
							}
							this.messages.PlayNotice((ushort)2, (short)10, (string.Format(this.context.GameWorld.Translate(StringTable.aiC()), this.sfxTrack)));
						}
						this.gear = (num2);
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
								TimedRecord value2 = this.landmarks[i];
								value2.IsActive = true;
								this.landmarks[i] = value2;
							}
							else
							{
								if (i != (int)this.gear && this.landmarks[i].IsActive)
								{
									TimedRecord value3 = this.landmarks[i];
									value3.IsActive = (false);
									this.landmarks[i] = value3;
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
				else if (array[0] != StringTable.GetString530())
				{
					if (array[0] == StringTable.GetString531())
					{
						string labelKey = StringTable.Text48();
						this.isVisible = (true);
						this.difficultyLevel = 0;
						this.colorIndex = 0;
						int num = 1;
						while ((ushort)num < 5)
						{
							if (array[num] != StringTable.Text48())
							{
								labelKey = (System.IO.File.ReadAllText(array[num]).Split(new Char[]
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
								if (value.MaterialId <= 32 && (ushort)num == 4)
								{
									value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
									value.Priority = (0);
									this.boneBindings[i] = value;
								}
								else
								{
									if (value.MaterialId <= 90 && (ushort)num == 3)
									{
										value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
										value.Priority = (0);
										this.boneBindings[i] = value;
									}
									else
									{
										if (value.MaterialId <= 120 && (ushort)num == 2)
										{
											value.Label = (this.sceneLoader.FormatWithPadding(labelKey, value.MaterialId, value.MeshId));
											value.Priority = (0);
											this.boneBindings[i] = value;
										}
										else
										{
											if (value.MaterialId > 120 && (ushort)num == 1)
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
							num++;
						}
					}
				}
			}
			this.interaction.suppressRender = (false);
		}

		private void DrawModel(Model model, Matrix world)
		{
			Matrix[] array = ((new Matrix[model.Bones.Count]));
			model.CopyAbsoluteBoneTransformsTo(array);
			foreach (ModelMesh modelMesh in model.Meshes)
			{
				foreach (BasicEffect basicEffect in modelMesh.Effects)
				{
					basicEffect.View = (this.context.Camera.MaticeView());
					basicEffect.Projection = (this.context.Camera.MaticeProjection());
					basicEffect.World = (array[modelMesh.ParentBone.Index] * world);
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
			bool[] array = ((new bool[this.gauges.Count]));
			for (int i = 0; i < this.gauges.Count; i++)
			{
				if (this.gauges[i].IsMoving || this.gauges[i].IsOpen())
				{
					array[i] = true;
				}
				else
				{
					array[i] = false;
				}
			}
			return array;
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
				string[] array = System.Array.Empty<string>();
				string[] array2 = ((new string[30]));
				string[] array3 = ((new string[30]));
				Vector3 v = ((new Vector3(0f)));
				string str = (this.inputState.GetLineData(text, title));
				string[] array4 = new string[5];
				array4[0] = StringTable.GetString443();
				float num = 1f;
				using (StringReader stringReader = new StringReader(str))
				{
					string text4;
					int num10 = 0;
					while ((text4 = stringReader.ReadLine()) != null)
					{
						string[] array5 = text4.Split(new Char[]
						{
							'/'
						});
						if (array5[0] == StringTable.Text404())
						{
							routeName = array5[2].Replace(StringTable.aCZ(), StringTable.Text342());
							routeName = routeName.Replace(StringTable.aCY(), StringTable.Text138());
							routeCode = array5[4];
							if (array5.Count<string>() == 6)
							{
								routeExtra = array5[5];
							}
						}
						if (array5[0] == StringTable.Text341())
						{
							array4 = array5[1].Split(new Char[]
							{
								':'
							});
							short num11 = System.Convert.ToInt16(array4[2]);
							if (this.random.Next(0, (int)num11) != 1)
							{
								array4[0] = StringTable.GetString443();
							}
						}
						if (array5[0] == StringTable.Text94())
						{
							array2 = array5[1].Split(new Char[]
							{
								':'
							});
							if (array4[0] != StringTable.GetString443())
							{
								for (int m = 0; m < array2.Count<string>(); m++)
								{
									if (array2[m] == array4[0])
									{
										num10 = m;
										break;
									}
								}
								num10++;
								array2 = GeometryUtil.InsertStringAt(array2, array4[1], num10);
							}
							array2 = this.meshRenderer.KeepNamedIds(array2, false);
							array3 = this.meshRenderer.JoinNames(array2, false).Split(new Char[]
							{
								'|'
							});
							if (array3.Count<string>() > 3)
							{
								ushort step = 0;
								for (ushort num12 = 0; num12 < array3.Count<string>() - 2; num12++)
								{
									if (step == 3)
									{
										if (stopNames != StringTable.Text48())
										{
											stopNames += StringTable.Text342().ToString();
											stopIndexes += StringTable.Text342().ToString();
										}
										stopNames += (array3[(int)num12]);
										stopIndexes = (stopIndexes + num12);
										step = 0;
									}
									step++;
								}
							}
						}
						if (array5[0] == StringTable.GetString530())
						{
							DateTime cas = this.context.Clock.cas;
							v = ((this.meshRenderer.GetStationPosition((int)System.Convert.ToInt16(array2[0]), (ushort)0, false)));
							if (want)
							{
								if (this.inputState.UseFixedTime)
								{
									cas = this.inputState.FixedTime;
								}
								else
								{
									float num13 = (Vector3.Distance(v, this.cabPosition) / 300f);
									num13 += (float)GeometryUtil.SharedRandom.Next(120, 240);
									num13 = MathHelper.Clamp(num13, 60f, 900f);
									cas = cas.AddSeconds((double)num13);
								}
							}
							else
							{
								cas = this.interaction.currentTime;
							}
							cas = cas.AddSeconds((double)(-(double)cas.Second));
							int num14 = 2;
							if (cas.Hour < 6 || cas.Hour > 19)
							{
								num14 = 3;
							}
							else
							{
								if ((cas.Hour < 10 && cas.Hour > 5) || (cas.Hour < 17 && cas.Hour > 12))
								{
									num14 = 1;
								}
								else
								{
									num14 = 2;
								}
							}
							int num15 = array2.Count<string>();
							string[] array6 = ((new string[num15]));
							if (array4[0] != StringTable.GetString443())
							{
								string[] array7 = array5[num14].Split(new Char[]
								{
									':'
								});
								array6 = GeometryUtil.InsertStringAt(array7, array4[4], num10);
								array6[num10 - 1] = array4[3];
							}
							else
							{
								array6 = array5[num14].Split(new Char[]
								{
									':'
								});
							}
							int num16 = 0;
							foreach (string s in array2)
							{
								TimedRecord record = new TimedRecord();
								if (num16 == 0)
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
								record.Label = (array3[num16]);
								record.Count = (System.Convert.ToInt16(s));
								this.landmarks.Add(record);
								if (num16 < array6.Count<string>())
								{
									cas = cas.AddMinutes((double)System.Convert.ToInt16(array6[num16]));
								}
								num16++;
							}
							result = (result + StringTable.Text138() + array5[1]);
						}
						if (array5[0] == StringTable.GetString533())
						{
							array5[1] = array5[1].Replace(StringTable.Text342(), StringTable.Text48());
							this.menuIndex = ((System.Convert.ToUInt16(array5[1])));
						}
						else if (array5[0] == StringTable.GetString534())
						{
							array5[1] = array5[1].Replace(StringTable.Text342(), StringTable.Text48());
							num = (float)(System.Convert.ToInt16(array5[1]));
							num /= 10f;
						}
						if (array5[0] == StringTable.ain())
						{
							array = array5[1].Split(new Char[]
							{
								';'
							});
						}
					}
				}
				if (stopIndexes != StringTable.Text48())
				{
					string[] array8 = stopIndexes.Split(new char[]
					{
						Convert.ToChar("|")
					});
					this.roadIndices = ((new ushort[array8.Count<string>()]));
					for (ushort num17 = 0; num17 < (ushort)this.roadIndices.Count<ushort>(); num17 += 1)
					{
						this.roadIndices[(int)num17] = (Convert.ToUInt16(array8[(int)num17]));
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
				this.SpawnPassengers(num);
				this.playerIndex = ((this.meshRenderer.GetZoneGroup(this.currentRoute)));
				this.inputState.SendStatus(StringTable.aiO() + text + StringTable.Text249() + title + StringTable.Mr() + this.defaultFolder.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.Mr() + this.landmarks[0].Timestamp.Hour.ToString() + StringTable.Text405() + this.landmarks[0].Timestamp.Minute.ToString() + StringTable.Mr() + this.landmarks.Count<TimedRecord>().ToString() + StringTable.Mr() + this.inputState.GetClientTag());
				string a6 = (StringTable.Text48());
				var v2 = (new Microsoft.Xna.Framework.Vector3[this.landmarks.Count]);
				var s2 = (new string[this.landmarks.Count]);
				var b2 = ((new bool[this.landmarks.Count]));
				for (int num18 = 0; num18 < this.landmarks.Count<TimedRecord>(); num18++)
				{
					TimedRecord record2 = this.landmarks[num18];
					v2[num18] = this.meshRenderer.GetStationPosition(record2.Count, (ushort)0, true);
					s2[num18] = this.meshRenderer.GetRecordName(record2.Count);
					b2[num18] = this.meshRenderer.IsRecordEnabled(record2.Count);
					if (a6 != StringTable.Text48())
					{
						a6 += StringTable.Text342().ToString();
					}
					a6 = (a6 + record2.Label + StringTable.Text138() + record2.Timestamp.ToString(StringTable.UD()) + StringTable.Text138() + (this.meshRenderer.IsRecordEnabled(record2.Count) ? StringTable.Text94() : StringTable.Text404()));
				}
				this.interaction.LoadStopList(a6, this.meshRenderer.GetStationPosition(this.currentRoute, (ushort)0, false));
				this.audioManager.Initialize(v2, s2, b2, array);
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
			bool flag = false;
			bool flag2 = false;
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
							if (!flag2)
							{
								bool flag4 = this.musicName == StringTable.Text404() || this.isVisible;
								string[] array = aCile.Split(new Char[]
								{
									Convert.ToChar("|")
								});
								this.difficultyLevel = ((ushort)(array.Count<string>() + 1));
								this.colorIndex = ((0));
								this.alternateTextures = ((new Texture2D[(int)this.difficultyLevel]));
								for (ushort num = 0; num < (ushort)array.Count<string>(); num += 1)
								{
									this.alternateTextures[(int)num] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342() + array[(int)num], value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), flag4));
									this.alternateTextures[(int)num] = (this.sceneLoader.CopyTargetToTexture(this.alternateTextures[(int)num], value.MaterialId));
								}
								this.alternateTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342(), value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), flag4));
								this.alternateTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.CopyTargetToTexture(this.alternateTextures[(int)this.difficultyLevel - 1], value.MaterialId));
								flag2 = true;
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
								if (!flag)
								{
									string[] array2 = aCile.Split(new Char[]
									{
										Convert.ToChar("|")
									});
									this.difficultyLevel = ((ushort)(array2.Count<string>() + 1));
									this.wallTextures = ((new Texture2D[(int)this.difficultyLevel]));
									for (ushort num2 = 0; num2 < (ushort)array2.Count<string>(); num2 += 1)
									{
										this.wallTextures[(int)num2] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342() + array2[(int)num2], value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), (bool)true));
										this.wallTextures[(int)num2] = (this.sceneLoader.CopyTargetToTexture(this.wallTextures[(int)num2], value.MaterialId));
									}
									this.wallTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.RenderGlyphRow((Texture2D)null, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, (ushort)0, value.MaterialId, this.sceneLoader.HyphenateText(dName, nazev + StringTable.Text342(), value.MaterialId, BUSvyjizd, suzeID, StringTable.Text48()), (bool)true));
									this.wallTextures[(int)this.difficultyLevel - 1] = (this.sceneLoader.CopyTargetToTexture(this.wallTextures[(int)this.difficultyLevel - 1], value.MaterialId));
									flag = true;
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
				for (ushort num = 0; num < this.boneBindings.Count<PlacedModel>(); num += 1)
				{
					PlacedModel value = this.boneBindings[(int)num];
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
									string[] array = value.Label.Split(new Char[]
									{
										'.'
									});
									value.SecondaryTexture = (this.sceneLoader.RenderGlyphRow(value.SecondaryTexture, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, value.Priority, value.MaterialId, array[0], true));
									value.Label = (StringTable.Text48());
									if (array.Count<string>() > 1)
									{
										value.Priority++;
										for (ushort num2 = 1; num2 < (ushort)array.Count<string>(); num2 += 1)
										{
											if (value.Label != StringTable.Text48())
											{
												value.Label += StringTable.NZ();
											}
											value.Label += (array[(int)num2]);
										}
									}
								}
							}
							else
							{
								bool flag = this.musicName == StringTable.Text404() || this.isVisible;
								value.Scale = 1f;
								value.SecondaryTexture = (this.sceneLoader.RenderGlyphRow(value.SecondaryTexture, value.IsTinted, value.PrimaryTint, value.SecondaryTint, value.AccentTint, value.ModelId, value.Priority, value.MaterialId, value.Label, flag));
								value.Label = (StringTable.Text48());
							}
							this.carTextures[(int)num] = (this.sceneLoader.CopyTargetToTexture(value.SecondaryTexture, value.MaterialId));
						}
						this.boneBindings[(int)num] = value;
					}
				}
			}
		}

		public int CountPending()
		{
			int num = 0;
			for (int i = 0; i < this.pickups.Count<SimulationState>(); i++)
			{
				SimulationState state = this.pickups[i];
				if (!state.WasLit)
				{
					num++;
				}
			}
			return num;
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
						Vector3[] array = this.meshRenderer.GetTimetableBounds(state.EndIndex);
						float num = (GeometryUtil.ComputeBearing(array[1], array[0]));
						state.OffsetZ = num + 90f;
					}
					else
					{
						state.WasLit = true;
						state.IsVisible = false;
						Vector3[] array2 = this.meshRenderer.GetTimetableBounds(state.EndIndex);
						float num2 = (GeometryUtil.ComputeBearing(array2[1], array2[0]));
						state.OffsetZ = num2 + 90f;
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
			int num = (this.landmarks.Count);
			for (int i = 0; i < num - 1; i++)
			{
				TimedRecord record = (this.landmarks[i]);
				float num2 = 1f;
				if (this.context.Clock.VratitDenVtydnu() == 6 || this.context.Clock.cas.Hour < 19)
				{
					num2 -= 0.6f;
				}
				else
				{
					if (this.context.Clock.VratitDenVtydnu() == 0)
					{
						num2 -= 0.8f;
					}
				}
				if (this.context.Clock.VratitDenVtydnu() == 5 || this.context.Clock.VratitDenVtydnu() == 6)
				{
					if (this.context.Clock.cas.Hour == 19)
					{
						num2 += 0.3f;
					}
					else
					{
						if (this.context.Clock.cas.Hour == 20)
						{
							num2 += 0.5f;
						}
						else
						{
							if (this.context.Clock.cas.Hour == 21)
							{
								num2 += 0.6f;
							}
							else
							{
								if (this.context.Clock.cas.Hour == 22)
								{
									num2 += 0.5f;
								}
								else
								{
									if (this.context.Clock.cas.Hour == 23)
									{
										num2 += 0.2f;
									}
								}
							}
						}
					}
				}
				int num3 = (int)(this.context.Clock.cas.Hour * 2 + (this.context.Clock.cas.Minute > 29 ? 1 : 0));
				double num4 = ((double)(100 - 100 / num * (i + 1)) / 100.0);
				int value = (this.meshRenderer.GetTimetableLimit(record.Count, 0));
				int num5 = (Convert.ToInt16(this.random.Next(0, 40 - value) * num4 * this.heightProfile[num3] * num2));
				float num6 = (this.headingAngle + this.boilerPressure + this.cameraDistance + this.fuelLevel2) / 400f;
				float num7 = normalizace * num6;
				num5 = ((int)((float)num5 * num7));
				if (num5 > 0)
				{
					for (int j = 0; j < num5; j++)
					{
						SimulationState state = new SimulationState();
						state.FrameCount = 0;
						state.IsVisible = (false);
						state.StartIndex = (record.Count);
						state.IsSelected = (true);
						state.Opacity = (this.random.Next(20));
						state.LayerIndex = 1;
						if (i + 1 < num)
						{
							bool flag = true;
							int num8 = 0;
							int num10 = 0;
							while (flag)
							{
								num8 = this.landmarks[this.random.Next(i + 1, num)].Count;
								num10 = this.meshRenderer.GetTimetableLimit(num8, 1);
								if (num10 > 4 && num10 < 8)
								{
									num10 = (num10 * this.random.Next(1, 3));
								}
								else
								{
									if (num10 > 7 && num10 < 15)
									{
										num10 = (num10 * this.random.Next(3, 5));
									}
									else
									{
										num10 = (num10 * this.random.Next(5, 8));
									}
								}
								if (this.random.Next(1, num10) == 1)
								{
									state.EndIndex = (num8);
									flag = false;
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
			float num = (4000f);
			int result = (1);
			int num2 = this.inputState.GetDoorSide();
			for (int i = 0; i < this.gauges.Count; i++)
			{
				if (num2 == 0 || (num2 == 1 && this.gauges[i].StartMode == 1) || (num2 == 2 && (this.gauges[i].StartMode == 0 || this.gauges[i].StartMode == 2)))
				{
					float num3 = (Vector3.Distance(this.gauges[i].PivotOffset, position));
					if (num3 < num)
					{
						num = (num3);
						result = (i);
					}
				}
			}
			return result;
		}
	}
}
