/*
 * Draws one frame of the world's moving and switchable parts with XNA Framework BasicEffect
 * meshes, in a fixed order of passes: per-train parts, level crossings, a central model, control
 * links, then platforms with their displays. The train pass is the largest. For each nearby entity
 * it first recomputes wire-driven animated poses. Then, if the entity passes the frustum test, it
 * draws zones, signs with billboards, paths, decals, lamp states, boundary-marker strips and
 * vehicle doors. Poses computed here are written back into overheadWires, animatedMeshes and
 * paths, so later lookups in the same pass and in later frames read them. The matrix fields
 * pendingMatrix, viewMatrix, projectionMatrix and overlayMatrix act as scratch shared between
 * passes, and every hand-configured effect takes its fog from context.Light with FogStart fixed at
 * 100.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;

namespace Simulation2
{
	internal partial class EntityQueries
	{
		public void RenderObjects()
		{
			// Sign indices set by the vehicle and boundary-marker searches. They are declared once
			// and overwritten on each search, so a value only means something right after its
			// FindIndex call.
			int vehicleSignIndex = 0;
			int startSignIndex = 0;
			int endSignIndex = 0;
			// Reused by the boundary-marker pass, first as the start shift behind the start bogie,
			// then with Z replaced by the per-segment step.
			Vector3 offset = Vector3.Zero;
			// Texture lookup key for the platform display pass; it is set to the Text48 sentinel
			// before the control links and rebuilt per display.
			string textureKey;
			
			for (ushort trainIndex = 0; trainIndex < this.trains.Count; trainIndex++)
			{
				// Wraps the current train so the SlotFilter and PrimaryFilter predicates below can
				// reach its Entity.
				EntityHolder holder = new EntityHolder();
				holder.Entity = this.trains[trainIndex];
				// Entities with a negative Kind, or 40000 units or more from PoziceKamery(), get
				// nothing done this frame, not even their pose updates.
				if (holder.Entity.Kind >= 0 && Vector3.Distance(holder.Entity.Position, this.context.Camera.PoziceKamery()) < 40000f)
				{
					// visible gates only drawing, not pose updates. The second argument to
					// JeKolizeFrustum is 1 when rezimZrcatka is set and 2 otherwise.
					bool visible = this.context.Camera.JeKolizeFrustum(holder.Entity.TriggerBounds, this.context.Camera.rezimZrcatka ? 1 : 2);
					// With rezimZrcatka set, the wire-driven pose update is skipped entirely, so
					// animated parts and wire Gap keep their last computed values.
					if (!this.context.Camera.rezimZrcatka)
					{
						// Each overhead wire whose Id equals the entity Kind drives a set of
						// animated parts below.
						for (ushort wireIndex = 0; wireIndex < this.overheadWires.Count; wireIndex++)
						{
							if (this.overheadWires[wireIndex].Id == holder.Entity.Kind)
							{
								Pedestrian wire = this.overheadWires[wireIndex];
								// Only the first bogie of this entity whose Hash equals
								// wire.Frames sets pendingMatrix. If none matches, pendingMatrix
								// keeps whatever an earlier wire or frame left in it.
								for (ushort signIndex = 0; signIndex < this.bogies.Count; signIndex++)
								{
									if (this.bogies[signIndex].Order == holder.Entity.Kind && this.bogies[signIndex].Hash == wire.Frames)
									{
										// The wire Target's X lands on world Z and its Y on Y,
										// with X left at zero. The result is turned by Seed
										// degrees about Y and then placed by the bogie.
										Vector3 translation = new Vector3(0f, wire.Target.Y, wire.Target.X);
										this.pendingMatrix = GeometryUtil.RotationYDegrees((float)wire.Seed) * Matrix.CreateTranslation(translation) * this.bogies[signIndex].Placement;
										if (visible)
										{
											this.DrawLitModel(wire.Script, this.pendingMatrix, holder.Entity.Index);
										}
										break;
									}
								}
								// Channel 0 parts whose Rank equals the wire Owner and whose Key
								// equals the entity Kind are posed from the wire. Poses are
								// computed even when not visible, so dependent parts and wire.Gap
								// stay current.
								for (ushort partIndex = 0; partIndex < this.animatedMeshes.Count; partIndex++)
								{
									if (this.animatedMeshes[partIndex].Channel == 0 && this.animatedMeshes[partIndex].Rank == wire.Owner && this.animatedMeshes[partIndex].Key == holder.Entity.Kind)
									{
										Crossing part = this.animatedMeshes[partIndex];
										// A Group of -1 marks a part hung directly on
										// pendingMatrix. Any other value names a parent among the
										// matching parts.
										if (part.Group == -1)
										{
											Vector3 translation2 = new Vector3(0f, part.Offset2.Y, part.Offset2.X);
											// The part rotates about X by Speed times Volume
											// degrees, e.g. Speed 30 and Volume 2 give 60 degrees.
											// It is then offset by Offset2 with its X mapped to Z
											// and placed on the wire's matrix.
											part.Pose = GeometryUtil.RotationXDegrees(wire.Speed * part.Volume) * Matrix.CreateTranslation(translation2) * this.pendingMatrix;
											if (visible)
											{
												this.DrawLitModel(part.Sound, part.Pose, holder.Entity.Index);
											}
										}
										else
										{
											// A child part builds only its local pose here, offset
											// through OffsetByHeading at heading 0. The parent's
											// pose supplies the rest.
											Vector3 translation3 = this.OffsetByHeading(new Vector3(0f, part.Offset2.Y, 0f), 0f, part.Offset2.X);
											part.Pose = GeometryUtil.RotationXDegrees(wire.Speed * part.Volume) * Matrix.CreateTranslation(translation3);
											// Group is a zero-based count over the matching parts
											// in list order, so Group 1 picks the second entry
											// passing the same Channel, Rank and Key test. A
											// parent earlier in the list already holds this
											// frame's Pose; a later one still holds the pose from
											// its last update. With no match the pose stays local.
											int groupCounter = 0;
											for (ushort parentIndex = 0; parentIndex < this.animatedMeshes.Count; parentIndex++)
											{
												if (this.animatedMeshes[parentIndex].Channel == 0 && this.animatedMeshes[parentIndex].Rank == wire.Owner && this.animatedMeshes[parentIndex].Key == holder.Entity.Kind)
												{
													if (groupCounter == part.Group)
													{
														part.Pose *= this.animatedMeshes[parentIndex].Pose;
														break;
													}
													groupCounter++;
												}
											}
											// The part whose Sound equals ArmModelPrefix plus the
											// entity Category also sets the wire Gap to its height
											// plus 2.5 (a pose Y of 5.1 gives 7.6). The wire is
											// then stored back at wireIndex.
											if (part.Sound == StringTable.ArmModelPrefix() + holder.Entity.Category)
											{
												wire.Gap = part.Pose.Translation.Y + 2.5f;
												this.overheadWires[wireIndex] = wire;
											}
											if (visible)
											{
												this.DrawLitModel(part.Sound, part.Pose, holder.Entity.Index);
											}
										}
										// Stored back so later children find this Pose in the
										// parent search above.
										this.animatedMeshes[partIndex] = part;
									}
								}
							}
						}
					}
					// Everything from here on only draws, and only for entities that passed the
					// frustum test.
					if (visible)
					{
						for (ushort zoneIndex = 0; zoneIndex < this.zones.Count; zoneIndex++)
						{
							// Each zone of this entity draws one Material model and two Texture
							// end pieces.
							if (this.zones[zoneIndex].Parent == holder.Entity.Kind)
							{
								Zone zone = this.zones[zoneIndex];
								// Pitch comes from ComputeGradientFactor between Extent and
								// Normal, followed by roll by Tangent.Z, yaw by Tangent.Y and
								// placement at Origin.
								Matrix world = GeometryUtil.RotationXDegrees(this.ComputeGradientFactor(zone.Extent, zone.Normal)) * GeometryUtil.RotationZDegrees(zone.Tangent.Z) * GeometryUtil.RotationYDegrees(zone.Tangent.Y) * Matrix.CreateTranslation(zone.Origin);
								this.DrawLitModel(zone.Material, world, holder.Entity.Index);
								// Each end piece sits at one end point, Extent then Normal, raised
								// by Uv.Y, pitched by the entity Range and rolled by the negated
								// Tangent.Z.
								Vector3 endPosition = zone.Extent;
								endPosition.Y += zone.Uv.Y;
								Matrix endWorld = GeometryUtil.RotationXDegrees(holder.Entity.Range) * GeometryUtil.RotationZDegrees(-zone.Tangent.Z) * GeometryUtil.RotationYDegrees(zone.Tangent.Y) * Matrix.CreateTranslation(endPosition);
								this.DrawLitModel(zone.Texture, endWorld, holder.Entity.Index);
								endPosition = zone.Normal;
								endPosition.Y += zone.Uv.Y;
								endWorld = GeometryUtil.RotationXDegrees(holder.Entity.Range) * GeometryUtil.RotationZDegrees(-zone.Tangent.Z) * GeometryUtil.RotationYDegrees(zone.Tangent.Y) * Matrix.CreateTranslation(endPosition);
								this.DrawLitModel(zone.Texture, endWorld, holder.Entity.Index);
							}
						}
						// Each bogie whose Order equals the entity Kind acts as a sign anchor. All
						// its attachments below are placed relative to sign.Placement.
						for (ushort signIndex = 0; signIndex < this.bogies.Count; signIndex++)
						{
							if (this.bogies[signIndex].Order == holder.Entity.Kind)
							{
								Sign sign = this.bogies[signIndex];
								for (int labelIndex = 0; labelIndex < this.labels.Count; labelIndex++)
								{
									Billboard billboard = this.labels[labelIndex];
									// Billboards of this entity whose Frame equals the sign Hash
									// draw the shared BillboardModel, unlit, with their own
									// Texture and with the billboard World composed onto the sign
									// placement.
									if (billboard.Variant == holder.Entity.Kind && sign.Hash == billboard.Frame)
									{
										foreach (ModelMesh billboardMesh in this.loadedModels[StringTable.BillboardModel()].Model.Meshes)
										{
											foreach (BasicEffect billboardEffect in billboardMesh.Effects)
											{
												billboardEffect.FogEnabled = this.context.Light.jeMlha;
												billboardEffect.FogColor = this.context.Light.mlhaBarva;
												billboardEffect.FogStart = 100f;
												billboardEffect.FogEnd = this.context.Light.mlhaKonec;
												billboardEffect.Texture = billboard.Texture;
												billboardEffect.View = this.context.Camera.MaticeView();
												billboardEffect.Projection = this.context.Camera.MaticeProjection();
												billboardEffect.LightingEnabled = false;
												billboardEffect.DirectionalLight0.Enabled = false;
												billboardEffect.World = billboard.World * sign.Placement;
											}
											billboardMesh.Draw();
										}
									}
								}
								// Only a sign whose Hash is 0u also gets a head-sign model, and
								// only when it lies roughly the way the camera faces.
								if (sign.Hash == 0u)
								{
									// The bearing from the camera to sign.Location is reduced
									// against RotaceKamery() by WrapAngleDifference. The head sign
									// draws only when the result lies strictly between -70 and 70,
									// so exactly 70 hides it.
									float viewAngle = GeometryUtil.ComputeBearing(this.context.Camera.PoziceKamery(), sign.Location);
									viewAngle = GeometryUtil.WrapAngleDifference(viewAngle, this.context.Camera.RotaceKamery(), false);
									if (viewAngle < 70f && viewAngle > -70f)
									{
										// IsPinned chooses between the two head-sign models. The
										// entity Transform is applied before the sign placement.
										this.DrawLitModel((!holder.Entity.IsPinned) ? StringTable.HeadSignModel() : StringTable.HeadSignPinnedModel(), holder.Entity.Transform * sign.Placement, holder.Entity.Index);
									}
								}
								this.DrawLitModel(sign.Name, sign.Placement, holder.Entity.Index);
								// Paths attach here when Target equals the sign Hash and Source
								// equals the entity Kind.
								for (int pathIndex = 0; pathIndex < this.paths.Count; pathIndex++)
								{
									if (this.paths[pathIndex].Target == sign.Hash && this.paths[pathIndex].Source == holder.Entity.Kind)
									{
										Path2 path = this.paths[pathIndex];
										// Looped paths recompute EndPose and Entry each frame and
										// are stored back at pathIndex. Bucket chooses how they
										// draw; Bucket values outside 0 to 2 get only the pose
										// update.
										if (path.IsLooped)
										{
											path.EndPose = path.StartPose * sign.Placement;
											path.Entry = path.EndPose.Translation;
											// Bucket 0 draws FromName, and Route when it is
											// non-null, at Entry turned by Progress degrees about
											// Y.
											if (path.Bucket == 0)
											{
												// A reversed path aims at its partner, the first
												// path with Serial equal to its Hops and the same
												// Source. The partner faces back by subtracting 180
												// (a bearing of 30 leaves it at -150), so a
												// non-reversed path gets its Progress from its
												// partner. The partner's Entry is whatever it last
												// stored, from this frame or the previous one
												// depending on list order.
												if (path.IsReversed)
												{
													for (int otherIndex = 0; otherIndex < this.paths.Count; otherIndex++)
													{
														if (this.paths[otherIndex].Serial == path.Hops && this.paths[otherIndex].Source == holder.Entity.Kind)
														{
															path.Progress = GeometryUtil.ComputeBearing(path.Entry, this.paths[otherIndex].Entry);
															this.paths[otherIndex].Progress = path.Progress - 180f;
															break;
														}
													}
												}
												this.DrawLitModel(path.FromName, Matrix.CreateRotationY(MathHelper.ToRadians(path.Progress)) * Matrix.CreateTranslation(path.Entry), holder.Entity.Index);
												if (path.Route != null)
												{
													this.DrawLitModel(path.Route, Matrix.CreateRotationY(MathHelper.ToRadians(path.Progress)) * Matrix.CreateTranslation(path.Entry), holder.Entity.Index);
												}
											}
											else if (path.Bucket == 1)
											{
												// Bucket 1 draws FromName at the full EndPose,
												// keeping its rotation.
												this.DrawLitModel(path.FromName, path.EndPose, holder.Entity.Index);
											}
											else if (path.Bucket == 2)
											{
												// Bucket 2 stretches a span mesh between a path and
												// its partner, so reversed paths also set slope and
												// length for both ends.
												if (path.IsReversed)
												{
													for (int otherIndex = 0; otherIndex < this.paths.Count<Path2>(); otherIndex++)
													{
														if (this.paths[otherIndex].Serial == path.Hops && this.paths[otherIndex].Source == holder.Entity.Kind)
														{
															path.Progress = GeometryUtil.ComputeBearing(path.Entry, this.paths[otherIndex].Entry);
															this.paths[otherIndex].Progress = path.Progress - 180f;
															// Equal entry heights give both ends a slope of 0
															// without calling ComputeGradientFactor. Otherwise
															// the partner gets the negated slope.
															if (path.Entry.Y != this.paths[otherIndex].Entry.Y)
															{
																path.Cost = this.ComputeGradientFactor(path.Entry, this.paths[otherIndex].Entry);
																this.paths[otherIndex].Cost = path.Cost * -1f;
															}
															else
															{
																path.Cost = 0f;
																this.paths[otherIndex].Cost = 0f;
															}
															// Half the distance divided by 12.91008 becomes the
															// X scale shared by both ends; entries 25.82016
															// apart give a scale of 1.
															path.Heuristic = Vector3.Distance(path.Entry, this.paths[otherIndex].Entry) / 2f / 12.91008f;
															this.paths[otherIndex].Heuristic = path.Heuristic;
															break;
														}
													}
												}
												// The span mesh is scaled along X by Heuristic, put
												// through its bone, pitched by Cost, yawed by
												// Progress and placed at Entry. On a path that is
												// not reversed, Heuristic and Cost come from
												// whatever last set them, such as its reversed
												// partner.
												foreach (ModelMesh pathMesh in this.loadedModels[path.FromName].Model.Meshes)
												{
													foreach (BasicEffect pathEffect in pathMesh.Effects)
													{
														pathEffect.FogEnabled = this.context.Light.jeMlha;
														pathEffect.FogColor = this.context.Light.mlhaBarva;
														pathEffect.FogStart = 100f;
														pathEffect.FogEnd = this.context.Light.mlhaKonec;
														pathEffect.LightingEnabled = true;
														pathEffect.DirectionalLight0.Enabled = true;
														pathEffect.DirectionalLight0.Direction = this.context.Light.smer;
														pathEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
														pathEffect.AmbientLightColor = this.context.Light.barvaV1;
														pathEffect.View = this.context.Camera.MaticeView();
														pathEffect.Projection = this.context.Camera.MaticeProjection();
														pathEffect.World = Matrix.CreateScale(path.Heuristic, 1f, 1f) * this.loadedModels[path.FromName].bones[pathMesh.ParentBone.Index] * GeometryUtil.RotationXDegrees(path.Cost) * GeometryUtil.RotationYDegrees(path.Progress) * Matrix.CreateTranslation(path.Entry);
													}
													pathMesh.Draw();
												}
											}
											this.paths[pathIndex] = path;
										}
										else if (path.Bucket != 2)
										{
											// Non-looped paths skip Bucket 2 entirely. The others
											// draw FromName at StartPose composed onto the sign,
											// and Bucket 0 adds ToName when it is set.
											path.EndPose = path.StartPose * sign.Placement;
											this.DrawLitModel(path.FromName, path.EndPose, holder.Entity.Index);
											if (path.ToName != null && path.Bucket == 0)
											{
												this.DrawLitModel(path.ToName, path.EndPose, holder.Entity.Index);
											}
										}
									}
								}
								// Both decal lists attach by Stage equal to the entity Kind and
								// Index equal to the sign Hash, and draw each model relative to
								// the sign placement.
								for (int decalIndex = 0; decalIndex < this.decals.Count; decalIndex++)
								{
									if (this.decals[decalIndex].Stage == holder.Entity.Kind && this.decals[decalIndex].Index == sign.Hash)
									{
										this.DrawLitModel(this.decals[decalIndex].ModelKey, this.decals[decalIndex].Transform * sign.Placement, holder.Entity.Index);
									}
								}
								for (int markerIndex = 0; markerIndex < this.decals2.Count; markerIndex++)
								{
									if (this.decals2[markerIndex].Stage == holder.Entity.Kind && this.decals2[markerIndex].Index == sign.Hash)
									{
										this.DrawLitModel(this.decals2[markerIndex].Sound, this.decals2[markerIndex].Pose * sign.Placement, holder.Entity.Index);
									}
								}
								// A Code equal to the Text48 sentinel carries no lamps. Otherwise
								// Code is split on '_' and each token names a lamp part to draw,
								// so a repeated token draws twice and an unknown token draws
								// nothing.
								if (sign.Code != StringTable.Text48())
								{
									string[] lampParts = sign.Code.Split(new char[]
									{
									'_'
									});
									foreach (string lampPart in lampParts)
									{
										// Parts 1, 3, 5 and 6 light when IsActive is set and Scale
										// is above 0; parts 2, 4, 7 and 8 test IsVisible instead.
										// A Scale of exactly 0 keeps all of them dark.
										if (lampPart == StringTable.LampPart1())
										{
											if (holder.Entity.IsActive && holder.Entity.Scale > 0f)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart1(), StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart1(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart2())
										{
											if (holder.Entity.IsVisible && holder.Entity.Scale > 0f)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart2(), StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart2(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart3())
										{
											// Parts 3 and 4, like 13, 17 and 19, use the Alt on or
											// off texture whenever IsDirty is false.
											if (holder.Entity.IsActive && holder.Entity.Scale > 0f)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart3(), (!holder.Entity.IsDirty) ? StringTable.LampOnAlt() : StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart3(), (!holder.Entity.IsDirty) ? StringTable.LampOffAlt() : StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart4())
										{
											if (holder.Entity.IsVisible && holder.Entity.Scale > 0f)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart4(), (!holder.Entity.IsDirty) ? StringTable.LampOnAlt() : StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart4(), (!holder.Entity.IsDirty) ? StringTable.LampOffAlt() : StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart5() || lampPart == StringTable.LampPart6())
										{
											if (holder.Entity.IsActive && holder.Entity.Scale > 0f)
											{
												this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart7() || lampPart == StringTable.LampPart8())
										{
											if (holder.Entity.IsVisible && holder.Entity.Scale > 0f)
											{
												this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart9() || lampPart == StringTable.LampPart10() || lampPart == StringTable.LampPart11() || lampPart == StringTable.LampPart12())
										{
											// Parts 9 to 12 light only when Tier is 2.
											if (holder.Entity.Tier == 2)
											{
												this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart13())
										{
											// Health below -3 or Weight below 11 at Stage 0 shows
											// the warning texture ahead of the Tier test. For
											// example, Health -5 at Stage 0 warns even with Tier
											// 2.
											if ((holder.Entity.Health < -3f || holder.Entity.Weight < 11f) && holder.Entity.Stage == 0)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart13(), StringTable.LampWarning1(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else if (holder.Entity.Tier == 2)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart13(), (!holder.Entity.IsDirty) ? StringTable.LampOnAlt() : StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart13(), (!holder.Entity.IsDirty) ? StringTable.LampOffAlt() : StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart14())
										{
											if ((holder.Entity.Health < -3f || holder.Entity.Weight < 11f) && holder.Entity.Stage == 0)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart14(), StringTable.LampWarning2(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else if (holder.Entity.Tier == 2)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart14(), StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart14(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart15())
										{
											// Parts 15, 20 and 21 to 23 are always drawn with the
											// off texture.
											this.DrawShadedModel(sign.Placement, StringTable.LampPart15(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
										}
										else if (lampPart == StringTable.LampPart16())
										{
											// Part 16 stays off unless the sign itself IsActive.
											// Then a positive entity Height shows the special
											// texture first; otherwise Stage 0 with Tier above 0
											// and not IsLocked, or Stage 1 with Tier 2, lights it.
											if (sign.IsActive)
											{
												if (holder.Entity.Height > 0f)
												{
													this.DrawShadedModel(sign.Placement, StringTable.LampPart16(), StringTable.LampSpecial(), true, holder.Entity.Category, holder.Entity.Index);
												}
												else if ((holder.Entity.Stage == 0 && holder.Entity.Tier > 0 && !holder.Entity.IsLocked) || (holder.Entity.Stage == 1 && holder.Entity.Tier == 2))
												{
													this.DrawShadedModel(sign.Placement, StringTable.LampPart16(), StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
												}
												else
												{
													this.DrawShadedModel(sign.Placement, StringTable.LampPart16(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
												}
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart16(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart17())
										{
											// For part 17, low Health or Weight matters only at
											// Stage 1, where it shows the special texture. At
											// Stage 0 the part lights only below -200 Health, and
											// at Stage 1 it lights with Tier 2.
											if (holder.Entity.Stage == 1 && (holder.Entity.Health < -3f || holder.Entity.Weight < 11f))
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart17(), StringTable.LampSpecial(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else if ((holder.Entity.Stage == 0 && holder.Entity.Health < -200f) || (holder.Entity.Stage == 1 && holder.Entity.Tier == 2))
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart17(), (!holder.Entity.IsDirty) ? StringTable.LampOnAlt() : StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart17(), (!holder.Entity.IsDirty) ? StringTable.LampOffAlt() : StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart18())
										{
											// Part 18 lights only at Tier 1.
											if (holder.Entity.Tier == 1)
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart18(), StringTable.LampOn(), true, holder.Entity.Category, holder.Entity.Index);
											}
											else
											{
												this.DrawShadedModel(sign.Placement, StringTable.LampPart18(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
											}
										}
										else if (lampPart == StringTable.LampPart19())
										{
											this.DrawShadedModel(sign.Placement, StringTable.LampPart19(), (!holder.Entity.IsDirty) ? StringTable.LampOffAlt() : StringTable.LampOff(), true, holder.Entity.Category, holder.Entity.Index);
										}
										else if (lampPart == StringTable.LampPart20())
										{
											this.DrawShadedModel(sign.Placement, StringTable.LampPart20(), StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
										}
										else if (lampPart == StringTable.LampPart21() || lampPart == StringTable.LampPart22() || lampPart == StringTable.LampPart23())
										{
											this.DrawShadedModel(sign.Placement, lampPart, StringTable.LampOff(), false, holder.Entity.Category, holder.Entity.Index);
										}
									}
								}
							}
						}
						// Each boundary marker of this entity lays a strip of repeated segments
						// between two bogies found by the SlotFilter predicates. When either bogie
						// is missing, the marker is skipped.
						for (ushort markerIndex = 0; markerIndex < this.boundaryMarkers.Count; markerIndex++)
						{
							if (this.boundaryMarkers[markerIndex].Id == holder.Entity.Kind)
							{
								SlotFilter slotFilter = new SlotFilter();
								slotFilter.Holder = holder;
								slotFilter.RangeKey = this.boundaryMarkers[markerIndex];
								startSignIndex = this.bogies.FindIndex(new Predicate<Sign>(slotFilter.MatchesPrimary));
								endSignIndex = this.bogies.FindIndex(new Predicate<Sign>(slotFilter.MatchesSecondary));
								if (startSignIndex < 0 || endSignIndex < 0)
								{
									continue;
								}
								// The strip starts behind the start bogie by its Height plus half
								// the marker Time (Height 3 and Time 20 give a Z of -13) and is
								// placed by that bogie.
								offset = new Vector3(0f, 0f, -this.bogies[startSignIndex].Height - slotFilter.RangeKey.Time / 2f);
								this.viewMatrix = Matrix.CreateTranslation(offset) * this.bogies[startSignIndex].Placement;
								this.projectionMatrix = default(Matrix);
								this.overlayMatrix = default(Matrix);
								// A marker whose Road differs from the Text48 sentinel gets one
								// extra segment to hold the Road model, so Limit 4 gives 5
								// segments.
								ushort segmentCount = slotFilter.RangeKey.Limit;
								if (slotFilter.RangeKey.Road != StringTable.Text48())
								{
									segmentCount += 1;
								}
								// Tilt per segment comes from the difference in Size.X between the
								// bogies, but only when it exceeds 0.3 either way. Values 10 and 8
								// over 5 segments give 0.4 degrees each; smaller differences leave
								// the strip untilted.
								float angleStep = this.bogies[startSignIndex].Size.X - this.bogies[endSignIndex].Size.X;
								float tiltStep = 0f;
								if (angleStep > 0.3f || angleStep < -0.3f)
								{
									tiltStep = angleStep / segmentCount;
								}
								// Turn per segment splits the AngleDifference of the Size.Y values
								// evenly. Each segment advances Time divided by the segment count,
								// so 20 over 5 gives 4.
								angleStep = this.AngleDifference(this.bogies[startSignIndex].Size.Y, this.bogies[endSignIndex].Size.Y, false) / segmentCount;
								offset.Z = slotFilter.RangeKey.Time / segmentCount;
								this.overlayMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(-tiltStep)) * Matrix.CreateRotationY(MathHelper.ToRadians(-angleStep)) * Matrix.CreateTranslation(offset);
								this.projectionMatrix = this.overlayMatrix;
								// projectionMatrix accumulates one step per segment, so segment k
								// is placed by k+1 steps composed onto viewMatrix, bending and
								// turning the strip progressively.
								for (ushort segment = 0; segment < segmentCount; segment += 1)
								{
									if (segment > 0)
									{
										this.projectionMatrix *= this.overlayMatrix;
									}
									// The segment at index Limit / 2 uses Road when Road is set;
									// integer division makes Limit 4 give index 2. Every other
									// segment uses Lane.
									this.DrawLitModel((segment != slotFilter.RangeKey.Limit / 2 || !(slotFilter.RangeKey.Road != StringTable.Text48())) ? slotFilter.RangeKey.Lane : slotFilter.RangeKey.Road, this.projectionMatrix * this.viewMatrix, slotFilter.Holder.Entity.Index);
								}
							}
						}
						// Vehicles of this entity animate their doors relative to the bogie chosen
						// by PrimaryFilter.MatchesPath. Without a match, nothing is drawn for that
						// vehicle.
						for (ushort vehicleIndex = 0; vehicleIndex < this.vehicles.Count; vehicleIndex++)
						{
							if (this.vehicles[vehicleIndex].Number == holder.Entity.Kind)
							{
								PrimaryFilter vehicleFilter = new PrimaryFilter();
								vehicleFilter.Holder = holder;
								vehicleFilter.Vehicle = this.vehicles[vehicleIndex];
								vehicleSignIndex = this.bogies.FindIndex(new Predicate<Sign>(vehicleFilter.MatchesPath));
								if (vehicleSignIndex > -1)
								{
									for (int partIndex = 0; partIndex < this.animatedMeshes.Count; partIndex++)
									{
										// Doors are Channel 1 parts that are not Muted, whose Rank
										// equals the vehicle LaneNumber and whose Key equals the
										// entity Kind.
										if (!this.animatedMeshes[partIndex].Muted && this.animatedMeshes[partIndex].Channel == 1 && this.animatedMeshes[partIndex].Rank == vehicleFilter.Vehicle.LaneNumber && this.animatedMeshes[partIndex].Key == vehicleFilter.Holder.Entity.Kind)
										{
											Crossing door = this.animatedMeshes[partIndex];
											// Priority 0 swings the door about Y by Distance times
											// Volume degrees, on a base turned by Reach and placed
											// at the vehicle Position on the bogie.
											if (vehicleFilter.Vehicle.Priority == 0)
											{
												Matrix doorBase = Matrix.CreateRotationY(MathHelper.ToRadians(vehicleFilter.Vehicle.Reach)) * Matrix.CreateTranslation(vehicleFilter.Vehicle.Position) * this.bogies[vehicleSignIndex].Placement;
												if (door.Group == -1)
												{
													Vector3 doorOffset = new Vector3(door.Offset2.X, 0f, door.Offset2.Y);
													door.Pose = Matrix.CreateRotationY(MathHelper.ToRadians(vehicleFilter.Vehicle.Distance * door.Volume)) * Matrix.CreateTranslation(doorOffset) * doorBase;
													this.DrawLitModel(door.Sound, door.Pose, vehicleFilter.Holder.Entity.Index);
												}
												else
												{
													Vector3 doorOffset = new Vector3(door.Offset2.X, 0f, door.Offset2.Y);
													door.Pose = Matrix.CreateRotationY(MathHelper.ToRadians(vehicleFilter.Vehicle.Distance * door.Volume)) * Matrix.CreateTranslation(doorOffset);
													// Child doors find their parent as in the wire pass,
													// except that this count also includes Muted
													// entries. The vehicle base is not applied here,
													// only the parent's Pose.
													int groupCounter = 0;
													for (int parentIndex = 0; parentIndex < this.animatedMeshes.Count; parentIndex++)
													{
														if (this.animatedMeshes[parentIndex].Channel == 1 && this.animatedMeshes[parentIndex].Rank == vehicleFilter.Vehicle.LaneNumber && vehicleFilter.Holder.Entity.Kind == this.animatedMeshes[parentIndex].Key)
														{
															if (groupCounter == door.Group)
															{
																door.Pose *= this.animatedMeshes[parentIndex].Pose;
																break;
															}
															groupCounter++;
														}
													}
													this.DrawLitModel(door.Sound, door.Pose, vehicleFilter.Holder.Entity.Index);
												}
											}
											else if (vehicleFilter.Vehicle.Priority == 1)
											{
												// Priority 1 slides the door mesh by mesh.
												// Brightness stays 1 unless the entity Index is at
												// least 0; in that case SampleSection at the mesh's
												// world position scales both diffuse and ambient
												// light.
												float brightness = 1f;
												foreach (ModelMesh doorMesh in this.loadedModels[door.Sound].Model.Meshes)
												{
													// Below Distance 2 the door only moves back along X
													// by Distance. At 2 or more, X stays at -2 and Z
													// carries the remainder, negated for the
													// MirroredDoorMesh, so Distance 3.5 gives Z 1.5 or
													// -1.5.
													if (vehicleFilter.Vehicle.Distance < 2f)
													{
														door.Pose = Matrix.CreateTranslation(new Vector3(-vehicleFilter.Vehicle.Distance, 0f, 0f));
													}
													else
													{
														door.Pose = Matrix.CreateTranslation(new Vector3(-2f, 0f, (!(doorMesh.Name == StringTable.MirroredDoorMesh())) ? (vehicleFilter.Vehicle.Distance - 2f) : (-vehicleFilter.Vehicle.Distance + 2f)));
													}
													Matrix doorWorld = this.loadedModels[door.Sound].bones[doorMesh.ParentBone.Index] * door.Pose * GeometryUtil.RotationYDegrees(vehicleFilter.Vehicle.Reach) * Matrix.CreateTranslation(vehicleFilter.Vehicle.Position) * this.bogies[vehicleSignIndex].Placement;
													if (vehicleFilter.Holder.Entity.Index > -1)
													{
														brightness = this.SampleSection(doorWorld.Translation, vehicleFilter.Holder.Entity.Index);
													}
													foreach (BasicEffect doorEffect in doorMesh.Effects)
													{
														doorEffect.FogEnabled = this.context.Light.jeMlha;
														doorEffect.FogColor = this.context.Light.mlhaBarva;
														doorEffect.FogStart = 100f;
														doorEffect.FogEnd = this.context.Light.mlhaKonec;
														doorEffect.LightingEnabled = true;
														doorEffect.DirectionalLight0.Enabled = true;
														doorEffect.DirectionalLight0.Direction = this.context.Light.smer;
														doorEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1 * brightness;
														doorEffect.AmbientLightColor = this.context.Light.barvaV1 * brightness;
														doorEffect.View = this.context.Camera.MaticeView();
														doorEffect.Projection = this.context.Camera.MaticeProjection();
														doorEffect.World = doorWorld;
													}
													doorMesh.Draw();
												}
											}
											// Stored back so child doors read the updated Pose.
											// For sliding doors, that Pose is the last mesh's
											// translation.
											this.animatedMeshes[partIndex] = door;
										}
									}
								}
							}
						}
					}
				}
			}
			// Crossings within dohledovaVzdalenost of the camera are tested against a bounding
			// sphere before drawing.
			for (ushort crossingIndex = 0; crossingIndex < this.crossings.Count; crossingIndex++)
			{
				if (Vector3.Distance(this.crossings[crossingIndex].Anchor, this.context.Camera.PoziceKamery()) < this.context.Camera.dohledovaVzdalenost)
				{
					// The shared worldBounds is centred 109 above the anchor with radius 109, so
					// it spans from the anchor up to 218 above it.
					this.worldBounds.Center = this.crossings[crossingIndex].Anchor;
					this.worldBounds.Center.Y += 109f;
					this.worldBounds.Radius = 109f;
					if (this.context.Camera.JeKolizeFrustum(this.worldBounds, 0))
					{
						Trigger barrier = this.crossings[crossingIndex];
						// Here projectionMatrix holds the barrier placement, turned by Range and
						// put at Anchor, which the mesh cases below build on.
						this.projectionMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(barrier.Range)) * Matrix.CreateTranslation(barrier.Anchor);
						// Each mesh draws with overlayMatrix, which only named meshes overwrite. A
						// mesh matching no name reuses the matrix left by the previous mesh or an
						// earlier pass, so mesh order within the model matters.
						foreach (ModelMesh barrierMesh in this.loadedModels[barrier.EventName].Model.Meshes)
						{
							if (barrier.EventName == StringTable.BarrierModel1())
							{
								if (barrierMesh.Name == StringTable.BarrierArmLeftMesh())
								{
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(barrier.Spread)) * this.loadedModels[barrier.EventName].bones[barrierMesh.ParentBone.Index] * this.projectionMatrix;
								}
								else if (barrierMesh.Name == StringTable.BarrierTipLeftMesh())
								{
									// Tip meshes read the overlayMatrix.Translation set by their
									// arm mesh, so each arm must come before its tip in Meshes.
									// The tip sits 31.48 out along the arm's heading.
									Vector3 tipPosition = this.OffsetByHeading(this.overlayMatrix.Translation, 90f + barrier.Spread + barrier.Range, 31.48f);
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(barrier.Range - barrier.Spread + 90f)) * Matrix.CreateTranslation(tipPosition);
								}
								else if (barrierMesh.Name == StringTable.BarrierArmRightMesh())
								{
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(-barrier.Spread)) * this.loadedModels[barrier.EventName].bones[barrierMesh.ParentBone.Index] * this.projectionMatrix;
								}
								else if (barrierMesh.Name == StringTable.BarrierTipRightMesh())
								{
									Vector3 tipPosition2 = this.OffsetByHeading(this.overlayMatrix.Translation, -90f - barrier.Spread + barrier.Range, 31.48f);
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(barrier.Range + barrier.Spread + 90f)) * Matrix.CreateTranslation(tipPosition2);
								}
							}
							if (barrier.EventName == StringTable.BarrierModel2())
							{
								if (barrierMesh.Name == StringTable.GateLeftMesh())
								{
									// The left gate lags by 15 degrees, and both gates are clamped
									// to 0 to 91. Spread 50 gives 35 and -50; Spread 10 gives 0
									// and -10.
									float gateAngle = barrier.Spread - 15f;
									gateAngle = MathHelper.Clamp(gateAngle, 0f, 91f);
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(gateAngle)) * this.loadedModels[barrier.EventName].bones[barrierMesh.ParentBone.Index] * this.projectionMatrix;
								}
								else if (barrierMesh.Name == StringTable.Text182())
								{
									float gateAngle2 = barrier.Spread;
									gateAngle2 = MathHelper.Clamp(gateAngle2, 0f, 91f);
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(-gateAngle2)) * this.loadedModels[barrier.EventName].bones[barrierMesh.ParentBone.Index] * this.projectionMatrix;
								}
							}
							// BarrierModel3 follows the same gate rules as BarrierModel2.
							if (barrier.EventName == StringTable.BarrierModel3())
							{
								if (barrierMesh.Name == StringTable.GateLeftMesh())
								{
									float gateAngle3 = barrier.Spread - 15f;
									gateAngle3 = MathHelper.Clamp(gateAngle3, 0f, 91f);
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(gateAngle3)) * this.loadedModels[barrier.EventName].bones[barrierMesh.ParentBone.Index] * this.projectionMatrix;
								}
								else if (barrierMesh.Name == StringTable.Text182())
								{
									float gateAngle4 = barrier.Spread;
									gateAngle4 = MathHelper.Clamp(gateAngle4, 0f, 91f);
									this.overlayMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(-gateAngle4)) * this.loadedModels[barrier.EventName].bones[barrierMesh.ParentBone.Index] * this.projectionMatrix;
								}
							}
							foreach (BasicEffect barrierEffect in barrierMesh.Effects)
							{
								barrierEffect.FogEnabled = this.context.Light.jeMlha;
								barrierEffect.FogColor = this.context.Light.mlhaBarva;
								barrierEffect.FogStart = 100f;
								barrierEffect.FogEnd = this.context.Light.mlhaKonec;
								barrierEffect.LightingEnabled = true;
								barrierEffect.DirectionalLight0.Enabled = true;
								barrierEffect.DirectionalLight0.Direction = this.context.Light.smer;
								barrierEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
								barrierEffect.AmbientLightColor = this.context.Light.barvaV1;
								barrierEffect.View = this.context.Camera.MaticeView();
								barrierEffect.Projection = this.context.Camera.MaticeProjection();
								barrierEffect.World = this.overlayMatrix;
							}
							barrierMesh.Draw();
						}
					}
				}
			}
			// The central model draws only when cameraBounds passes the frustum test, and each of
			// its meshes picks its texture and world by name.
			if (this.context.Camera.JeKolizeFrustum(this.cameraBounds, 0))
			{
				bool lightingEnabled = false;
				// Leaving centralTexture at the Text48 sentinel keeps the effect's current
				// texture. Only the first three named meshes swap in CentralModel plus their
				// defaultStates entry.
				string centralTexture = StringTable.Text48();
				Matrix centralWorld = this.rootTransform;
				// A mesh matching no name keeps centralWorld from the previous mesh, or
				// rootTransform alone when it comes first.
				foreach (ModelMesh centralMesh in this.loadedModels[StringTable.CentralModel()].Model.Meshes)
				{
					lightingEnabled = true;
					centralTexture = StringTable.Text48();
					if (centralMesh.Name == StringTable.CentralMesh1())
					{
						lightingEnabled = true;
						centralTexture = StringTable.CentralModel() + this.defaultStates[0];
						centralWorld = this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh2())
					{
						lightingEnabled = true;
						centralTexture = StringTable.CentralModel() + this.defaultStates[1];
						centralWorld = this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh3())
					{
						lightingEnabled = true;
						centralTexture = StringTable.CentralModel() + this.defaultStates[2];
						centralWorld = this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh4())
					{
						// Meshes 4 and 5 slide by rise in opposite headings, 0 and 180.
						centralWorld = Matrix.CreateTranslation(this.OffsetByHeading(Vector3.Zero, 0f, this.rise)) * this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh5())
					{
						centralWorld = Matrix.CreateTranslation(this.OffsetByHeading(Vector3.Zero, 180f, this.rise)) * this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh6())
					{
						// Meshes 6 and 7 scale X and Z by climbSpeed / 100 + 1 (50 gives 1.5),
						// turn by brakeForce in opposite senses and slide by rise / 1.95.
						centralWorld = Matrix.CreateScale(this.climbSpeed / 100f + 1f, 1f, this.climbSpeed / 100f + 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(-this.brakeForce)) * Matrix.CreateTranslation(this.OffsetByHeading(Vector3.Zero, 0f, this.rise / 1.95f)) * this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh7())
					{
						centralWorld = Matrix.CreateScale(this.climbSpeed / 100f + 1f, 1f, this.climbSpeed / 100f + 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(this.brakeForce)) * Matrix.CreateTranslation(this.OffsetByHeading(Vector3.Zero, 180f, this.rise / 1.95f)) * this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh8())
					{
						// Meshes 8 and 9 scale the same way by offsetX and turn by sweepAngle in
						// opposite senses, with no slide.
						centralWorld = Matrix.CreateScale(this.offsetX / 100f + 1f, 1f, this.offsetX / 100f + 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(-this.sweepAngle)) * this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					else if (centralMesh.Name == StringTable.CentralMesh9())
					{
						centralWorld = Matrix.CreateScale(this.offsetX / 100f + 1f, 1f, this.offsetX / 100f + 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(this.sweepAngle)) * this.loadedModels[StringTable.CentralModel()].bones[centralMesh.ParentBone.Index] * this.rootTransform;
					}
					foreach (BasicEffect centralEffect in centralMesh.Effects)
					{
						centralEffect.LightingEnabled = lightingEnabled;
						centralEffect.FogEnabled = this.context.Light.jeMlha;
						centralEffect.FogColor = this.context.Light.mlhaBarva;
						centralEffect.FogStart = 100f;
						centralEffect.FogEnd = this.context.Light.mlhaKonec;
						if (lightingEnabled)
						{
							centralEffect.DirectionalLight0.Enabled = true;
							centralEffect.DirectionalLight0.Direction = this.context.Light.smer;
							centralEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
							centralEffect.AmbientLightColor = this.context.Light.barvaV1;
						}
						if (centralTexture != StringTable.Text48())
						{
							centralEffect.Texture = this.textures[centralTexture];
						}
						centralEffect.View = this.context.Camera.MaticeView();
						centralEffect.Projection = this.context.Camera.MaticeProjection();
						centralEffect.World = centralWorld;
					}
					centralMesh.Draw();
				}
			}
			textureKey = StringTable.Text48();
			// Control links draw when within dohledovaVzdalenost plus 4000 of the camera. Level 0
			// links also draw their Root and their Transforms set.
			for (ushort linkIndex = 0; linkIndex < this.controlLinks.Count; linkIndex++)
			{
				if (Vector3.Distance(this.controlLinks[linkIndex].Center, this.context.Camera.PoziceKamery()) < this.context.Camera.dohledovaVzdalenost + 4000f)
				{
					if (this.controlLinks[linkIndex].Level == 0 && this.context.Camera.JeKolizeFrustum(this.controlLinks[linkIndex].Bounds, 2))
					{
						this.DrawModel(this.controlLinks[linkIndex].Root, StringTable.LinkRootShader(), this.controlLinks[linkIndex].Title);
					}
					// Alternates.Length drives this loop. MeshBounds, AbsoluteTransforms and
					// Notes, and for Level 0 also PartBounds, Transforms and Labels, need at least
					// that many entries.
					for (int alternateIndex = 0; alternateIndex < this.controlLinks[linkIndex].Alternates.Length; alternateIndex++)
					{
						if (this.context.Camera.JeKolizeFrustum(this.controlLinks[linkIndex].MeshBounds[alternateIndex], 2))
						{
							this.DrawModel(this.controlLinks[linkIndex].AbsoluteTransforms[alternateIndex], StringTable.LinkPartShader(), this.controlLinks[linkIndex].Notes[alternateIndex]);
						}
						if (this.controlLinks[linkIndex].Level == 0 && this.context.Camera.JeKolizeFrustum(this.controlLinks[linkIndex].PartBounds[alternateIndex], 2))
						{
							this.DrawModel(this.controlLinks[linkIndex].Transforms[alternateIndex], StringTable.LinkPartShader(), this.controlLinks[linkIndex].Labels[alternateIndex]);
						}
					}
				}
			}
			// Platforms draw their model when CastsShadow is set and they are in view. The two
			// moving meshes get LocalMatrix applied before their bone.
			for (ushort platformIndex = 0; platformIndex < this.platforms.Count; platformIndex++)
			{
				if (this.platforms[platformIndex].CastsShadow && this.context.Camera.JeKolizeFrustum(this.platforms[platformIndex].LocalBounds, 0))
				{
					foreach (ModelMesh platformMesh in this.loadedModels[this.platforms[platformIndex].Name].Model.Meshes)
					{
						foreach (BasicEffect platformEffect in platformMesh.Effects)
						{
							platformEffect.FogEnabled = this.context.Light.jeMlha;
							platformEffect.FogColor = this.context.Light.mlhaBarva;
							platformEffect.FogStart = 100f;
							platformEffect.FogEnd = this.context.Light.mlhaKonec;
							platformEffect.LightingEnabled = true;
							platformEffect.DirectionalLight0.Enabled = true;
							platformEffect.DirectionalLight0.Direction = this.context.Light.smer;
							platformEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
							platformEffect.AmbientLightColor = this.context.Light.barvaV1;
							platformEffect.View = this.context.Camera.MaticeView();
							platformEffect.Projection = this.context.Camera.MaticeProjection();
							if (platformMesh.Name == StringTable.PlatformMovingMesh1() || platformMesh.Name == StringTable.PlatformMovingMesh2())
							{
								platformEffect.World = this.platforms[platformIndex].LocalMatrix * this.loadedModels[this.platforms[platformIndex].Name].bones[platformMesh.ParentBone.Index] * this.platforms[platformIndex].ViewMatrix;
							}
							else
							{
								platformEffect.World = this.loadedModels[this.platforms[platformIndex].Name].bones[platformMesh.ParentBone.Index] * this.platforms[platformIndex].ViewMatrix;
							}
						}
						platformMesh.Draw();
					}
				}
				// IsCulled platforms also draw a display model chosen by Level; Level 2, for
				// example, loads DisplayModelPrefix plus "2". Its screen mesh is drawn unlit with
				// the status texture.
				if (this.platforms[platformIndex].IsCulled)
				{
					bool drawMesh = false;
					if (this.context.Camera.JeKolizeFrustum(this.platforms[platformIndex].WorldBounds, 1))
					{
						// The screen texture key joins DisplayTexturePrefix, the Level and the
						// label from ChooseStatusLabel, which receives Level twice.
						textureKey = StringTable.DisplayTexturePrefix() + this.platforms[platformIndex].Level.ToString() + this.ChooseStatusLabel(this.platforms[platformIndex].Name, this.platforms[platformIndex].IsVisible, this.platforms[platformIndex].Level, this.platforms[platformIndex].Level);
						foreach (ModelMesh displayMesh in this.loadedModels[StringTable.DisplayModelPrefix() + this.platforms[platformIndex].Level.ToString()].Model.Meshes)
						{
							drawMesh = true;
							foreach (BasicEffect displayEffect in displayMesh.Effects)
							{
								displayEffect.FogEnabled = this.context.Light.jeMlha;
								displayEffect.FogColor = this.context.Light.mlhaBarva;
								displayEffect.FogStart = 100f;
								displayEffect.FogEnd = this.context.Light.mlhaKonec;
								if (displayMesh.Name == StringTable.DisplayScreenMesh())
								{
									displayEffect.LightingEnabled = false;
									displayEffect.DirectionalLight0.Enabled = false;
									displayEffect.Texture = this.textures[textureKey];
								}
								else
								{
									displayEffect.LightingEnabled = true;
									displayEffect.DirectionalLight0.Enabled = true;
									displayEffect.DirectionalLight0.Direction = this.context.Light.smer;
									displayEffect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
									displayEffect.AmbientLightColor = this.context.Light.barvaV1;
								}
								displayEffect.View = this.context.Camera.MaticeView();
								displayEffect.Projection = this.context.Camera.MaticeProjection();
								displayEffect.World = this.loadedModels[StringTable.DisplayModelPrefix() + this.platforms[platformIndex].Level.ToString()].bones[displayMesh.ParentBone.Index] * this.platforms[platformIndex].WorldMatrix;
							}
							if (displayMesh.Name == StringTable.DisplayScreenMesh() && !this.platforms[platformIndex].IsCulled && this.platforms[platformIndex].Level == 1)
							{
								drawMesh = false;
							}
							if (drawMesh)
							{
								displayMesh.Draw();
							}
						}
					}
				}
			}
		}
	}
}
