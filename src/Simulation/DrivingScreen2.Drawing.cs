/*
 * Renders the vehicle scene through several public methods that all read the same instance state:
 * bones[0] and bones[1] as the two base world matrices, context.Camera for view and projection,
 * context.Light for fog and lighting, and the modelCache, boneCache and textureCache dictionaries
 * keyed by model name. SetVisible draws the bodies, attached parts, sliders, triggers, actor
 * meshes with a computed link between an anchor and a contact point, and finally pickup models.
 * Reset copies simulation flags into cameraRig.MeshStates by frame code, then draws the rig, parts
 * and glows. UpdateGauges sets per-gauge layer codes, Start draws a two-point colored line, and
 * Stop2 reapplies lighting to loaded checkpoint models. SetVisible writes scratchTransform,
 * cameraPosition and cabPivot as working values, so after a call they hold its last intermediate
 * results.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Simulation2;
using Scenery;

namespace Simulation
{

    /// <summary>
    /// Trida vykreslujici celou 3D scenu
    /// </summary>
    partial class DrivingScreen2 : IGameScreen
    {
        #region //procedury a funkce

		//nova vykreslovaci procedura
		public void SetVisible(bool cubemap)
		{
			// When cubemap is true this whole block is skipped, and only the pickup pass at the
			// end of the method runs.
			if (!cubemap)
			{
				// The second conjunct requires isLoading, so the first one then reduces to the cab
				// camera type. The flag is therefore false only when isLoading is true, the camera
				// is Kabina and neither mirror view is active; for example, a loading cab view
				// with no mirror turned on skips the block unless pohledSberace is set.
				bool zkusitRenderSberace = !((this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || !this.cameraRig.isLoading) &&
					(this.cameraRig.isLoading && !this.context.Camera.pohledLeveZrcatko && !this.context.Camera.pohledPraveZrcatko));
				if (zkusitRenderSberace || this.context.Camera.pohledSberace)
				{
					// The first body is always drawn at bones[0]; only the model name differs
					// between started mirror mode and every other case.
					if (this.context.Camera.rezimZrcatka && this.isStarted)
						this.DrawModel(this.bones[0], StringTable.aGX());
					else
						this.DrawModel(this.bones[0], StringTable.aGW());

					// The second body and the repeated checkpoint models are drawn only while
					// couplingAttached is set, and they use bones[1] and boneTransforms.
					if (this.couplingAttached)
					{
                        // Runs laneWidths[1] + 1 times, reading boneTransforms[0] through
                        // boneTransforms[laneWidths[1]], so boneTransforms must hold at least that
                        // many matrices. For example, laneWidths[1] = 5 gives six draws.
                        for (ushort i = 0; i < laneWidths[1] + 1; i++)
                        {
                            ushort model = 5;
                            // The middle index is truncated: with laneWidths[1] = 5 the loop
                            // covers i = 0..5 and model 6 replaces model 5 at i = 2, but only when
                            // hasCenterMarker is set.
                            if (this.hasCenterMarker && i == (int)(laneWidths[1] / 2))
                            {
                                model = 6;
                            }
                            this.checkpoints[model].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.boneTransforms[i]);
                        }

						if (this.context.Camera.rezimZrcatka && this.isStarted)
							this.DrawModel(this.bones[1], StringTable.aGY());
						else
							this.DrawModel(this.bones[1], StringTable.agA());
					}

					// Each light part can be drawn twice. Camera index 0 draws both matrices,
					// index 1 draws only SecondaryMatrix, index 2 draws only PrimaryMatrix, and
					// index 3 or higher draws neither.
					for (ushort j = 0; j < this.lightParts.Length; j++)
					{
						if (this.context.Camera.indexAktivniKamery == 0 || this.context.Camera.indexAktivniKamery == 2)
							this.checkpoints[this.lightParts[j].SegmentIndex].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.lightParts[j].PrimaryMatrix);

						if (this.context.Camera.indexAktivniKamery <= 1)
							this.checkpoints[this.lightParts[j].SegmentIndex].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.lightParts[j].SecondaryMatrix);
					}

					// Passing false here is the only difference from the DrawParts call in Reset,
					// which passes true.
					this.actorController.DrawParts(this.bones, this.defaultFolder, false);

					//pokud se nejedna o zrcatko
					if (!this.context.Camera.rezimZrcatka)
					{
						// Both models are skipped until loaded; their local transforms are
						// multiplied by bones[0], so they move with the first body.
						if (this.checkpoints[2].IsLoaded)
							this.checkpoints[2].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.markerTransform * this.bones[0]);

						if (this.checkpoints[3].IsLoaded)
							this.checkpoints[3].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.cameraView * this.bones[0]);

						// Texture choice: a MaterialId from 80 to 120 inclusive with a nonzero
						// difficultyLevel uses the shared colorIndex textures, 100–120 from
						// alternateTextures and 80–99 from wallTextures. Any other case uses
						// carTextures[i], so carTextures must have an entry for each binding.
						// Example: MaterialId 105 gives alternateTextures[colorIndex] at
						// difficulty 1 but carTextures[i] at difficulty 0.
						for (int i = 0; i < this.boneBindings.Count; i++)
						{
							PlacedModel objekt = this.boneBindings[i];
							Texture2D textura;
							if (!(objekt.MaterialId <= 120 && objekt.MaterialId >= 80) || this.difficultyLevel == 0)
								textura = this.carTextures[i];
							else if (objekt.MaterialId >= 100)
								textura = this.alternateTextures[this.colorIndex];
							else
								textura = this.wallTextures[this.colorIndex];

							// The same carModel is redrawn once per binding, and its effects are
							// rewritten before each draw, so every binding gets its own texture
							// and world. Lighting is turned off, so the texture appears unshaded.
							foreach (ModelMesh mesh in this.carModel.Meshes)
							{
								foreach (BasicEffect efekt in mesh.Effects)
								{
									efekt.Texture = textura;
									efekt.View = this.context.Camera.MaticeView();
									efekt.Projection = this.context.Camera.MaticeProjection();
									efekt.LightingEnabled = false;
									efekt.DirectionalLight0.Enabled = false;

									// Group 0 attaches the binding to the first body; any other
									// group value attaches it to bones[1], even when no coupling
									// is attached.
									if (objekt.Group == 0)
										efekt.World = objekt.World * this.bones[0];
									else
										efekt.World = objekt.World * this.bones[1];
								}

								mesh.Draw();
							}
						}

						// The condition reduces to "cab camera or not dragging", so this model is
						// hidden only while dragging outside the cab view. Reset draws the same
						// model again with the cab view matrices.
						if (this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || this.context.Camera.typ != JalnoNex.Kamera.CameraType.Kabina && !this.cameraRig.IsDragging)
						{
							this.checkpoints[8].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.cameraOffset * this.carTransform * this.bones[0]);
						}
					}
				}

				// The renderer receives a key built by joining musicName, the StringTable text and
				// effectName, plus the cab pose and the second axle offset.
				if (this.isCustomized)
					this.meshRenderer.UpdateAndDraw(this.musicName + StringTable.Text249() + this.effectName, this.currentRoute, this.cabPosition, this.axleOffsets[1], this.ambientVolume, this.cabRotation);

				if (!this.context.Camera.rezimZrcatka)
				{
					// The condition reduces to "not dragging or cab camera", the same rule used
					// for checkpoints[8] above.
					if (!this.cameraRig.IsDragging || this.cameraRig.IsDragging && this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina)
					{
						Matrix terenMat;
						for (int i = 0; i < this.cameraRig.Sliders.Count; i++)
						{
							// Each slider is turned about Y by its Scale value in degrees, then
							// placed by its Transform on the first body. The same terenMat is used
							// both for the bounds and for the world matrix below.
							terenMat = GeometryUtil.RotationYDegrees(this.cameraRig.Sliders[i].Scale) * this.cameraRig.Sliders[i].Transform * this.bones[0];

							// Only the mesh whose Name equals the slider's Tag recomputes Bounds
							// from its absolute bone transform. If no mesh matches, Bounds keeps
							// its earlier value.
							foreach (ModelMesh mesh in this.modelCache[this.cameraRig.Sliders[i].Name].Meshes)
							{
								if (mesh.Name == this.cameraRig.Sliders[i].Tag)
									this.cameraRig.Sliders[i].Bounds = JalnoNex.Mesh3D.VytvoritBoundingBox(mesh, this.boneCache[this.cameraRig.Sliders[i].Name][mesh.ParentBone.Index], terenMat);
							}

							// Visible stores the frustum test against the bounds just computed, or
							// against the retained bounds when no mesh matched.
							this.cameraRig.Sliders[i].Visible = this.context.Camera.JeKolizeFrustum(this.cameraRig.Sliders[i].Bounds);

							foreach (ModelMesh mesh in this.modelCache[this.cameraRig.Sliders[i].Name].Meshes)
							{
								foreach (BasicEffect efekt in mesh.Effects)
								{
									//nastaveni mlhy
									efekt.FogEnabled = this.context.Light.jeMlha;
									efekt.FogColor = this.context.Light.mlhaBarva;
									// The fog start is fixed at 100 units while the end comes from
									// the light settings, so fog depth changes only through
									// mlhaKonec.
									efekt.FogStart = 100;
									efekt.FogEnd = this.context.Light.mlhaKonec;

									//osvetleni
									efekt.LightingEnabled = true;
									efekt.DirectionalLight0.Enabled = true;
									efekt.DirectionalLight0.Direction = this.context.Light.smer;
									efekt.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
									efekt.AmbientLightColor = this.context.Light.barvaV1;

									efekt.View = this.context.Camera.MaticeView();
									efekt.Projection = this.context.Camera.MaticeProjection();
									// The mesh's own bone is applied before the slider placement,
									// so mesh-local offsets are rotated with the slider.
									efekt.World = this.boneCache[this.cameraRig.Sliders[i].Name][mesh.ParentBone.Index] * terenMat;

									// Only the tagged mesh gets a texture here; other meshes keep
									// whatever texture their effect already has. In the cab view,
									// on layer 0 and with a positive mirror frame count, the
									// slider's own Texture is used and lighting is switched back
									// off after the lit setup above. Otherwise the texture comes
									// from textureCache by Path.
									if (mesh.Name == this.cameraRig.Sliders[i].Tag)
									{
										if (this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && this.cameraRig.Sliders[i].Layer == 0 && this.context.Camera.pocetSnimkuGenerovaniZrcatka > 0)
										{
											efekt.Texture = this.cameraRig.Sliders[i].Texture;
											efekt.LightingEnabled = false;
											efekt.DirectionalLight0.Enabled = false;
										}
										else
											efekt.Texture = this.textureCache[this.cameraRig.Sliders[i].Path];
									}
								}
								mesh.Draw();
							}
						}
					}

					// Triggers are drawn in every non-mirror frame, even while dragging. Each mesh
					// world is its bone transform, then the trigger's Bind, then the first body.
					for (int i = 0; i < this.cameraRig.Triggers.Count; i++)
					{
						foreach (ModelMesh mesh in this.modelCache[this.cameraRig.Triggers[i].BoneName].Meshes)
						{
							foreach (BasicEffect efekt in mesh.Effects)
							{
								//nastaveni mlhy
								efekt.FogEnabled = this.context.Light.jeMlha;
								efekt.FogColor = this.context.Light.mlhaBarva;
								efekt.FogStart = 100;
								efekt.FogEnd = this.context.Light.mlhaKonec;

								//osvetleni
								efekt.LightingEnabled = true;
								efekt.DirectionalLight0.Enabled = true;
								efekt.DirectionalLight0.Direction = this.context.Light.smer;
								efekt.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
								efekt.AmbientLightColor = this.context.Light.barvaV1;

								efekt.View = this.context.Camera.MaticeView();
								efekt.Projection = this.context.Camera.MaticeProjection();
								efekt.World = this.boneCache[this.cameraRig.Triggers[i].BoneName][mesh.ParentBone.Index] *
									this.cameraRig.Triggers[i].Bind * this.bones[0];
							}

							mesh.Draw();
						}
					}
				}

				// Outside mirror mode, actors are drawn and their link geometry is recomputed and
				// stored. In mirror mode, the else branch below only draws static meshes and
				// changes no actor fields.
				if (!this.context.Camera.rezimZrcatka)
				{
					bool cubemapnout = false;

					for (int i = 0; i < this.actorDefinitions.Count; i++)
					{
						// akt is a working copy; every field changed below is stored back with
						// actorDefinitions[i] = akt after the link step, so the next frame reads
						// the updated values.
						var akt = this.actorDefinitions[i];

						// Reset for each actor, so one actor's link mode never carries over to the
						// next.
						cubemapnout = false; //vychozi hodnota

						foreach (ModelMesh mesh in this.modelCache[akt.Name].Meshes)
						{
							// For meshes with either of these two names, IsVisible picks the
							// source. When it is set, the stored Scale position is used with a Y
							// turn of Near degrees. When it is clear, the position comes from the
							// bone and TextureOffset angles and is written into Scale, so Scale
							// follows the placed mesh until IsVisible is set.
							if (mesh.Name == StringTable.ajG() || mesh.Name == StringTable.ajg())
							{
								if (akt.IsVisible)
								{
									this.scratchTransform = GeometryUtil.RotationYDegrees(akt.Near) * Matrix.CreateTranslation(akt.Scale);
								}
								else
								{
									this.scratchTransform = this.boneCache[akt.Name][mesh.ParentBone.Index] *
										GeometryUtil.RotationXDegrees(akt.TextureOffset.X) * GeometryUtil.RotationYDegrees(akt.TextureOffset.Y - 180) * Matrix.CreateTranslation(akt.Rotation);
									akt.Scale = this.scratchTransform.Translation;
								}
							}
							else
							{
								// Every other mesh is placed from its bone, an X turn of
								// TextureOffset.X, a Y turn of TextureOffset.Y minus 180 and a
								// translation to Rotation.
								this.scratchTransform = this.boneCache[akt.Name][mesh.ParentBone.Index] *
									GeometryUtil.RotationXDegrees(akt.TextureOffset.X) * GeometryUtil.RotationYDegrees(akt.TextureOffset.Y - 180) * Matrix.CreateTranslation(akt.Rotation);
							}

							// Meshes with these names are never drawn. Their placed position
							// becomes akt.Velocity, the far end point used by the link calculation
							// after this mesh loop.
							if (mesh.Name == StringTable.ajH() || mesh.Name == StringTable.ajh())
							{
								akt.Velocity = this.scratchTransform.Translation;
							}
							else
							{
								// The condition reduces to "pohledSberace, or not the cab camera,
								// or either mirror view". The same test gates the link block
								// below.
								if (!(!this.context.Camera.pohledSberace && this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && !this.context.Camera.pohledLeveZrcatko) || this.context.Camera.pohledPraveZrcatko)
								{
									foreach (BasicEffect efekt in mesh.Effects)
									{
										//nastaveni mlhy
										efekt.FogEnabled = this.context.Light.jeMlha;
										efekt.FogColor = this.context.Light.mlhaBarva;
										efekt.FogStart = 100;
										efekt.FogEnd = this.context.Light.mlhaKonec;

										//osvetleni
										efekt.LightingEnabled = true;
										efekt.DirectionalLight0.Enabled = true;
										efekt.DirectionalLight0.Direction = this.context.Light.smer;
										efekt.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
										efekt.AmbientLightColor = this.context.Light.barvaV1;

										efekt.View = this.context.Camera.MaticeView();
										efekt.Projection = this.context.Camera.MaticeProjection();
										efekt.World = this.scratchTransform;
									}

									mesh.Draw();
								}
							}
						}

						if (!(!this.context.Camera.pohledSberace && this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && !this.context.Camera.pohledLeveZrcatko) || this.context.Camera.pohledPraveZrcatko)
						{
							// cabPivot is the Eye offset carried by the second body while coupled
							// and by the first body otherwise.
							this.scratchTransform = Matrix.CreateTranslation(akt.Eye) * (this.couplingAttached ? this.bones[1] : this.bones[0]);
							this.cabPivot = this.scratchTransform.Translation;

							// cameraPosition starts from Up with its X replaced by Eye.X and is
							// placed on the same body as cabPivot.
							this.cameraPosition = akt.Up;
							this.cameraPosition.X = akt.Eye.X;
							this.scratchTransform = Matrix.CreateTranslation(this.cameraPosition) * (this.couplingAttached ? this.bones[1] : this.bones[0]);
							this.cameraPosition = this.scratchTransform.Translation;

							// moveref is Vector3.Forward rotated by the orientation from cabPivot
							// toward Velocity. The trial point lies along -moveref at 0.9 times
							// the pivot-to-cameraPosition distance; for example, a distance of 50
							// puts it 45 units from the pivot.
							Quaternion OVN = GeometryUtil.QuaternionFromDirection(this.cabPivot, akt.Velocity);
							this.scratchTransform = Matrix.CreateFromQuaternion(OVN);
							Vector3 moveref = Vector3.Transform(Vector3.Forward, this.scratchTransform);
							float posDelka = Vector3.Distance(this.cabPivot, this.cameraPosition) * 0.90f;
							Vector3 posNovVektorOmega = this.cabPivot + moveref * -posDelka;

							// Each step moves the point 0.5 along whichever sign of moveref raises
							// Y, so Y grows by 0.5·|moveref.Y| per step. For example, with
							// moveref.Y = -0.2 a gap of 1 unit below cameraPosition.Y takes 10
							// steps.
							while (posNovVektorOmega.Y < this.cameraPosition.Y)
							{
								if (moveref.Y < 0)
									posNovVektorOmega += moveref * -0.5f;
								else
									posNovVektorOmega += moveref * 0.5f;
							}

							// The bearing to the trial point is compared with the body heading,
							// which is cabRotation.Y minus couplerOffset.Y while coupled.
							float uhel1 = GeometryUtil.ComputeBearing(this.cameraPosition, posNovVektorOmega);
							float uhel2 = GeometryUtil.WrapAngleDifference(this.couplingAttached ? this.cabRotation.Y - this.couplerOffset.Y : this.cabRotation.Y, uhel1, true);

							// A difference above 90 switches this actor to link mode: the link is
							// anchored at cabPivot, and Normal, Forward and cameraPosition all
							// jump to the trial point.
							if (uhel2 > 90)
							{
								cubemapnout = true;

								akt.Normal = posNovVektorOmega;
								this.cameraPosition = posNovVektorOmega;
								akt.Forward = this.cameraPosition;
							}
							else
							{
								// Forward holds the anchor from the previous frame, so Normal is
								// shifted by the anchor's movement. For example, with Forward at
								// (10,0,0) and cameraPosition at (12,0,0), Normal moves +2 in X.
								akt.Normal -= akt.Forward - this.cameraPosition;
								akt.Forward = this.cameraPosition;

								posDelka = Vector3.Distance(posNovVektorOmega, akt.Normal);
								uhel1 = GeometryUtil.ComputeBearing(akt.Normal, posNovVektorOmega);

								uhel2 = GeometryUtil.WrapAngleDifference(this.couplingAttached ? this.cabRotation.Y - this.couplerOffset.Y : this.cabRotation.Y, uhel1, false);

								// The wrapped angle is scaled by distance over 120; for example,
								// 30 at a distance of 60 becomes 15.
								uhel2 *= posDelka / 120;

								this.cameraPosition = akt.Up;
								this.scratchTransform = Matrix.CreateTranslation(this.cameraPosition) * (this.couplingAttached ? this.bones[1] : this.bones[0]);
								this.cameraPosition = this.scratchTransform.Translation;

								// a1 is the distance from Normal to Up placed on the body, and a2
								// is the distance to the point with Up's X mirrored. They give the
								// two side limits for the sideways offset.
								float a1 = Vector3.Distance(akt.Normal, this.cameraPosition);

								this.cameraPosition = akt.Up;
								this.cameraPosition.X = -akt.Up.X;
								this.scratchTransform = Matrix.CreateTranslation(this.cameraPosition) * (this.couplingAttached ? this.bones[1] : this.bones[0]);
								this.cameraPosition = this.scratchTransform.Translation;

								float a2 = Vector3.Distance(akt.Normal, this.cameraPosition);
								// For example, an offset of 15 with a1 = 10 is clamped to 10;
								// negative offsets are limited by a2.
								uhel2 = MathHelper.Clamp(uhel2, -a2, a1);

								this.cameraPosition = akt.Normal;
								// The new anchor is Normal moved uhel2 units along the heading
								// minus 90 degrees, which is sideways to the body.
								this.cameraPosition = GeometryUtil.MoveAlongHeading(this.cameraPosition, (this.couplingAttached ? this.cabRotation.Y - this.couplerOffset.Y : this.cabRotation.Y) - 90, uhel2);
							}

							// The link length is the anchor-to-Velocity distance shortened by a
							// fixed 6.69 units; the second segment further down is not shortened.
							float delka = Vector3.Distance(cubemapnout ? this.cabPivot : this.cameraPosition, akt.Velocity) - 6.69f;
							OVN = GeometryUtil.QuaternionFromDirection(cubemapnout ? this.cabPivot : this.cameraPosition, akt.Velocity);
							this.scratchTransform = Matrix.CreateFromQuaternion(OVN) *
								Matrix.CreateTranslation(akt.Velocity);
							// The contact is registered at Velocity, with an orientation from the
							// anchor toward Velocity, before the model is drawn.
							this.distanceGauge.RegisterContact(akt.Velocity, this.scratchTransform);

							OVN = GeometryUtil.QuaternionFromDirection(akt.Velocity, cubemapnout ? this.cabPivot : this.cameraPosition);
							// The aja model is stretched along Z in proportion to delka /
							// InchesPerMeter, turned from Velocity toward the anchor and placed at
							// the anchor.
							this.scratchTransform = Matrix.CreateScale(1, 1, delka / SimConstants.InchesPerMeter) * Matrix.CreateFromQuaternion(OVN) * Matrix.CreateTranslation(cubemapnout ? this.cabPivot : this.cameraPosition);

							this.DrawModel(this.scratchTransform, StringTable.aja());

							// Only in the normal case is a second segment drawn, joining the moved
							// anchor back to cabPivot. In link mode both points coincide at
							// cabPivot, so it is skipped.
							if (!cubemapnout)
							{
								delka = Vector3.Distance(this.cameraPosition, this.cabPivot);
								OVN = GeometryUtil.QuaternionFromDirection(this.cameraPosition, this.cabPivot);
								this.scratchTransform = Matrix.CreateScale(1, 1, delka / SimConstants.InchesPerMeter) * Matrix.CreateFromQuaternion(OVN) *
									Matrix.CreateTranslation(this.cabPivot);

								this.DrawModel(this.scratchTransform, StringTable.aja());
							}
						}

						//ulozim
						this.actorDefinitions[i] = akt;
					}
				}
				else
				{
					// Mirror pass: each actor mesh is drawn at its bone-based placement, except
					// the four named meshes handled specially above. No actor fields are written
					// here.
					for (int i = 0; i < this.actorDefinitions.Count; i++)
					{
						foreach (ModelMesh mesh in this.modelCache[this.actorDefinitions[i].Name].Meshes)
						{
							this.scratchTransform = this.boneCache[this.actorDefinitions[i].Name][mesh.ParentBone.Index] *
									GeometryUtil.RotationXDegrees(this.actorDefinitions[i].TextureOffset.X) * GeometryUtil.RotationYDegrees(this.actorDefinitions[i].TextureOffset.Y - 180) * Matrix.CreateTranslation(this.actorDefinitions[i].Rotation);

							if (mesh.Name != StringTable.ajG() && mesh.Name != StringTable.ajg()
								&& mesh.Name != StringTable.ajH() && mesh.Name != StringTable.ajh())
							{
								foreach (BasicEffect efekt in mesh.Effects)
								{
									//nastaveni mlhy
									efekt.FogEnabled = this.context.Light.jeMlha;
									efekt.FogColor = this.context.Light.mlhaBarva;
									efekt.FogStart = 100;
									efekt.FogEnd = this.context.Light.mlhaKonec;

									//osvetleni
									efekt.LightingEnabled = true;
									efekt.DirectionalLight0.Enabled = true;
									efekt.DirectionalLight0.Direction = this.context.Light.smer;
									efekt.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
									efekt.AmbientLightColor = this.context.Light.barvaV1;

									efekt.View = this.context.Camera.MaticeView();
									efekt.Projection = this.context.Camera.MaticeProjection();
									efekt.World = this.scratchTransform;
								}

								mesh.Draw();
							}
						}
					}
				}
			}

			#region hraci

			// Every pickup is lifted 8 units in Y as the last step of its world matrix.
			Matrix posunHrace = Matrix.CreateTranslation(new Vector3(0f, 8f, 0f));
			Matrix transOut = default(Matrix);

			// A pickup is drawn only while IsVisible is set and WasLit is clear. It is culled with
			// boundingSphere centred 36 units above LastPosition; the radius is whatever
			// boundingSphere already holds.
			for (int i = 0; i < this.pickups.Count; i++)
			{
				//zda je tam hrac
				if (this.pickups[i].IsVisible && !this.pickups[i].WasLit)
				{
					this.boundingSphere.Center = this.pickups[i].LastPosition;
					this.boundingSphere.Center.Y += 36;

					//frustrum
					if (this.context.Camera.JeKolizeFrustum(this.boundingSphere, 0))
					{
						// The model and bone cache key is StringTable.afc() followed by
						// ColumnCount. ColumnCount also indexes lightPositionsA, B and C, and
						// RowCount selects the texture from highlightTextures.
						SimulationState hrac = this.pickups[i];
						//kazdy mesh
						foreach (ModelMesh mesh in this.modelCache[StringTable.afc() + hrac.ColumnCount].Meshes)
						{
							// transOut is not reset for each mesh. A mesh whose name matches none
							// of these seven keeps the matrix of the previous mesh, or
							// default(Matrix) if it comes first.
							if (mesh.Name == StringTable.aIc())
							{
								// The first two names tilt about X by ±0.65·Volume about
								// lightPositionsA, the next pairs tilt by the full ±Volume about
								// lightPositionsB, and the C pair adds a lightPositionsC offset
								// first. All of them finish with a Y turn of OffsetZ degrees.
								transOut = GeometryUtil.RotationXDegrees(hrac.Volume * 0.65f) * Matrix.CreateTranslation(this.lightPositionsA[hrac.ColumnCount]) *
									GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}
							else if (mesh.Name == StringTable.aID())
							{
								transOut = GeometryUtil.RotationXDegrees(-hrac.Volume * 0.65f) * Matrix.CreateTranslation(this.lightPositionsA[hrac.ColumnCount]) *
									GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}
							else if (mesh.Name == StringTable.aId())
							{
								transOut = GeometryUtil.RotationXDegrees(-hrac.Volume) * Matrix.CreateTranslation(this.lightPositionsB[hrac.ColumnCount]) *
									GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}
							else if (mesh.Name == StringTable.aIE())
							{
								transOut = GeometryUtil.RotationXDegrees(hrac.Volume) * Matrix.CreateTranslation(this.lightPositionsB[hrac.ColumnCount]) *
									GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}
							else if (mesh.Name == StringTable.aIe())
							{
								transOut = Matrix.CreateTranslation(this.lightPositionsC[hrac.ColumnCount]) *
									GeometryUtil.RotationXDegrees(hrac.Volume) * Matrix.CreateTranslation(this.lightPositionsB[hrac.ColumnCount]) *
									GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}
							else if (mesh.Name == StringTable.aIF())
							{
								transOut = Matrix.CreateTranslation(this.lightPositionsC[hrac.ColumnCount]) *
									GeometryUtil.RotationXDegrees(-hrac.Volume) * Matrix.CreateTranslation(this.lightPositionsB[hrac.ColumnCount]) *
									GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}
							else if (mesh.Name == StringTable.aIf())
							{
								transOut = GeometryUtil.RotationYDegrees(hrac.OffsetZ);
							}

							foreach (BasicEffect efekt in mesh.Effects)
							{
								//nastaveni mlhy
								efekt.FogEnabled = this.context.Light.jeMlha;
								efekt.FogColor = this.context.Light.mlhaBarva;
								efekt.FogStart = 100;
								efekt.FogEnd = this.context.Light.mlhaKonec;

								//osvetleni
								efekt.LightingEnabled = true;
								efekt.DirectionalLight0.Enabled = true;
								efekt.DirectionalLight0.Direction = this.context.Light.smer;
								efekt.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
								efekt.AmbientLightColor = this.context.Light.barvaV1;

								efekt.View = this.context.Camera.MaticeView();
								efekt.Projection = this.context.Camera.MaticeProjection();
								efekt.Texture = this.highlightTextures[hrac.RowCount];
								// The world order is per-mesh transOut, then the mesh bone, then
								// the pickup's LastPosition, then the 8-unit lift.
								efekt.World = transOut * this.boneCache[StringTable.afc() + hrac.ColumnCount][mesh.ParentBone.Index] *
									Matrix.CreateTranslation(hrac.LastPosition) * posunHrace;
							}

							mesh.Draw();
						}
					}
				}
			}

			#endregion
		}


        /// <summary>
        /// Updates the cab rig state from the simulation fields and then draws the rig, the actor
        /// parts, the glows and checkpoints[8] in the cab view.
        /// </summary>
        public void Reset()
        {
            //svetla v kabine, vypinace
            {
                // useAlternateState and the codes 1000 and 1102 below all follow the same
                // GetState(false) > 0 test.
                this.cameraRig.useAlternateState = (this.actorController.GetState(false) > 0 ? 1 : 0) == 1;

                for (int i = 0; i < this.cameraRig.MeshStates.Length; i++)
                {
                    // Each mesh state is matched on its Frame code. Blend gets a number, Loop a
                    // flag and Enabled a visibility flag; codes not listed keep their values. For
                    // example, code 1007 gives 0 while isRunning2 is set, otherwise 1 if
                    // isTrackLoaded, -1 if isNetworkGame, else 0.
                    switch (this.cameraRig.MeshStates[i].Frame)
                    {
                        case 16:
                            this.cameraRig.MeshStates[i].Blend = this.bestLap;
                            break;
                        case 17:
                            this.cameraRig.MeshStates[i].Blend = this.bestLap;
                            break;
                        case 1000:
                            this.cameraRig.MeshStates[i].Loop = (this.actorController.GetState(false) > 0 ? 1 : 0) == 1;
                            break;
                        case 1001:
                            // Loop needs isHeadlampAuto and either an expired StateTimer or an
                            // active state, while Blend carries the raw GetState(true) value.
                            this.cameraRig.MeshStates[i].Loop = this.isHeadlampAuto && (this.actorController.StateTimer <= 0f || this.actorController.GetState(false) > 0);
                            this.cameraRig.MeshStates[i].Blend = this.actorController.GetState(true);
                            break;
                        case 1002:
                            // crashCount drives three codes: 1002 is on at 1, 1004 is on at -1,
                            // and 1003 is on only at 0.
                            this.cameraRig.MeshStates[i].Blend = this.crashCount == 1 ? 1 : 0;
                            this.cameraRig.MeshStates[i].Loop = (this.crashCount == 1 ? 1 : 0) == 1;
                            break;
                        case 1003:
                            this.cameraRig.MeshStates[i].Loop = (this.crashCount != 0 ? 0 : 1) == 1;
                            break;
                        case 1004:
                            this.cameraRig.MeshStates[i].Blend = this.crashCount == -1 ? 1 : 0;
                            this.cameraRig.MeshStates[i].Loop = (this.crashCount == -1 ? 1 : 0) == 1;
                            break;
                        case 1005:
                            this.cameraRig.MeshStates[i].Blend = this.isAlarmOn ? 1 : 0;
                            break;
                        case 1006:
                            this.cameraRig.MeshStates[i].Blend = this.brakeApplied ? 1 : 0;
                            break;
                        case 1007:
                            this.cameraRig.MeshStates[i].Blend = !this.isRunning2 ? (this.isTrackLoaded ? 1 : this.isNetworkGame ? -1 : 0) : 0;
                            break;
                        case 1008:
                            this.cameraRig.MeshStates[i].Loop = this.isReplay;
                            break;
                        case 1009:
                            this.cameraRig.MeshStates[i].Loop = this.brakeLightOn;
                            break;
                        case 1010:
                            this.cameraRig.MeshStates[i].Loop = this.expressMode;
                            break;
                        case 1015:
                            this.cameraRig.MeshStates[i].Blend = this.bestLap;
                            break;
                        case 1017:
                            this.cameraRig.MeshStates[i].Loop = this.brakeLightOn;
                            break;
                        case 1018:
                            this.cameraRig.MeshStates[i].Loop = this.brakeLightOn;
                            break;
                        case 1019:
                            this.cameraRig.MeshStates[i].Loop = this.brakeLightOn;
                            break;
                        case 1100:
                            this.cameraRig.MeshStates[i].Loop = this.engineRpm > 0f && (this.isRunning2 || this.isTrackLoaded || this.isNetworkGame);
                            break;
                        case 1101:
                            this.cameraRig.MeshStates[i].Loop = (this.brakeApplied ? 1 : 0) == 1;
                            break;
                        case 1102:
                            this.cameraRig.MeshStates[i].Loop = (this.actorController.GetState(false) > 0 ? 1 : 0) == 1;
                            break;
                        case 1103:
                            this.cameraRig.MeshStates[i].Loop = this.actorController.GetPartState(SlotKind.Slot13);
                            break;
                        case 1104:
                            this.cameraRig.MeshStates[i].Loop = this.isHornOn;
                            break;
                        case 1105:
                            this.cameraRig.MeshStates[i].Loop = false;
                            break;
                        case 1106:
                            this.cameraRig.MeshStates[i].Loop = false;
                            break;
                        case 1107:
                            this.cameraRig.MeshStates[i].Loop = this.actorController.GetPartState(SlotKind.Slot4);
                            break;
                        case 1108:
                            this.cameraRig.MeshStates[i].Loop = this.actorController.GetPartState(SlotKind.Slot8);
                            break;
                        case 1109:
                            this.cameraRig.MeshStates[i].Loop = (this.actorController.GetState(false) == 2 ? 1 : 0) == 1;
                            break;
                        case 1110:
                            // Both codes turn on when bestLap is 1 and offsetZ lies strictly
                            // between 0 and 6.77. Otherwise 1110 needs brakePressure below 1 and
                            // 1111 needs it below 30.
                            this.cameraRig.MeshStates[i].Loop = (this.bestLap == 1 && this.offsetZ < 6.77f && this.offsetZ > 0f) || this.brakePressure < 1f;
                            break;
                        case 1111:
                            this.cameraRig.MeshStates[i].Loop = (this.bestLap == 1 && this.offsetZ < 6.77f && this.offsetZ > 0f) || this.brakePressure < 30f;
                            break;
                        case 1112:
                            this.cameraRig.MeshStates[i].Loop = this.actorController.GetPartState(SlotKind.Slot0);
                            break;
                        case 1113:
                            this.cameraRig.MeshStates[i].Loop = false;
                            break;
                        case 1114:
                            this.cameraRig.MeshStates[i].Loop = this.engineRpm > 0f && (this.isRunning2 || this.isTrackLoaded);
                            break;
                        case 1115:
                            this.cameraRig.MeshStates[i].Loop = this.engineRpm > 0f && (this.isRunning2 || this.isNetworkGame);
                            break;
                        case 1116:
                            this.cameraRig.MeshStates[i].Loop = this.blurAmount > 8 && this.brightness > 10;
                            break;
                        case 1117:
                            this.cameraRig.MeshStates[i].Loop = this.fogLampOn;
                            break;
                        case 1118:
                            this.cameraRig.MeshStates[i].Loop = this.bellStarted;
                            break;
                        case 1210:
                            this.cameraRig.MeshStates[i].Blend = this.isRunning2 ? 1 : 0;
                            this.cameraRig.MeshStates[i].Enabled = this.isRunning2 && this.engineRpm > 0f && this.bestLap > 0;
                            break;
                        case 1223:
                            this.cameraRig.MeshStates[i].Blend = this.headlightsOn ? 1 : 0;
                            this.cameraRig.MeshStates[i].Loop = this.headlightsOn;
                            break;
                        case 1225:
                            this.cameraRig.MeshStates[i].Enabled = this.fogLampOn;
                            break;
                        case 1227:
                            // The blend is the first gauge's VariantIndex minus one, so index 1
                            // gives 0; the gauges list must not be empty.
                            this.cameraRig.MeshStates[i].Blend = this.gauges[0].VariantIndex - 1;
                            break;
                        case 1228:
                            this.cameraRig.MeshStates[i].Enabled = this.armedForStop;
                            break;
                        case 1229:
                            this.cameraRig.MeshStates[i].Enabled = this.armedForStop;
                            break;
                        case 1244:
                            this.cameraRig.MeshStates[i].Blend = this.expressMode ? 1 : 0;
                            break;
                        case 1247:
                            this.cameraRig.MeshStates[i].Enabled = this.isReplay;
                            break;
                        case 1248:
                            this.cameraRig.MeshStates[i].Enabled = this.brakeLightOn;
                            break;

                    }

                    // This second pass overrides the Loop values just set for codes 1100–1109, but
                    // only while offsetZ lies strictly between 0 and 6.77. For example, at offsetZ
                    // 3.1: 1100 is on, 1102 is off (needs above 3.2), and 1104 is off (needs above
                    // 3.15).
                    if (this.offsetZ > 0)
                    {
                        if (this.cameraRig.MeshStates[i].Frame >= 1100 && this.cameraRig.MeshStates[i].Frame < 1200 && this.offsetZ < 6.77f)
                        {
                            switch (this.cameraRig.MeshStates[i].Frame)
                            {
                                case 1100:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.0f ? 1 : 0) == 1;
                                    break;
                                case 1101:
                                    // Because offsetZ is already positive here, this reduces to
                                    // brakeApplied or offsetZ above 3.1.
                                    this.cameraRig.MeshStates[i].Loop = (this.brakeApplied && this.offsetZ > 0 || this.offsetZ > 3.1f ? 1 : 0) == 1;
                                    break;
                                case 1102:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.2f ? 1 : 0) == 1;
                                    break;
                                case 1103:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.0f ? 1 : 0) == 1;
                                    break;
                                case 1104:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.15f ? 1 : 0) == 1;
                                    break;
                                case 1105:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.25f ? 1 : 0) == 1;
                                    break;
                                case 1106:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.0f ? 1 : 0) == 1;
                                    break;
                                case 1107:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.15f ? 1 : 0) == 1;
                                    break;
                                case 1108:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 9.0f ? 1 : 0) == 1;
                                    break;
                                case 1109:
                                    this.cameraRig.MeshStates[i].Loop = (this.offsetZ > 3.05f ? 1 : 0) == 1;
                                    break;
                            }
                        }
                    }
                }

                // Drawing happens after both state passes, so the rig sees this frame's values,
                // together with the mouse position, brightness, isHeadlampAuto and bestLap.
                this.cameraRig.DrawMeshes(this.bones[0], new Vector2(this.mouseState.X, this.mouseState.Y), this.brightness, this.isHeadlampAuto, this.bestLap, 1);
            }

            this.actorController.DrawParts(this.bones, this.defaultFolder, true);
            this.actorController.DrawGlows(this.bones, this.defaultFolder);
            this.cameraRig.DrawModel(this.bones[0], 1f);
            // Uses the same world chain as in SetVisible, shifted by the negative driver position
            // and drawn with the cab view and its far projection rather than the active camera.
            this.checkpoints[8].Draw(this.context.Camera.PohledKabina.maticeView, this.context.Camera.PohledKabina.maticeProjection_dalka,
                this.cameraOffset * this.carTransform * this.bones[0] * Matrix.CreateTranslation(-this.context.Camera.poziceRidice));
        }

        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        public void Configure(int i, float render, bool firstTime = false)
        {

        }

        public Vector3 GetPosition()
        {
            return cabPosition;
        }

        public float GetHeading()
        {
            // The heading is the Y component of cabRotation, the same value SetVisible uses as the
            // body heading.
            return cabRotation.Y;
        }

        #region //pomocne objekt
        public Vector3[] GetPoints()
        {
            // Returns the array itself, so callers that change elements change cornerPoints.
            return this.cornerPoints;
        }
        #endregion


        #region //nove obchudce
		public void UpdateGauges(bool tehliska)
        {
            // Stays 0 unless tehliska is true and landmarks is not empty, which makes the random
            // check below always fail.
            float maxdelkaVUzi = 0;
            if (tehliska)
            {
                if (this.landmarks.Count() > 0)
                {
                    // blueTint is the distance from the cab to the station position for the
                    // current gear's landmark. It keeps its old value when landmarks is empty.
                    this.blueTint = Vector3.Distance(this.cabPosition, this.meshRenderer.GetStationPosition(this.landmarks[this.gear].Count, 0, false));
                    maxdelkaVUzi = this.blueTint - 100;
                }
            }

			for (int i = 0; i < this.gauges.Count; i++)
			{
				// Layer codes: 2 while the gauge animates, 3 when a latched gauge passes the check
				// below, otherwise 1. Once a code is 3, it is not set back to 1 here.
				if (this.gauges[i].IsAnimating() == true) this.messages.layerCodes[i] = 2;
				else
				if (this.gauges[i].Latched & tehliska)
				{
					// Next(0, n) returns a value below n, so it can equal 1 only when n is at
					// least 2, with chance 1/n. For example, maxdelkaVUzi 2000 gives n = 5, a
					// one-in-five chance per call. A blueTint below 3000 always passes.
					if (this.random.Next(0, (int)Math.Max(0, Math.Truncate(maxdelkaVUzi / 400f))) == 1 || this.blueTint < 3000f)
					{
						// The sound starts only when its key exists and isHornOn was not already
						// set, so later passes do not restart it.
						if (this.soundInstances2.ContainsKey(StringTable.agU()) == true && this.isHornOn != true)
						{
							this.soundInstances2[StringTable.agU()].Play();
						}
						this.isHornOn = true;
						this.messages.layerCodes[i] = 3;
					}
				}
				else
				if (this.messages.layerCodes[i] != 3) this.messages.layerCodes[i] = 1;
			}
		}

        public void Start()
        {
            // Draws only while the line is visible and lineIndex is not negative. Index 0 or 1
            // picks the actor's Scale and Pivot as end points; any other index reuses the previous
            // vertex positions.
            if(this.isLineVisible && lineIndex > -1)
            {
                if (lineIndex == 0)
                {
                    lineVertices[0].Position = this.actorDefinitions[0].Scale;
                    lineVertices[1].Position = this.actorDefinitions[0].Pivot;
                }
                else if (lineIndex == 1)
                {
                    lineVertices[0].Position = this.actorDefinitions[1].Scale;
                    lineVertices[1].Position = this.actorDefinitions[1].Pivot;
                }


                // Red when the first point is higher than the second; lime otherwise, including
                // equal heights.
                if (lineVertices[0].Position.Y > lineVertices[1].Position.Y)
                {
                    lineVertices[0].Color = Microsoft.Xna.Framework.Color.Red;
                    lineVertices[1].Color = Microsoft.Xna.Framework.Color.Red;
                }
                else
                {
                    lineVertices[0].Color = Microsoft.Xna.Framework.Color.Lime;
                    lineVertices[1].Color = Microsoft.Xna.Framework.Color.Lime;
                }

                this.basicEffect.View = this.context.Camera.MaticeView();
                this.basicEffect.Projection = this.context.Camera.MaticeProjection();
                this.basicEffect.VertexColorEnabled = true;
                // The pass must be applied after View, Projection and vertex color are set,
                // because the device draws with the state the pass applies. World is left as it
                // is.
                basicEffect.CurrentTechnique.Passes[0].Apply();


                // A primitive count of 1 with LineList uses exactly the two entries of
                // lineVertices.
                this.graphicsManager.GraphicsDevice.DrawUserPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList, lineVertices, 0, 1);
            }
        }


		public void Stop2()
		{
			// Only loaded checkpoint models get the lighting update, taken from the shared context
			// light.
			for (ushort i = 0; i < this.checkpoints.Count(); i++)
			{
				if (this.checkpoints[i].IsLoaded)
				{
					this.checkpoints[i].ApplyLighting(true, this.context.Light);
				}
			}
		}
        #endregion

        public float GetElapsed()
        {
            // Returns the brightness field unchanged; it is the same value Reset passes to
            // DrawMeshes.
            return this.brightness;
        }
        #endregion
    }
}
