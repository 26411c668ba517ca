/*
 * Builds a randomised inspection forecast for the scene and draws meshes using the environment's
 * light, fog and camera. BuildForecastText starts with a random opening, then appends the clock
 * date and time and feed details. Each gauge field below its threshold produces a SetSignalGroup
 * call. The items are then walked in Order to list hidden and shown entries, a summary wording is
 * picked from their counts, and BuildSignalText is called. The drawing methods set each
 * BasicEffect's texture, view, projection and world matrix before the mesh is drawn. The remaining
 * methods query doors and landmarks, forward a pending message to the feed, and re-render the sign
 * textures.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Simulation2;

namespace Simulation
{
	internal partial class GameScene : IGameScreen
	{
		public void BuildForecastText()
		{
			// Next(0, 5) returns 0 to 4 because the upper bound is exclusive, so exactly one case
			// runs and forecastText is always replaced rather than appended to.
			switch (random.Next(0, 5))
			{
			case 0:
				forecastText = StringTable.Text3883();
				break;
			case 1:
				forecastText = StringTable.Text3884();
				break;
			case 2:
				forecastText = StringTable.Text3885();
				break;
			case 3:
				forecastText = StringTable.Text3886();
				break;
			case 4:
				forecastText = StringTable.Text3887();
				break;
			}
			// The date, time, client tag and vehicle name are appended after the opening, with
			// Text342 placed between the pieces.
			forecastText = forecastText + StringTable.Text342() + environment.Clock.VratitDatum(StringTable.Text3537()) + StringTable.Text1848() + environment.Clock.VratitCas(StringTable.Text315()) + StringTable.Text342() + feed.GetClientTag() + StringTable.Text342() + feed.GetVehicleName(driverId) + StringTable.Text342();
			if (flags16 != 22)
			{
				// Example: flags16 = 18 gives missing 4 and extra 12, so amount = 4 * counters[7]
				// + 12 * counters[6]. Since 18 is below 20, the third argument is true.
				int missing = 22 - flags16;
				int extra = missing * 3;
				int amount = missing * counters[7] + extra * counters[6];
				// Values below 20 pass true. Values of 20, 21 or above 22 pass false with the same
				// amount formula.
				if (flags16 < 20)
				{
					SetSignalGroup(false, amount, true, missing, environment.GameWorld.Translate(StringTable.Text3627()) + StringTable.Text3628() + counters[7] + StringTable.Text3629() + environment.GameWorld.Translate(StringTable.Text3630()), 20);
				}
				else
				{
					SetSignalGroup(false, amount, false, missing, environment.GameWorld.Translate(StringTable.Text3627()) + StringTable.Text3628() + counters[7] + StringTable.Text3629() + environment.GameWorld.Translate(StringTable.Text3630()), 20);
				}
			}
			// Below 30 the amount is the fixed counters[14]. From 30 up to 80 it scales with the
			// shortfall: fuelLevel 50 gives 50 * counters[15]. At 80 or more nothing is added.
			if (fuelLevel < 30f)
			{
				SetSignalGroup(false, counters[14], true, 1, environment.GameWorld.Translate(StringTable.Text3641()), 21);
			}
			else if (fuelLevel < 80f)
			{
				int delka = (int)((100f - fuelLevel) * (float)counters[15]);
				SetSignalGroup(false, delka, false, 1, environment.GameWorld.Translate(StringTable.Text3642()), 21);
			}
			if (cloudCover < 70f)
			{
				// Example: cloudCover 40 gives deficit 60 and amount 60 * counters[13]. Since 40
				// falls between 30 and 50, the third argument is true. Below 30, a second
				// translated text is appended.
				float deficit = 100f - cloudCover;
				int amount = (int)(deficit * (float)counters[13]);
				if (cloudCover < 30f)
				{
					SetSignalGroup(false, amount, true, 1, environment.GameWorld.Translate(StringTable.Text3639()) + StringTable.Text51() + environment.GameWorld.Translate(StringTable.Text3640()), 22);
				}
				else if (cloudCover < 50f)
				{
					SetSignalGroup(false, amount, true, 1, environment.GameWorld.Translate(StringTable.Text3639()), 22);
				}
				else
				{
					SetSignalGroup(false, amount, false, 1, environment.GameWorld.Translate(StringTable.Text3639()), 22);
				}
			}
			if (oilPressure < 80f)
			{
				// The value is truncated to whole 20-point steps before being stored as a float.
				// oilPressure 55 gives 45 / 20 = 2.25, so steps is 2 and amount = 2 * counters[12]
				// + 16 * counters[6]. Any value below 80 yields at least one step.
				float steps = (int)((100f - oilPressure) / 20f);
				int amount = (int)(steps * (float)counters[12]) + (int)(steps * 8f * (float)counters[6]);
				// The thresholds here are 40 and 61. Only the lowest band adds the second text.
				if (oilPressure < 40f)
				{
					SetSignalGroup(false, amount, true, (int)steps, environment.GameWorld.Translate(StringTable.Text3888()) + StringTable.Text51() + environment.GameWorld.Translate(StringTable.Text3634()), 24);
				}
				else if (oilPressure < 61f)
				{
					SetSignalGroup(false, amount, true, (int)steps, environment.GameWorld.Translate(StringTable.Text3888()), 24);
				}
				else
				{
					SetSignalGroup(false, amount, false, (int)steps, environment.GameWorld.Translate(StringTable.Text3888()), 24);
				}
			}
			// Fog always uses the fixed counters[32] with a count of 1. Only the flag and text
			// change across the 40 and 61 thresholds.
			if (fogDensity < 80f)
			{
				if (fogDensity < 40f)
				{
					SetSignalGroup(false, counters[32], true, 1, environment.GameWorld.Translate(StringTable.Text3889()) + StringTable.Text51() + environment.GameWorld.Translate(StringTable.Text3890()), 25);
				}
				else if (fogDensity < 61f)
				{
					SetSignalGroup(false, counters[32], true, 1, environment.GameWorld.Translate(StringTable.Text3889()), 25);
				}
				else
				{
					SetSignalGroup(false, counters[32], false, 1, environment.GameWorld.Translate(StringTable.Text3889()), 25);
				}
			}
			if (brakePressure2 < 80f)
			{
				float steps = (int)((100f - brakePressure2) / 20f);
				// Uses the same truncated steps as oil pressure, but adds a constant 120 before
				// the cast. brakePressure2 30 gives 70 / 20 = 3.5, so steps is 3 and amount =
				// (int)(3 * counters[12] + 120).
				int amount = (int)(steps * (float)counters[12] + 120f);
				if (brakePressure2 < 20f)
				{
					SetSignalGroup(false, amount, true, (int)steps, environment.GameWorld.Translate(StringTable.Text3891()) + StringTable.Text51() + environment.GameWorld.Translate(StringTable.Text3892()), 26);
				}
				else if (brakePressure2 < 60f)
				{
					SetSignalGroup(false, amount, true, (int)steps, environment.GameWorld.Translate(StringTable.Text3891()), 26);
				}
				else
				{
					SetSignalGroup(false, amount, false, (int)steps, environment.GameWorld.Translate(StringTable.Text3891()), 26);
				}
			}
			if (batteryLevel < 90f)
			{
				float deficit = 100f - batteryLevel;
				// The count passed is the truncated deficit: batteryLevel 55.5 gives deficit 44.5,
				// so the count is 44.
				int amount = (int)(deficit * (float)counters[34]) + (int)(deficit * 4f * (float)counters[6]);
				if (batteryLevel < 10f)
				{
					// Below 10 the computed amount is discarded and the fixed counters[35] is used
					// instead.
					amount = counters[35];
					SetSignalGroup(false, amount, true, (int)deficit, environment.GameWorld.Translate(StringTable.Text3893()) + StringTable.Text51() + environment.GameWorld.Translate(StringTable.Text3634()), 27);
				}
				else if (batteryLevel < 60f)
				{
					SetSignalGroup(false, amount, true, (int)deficit, environment.GameWorld.Translate(StringTable.Text3893()), 27);
				}
				else
				{
					SetSignalGroup(false, amount, false, (int)deficit, environment.GameWorld.Translate(StringTable.Text3893()), 27);
				}
			}
			if (demandThree < 85f)
			{
				float deficit = 100f - demandThree;
				// The threshold here is 85 and the count is always 1. The bands at 15 and 45
				// decide the flag and whether the second text is added.
				int amount = (int)(deficit * (float)counters[11]) + (int)(deficit * 3f * (float)counters[6]);
				if (demandThree < 15f)
				{
					SetSignalGroup(false, amount, true, 1, environment.GameWorld.Translate(StringTable.Text3636()) + StringTable.Text51() + environment.GameWorld.Translate(StringTable.Text3637()), 28);
				}
				else if (demandThree < 45f)
				{
					SetSignalGroup(false, amount, true, 1, environment.GameWorld.Translate(StringTable.Text3636()), 28);
				}
				else
				{
					SetSignalGroup(false, amount, false, 1, environment.GameWorld.Translate(StringTable.Text3636()), 28);
				}
			}
			// This call runs on every build, whichever threshold checks fired, and passes true
			// with zero values and group 0.
			SetSignalGroup(true, 0, false, 0, StringTable.Text48(), 0);
			ushort hiddenCount = 0;
			ushort shownCount = 0;
			int totalCount = 0;
			string hiddenText = StringTable.Text48();
			string shownText = StringTable.Text48();
			ushort order = 0;
			ushort maxOrder = 0;
			// The first pass finds the highest Order so the next loop knows where to stop.
			for (int i = 0; i < items.Count(); i++)
			{
				RenderFlags item = items[i];
				if (item.Order > maxOrder)
				{
					maxOrder = item.Order;
				}
			}
			// Each Order value from 0 to maxOrder is visited. Only the first item with that Order
			// is used, because of the break, so later items with a duplicate Order are skipped and
			// absent Orders add nothing.
			while (order <= maxOrder)
			{
				for (int j = 0; j < items.Count(); j++)
				{
					RenderFlags entry = items[j];
					if (entry.Order != order)
					{
						continue;
					}
					if (entry.IsHidden)
					{
						// A separator is placed before every entry except the first. The first
						// entry is recognised by the text still equalling its starting value.
						if (hiddenText != StringTable.Text48())
						{
							hiddenText += StringTable.Text1785();
						}
						hiddenText = hiddenText + entry.Status + StringTable.Text3646() + entry.Note + StringTable.Text1283() + entry.Index;
						hiddenCount++;
					}
					else
					{
						if (shownText != StringTable.Text48())
						{
							shownText += StringTable.Text1785();
						}
						shownText = shownText + entry.Status + StringTable.Text3646() + entry.Note + StringTable.Text1283() + entry.Index;
						shownCount++;
					}
					break;
				}
				order++;
			}
			totalCount = hiddenCount + shownCount;
			// The summary wording depends on whether there are no entries, only shown, only
			// hidden, or both. More than 3 of a kind picks different wording. Example: hidden 2
			// and shown 5 takes the last branch's else part.
			if (totalCount == 0)
			{
				forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3647()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3648()) + StringTable.Text3649();
			}
			else if (shownCount > 0 && hiddenCount == 0)
			{
				if (shownCount > 3)
				{
					forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3650()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3651()) + StringTable.Text3649();
				}
				else
				{
					forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3652()) + StringTable.Text3653();
				}
			}
			else if (hiddenCount > 0 && shownCount == 0)
			{
				if (hiddenCount > 3)
				{
					forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3654()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3655()) + StringTable.Text3649();
				}
				else
				{
					forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3654()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3652()) + StringTable.Text3649();
				}
			}
			else if (hiddenCount > 0 && shownCount > 0)
			{
				if (hiddenCount > 3)
				{
					forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3654()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3655()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3651()) + StringTable.GetString528();
				}
				else
				{
					forecastText = forecastText + environment.GameWorld.Translate(StringTable.Text3654()) + StringTable.Text342() + environment.GameWorld.Translate(StringTable.Text3651()) + StringTable.Text3649();
				}
			}
			// Both lists follow the summary, hidden entries first.
			forecastText = forecastText + hiddenText + StringTable.Text342() + shownText;
			// The flag is set before BuildSignalText runs.
			flagV = true;
			BuildSignalText();
		}

		public void DrawModelMeshes(Matrix world, string modelName, string textureName, bool unlit)
		{
			// Brightness stays 1 for unlit draws or when activeSignalIndex is -1. Otherwise it is
			// sampled at the mesh's world position for that section.
			float brightness = 1f;
			if (!unlit && activeSignalIndex > -1)
			{
				brightness = distanceScaler.SampleSection(world.Translation, activeSignalIndex);
			}
			ModelMeshCollection meshes = modelsByName[modelName].Meshes;
			foreach (ModelMesh item in meshes)
			{
				foreach (BasicEffect effect in item.Effects)
				{
					if (unlit)
					{
						// Unlit draws switch off fog, lighting and the directional light entirely.
						effect.FogEnabled = false;
						effect.LightingEnabled = false;
						effect.DirectionalLight0.Enabled = false;
					}
					else
					{
						effect.FogEnabled = environment.Light.jeMlha;
						effect.FogColor = environment.Light.mlhaBarva;
						// Fog starts at a fixed distance of 100, while its end distance comes from
						// the environment light.
						effect.FogStart = 100f;
						effect.FogEnd = environment.Light.mlhaKonec;
						effect.LightingEnabled = true;
						effect.DirectionalLight0.Enabled = true;
						effect.DirectionalLight0.Direction = environment.Light.smer;
						// The sampled brightness scales both the diffuse and ambient colours, so
						// dimmed sections darken evenly.
						effect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1 * brightness;
						effect.AmbientLightColor = environment.Light.barvaV1 * brightness;
					}
					effect.Texture = texturesByName[textureName];
					effect.View = environment.Camera.MaticeView();
					effect.Projection = environment.Camera.MaticeProjection();
					// The mesh's bone transform is applied before the instance world matrix, so
					// parts keep their place within the model.
					effect.World = boneTransformsByName[modelName][item.ParentBone.Index] * world;
				}
				// The mesh is drawn only after all of its effects have been configured.
				item.Draw();
			}
		}

		/// <summary>
		/// Uses one fixed model. The texture name is a prefix followed by tileIndex, so tileIndex 3
		/// gives that prefix plus "3". The mesh is scaled in X by width and in Y by height, rotated
		/// by angle degrees about Y, then placed by world.
		/// </summary>
		public void DrawScaledTile(Matrix world, float angle, ushort tileIndex, float height, float width)
		{
			ModelMeshCollection meshes = modelsByName[StringTable.Text3138()].Meshes;
			foreach (ModelMesh item in meshes)
			{
				foreach (BasicEffect effect in item.Effects)
				{
					effect.Texture = texturesByName[StringTable.Text3324() + tileIndex];
					effect.View = environment.Camera.MaticeView();
					effect.Projection = environment.Camera.MaticeProjection();
					effect.World = Matrix.CreateScale(width, height, 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * world;
				}
				item.Draw();
			}
		}

		public Vector3 GetSpotPosition(int index)
		{
			// The index is not range-checked here.
			return doors[index].Offset;
		}

		public bool HasSpotWithId(int id)
		{
			// Only visible doors count. A hidden door with a matching MeshIndex returns false.
			for (int i = 0; i < doors.Count(); i++)
			{
				if (doors[i].IsVisible && doors[i].MeshIndex == id)
				{
					return true;
				}
			}
			return false;
		}

		public void Update()
		{
			// The message is forwarded once and then reset, so it is not shown again on later
			// updates.
			if (!(PendingText == StringTable.Text48()))
			{
				feed.ShowMessage(PendingText);
				PendingText = StringTable.Text48();
			}
		}

		public bool IsLastStepCompleted(int id)
		{
			int kind = indexer.GetRecordKind(id);
			// Requires at least one landmark. It succeeds only when the last landmark's Emitted
			// matches the id's kind and its Gravity exceeds 0.9.
			ParticleEmitter last = landmarks[landmarks.Count() - 1];
			if (last.Emitted == kind && last.Gravity > 0.9f)
			{
				return true;
			}
			return false;
		}

		public bool IsApproachClear(int id)
		{
			int kind = indexer.GetRecordKind(id);
			ParticleEmitter first = landmarks[0];
			ParticleEmitter previous = landmarks[landmarks.Count() - 1];
			// With one or two landmarks, the last one is used as previous. With three or more, the
			// second-to-last is used.
			if (landmarks.Count() > 2)
			{
				previous = landmarks[landmarks.Count() - 2];
			}
			if (previous.Capacity == kind)
			{
				// The method returns true when previous.Capacity matches the kind and either the
				// first landmark's Emitted matches it or that landmark's Gravity is below 0.4.
				if (!(first.Emitted == kind) && !(first.Emitted != kind && first.Gravity < 0.4f))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public void Clear()
		{
			// backTextures needs at least as many slots as signDisplays.
			for (ushort index = 0; index < signDisplays.Count(); index++)
			{
				MaterialData material = signDisplays[index];
				// Each display's strip texture is re-rendered, copied into backTextures at the
				// same index, and the updated material is stored back into signDisplays.
				material.NormalMap = backgroundRenderer.RenderStripTexture(material.Columns, material.Frames);
				backTextures[index] = backgroundRenderer.CopyTargetToTexture(material.NormalMap, material.Columns);
				signDisplays[index] = material;
			}
		}
	}
}
