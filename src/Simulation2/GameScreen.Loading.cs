/*
 * Builds the whole game screen in one pass. It loads fixed models, textures, fonts and sounds
 * through the content manager, registers more assets through Assets, then parses route data passed
 * in as text sections. Each section is read line by line, every line is split on '/', and its
 * first field picks what to create: switches, stops, stations, scenery, doors, gates, ambient
 * sounds, checkpoints, collision and zone volumes, sensors, speed-limit signs, aspects or notes.
 * Signals receives progress values and status text as each section finishes. After parsing, the
 * collected volumes become arrays, sensor rules set the starting state of matching aspects, and a
 * bounding sphere is fitted around each switch's models. The ids collected in StringIds go to
 * Assets.ModelIndices, and the path lines gathered from the scenery section are handed to the new
 * SignDisplay.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;

namespace Simulation2
{
	internal partial class GameScreen
	{
		/// <summary>
		/// Runs the whole load synchronously. sections must have at least two entries because
		/// sections[1] is read before the loop. Only indices 2, 3, 4 and 6 are parsed line by line.
		/// Index 0 is appended to dataBuffer, and every index still gets a SetProgress call.
		/// </summary>
		public void Build(string keySuffix, GraphicsDevice device, string[] sections, Vector2 screenPos, bool fallback)
		{
			this.isFallbackEnabled = fallback;
			// Environment maps are loaded first and use the device argument. Effect and Batch
			// further down use this.Graphics.GraphicsDevice instead.
			this.Assets.LoadEnvironmentMaps(device);
			// Collects the raw scenery lines tagged with StringTable.PathLineTag(). The list is
			// handed to the SignDisplay constructor as the very last step.
			List<string> list = new List<string>();
			// Starts as a sphere of radius 10 at the origin. Nothing else in this method changes
			// it.
			this.boundingSphere = new BoundingSphere(Vector3.Zero, 10f);
			this.drawDistance = this.Signals.GetDrawDistance();
			// The models are registered under fixed numeric ids: 0–3 and 11–18. Changing an id
			// changes which model a lookup by that id returns. The order of the calls does not
			// matter.
			this.ModelsById.Add(0, this.content.Load<Model>(StringTable.GetString655()));
			this.ModelsById.Add(1, this.content.Load<Model>(StringTable.GetString657()));
			this.ModelsById.Add(2, this.content.Load<Model>(StringTable.GetString659()));
			this.ModelsById.Add(11, this.content.Load<Model>(StringTable.GetString663()));
			this.ModelsById.Add(13, this.content.Load<Model>(StringTable.GetString665()));
			this.ModelsById.Add(14, this.content.Load<Model>(StringTable.GetString667()));
			this.ModelsById.Add(12, this.content.Load<Model>(StringTable.GetString669()));
			this.ModelsById.Add(15, this.content.Load<Model>(StringTable.GetString671()));
			this.ModelsById.Add(16, this.content.Load<Model>(StringTable.ModelPath16()));
			this.ModelsById.Add(17, this.content.Load<Model>(StringTable.ModelPath17()));
			this.ModelsById.Add(18, this.content.Load<Model>(StringTable.GetString661()));
			this.ModelsById.Add(3, this.content.Load<Model>(StringTable.GetString491()));
			// Each StringIds slot keeps the id returned by Assets.AddModel. The same array is
			// handed to Assets.ModelIndices near the end, so a slot written here is visible
			// through Assets by that index.
			this.StringIds[22] = this.Assets.AddModel(StringTable.AssetName22(), StringTable.AssetFile22(), 0, false);
			this.StringIds[23] = this.Assets.AddModel(StringTable.AssetName23(), StringTable.AssetFile23(), 0, false);
			this.StringIds[24] = this.Assets.AddModel(StringTable.AssetName23(), StringTable.AssetFile24(), 0, false);
			// Holds 17 fixed translation offsets. Each offset is written in meters and scaled by
			// SimConstants.InchesPerMeter, except entry 8, which is a zero translation. Slot 15 is
			// not written in this method.
			this.boneTransforms = new Matrix[17];
			this.boneTransforms[0] = Matrix.CreateTranslation(new Vector3(-0.211f, 0.155f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[1] = Matrix.CreateTranslation(new Vector3(-0.299f, -0.471f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[2] = Matrix.CreateTranslation(new Vector3(-0.299f, -0.471f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[3] = Matrix.CreateTranslation(new Vector3(-0.051f, 0.155f, -0.158f) * SimConstants.InchesPerMeter);
			this.boneTransforms[4] = Matrix.CreateTranslation(new Vector3(-0.051f, 0.155f, 0.158f) * SimConstants.InchesPerMeter);
			this.boneTransforms[5] = Matrix.CreateTranslation(new Vector3(-0.211f, -0.22f, 0.325f) * SimConstants.InchesPerMeter);
			this.boneTransforms[6] = Matrix.CreateTranslation(new Vector3(-0.211f, -0.186f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[7] = Matrix.CreateTranslation(new Vector3(-0.211f, -0.186f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[8] = Matrix.CreateTranslation(new Vector3(0f));
			this.boneTransforms[9] = Matrix.CreateTranslation(new Vector3(-0.275f, 0.155f, -0.017f) * SimConstants.InchesPerMeter);
			this.boneTransforms[10] = Matrix.CreateTranslation(new Vector3(-0.211f, 0.155f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[11] = Matrix.CreateTranslation(new Vector3(-0.211f, 0.155f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[12] = Matrix.CreateTranslation(new Vector3(-0.2131f, 0.1561f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[13] = Matrix.CreateTranslation(new Vector3(-0.2131f, 0.1561f, 0f) * SimConstants.InchesPerMeter);
			this.boneTransforms[14] = Matrix.CreateTranslation(new Vector3(0.0558f, -0.0349f, 0.0561f) * SimConstants.InchesPerMeter);
			this.boneTransforms[16] = Matrix.CreateTranslation(new Vector3(-0.2131f, 0.1561f, 0f) * SimConstants.InchesPerMeter);
			// Matrices here multiply in row-vector order, so the model is first turned 90 degrees
			// about Y and then moved -7.872 along X.
			this.ModelTransform = Matrix.CreateRotationY(MathHelper.ToRadians(90f)) * Matrix.CreateTranslation(new Vector3(-7.872f, 0f, 0f));
			this.offsetTransforms = new Matrix[2];
			// Two pure vertical translations, selected by index 0 or 1.
			this.offsetTransforms[0] = Matrix.CreateTranslation(new Vector3(0f, 11.020801f, 0f));
			this.offsetTransforms[1] = Matrix.CreateTranslation(new Vector3(0f, 14.1696005f, 0f));
			this.screenPosition = screenPos;
			this.MarkerModel = this.content.Load<Model>(StringTable.MarkerModelPath());
			this.SignModelOn = this.content.Load<Model>(StringTable.SignModelOnPath());
			this.SignModelOff = this.content.Load<Model>(StringTable.SignModelOffPath());
			this.CabModel = this.content.Load<Model>(StringTable.CabModelPath());
			// Four base textures are stored by array position 0–3, separately from the name-keyed
			// textures below.
			this.Textures[0] = this.content.Load<Texture2D>(StringTable.BaseTexturePath0());
			this.Textures[1] = this.content.Load<Texture2D>(StringTable.BaseTexturePath1());
			this.Textures[2] = this.content.Load<Texture2D>(StringTable.BaseTexturePath2());
			this.Textures[3] = this.content.Load<Texture2D>(StringTable.BaseTexturePath3());
			// One of two texture files is loaded under this key. The suffix depends on
			// Host.Light.jeZima, so that flag must already be set when Build runs.
			this.TexturesByName.Add(StringTable.Text407(), this.content.Load<Texture2D>(StringTable.TerrainTexturePrefix() + (this.Host.Light.jeZima ? StringTable.WinterTextureSuffix() : StringTable.SummerTextureSuffix())));
			this.TexturesByName.Add(StringTable.TextureKey2(), this.content.Load<Texture2D>(StringTable.GetString780()));
			this.TexturesByName.Add(StringTable.TextureKey3(), this.content.Load<Texture2D>(StringTable.GetString782()));
			this.TexturesByName.Add(StringTable.TextureKey4(), this.content.Load<Texture2D>(StringTable.GetString784()));
			this.TexturesByName.Add(StringTable.TextureKey5(), this.content.Load<Texture2D>(StringTable.GetString786()));
			this.TexturesByName.Add(StringTable.TextureKey6(), this.content.Load<Texture2D>(StringTable.GetString788()));
			this.TexturesByName.Add(StringTable.TextureKey7(), this.content.Load<Texture2D>(StringTable.GetString790()));
			// Some keys in this block are the same strings that later serve as scenery tags in
			// section 4 (GetString537, TextLabelTag, ShieldTag, DecalTag, ZoneTag). Renaming one
			// of those strings affects both uses.
			this.TexturesByName.Add(StringTable.GetString441(), this.content.Load<Texture2D>(StringTable.GetString792()));
			this.TexturesByName.Add(StringTable.TextureKey9(), this.content.Load<Texture2D>(StringTable.GetString794()));
			this.TexturesByName.Add(StringTable.TextureKey10(), this.content.Load<Texture2D>(StringTable.GetString796()));
			this.TexturesByName.Add(StringTable.TextureKey11(), this.content.Load<Texture2D>(StringTable.GetString798()));
			this.TexturesByName.Add(StringTable.TextureKey12(), this.content.Load<Texture2D>(StringTable.GetString800()));
			this.TexturesByName.Add(StringTable.TextureKey13(), this.content.Load<Texture2D>(StringTable.GetString802()));
			this.TexturesByName.Add(StringTable.GetString537(), this.content.Load<Texture2D>(StringTable.GetString804()));
			this.TexturesByName.Add(StringTable.TextureKey15(), this.content.Load<Texture2D>(StringTable.GetString806()));
			this.TexturesByName.Add(StringTable.TextLabelTag(), this.content.Load<Texture2D>(StringTable.GetString808()));
			this.TexturesByName.Add(StringTable.ShieldTag(), this.content.Load<Texture2D>(StringTable.GetString810()));
			this.TexturesByName.Add(StringTable.DecalTag(), this.content.Load<Texture2D>(StringTable.GetString812()));
			this.TexturesByName.Add(StringTable.ZoneTag(), this.content.Load<Texture2D>(StringTable.GetString814()));
			// These four keys reuse the asset paths already loaded for earlier keys.
			// ContentManager returns its cached instance for a repeated asset name, so each pair
			// of keys shares one Texture2D object.
			this.TexturesByName.Add(StringTable.TextureKey20(), this.content.Load<Texture2D>(StringTable.GetString802()));
			this.TexturesByName.Add(StringTable.TextureKey21(), this.content.Load<Texture2D>(StringTable.GetString800()));
			this.TexturesByName.Add(StringTable.TextureKey22(), this.content.Load<Texture2D>(StringTable.GetString804()));
			this.TexturesByName.Add(StringTable.TextureKey23(), this.content.Load<Texture2D>(StringTable.GetString806()));
			this.TexturesByName.Add(StringTable.TextureKey24(), this.content.Load<Texture2D>(StringTable.TexturePath24()));
			this.TexturesByName.Add(StringTable.TextureKey25(), this.content.Load<Texture2D>(StringTable.TexturePath25()));
			this.TexturesByName.Add(StringTable.TextureKey26(), this.content.Load<Texture2D>(StringTable.TexturePath26()));
			this.TexturesByName.Add(StringTable.TextureKey27(), this.content.Load<Texture2D>(StringTable.TexturePath27()));
			this.TexturesByName.Add(StringTable.TextureKey28(), this.content.Load<Texture2D>(StringTable.TexturePath28()));
			this.TexturesByName.Add(StringTable.TextureKey29(), this.content.Load<Texture2D>(StringTable.TexturePath29()));
			this.TexturesByName.Add(StringTable.TextureKey30(), this.content.Load<Texture2D>(StringTable.TexturePath30()));
			this.TexturesByName.Add(StringTable.TextureKey31(), this.content.Load<Texture2D>(StringTable.TexturePath31()));
			this.TexturesByName.Add(StringTable.TextureKey32(), this.content.Load<Texture2D>(StringTable.TexturePath32()));
			// Texturing and per-vertex color are both switched on, so geometry drawn with this
			// effect needs vertices that carry both texture coordinates and colors.
			this.Effect = new BasicEffect(this.Graphics.GraphicsDevice)
			{
				TextureEnabled = true,
				VertexColorEnabled = true
			};
			this.SmallFont = this.content.Load<SpriteFont>(StringTable.GetString601());
			this.MediumFont = this.content.Load<SpriteFont>(StringTable.MediumFontPath());
			this.LargeFont = this.content.Load<SpriteFont>(StringTable.LargeFontPath());
			// These settings change the SpriteFont object itself. Because ContentManager caches by
			// asset name, any other load of the same font gets the 75-pixel line spacing and
			// 2-pixel character spacing too.
			this.LargeFont.LineSpacing = 75;
			this.LargeFont.Spacing = 2f;
			this.Batch = new SpriteBatch(this.Graphics.GraphicsDevice);
			// A fixed palette of eight colors, read by index. Seven are explicit RGB values; slot
			// 6 is Color.SkyBlue.
			this.Colors = new Color[8];
			this.Colors[0] = new Color(35, 35, 35);
			this.Colors[1] = new Color(200, 200, 200);
			this.Colors[2] = new Color(15, 15, 15);
			this.Colors[3] = new Color(12, 27, 52);
			this.Colors[4] = new Color(170, 170, 170);
			this.Colors[5] = new Color(185, 185, 185);
			this.Colors[6] = Color.SkyBlue;
			this.Colors[7] = new Color(140, 140, 140);
			// Each engine sound is decoded from a title-container stream. Only the instance
			// created from it is kept, in engineSounds 0 and 1.
			SoundEffect soundEffect = SoundEffect.FromStream(TitleContainer.OpenStream(StringTable.EngineSoundPath0()));
			this.engineSounds[0] = soundEffect.CreateInstance();
			soundEffect = SoundEffect.FromStream(TitleContainer.OpenStream(StringTable.EngineSoundPath1()));
			this.engineSounds[1] = soundEffect.CreateInstance();
			// The last AddModel argument is true here, while the earlier and later groups pass
			// false. The ids still go into StringIds at the listed indices.
			this.StringIds[1] = this.Assets.AddModel(StringTable.AssetName1(), StringTable.AssetFile1(), 0, true);
			this.StringIds[25] = this.Assets.AddModel(StringTable.AssetName25(), StringTable.AssetFile25(), 0, true);
			this.StringIds[26] = this.Assets.AddModel(StringTable.AssetName26(), StringTable.AssetFile26(), 0, true);
			this.StringIds[27] = this.Assets.AddModel(StringTable.AssetName27(), StringTable.AssetFile27(), 0, true);
			this.StringIds[28] = this.Assets.AddModel(StringTable.AssetName28(), StringTable.AssetFile28(), 0, true);
			this.StringIds[29] = this.Assets.AddModel(StringTable.AssetName29(), StringTable.AssetFile29(), 0, true);
			this.StringIds[30] = this.Assets.AddModel(StringTable.AssetName30(), StringTable.AssetFile30(), 0, true);
			this.StringIds[31] = this.Assets.AddModel(StringTable.AssetName31(), StringTable.AssetFile31(), 0, true);
			this.StringIds[32] = this.Assets.AddModel(StringTable.AssetName32(), StringTable.AssetFile32(), 0, true);
			this.StringIds[33] = this.Assets.AddModel(StringTable.AssetName33(), StringTable.AssetFile33(), 0, true);
			this.StringIds[34] = this.Assets.AddModel(StringTable.AssetName34(), StringTable.AssetFile34(), 0, true);
			this.StringIds[35] = this.Assets.AddModel(StringTable.AssetName35(), StringTable.AssetFile35(), 0, true);
			this.StringIds[36] = this.Assets.AddModel(StringTable.AssetName36(), StringTable.AssetFile36(), 0, true);
			// The first two labels share identical numbers, and the third uses 4 and 8 in place of
			// 12 and 23. The text comes from StringTable.
			this.AddLabel(StringTable.LabelName1(), 134.1f, 12, -48.7f, 23);
			this.AddLabel(StringTable.LabelName2(), 134.1f, 12, -48.7f, 23);
			this.AddLabel(StringTable.LabelName3(), 134.1f, 4, -48.7f, 8);
			// Starting velocity: 2 on X and 0.1 on Y and Z.
			this.velocity = new Vector3(2f, 0.1f, 0.1f);
			// Combines a fixed StringTable prefix with the keySuffix argument.
			this.keyLabel = StringTable.GetString603() + keySuffix;
			this.debugEffect = new BasicEffect(device);
			this.StringIds[4] = this.Assets.AddModel(StringTable.AssetName4(), StringTable.AssetFile4(), 0, false);
			this.StringIds[44] = this.Assets.AddModel(StringTable.AssetName44(), StringTable.AssetFile44(), 0, false);
			this.StringIds[45] = this.Assets.AddModel(StringTable.AssetName45(), StringTable.AssetFile45(), 0, false);
			this.StringIds[46] = this.Assets.AddModel(StringTable.AssetName46(), StringTable.AssetFile46(), 0, false);
			this.StringIds[47] = this.Assets.AddModel(StringTable.AssetName47(), StringTable.AssetFile47(), 0, false);
			this.StringIds[48] = this.Assets.AddModel(StringTable.AssetName48(), StringTable.AssetFile48(), 0, false);
			this.StringIds[49] = this.Assets.AddModel(StringTable.AssetName49(), StringTable.AssetFile49(), 0, false);
			// Shared by the section 3 and section 4 branches. Each parsed line overwrites it.
			string[] array;
			// These defaults govern the floating text on station and stop signs. They stay in
			// effect when RouteStyle is outside 0–6, and in that case StringIds[6] is not written
			// here.
			Vector3 textOffset = new Vector3(0f);
			int fontIndex = 0;
			bool upperCase = false;
			bool showText = true;
			float textScale = 0.15f;
			int wrapWidth = 120;
			// RouteStyle picks which cab asset fills StringIds[6]. It also sets the text offset
			// (meters scaled to scene units), font index, upper-casing and scale that every sign
			// label in section 3 will use.
			if (this.Signals.RouteStyle == 0)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName0(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(0f, 1.964f, -0.053f) * SimConstants.InchesPerMeter;
				fontIndex = 0;
				upperCase = false;
				textScale = 0.11f;
			}
			else if (this.Signals.RouteStyle == 1)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName1(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(0f, 2.81f, -0.053f) * SimConstants.InchesPerMeter;
				fontIndex = 2;
				upperCase = true;
				textScale = 0.15f;
			}
			else if (this.Signals.RouteStyle == 2)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName2(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(-0.269f, 2.805f, -0.003f) * SimConstants.InchesPerMeter;
				fontIndex = 1;
				upperCase = false;
				textScale = 0.1f;
			}
			else if (this.Signals.RouteStyle == 3)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName3(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(0f, 3.4f, -0.07f) * SimConstants.InchesPerMeter;
				fontIndex = 3;
				upperCase = true;
				textScale = 0.18f;
				// Style 3 is the only style that narrows the wrap width, from 120 to 65.
				wrapWidth = 65;
			}
			else if (this.Signals.RouteStyle == 4)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName4(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(0f, 2.115f, -0.01f) * SimConstants.InchesPerMeter;
				fontIndex = 4;
				upperCase = true;
				textScale = 0.11f;
			}
			else if (this.Signals.RouteStyle == 5)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName5(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(0f, 2.92f, -0.05f) * SimConstants.InchesPerMeter;
				fontIndex = 3;
				upperCase = true;
				textScale = 0.1f;
			}
			else if (this.Signals.RouteStyle == 6)
			{
				this.StringIds[6] = this.Assets.AddModel(StringTable.CabAssetName6(), StringTable.StationSignName(), 0, true);
				textOffset = new Vector3(0.05f, 2.427f, -0.065f) * SimConstants.InchesPerMeter;
				fontIndex = 5;
				upperCase = false;
				// Style 6 keeps the text settings but passes showText as false, so its labels are
				// created with text display turned off.
				showText = false;
				textScale = 0.09f;
				wrapWidth = 100;
			}
			// These three lists accumulate over all sections. Collision boxes come from section 4
			// tags, and shields and zones likewise. They are only turned into arrays after
			// parsing.
			List<BoundingBox> collisionList = new List<BoundingBox>();
			List<BoundingSphere> shieldList = new List<BoundingSphere>();
			List<BoundingBox> zoneList = new List<BoundingBox>();
			this.Signals.SetProgress(1);
			// Section 1 is used only as the status text; it is never parsed line by line.
			this.statusText = sections[1];
			for (int i = 0; i < sections.Length; i++)
			{
				// Section 0 is appended raw to dataBuffer. It is still read line by line below,
				// but none of the parsing branches match index 0.
				if (i == 0)
				{
					this.dataBuffer.Append(sections[i]);
				}
				// A section equal to StringTable.Text48() skips line parsing entirely. It still
				// reaches the progress update below.
				if (sections[i] != StringTable.Text48())
				{
					// The try/finally releases the reader even when a Convert call throws on a
					// malformed field. The exception itself still ends Build.
					StringReader stringReader = new StringReader(sections[i]);
					try
					{
						string text;
						while ((text = stringReader.ReadLine()) != null)
						{
							// Section 2 holds switch records and switch model records. The status
							// text is set again for every line.
							if (i == 2)
							{
								this.Signals.SetLoadingText(StringTable.LoadingSwitchesStatus());
								string[] parts = text.Split(new char[]
								{
									'/'
								});
								// Switch line layout: tag, group id, mask, flags, two boolean
								// fields (true when they equal StringTable.Text94()), priority, a
								// value stored as Shape, index, a layer value, integer X/Y/Z, then
								// friction.
								if (parts[0] == StringTable.SwitchTag())
								{
									CollisionBody body = new CollisionBody();
									body.GroupId = Convert.ToUInt16(parts[1]);
									body.MaskBits = Convert.ToUInt16(parts[2]);
									body.Flags = Convert.ToUInt16(parts[3]);
									body.IsStatic = (parts[4] == StringTable.Text94());
									body.IsTrigger = (parts[5] == StringTable.Text94());
									body.Priority = Convert.ToUInt16(parts[6]);
									body.Material = Convert.ToUInt16(parts[7]);
									// The value parsed from field 7 ends up in Shape. Material is
									// set to 0 two lines later.
									body.Shape = body.Material;
									body.Index = Convert.ToUInt16(parts[8]);
									body.Material = 0;
									body.Mode = 0;
									// The layer value is scaled by 11.179 and truncated to ushort.
									// For example, 10 gives 111.79, stored as 111.
									body.LayerMask = (ushort)(Convert.ToInt16(parts[9]) * 11.179f);
									body.Offset = new Vector3((float)Convert.ToInt32(parts[10]), (float)Convert.ToInt32(parts[11]), (float)Convert.ToInt32(parts[12]));
									// The file Y is treated as relative. Terrain height at that
									// point is added, plus a fixed 5.9.
									body.Offset.Y += this.Terrain.GetHeightAt(body.Offset, true);
									body.Offset.Y += 5.9f;
									body.Friction = Convert.ToSingle(parts[13]);
									body.CanRotate = false;
									body.IsEnabled = false;
									body.IsSolid = false;
									body.IsDirty = false;
									body.Mass = 0f;
									body.Bounce = 1f;
									body.Density = 0f;
									body.IsHidden = true;
									// Only switches with Flags equal to 100 get a Drag, computed
									// as Index converted by InchesPerMeter, and Order 0.
									if (body.Flags == 100)
									{
										body.Drag = body.Index * SimConstants.InchesPerMeter;
										body.Order = 0;
									}
									this.Switches.Add(body);
								}
								else if (parts[0] == StringTable.SwitchModelTag())
								{
									// Switch model line layout: tag, group id (stored in Sheet and
									// later matched against a switch's GroupId), X, Y, Z, Y
									// rotation in degrees, an optional model name, then the lever
									// position and lever rotation.
									global::Scenery.SpriteInfo model = new global::Scenery.SpriteInfo();
									model.Sheet = Convert.ToUInt16(parts[1]);
									// Y is parsed with Convert.ToInt16, so it must fit
									// -32768..32767. X and Z accept the full Int32 range.
									model.Position = new Vector3((float)Convert.ToInt32(parts[2]), (float)Convert.ToInt16(parts[3]), (float)Convert.ToInt32(parts[4]));
									model.Position.Y += this.Terrain.GetHeightAt(model.Position, true);
									float rotation = Convert.ToSingle(parts[5]);
									// The local matrix turns the model about Y by the given
									// degrees and then places it at the terrain-adjusted position.
									model.LocalMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(rotation)) * Matrix.CreateTranslation(model.Position);
									// When field 6 is anything other than StringTable.Text249(), a
									// model path and a separate world matrix are built from fields
									// 7–10. The switch bounds pass later marks a switch solid when
									// any of its models has such a path.
									if (parts[6] != StringTable.Text249())
									{
										model.Path = StringTable.SwitchModelPathPrefix() + parts[6];
										Vector3 leverPosition = new Vector3((float)Convert.ToInt32(parts[7]), (float)Convert.ToInt16(parts[8]), (float)Convert.ToInt32(parts[9]));
										// The lever position gets a fixed 41 on Y plus the terrain
										// height at its own X/Z.
										leverPosition.Y += 41f;
										leverPosition.Y += this.Terrain.GetHeightAt(leverPosition, true);
										float leverRotation = Convert.ToSingle(parts[10]);
										model.WorldMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(leverRotation)) * Matrix.CreateTranslation(leverPosition);
									}
									else
									{
										model.Path = StringTable.Text48();
									}
									model.Rotation = 0f;
									model.Height = 16f;
									// The width is random. Random.Next(30, 60) returns 30–59, so
									// the width falls between 3.0 and 5.9 in steps of 0.1.
									model.Width = GeometryUtil.SharedRandom.Next(30, 60) / 10f;
									model.Depth = 0f;
									this.SwitchModels.Add(model);
								}
							}
							else if (i == 3)
							{
								// Section 3 holds stops and stations. The split fields are trimmed
								// at index 0 and 5, so every line needs at least six '/'-separated
								// fields.
								array = text.Split(new char[]
								{
									'/'
								});
								array[0] = array[0].Trim();
								array[5] = array[5].Trim();
								this.Signals.SetLoadingText(StringTable.LoadingStationsStatus());
								bool isNumbered = false;
								// A line counts as numbered when it starts with one to three
								// digits followed by '/'. For example, "12/..." becomes a
								// timetable stop, while a line starting with a letter becomes a
								// station.
								if (char.IsNumber(text[0]) && text[1] == '/')
								{
									isNumbered = true;
								}
								else if (char.IsNumber(text[0]) && char.IsNumber(text[1]) && text[2] == '/')
								{
									isNumbered = true;
								}
								else if (char.IsNumber(text[0]) && char.IsNumber(text[1]) && char.IsNumber(text[2]) && text[3] == '/')
								{
									isNumbered = true;
								}
								if (isNumbered)
								{
									// Stop layout: lifetime, frames, looping flag, rows, columns,
									// the label text (field 5), effect name, and two X/Z pairs in
									// fields 7–10 that share one Y from field 11.
									ParticleData stop = new ParticleData();
									stop.Lifetime = Convert.ToUInt16(array[0]);
									stop.Frames = Convert.ToUInt16(array[1]);
									stop.IsLooping = (array[2] == StringTable.Text94());
									stop.Rows = Convert.ToUInt16(array[3]);
									stop.Columns = Convert.ToUInt16(array[4]);
									stop.TextureName = array[5];
									stop.EffectName = array[6];
									// Gravity and Spread both take field 11 as Y before terrain
									// height is added, so their final Y values differ only by the
									// terrain height under each point. Field 11 is also stored as
									// Speed.
									stop.Gravity = new Vector3((float)Convert.ToInt32(array[7]), (float)Convert.ToInt16(array[11]), (float)Convert.ToInt32(array[8]));
									stop.Spread = new Vector3((float)Convert.ToInt32(array[9]), (float)Convert.ToInt16(array[11]), (float)Convert.ToInt32(array[10]));
									stop.Speed = Convert.ToInt16(array[11]);
									stop.Gravity.Y += this.Terrain.GetHeightAt(stop.Gravity, true);
									stop.Spread.Y += this.Terrain.GetHeightAt(stop.Spread, true);
									// Fade becomes the bearing computed by
									// GeometryUtil.ComputeBearing from the two terrain-adjusted
									// points. The sign placement and the text rotation below both
									// derive from it.
									stop.Fade = GeometryUtil.ComputeBearing(stop.Spread, stop.Gravity);
									stop.IsActive = false;
									// A sign is created unless field 12 equals
									// StringTable.Text404().
									if (array[12] != StringTable.Text404())
									{
										// The sign stands 50 units from Spread along the heading
										// Fade + 70. The sign model is turned to Fade + 90, and
										// field 11 is passed as a further value.
										Vector3 signPosition = GeometryUtil.MoveAlongHeading(stop.Spread, stop.Fade + 70f, 50f);
										this.AddSign(signPosition, new Vector3(0f, stop.Fade + 90f, 0f), StringTable.StationSignName(), (float)Convert.ToInt16(array[11]));
										string label = stop.TextureName;
										if (upperCase)
										{
											string upper = StringTable.Text48();
											// The label is rebuilt one character at a time with
											// char.ToUpper, starting from StringTable.Text48().
											// The result is only used when the route style asks
											// for upper case.
											foreach (char ch in label)
											{
												upper += char.ToUpper(ch).ToString();
											}
											label = upper;
										}
										// The text rotation is the integer part of Fade minus 180,
										// with no wrap. For example, Fade 30.7 gives -150.
										this.AddFloatingText(label, fontIndex, signPosition, textOffset, (float)((int)stop.Fade - 180), textScale, wrapWidth, 0, showText);
									}
									this.Timetable.Add(stop);
								}
								else
								{
									// Station layout: name, two X/Z pairs (Heading, Target), frame
									// (field 5), animation (field 6), Destination and Facing X/Z
									// pairs (fields 7–10), health, alive flag (field 12), team
									// (field 13), and a sign switch (field 14).
									ActorState station = new ActorState();
									station.Name = array[0];
									station.Heading = new Vector3((float)Convert.ToDouble(array[1]), 0f, (float)Convert.ToDouble(array[2]));
									station.Target = new Vector3((float)Convert.ToDouble(array[3]), 0f, (float)Convert.ToDouble(array[4]));
									station.Destination = new Vector3((float)Convert.ToDouble(array[7]), 0f, (float)Convert.ToDouble(array[8]));
									station.Facing = new Vector3((float)Convert.ToDouble(array[9]), 0f, (float)Convert.ToDouble(array[10]));
									station.Destination.Y += this.Terrain.GetHeightAt(station.Destination, true);
									station.Facing.Y += this.Terrain.GetHeightAt(station.Facing, true);
									station.Health = Convert.ToUInt16(array[11]);
									station.Animation = array[6];
									station.Team = Convert.ToInt16(array[13]);
									station.Frame = Convert.ToInt16(array[5]);
									station.IsAlive = (array[12] == StringTable.Text94());
									// The hitbox spans the Heading–Target segment. For example,
									// Heading (0,0,0) and Target (100,0,0) give center (50,0,0)
									// and radius 50. The center and Heading are then lifted to
									// Destination's Y.
									station.Hitbox = new BoundingSphere((station.Target + station.Heading) / 2f, Vector3.Distance(station.Heading, station.Target) / 2f);
									station.Hitbox.Center.Y = station.Destination.Y;
									station.Heading.Y = station.Destination.Y;
									// The integer angle is taken before 70 is added to bearing.
									// State therefore comes from the unshifted bearing, while the
									// sign position uses the shifted one.
									float bearing = GeometryUtil.ComputeBearing(station.Facing, station.Destination);
									int angle = (int)bearing;
									bearing += 70f;
									if (bearing > 360f)
									{
										bearing -= 360f;
									}
									// State is the opposite direction, wrapped into 0–359. For
									// example, angle 100 gives -80, then 280.
									station.State = angle - 180;
									if (station.State < 0)
									{
										station.State += 360;
									}
									if (array[14] != StringTable.Text404())
									{
										Vector3 stationSignPosition = GeometryUtil.MoveAlongHeading(station.Facing, bearing, 35f);
										// The sign faces State - 90. The floating text uses State
										// unchanged.
										this.AddSign(stationSignPosition, new Vector3(0f, (float)(station.State - 90), 0f), StringTable.StationSignName(), 0f);
										string stationLabel = station.Name;
										if (upperCase)
										{
											string upperName = StringTable.Text48();
											foreach (char letter in stationLabel)
											{
												upperName += char.ToUpper(letter).ToString();
											}
											stationLabel = upperName;
										}
										this.AddFloatingText(stationLabel, fontIndex, stationSignPosition, textOffset, (float)station.State, textScale, wrapWidth, 0, showText);
									}
									this.Stations.Add(station);
								}
							}
							else if (i == 4)
							{
								// Section 4 holds scenery records. Lines are trimmed before
								// splitting, unlike section 3.
								this.Signals.SetLoadingText(StringTable.LoadingSceneryStatus());
								text = text.Trim();
								array = text.Split(new char[]
								{
									'/'
								});
								// Lines tagged StringTable.Text404() are accepted and ignored.
								if (array[0] == StringTable.Text404())
								{
								}
								else if (array[0] == StringTable.Text94())
								{
									// The bridge tag is the same string that marks boolean fields
									// as true elsewhere. Bridge layout is integer X, Y (Int16), Z,
									// then the Y rotation in degrees, stored as Group.
									ModelRenderer2 bridge = new ModelRenderer2();
									bridge.Alpha = 0f;
									bridge.Brightness = 0f;
									bridge.Tint = -500f;
									bridge.Opacity = 0f;
									bridge.Fade = 0f;
									bridge.Glow = 0f;
									bridge.Pulse = 0f;
									bridge.Spin = 0f;
									bridge.Offset.X = Convert.ToInt32(array[1]);
									bridge.Offset.Y = Convert.ToInt16(array[2]);
									bridge.Offset.Z = Convert.ToInt32(array[3]);
									bridge.Group = Convert.ToInt16(array[4]);
									bridge.Transform = Matrix.CreateRotationY(MathHelper.ToRadians((float)bridge.Group)) * Matrix.CreateTranslation(bridge.Offset);
									// Both bridge models are requested on every bridge line.
									// ContentManager hands back its cached copy after the first
									// load.
									bridge.Model = this.content.Load<Model>(StringTable.BridgeModelPath());
									bridge.LodModel = this.content.Load<Model>(StringTable.BridgeLodModelPath());
									bridge.Layer = 0;
									bridge.IsVisible = false;
									bridge.CastsShadow = false;
									bridge.IsAnimated = false;
									// Bridges.Count is read before the Add, so it equals the index
									// the new bridge will get. The same pattern holds for
									// Doors.Count in the door and gate branches. Keep AddMeshBlock
									// before Add.
									this.AddMeshBlock(bridge.Offset, (ushort)bridge.Group, this.Bridges.Count, 5, 90, 8, 1, 2, false, true, 0);
									this.Bridges.Add(bridge);
								}
								else if (array[0] == StringTable.GetString529())
								{
									// This tag stores the camera offset and the door heading, then
									// generates all 14 door clips from them.
									this.cameraOffset.X = Convert.ToInt32(array[1]);
									this.cameraOffset.Y = Convert.ToInt32(array[2]);
									this.cameraOffset.Z = Convert.ToInt32(array[3]);
									this.doorHeading = Convert.ToUInt16(array[4]);
									// The lateral offsets for the seven door slots on each side,
									// indexed by door % 7.
									float[] doorSpacing = new float[] { 826.5f, 590.4f, 354.2f, 118.1f, 118.1f, 354.2f, 826.5f };
									for (int door = 0; door < 14; door++)
									{
										AnimationClip clip = new AnimationClip();
										clip.Rate = 0f;
										clip.IsLooped = false;
										clip.Duration = 2;
										clip.Reverse = false;
										clip.ClipName = StringTable.DoorClipName();
										clip.IsPlaying = true;
										clip.LastFrame = 0;
										// Doors 0–6 keep the stored heading and are placed 1270
										// units behind cameraOffset along that heading. Doors 7–13
										// face the opposite way and sit 1270 units ahead.
										if (door < 7)
										{
											clip.FirstFrame = this.doorHeading;
											clip.RootMotion = GeometryUtil.MoveAlongHeading(this.cameraOffset, (float)this.doorHeading, -1270f);
										}
										else
										{
											// The opposite heading is wrapped into range. For
											// example, a heading of 90 gives -90, which becomes
											// 270. A result of exactly 360 is left as is.
											clip.FirstFrame = this.doorHeading - 180;
											if (clip.FirstFrame > 360)
											{
												clip.FirstFrame -= 360;
											}
											else if (clip.FirstFrame < 0)
											{
												clip.FirstFrame += 360;
											}
											clip.RootMotion = GeometryUtil.MoveAlongHeading(this.cameraOffset, (float)this.doorHeading, 1270f);
										}
										// Slots 0–3 shift to heading - 90 and slots 4–6 to heading
										// + 90. For example, door 9 is slot 2 and moves 354.2
										// units toward heading - 90.
										int slot = door % 7;
										float side = (slot < 4) ? -90f : 90f;
										clip.RootMotion = GeometryUtil.MoveAlongHeading(clip.RootMotion, (float)this.doorHeading + side, doorSpacing[slot]);
										if (door < 7)
										{
											// Each door on the first side also gets an extra block
											// 200 units further along the heading, with index 0.
											this.AddMeshBlock(GeometryUtil.MoveAlongHeading(clip.RootMotion, (float)this.doorHeading, 200f), this.doorHeading, 0, 2, 90, 20, 1, 4, false, true, 0);
											this.AddMeshBlock(clip.RootMotion, (ushort)clip.FirstFrame, this.Doors.Count, 3, 90, 10, 1, 8, true, false, 150);
										}
										else
										{
											// The block for the second-side doors is turned back
											// by 180 degrees. For example, FirstFrame 270 gives
											// 450, then 90.
											float heading = clip.FirstFrame + 180;
											if (heading > 360f)
											{
												heading -= 360f;
											}
											this.AddMeshBlock(clip.RootMotion, (ushort)heading, this.Doors.Count, 3, 90, 5, 1, 8, true, false, 150);
										}
										this.Doors.Add(clip);
									}
								}
								else if (array[0] == StringTable.GetString530())
								{
									this.AddMeshBlock(new Vector3((float)Convert.ToInt32(array[1]), (float)Convert.ToInt16(array[2]), (float)Convert.ToInt32(array[3])), Convert.ToUInt16(array[4]), 0, 1, 90, 10, Convert.ToUInt16(array[7]), 4, false, true, 0);
								}
								else if (array[0] == StringTable.GetString531())
								{
									// Gate layout: integer X, Y (Int16), Z, a heading in degrees,
									// a duration selector, then three boolean fields (reverse,
									// playing, looping) in fields 6, 7 and 8.
									AnimationClip gate = new AnimationClip();
									gate.Duration = Convert.ToInt16(array[5]);
									gate.Rate = 0f;
									gate.IsLooped = (array[8] == StringTable.Text94());
									gate.RootMotion.X = Convert.ToInt32(array[1]);
									gate.RootMotion.Y = Convert.ToInt16(array[2]);
									gate.RootMotion.Z = Convert.ToInt32(array[3]);
									gate.FirstFrame = Convert.ToInt16(array[4]);
									gate.Reverse = (array[6] == StringTable.Text94());
									gate.IsPlaying = (array[7] == StringTable.Text94());
									gate.LastFrame = 0;
									gate.Offset = gate.RootMotion;
									// Duration 0 sets Blend to the heading and Tracks to 86.
									// Duration 1 sets Blend to heading - 90 and Tracks to 450.
									// Other values leave Blend and Tracks unset here.
									if (gate.Duration == 0)
									{
										gate.Blend = gate.FirstFrame;
										gate.Tracks = 86;
									}
									else if (gate.Duration == 1)
									{
										// Rate was set to 0 above, so the distance Rate / 86 * 454
										// evaluates to 0 and Offset stays at RootMotion.
										gate.Offset = GeometryUtil.MoveAlongHeading(gate.RootMotion, (float)(gate.FirstFrame + 90), gate.Rate / 86f * 454f);
										gate.Blend = gate.FirstFrame - 90;
										gate.Tracks = 450;
									}
									// The block heading is the gate heading minus 90, wrapped. For
									// example, 30 gives -60, then 300.
									float gateHeading = gate.FirstFrame - 90;
									if (gateHeading > 360f)
									{
										gateHeading -= 360f;
									}
									else if (gateHeading < 0f)
									{
										gateHeading += 360f;
									}
									this.AddMeshBlock(gate.RootMotion, (ushort)gateHeading, this.Doors.Count, 4, 90, 10, 1, 6, true, false, 200);
									this.Doors.Add(gate);
								}
								else if (array[0] == StringTable.GetString532())
								{
									// An ambient sound line has a file name (joined to a fixed
									// path prefix), integer X/Y/Z, and a range value.
									SoundPlayer player = new SoundPlayer();
									Stream soundStream = TitleContainer.OpenStream(StringTable.SoundPathPrefix() + array[1]);
									SoundEffect ambientEffect = SoundEffect.FromStream(soundStream);
									player.Instance = ambientEffect.CreateInstance();
									player.Position = new Vector3((float)Convert.ToInt32(array[2]), (float)Convert.ToInt32(array[3]), (float)Convert.ToInt32(array[4]));
									// The range value is scaled by InchesPerMeter and truncated to
									// ushort.
									player.Priority = (ushort)(Convert.ToUInt16(array[5]) * SimConstants.InchesPerMeter);
									// Every ambient instance starts silent. Its volume is never
									// raised in this method.
									player.Instance.Volume = 0f;
									this.Sounds.Add(player);
								}
								else if (array[0] == StringTable.GetString535())
								{
									// Same layout as the kind 1 block above, but registers kind 6.
									// Field 7 supplies the count.
									this.AddMeshBlock(new Vector3((float)Convert.ToInt32(array[1]), (float)Convert.ToInt16(array[2]), (float)Convert.ToInt32(array[3])), Convert.ToUInt16(array[4]), 0, 6, 90, 10, Convert.ToUInt16(array[7]), 4, false, true, 0);
								}
								else if (array[0] == StringTable.GetString536())
								{
									// Checkpoint layout: integer X, float Y, integer Z, a Y
									// rotation in degrees (stored as Near), an enable mode, a
									// display mode, and a model number.
									CullSpace checkpoint = new CullSpace();
									checkpoint.Far = 0f;
									checkpoint.Center = new Vector3((float)Convert.ToInt32(array[1]), Convert.ToSingle(array[2]), (float)Convert.ToInt32(array[3]));
									checkpoint.Near = Convert.ToSingle(array[4]);
									checkpoint.Matrix = Matrix.CreateRotationY(MathHelper.ToRadians(checkpoint.Near)) * Matrix.CreateTranslation(checkpoint.Center);
									checkpoint.Width = Convert.ToUInt16(array[7]);
									// The model number is put between a fixed prefix and suffix to
									// form the model path. The bounding sphere comes from that
									// model placed with the checkpoint's matrix.
									checkpoint.Bounds = JalnoNex.Mesh3D.VytvoritBoundingSphere(this.content.Load<Model>(StringTable.CheckpointModelPrefix() + checkpoint.Width + StringTable.Text184()), checkpoint.Matrix);
									checkpoint.Height = Convert.ToUInt16(array[5]);
									checkpoint.Mode = Convert.ToUInt16(array[6]);
									// Mode 1 always enables. Mode 2 enables on a 1-in-6 roll, or
									// when the clock hour is 5–23 and a 1-in-2 roll succeeds. Any
									// other value disables.
									if (checkpoint.Height == 1)
									{
										checkpoint.IsEnabled = true;
									}
									else if (checkpoint.Height == 2 && (GeometryUtil.SharedRandom.Next(0, 6) == 1 || (this.Host.Clock.cas.Hour >= 5 && this.Host.Clock.cas.Hour <= 23 && GeometryUtil.SharedRandom.Next(0, 2) == 1)))
									{
										checkpoint.IsEnabled = true;
									}
									else
									{
										checkpoint.IsEnabled = false;
									}
									// Mode 1 always sets IsOrtho. Mode 2 sets it on a 1-in-2 roll
									// or when the hour is 5–23. Other values clear it. Because
									// both rules are random, the result can differ between loads.
									if (checkpoint.Mode == 1)
									{
										checkpoint.IsOrtho = true;
									}
									else if (checkpoint.Mode == 2 && (GeometryUtil.SharedRandom.Next(0, 2) == 1 || (this.Host.Clock.cas.Hour >= 5 && !(this.Host.Clock.cas.Hour > 23))))
									{
										checkpoint.IsOrtho = true;
									}
									else
									{
										checkpoint.IsOrtho = false;
									}
									this.checkpoints.Add(checkpoint);
								}
								else if (array[0] == StringTable.GetString537())
								{
									// The collision box is stored with corners exactly as given.
									// Field order is min X/Y/Z then max X/Y/Z, with both Y values
									// parsed as Int16.
									Vector3 boxMin = new Vector3((float)Convert.ToInt32(array[1]), (float)Convert.ToInt16(array[2]), (float)Convert.ToInt32(array[3]));
									Vector3 boxMax = new Vector3((float)Convert.ToInt32(array[4]), (float)Convert.ToInt16(array[5]), (float)Convert.ToInt32(array[6]));
									collisionList.Add(new BoundingBox(boxMin, boxMax));
								}
								else if (array[0] == StringTable.DecalTag())
								{
									// The decal center sits on the terrain at the given X/Z. Field
									// 4 is the sphere radius and field 5 the kind.
									Vector3 decalCenter = new Vector3((float)Convert.ToInt32(array[2]), 0f, (float)Convert.ToInt32(array[3]));
									decalCenter.Y = this.Terrain.GetHeightAt(decalCenter, true);
									ColliderShape decal = new ColliderShape();
									decal.Id = Convert.ToUInt16(array[1]);
									decal.Bounds = new BoundingSphere(decalCenter, Convert.ToSingle(array[4]));
									decal.Kind = Convert.ToInt16(array[5]);
									this.decals.Add(decal);
								}
								else if (array[0] == StringTable.TextLabelTag())
								{
									// Text label layout: id, float X/Y/Z, rotation, then four text
									// fields.
									float labelRotation = Convert.ToSingle(array[5]);
									Vector3 labelPosition = new Vector3(Convert.ToSingle(array[2]), Convert.ToSingle(array[3]), Convert.ToSingle(array[4]));
									// StringTable.ReplacedToken() is swapped for
									// StringTable.Text138() in all four text fields before they
									// are passed on.
									array[6] = array[6].Replace(StringTable.ReplacedToken(), StringTable.Text138());
									array[7] = array[7].Replace(StringTable.ReplacedToken(), StringTable.Text138());
									array[8] = array[8].Replace(StringTable.ReplacedToken(), StringTable.Text138());
									array[9] = array[9].Replace(StringTable.ReplacedToken(), StringTable.Text138());
									this.AddTextLabel(Convert.ToUInt16(array[1]), labelPosition, labelRotation, array[6], array[7], array[8], array[9]);
								}
								else if (array[0] == StringTable.ShieldTag())
								{
									// The shield sphere is centered on the terrain at the given
									// X/Z. Field 3 is the radius.
									Vector3 shieldCenter = new Vector3(Convert.ToSingle(array[1]), 0f, Convert.ToSingle(array[2]));
									shieldCenter.Y = this.Terrain.GetHeightAt(shieldCenter, true);
									shieldList.Add(new BoundingSphere(shieldCenter, Convert.ToSingle(array[3])));
								}
								else if (array[0] == StringTable.ZoneTag())
								{
									// Both corners are dropped onto the terrain. Their Y values
									// are then ordered, so min.Y ≤ max.Y holds before the 20-unit
									// padding.
									Vector3 zoneMin = new Vector3(Convert.ToSingle(array[1]), 0f, Convert.ToSingle(array[2]));
									Vector3 zoneMax = new Vector3(Convert.ToSingle(array[3]), 0f, Convert.ToSingle(array[4]));
									zoneMin.Y = this.Terrain.GetHeightAt(zoneMin, true);
									zoneMax.Y = this.Terrain.GetHeightAt(zoneMax, true);
									// For example, corner heights 100 and 80 are swapped to 80 and
									// 100. After padding the box spans 60 to 120 on Y.
									if (zoneMin.Y > zoneMax.Y)
									{
										float y = zoneMin.Y;
										zoneMin.Y = zoneMax.Y;
										zoneMax.Y = y;
									}
									zoneMin.Y -= 20f;
									zoneMax.Y += 20f;
									zoneList.Add(new BoundingBox(zoneMin, zoneMax));
								}
								else if (array[0] == StringTable.PathLineTag())
								{
									// The whole trimmed line is kept, not split, for SignDisplay.
									list.Add(text);
								}
							}
							else if (i == 6)
							{
								// Section 6 holds sensors, speed limits, aspects and notes. Lines
								// equal to StringTable.Text48() are skipped.
								if (text != StringTable.Text48())
								{
									string[] fields = text.Split(new char[]
									{
										'/'
									});
									if (fields[0] == StringTable.Text392())
									{
										// Sensor layout: Buttons (the aspect size it targets), a
										// rule code stored in Released, and an hour window stored
										// in Axes and Pressed. Longer lines add a boolean and four
										// more numbers.
										InputState sensor = new InputState();
										sensor.Buttons = Convert.ToUInt16(fields[1]);
										sensor.Released = Convert.ToUInt16(fields[2]);
										sensor.Axes = Convert.ToUInt16(fields[3]);
										sensor.Pressed = Convert.ToUInt16(fields[4]);
										// Short lines fill the four extra numbers with -1. The
										// rule-4 check after parsing relies on that -1 to choose
										// its branch.
										if (fields.Length > 8)
										{
											sensor.IsDown = (fields[7] == StringTable.Text94());
											sensor.MouseY = Convert.ToInt16(fields[8]);
											sensor.Modifiers = Convert.ToInt16(fields[9]);
											sensor.WheelDelta = Convert.ToInt16(fields[10]);
											sensor.Device = Convert.ToInt16(fields[11]);
										}
										else
										{
											sensor.IsDown = false;
											sensor.MouseY = -1;
											sensor.Modifiers = -1;
											sensor.WheelDelta = -1;
											sensor.Device = -1;
										}
										sensor.IsCaptured = true;
										sensor.IsFocused = true;
										sensor.Sequence = 0;
										sensor.Tick = 0;
										this.Sensors.Add(sensor);
									}
									else if (fields[0] == StringTable.SpeedLimitTag())
									{
										// Speed limit layout: flags, offset, sign kind, float
										// X/Y/Z (Y relative to terrain), Z and Y rotations in
										// degrees, a count, and an optional owner.
										Entity limit = new Entity();
										limit.Flags = Convert.ToUInt16(fields[1]);
										limit.Offset = Convert.ToInt16(fields[2]);
										limit.Kind = Convert.ToUInt16(fields[3]);
										limit.Origin = new Vector3(Convert.ToSingle(fields[4]), Convert.ToSingle(fields[5]), Convert.ToSingle(fields[6]));
										limit.Origin.Y += this.Terrain.GetHeightAt(limit.Origin, true);
										Vector3 angles = new Vector3(Convert.ToSingle(fields[7]), Convert.ToSingle(fields[8]), 0f);
										// The Y rotation is also stored in Mass, and the sign's
										// Position receives both angles rather than a location.
										limit.Mass = angles.Y;
										limit.Count = Convert.ToUInt16(fields[9]);
										// The owner is read only when a line has exactly 11
										// fields; otherwise it is 0.
										if (fields.Length == 11)
										{
											limit.Owner = Convert.ToUInt16(fields[10]);
										}
										else
										{
											limit.Owner = 0;
										}
										// Rotations apply about Z first, then about Y, then the
										// translation to the terrain-adjusted origin.
										limit.Transform = Matrix.CreateRotationZ(MathHelper.ToRadians(angles.X)) * Matrix.CreateRotationY(MathHelper.ToRadians(angles.Y)) * Matrix.CreateTranslation(limit.Origin);
										global::Scenery.MeshInstance sign = new global::Scenery.MeshInstance();
										string buttonSprite = StringTable.Text48();
										// Kinds 0–16 each pick a sign model name. Any other kind
										// keeps the initial StringTable.Text48() value.
										switch (limit.Kind)
										{
										case 0:
											buttonSprite = StringTable.SpeedSignModel0();
											break;
										case 1:
											buttonSprite = StringTable.SpeedSignModel1();
											break;
										case 2:
											buttonSprite = StringTable.SpeedSignModel2();
											break;
										case 3:
											buttonSprite = StringTable.SpeedSignModel3();
											break;
										case 4:
											buttonSprite = StringTable.SpeedSignModel4();
											break;
										case 5:
											buttonSprite = StringTable.SpeedSignModel5();
											break;
										case 6:
											buttonSprite = StringTable.SpeedSignModel6();
											break;
										case 7:
											buttonSprite = StringTable.SpeedSignModel7();
											break;
										case 8:
											buttonSprite = StringTable.SpeedSignModel8();
											break;
										case 9:
											buttonSprite = StringTable.SpeedSignModel9();
											break;
										case 10:
											buttonSprite = StringTable.SpeedSignModel10();
											break;
										case 11:
											buttonSprite = StringTable.SpeedSignModel11();
											break;
										case 12:
											buttonSprite = StringTable.SpeedSignModel12();
											break;
										case 13:
											buttonSprite = StringTable.SpeedSignModel13();
											break;
										case 14:
											buttonSprite = StringTable.SpeedSignModel14();
											break;
										case 15:
											buttonSprite = StringTable.SpeedSignModel15();
											break;
										case 16:
											buttonSprite = StringTable.SpeedSignModel16();
											break;
										}
										sign.Position = angles;
										sign.ModelName = buttonSprite;
										sign.IsVisible = false;
										sign.WorldMatrix = limit.Transform;
										// Signs and SpeedLimits both grow by one per line, so an
										// entry in one list and the entry at the same index in the
										// other describe the same sign.
										this.Signs.Add(sign);
										this.SpeedLimits.Add(limit);
									}
									else if (fields[0] == StringTable.AspectTag())
									{
										// Aspect layout: version, size (matched against a sensor's
										// Buttons), a path (also copied into Checksum), and a key.
										// The slot starts at 0.
										ResourceRecord aspect = new ResourceRecord();
										aspect.Version = Convert.ToUInt16(fields[1]);
										aspect.Size = Convert.ToUInt16(fields[2]);
										aspect.Path = fields[3];
										aspect.Checksum = aspect.Path;
										aspect.Key = fields[4];
										aspect.Slot = 0;
										this.Aspects.Add(aspect);
									}
									else if (fields[0] == StringTable.Text182())
									{
										// Note layout: id, version, X, Y, kind, then four text
										// fields. Version 4 may carry a circle area in fields
										// 10–12.
										SaveRecord note = new SaveRecord();
										note.Id = Convert.ToUInt16(fields[1]);
										note.Version = Convert.ToUInt16(fields[2]);
										note.X = Convert.ToInt16(fields[3]);
										note.Y = Convert.ToInt16(fields[4]);
										note.Kind = Convert.ToUInt16(fields[5]);
										note.Name = fields[6];
										note.Title = fields[7];
										note.Description = fields[8];
										note.Owner = fields[9];
										// A version 4 note needs exactly 13 fields to get its
										// terrain-placed bounding sphere. Otherwise its version is
										// reset to 0.
										if (note.Version == 4)
										{
											if (fields.Length == 13)
											{
												note.Bounds = new BoundingSphere(new Vector3((float)Convert.ToInt32(fields[10]), 0f, (float)Convert.ToInt32(fields[11])), Convert.ToSingle(fields[12]));
												note.Bounds.Center.Y = this.Terrain.GetHeightAt(note.Bounds.Center, true);
											}
											else
											{
												note.Version = 0;
											}
										}
										this.Notes.Add(note);
									}
								}
							}
						}
					}
					finally
					{
						// Explicit disposal in finally, which behaves like a using block.
						if (stringReader != null)
						{
							((IDisposable)stringReader).Dispose();
						}
					}
				}
				// These run after every section, but the lists only grow, so the arrays left after
				// the loop hold every shield and zone from all sections.
				this.sphereBounds = shieldList.ToArray();
				this.boxBounds = zoneList.ToArray();
				// Every section index from 0 to 7 sends a fixed progress value when it finishes.
				// Indices above 7 send nothing.
				if (i == 0)
				{
					this.Signals.SetProgress(3);
				}
				else if (i == 1)
				{
					this.Signals.SetProgress(2);
				}
				else if (i == 2)
				{
					this.Signals.SetProgress(0);
				}
				else if (i == 3)
				{
					this.Signals.SetProgress(3);
				}
				else if (i == 4)
				{
					this.Signals.SetProgress(3);
				}
				else if (i == 5)
				{
					this.Signals.SetProgress(1);
				}
				else if (i == 6)
				{
					this.Signals.SetProgress(3);
				}
				else if (i == 7)
				{
					this.Signals.SetProgress(3);
				}
			}
			// The collision boxes are copied into a fixed array and the list is cleared.
			this.collisionBoxes = new BoundingBox[collisionList.Count];
			for (ushort index = 0; (int)index < collisionList.Count; index += 1)
			{
				this.collisionBoxes[(int)index] = collisionList[(int)index];
			}
			collisionList.Clear();
			// Each sensor sets the starting state of every aspect whose Size equals its Buttons.
			// Rule codes 1 to 4 are handled here; any other code, and code 1 when the hour lies
			// inside the window, fall through to the name-based lookup below.
			for (int s = 0; s < this.Sensors.Count; s++)
			{
				InputState current = this.Sensors[s];
				// Code 1 applies only outside the window Axes ≤ hour < Pressed. For example, with
				// Axes 6 and Pressed 22, hour 23 applies and hour 10 does not. Code 2 applies
				// always. Either way the aspect gets Slot 2 and state 4.
				if ((current.Released == 1 && !(current.Axes <= this.Host.Clock.cas.Hour && current.Pressed > this.Host.Clock.cas.Hour)) || current.Released == 2)
				{
					for (int r = 0; r < this.Aspects.Count; r++)
					{
						if (this.Aspects[r].Size == current.Buttons)
						{
							this.Aspects[r].Slot = 2;
							this.Aspects[r].Flags = 4;
							this.ApplyEntityState((int)this.Aspects[r].Version, 4, 0);
						}
					}
				}
				else if (current.Released == 3)
				{
					// Rule code 3 sets Slot 2 and state 5 on each matching aspect.
					for (int r = 0; r < this.Aspects.Count; r++)
					{
						if (this.Aspects[r].Size == current.Buttons)
						{
							this.Aspects[r].Slot = 2;
							this.Aspects[r].Flags = 5;
							this.ApplyEntityState((int)this.Aspects[r].Version, 5, 0);
						}
					}
				}
				else if (current.Released == 4)
				{
					for (int r = 0; r < this.Aspects.Count; r++)
					{
						if (this.Aspects[r].Size == current.Buttons)
						{
							// Both values above -1 means the sensor came from a long line. That
							// gives state 4; otherwise the aspect gets Slot 4 and state 0.
							if (current.MouseY > -1 && current.WheelDelta > -1)
							{
								this.Aspects[r].Slot = 2;
								this.Aspects[r].Flags = 4;
								this.ApplyEntityState((int)this.Aspects[r].Version, 4, 0);
							}
							else
							{
								this.Aspects[r].Slot = 4;
								this.Aspects[r].Flags = 0;
								this.ApplyEntityState((int)this.Aspects[r].Version, 0, 0);
							}
						}
					}
				}
				else
				{
					for (int r = 0; r < this.Aspects.Count; r++)
					{
						ResourceRecord record = this.Aspects[r];
						if (record.Size == current.Buttons)
						{
							short aspectValue = 0;
							// The looked-up text can hold a value and an offset separated by a
							// comma, or a lone value. If it equals StringTable.Text48(), the value
							// becomes -10.
							string namePart = this.GetNamePart(record.Size, record.Checksum, record.Count, true);
							short offset = 0;
							// For example, "5,-2" gives value 5 and offset -2, and "7" gives value
							// 7 with offset 0.
							if (namePart.IndexOf(',') >= 0)
							{
								string[] values = namePart.Split(new char[]
								{
									','
								});
								aspectValue = Convert.ToInt16(values[0]);
								offset = Convert.ToInt16(values[1]);
							}
							else if (namePart == StringTable.Text48())
							{
								aspectValue = -10;
							}
							else
							{
								aspectValue = Convert.ToInt16(namePart);
							}
							// A positive value gives state 0; zero or negative gives state 2. For
							// example, -10 gives state 2, Index 10 and Priority -10.
							if (aspectValue > 0)
							{
								record.Flags = 0;
								this.ApplyEntityState((int)record.Version, 0, offset);
							}
							else
							{
								record.Flags = 2;
								this.ApplyEntityState((int)record.Version, 2, offset);
							}
							record.Slot = 0;
							record.Index = (ushort)Math.Abs(aspectValue);
							record.Priority = aspectValue;
							record.Count = 0;
							// The updated copy is written back at index r so the changes are kept
							// in the list.
							this.Aspects[r] = record;
						}
					}
				}
			}
			// Each switch's sphere is fitted to the models with the same group id. The center is
			// their average position, and the radius is the farthest model's distance plus 120.
			for (int sw = 0; sw < this.Switches.Count; sw++)
			{
				this.Switches[sw].Bounds = new BoundingSphere(Vector3.Zero, 0f);
				int modelCount = 0;
				for (int m = 0; m < this.SwitchModels.Count; m++)
				{
					if (this.SwitchModels[m].Sheet == this.Switches[sw].GroupId)
					{
						this.Switches[sw].Bounds.Center += this.SwitchModels[m].Position;
						modelCount++;
						if (this.SwitchModels[m].Path != StringTable.Text48())
						{
							// A switch is marked solid when any of its models got a lever path in
							// section 2.
							this.Switches[sw].IsSolid = true;
						}
					}
				}
				// For example, models at (0,0,0) and (100,0,0) give center (50,0,0). The radius
				// pass then gives 50 + 120 = 170.
				this.Switches[sw].Bounds.Center /= (float)modelCount;
				for (int m = 0; m < this.SwitchModels.Count; m++)
				{
					if (this.SwitchModels[m].Sheet == this.Switches[sw].GroupId)
					{
						float distance = Vector3.Distance(this.Switches[sw].Bounds.Center, this.SwitchModels[m].Position);
						if (distance > this.Switches[sw].Bounds.Radius)
						{
							this.Switches[sw].Bounds.Radius = distance;
						}
					}
				}
				this.Switches[sw].Bounds.Radius += 120f;
			}
			// Loading ends with these progress values and a reset of the status text to
			// StringTable.Text48().
			this.Signals.SetProgress(2);
			this.Signals.SetLoadingText(StringTable.Text48());
			this.Signals.SetProgress(1);
			this.Signals.SetProgress(1);
			// The sounds and assets below are loaded only when musicEnabled is set. Otherwise
			// their StringIds slots and sound instances are not written here.
			if (this.musicEnabled)
			{
				this.Signals.SetProgress(1);
				this.StringIds[8] = this.Assets.AddModel(StringTable.AssetName8(), StringTable.AssetFile8(), 0, true);
				this.StringIds[9] = this.Assets.AddModel(StringTable.AssetName9(), StringTable.AssetFile9(), 0, false);
				this.StringIds[10] = this.Assets.AddModel(StringTable.AssetName10(), StringTable.AssetFile10(), 0, false);
				this.StringIds[11] = this.Assets.AddModel(StringTable.AssetName11(), StringTable.AssetFile11(), 0, false);
				this.StringIds[37] = this.Assets.AddModel(StringTable.AssetName37(), StringTable.AssetFile37(), 0, true);
				this.StringIds[38] = this.Assets.AddModel(StringTable.AssetName38(), StringTable.AssetFile38(), 0, false);
				this.StringIds[39] = this.Assets.AddModel(StringTable.AssetName39(), StringTable.AssetFile39(), 0, false);
				this.StringIds[40] = this.Assets.AddModel(StringTable.AssetName40(), StringTable.AssetFile40(), 0, false);
				this.StringIds[50] = this.Assets.AddModel(StringTable.AssetName50(), StringTable.AssetFile50(), 0, true);
				this.StringIds[12] = this.Assets.AddModel(StringTable.AssetName12(), StringTable.AssetFile12(), 0, true);
				this.StringIds[13] = this.Assets.AddModel(StringTable.AssetName13(), StringTable.AssetFile13(), 0, true);
				this.StringIds[14] = this.Assets.AddModel(StringTable.AssetName14(), StringTable.AssetFile14(), 0, true);
				this.StringIds[15] = this.Assets.AddModel(StringTable.AssetName15(), StringTable.AssetFile15(), 0, true);
				this.StringIds[16] = this.Assets.AddModel(StringTable.AssetName16(), StringTable.AssetFile16(), 0, true);
				this.StringIds[17] = this.Assets.AddModel(StringTable.AssetName17(), StringTable.AssetFile17(), 0, true);
				this.StringIds[18] = this.Assets.AddModel(StringTable.AssetName18(), StringTable.AssetFile18(), 0, true);
				this.StringIds[19] = this.Assets.AddModel(StringTable.AssetName19(), StringTable.AssetFile19(), 0, true);
				this.StringIds[20] = this.Assets.AddModel(StringTable.AssetName20(), StringTable.AssetFile20(), 0, true);
				this.StringIds[21] = this.Assets.AddModel(StringTable.AssetName21(), StringTable.AssetFile21(), 0, true);
				this.StringIds[41] = this.Assets.AddModel(StringTable.AssetName41(), StringTable.AssetFile41(), 0, true);
				this.StringIds[42] = this.Assets.AddModel(StringTable.AssetName42(), StringTable.AssetFile42(), 0, true);
				// Fixed durations are attached to eight of the ids just registered, keyed by the
				// returned id rather than by slot number.
				this.Durations.Add(this.StringIds[16], 645);
				this.Durations.Add(this.StringIds[17], 645);
				this.Durations.Add(this.StringIds[18], 976);
				this.Durations.Add(this.StringIds[19], 551);
				this.Durations.Add(this.StringIds[20], 341);
				this.Durations.Add(this.StringIds[21], 537);
				this.Durations.Add(this.StringIds[41], 550);
				this.Durations.Add(this.StringIds[42], 550);
				// The same local is reused for each decoded effect. Only the created instances are
				// kept.
				soundEffect = SoundEffect.FromStream(TitleContainer.OpenStream(StringTable.CrashSoundPath()));
				this.crashSound = soundEffect.CreateInstance();
				soundEffect = SoundEffect.FromStream(TitleContainer.OpenStream(StringTable.JumpSoundPath()));
				this.jumpSound = soundEffect.CreateInstance();
				soundEffect = SoundEffect.FromStream(TitleContainer.OpenStream(StringTable.LandSoundPath()));
				this.landSound = soundEffect.CreateInstance();
				soundEffect = SoundEffect.FromStream(TitleContainer.OpenStream(StringTable.ShotSoundPath()));
				this.shotSound = soundEffect.CreateInstance();
			}
			this.StringIds[7] = this.Assets.AddModel(StringTable.AssetName7(), StringTable.AssetFile7(), 0, true);
			this.Signals.SetProgress(1);
			this.Tunnels.Clear();
			// The first anchor point is the base for ZoneBounds, built by
			// GeometryUtil.CreateCubeBounds with size 140. Its top is then raised by 660.
			Vector3[] anchors = this.LoadAnchorPoints(StringTable.GetString470());
			this.ZoneBounds = GeometryUtil.CreateCubeBounds(anchors[0], 140f);
			this.ZoneBounds.Max.Y += 660f;
			this.StringIds[5] = this.Assets.AddModel(StringTable.AssetName5(), StringTable.AssetFile5(), 0, false);
			// The asset for slot 43 reuses the file of slot 5 under a different name, and passes
			// true as the last argument.
			this.StringIds[43] = this.Assets.AddModel(StringTable.AssetName43(), StringTable.AssetFile5(), 0, true);
			// The array itself is assigned, not a copy, so any later write to StringIds is also
			// seen through Assets.ModelIndices.
			this.Assets.ModelIndices = this.StringIds;
			// SignDisplay is built last because it needs the path lines collected during section 4
			// and a terrain that is already set up.
			this.Particles = new SignDisplay(device, this.content, this.Host, this.Terrain, this.cameraRig, list);
		}
	}
}
