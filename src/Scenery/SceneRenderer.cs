/*
 * Loads a cabin scene from a text file of space-separated key/value lines into models, textures
 * and an array of per-mesh animation records. Each frame it then eases tracked values toward their
 * targets, applies mouse drags, and draws the main model's meshes with the transform, texture and
 * lighting chosen from their records. LoadScene must run first, because it fills MeshStates,
 * boneOverrides and overrideMeshIndices, which every other method indexes. DrawMeshes also
 * hit-tests the meshes under the cursor through TryHandleAction, and the next UpdateInput turns
 * that hover state into an ActiveControl drag. Meshes listed as bone overrides are skipped there
 * and drawn by DrawModel, using transforms that DrawMeshes stored.
 */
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

		/// <summary>
		/// Mouse state kept from the previous UpdateInput call; its X minus the current X is the
		/// drag amount.
		/// </summary>
		private MouseState previousMouse;

		private Effect cabinEffect;

		/// <summary>
		/// Rotation parsed from the scene file and multiplied after the clip rotation for frames
		/// 15, 40 and 49.
		/// </summary>
		private Matrix baseRotation;

		/// <summary>
		/// For each bone override, the index of the main-model mesh with the same name; an entry
		/// stays 0 when no mesh matches. It runs parallel to boneOverrides.
		/// </summary>
		private int[] overrideMeshIndices;

		private BoneOverride[] boneOverrides;

		/// <summary>
		/// Cursor position copied in by UpdateInput; DrawMeshes hit-tests only when it differs from
		/// lastMousePosition.
		/// </summary>
		private Vector2 mousePosition = Vector2.Zero;

		/// <summary>
		/// Translation of the parent bone of the mesh named in the scene file, taken from the
		/// load-time pose.
		/// </summary>
		public Vector3 StartPosition;

		private Vector2 lastMousePosition;

		/// <summary>
		/// PartData entries whose Scale is dragged by control 50 and read back by GetSliderValue
		/// through their Order.
		/// </summary>
		public List<PartData> Sliders = new List<PartData>();

		public List<BoneData> Triggers = new List<BoneData>();

		private Dictionary<string, Model> models = new Dictionary<string, Model>();

		private Dictionary<string, Matrix[]> boneTransforms = new Dictionary<string, Matrix[]>();

		private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

		/// <summary>
		/// Maps each StateKind to the Frame code of the record that SetInputCode drives; filled in
		/// LoadScene.
		/// </summary>
		private Dictionary<StateKind, int> stateCodes = new Dictionary<StateKind, int>();

		/// <summary>
		/// Action code of the mesh last accepted under the cursor, or -1. UpdateInput clears it on
		/// each call, so only the latest DrawMeshes picking counts.
		/// </summary>
		private int hoveredControl = -1;

		/// <summary>
		/// Action being dragged. It is latched from hoveredControl when the left button is pressed
		/// and reset to -1 on release.
		/// </summary>
		public int ActiveControl = -1;

		/// <summary>
		/// Slider Order taken from the hovered record's Speed; it is left unchanged while a drag is
		/// active, so the drag keeps its slider.
		/// </summary>
		private int hoveredSlider = -1;

		/// <summary>
		/// Animation records parsed by LoadScene, keeping only those whose ClipName matches a mesh
		/// of the main model.
		/// </summary>
		public ClipData[] MeshStates;

		public bool IsDragging;

		public int SelectedSlider = -1;

		public bool interactiveMode;

		/// <summary>
		/// When above zero, the mesh whose matching record has this Frame gets the extra model
		/// drawn at its position by DrawMeshes.
		/// </summary>
		public int ActiveSequence;

		/// <summary>
		/// Illumination flag for records with frames 1200–1399, except 1303.
		/// </summary>
		public bool useAlternateState;

		public bool isLoading;

		public bool isSwinging;

		/// <summary>
		/// Set to true by a 1012 drag when Time climbs to zero or above from below -0.1.
		/// </summary>
		public bool hitLimit;

		public bool ReachedTop;

		public bool ReachedBottom;

		/// <summary>
		/// Set when the scene file holds a record with frame 1023.
		/// </summary>
		public bool HasSpecial;

		/// <summary>
		/// Fourth scene value of the frame-40 record; it scales speed into the frame-40 rotation
		/// angle.
		/// </summary>
		private float speedometerFactor;

		/// <summary>
		/// Fourth scene value of the frame-49 record; it scales Blend into the frame-49 rotation
		/// angle.
		/// </summary>
		private float gaugeFactor;

		/// <summary>
		/// Last deltaTime from UpdateInput; DrawMeshes uses it to ease stage-3 records.
		/// </summary>
		private float elapsed;

		/// <summary>
		/// Position shared between records: frames 1013 and 51 write it, frames 1014 and 52 read
		/// it. A reading mesh drawn before its writer therefore uses the previous frame's value.
		/// </summary>
		private float sliderPosition;

		/// <summary>
		/// currentX, currentY, currentZ and currentSpeed trail TargetX, TargetY, TargetZ and
		/// targetSpeed in UpdateInput. DrawMeshes reads them for the driven frames 1011 and
		/// 1020–1022.
		/// </summary>
		private float currentX;

		private float currentY;

		private float currentZ;

		private float currentSpeed;

		public float TargetX;

		public float TargetY;

		public float TargetZ;

		public float TargetRoll;

		public float TargetHeading;

		/// <summary>
		/// Overwritten with the speed argument on every DrawMeshes call; UpdateInput may replace it
		/// with -15 before easing.
		/// </summary>
		private float targetSpeed;

		/// <summary>
		/// MeshStates index of the record most recently passed to TryHandleAction; UpdateInput's
		/// record drags edit this entry.
		/// </summary>
		private int activeMeshIndex;

		/// <summary>
		/// Only stores the collaborators; nothing is loaded until LoadScene runs.
		/// </summary>
		public SceneRenderer(ContentManager contentManager, GraphicsDeviceManager graphicsManager, SimulationContext simulationContext, GameHost gameHost, HudRenderer hudRenderer, CabinScreen screen)
		{
			graphics = graphicsManager;
			content = contentManager;
			cabinScreen = screen;
			context = simulationContext;
			host = gameHost;
			hud = hudRenderer;
		}

		/// <summary>
		/// Parses the scene file line by line. Each first field selects a model, texture, animation
		/// record, bone override, rotation or layout entry. It then prunes the results against the
		/// main model's meshes. The return value is the layout name: a variant-specific entry
		/// overwrites it wherever it appears, while a generic entry applies only while the name
		/// still holds its initial value.
		/// </summary>
		public string LoadScene(string sceneName, string variant = "")
		{
			List<ClipData> clips = new List<ClipData>();
			isLoading = true;
			context.Camera.jeInteraktivniKabina = true;
			// Reads Sliders as filled before this call, since this method adds no sliders.
			context.Camera.jsouRealnaZpetnaZractka = Sliders.Count > 0;
			// Each Frame code here is matched by SetInputCode against a record's Frame.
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
			// The effect and the first extra model are loaded before parsing, because LoadModel
			// ignores any later load under a key already present.
			cabinEffect = content.Load<Effect>(StringTable.Text235());
			LoadModel(StringTable.Text236(), StringTable.Text237());
			// The file path is sceneName wrapped between two table strings; every line below must
			// have a second space-separated field, or indexing fields[1] throws.
			using (Stream stream = TitleContainer.OpenStream(StringTable.Text238() + sceneName + StringTable.Text239()))
			{
				using (StreamReader streamReader = new StreamReader(stream))
				{
					string layoutName = StringTable.Text48();
					while (streamReader.Peek() > -1)
					{
						string line = streamReader.ReadLine();
						string[] fields = line.Split(' ');
						// Two substrings are replaced in the value field before it is split on '/'
						// into values.
						fields[1] = fields[1].Replace(StringTable.Text141(), StringTable.Text48());
						fields[1] = fields[1].Replace(StringTable.Text142(), StringTable.Text48());
						string[] values = fields[1].Split('/');
						// The main model comes from the generic key, or from key plus variant when
						// variant is not the default. LoadModel keeps the first model stored under
						// that key, so the first matching line wins.
						if (fields[0] == StringTable.Text114() || (fields[0] == (StringTable.Text240() + variant) && variant != StringTable.Text48()))
						{
							LoadModel(StringTable.Text241(), StringTable.Text242() + sceneName + StringTable.Text138() + values[0]);
						}
						else if (fields[0] == StringTable.Text243())
						{
							// Loads a second model under its own key; DrawModel draws it when
							// present.
							LoadModel(StringTable.Text244(), StringTable.Text242() + sceneName + StringTable.Text138() + values[0]);
						}
						else if (fields[0] == StringTable.Text245())
						{
							// Looks the mesh up in the main model, so that model's line must come
							// earlier in the file, or the dictionary lookup throws.
							StartPosition = GetMeshPosition(StringTable.Text241(), fields[1]);
						}
						else if (fields[0] == StringTable.Text246())
						{
							interactiveMode = (fields[1] == StringTable.Text140());
						}
						else if (fields[0] == StringTable.Text247())
						{
							// A bone override takes the mesh name from values[1] and the mode from
							// values[2]. Its Transform starts as identity until a 1012 or 1013
							// record writes into it.
							if (values[0] == StringTable.Text248())
							{
								BoneOverride boneOverride = new BoneOverride();
								boneOverride.MeshName = values[1];
								boneOverride.Transform = Matrix.Identity;
								boneOverride.Mode = Convert.ToInt16(values[2]);
								overrides.Add(boneOverride);
							}
							else
							{
								// An animation record takes its Frame code from values[0] and its
								// mesh name from values[1]; the remaining values mean different
								// things depending on the code's range.
								ClipData clip = new ClipData();
								clip.Frame = Convert.ToUInt16(values[0]);
								clip.ClipName = values[1];
								clip.Paused = false;
								// Frame 1023 skips the Speed read here; like any code of 1000 or
								// more, it can receive Speed from values[3] further down.
								if (clip.Frame == 1023)
								{
									HasSpecial = true;
								}
								else if (clip.Frame < 1000)
								{
									clip.Speed = Convert.ToSingle(values[2]);
								}
								if (clip.Frame == 40)
								{
									speedometerFactor = Convert.ToSingle(values[3]);
								}
								else if (clip.Frame == 49)
								{
									gaugeFactor = Convert.ToSingle(values[3]);
								}
								// Frames below 1000 default Repeat to 1 for 24 and 34 and to 0
								// otherwise; a sixth value overrides this. For example,
								// "24/needle/90" gives Repeat 1 and Speed 90, with no Sound or
								// Event.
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
									if (values.Length >= 6)
									{
										clip.Repeat = Convert.ToInt16(values[5]);
									}
									// Sound and Event are set only when both the fourth and fifth
									// values differ from the default string.
									if (values.Length >= 5 && values[3] != StringTable.Text48() && values[4] != StringTable.Text48())
									{
										clip.Sound = values[3];
										clip.Event = values[4];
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
								// Start picks the branch in DrawMeshes: 1 for the listed codes, 2
								// for 43–46, 3 for codes of 1000 and above, and 0 for all others.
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
									// Unless values[2] is the marker string, a stage-3 record
									// reads Repeat, Speed, Reverse, Priority and Enabled from
									// values 2–6. Priority later acts as the Blend reset value
									// and, for 1012 and 1013, as a boneOverrides index.
									if (values[2] != StringTable.Text249())
									{
										clip.Repeat = Convert.ToInt16(values[2]);
										clip.Speed = Convert.ToSingle(values[3]);
										clip.Reverse = (values[4] == StringTable.Text94());
										clip.Priority = Convert.ToInt16(values[5]);
										clip.Enabled = (values[6] == StringTable.Text94());
									}
								}
								clips.Add(clip);
							}
						}
						else if (fields[0] == StringTable.Text250() || (fields[0] == StringTable.Text251() + variant && variant != StringTable.Text48()))
						{
							// With the default variant, or a line of only two fields, the texture
							// always loads; otherwise it loads only when the third field equals
							// variant. Dictionary.Add throws if the same texture key appears
							// twice.
							if (!(variant != StringTable.Text48()) || fields.Length <= 2)
							{
								textures.Add(values[0], content.Load<Texture2D>(StringTable.Text242() + sceneName + StringTable.Text138() + values[1]));
							}
							else if (variant == fields[2])
							{
								textures.Add(values[0], content.Load<Texture2D>(StringTable.Text242() + sceneName + StringTable.Text138() + values[1]));
							}
						}
						else if (fields[0] == StringTable.Text252())
						{
							this.baseRotation = GeometryUtil.RotationXFromString(fields[1]);
						}
						else if (fields[0] == StringTable.Text253() + variant)
						{
							// A variant-specific layout entry overwrites any earlier value.
							layoutName = fields[1];
						}
						else if (fields[0] == StringTable.Text254() && layoutName == StringTable.Text48())
						{
							// A generic layout entry applies only while no layout name has been
							// set.
							layoutName = fields[1];
						}
					}
					// Walks backwards so that RemoveAt does not shift records not yet visited. It
					// drops records whose ClipName names no mesh of the main model.
					for (int clipIndex = clips.Count - 1; clipIndex >= 0; clipIndex--)
					{
						bool meshFound = false;
						for (int i = 0; i < models[StringTable.Text241()].Meshes.Count; i++)
						{
							if (models[StringTable.Text241()].Meshes[i].Name == clips[clipIndex].ClipName)
							{
								meshFound = true;
								break;
							}
						}
						if (!meshFound)
						{
							clips.RemoveAt(clipIndex);
						}
					}
					// boneOverrides and overrideMeshIndices share indexing, and a record's
					// Priority refers into both.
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
					return layoutName;
				}
			}
		}

		/// <summary>
		/// Copies the cursor position and frame time, then eases each tracked value toward its
		/// target by delta × rate × deltaTime, snapping once it is within 0.1. The rate is 10 for
		/// speed, X and Z and 7 for Y. For example, currentX 0 toward 10 with deltaTime 0.016 steps
		/// to 1.6. It then applies any active drag.
		/// </summary>
		public void UpdateInput(MouseState mouse, float deltaTime)
		{
			elapsed = deltaTime;
			mousePosition.X = mouse.X;
			mousePosition.Y = mouse.Y;
			// This overrides the speed that DrawMeshes last stored, for this easing step only.
			if (TargetY == -150f)
			{
				targetSpeed = -15f;
			}
			if (currentSpeed != targetSpeed)
			{
				float deltaSpeed = targetSpeed - currentSpeed;
				if (Math.Abs(deltaSpeed) < 0.1f)
				{
					currentSpeed = targetSpeed;
				}
				else
				{
					currentSpeed += deltaSpeed * 10f * deltaTime;
				}
			}
			if (currentY != TargetY)
			{
				float deltaY = TargetY - currentY;
				if (Math.Abs(deltaY) < 0.1f)
				{
					currentY = TargetY;
				}
				else
				{
					currentY += deltaY * 7f * deltaTime;
				}
			}
			if (currentX != TargetX)
			{
				float deltaX = TargetX - currentX;
				if (Math.Abs(deltaX) < 0.1f)
				{
					currentX = TargetX;
				}
				else
				{
					currentX += deltaX * 10f * deltaTime;
				}
			}
			if (currentZ != TargetZ)
			{
				float deltaZ = TargetZ - currentZ;
				if (Math.Abs(deltaZ) < 0.1f)
				{
					currentZ = TargetZ;
				}
				else
				{
					currentZ += deltaZ * 10f * deltaTime;
				}
			}
			// Drags are handled unless ControlMode is 3 and FrameCounter is not 2.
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
				// Hover must be re-detected by the next DrawMeshes, which picks only when the
				// cursor has moved; an active drag persists regardless while the button stays
				// down.
				hoveredControl = -1;
				// Positive when the mouse moved left since the last call.
				float mouseDeltaX = previousMouse.X - mouse.X;
				float previousTime = 0f;
				// A slider drag changes the Layer 0 sliders whose Order equals hoveredSlider. For
				// example, moving right by 10 pixels with deltaTime 0.02 adds 1 to Scale, which is
				// then clamped between Weight and Length.
				if (ActiveControl == 50 && hoveredSlider > -1)
				{
					for (int i = 0; i < Sliders.Count; i++)
					{
						if (Sliders[i].Order == hoveredSlider && Sliders[i].Layer == 0)
						{
							Sliders[i].Scale -= mouseDeltaX * 5f * deltaTime;
							Sliders[i].Scale = MathHelper.Clamp(Sliders[i].Scale, Sliders[i].Weight, Sliders[i].Length);
							SelectedSlider = i;
						}
					}
				}
				else if (ActiveControl == 51 || ActiveControl == 1012 || ActiveControl == 1013)
				{
					// A record with positive Speed keeps Time in [0, Speed], and moving the mouse
					// left increases Time.
					if (MeshStates[activeMeshIndex].Speed > 0f)
					{
						MeshStates[activeMeshIndex].Time += mouseDeltaX * 4f * deltaTime;
						MeshStates[activeMeshIndex].Time = MathHelper.Clamp(MeshStates[activeMeshIndex].Time, 0f, MeshStates[activeMeshIndex].Speed);
					}
					else
					{
						// A record with non-positive Speed keeps Time in [Speed, 0]. previousTime
						// lets the edge checks below detect crossings.
						previousTime = MeshStates[activeMeshIndex].Time;
						if (ActiveControl == 1013)
						{
							// Time changes by 8 × mouseDeltaX × deltaTime. The ReachedTop and
							// ReachedBottom checks see the value before the clamp at the end of
							// this block.
							MeshStates[activeMeshIndex].Time += (0f - mouseDeltaX) * -8f * deltaTime;
							if (MeshStates[activeMeshIndex].Time >= 0f && previousTime < -0.1f)
							{
								ReachedTop = true;
							}
							else if (MeshStates[activeMeshIndex].Time < -0.1f && previousTime == 0f)
							{
								ReachedBottom = true;
							}
						}
						else
						{
							// Other record drags move Time only while it is at or below zero.
							if (MeshStates[activeMeshIndex].Time <= 0f)
							{
								MeshStates[activeMeshIndex].Time += mouseDeltaX * -4f * deltaTime;
							}
							if (ActiveControl == 1012)
							{
								if (MeshStates[activeMeshIndex].Time >= 0f && previousTime < -0.1f)
								{
									hitLimit = true;
								}
								MeshStates[activeMeshIndex].Time = MathHelper.Clamp(MeshStates[activeMeshIndex].Time, MeshStates[activeMeshIndex].Speed, 0f);
								// isSwinging is set when one clamped step changes Time by more
								// than 0.3.
								isSwinging = (Math.Abs(previousTime - MeshStates[activeMeshIndex].Time) > 0.3f);
							}
						}
						MeshStates[activeMeshIndex].Time = MathHelper.Clamp(MeshStates[activeMeshIndex].Time, MeshStates[activeMeshIndex].Speed, 0f);
					}
				}
			}
			previousMouse = mouse;
		}

		/// <summary>
		/// For each main-model mesh not listed as a bone override, scans every record with the
		/// mesh's name; later matches overwrite what earlier ones set. From them it builds a local
		/// transform, texture, lighting and visibility. When the cursor has moved, it also
		/// hit-tests the mesh. It then draws the mesh with BasicEffect or with cabinEffect.
		/// </summary>
		public void DrawMeshes(Matrix world, Vector2 cursor, float speed, bool isActive, int lightState, float brightness = 1f)
		{
			// Keeps the world matrix from before the camera translation; picking boxes are built
			// from it.
			Matrix value = world;
			world *= Matrix.CreateTranslation(-context.Camera.poziceRidice);
			Matrix identity;
			identity = Matrix.Identity;
			targetSpeed = speed;
			bool awn = false;
			bool illuminated = false;
			string textureName = StringTable.Text48();
			bool sceneLit = true;
			bool digitLit = false;
			bool visible = true;
			bool actionHandled = false;
			bool useCabinEffect = false;
			ushort clipFrame = 0;
			Vector3 digitColor = new Vector3(216f, 255f, 0f);
			Vector3 posun_X = Vector3.Zero;
			// Whole units of the speed's magnitude. For example, 57.8 gives "57": frame 14 shows
			// '5' and frame 13 shows '7'. A single digit "7" shows on frame 13 while frame 14 gets
			// the blank texture. With three digits, neither frame picks a digit.
			string speedText = Math.Truncate(Math.Abs(speed) / SimConstants.SpeedUnitsPerKmh).ToString();
			for (int i = 0; i < models[StringTable.Text241()].Meshes.Count; i++)
			{
				// These meshes are drawn by DrawModel.
				if (overrideMeshIndices.Contains(i))
				{
					continue;
				}
				// Per-mesh results start from identity, lit, visible, with no texture change.
				identity = Matrix.Identity;
				textureName = StringTable.Text48();
				sceneLit = true;
				digitLit = false;
				visible = true;
				actionHandled = false;
				useCabinEffect = false;
				awn = false;
				illuminated = false;
				for (int j = 0; j < Enumerable.Count(MeshStates); j++)
				{
					ClipData clip = MeshStates[j];
					if (!(models[StringTable.Text241()].Meshes[i].Name == clip.ClipName))
					{
						continue;
					}
					// Event is the default texture for any record that has one.
					if (clip.Event != null)
					{
						textureName = clip.Event;
					}
					clipFrame = clip.Frame;
					// For Start 1, Loop switches to the unlit Sound texture.
					if (clip.Start == 1)
					{
						if (clip.Loop)
						{
							textureName = clip.Sound;
							sceneLit = false;
						}
						else
						{
							textureName = clip.Event;
						}
					}
					else if (clip.Start == 2)
					{
						// A Start 2 mesh is always unlit and is hidden unless Loop is set.
						sceneLit = false;
						if (!clip.Loop)
						{
							visible = false;
						}
						else
						{
							textureName = clip.Sound;
						}
					}
					else if (clip.Start == 3)
					{
						// Stage-3 records draw with cabinEffect unless a case below turns it off.
						useCabinEffect = true;
						illuminated = clip.Loop;
						if (clip.Frame != 1012 && clip.Frame != 1013)
						{
							// Time eases toward Blend × Speed at 15 per second using the frame
							// time from UpdateInput. For example, Blend 1, Speed 90, Time 0 and
							// elapsed 0.02 step Time to 27. On arrival, a paused Reverse record
							// unpauses and resets Blend to Priority, so it heads back.
							float timeDelta = clip.Blend * clip.Speed - clip.Time;
							if (Math.Abs(timeDelta) < 0.1f)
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
								clip.Time += timeDelta * 15f * elapsed;
							}
						}
						// For driven frames, Time is the tracked value times -Speed, replacing the
						// easing above; lightState 2 forces illumination. For example, currentX 2
						// with Speed 15 gives Time -30 for frame 1021.
						if (clip.Frame >= 1020 && clip.Frame <= 1040 || clip.Frame == 1011)
						{
							if (lightState == 2)
							{
								illuminated = true;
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
						// Repeat picks the axis: 0 is X, 1 is Y, 2 is Z, and 4 translates along Y
						// by Time. Other values leave the transform unchanged.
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
							// A negative Blend replaces the Time rotation with -2 × Blend degrees
							// and a 0.28 lift.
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
							// The translation is stored into the bone override named by Priority,
							// so DrawModel moves that mesh as well; a Priority of -1 stores
							// nothing.
							useCabinEffect = false;
							Vector3 offset = GeometryUtil.MoveAlongHeading(Vector3.Zero, clip.Repeat, clip.Time);
							identity = Matrix.CreateTranslation(offset);
							if (clip.Priority > -1)
							{
								boneOverrides[clip.Priority].Transform = identity;
							}
						}
						else if (clip.Frame == 1013)
						{
							// The rotation is saved in sliderPosition for frame-1014 meshes and is
							// also stored into the override named by Priority.
							useCabinEffect = false;
							sliderPosition = clip.Time;
							identity = GeometryUtil.RotationYDegrees(sliderPosition);
							if (clip.Priority > -1)
							{
								boneOverrides[clip.Priority].Transform = identity;
							}
						}
						else if (clip.Frame == 1014)
						{
							useCabinEffect = false;
							identity = GeometryUtil.RotationYDegrees(sliderPosition);
						}
						else if (clip.Frame >= 1200 && clip.Frame < 1400)
						{
							// awn is set when an enabled record rests at exactly zero or a
							// disabled one is past 4.
							if (clip.Frame == 1303)
							{
								illuminated = (lightState > 0);
							}
							else
							{
								illuminated = useAlternateState;
							}
							if ((clip.Enabled && clip.Time == 0f) || (!clip.Enabled && clip.Time > 4f))
							{
								awn = true;
							}
						}
						// Frames 1228 and 1229 take awn from Enabled before the lightState check,
						// so a zero lightState still clears them. Frames 1210 and 1225 are set
						// after it, so they keep Enabled.
						if (clip.Frame == 1228 || clip.Frame == 1229)
						{
							awn = clip.Enabled;
						}
						if (lightState == 0)
						{
							illuminated = false;
							awn = false;
						}
						if (clip.Frame == 1210 || clip.Frame == 1225)
						{
							awn = clip.Enabled;
						}
					}
					else
					{
						// Only Start 0 records reach this block, because the codes below are not
						// in the Start 1 or Start 2 sets.
						switch (clip.Frame)
						{
						case 0:
							// The angle is Speed × Blend / 50 for a positive Blend and / 70
							// otherwise. For example, Speed 30 with Blend 5 gives 3°.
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
							// Blend is rounded to one decimal before scaling; for example, Blend
							// 2.04 and Speed 40 give 2°.
							float angle = clip.Speed * ((float)Math.Round(clip.Blend, 1) / 40f);
							identity = GeometryUtil.RotationYDegrees(angle) * baseRotation;
							break;
						}
						}
						if (clip.Frame == 13)
						{
							if (clip.Blend > 0f)
							{
								digitLit = true;
								sceneLit = false;
								if (Enumerable.Count(speedText) == 1)
								{
									textureName = StringTable.Text255() + speedText[0];
								}
								else if (Enumerable.Count(speedText) == 2)
								{
									textureName = StringTable.Text255() + speedText[1];
								}
							}
							else
							{
								textureName = StringTable.Text256();
							}
						}
						else if (clip.Frame == 14)
						{
							if (clip.Blend > 0f)
							{
								digitLit = true;
								sceneLit = false;
								if (Enumerable.Count(speedText) == 2)
								{
									textureName = StringTable.Text255() + speedText[0];
								}
								else
								{
									textureName = StringTable.Text256();
								}
							}
							else
							{
								textureName = StringTable.Text256();
							}
						}
						else if (clip.Frame == 16)
						{
							// A zero Blend shows one texture and any other value shows the
							// cabinScreen render target, unlit.
							if (clip.Blend == 0f)
							{
								textureName = StringTable.Text257();
							}
							else
							{
								textureName = StringTable.Text258();
								sceneLit = false;
							}
						}
						else if (clip.Frame == 17)
						{
							// The HUD texture also shows when a custom backdrop is set; scene
							// lighting applies only when lightState is zero or below.
							if (clip.Blend == 0f && !hud.hasCustomBackdrop)
							{
								textureName = StringTable.Text257();
							}
							else
							{
								textureName = StringTable.Text259();
								sceneLit = (lightState <= 0);
							}
						}
						else if (clip.Frame == 23)
						{
							if (clip.Loop)
							{
								textureName = clip.Sound;
								sceneLit = false;
							}
							else
							{
								textureName = clip.Event;
							}
							identity = GeometryUtil.RotationYDegrees(clip.Speed * clip.Blend);
						}
						else if (clip.Frame == 24)
						{
							// A Blend of 1 or -1 selects the sign, and Repeat selects the axis as
							// in the stage-3 switch.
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
								textureName = clip.Sound;
								sceneLit = false;
							}
							else
							{
								textureName = clip.Event;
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
							// Uses the speed argument, not the eased currentSpeed. For example, 50
							// speed units with factor 2 and Speed -10 give 90°.
							identity = GeometryUtil.RotationYDegrees(speed / SimConstants.SpeedUnitsPerKmh * speedometerFactor + clip.Speed) * baseRotation;
						}
						else if (clip.Frame == 41)
						{
							textureName = clip.Sound;
							sceneLit = false;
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
								sceneLit = false;
								textureName = clip.Sound;
							}
						}
						else if (clip.Frame == 48)
						{
							if (clip.Loop)
							{
								sceneLit = false;
								textureName = clip.Sound;
							}
						}
						else if (clip.Frame == 49)
						{
							// The gauge angle is Speed minus Blend × gaugeFactor, applied before
							// baseRotation.
							identity = GeometryUtil.RotationYDegrees(clip.Blend * (0f - gaugeFactor) + clip.Speed) * baseRotation;
						}
						else if (clip.Frame == 50)
						{
							// The record's Speed, cast to int, selects the slider by Order.
							identity = GeometryUtil.RotationYDegrees(GetSliderValue((int)clip.Speed));
						}
						else if (clip.Frame == 51 || clip.Frame == 52)
						{
							// Frame 51 publishes its Time, and frame 52 reuses that value for the
							// same translation along heading -49.
							if (clip.Frame == 51)
							{
								sliderPosition = clip.Time;
							}
							Vector3 sliderOffset = GeometryUtil.MoveAlongHeading(Vector3.Zero, -49f, sliderPosition);
							identity = Matrix.CreateTranslation(sliderOffset);
						}
						else if (clip.Frame == 53)
						{
							textureName = clip.Event;
						}
						else if (clip.Frame == 54)
						{
							if (clip.Loop)
							{
								sceneLit = false;
								textureName = clip.Sound;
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
					// Picking runs only when the cursor moved since the previous DrawMeshes call,
					// which sets lastMousePosition at its end.
					if (!(mousePosition != lastMousePosition))
					{
						continue;
					}
					// Frame 51 multiplies the bone before the local transform, matching how it is
					// drawn below.
					if (clip.Frame == 51)
					{
						// Within one mesh, only the first record that TryHandleAction accepts is
						// handled; TryHandleAction also overwrites hover state when it rejects a
						// record, so the last call made in the frame decides it.
						if (JalnoNex.Mesh3D.IntersectDistanceBox(JalnoNex.Mesh3D.VytvoritBoundingBox(models[StringTable.Text241()].Meshes[i], boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index] * identity, value), new Vector2(cursor.X, cursor.Y), context.Camera.MaticeView(), context.Camera.MaticeProjection(), graphics.GraphicsDevice.Viewport).HasValue && !actionHandled)
						{
							actionHandled = TryHandleAction(clip.Frame, j, (int)clip.Speed);
						}
					}
					else if (JalnoNex.Mesh3D.IntersectDistanceBox(JalnoNex.Mesh3D.VytvoritBoundingBox(models[StringTable.Text241()].Meshes[i], identity * boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index], value), new Vector2(cursor.X, cursor.Y), context.Camera.MaticeView(), context.Camera.MaticeProjection(), graphics.GraphicsDevice.Viewport).HasValue && !actionHandled)
					{
						actionHandled = TryHandleAction(clip.Frame, j, (int)clip.Speed);
					}
				}
				// Hidden meshes are still hit-tested above.
				if (!visible)
				{
					continue;
				}
				if (clipFrame == 51)
				{
					identity = boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index] * identity * world;
				}
				else
				{
					identity *= boneTransforms[StringTable.Text241()][models[StringTable.Text241()].Meshes[i].ParentBone.Index] * world;
				}
				// clipFrame is cleared afterwards so a following mesh with no record of its own
				// does not draw the extra model again. Frames 2 and 1 lift it by 1.56 and 5.
				if (ActiveSequence > 0)
				{
					if (ActiveSequence == clipFrame)
					{
						Vector3 translation = identity.Translation;
						if (clipFrame == 2)
						{
							translation.Y += 1.56f;
						}
						else if (clipFrame == 1)
						{
							translation.Y += 5f;
						}
						DrawExtraModel(Matrix.CreateTranslation(translation), StringTable.Text236());
					}
					clipFrame = 0;
				}
				// BasicEffect path: scene lighting, fixed lighting for the two screen textures, or
				// unlit; digits force unlit with digitColor as the ambient color. A named texture
				// missing from the dictionary throws.
				if (!useCabinEffect)
				{
					foreach (BasicEffect effect in models[StringTable.Text241()].Meshes[i].Effects)
					{
						if (sceneLit)
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = context.Light.smer;
							effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1 * brightness;
							effect.AmbientLightColor = context.Light.barvaV1 * brightness;
						}
						else if (textureName == StringTable.Text259())
						{
							effect.LightingEnabled = true;
							effect.DirectionalLight0.Enabled = true;
							effect.DirectionalLight0.Direction = Vector3.Zero;
							effect.DirectionalLight0.DiffuseColor = new Vector3(0.15f);
							effect.AmbientLightColor = new Vector3(hud.fuelRate);
						}
						else if (textureName == StringTable.Text258())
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
						if (digitLit)
						{
							effect.LightingEnabled = false;
							effect.AmbientLightColor = digitColor;
						}
						effect.View = context.Camera.PohledKabina.maticeView;
						effect.Projection = context.Camera.PohledKabina.maticeProjection_dalka;
						if (textureName == StringTable.Text258())
						{
							effect.Texture = cabinScreen.GetRenderTarget(true);
						}
						else if (textureName == StringTable.Text259())
						{
							effect.Texture = hud.ActiveTexture();
						}
						else if (textureName != StringTable.Text48())
						{
							effect.Texture = textures[textureName];
						}
						effect.World = identity;
					}
					models[StringTable.Text241()].Meshes[i].Draw();
				}
				else
				{
					// Custom effect path: each mesh part is drawn with pass 0 of cabinEffect. It
					// needs three textures stored under fixed keys in the texture dictionary.
					foreach (ModelMeshPart meshPart in models[StringTable.Text241()].Meshes[i].MeshParts)
					{
						cabinEffect.Parameters[StringTable.Text260()].SetValue(identity);
						cabinEffect.Parameters[StringTable.Text261()].SetValue(context.Camera.PohledKabina.maticeView * context.Camera.PohledKabina.maticeProjection_dalka);
						cabinEffect.Parameters[StringTable.Text262()].SetValue(context.Light.smer);
						cabinEffect.Parameters[StringTable.Text263()].SetValue(context.Light.barvaV2 * brightness);
						cabinEffect.Parameters[StringTable.Text264()].SetValue(context.Light.difuseV2 * brightness);
						cabinEffect.Parameters[StringTable.Text265()].SetValue(context.Light.ambientV2 * brightness);
						cabinEffect.Parameters[StringTable.Text266()].SetValue(illuminated);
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

		/// <summary>
		/// Draws the bone-override meshes using transforms that DrawMeshes stored. Mode 0 applies
		/// the override after the bone transform, and Mode 1 applies it before. Any other Mode
		/// leaves World as it was last set. The second model follows if one was loaded.
		/// </summary>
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

		/// <summary>
		/// Returns every record's Blend to its Priority value and unpauses it.
		/// </summary>
		public void ResetAnimations()
		{
			for (int i = 0; i < MeshStates.Length; i++)
			{
				MeshStates[i].Blend = MeshStates[i].Priority;
				MeshStates[i].Paused = false;
			}
		}

		/// <summary>
		/// Sets Blend and Paused on the first record whose Frame matches the code mapped for state.
		/// A paused Reverse record snaps back to Priority once its stage-3 easing arrives. An
		/// unmapped state throws; a null MeshStates does nothing.
		/// </summary>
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

		/// <summary>
		/// Shifts angle by heading minus reference, then offsets origin by a fixed distance, angle
		/// tweak and height for slots 0–3. For example, slot 1 moves -300 at angle + 10 and drops Y
		/// by 150. Any other slot returns Vector3.Zero, not origin.
		/// </summary>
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

		/// <summary>
		/// In interactive mode, records the hovered action and record index, then shows a
		/// translated label for known codes and returns true. For codes without a label it returns
		/// false, but the hover state is already set.
		/// </summary>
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
				string label;
				label = StringTable.Text48();
				switch (action)
				{
				case 0:
					label = context.GameWorld.Translate(StringTable.Text274());
					break;
				case 1:
					label = context.GameWorld.Translate(StringTable.Text275());
					break;
				case 2:
					label = context.GameWorld.Translate(StringTable.Text276());
					break;
				case 3:
					label = context.GameWorld.Translate(StringTable.Text277());
					break;
				case 4:
					label = context.GameWorld.Translate(StringTable.Text278());
					break;
				case 5:
					label = context.GameWorld.Translate(StringTable.Text279());
					break;
				case 6:
					label = context.GameWorld.Translate(StringTable.Text280());
					break;
				case 7:
					label = context.GameWorld.Translate(StringTable.Text281());
					break;
				case 8:
					label = context.GameWorld.Translate(StringTable.Text282());
					break;
				case 9:
					label = context.GameWorld.Translate(StringTable.Text283());
					break;
				case 10:
					label = context.GameWorld.Translate(StringTable.Text284());
					break;
				case 11:
					label = context.GameWorld.Translate(StringTable.Text285());
					break;
				case 13:
					label = context.GameWorld.Translate(StringTable.Text286());
					break;
				case 14:
					label = context.GameWorld.Translate(StringTable.Text287());
					break;
				case 15:
					label = context.GameWorld.Translate(StringTable.Text288());
					break;
				case 18:
					label = context.GameWorld.Translate(StringTable.Text289());
					break;
				case 19:
					label = context.GameWorld.Translate(StringTable.Text290());
					break;
				case 20:
					label = context.GameWorld.Translate(StringTable.Text291());
					break;
				case 21:
					label = context.GameWorld.Translate(StringTable.Text292());
					break;
				case 22:
					label = context.GameWorld.Translate(StringTable.Text293());
					break;
				case 23:
					label = context.GameWorld.Translate(StringTable.Text294());
					break;
				case 24:
					label = context.GameWorld.Translate(StringTable.Text295());
					break;
				case 28:
					label = context.GameWorld.Translate(StringTable.Text296());
					break;
				case 34:
					label = context.GameWorld.Translate(StringTable.Text297());
					break;
				case 37:
					label = context.GameWorld.Translate(StringTable.Text298());
					break;
				case 39:
					label = context.GameWorld.Translate(StringTable.Text299());
					break;
				case 44:
					label = context.GameWorld.Translate(StringTable.Text300());
					break;
				case 45:
					label = context.GameWorld.Translate(StringTable.Text301());
					break;
				case 47:
					label = context.GameWorld.Translate(StringTable.Text302());
					break;
				case 48:
					label = context.GameWorld.Translate(StringTable.Text303());
					break;
				case 50:
					label = context.GameWorld.Translate(StringTable.Text304());
					break;
				case 51:
					label = context.GameWorld.Translate(StringTable.Text305());
					break;
				case 1012:
					label = context.GameWorld.Translate(StringTable.Text306());
					break;
				case 1013:
					label = context.GameWorld.Translate(StringTable.Text305());
					break;
				}
				if (label != StringTable.Text48())
				{
					hud.ShowFloatingLabel(action, mousePosition, label);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the Scale of the first slider with this Order, or 0 when none matches.
		/// </summary>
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

		/// <summary>
		/// After this, LoadModel loads fresh models, because it skips only keys already present.
		/// </summary>
		public void ClearAll()
		{
			Sliders.Clear();
			Triggers.Clear();
			models.Clear();
			textures.Clear();
			boneTransforms.Clear();
		}

		/// <summary>
		/// Skips keys already loaded; otherwise it normalizes one substring in the path, loads the
		/// model and caches its absolute bone transforms once. Drawing uses this load-time pose.
		/// </summary>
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

		/// <summary>
		/// Returns the translation of the named mesh's parent bone, or Vector3.Zero when no mesh
		/// has that name.
		/// </summary>
		private Vector3 GetMeshPosition(string key, string meshName)
		{
			Matrix[] transforms = new Matrix[models[key].Bones.Count];
			models[key].CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh mesh in models[key].Meshes)
			{
				if (mesh.Name == meshName)
				{
					return transforms[mesh.ParentBone.Index].Translation;
				}
			}
			return Vector3.Zero;
		}

		/// <summary>
		/// Lights with the unscaled scene colors; it takes no brightness factor.
		/// </summary>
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

		/// <summary>
		/// Per-mesh transform written by a 1012 or 1013 record and read by DrawModel. Mode 0
		/// applies Transform after the mesh's bone transform and Mode 1 before it.
		/// </summary>
		private class BoneOverride
		{
			public string MeshName;

			public Matrix Transform;

			public int Mode;
		}
	}
}
