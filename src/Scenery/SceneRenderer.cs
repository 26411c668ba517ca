using JalnoNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Simulation2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Scenery
{
	internal class SceneRenderer
	{
		private GameHost host;

		private SimulationContext context;

		private HudRenderer hud;

		private CabinScreen cabinScreen;

		private ContentManager content;

		private GraphicsDeviceManager graphics;

		public Vector3 Offset = Vector3.Zero;

		private MouseState previousMouse;

		private Effect cabinEffect;

		private Matrix baseRotation;

		private int[] overrideMeshIndices;

		private BoneOverride[] boneOverrides;

		private Vector2 mousePosition = Vector2.Zero;

		public Vector3 StartPosition;

		private Vector2 lastMousePosition;

		public List<PartData> Sliders = new List<PartData>();

		public List<BoneData> Triggers = new List<BoneData>();

		private Dictionary<string, Model> models = new Dictionary<string, Model>();

		private Dictionary<string, Matrix[]> boneTransforms = new Dictionary<string, Matrix[]>();

		private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

		private Dictionary<StateKind, int> stateCodes = new Dictionary<StateKind, int>();

		private int hoveredControl = -1;

		public int ActiveControl = -1;

		private int hoveredSlider = -1;

		public ClipData[] MeshStates;

		public bool IsDragging;

		public int SelectedSlider = -1;

		public bool interactiveMode;

		public int ActiveSequence;

		public bool useAlternateState;

		public bool isLoading;

		public bool isSwinging;

		public bool hitLimit;

		public bool ReachedTop;

		public bool ReachedBottom;

		public bool HasSpecial;

		private float speedometerFactor;

		private float gaugeFactor;

		private float elapsed;

		private float sliderPosition;

		private float currentX;

		private float currentY;

		private float currentZ;

		private float currentSpeed;

		public float TargetX;

		public float TargetY;

		public float TargetZ;

		public float TargetRoll;

		public float TargetHeading;

		private float targetSpeed;

		private int activeMeshIndex;

		public SceneRenderer(ContentManager contentManager, GraphicsDeviceManager graphicsManager, SimulationContext simulationContext, GameHost gameHost, HudRenderer hudRenderer, CabinScreen screen)
		{
			graphics = graphicsManager;
			content = contentManager;
			cabinScreen = screen;
			context = simulationContext;
			host = gameHost;
			hud = hudRenderer;
		}

		public string LoadScene(string sceneName, string variant = "")
		{
			List<ClipData> clips = new List<ClipData>();
			isLoading = true;
			context.Camera.jeInteraktivniKabina = true;
			context.Camera.jsouRealnaZpetnaZractka = Sliders.Count > 0;
			stateCodes.Add(StateKind.State2, 1203);
			stateCodes.Add(StateKind.State0, 1010);
			stateCodes.Add(StateKind.State1, 1244);
			stateCodes.Add(StateKind.State3, 1003);
			stateCodes.Add(StateKind.State4, 1008);
			stateCodes.Add(StateKind.State5, 1009);
			stateCodes.Add(StateKind.State25, 1017);
			stateCodes.Add(StateKind.State26, 1018);
			stateCodes.Add(StateKind.State27, 1019);
			stateCodes.Add(StateKind.State6, 1247);
			stateCodes.Add(StateKind.State7, 1248);
			stateCodes.Add(StateKind.State15, 1225);
			stateCodes.Add(StateKind.State8, 1213);
			stateCodes.Add(StateKind.State9, 1201);
			stateCodes.Add(StateKind.State10, 1202);
			stateCodes.Add(StateKind.State11, 1217);
			stateCodes.Add(StateKind.State12, 1219);
			stateCodes.Add(StateKind.State13, 1016);
			stateCodes.Add(StateKind.State14, 1223);
			stateCodes.Add(StateKind.State16, 1226);
			stateCodes.Add(StateKind.State17, 1227);
			stateCodes.Add(StateKind.State19, 1228);
			stateCodes.Add(StateKind.State18, 1229);
			stateCodes.Add(StateKind.State20, 1233);
			stateCodes.Add(StateKind.State21, 1234);
			stateCodes.Add(StateKind.State22, 1237);
			stateCodes.Add(StateKind.State23, 1239);
			stateCodes.Add(StateKind.State24, 1205);
			List<BoneOverride> overrides = new List<BoneOverride>();
			cabinEffect = content.Load<Effect>(StringTable.Text235());
			LoadModel(StringTable.Text236(), StringTable.Text237());
			using (Stream stream = TitleContainer.OpenStream(StringTable.Text238() + sceneName + StringTable.Text239()))
			{
				using (StreamReader streamReader = new StreamReader(stream))
				{
					string text = StringTable.Text48();
					while (streamReader.Peek() > -1)
					{
						string text2 = streamReader.ReadLine();
						string[] array = text2.Split(' ');
						array[1] = array[1].Replace(StringTable.Text141(), StringTable.Text48());
						array[1] = array[1].Replace(StringTable.Text142(), StringTable.Text48());
						string[] array2 = array[1].Split('/');
						if (array[0] == StringTable.Text114() || (array[0] == (StringTable.Text240() + variant) && variant != StringTable.Text48()))
						{
							LoadModel(StringTable.Text241(), StringTable.Text242() + sceneName + StringTable.Text138() + array2[0]);
						}
						else if (array[0] == StringTable.Text243())
						{
							LoadModel(StringTable.Text244(), StringTable.Text242() + sceneName + StringTable.Text138() + array2[0]);
						}
						else if (array[0] == StringTable.Text245())
						{
							StartPosition = GetMeshPosition(StringTable.Text241(), array[1]);
						}
						else if (array[0] == StringTable.Text246())
						{
							interactiveMode = (array[1] == StringTable.Text140());
						}
						else if (array[0] == StringTable.Text247())
						{
							if (array2[0] == StringTable.Text248())
							{
								BoneOverride boneOverride = new BoneOverride();
								boneOverride.MeshName = array2[1];
								boneOverride.Transform = Matrix.Identity;
								boneOverride.Mode = Convert.ToInt16(array2[2]);
								overrides.Add(boneOverride);
							}
							else
							{
								ClipData clip = new ClipData();
								clip.Frame = Convert.ToUInt16(array2[0]);
								clip.ClipName = array2[1];
								clip.Paused = false;
								if (clip.Frame == 1023)
								{
									HasSpecial = true;
								}
								else if (clip.Frame < 1000)
								{
									clip.Speed = Convert.ToSingle(array2[2]);
								}
								if (clip.Frame == 40)
								{
									speedometerFactor = Convert.ToSingle(array2[3]);
								}
								else if (clip.Frame == 49)
								{
									gaugeFactor = Convert.ToSingle(array2[3]);
								}
								if (clip.Frame < 1000)
								{
									if (clip.Frame == 24 || clip.Frame == 34)
									{
										clip.Repeat = 1;
									}
									else
									{
										clip.Repeat = 0;
									}
									if (array2.Length >= 6)
									{
										clip.Repeat = Convert.ToInt16(array2[5]);
									}
									if (array2.Length >= 5 && array2[3] != StringTable.Text48() && array2[4] != StringTable.Text48())
									{
										clip.Sound = array2[3];
										clip.Event = array2[4];
									}
								}
								clip.Start = 0;
								int[] source = new int[22]
								{
									3,
									4,
									5,
									6,
									8,
									9,
									10,
									11,
									12,
									18,
									19,
									20,
									21,
									22,
									25,
									26,
									27,
									29,
									30,
									31,
									32,
									36
								};
								if (Enumerable.Contains(source, clip.Frame))
								{
									clip.Start = 1;
								}
								else if (clip.Frame == 43 || clip.Frame == 44 || clip.Frame == 45 || clip.Frame == 46)
								{
									clip.Start = 2;
								}
								else if (clip.Frame >= 1000)
								{
									clip.Start = 3;
									if (array2[2] != StringTable.Text249())
									{
										clip.Repeat = Convert.ToInt16(array2[2]);
										clip.Speed = Convert.ToSingle(array2[3]);
										clip.Reverse = (array2[4] == StringTable.Text94());
										clip.Priority = Convert.ToInt16(array2[5]);
										clip.Enabled = (array2[6] == StringTable.Text94());
									}
								}
								clips.Add(clip);
							}
						}
						else if (array[0] == StringTable.Text250() || (array[0] == StringTable.Text251() + variant && variant != StringTable.Text48()))
						{
							if (!(variant != StringTable.Text48()) || array.Length <= 2)
							{
								textures.Add(array2[0], content.Load<Texture2D>(StringTable.Text242() + sceneName + StringTable.Text138() + array2[1]));
							}
							else if (variant == array[2])
							{
								textures.Add(array2[0], content.Load<Texture2D>(StringTable.Text242() + sceneName + StringTable.Text138() + array2[1]));
							}
						}
						else if (array[0] == StringTable.Text252())
						{
							this.baseRotation = GeometryUtil.RotationXFromString(array[1]);
						}
						else if (array[0] == StringTable.Text253() + variant)
						{
							text = array[1];
						}
						else if (array[0] == StringTable.Text254() && text == StringTable.Text48())
						{
							text = array[1];
						}
					}
					for (int num = clips.Count - 1; num >= 0; num--)
					{
						bool flag = false;
						for (int i = 0; i < models[StringTable.Text241()].Meshes.Count; i++)
						{
							if (models[StringTable.Text241()].Meshes[i].Name == clips[num].ClipName)
							{
								flag = true;
								break;
							}
						}
						if (!flag)
						{
							clips.RemoveAt(num);
						}
					}
					boneOverrides = overrides.ToArray();
					overrideMeshIndices = new int[overrides.Count];
					for (int j = 0; j < overrides.Count; j++)
					{
						for (int k = 0; k < models[StringTable.Text241()].Meshes.Count; k++)
						{
							if (models[StringTable.Text241()].Meshes[k].Name == overrides[j].MeshName)
							{
								overrideMeshIndices[j] = k;
								break;
							}
						}
					}
					MeshStates = clips.ToArray();
					return text;
				}
			}
		}

		public void UpdateInput(MouseState mouse, float deltaTime)
		{
			elapsed = deltaTime;
			mousePosition.X = mouse.X;
			mousePosition.Y = mouse.Y;
			if (TargetY == -150f)
			{
				targetSpeed = -15f;
			}
			if (currentSpeed != targetSpeed)
			{
				float num = targetSpeed - currentSpeed;
				if (Math.Abs(num) < 0.1f)
				{
					currentSpeed = targetSpeed;
				}
				else
				{
					currentSpeed += num * 10f * deltaTime;
				}
			}
			if (currentY != TargetY)
			{
				float num2 = TargetY - currentY;
				if (Math.Abs(num2) < 0.1f)
				{
					currentY = TargetY;
				}
				else
				{
					currentY += num2 * 7f * deltaTime;
				}
			}
			if (currentX != TargetX)
			{
				float num3 = TargetX - currentX;
				if (Math.Abs(num3) < 0.1f)
				{
					currentX = TargetX;
				}
				else
				{
					currentX += num3 * 10f * deltaTime;
				}
			}
			if (currentZ != TargetZ)
			{
				float num4 = TargetZ - currentZ;
				if (Math.Abs(num4) < 0.1f)
				{
					currentZ = TargetZ;
				}
				else
				{
					currentZ += num4 * 10f * deltaTime;
				}
			}
			if (host.ControlMode != 3 || context.FrameCounter == 2)
			{
				if (hoveredControl > -1 && ActiveControl == -1 && mouse.LeftButton == ButtonState.Pressed)
				{
					ActiveControl = hoveredControl;
				}
				if (mouse.LeftButton == ButtonState.Released)
				{
					ActiveControl = -1;
				}
				hoveredControl = -1;
				float num5 = previousMouse.X - mouse.X;
				float num6 = 0f;
				if (ActiveControl == 50 && hoveredSlider > -1)
				{
					for (int i = 0; i < Sliders.Count; i++)
					{
						if (Sliders[i].Order == hoveredSlider && Sliders[i].Layer == 0)
						{
							Sliders[i].Scale -= num5 * 5f * deltaTime;
							Sliders[i].Scale = MathHelper.Clamp(Sliders[i].Scale, Sliders[i].Weight, Sliders[i].Length);
							SelectedSlider = i;
						}
					}
				}
				else if (ActiveControl == 51 || ActiveControl == 1012 || ActiveControl == 1013)
				{
					if (MeshStates[activeMeshIndex].Speed > 0f)
					{
						MeshStates[activeMeshIndex].Time += num5 * 4f * deltaTime;
						MeshStates[activeMeshIndex].Time = MathHelper.Clamp(MeshStates[activeMeshIndex].Time, 0f, MeshStates[activeMeshIndex].Speed);
					}
					else
					{
						num6 = MeshStates[activeMeshIndex].Time;
						if (ActiveControl == 1013)
						{
							MeshStates[activeMeshIndex].Time += (0f - num5) * -8f * deltaTime;
							if (MeshStates[activeMeshIndex].Time >= 0f && num6 < -0.1f)
							{
								ReachedTop = true;
							}
							else if (MeshStates[activeMeshIndex].Time < -0.1f && num6 == 0f)
							{
								ReachedBottom = true;
							}
						}
						else
						{
							if (MeshStates[activeMeshIndex].Time <= 0f)
							{
								MeshStates[activeMeshIndex].Time += num5 * -4f * deltaTime;
							}
							if (ActiveControl == 1012)
							{
								if (MeshStates[activeMeshIndex].Time >= 0f && num6 < -0.1f)
								{
									hitLimit = true;
								}
								MeshStates[activeMeshIndex].Time = MathHelper.Clamp(MeshStates[activeMeshIndex].Time, MeshStates[activeMeshIndex].Speed, 0f);
								isSwinging = (Math.Abs(num6 - MeshStates[activeMeshIndex].Time) > 0.3f);
							}
						}
						MeshStates[activeMeshIndex].Time = MathHelper.Clamp(MeshStates[activeMeshIndex].Time, MeshStates[activeMeshIndex].Speed, 0f);
					}
				}
			}
			previousMouse = mouse;
		}

		public void DrawMeshes(Matrix world, Vector2 cursor, float speed, bool isActive, int lightState, float brightness = 1f)
		{
			Matrix value = world;
			world *= Matrix.CreateTranslation(-context.Camera.poziceRidice);
			Matrix identity;
			identity = Matrix.Identity;
			targetSpeed = speed;
			bool awn = false;
			bool flag = false;
			string text = StringTable.Text48();
			bool flag2 = true;
			bool flag3 = false;
			bool flag4 = true;
			bool flag5 = false;
			bool flag6 = false;
			ushort num = 0;
			Vector3 vector = new Vector3(216f, 255f, 0f);
			Vector3 posun_X = Vector3.Zero;
			string text2 = Math.Truncate(Math.Abs(speed) / SimConstants.SpeedUnitsPerKmh).ToString();
			for (int i = 0; i < models[StringTable.Text241()].Meshes.Count; i++)
			{
				if (overrideMeshIndices.Contains(i))
				{
					continue;
				}
				identity = Matrix.Identity;
				text = StringTable.Text48();
				flag2 = true;
				flag3 = false;
				flag4 = true;
				flag5 = false;
				flag6 = false;
				awn = false;
				flag = false;
				for (int j = 0; j < Enumerable.Count(MeshStates); j++)
				{
					ClipData clip = MeshStates[j];
					if (!(models[StringTable.Text241()].Meshes[i].Name == clip.ClipName))
					{
						continue;
					}
					if (clip.Event != null)
					{
						text = clip.Event;
					}
					num = clip.Frame;
					if (clip.Start == 1)
					{
						if (clip.Loop)
						{
							text = clip.Sound;
							flag2 = false;
						}
						else
						{
							text = clip.Event;
						}
					}
					else if (clip.Start == 2)
					{
						flag2 = false;
						if (!clip.Loop)
						{
							flag4 = false;
						}
						else
						{
							text = clip.Sound;
						}
					}
					else if (clip.Start == 3)
					{
						flag6 = true;
						flag = clip.Loop;
						if (clip.Frame != 1012 && clip.Frame != 1013)
						{
							float num2 = clip.Blend * clip.Speed - clip.Time;
							if (Math.Abs(num2) < 0.1f)
							{
								clip.Time = clip.Blend * clip.Speed;
								if (clip.Paused && clip.Reverse)
								{
									clip.Paused = false;
									clip.Blend = clip.Priority;
								}
							}
							else
							{
								clip.Time += num2 * 15f * elapsed;
							}
						}
						if (clip.Frame >= 1020 && clip.Frame <= 1040 || clip.Frame == 1011)
						{
							if (lightState == 2)
							{
								flag = true;
							}
							switch (clip.Frame)
							{
							case 1011:
								clip.Time = currentSpeed / SimConstants.SpeedUnitsPerKmh * (0f - clip.Speed);
								break;
							case 1020:
								clip.Time = currentY * (0f - clip.Speed);
								break;
							case 1021:
								clip.Time = currentX * (0f - clip.Speed);
								break;
							case 1022:
								clip.Time = currentZ * (0f - clip.Speed);
								break;
							case 1023:
								clip.Time = TargetHeading * (0f - clip.Speed);
								break;
							case 1024:
								clip.Time = TargetRoll * (0f - clip.Speed);
								break;
							}
						}
						switch (clip.Repeat)
						{
						case 0:
							identity = GeometryUtil.RotationXDegrees(clip.Time);
							break;
						case 1:
							identity = GeometryUtil.RotationYDegrees(clip.Time);
							break;
						case 2:
							identity = GeometryUtil.RotationZDegrees(clip.Time);
							break;
						case 4:
							posun_X.Y = clip.Time;
							identity = Matrix.CreateTranslation(posun_X);
							break;
						}
						if (clip.Frame == 1001)
						{
							if (clip.Blend >= 0f)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Time);
							}
							else
							{
								identity = GeometryUtil.RotationYDegrees(clip.Blend * -2f) * Matrix.CreateTranslation(new Vector3(0f, 0.28f, 0f));
							}
						}
						else if (clip.Frame == 1012)
						{
							flag6 = false;
							Vector3 vector2 = GeometryUtil.MoveAlongHeading(Vector3.Zero, clip.Repeat, clip.Time);
							identity = Matrix.CreateTranslation(vector2);
							if (clip.Priority > -1)
							{
								boneOverrides[clip.Priority].Transform = identity;
							}
						}
						else if (clip.Frame == 1013)
						{
							flag6 = false;
							sliderPosition = clip.Time;
							identity = GeometryUtil.RotationYDegrees(sliderPosition);
							if (clip.Priority > -1)
							{
								boneOverrides[clip.Priority].Transform = identity;
							}
						}
						else if (clip.Frame == 1014)
						{
							flag6 = false;
							identity = GeometryUtil.RotationYDegrees(sliderPosition);
						}
						else if (clip.Frame >= 1200 && clip.Frame < 1400)
						{
							if (clip.Frame == 1303)
							{
								flag = (lightState > 0);
							}
							else
							{
								flag = useAlternateState;
							}
							if ((clip.Enabled && clip.Time == 0f) || (!clip.Enabled && clip.Time > 4f))
							{
								awn = true;
							}
						}
						if (clip.Frame == 1228 || clip.Frame == 1229)
						{
							awn = clip.Enabled;
						}
						if (lightState == 0)
						{
							flag = false;
							awn = false;
						}
						if (clip.Frame == 1210 || clip.Frame == 1225)
						{
							awn = clip.Enabled;
						}
					}
					else
					{
						switch (clip.Frame)
						{
						case 0:
							identity = GeometryUtil.RotationXDegrees(clip.Speed * (clip.Blend / ((!(clip.Blend > 0f)) ? 70 : 50)));
							break;
						case 1:
							if (clip.Blend == 1f)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Speed);
							}
							else if (clip.Blend == 2f)
							{
								identity = GeometryUtil.RotationYDegrees(0f - clip.Speed);
							}
							break;
						case 2:
							if (clip.Blend == 1f)
							{
								identity = GeometryUtil.RotationYDegrees((0f - clip.Speed) / 2f);
							}
							else if (clip.Blend == 2f)
							{
								identity = GeometryUtil.RotationYDegrees(0f - clip.Speed);
							}
							break;
						case 15:
						{
							float num3 = clip.Speed * ((float)Math.Round(clip.Blend, 1) / 40f);
							identity = GeometryUtil.RotationYDegrees(num3) * baseRotation;
							break;
						}
						}
						if (clip.Frame == 13)
						{
							if (clip.Blend > 0f)
							{
								flag3 = true;
								flag2 = false;
								if (Enumerable.Count(text2) == 1)
								{
									text = StringTable.Text255() + text2[0];
								}
								else if (Enumerable.Count(text2) == 2)
								{
									text = StringTable.Text255() + text2[1];
								}
							}
							else
							{
								text = StringTable.Text256();
							}
						}
						else if (clip.Frame == 14)
						{
							if (clip.Blend > 0f)
							{
								flag3 = true;
								flag2 = false;
								if (Enumerable.Count(text2) == 2)
								{
									text = StringTable.Text255() + text2[0];
								}
								else
								{
									text = StringTable.Text256();
								}
							}
							else
							{
								text = StringTable.Text256();
							}
						}
						else if (clip.Frame == 16)
						{
							if (clip.Blend == 0f)
							{
								text = StringTable.Text257();
							}
							else
							{
								text = StringTable.Text258();
								flag2 = false;
							}
						}
						else if (clip.Frame == 17)
						{
							if (clip.Blend == 0f && !hud.hasCustomBackdrop)
							{
								text = StringTable.Text257();
							}
							else
							{
								text = StringTable.Text259();
								flag2 = (lightState <= 0);
							}
						}
						else if (clip.Frame == 23)
						{
							if (clip.Loop)
							{
								text = clip.Sound;
								flag2 = false;
							}
							else
							{
								text = clip.Event;
							}
							identity = GeometryUtil.RotationYDegrees(clip.Speed * clip.Blend);
						}
						else if (clip.Frame == 24)
						{
							if (clip.Blend == 1f)
							{
								switch (clip.Repeat)
								{
								case 0:
									identity = GeometryUtil.RotationXDegrees(clip.Speed);
									break;
								case 1:
									identity = GeometryUtil.RotationYDegrees(clip.Speed);
									break;
								case 2:
									identity = GeometryUtil.RotationZDegrees(clip.Speed);
									break;
								}
							}
							else if (clip.Blend == -1f)
							{
								switch (clip.Repeat)
								{
								case 0:
									identity = GeometryUtil.RotationXDegrees(0f - clip.Speed);
									break;
								case 1:
									identity = GeometryUtil.RotationYDegrees(0f - clip.Speed);
									break;
								case 2:
									identity = GeometryUtil.RotationZDegrees(0f - clip.Speed);
									break;
								}
							}
						}
						else if (clip.Frame == 28)
						{
							if (clip.Blend == 1f)
							{
								identity = GeometryUtil.RotationXDegrees((0f - clip.Speed) / 2f);
							}
							else if (clip.Blend == 2f)
							{
								identity = GeometryUtil.RotationXDegrees(0f - clip.Speed);
							}
						}
						else if (clip.Frame == 33)
						{
							if (clip.Blend == 1f)
							{
								identity = GeometryUtil.RotationXDegrees(clip.Speed);
							}
							else if (clip.Blend == 2f)
							{
								identity = GeometryUtil.RotationXDegrees(0f - clip.Speed);
							}
						}
						else if (clip.Frame == 34)
						{
							if (clip.Loop && clip.Repeat == 1)
							{
								text = clip.Sound;
								flag2 = false;
							}
							else
							{
								text = clip.Event;
							}
							if (clip.Blend == 0f)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Speed);
							}
							else if (clip.Blend == 2f)
							{
								identity = GeometryUtil.RotationYDegrees(0f - clip.Speed);
							}
						}
						else if (clip.Frame == 35)
						{
							if (clip.Loop)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Speed);
							}
						}
						else if (clip.Frame == 37)
						{
							if (clip.Loop)
							{
								identity = Matrix.CreateTranslation(new Vector3(0f, (0f - clip.Speed) * 0.03936f, 0f));
							}
						}
						else if (clip.Frame == 39)
						{
							if (clip.Blend > 0f)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Speed * clip.Blend);
							}
						}
						else if (clip.Frame == 40)
						{
							identity = GeometryUtil.RotationYDegrees(speed / SimConstants.SpeedUnitsPerKmh * speedometerFactor + clip.Speed) * baseRotation;
						}
						else if (clip.Frame == 41)
						{
							text = clip.Sound;
							flag2 = false;
							identity = GeometryUtil.RotationYDegrees(clip.Speed);
						}
						else if (clip.Frame == 42)
						{
							identity = GeometryUtil.RotationYDegrees(clip.Speed);
						}
						else if (clip.Frame == 47)
						{
							if (clip.Loop)
							{
								flag2 = false;
								text = clip.Sound;
							}
						}
						else if (clip.Frame == 48)
						{
							if (clip.Loop)
							{
								flag2 = false;
								text = clip.Sound;
							}
						}
						else if (clip.Frame == 49)
						{
							identity = GeometryUtil.RotationYDegrees(clip.Blend * (0f - gaugeFactor) + clip.Speed) * baseRotation;
						}
						else if (clip.Frame == 50)
						{
							identity = GeometryUtil.RotationYDegrees(GetSliderValue((int)clip.Speed));
						}
						else if (clip.Frame == 51 || clip.Frame == 52)
						{
							if (clip.Frame == 51)
							{
								sliderPosition = clip.Time;
							}
							Vector3 vector3 = GeometryUtil.MoveAlongHeading(Vector3.Zero, -49f, sliderPosition);
							identity = Matrix.CreateTranslation(vector3);
						}
						else if (clip.Frame == 53)
						{
							text = clip.Event;
						}
						else if (clip.Frame == 54)
						{
							if (clip.Loop)
							{
								flag2 = false;
								text = clip.Sound;
							}
						}
						else if (clip.Frame == 56)
						{
							if (clip.Blend == 1f)
							{
								identity = GeometryUtil.RotationYDegrees(0f - clip.Speed);
							}
							else if (clip.Blend == 2f)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Speed * 2f);
							}
							else if (clip.Blend == 3f)
							{
								identity = GeometryUtil.RotationYDegrees(clip.Speed);
							}
						}
						else if (clip.Frame == 57)
						{
							identity = GeometryUtil.RotationYDegrees(clip.Speed * clip.Blend);
						}
					}
					if (!(mousePosition != lastMousePosition))
					{
						continue;
					}
					if (clip.Frame == 51)
					{
						if (JalnoNex.Mesh3D.IntersectDistanceBox(JalnoNex.Mesh3D.VytvoritBoundingBox(models[StringTable.Text241()].Meshes[i], boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index] * identity, value), new Vector2(cursor.X, cursor.Y), context.Camera.MaticeView(), context.Camera.MaticeProjection(), graphics.GraphicsDevice.Viewport).HasValue && !flag5)
						{
							flag5 = TryHandleAction(clip.Frame, j, (int)clip.Speed);
						}
					}
					else if (JalnoNex.Mesh3D.IntersectDistanceBox(JalnoNex.Mesh3D.VytvoritBoundingBox(models[StringTable.Text241()].Meshes[i], identity * boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index], value), new Vector2(cursor.X, cursor.Y), context.Camera.MaticeView(), context.Camera.MaticeProjection(), graphics.GraphicsDevice.Viewport).HasValue && !flag5)
					{
						flag5 = TryHandleAction(clip.Frame, j, (int)clip.Speed);
					}
				}
				if (!flag4)
				{
					continue;
				}
				if (num == 51)
				{
					identity = boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index] * identity * world;
				}
				else
				{
					identity *= boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index] * world;
				}
				if (ActiveSequence > 0)
				{
					if (ActiveSequence == num)
					{
						Vector3 translation = identity.Translation;
						if (num == 2)
						{
							translation.Y += 1.56f;
						}
						else if (num == 1)
						{
							translation.Y += 5f;
						}
						DrawExtraModel(Matrix.CreateTranslation(translation), StringTable.Text236());
					}
					num = 0;
				}
				if (!flag6)
				{
					foreach (BasicEffect effect in models[StringTable.Text241()].Meshes[i].Effects)
					{
						if (flag2)
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = context.Light.smer;
							effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1 * brightness;
							effect.AmbientLightColor = context.Light.barvaV1 * brightness;
						}
						else if (text == StringTable.Text259())
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = Vector3.Zero;
							effect.DirectionalLight0.DiffuseColor = new Vector3(0.15f);
							effect.AmbientLightColor = new Vector3(hud.fuelRate);
						}
						else if (text == StringTable.Text258())
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = Vector3.Zero;
							effect.DirectionalLight0.DiffuseColor = new Vector3(0.2f, 0.2f, 0.2f);
							effect.AmbientLightColor = new Vector3(0.7f);
						}
						else
						{
							effect.LightingEnabled = false;
						}
						if (flag3)
						{
							effect.LightingEnabled = false;
							effect.AmbientLightColor = vector;
						}
						effect.View = context.Camera.PohledKabina.maticeView;
						effect.Projection = context.Camera.PohledKabina.maticeProjection_dalka;
						if (text == StringTable.Text258())
						{
							effect.Texture = cabinScreen.GetRenderTarget(true);
						}
						else if (text == StringTable.Text259())
						{
							effect.Texture = hud.ActiveTexture();
						}
						else if (text != StringTable.Text48())
						{
							effect.Texture = textures[text];
						}
						effect.World = identity;
					}
					models[StringTable.Text241()].Meshes[i].Draw();
				}
				else
				{
					foreach (ModelMeshPart meshPart in models[StringTable.Text241()].Meshes[i].MeshParts)
					{
						cabinEffect.Parameters[StringTable.Text260()].SetValue(identity);
						cabinEffect.Parameters[StringTable.Text261()].SetValue(context.Camera.PohledKabina.maticeView * context.Camera.PohledKabina.maticeProjection_dalka);
						cabinEffect.Parameters[StringTable.Text262()].SetValue(context.Light.smer);
						cabinEffect.Parameters[StringTable.Text263()].SetValue(context.Light.barvaV2 * brightness);
						cabinEffect.Parameters[StringTable.Text264()].SetValue(context.Light.difuseV2 * brightness);
						cabinEffect.Parameters[StringTable.Text265()].SetValue(context.Light.ambientV2 * brightness);
						cabinEffect.Parameters[StringTable.Text266()].SetValue(flag);
						cabinEffect.Parameters[StringTable.Text267()].SetValue(awn);
						cabinEffect.Parameters[StringTable.Text268()].SetValue(textures[StringTable.Text269()]);
						cabinEffect.Parameters[StringTable.Text270()].SetValue(textures[StringTable.Text271()]);
						cabinEffect.Parameters[StringTable.Text272()].SetValue(textures[StringTable.Text273()]);
						graphics.GraphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
						graphics.GraphicsDevice.Indices = meshPart.IndexBuffer;
						cabinEffect.CurrentTechnique.Passes[0].Apply();
						graphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, meshPart.StartIndex, meshPart.PrimitiveCount);
					}
				}
			}
			lastMousePosition = mousePosition;
		}

		public void DrawModel(Matrix world, float brightness = 1f)
		{
			world *= Matrix.CreateTranslation(-context.Camera.poziceRidice);
			for (int i = 0; i < overrideMeshIndices.Length; i++)
			{
				foreach (BasicEffect effect in models[StringTable.Text241()].Meshes[overrideMeshIndices[i]].Effects)
				{
					effect.LightingEnabled = true;
					effect.DirectionalLight0.Enabled = true;
					effect.DirectionalLight0.Direction = context.Light.smer;
					effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1 * brightness;
					effect.AmbientLightColor = context.Light.barvaV1 * brightness;
					effect.View = context.Camera.PohledKabina.maticeView;
					effect.Projection = context.Camera.PohledKabina.maticeProjection_dalka;
					if (boneOverrides[i].Mode == 0)
					{
						effect.World = boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[overrideMeshIndices[i]].ParentBone.Index] * boneOverrides[i].Transform * world;
					}
					else if (boneOverrides[i].Mode == 1)
					{
						effect.World = boneOverrides[i].Transform * boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[overrideMeshIndices[i]].ParentBone.Index] * world;
					}
				}
				models[StringTable.Text241()].Meshes[overrideMeshIndices[i]].Draw();
			}
			if (models.ContainsKey(StringTable.Text244()))
			{
				DrawExtraModel(world, StringTable.Text244());
			}
		}

		public void ResetAnimations()
		{
			for (int i = 0; i < MeshStates.Length; i++)
			{
				MeshStates[i].Blend = MeshStates[i].Priority;
				MeshStates[i].Paused = false;
			}
		}

		public void SetInputCode(StateKind state, int value = 1)
		{
			if (!(MeshStates == null))
			{
				for (int i = 0; i < Enumerable.Count(MeshStates); i++)
				{
					if (MeshStates[i].Frame == stateCodes[state])
					{
						MeshStates[i].Blend = value;
						MeshStates[i].Paused = true;
						break;
					}
				}
			}
		}

		public Vector3 GetSliderOffset(Vector3 origin, int slot, float heading, float angle, float reference)
		{
			angle += heading - reference;
			Vector3 result;
			result = Vector3.Zero;
			switch (slot)
			{
			case 0:
				result = GeometryUtil.MoveAlongHeading(origin, angle - 10f, -150f);
				break;
			case 1:
				result = GeometryUtil.MoveAlongHeading(origin, angle + 10f, -300f);
				result.Y -= 150f;
				break;
			case 2:
				result = GeometryUtil.MoveAlongHeading(origin, angle + 70f, 80f);
				result.Y -= 120f;
				break;
			case 3:
				result = GeometryUtil.MoveAlongHeading(origin, angle - 70f, 80f);
				result.Y -= 120f;
				break;
			}
			return result;
		}

		public bool TryHandleAction(int action, int meshIndex, int sliderId = -1)
		{
			if (interactiveMode)
			{
				if (ActiveControl == -1)
				{
					hoveredSlider = sliderId;
				}
				hoveredControl = action;
				activeMeshIndex = meshIndex;
				string text;
				text = StringTable.Text48();
				switch (action)
				{
				case 0:
					text = context.GameWorld.Translate(StringTable.Text274());
					break;
				case 1:
					text = context.GameWorld.Translate(StringTable.Text275());
					break;
				case 2:
					text = context.GameWorld.Translate(StringTable.Text276());
					break;
				case 3:
					text = context.GameWorld.Translate(StringTable.Text277());
					break;
				case 4:
					text = context.GameWorld.Translate(StringTable.Text278());
					break;
				case 5:
					text = context.GameWorld.Translate(StringTable.Text279());
					break;
				case 6:
					text = context.GameWorld.Translate(StringTable.Text280());
					break;
				case 7:
					text = context.GameWorld.Translate(StringTable.Text281());
					break;
				case 8:
					text = context.GameWorld.Translate(StringTable.Text282());
					break;
				case 9:
					text = context.GameWorld.Translate(StringTable.Text283());
					break;
				case 10:
					text = context.GameWorld.Translate(StringTable.Text284());
					break;
				case 11:
					text = context.GameWorld.Translate(StringTable.Text285());
					break;
				case 13:
					text = context.GameWorld.Translate(StringTable.Text286());
					break;
				case 14:
					text = context.GameWorld.Translate(StringTable.Text287());
					break;
				case 15:
					text = context.GameWorld.Translate(StringTable.Text288());
					break;
				case 18:
					text = context.GameWorld.Translate(StringTable.Text289());
					break;
				case 19:
					text = context.GameWorld.Translate(StringTable.Text290());
					break;
				case 20:
					text = context.GameWorld.Translate(StringTable.Text291());
					break;
				case 21:
					text = context.GameWorld.Translate(StringTable.Text292());
					break;
				case 22:
					text = context.GameWorld.Translate(StringTable.Text293());
					break;
				case 23:
					text = context.GameWorld.Translate(StringTable.Text294());
					break;
				case 24:
					text = context.GameWorld.Translate(StringTable.Text295());
					break;
				case 28:
					text = context.GameWorld.Translate(StringTable.Text296());
					break;
				case 34:
					text = context.GameWorld.Translate(StringTable.Text297());
					break;
				case 37:
					text = context.GameWorld.Translate(StringTable.Text298());
					break;
				case 39:
					text = context.GameWorld.Translate(StringTable.Text299());
					break;
				case 44:
					text = context.GameWorld.Translate(StringTable.Text300());
					break;
				case 45:
					text = context.GameWorld.Translate(StringTable.Text301());
					break;
				case 47:
					text = context.GameWorld.Translate(StringTable.Text302());
					break;
				case 48:
					text = context.GameWorld.Translate(StringTable.Text303());
					break;
				case 50:
					text = context.GameWorld.Translate(StringTable.Text304());
					break;
				case 51:
					text = context.GameWorld.Translate(StringTable.Text305());
					break;
				case 1012:
					text = context.GameWorld.Translate(StringTable.Text306());
					break;
				case 1013:
					text = context.GameWorld.Translate(StringTable.Text305());
					break;
				}
				if (text != StringTable.Text48())
				{
					hud.ShowFloatingLabel(action, mousePosition, text);
					return true;
				}
			}
			return false;
		}

		public float GetSliderValue(int order)
		{
			for (int i = 0; i < Sliders.Count; i++)
			{
				if (Sliders[i].Order == order)
				{
					return Sliders[i].Scale;
				}
			}
			return 0f;
		}

		public void ClearAll()
		{
			Sliders.Clear();
			Triggers.Clear();
			models.Clear();
			textures.Clear();
			boneTransforms.Clear();
		}

		private void LoadModel(string key, string path)
		{
			if (models.ContainsKey(key))
			{
				return;
			}
			path = path.Replace(StringTable.Text307(), StringTable.Text138());
			models.Add(key, content.Load<Model>(path));
			boneTransforms.Add(key, new Matrix[models[key].Bones.Count]);
			models[key].CopyAbsoluteBoneTransformsTo(boneTransforms[key]);
		}

		private Vector3 GetMeshPosition(string key, string meshName)
		{
			Matrix[] array = new Matrix[models[key].Bones.Count];
			models[key].CopyAbsoluteBoneTransformsTo(array);
			foreach (ModelMesh mesh in models[key].Meshes)
			{
				if (mesh.Name == meshName)
				{
					return array[mesh.ParentBone.Index].Translation;
				}
			}
			return Vector3.Zero;
		}

		private void DrawExtraModel(Matrix world, string key)
		{
			foreach (ModelMesh mesh in models[key].Meshes)
			{
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.LightingEnabled = true;
					effect.DirectionalLight0.Enabled = true;
					effect.DirectionalLight0.Direction = context.Light.smer;
					effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1;
					effect.AmbientLightColor = context.Light.barvaV1;
					effect.View = context.Camera.PohledKabina.maticeView;
					effect.Projection = context.Camera.PohledKabina.maticeProjection_dalka;
					effect.World = boneTransforms[key][mesh.ParentBone.Index] * world;
				}
				mesh.Draw();
			}
		}

		private class BoneOverride
		{
			public string MeshName;

			public Matrix Transform;

			public int Mode;
		}
	}
}
