/*
 * Draws the scene and advances trigger and light-controller state for GameScreen. DrawScene draws
 * several groups in a fixed order: signs (with LOD and an optional name filter), animated bridges
 * assembled mesh by mesh, doors posed by clip type, route markers while ResetRequested is set,
 * checkpoint assemblies and emitters. TryActivateSignal tests a sphere against the decal colliders
 * and pairs Id 2 and Id 1 hits through the shared lastSignalTime and elapsedSeconds fields.
 * UpdateLightControllers runs countdowns on each active sensor and calls SetControllerFlag and
 * ClearControllerFlag, which push new states to matching Aspects through ApplyEntityState.
 * LoadAnchorPoints reads one slash-separated record from dataBuffer.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;

namespace Simulation2
{
    internal partial class GameScreen
    {
        /// <summary>
        /// Returns true at the first volume that reports ContainmentType.Contains; an Intersects
        /// result does not count. With both arrays empty the result is false.
        /// </summary>
        public bool IsPointVisible(Vector3 point) // Na kolizi s modelem scény
        {
            for (int i = 0; i < sphereBounds.Length; i++) // Sphere
            {
                if (sphereBounds[i].Contains(point) == ContainmentType.Contains) return true;
            }

            for (int i = 0; i < boxBounds.Length; i++) // Box
            {
                if (boxBounds[i].Contains(point) == ContainmentType.Contains) return true;
            }

            return false;
        }

        /// <summary>
        /// Walks decals in order and returns the Id of the first one that is ready (Flags 0) and
        /// intersects the sphere, or 0 with hodnota 0 when none does. The loop stops at that first
        /// hit, so decals after it are not decremented on that call.
        /// </summary>
        public ushort TryActivateSignal(BoundingSphere sphere, bool autoNotInCollider, out short hodnota)
        {
            for (ushort i = 0; i < decals.Count; i++) // Pro každě kolizní body
            {
                ColliderShape c = decals[i];

                // A non-zero Flags value is a cooldown. It only counts down on calls made with
                // autoNotInCollider true, so a decal set to 20 needs 20 such calls before it can
                // fire again.
                if (c.Flags == 0)
                {
                    if (c.Bounds.Intersects(sphere)) // Pokud je v kolizní oblasti
                    {
                        // The changed copy is stored back into decals, so the cooldown and the new
                        // Flags value persist after the call.
                        c.Flags = 20;
                        hodnota = c.Kind;
                        decals[i] = c;
                        if (c.Id == 1)
                        {
                            // Id 1 turns the Kind stored by the last Id 2 hit and the time since
                            // that hit into a value, then subtracts its own Kind. Example: Id 2
                            // with Kind 500, then Id 1 with Kind 80 after 18 s gives 3600/18 =
                            // 200, 200*500/1000 = 100, and 100-80 = 20.
                            if (elapsedSeconds >= 0)
                            {
                                TimeSpan time = Host.Clock.cas - lastSignalTime;
                                hodnota = (short)Math.Round(3600.0f / (float)time.TotalSeconds * elapsedSeconds / 1000.0f - c.Kind, 0);

                                // Zeroing consumes the pairing, so a second Id 1 hit without a new
                                // Id 2 hit yields -Kind.
                                elapsedSeconds = 0;
                            }
                            else hodnota = 0;
                        }
                        else if (c.Id == 2)
                        {
                            // An Id 2 hit only records the time and its Kind; hodnota stays at its
                            // own Kind.
                            lastSignalTime = Host.Clock.cas;
                            elapsedSeconds = c.Kind;
                        }

                        return c.Id;
                    }
                }
                else if (autoNotInCollider)
                {
                    c.Flags--;
                    decals[i] = c;
                }
            }

            hodnota = 0;
            return 0;
        }

        /// <summary>
        /// typUdalosti only affects the emitter pass at the end; every other group is drawn
        /// regardless of it.
        /// </summary>
        public void DrawScene(ushort typUdalosti)
        {
            // Vykreslit statické objekty scény
            if (IsFullscreen)
            {
                for (int i = 0; i < Signs.Count; i++)
                {
                    // currentTrack is a field, so after this loop it holds the last sign visited.
                    // The non-fullscreen branch does not update it.
                    currentTrack = Signs[i];

                    // The condition reduces to: draw unless HideExcluded is set and the model name
                    // is one of the listed names.
                    if (!HideExcluded || (HideExcluded && currentTrack.ModelName != StringTable.VD1Red() && currentTrack.ModelName != StringTable.VM1Bl()
                        && currentTrack.ModelName != StringTable.VMS1() && currentTrack.ModelName != StringTable.VP1Bl() && currentTrack.ModelName != StringTable.VR1Bl()
                        && currentTrack.ModelName != StringTable.VS1Bl() && currentTrack.ModelName != StringTable.VU1Bl() && currentTrack.ModelName != StringTable.VW1Bl()
                        && currentTrack.ModelName != StringTable.VX1Bl() && currentTrack.ModelName != StringTable.VZ1Bl() && currentTrack.ModelName != StringTable.VST()))
                    {
                        if (Host.Camera.JeKolizeFrustum(currentTrack.Bounds, (int)Assets.GetPriority(currentTrack.MaterialId)))
                        {
                            // The sign at LodIndex is drawn through DrawTinted with tint 0 instead
                            // of DrawModel and skips the distance check.
                            if (i == LodIndex) Assets.DrawTinted(currentTrack.MaterialId, currentTrack.WorldMatrix, (ushort)0);
                            else
                            {
                                // Signs farther than dohledovaVzdalenostLOD from the camera pass
                                // true as the last DrawModel argument; nearer ones pass false.
                                if (Vector3.Distance(Host.Camera.PoziceKamery(), currentTrack.Bounds.Center) > Host.Camera.dohledovaVzdalenostLOD) Assets.DrawModel((int)currentTrack.MaterialId, currentTrack.WorldMatrix, true);
                                else Assets.DrawModel((int)currentTrack.MaterialId, currentTrack.WorldMatrix, false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same culling and distance switch as the fullscreen path, but without the name
                // filter and without the LodIndex special case.
                for (int i = 0; i < Signs.Count; i++)
                {
                    if (Host.Camera.JeKolizeFrustum(Signs[i].Bounds, (int)Assets.GetPriority(Signs[i].MaterialId)))
                    {
                        // Vzdálenost od kamery je rozhodující pro LOD
                        if (Vector3.Distance(Host.Camera.PoziceKamery(), Signs[i].Bounds.Center) > Host.Camera.dohledovaVzdalenostLOD) Assets.DrawModel((int)Signs[i].MaterialId, Signs[i].WorldMatrix, true);
                        else Assets.DrawModel((int)Signs[i].MaterialId, Signs[i].WorldMatrix, false);
                    }
                }
            }

            for (int i = 0; i < Bridges.Count; i++)
            {
                ModelRenderer2 bridge = Bridges[i];

                // The shared boundingSphere field is reused as a fixed 750-unit culling volume
                // around each bridge's Offset, tested with priority 1.
                boundingSphere.Center = bridge.Offset;
                boundingSphere.Radius = 750f;

                if (!Host.Camera.JeKolizeFrustum(boundingSphere, 1)) continue;

                Matrix lift = Matrix.CreateTranslation(GeometryUtil.MoveAlongHeading(Vector3.Zero, 0f, bridge.Tint));
                // Opacity and Fade widen the parts in X and Z by value/70, leaving Y unchanged.
                // Example: Opacity 35 gives stretch 0.5, so the arm scale is (1.5, 1, 1.5).
                float stretch = bridge.Opacity / 70f;
                Matrix armScale = Matrix.CreateScale(stretch + 1f, 1f, stretch + 1f);
                stretch = bridge.Fade / 70f;
                Matrix beamScale = Matrix.CreateScale(stretch + 1f, 1f, stretch + 1f);
                // The 180° Y flip applies only to the LodModel lamp meshes; the main Model meshes
                // below are not flipped.
                Matrix flip = Matrix.CreateRotationY(MathHelper.ToRadians(180f));

                // The array is sized to the model's bone count so that mesh.ParentBone.Index
                // always indexes it. A new array is allocated for every visible bridge on every
                // frame.
                Matrix[] bones = new Matrix[bridge.LodModel.Bones.Count];
                bridge.LodModel.CopyAbsoluteBoneTransformsTo(bones);

                foreach (ModelMesh mesh in bridge.LodModel.Meshes)
                {
                    Matrix lampWorld = bones[mesh.ParentBone.Index] * flip * bridge.Transform;

                    if (mesh.Name == StringTable.BridgeLampMesh1())
                    {
                        // Lamps 1 and 2 are complementary: exactly one of them gets a lit texture,
                        // depending on CastsShadow.
                        DrawBridgeMesh(mesh, lampWorld, !bridge.CastsShadow ? TexturesByName[StringTable.LampLitTexture1()] : TexturesByName[StringTable.LampDarkTexture()], false);
                    }
                    else if (mesh.Name == StringTable.BridgeLampMesh2())
                    {
                        DrawBridgeMesh(mesh, lampWorld, bridge.CastsShadow ? TexturesByName[StringTable.LampLitTexture2()] : TexturesByName[StringTable.LampDarkTexture()], false);
                    }

                    // This is a separate if chain, so a mesh is tested against lamps 3 and 4 even
                    // after the lamp 1/2 chain.
                    if (mesh.Name == StringTable.BridgeLampMesh3())
                    {
                        // When animated, lamp 3 is lit at Layer 9 or 0 and lamp 4 at Layers 1–8.
                        // When not animated, only lamp 4 is lit. An animated Layer outside 0–9
                        // leaves both dark.
                        bool lit = bridge.IsAnimated && (bridge.Layer == 9 || bridge.Layer == 0);
                        DrawBridgeMesh(mesh, lampWorld, lit ? TexturesByName[StringTable.LampLitTexture1()] : TexturesByName[StringTable.LampDarkTexture()], false);
                    }
                    else if (mesh.Name == StringTable.BridgeLampMesh4())
                    {
                        bool lit = !bridge.IsAnimated || bridge.Layer < 9 && bridge.Layer > 0;
                        DrawBridgeMesh(mesh, lampWorld, lit ? TexturesByName[StringTable.LampLitTexture2()] : TexturesByName[StringTable.LampDarkTexture()], false);
                    }
                }

                bones = new Matrix[bridge.Model.Bones.Count];
                bridge.Model.CopyAbsoluteBoneTransformsTo(bones);

                // Matrices multiply left to right in local-to-world order: local scale and
                // rotation first, then the bone, lift and finally bridge.Transform.
                foreach (ModelMesh mesh in bridge.Model.Meshes)
                {
                    Matrix parent = bones[mesh.ParentBone.Index];
                    Matrix world;

                    if (mesh.Name == StringTable.BridgeArmMesh1() || mesh.Name == StringTable.BridgeArmMesh2())
                    {
                        // Arm meshes 1 and 3 turn by -Alpha and meshes 2 and 4 by +Alpha, so each
                        // pair swings in opposite directions.
                        float angle = mesh.Name == StringTable.BridgeArmMesh1() ? -bridge.Alpha : bridge.Alpha;
                        world = armScale * Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * parent * lift * bridge.Transform;
                    }
                    else if (mesh.Name == StringTable.BridgeArmMesh3() || mesh.Name == StringTable.BridgeArmMesh4())
                    {
                        float angle = mesh.Name == StringTable.BridgeArmMesh3() ? -bridge.Alpha : bridge.Alpha;
                        world = armScale * Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * parent * lift * bridge.Transform;
                    }
                    else if (mesh.Name == StringTable.BridgeBeamMesh1())
                    {
                        // Beam 1 tilts by Glow and rises by Spin. Beam 2 tilts by Scale and rises
                        // by Pulse. Both share the Brightness yaw and beamScale.
                        world = beamScale * Matrix.CreateRotationY(MathHelper.ToRadians(bridge.Brightness)) * Matrix.CreateRotationZ(MathHelper.ToRadians(bridge.Glow))
                            * Matrix.CreateTranslation(new Vector3(0f, bridge.Spin, 0f)) * parent * lift * bridge.Transform;
                    }
                    else if (mesh.Name == StringTable.BridgeBeamMesh2())
                    {
                        world = beamScale * Matrix.CreateRotationY(MathHelper.ToRadians(bridge.Brightness)) * Matrix.CreateRotationZ(MathHelper.ToRadians(bridge.Scale))
                            * Matrix.CreateTranslation(new Vector3(0f, bridge.Pulse, 0f)) * parent * lift * bridge.Transform;
                    }
                    else if (mesh.Name == StringTable.BridgeRopeMesh1() || mesh.Name == StringTable.BridgeRopeMesh2())
                    {
                        // Ropes 1 and 2 follow beam 2's Pulse offset and ropes 3 and 4 follow beam
                        // 1's Spin offset, so each rope set moves with its beam.
                        world = Matrix.CreateTranslation(new Vector3(0f, bridge.Pulse, 0f)) * parent * lift * bridge.Transform;
                    }
                    else if (mesh.Name == StringTable.BridgeRopeMesh3() || mesh.Name == StringTable.BridgeRopeMesh4())
                    {
                        world = Matrix.CreateTranslation(new Vector3(0f, bridge.Spin, 0f)) * parent * lift * bridge.Transform;
                    }
                    else world = parent * lift * bridge.Transform;

                    // A null texture leaves each effect's current texture in place; lighting is
                    // enabled for these meshes.
                    DrawBridgeMesh(mesh, world, null, true);
                }
            }

            for (int i = 0; i < Doors.Count; i++)
            {
                // Doors are culled by distance from the vehicle position, not by the frustum.
                // Duration selects the door shape; values other than 0, 1 and 2 draw nothing.
                if (Vector3.Distance(Host.Camera.poziceVozidla, Doors[i].RootMotion) < drawDistance)
                {
                    AnimationClip tp = Doors[i];

                    if (tp.Duration == 0)
                    {
                        // Type 0 is a single model tilted about X by -Rate and turned by
                        // FirstFrame. It is placed 66.9 units along FirstFrame at a fixed height
                        // of 35.4.
                        Matrix rotation = GeometryUtil.RotationXDegrees(-tp.Rate);
                        rotation *= GeometryUtil.RotationYDegrees(tp.FirstFrame);
                        Vector3 translation = GeometryUtil.MoveAlongHeading(tp.RootMotion, tp.FirstFrame, 66.9f);

                        translation.Y = 35.4f;
                        Matrix world = rotation * Matrix.CreateTranslation(translation);

                        Assets.DrawModel(StringIds[30], world, false);
                    }
                    else if (tp.Duration == 1)
                    {
                        Matrix rotation = GeometryUtil.RotationYDegrees(tp.FirstFrame);
                        // Type 1 slides sideways, perpendicular to FirstFrame, by Rate/86*454.
                        // Example: Rate 43 gives an offset of 227 units.
                        Vector3 translation = GeometryUtil.MoveAlongHeading(tp.RootMotion, tp.FirstFrame + 90, tp.Rate / 86.0f * 454.0f);
                        Matrix trans = Matrix.CreateTranslation(translation);

                        Assets.DrawModel(StringIds[31], rotation * trans, false);
                    }
                    else if (tp.Duration == 2)
                    {
                        // Type 2 draws four parts in two mirrored chains.
                        Matrix rotation1 = Matrix.CreateRotationY(MathHelper.ToRadians(tp.FirstFrame - tp.Rate));
                        Vector3 translation1 = GeometryUtil.MoveAlongHeading(tp.RootMotion, tp.FirstFrame - 90, 70.8f);
                        Assets.DrawModel(StringIds[26], rotation1 * Matrix.CreateTranslation(translation1), false);

                        rotation1 = Matrix.CreateRotationY(MathHelper.ToRadians(tp.FirstFrame + tp.Rate));
                        // This reuses translation1 from the part drawn just before, so the second
                        // part hangs 31.4 units beyond the end of the first. Reordering these
                        // statements would break the chain.
                        translation1 = GeometryUtil.MoveAlongHeading(translation1, tp.FirstFrame - tp.Rate + 90.0f, 31.4f);
                        Assets.DrawModel(StringIds[27], rotation1 * Matrix.CreateTranslation(translation1), false);

                        rotation1 = Matrix.CreateRotationY(MathHelper.ToRadians(tp.FirstFrame + tp.Rate));
                        translation1 = GeometryUtil.MoveAlongHeading(tp.RootMotion, tp.FirstFrame + 90, 70.8f);
                        Assets.DrawModel(StringIds[28], rotation1 * Matrix.CreateTranslation(translation1), false);

                        rotation1 = Matrix.CreateRotationY(MathHelper.ToRadians(tp.FirstFrame - tp.Rate));
                        // As above, this chains off the position computed for StringIds[28].
                        translation1 = GeometryUtil.MoveAlongHeading(translation1, tp.FirstFrame + tp.Rate - 90.0f, 31.4f);
                        Assets.DrawModel(StringIds[29], rotation1 * Matrix.CreateTranslation(translation1), false);
                    }
                }
            }

            if (ResetRequested)
            {
                Vector3 groundPos = new Vector3(0f);

                for (int i = 0; i < PendingRoutes.Count; i++)
                {
                    Waypoint b = PendingRoutes[i];

                    // Each route draws one model with Y forced to 0 and one at its true position,
                    // both turned by Index degrees.
                    groundPos = b.Position;
                    groundPos.Y = 0f;

                    Matrix smerovaniStrany = Matrix.CreateTranslation(groundPos);
                    Matrix poziceObjektu = Matrix.CreateTranslation(b.Position);
                    Matrix smerKamere = Matrix.CreateRotationY(MathHelper.ToRadians(b.Index));

                    Assets.DrawModel(StringIds[32], smerKamere * smerovaniStrany, false);
                    Assets.DrawModel(StringIds[33], smerKamere * poziceObjektu, false);
                }
            }

            for (ushort i = 0; i < checkpoints.Count; i++)
            {
                // Culled with priority 2. Every part after the body is positioned in local space
                // and then multiplied by Train.Matrix.
                if (Host.Camera.JeKolizeFrustum(checkpoints[i].Bounds, 2))
                {
                    CullSpace Train = checkpoints[i];

                    Assets.DrawModel(StringIds[34], Train.Matrix, false);

                    // move1 and move2 scale with Far. The first row adds them when IsOrtho is set;
                    // the second row subtracts them when IsEnabled is set.
                    Vector3 pos = new Vector3(257.78f, 14.15f, -30.62f), move1 = new Vector3(-13.20528f * Train.Far, 7.872f * Train.Far, 0);
                    Vector3 move2 = new Vector3(-15.6425f * Train.Far, 0, 0);

                    // In each row the middle step draws StringIds[36] and jumps further. Trace of
                    // row one: 35 at X 257.78, 36 at X 179.5675, then 35 at (-190.18036, 234.566)
                    // in Y.
                    for (ushort j = 0; j < 3; j++)
                    {
                        if (j == 1)
                        {
                            Assets.DrawModel(StringIds[36], Matrix.CreateTranslation(pos + (Train.IsOrtho ? move1 : Vector3.Zero)) * Train.Matrix, false);
                            pos.X -= 369.74786f;
                            pos.Y += 220.416f;
                        }
                        else
                        {
                            Assets.DrawModel(StringIds[35], Matrix.CreateTranslation(pos + (Train.IsOrtho ? move2 : Vector3.Zero)) * Train.Matrix, false);
                            pos.X -= 78.2125f;
                        }
                    }

                    pos = new Vector3(244.574f, 14.15f, 31.193f);

                    // The second row uses smaller X steps and adds Y on every step, unlike the
                    // first row.
                    for (ushort j = 0; j < 3; j++)
                    {
                        if (j == 1)
                        {
                            Assets.DrawModel(StringIds[36], Matrix.CreateTranslation(pos - (Train.IsEnabled ? move1 : Vector3.Zero)) * Train.Matrix, false);
                            pos.X -= 369.74786f;
                            pos.Y += 212.544f;
                        }
                        else
                        {
                            Assets.DrawModel(StringIds[35], Matrix.CreateTranslation(pos - (Train.IsEnabled ? move2 : Vector3.Zero)) * Train.Matrix, false);
                            pos.X -= 75.775f;
                            pos.Y += 7.872f;
                        }
                    }
                }
            }

            // The frustum test runs for every emitter; only when typUdalosti is 2 is the model
            // drawn, rolled about Z by Pitch degrees.
            for (ushort i = 0; i < Emitters.Count; i++) if (Host.Camera.JeKolizeFrustum(Emitters[i].Position, (ushort)0))
                {
                    if (typUdalosti == 2) Assets.DrawModel(StringIds[25], Matrix.CreateRotationZ(MathHelper.ToRadians(Emitters[i].Pitch)) * Emitters[i].Transform, false);
                }
        }

        /// <summary>
        /// Every effect on the mesh must be a BasicEffect, because the foreach casts each one. Fog
        /// always starts at 100 units. When lit is false the lighting properties are left
        /// unchanged.
        /// </summary>
        private void DrawBridgeMesh(ModelMesh mesh, Matrix world, Texture2D texture, bool lit)
        {
            foreach (BasicEffect effect in mesh.Effects)
            {
                effect.FogEnabled = Host.Light.jeMlha;
                effect.FogColor = Host.Light.mlhaBarva;
                effect.FogStart = 100f;
                effect.FogEnd = Host.Light.mlhaKonec;

                if (lit)
                {
                    effect.LightingEnabled = true;
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = Host.Light.smer;
                    effect.DirectionalLight0.DiffuseColor = Host.Light.difuseV1;
                    effect.AmbientLightColor = Host.Light.barvaV1;
                }

                effect.View = Host.Camera.MaticeView();
                effect.Projection = Host.Camera.MaticeProjection();
                if (texture != null) effect.Texture = texture;
                effect.World = world;
            }

            mesh.Draw();
        }

        /// <summary>
        /// LFA 1 sets IsCaptured and LFA 2 sets IsFocused; any other value sets neither but still
        /// runs the check. Once both flags are set, every Aspect whose Size matches the sensor's
        /// Buttons gets Slot 2 and Flags 4, and state 4 is applied to its Version.
        /// </summary>
        private void SetControllerFlag(int semaforIndex, int LFA)
        {
            if (LFA == 1) Sensors[semaforIndex].IsCaptured = true;
            else if (LFA == 2) Sensors[semaforIndex].IsFocused = true;

            if (Sensors[semaforIndex].IsCaptured && Sensors[semaforIndex].IsFocused)
            {
                for (int i = 0; i < Aspects.Count; i++) if (Aspects[i].Size == Sensors[semaforIndex].Buttons)
                    {
                        Aspects[i].Slot = 2;
                        Aspects[i].Flags = 4;
                        ApplyEntityState((int)Aspects[i].Version, (ushort)4, 0);
                    }
            }
        }

        /// <summary>
        /// The check runs before a flag is cleared, so the Flags 1 state and the Tick 4 / Sequence
        /// 180 countdowns start only when leaving the both-set state. Moving the clear above the
        /// check would skip them.
        /// </summary>
        private void ClearControllerFlag(int semaforIndex, int LFA)
        {
            if (Sensors[semaforIndex].IsCaptured && Sensors[semaforIndex].IsFocused)
            {
                Sensors[semaforIndex].Tick = 4;
                Sensors[semaforIndex].Sequence = 180;

                for (int i = 0; i < Aspects.Count; i++) if (Aspects[i].Size == Sensors[semaforIndex].Buttons)
                    {
                        Aspects[i].Slot = 4;
                        Aspects[i].Flags = 1;
                        ApplyEntityState((int)Aspects[i].Version, (ushort)1, 0);
                    }
            }

            if (LFA == 1) Sensors[semaforIndex].IsCaptured = false;
            else if (LFA == 2) Sensors[semaforIndex].IsFocused = false;
        }

        public void UpdateLightControllers(int[] railwayCrossingsScripts)
        {
            // Only sensors with MouseY above -1 are processed.
            for (int j = 0; j < Sensors.Count; j++)
            {
                if (Sensors[j].MouseY > -1)
                {
                    InputState tc = Sensors[j];

                    // Tick 4, set by ClearControllerFlag, reaches 0 on the fourth later call.
                    // Matching aspects then get Flags 2 if their Checksum contains Text249,
                    // otherwise Flags 0.
                    if (tc.Tick > 0)
                    {
                        tc.Tick--;

                        if (tc.Tick == 0)
                        {
                            for (int i = 0; i < Aspects.Count; i++)
                            {
                                if (Aspects[i].Size == tc.Buttons)
                                {
                                    if (Aspects[i].Checksum.Contains(StringTable.Text249()))
                                    {
                                        Aspects[i].Flags = 2;
                                        ApplyEntityState((int)Aspects[i].Version, (ushort)2, 0);
                                    }
                                    else
                                    {
                                        Aspects[i].Flags = 0;
                                        ApplyEntityState((int)Aspects[i].Version, (ushort)0, 0);
                                    }
                                }
                            }
                        }
                    }

                    // Sequence 180 expires 180 calls after a clear. It then cancels Tick and sets
                    // both flags, which reapplies state 4 to the matching aspects.
                    if (tc.Sequence > 0)
                    {
                        tc.Sequence--;

                        if (tc.Sequence == 0)
                        {
                            tc.Tick = 0;
                            SetControllerFlag(j, 1);
                            SetControllerFlag(j, 2);
                        }
                    }

                    if (tc.IsCaptured)
                    {
                        if (railwayCrossingsScripts.Contains(tc.MouseY)) ClearControllerFlag(j, 1);
                    }

                    if (tc.IsFocused)
                    {
                        if (railwayCrossingsScripts.Contains(tc.Modifiers)) ClearControllerFlag(j, 2);
                    }

                    if (!tc.IsCaptured && railwayCrossingsScripts.Contains(tc.WheelDelta)) SetControllerFlag(j, 1);
                    if (!tc.IsFocused && railwayCrossingsScripts.Contains(tc.Device)) SetControllerFlag(j, 2);
                }
            }
        }

        /// <summary>
        /// Returns position and rotation from the first dataBuffer line whose first slash-separated
        /// field equals key. Fields 1 and 2 are X and Z and must be present on a matching line.
        /// Fields 3–6 (Y rotation, height offset, X rotation, Z rotation) default to 0.
        /// </summary>
        private Vector3[] LoadAnchorPoints(string key)
        {
            using (StringReader reader = new StringReader(dataBuffer.ToString()))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Trim().Split('/');
                    if (parts[0] != key) continue;

                    int count = parts.Length;
                    // Example: "gate/10/20/90/2" gives position (10, 2, 20) before the terrain
                    // height is added, and rotation (0, 90, 0). Convert.ToSingle parses with the
                    // current culture.
                    Vector3 position = new Vector3(Convert.ToSingle(parts[1]), count > 4 ? Convert.ToSingle(parts[4]) : 0f, Convert.ToSingle(parts[2]));
                    Vector3 rotation = new Vector3(count > 5 ? Convert.ToSingle(parts[5]) : 0f, count > 3 ? Convert.ToSingle(parts[3]) : 0f, count > 6 ? Convert.ToSingle(parts[6]) : 0f);

                    position.Y += Terrain.GetHeightAt(position, true);
                    return new Vector3[] { position, rotation };
                }
            }

            // When no line matches, both vectors are zero, with no terrain height added.
            return new Vector3[] { Vector3.Zero, Vector3.Zero };
        }
    }
}
