using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using JalnoNex;
using System;
using System.Linq;

namespace Simulation2
{
	internal partial class GameScreen
	{
		public void UpdateAndDraw(string name, int index, Microsoft.Xna.Framework.Vector3 viewerPosition, Microsoft.Xna.Framework.Vector3 targetPosition, float elapsed, Microsoft.Xna.Framework.Vector3 viewerRotation)
		{
			this.Timer += 200f * elapsed;
			ushort frame = 3;
			if (this.Timer < 10f)
			{
				frame = 2;
			}
			else
			{
				if (this.Timer < 20f)
				{
					frame = 1;
				}
				else
				{
					if (this.Timer < 30f)
					{
						frame = 0;
					}
					else
					{
						if (this.Timer > 300f)
						{
							this.Timer = 0f;
						}
					}
				}
			}
			if (this.Host.Camera.JeKolizeFrustum(targetPosition, 2))
			{
				float bearing = GeometryUtil.ComputeBearing(targetPosition, viewerPosition);
				this.DrawModelLit(this.MarkerModel, GeometryUtil.RotationYDegrees(bearing) * global::Microsoft.Xna.Framework.Matrix.CreateTranslation(targetPosition), this.Textures[(int)frame]);
			}
			for (ushort i = 0; i < this.Props.Count; i += 1)
			{
				if (this.Host.Camera.JeKolizeFrustum(this.Props[(int)i].Position, 2))
				{
					Model model = (this.Props[(int)i].IsPlaying ? this.SignModelOn : this.SignModelOff);
					float heading = (float)this.Props[(int)i].Trigger;
					Microsoft.Xna.Framework.Matrix matrix = GeometryUtil.RotationYDegrees(heading) * global::Microsoft.Xna.Framework.Matrix.CreateTranslation(this.Props[(int)i].Position);
					this.DrawModelLit(model, matrix, this.Textures[(int)frame]);
				}
			}
			if (this.Host.Camera.typ == Kamera.CameraType.Kabina)
			{
				viewerPosition.Y += 25f;
				global::Microsoft.Xna.Framework.Matrix cabMatrix = global::Microsoft.Xna.Framework.Matrix.CreateTranslation(GeometryUtil.MoveAlongHeading(Microsoft.Xna.Framework.Vector3.Zero, 0f, 500f)) * GeometryUtil.RotationXDegrees(viewerRotation.X) * GeometryUtil.RotationYDegrees(viewerRotation.Y) * global::Microsoft.Xna.Framework.Matrix.CreateTranslation(viewerPosition);
				float cabBearing = GeometryUtil.ComputeBearing(viewerPosition, targetPosition);
				this.DrawModelLit(this.CabModel, GeometryUtil.RotationYDegrees(cabBearing) * global::Microsoft.Xna.Framework.Matrix.CreateTranslation(cabMatrix.Translation), (Texture2D)null);
				return;
			}
			viewerPosition.Y += 140f;
			this.DrawModelLit(this.CabModel, global::Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(GeometryUtil.ComputeBearing(viewerPosition, targetPosition))) * global::Microsoft.Xna.Framework.Matrix.CreateTranslation(viewerPosition), (Texture2D)null);
		}

		public void DrawLabels()
		{
			this.Effect.View = this.Host.Camera.MaticeView();
			this.Effect.Projection = this.Host.Camera.MaticeProjection();
			for (int i = 0; i < this.Labels.Count; i += 1)
			{
				CameraRig label = this.Labels[i];
				if (this.Host.Camera.JeKolizeFrustum(label.Position, (ushort)1))
				{
					this.Effect.World = label.Projection;
					this.Batch.Begin(SpriteSortMode.Deferred, null, null, DepthStencilState.DepthRead, RasterizerState.CullNone, this.Effect);
					if (label.Priority == 0)
					{
						this.Batch.DrawString(this.SmallFont, label.Name, Microsoft.Xna.Framework.Vector2.Zero, this.Colors[(int)label.Mode], 0f, label.Viewport, label.Near, SpriteEffects.None, 0f);
					}
					if (label.Priority == 1)
					{
						this.Batch.DrawString(this.MediumFont, label.Name, Microsoft.Xna.Framework.Vector2.Zero, this.Colors[(int)label.Mode], 0f, label.Viewport, label.Near, SpriteEffects.None, 0f);
					}
					if (label.Priority == 2)
					{
						this.Batch.DrawString(this.LargeFont, label.Name, Microsoft.Xna.Framework.Vector2.Zero, this.Colors[(int)label.Mode], 0f, label.Viewport, label.Near, SpriteEffects.None, 0f);
					}
					this.Batch.End();
				}
			}
			this.Particles.Draw(this.Batch, this.Effect, this.ParticleTime);
		}

		public void ReloadContent()
		{
			this.Assets.ApplyLighting(true);
		}

		public void DrawModelWithFog(Model model, string textureName, global::Microsoft.Xna.Framework.Matrix world, string overlayTextureName, bool showOverlay, float distance)
		{
			Microsoft.Xna.Framework.Matrix[] transforms = new Microsoft.Xna.Framework.Matrix[model.Bones.Count];
			model.CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh modelMesh in model.Meshes)
			{
				foreach (BasicEffect basicEffect in modelMesh.Effects.Cast<BasicEffect>())
				{
					if (textureName != StringTable.Text48())
					{
						basicEffect.Texture = this.TexturesByName[textureName];
					}
					basicEffect.FogEnabled = this.Host.Light.jeMlha;
					basicEffect.FogColor = this.Host.Light.mlhaBarva;
					basicEffect.FogStart = 100f;
					basicEffect.FogEnd = this.Host.Light.mlhaKonec * 1.5f;
					basicEffect.LightingEnabled = false;
					basicEffect.View = this.Host.Camera.MaticeView();
					basicEffect.Projection = this.Host.Camera.MaticeProjection();
					basicEffect.World = transforms[modelMesh.ParentBone.Index] * world;
				}
				modelMesh.Draw();
			}
			if (showOverlay && overlayTextureName != StringTable.Text48())
			{
				distance -= 1500f;
				distance = distance * 2f / 3500f;
				distance = MathHelper.Clamp(distance, 0f, 2f);
				foreach (ModelMesh overlayMesh in this.ModelsById[3].Meshes)
				{
					foreach (BasicEffect overlayEffect in overlayMesh.Effects.Cast<BasicEffect>())
					{
						overlayEffect.FogEnabled = this.Host.Light.jeMlha;
						overlayEffect.FogColor = this.Host.Light.mlhaBarva;
						overlayEffect.FogStart = 100f;
						overlayEffect.FogEnd = this.Host.Light.mlhaKonec * 1.5f;
						overlayEffect.Texture = this.TexturesByName[overlayTextureName];
						overlayEffect.LightingEnabled = false;
						overlayEffect.View = this.Host.Camera.MaticeView();
						overlayEffect.Projection = this.Host.Camera.MaticeProjection();
						overlayEffect.World = global::Microsoft.Xna.Framework.Matrix.CreateScale(distance) * this.ModelTransform * world;
					}
					overlayMesh.Draw();
				}
			}
		}

		public void DrawModelLit(Model model, Microsoft.Xna.Framework.Matrix world, Texture2D texture = null)
		{
			Microsoft.Xna.Framework.Matrix[] transforms = new Microsoft.Xna.Framework.Matrix[model.Bones.Count];
			model.CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh modelMesh in model.Meshes)
			{
				foreach (BasicEffect basicEffect in modelMesh.Effects.Cast<BasicEffect>())
				{
					if (texture != null)
					{
						basicEffect.Texture = texture;
					}
					basicEffect.FogEnabled = false;
					basicEffect.DirectionalLight0.Direction = Microsoft.Xna.Framework.Vector3.Zero;
					basicEffect.DirectionalLight0.DiffuseColor = new Microsoft.Xna.Framework.Vector3(0.8f);
					basicEffect.AmbientLightColor = new Microsoft.Xna.Framework.Vector3(0.4f);
					basicEffect.View = this.Host.Camera.MaticeView();
					basicEffect.Projection = this.Host.Camera.MaticeProjection();
					basicEffect.World = transforms[modelMesh.ParentBone.Index] * world;
				}
				modelMesh.Draw();
			}
		}

		public void DrawModelFogged(Model model, Microsoft.Xna.Framework.Matrix world, Texture2D texture = null)
		{
			Microsoft.Xna.Framework.Matrix[] transforms = new Microsoft.Xna.Framework.Matrix[model.Bones.Count];
			model.CopyAbsoluteBoneTransformsTo(transforms);
			foreach (ModelMesh modelMesh in model.Meshes)
			{
				foreach (BasicEffect basicEffect in modelMesh.Effects.Cast<BasicEffect>())
				{
					if (texture != null)
					{
						basicEffect.Texture = texture;
					}
					basicEffect.FogEnabled = this.Host.Light.jeMlha;
					basicEffect.FogColor = this.Host.Light.mlhaBarva;
					basicEffect.FogStart = 100f;
					basicEffect.FogEnd = this.Host.Light.mlhaKonec;
					basicEffect.LightingEnabled = false;
					basicEffect.View = this.Host.Camera.MaticeView();
					basicEffect.Projection = this.Host.Camera.MaticeProjection();
					basicEffect.World = transforms[modelMesh.ParentBone.Index] * world;
				}
				modelMesh.Draw();
			}
		}

		public string FindStationName(Microsoft.Xna.Framework.Vector3 position, int stationId, float heading)
		{
			foreach (ActorState station in this.Stations)
			{
				if (station.Health == stationId && station.Heading.X < position.X && station.Target.X > position.X && station.Target.Z < position.Z && station.Heading.Z > position.Z && GeometryUtil.WrapAngleDifference(heading, (float)station.State, true) < 5f)
				{
					return station.Name;
				}
			}
			return StringTable.Text48();
		}

		public bool IsSwitchLocked(int groupId)
		{
			for (ushort i = 0; i < this.Switches.Count; i += 1)
			{
				if (this.Switches[(int)i].GroupId == groupId)
				{
					if (this.Switches[(int)i].CanRotate)
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		public ushort GetAspect(int id, bool checkLimit = false)
		{
			for (ushort i = 0; i < this.Aspects.Count; i += 1)
			{
				if (this.Aspects[(int)i].Version == id)
				{
					if (this.Aspects[(int)i].Slot == 2)
					{
						return 0;
					}
					if (checkLimit)
					{
						if (this.Aspects[(int)i].Flags == 1 || this.Aspects[(int)i].Flags == 2)
						{
							return 2;
						}
						for (ushort j = 0; j < this.SpeedLimits.Count; j += 1)
						{
							if (this.SpeedLimits[(int)j].Offset == id)
							{
								if (this.SpeedLimits[(int)j].Owner > 0)
								{
									return this.SpeedLimits[(int)j].Owner;
								}
								return this.SpeedLimits[(int)j].Count;
							}
						}
					}
					else
					{
						return this.Aspects[(int)i].Flags;
					}
				}
			}
			return 2;
		}

		public string JoinNames(string[] ids, bool fromTimetable = false)
		{
			string text = StringTable.Text48();
			foreach (string id in ids)
			{
				if (fromTimetable)
				{
					foreach (ParticleData entry in this.Timetable)
					{
						if (System.Convert.ToInt16(id) == (long)((ulong)entry.Lifetime))
						{
							if (text != StringTable.Text48())
							{
								text += StringTable.Text342();
							}
							text += entry.TextureName;
						}
					}
				}
				else
				{
					foreach (ActorState station in this.Stations)
					{
						if (System.Convert.ToInt16(id) == station.Health)
						{
							if (text != StringTable.Text48())
							{
								text += StringTable.Text342();
							}
							text += station.Name;
						}
					}
				}
			}
			return text;
		}

		public string[] KeepNamedIds(string[] ids, bool fromTimetable = false)
		{
			return ids.Where(id => this.JoinNames(new string[] { id }, fromTimetable) != StringTable.Text48()).ToArray();
		}

		public Microsoft.Xna.Framework.Vector3 GetStationPosition(int id, ushort kind = 0, bool useFacing = false)
		{
			if (useFacing)
			{
				for (ushort i = 0; i < this.Stations.Count; i += 1)
				{
					if (this.Stations[(int)i].Health == id)
					{
						return this.Stations[(int)i].Facing;
					}
				}
			}
			else
			{
				if (kind == 0 || kind == 1)
				{
					for (ushort j = 0; j < this.Stations.Count; j += 1)
					{
						if (this.Stations[(int)j].Health == id)
						{
							return this.Stations[(int)j].Heading;
						}
					}
				}
				else
				{
					if (kind == 2)
					{
						for (ushort k = 0; k < this.Timetable.Count; k += 1)
						{
							if ((long)((ulong)this.Timetable[(int)k].Lifetime) == id)
							{
								return this.Timetable[(int)k].Spread;
							}
						}
					}
				}
			}
			return new Microsoft.Xna.Framework.Vector3(0f);
		}

		public bool TryRegisterModel(string key, bool register = false, string path = "")
		{
			bool exists = this.Assets.HasModel(key);
			if (!exists & register)
			{
				this.Assets.AddModel(path, key, 0, true);
				return true;
			}
			return exists;
		}

		public Model GetModel(string key)
		{
			return this.Assets.GetModel(this.Assets.FindIndex(key));
		}

		public void StopEmitters()
		{
			for (int i = 0; i < this.Emitters.Count; i += 1)
			{
				if (this.Emitters[i].Volume == 2f)
				{
					this.Emitters[i].Instance.Stop();
				}
			}
		}

		public void ClearAll()
		{
			this.Emitters.Clear();
			this.Signs.Clear();
			this.Platforms.Clear();
			this.Stations.Clear();
			this.Switches.Clear();
			this.SwitchModels.Clear();
			this.Trains.Clear();
			this.Sensors.Clear();
			this.SpeedLimits.Clear();
			this.Aspects.Clear();
			this.Notes.Clear();
			this.Waypoints.Clear();
			this.Doors.Clear();
			this.PendingRoutes.Clear();
			this.Crossings.Clear();
			this.Tunnels.Clear();
			this.Bridges.Clear();
			this.Labels.Clear();
			this.Props.Clear();
			this.Timetable.Clear();
			this.Sounds.Clear();
			this.Assets.Clear();
			this.ModelsById.Clear();
			this.TexturesByName.Clear();
			this.TexturesById.Clear();
			this.Durations.Clear();
		}

		private bool HasNoTrain(int id)
		{
			int index = this.Trains.FindIndex((global::Scenery.BoneSet obj) => obj.Skeleton == id);
			if (index == -1)
			{
				return true;
			}
			return false;
		}

		public void MarkSwitchRequested(int groupId)
		{
			for (int i = 0; i < this.Switches.Count; i += 1)
			{
				if (this.Switches[i].GroupId == groupId)
				{
					CollisionBody body = this.Switches[i];
					body.IsEnabled = true;
					this.Switches[i] = body;
				}
			}
		}

		public float GetBrightness()
		{
			return this.Brightness;
		}

		public string GetStationName(int id)
		{
			string result = StringTable.Text48();
			foreach (ActorState station in this.Stations)
			{
				if (station.Health == id)
				{
					result = station.Animation;
				}
			}
			return result;
		}

		public int GetStationValue(int id, int field = 0)
		{
			int result = 0;
			foreach (ActorState station in this.Stations)
			{
				if (station.Health == id)
				{
					switch (field)
					{
					case 0:
						result = station.Frame;
						break;
					case 1:
						result = station.Team;
						break;
					}
				}
			}
			return result;
		}

		public int GetTimetableLimit(int id, int field = 0)
		{
			for (int i = 0; i < this.Timetable.Count; i += 1)
			{
				if ((long)((ulong)this.Timetable[i].Lifetime) == id)
				{
					switch (field)
					{
					case 0:
						return global::Microsoft.Xna.Framework.MathHelper.Clamp((int)this.Timetable[i].Rows, 0, 40);
					case 1:
						return global::Microsoft.Xna.Framework.MathHelper.Clamp((int)this.Timetable[i].Columns, 0, 40);
					}
				}
			}
			return 0;
		}

		public Microsoft.Xna.Framework.Vector3[] GetTimetableBounds(int id)
		{
			Microsoft.Xna.Framework.Vector3[] bounds = new Microsoft.Xna.Framework.Vector3[2];
			foreach (ParticleData entry in this.Timetable)
			{
				if ((long)((ulong)entry.Lifetime) == id)
				{
					bounds[0] = entry.Gravity;
					bounds[1] = entry.Spread;
				}
			}
			return bounds;
		}

		public Microsoft.Xna.Framework.Vector3[] GetStationBounds(int id)
		{
			Microsoft.Xna.Framework.Vector3[] bounds = new Microsoft.Xna.Framework.Vector3[2];
			foreach (ActorState station in this.Stations)
			{
				if (station.Health == id)
				{
					bounds[0] = station.Destination;
					bounds[1] = station.Facing;
				}
			}
			return bounds;
		}

		public void AdvanceBlock()
		{
			this.CooldownTimer = 90;
			this.ActiveIndex = this.PendingIndex;
			TriggerVolume block = this.Blocks[(int)this.PendingIndex];
			if (block.Extents == 2)
			{
				this.PendingRoutes.Clear();
				this.ResetRequested = true;
				return;
			}
			if (block.Extents == 3 || block.Extents == 4)
			{
				AnimationClip door = this.Doors[(int)block.Tag];
				if (!door.IsLooped && !door.Reverse)
				{
					door.IsLooped = true;
					door.Repeats = 0;
					door.LastFrame = 10;
					this.Doors[(int)block.Tag] = door;
				}
			}
		}

		public ushort FindBlockedSignal(Microsoft.Xna.Framework.Vector3 position, float heading, float speed, float distance)
		{
			Microsoft.Xna.Framework.Vector3 point = Microsoft.Xna.Framework.Vector3.Zero;
			ushort steps = 0;
			position = GeometryUtil.MoveAlongHeading(position, heading, distance);
			for (ushort i = 0; i < this.Blocks.Count; i += 1)
			{
				TriggerVolume block = this.Blocks[(int)i];
				if (((block.Priority > 0 && speed < block.Priority) || speed == 0f) && i != this.ActiveIndex)
				{
					if (Microsoft.Xna.Framework.Vector3.Distance(position, block.Center) < (float)block.Group * block.ExitEvent && GeometryUtil.WrapAngleDifference((float)block.EnterEvent, heading, true) < block.Filter)
					{
						steps = block.Group;
						point = block.Center;
						if (block.IsOneShot)
						{
							while (steps > 0)
							{
								if (Microsoft.Xna.Framework.Vector3.Distance(point, position) < block.ExitEvent)
								{
									if ((block.Mask == 1 && this.Signals.IsReady()) || block.Mask == 0)
									{
										if (block.Extents == 3 || block.Extents == 4)
										{
											AnimationClip door = this.Doors[(int)block.Tag];
											if (door.Reverse)
											{
												return 999;
											}
											if (!door.IsLooped)
											{
												this.PendingIndex = i;
												return block.Extents;
											}
										}
										else
										{
											this.PendingIndex = i;
											return block.Extents;
										}
									}
									else
									{
										return 998;
									}
								}
								steps -= 1;
								point = GeometryUtil.MoveAlongHeading(point, (float)block.EnterEvent, (float)block.ExitEvent);
							}
						}
						if (block.IsArmed)
						{
							steps = block.Group;
							point = block.Center;
							while (steps > 0)
							{
								if (Microsoft.Xna.Framework.Vector3.Distance(point, position) < block.ExitEvent)
								{
									if ((block.Mask == 1 && this.Signals.IsReady()) || block.Mask == 0)
									{
										if (block.Extents == 3 || block.Extents == 4)
										{
											AnimationClip door2 = this.Doors[(int)block.Tag];
											if (door2.Reverse)
											{
												return 999;
											}
											if (!door2.IsLooped)
											{
												this.PendingIndex = i;
												return block.Extents;
											}
										}
										else
										{
											this.PendingIndex = i;
											return block.Extents;
										}
									}
									else
									{
										return 998;
									}
								}
								steps -= 1;
								point = GeometryUtil.MoveAlongHeading(point, (float)(block.EnterEvent - 180), (float)block.ExitEvent);
							}
						}
					}
				}
			}
			return 0;
		}

		public bool IsPathBlocked(Microsoft.Xna.Framework.Vector3 position, float heading, int kind)
		{
			Microsoft.Xna.Framework.Vector3 point = Microsoft.Xna.Framework.Vector3.Zero;
			ushort steps = 0;
			foreach (TriggerVolume block in this.Blocks)
			{
				if ((int)block.Extents == kind && Microsoft.Xna.Framework.Vector3.Distance(position, block.Center) < (float)block.Group * block.ExitEvent && GeometryUtil.WrapAngleDifference((float)block.EnterEvent, heading, true) < block.Filter)
				{
					steps = block.Group;
					point = block.Center;
					while (steps > 0)
					{
						if (Microsoft.Xna.Framework.Vector3.Distance(point, position) < block.ExitEvent)
						{
							return true;
						}
						steps -= 1;
						point = GeometryUtil.MoveAlongHeading(point, (float)block.EnterEvent, block.ExitEvent * 0.8f);
					}
				}
			}
			return false;
		}

		public int GetCounter()
		{
			return this.Counter;
		}

		public void UpdateTrainsAndSwitches()
		{
			for (int i = 0; i < this.Switches.Count; i += 1)
			{
				if (this.Host.Camera.JeKolizeFrustum(this.Switches[i].Bounds, 0))
				{
					CollisionBody body = this.Switches[i];
					for (int j = 0; j < this.SwitchModels.Count; j += 1)
					{
						if (body.GroupId == this.SwitchModels[j].Sheet)
						{
							global::Scenery.SpriteInfo sprite = this.SwitchModels[j];
							switch (body.MaskBits)
							{
							case 0:
								this.Assets.DrawModel(this.StringIds[8], sprite.LocalMatrix, false);
								break;
							case 1:
								this.Assets.DrawModel(this.StringIds[37], sprite.LocalMatrix, false);
								break;
							case 2:
								this.Assets.DrawModel(this.StringIds[50], sprite.LocalMatrix, false);
								break;
							}
							if (!body.IsEnabled && body.Mode == 0 && !body.CanRotate && body.IsStatic)
							{
								if (body.MaskBits == 0)
								{
									this.Assets.DrawFaded(this.StringIds[11], sprite.LocalMatrix, body.Bounce);
								}
								else
								{
									if (body.MaskBits == 1)
									{
										this.Assets.DrawFaded(this.StringIds[40], sprite.LocalMatrix, body.Bounce);
									}
								}
							}
							else
							{
								if (body.CanRotate)
								{
									if (body.MaskBits == 0 || body.MaskBits == 2)
									{
										this.Assets.DrawFaded(this.StringIds[10], sprite.LocalMatrix, this.BlinkPhase);
										this.Assets.DrawFaded(this.StringIds[9], sprite.LocalMatrix, this.BlinkOffset);
									}
									else
									{
										if (body.MaskBits == 1)
										{
											this.Assets.DrawFaded(this.StringIds[38], sprite.LocalMatrix, this.BlinkPhase);
											this.Assets.DrawFaded(this.StringIds[39], sprite.LocalMatrix, this.BlinkOffset);
										}
									}
								}
							}
							if (sprite.Path != StringTable.Text48())
							{
								this.Assets.DrawModel((int)this.Assets.FindIndex(sprite.Path), global::Microsoft.Xna.Framework.Matrix.CreateRotationX(MathHelper.ToRadians(sprite.Rotation)) * sprite.WorldMatrix, false);
							}
						}
					}
				}
			}
			for (int k = 0; k < this.Trains.Count; k += 1)
			{
				global::Scenery.BoneSet train = this.Trains[k];
				if (train.Count == 0)
				{
					Microsoft.Xna.Framework.Vector3 position = train.Offset;
					Microsoft.Xna.Framework.Matrix rotation = global::Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(train.Threshold));
					Microsoft.Xna.Framework.Matrix translation = global::Microsoft.Xna.Framework.Matrix.CreateTranslation(position);
					for (int l = 0; l < train.BoneIndices.Length; l += 1)
					{
						if (l == 0 && train.BoneIndices[0] == this.StringIds[21] && train.BoneIndices[1] == this.StringIds[21])
						{
							this.Assets.DrawModel(train.BoneIndices[l], global::Microsoft.Xna.Framework.Matrix.CreateRotationY(MathHelper.ToRadians(train.Threshold - 180f)) * translation, false);
						}
						else
						{
							this.Assets.DrawModel(train.BoneIndices[l], rotation * translation, false);
							position = GeometryUtil.MoveAlongHeading(position, train.Threshold - 180f, (float)this.Durations[train.BoneIndices[l]]);
							translation = global::Microsoft.Xna.Framework.Matrix.CreateTranslation(position);
						}
					}
					train.Scale = position;
					this.Trains[k] = train;
				}
			}
			if (this.IsFullscreen)
			{
				for (int m = 0; m < this.Platforms.Count; m += 1)
				{
					if (this.Host.Camera.JeKolizeFrustum(this.Platforms[m].Extent, 0))
					{
						this.Assets.DrawModel(this.Platforms[m].Layer, this.Platforms[m].Pose, false);
					}
				}
			}
			else
			{
				for (int n = 0; n < this.Platforms.Count; n += 1)
				{
					if (this.Host.Camera.JeKolizeFrustum(this.Platforms[n].Extent, 0))
					{
						this.Assets.DrawModel(this.Platforms[n].Layer, this.Platforms[n].Pose, false);
					}
				}
			}
			if (this.LightPosition != Microsoft.Xna.Framework.Vector3.Zero && this.Host.Camera.JeKolizeFrustum(this.ZoneBounds, 0) && !this.Host.Light.lampySviti)
			{
				this.Assets.DrawModel(this.StringIds[43], global::Microsoft.Xna.Framework.Matrix.CreateTranslation(this.LightPosition), false);
			}
		}

		private void SortPlatforms()
		{
			for (int i = 0; i < this.Platforms.Count; i += 1)
			{
				this.Platforms[i].Weight = Microsoft.Xna.Framework.Vector3.Distance(this.Platforms[i].Pose.Translation, this.Host.Camera.PoziceKamery());
			}
			this.Platforms.Sort(new Comparison<global::Scenery.SceneNode>((global::Scenery.SceneNode first, global::Scenery.SceneNode second) => second.Weight.CompareTo(first.Weight)));
		}

		public void AddSign(Microsoft.Xna.Framework.Vector3 position, Microsoft.Xna.Framework.Vector3 rotation, string modelName, float height)
		{
			if (this.Assets.HasModel(modelName))
			{
				Microsoft.Xna.Framework.Vector3 placed = position;
				placed.Y = this.Terrain.GetHeightAt(position, false) + height;
				global::Scenery.MeshInstance sign = new global::Scenery.MeshInstance();
				sign.MaterialId = this.Assets.FindIndex(modelName);
				sign.ModelName = modelName;
				sign.IsVisible = true;
				sign.Position = rotation;
				sign.Scale = height;
				sign.WorldMatrix = GeometryUtil.EulerRotationOrdered(rotation, false) * global::Microsoft.Xna.Framework.Matrix.CreateTranslation(placed);
				sign.Bounds = Mesh3D.VytvoritBoundingSphere(this.Assets.GetModel(sign.MaterialId), sign.WorldMatrix);
				this.Signs.Add(sign);
			}
		}

		public void RemoveSign(Microsoft.Xna.Framework.Vector3 position, float rotationY, string modelName)
		{
			for (int i = 0; i < this.Signs.Count; i += 1)
			{
				global::Scenery.MeshInstance sign = this.Signs[i];
				if (sign.WorldMatrix.Translation == position && sign.Position.Y == rotationY && sign.ModelName == modelName)
				{
					this.Signs.RemoveAt(i);
					return;
				}
			}
		}

		public Microsoft.Xna.Framework.Vector3[] GetSelectionPoints()
		{
			Microsoft.Xna.Framework.Vector3[] points = new Microsoft.Xna.Framework.Vector3[3];
			if (this.LodIndex != -1)
			{
				points[0] = this.Signs[this.LodIndex].WorldMatrix.Translation;
				points[1] = this.Signs[this.LodIndex].Position;
				points[2] = new Microsoft.Xna.Framework.Vector3(0f, this.Signs[this.LodIndex].Scale, 0f);
			}
			else
			{
				if (this.HoveredSlot != -1)
				{
					points[0] = this.Platforms[this.HoveredSlot].Pose.Translation;
					points[1] = this.Platforms[this.HoveredSlot].Velocity;
					points[2] = new Microsoft.Xna.Framework.Vector3(0f, this.Platforms[this.HoveredSlot].Radius, 0f);
				}
				else
				{
					points[0] = Microsoft.Xna.Framework.Vector3.Zero;
					points[1] = Microsoft.Xna.Framework.Vector3.Zero;
					points[2] = Microsoft.Xna.Framework.Vector3.Zero;
				}
			}
			return points;
		}

		public string GetSelectedName()
		{
			if (this.LodIndex != -1)
			{
				return this.Signs[this.LodIndex].ModelName;
			}
			if (this.HoveredSlot != -1)
			{
				return this.Platforms[this.HoveredSlot].Tag;
			}
			return StringTable.Text48();
		}

		public string GetSelectedLabel()
		{
			if (this.HoveredSlot > -1)
			{
				return this.Platforms[this.HoveredSlot].Tag;
			}
			if (this.LodIndex > -1)
			{
				return this.Signs[this.LodIndex].ModelName;
			}
			return StringTable.Text48();
		}

		public int PickObject(Microsoft.Xna.Framework.Vector2 cursor, Microsoft.Xna.Framework.Vector3 origin, bool pickPlatforms, int[] excluded)
		{
			this.HoveredSlot = -1;
			this.LodIndex = -1;
			float nearest = 20000f;
			float? hit;
			if (pickPlatforms)
			{
				for (int i = 0; i < this.Platforms.Count; i += 1)
				{
					if (!Enumerable.Contains<int>(excluded, i))
					{
						global::Scenery.SceneNode platform = this.Platforms[i];
						if (Microsoft.Xna.Framework.Vector3.Distance(origin, platform.Pose.Translation) < 10000f)
						{
							hit = Mesh3D.VratitRay(cursor, this.Host.Camera.MaticeView(), this.Host.Camera.MaticeProjection(), this.Graphics.GraphicsDevice.Viewport).Intersects(platform.Extent);
							if (hit.HasValue)
							{
								if (hit.Value < nearest)
								{
									nearest = hit.Value;
									this.HoveredSlot = i;
								}
							}
						}
					}
				}
				return this.HoveredSlot;
			}
			for (int j = 0; j < this.Signs.Count; j += 1)
			{
				if (!Enumerable.Contains<int>(excluded, j))
				{
					global::Scenery.MeshInstance sign = this.Signs[j];
					if (Microsoft.Xna.Framework.Vector3.Distance(origin, sign.WorldMatrix.Translation) < 10000f)
					{
						hit = Mesh3D.VratitRay(cursor, this.Host.Camera.MaticeView(), this.Host.Camera.MaticeProjection(), this.Graphics.GraphicsDevice.Viewport).Intersects(sign.Bounds);
						if (hit.HasValue)
						{
							hit = new float?(Microsoft.Xna.Framework.Vector3.Distance(this.Host.Camera.PoziceKamery(), sign.WorldMatrix.Translation));
							if (hit.Value < nearest)
							{
								nearest = hit.Value;
								this.LodIndex = j;
							}
						}
					}
				}
			}
			return this.LodIndex;
		}

		public void RemoveNearbyLabels()
		{
			for (int i = this.Labels.Count - 1; i >= 0; i--)
			{
				CameraRig label = this.Labels[i];
				if (Microsoft.Xna.Framework.Vector3.Distance(label.Projection.Translation, this.Host.Camera.editor_poziceKurzoru) < 160f)
				{
					this.Labels.RemoveAt(i);
				}
			}
		}

		public void DeleteSelected()
		{
			if (this.LodIndex > -1)
			{
				global::Scenery.MeshInstance sign = this.Signs[this.LodIndex];
				for (int i = this.Labels.Count - 1; i >= 0; i--)
				{
					CameraRig label = this.Labels[i];
					Microsoft.Xna.Framework.Vector2 signPoint = new Microsoft.Xna.Framework.Vector2(sign.WorldMatrix.Translation.X, sign.WorldMatrix.Translation.Z);
					Microsoft.Xna.Framework.Vector2 labelPoint = new Microsoft.Xna.Framework.Vector2(label.Position.X, label.Position.Z);
					if (Microsoft.Xna.Framework.Vector2.Distance(signPoint, labelPoint) < 25f)
					{
						this.Labels.RemoveAt(i);
					}
				}
				this.Signs.RemoveAt(this.LodIndex);
				this.LodIndex = -1;
				this.Score--;
				return;
			}
			if (this.HoveredSlot > -1)
			{
				this.Platforms.RemoveAt(this.HoveredSlot);
				this.HoveredSlot = -1;
			}
		}

		public void ClearSelection()
		{
			this.HoveredSlot = -1;
			this.LodIndex = -1;
		}
	}
}
