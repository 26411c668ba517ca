/*
 * Handles the scene's passengers at the current stop, loading and caching of models and textures,
 * per-frame drawing of carriages, their lamps and linked door parts, indicator toggles, clamping
 * and formatting of nine stats, and a numbered list of signal items. Passengers live in the
 * pedestrians list and are matched to the stop by comparing StartIndex or EndIndex with
 * currentStopId. Refresh places those boarding here through FindFreeSpot, and AssignRoutes first
 * gives alighting passengers a door and then, when called with false, moves them out beside it.
 * Models must be registered through LoadModel or RegisterMeshModel before DrawModel,
 * DrawLinkedParts or SetEnabled look them up by name. Draw clears those caches and the lists, so
 * everything has to be loaded again after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JalnoNex;

using Simulation2;
using Scenery;

namespace Simulation
{
    internal partial class GameScene : IGameScreen
    {
        #region MetodyVerejne
        /// <summary>
        /// With assign true, each alighting passenger at this stop gets a random door from those
        /// allowed by the feed's side mode. With clearOnly also true, it only clears every door's
        /// IsAnimated flag. With assign false, each passenger whose door was picked is made visible
        /// and placed next to that door.
        /// </summary>
        public void AssignRoutes(bool assign, bool clearOnly = false) {
            if (assign) {
                if (clearOnly) {
                    for (int i = 0; i < doors.Count(); i++) {
                        ObjectSettings door = doors[i];
                        door.IsAnimated = false;
                        doors[i] = door;
                    }
                    return;
                }

                // Mode 0 allows every door that is not hidden, mode 1 only doors with MeshIndex 1,
                // and mode 2 doors with MeshIndex 0 or 2; any other value allows none.
                ushort mode = feed.GetDoorSide();
                string candidates = Resources.StringTable.Text48();

                for (int i = 0; i < doors.Count(); i++) {
                    ObjectSettings door = doors[i];
                    if (!door.IsHidden) {
                        if (mode == 0 || (mode == 1 && door.MeshIndex == 1) || (mode == 2 && (door.MeshIndex == 0 || door.MeshIndex == 2))) {
                            // The separator is added only once the string has moved away from its
                            // starting value, so it falls between entries and never before the
                            // first one.
                            if (candidates != Resources.StringTable.Text48())
                                candidates += Resources.StringTable.Text138();

                            candidates += i;
                        }
                    }
                }

                // No door qualified, so the method returns and every passenger keeps the
                // LayerIndex it already had.
                if (candidates == Resources.StringTable.Text48()) return;
                // The joined list is split on '/' and each part is parsed back into a door index,
                // so the separator appended above has to match this split character.
                string[] parts = candidates.Split('/');
                ushort[] doorIndices = new ushort[parts.Count()];

                for (int i = 0; i < doorIndices.Count(); i++) {
                    doorIndices[i] = Convert.ToUInt16(parts[i]);
                }

                for (int i = 0; i < pedestrians.Count; i++) {
                    SimulationState pedestrian = pedestrians[i];

                    // Only passengers ending their trip here that were visible and not yet flagged
                    // WasLit are given a door. The chosen door is marked IsAnimated, and more than
                    // one passenger can draw the same door.
                    if (pedestrian.EndIndex == currentStopId && pedestrian.WasVisible && !pedestrian.WasLit) {
                        pedestrian.LayerIndex = doorIndices[random.Next(doorIndices.Count())];
                        ObjectSettings door = doors[pedestrian.LayerIndex];
                        door.IsAnimated = true;
                        doors[pedestrian.LayerIndex] = door;

                        pedestrians[i] = pedestrian;
                    }
                }
                return;
            }

            // This pass relies on LayerIndex having been set by an earlier call with assign true,
            // because it indexes doors with it straight away.
            for (int i = 0; i < pedestrians.Count; i++) {
                SimulationState pedestrian = pedestrians[i];
                if (pedestrian.EndIndex == currentStopId && pedestrian.WasVisible && !pedestrian.WasLit) {

                    doors[pedestrian.LayerIndex].IsVisible = true;
                    doors[pedestrian.LayerIndex].Priority = 0;

                    pedestrian.IsVisible = true;
                    pedestrian.IsEnabled = true;
                    // The passenger is moved 15 units from the door's offset at heading
                    // headPosition.Y - 90. OffsetZ and OffsetY both take the bearing from that
                    // point back to the door offset, so they start out equal.
                    pedestrian.LastPosition = GeometryUtil.MoveAlongHeading(doors[pedestrian.LayerIndex].Offset, headPosition.Y - 90, 15);
                    pedestrian.OffsetZ = GeometryUtil.ComputeBearing(pedestrian.LastPosition, doors[pedestrian.LayerIndex].Offset);
                    pedestrian.OffsetY = pedestrian.OffsetZ;
                    pedestrian.Pitch = 100;
                    pedestrians[i] = pedestrian;
                }
            }
        }

        /// <summary>
        /// Picks a random point ahead of origin along heading and pushes it sideways, retrying
        /// while a visible passenger who boards at this stop stands within 30 units of it. It gives
        /// up after more than range attempts and returns the last point, so the result may still be
        /// crowded.
        /// </summary>
        public Vector3 FindFreeSpot(Vector3 origin, int range, float heading) {
            bool searching = true;
            bool occupied = false;
            int attempts = 0;
            // The origin is raised by 6 before the search. Callers such as Refresh overwrite Y
            // with the terrain height afterwards.
            origin.Y += 6f;
            Vector3 spot = new Vector3(0f);

            while (searching) {
                occupied = false;
                int maxDistance = range;
                // In about four tries out of five the forward reach is cut to a random value below
                // range / 1.8. Example: range 100 gives random.Next(55), so the reach lands
                // somewhere from 0 to 54.
                if (random.Next(5) != 2) maxDistance = random.Next((int)(range / 1.8f));
                // The floor of 41 keeps random.Next(40, maxDistance) valid, since it throws when
                // the maximum is below the minimum. A reach of exactly 41 always yields a forward
                // distance of 40.
                if (maxDistance < 41) maxDistance = 41;

                spot = GeometryUtil.MoveAlongHeading(origin, heading, random.Next(40, maxDistance));
                // The sideways offset is 10 to 74 units at heading + 90, so candidate points
                // always fall to the same side of the line.
                spot = GeometryUtil.MoveAlongHeading(spot, heading + 90, random.Next(10, 75));

                for (int i = 0; i < pedestrians.Count; i++) {
                    SimulationState pedestrian = pedestrians[i];
                    if (pedestrian.StartIndex == currentStopId && pedestrian.IsVisible && Vector3.Distance(spot, pedestrian.LastPosition) < 30) {
                        occupied = true;
                        break;
                    }
                }

                // attempts only counts collisions. With range 0 the first occupied try already
                // returns, because 1 > 0.
                if (!occupied || ++attempts > range) return spot;
            }
            return spot;
        }

        /// <summary>
        /// Spreads every passenger who boards at this stop and has not yet been shown along the
        /// stop's two bounding points, then recounts waitingPassengerCount and activeAgentCount
        /// from scratch.
        /// </summary>
        public void Refresh() {
            // pairVelocities must hold at least two points. Index 1 is the search origin and the
            // heading points from it towards index 0, so FindFreeSpot walks along the stop towards
            // its first point.
            pairVelocities = indexer.GetTimetableBounds(currentStopId);
            float heightOffset = indexer.GetRecordScale(currentStopId);
            float length = Vector3.Distance(pairVelocities[0], pairVelocities[1]);
            float heading = GeometryUtil.ComputeBearing(pairVelocities[1], pairVelocities[0]);
            Vector3 spot = new Vector3(0f);
            waitingPassengerCount = 0;
            activeAgentCount = 0;

            for (int i = 0; i < pedestrians.Count; i++) {
                SimulationState pedestrian = pedestrians[i];
                // Each placed passenger is written back before the next one is processed, so later
                // FindFreeSpot calls already see the earlier ones as visible and steer clear of
                // them.
                if (pedestrian.StartIndex == currentStopId && !pedestrian.WasVisible) {
                    pedestrian.OffsetX = pairVelocities[0].Y;
                    spot = FindFreeSpot(pairVelocities[1], (int)length, heading);
                    spot.Y = hud.GetHeightAt(spot, true) + heightOffset;
                    pedestrian.LastPosition = spot;
                    // Facing is set 70 to 89 degrees off the stop heading, and OffsetY copies it
                    // so both start out equal.
                    pedestrian.OffsetZ = heading - random.Next(70, 90);
                    pedestrian.OffsetY = pedestrian.OffsetZ;
                    pedestrian.IsVisible = true;
                    pedestrian.WasLit = false;
                    // ColorIndex is drawn from 30 to 44 because the upper bound of random.Next is
                    // exclusive.
                    pedestrian.ColorIndex = random.Next(30, 45);
                    pedestrian.FrameCount = 0;

                    pedestrians[i] = pedestrian;

                    waitingPassengerCount++;
                } else if (pedestrian.EndIndex == currentStopId && pedestrian.WasVisible) activeAgentCount++;
            }
        }

        /// <summary>
        /// Counts the passengers whose StartIndex equals the given id, whatever their visibility.
        /// </summary>
        public int CountOnRoute(int routeId) {
            int count = 0;
            foreach (SimulationState pedestrian in pedestrians) {
                if (pedestrian.StartIndex == routeId) count++;
            }

            return count;
        }

        /// <summary>
        /// Counts the passengers whose EndIndex equals the given id, whatever their visibility.
        /// </summary>
        public int CountInSection(int sectionId) {
            int count = 0;
            foreach (SimulationState pedestrian in pedestrians) {
                if (pedestrian.EndIndex == sectionId) count++;
            }

            return count;
        }

        /// <summary>
        /// Draws a cached model at world. The name must already be in both modelsByName and
        /// boneTransformsByName, or the dictionary lookup throws.
        /// </summary>
        public void DrawModel(Matrix world, string name) {
            float brightness = 1f;
            // brightness stays 1 unless a signal index is active, in which case distanceScaler
            // samples it at the model's position. It then scales both the diffuse and the ambient
            // light.
            if (activeSignalIndex > -1) brightness = distanceScaler.SampleSection(world.Translation, activeSignalIndex);

            foreach (ModelMesh modelMesh in modelsByName[name].Meshes) {
                // A mesh whose name matches meshNameFilter is handed to indexer.DrawMesh with
                // meshDepth instead of the fixed lighting set up below.
                if (modelMesh.Name == meshNameFilter)
                    indexer.DrawMesh(modelMesh, boneTransformsByName[name][modelMesh.ParentBone.Index] * world, meshDepth, brightness);
                else {
                    // The foreach casts each effect to BasicEffect, so every other mesh drawn here
                    // must use BasicEffect.
                    foreach (BasicEffect basicEffect in modelMesh.Effects) {
                        basicEffect.FogEnabled = environment.Light.jeMlha;
                        basicEffect.FogColor = environment.Light.mlhaBarva;
                        basicEffect.FogStart = 100;
                        basicEffect.FogEnd = environment.Light.mlhaKonec;
                        basicEffect.LightingEnabled = true;
                        basicEffect.DirectionalLight0.Enabled = true;
                        basicEffect.DirectionalLight0.Direction = environment.Light.smer;
                        basicEffect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1 * brightness;
                        basicEffect.AmbientLightColor = environment.Light.barvaV1 * brightness;
                        basicEffect.View = environment.Camera.MaticeView();
                        basicEffect.Projection = environment.Camera.MaticeProjection();
                        // The cached absolute bone transform is applied before world, so the mesh
                        // keeps its place inside the model.
                        basicEffect.World = boneTransformsByName[name][modelMesh.ParentBone.Index] * world;
                    }

                    modelMesh.Draw();
                }
            }
        }

        /// <summary>
        /// Sets the end request, switches the camera controller to hovering, sets brakeLevel to
        /// -20, shows a translated notice with counters[29] filled in, and takes the same amount
        /// off score.
        /// </summary>
        public void ShowStopMessage() {
            endRequested = true;
            cameraController.isHovering = true;
            brakeLevel = -20f;
            config.PlayNotice(0, 10, string.Format(environment.GameWorld.Translate(Resources.StringTable.aLq()), counters[29]));
            score -= counters[29];
        }

        /// <summary>
        /// In each argument, 1 switches the matching indicator on and 2 switches it off. 0 and any
        /// other value leave it alone, and the two arguments are handled independently.
        /// </summary>
        public void UpdateIndicators(ushort accelerateCommand, ushort decelerateCommand) {
            if (decelerateCommand > 0) {
                if (decelerateCommand == 1) {
                    // The agK and agO sounds are looked up without a check, so both must be
                    // registered. ago is stopped only when it exists.
                    soundsByName[Resources.StringTable.agK()].Play();
                    decelerating = true;
                    config.SetIndicator(0, true, true);
                    // Switching either indicator on sets forwardSpeed to 3. The lamp code in
                    // SetEnabled only lights these indicators while forwardSpeed is above 0.
                    forwardSpeed = 3f;
                } else if (decelerateCommand == 2) {
                    soundsByName[Resources.StringTable.agK()].Play();
                    decelerating = false;
                    soundsByName[Resources.StringTable.agO()].Stop();
                    if (soundsByName.ContainsKey(Resources.StringTable.ago())) soundsByName[Resources.StringTable.ago()].Stop();
                    config.SetIndicator(0, false, true);
                }
            }

            if (accelerateCommand > 0) {
                if (accelerateCommand == 1) {
                    soundsByName[Resources.StringTable.agK()].Play();
                    accelerating = true;
                    config.SetIndicator(1, true, true);
                    forwardSpeed = 3f;
                } else if (accelerateCommand == 2) {
                    soundsByName[Resources.StringTable.agK()].Play();
                    accelerating = false;
                    soundsByName[Resources.StringTable.agO()].Stop();
                    if (soundsByName.ContainsKey(Resources.StringTable.ago())) soundsByName[Resources.StringTable.ago()].Stop();
                    config.SetIndicator(1, false, true);
                }
            }
        }

        /// <summary>
        /// Builds a one-mesh Model from the mesh called meshName in source and caches it and its
        /// bone transforms under that name. A name already cached is ignored, and if no mesh
        /// matches, nothing is stored.
        /// </summary>
        public void RegisterMeshModel(string meshName, Model source) {
            if (!modelsByName.ContainsKey(meshName)) {
                for (int i = 0; i < source.Meshes.Count; i++) {
                    if (source.Meshes[i].Name == meshName) {
                        ModelBone bone = new ModelBone();
                        bone.Index = 0;
                        // The bone is taken from the same position i as the mesh, so this assumes
                        // source lists bones and meshes in matching order.
                        bone.ModelTransform = source.Bones[i].ModelTransform;
                        bone.Name = source.Bones[i].Name;
                        bone.Parent = source.Bones[i].Parent;
                        bone.Transform = source.Bones[i].Transform;

                        List<ModelBone> bones = new List<ModelBone>();
                        bones.Add(bone);

                        List<ModelMesh> meshes = new List<ModelMesh>();
                        meshes.Add(source.Meshes[i]);
                        // The parent bone index is set to 0 so that it points at the single bone
                        // of the new model and lines up with the one-element transform array
                        // below.
                        meshes[0].ParentBone.Index = 0;

                        Model model = new Model(graphicsDeviceManager.GraphicsDevice, bones, meshes);
                        modelsByName.Add(meshName, model);

                        boneTransformsByName.Add(meshName, new Matrix[modelsByName[meshName].Bones.Count]);
                        modelsByName[meshName].CopyAbsoluteBoneTransformsTo(boneTransformsByName[meshName]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads a model through the content manager on the first registration of a name and caches
        /// its absolute bone transforms once. Later calls with the same name do nothing, even with
        /// another path.
        /// </summary>
        public void LoadModel(string name, string path) {
            if (!modelsByName.ContainsKey(name)) {
                // Every occurrence of Text307 in the path is replaced with Text138 before loading.
                path = path.Replace(Resources.StringTable.Text307(), Resources.StringTable.Text138());
                modelsByName.Add(name, contentManager.Load<Model>(path));
                boneTransformsByName.Add(name, new Matrix[modelsByName[name].Bones.Count]);
                modelsByName[name].CopyAbsoluteBoneTransformsTo(boneTransformsByName[name]);
            }
        }

        /// <summary>
        /// Same registration rule as LoadModel: the first path loaded for a name wins and later
        /// calls are ignored.
        /// </summary>
        public void LoadTexture(string name, string path) {
            if (!texturesByName.ContainsKey(name)) {
                path = path.Replace(Resources.StringTable.Text307(), Resources.StringTable.Text138());
                texturesByName.Add(name, contentManager.Load<Texture2D>(path));
            }
        }

        /// <summary>
        /// Resets the scene rather than rendering it: it clears flags, counters, every list and
        /// cache, and the announcer, and stops any playing sound. The models and textures then have
        /// to be loaded again.
        /// </summary>
        public void Draw() {
            isFiring = false;
            isInvulnerable = false;
            backgroundRenderer.ReleaseResources();
            distanceScaler.breached = false;
            elapsedTime = 0;

            indices = null;
            boneMatrices = null;
            models = null;

            arrivals.Clear();
            doors.Clear();
            pedestrians.Clear();
            modelsByName.Clear();
            texturesByName.Clear();
            boneTransformsByName.Clear();

            actorManager.ClearAll();
            stopListPageCount = 0;
            flagAc = false;
            flagAb = false;
            flagI = false;
            signDisplays.Clear();
            reverserPosition = 0;
            // The camera controller is left running after the reset, and IsRunning reports this
            // same flag.
            cameraController.isRunning = true;
            brakeReleased = false;

            for (int i = 0; i < doors.Count(); i++) {
                ObjectSettings door = doors[i];
                door.IsVisible = false;
                doors[i] = door;
            }

            decelerating = false;
            accelerating = false;
            flagN = false;
            flagN = false;
            announcer = null;

            foreach (KeyValuePair<string, SoundEffectInstance> kvp in soundsByName) {
                if (kvp.Value.State == SoundState.Playing) kvp.Value.Stop();
            }
        }

        public void SetEnabled(bool skip) {
            // Carriages, lamps and linked parts are drawn only when skip is false and the camera
            // is outside the cab or showing a mirror view from it.
            if (!skip && ((environment.Camera.typ == Kamera.CameraType.Kabina && (environment.Camera.pohledLeveZrcatko || environment.Camera.pohledPraveZrcatko)) || (environment.Camera.typ != Kamera.CameraType.Kabina))) {
                DrawLinkedParts();

                ushort lightType = 0;

                #region Soupravy
                for (int i = 0; i < carriages.Count(); i++) {
                    ModelDefinition carriage = carriages[i];
                    if (carriage.Description != Resources.StringTable.Text48()) {
                        float brightness = 1f;
                        if (activeSignalIndex > -1) brightness = distanceScaler.SampleSection(carriage.Transform.Translation, activeSignalIndex);

                        // A carriage is drawn through indexer.DrawModelInstance unless its
                        // Description equals Text48. Category separately selects an extra model
                        // drawn through DrawModel.
                        indexer.DrawModelInstance(modelsByName[carriage.Description], carriage.Transform, animationTime, brightness);
                    }

                    if (carriage.Category != Resources.StringTable.Text48()) DrawModel(carriage.Transform, carriage.Category);

                    // Each animation whose Channel equals the carriage Id is a lamp whose Gain is
                    // eased up or down each frame, depending on which Source string it carries.
                    for (int j = 0; j < animations.Count(); j++) {
                        MeshTransform anim = animations[j];
                        if (anim.Channel == carriage.Id) {
                            // lightType starts at 0 for each lamp. The Source branches set it to 1
                            // or 2, except the aez and aFB branches, which leave it at 0.
                            lightType = 0;
                            if (anim.Source == Resources.StringTable.aeP()) {
                                if (accelerating && forwardSpeed > 0) {
                                    // The ramp checks the limit before adding, so Gain can
                                    // overshoot. Example: at 30 per second with a frame of 0.016
                                    // s, one step adds 0.48, taking Gain from 0 straight to 0.48.
                                    if (anim.Gain < 0.3f) anim.Gain += 30f * elapsedSeconds;
                                } else {
                                    if (anim.Gain > 0f) anim.Gain -= 30f * elapsedSeconds;
                                }
                                lightType = 1;
                            } else if (anim.Source == Resources.StringTable.aeq()) {
                                if (decelerating && forwardSpeed > 0) {
                                    if (anim.Gain < 0.3f) anim.Gain += 30f * elapsedSeconds;
                                } else {
                                    if (anim.Gain > 0f) anim.Gain -= 30f * elapsedSeconds;
                                }
                                lightType = 1;
                            } else if (anim.Source == Resources.StringTable.aFa()) {
                                if (lampMode >= 1 && brakeLevel < -3f) {
                                    anim.Gain = 0.8f;
                                } else if (lampMode == 0 && (brakeLevel < -55f || stopBrakeOn) || (lampMode == 1 && doorState >= 1) || (lampMode == 2 && doorState == 2)) {
                                    anim.Gain = 0.4f;
                                } else if (anim.Gain > 0f) anim.Gain = 0f;

                                lightType = 2;
                            } else if (anim.Source == Resources.StringTable.aez() && carriage.IsLocked) {
                                if (flagN || flagF) {
                                    if (anim.Gain < 2f) anim.Gain += 55f * elapsedSeconds;
                                } else if ((lampMode == 0 && (doorState >= 1 && !flagC)) || (lampMode == 1 && doorState >= 1) || (lampMode == 2 && doorState == 2)) {
                                    // Gain closes in on 1 in proportion to the gap and snaps to 1
                                    // once the gap is 0.4 or less. Example: with a frame of 0.01
                                    // s, 0 becomes 0.5, then 0.75, then the gap of 0.25 snaps it
                                    // to 1.
                                    float difference = 1f - anim.Gain;
                                    if (Math.Abs(difference) > 0.4f) {
                                        anim.Gain += difference * 50f * elapsedSeconds;
                                    } else anim.Gain = 1f;
                                } else if (anim.Gain > 0f) anim.Gain -= 50f * elapsedSeconds;
                            } else if (anim.Source == Resources.StringTable.aeX()) {
                                if (brakeLevel < -3f && lampMode == 0) {
                                    if (anim.Gain < 0.3f) anim.Gain += 55f * elapsedSeconds;
                                } else {
                                    if (anim.Gain > 0f) anim.Gain -= 50f * elapsedSeconds;
                                }

                                lightType = 2;
                            } else if (anim.Source == Resources.StringTable.aFB()) {
                                if (doorState == 1 && lampMode >= 1) {
                                    if (anim.Gain < 0.3f) anim.Gain += 55f * elapsedSeconds;
                                } else {
                                    if (anim.Gain > 0f) anim.Gain -= 50f * elapsedSeconds;
                                }
                            }

                            // A lamp is drawn only while Gain is positive, so overshooting below
                            // zero simply hides it. Both of its size values are scaled by Gain.
                            if (anim.Gain > 0f) DrawScaledTile(anim.View * carriage.Transform, anim.Delay, lightType, anim.Release * anim.Gain, anim.Attack * anim.Gain);

                            // The updated entry is stored back so that the next frame's ramp
                            // starts from this Gain.
                            animations[j] = anim;
                        }
                    }
                }
                #endregion
            }

            #region Kabina

            // The cab model is drawn at the first carriage whenever the camera is in cab mode,
            // regardless of skip, as long as that model has been registered.
            if (environment.Camera.typ == Kamera.CameraType.Kabina) {
                if (modelsByName.ContainsKey(Resources.StringTable.Text244()))
                    DrawModel(carriages[0].Transform, Resources.StringTable.Text244());
            }
            #endregion
        }

        /// <summary>
        /// Draws each enabled linked part of kind 1 whose Sides and Segments match a door's
        /// Elevation and Rotation. The door's Elevation also serves as the carriage index.
        /// </summary>
        private void DrawLinkedParts() {
            for (int i = 0; i < doors.Count; i++) {
                ObjectSettings door = doors[i];
                for (int j = 0; j < linkedParts.Count; j++) {
                    if (linkedParts[j].Kind == 1 && door.Elevation == linkedParts[j].Sides && linkedParts[j].Segments == door.Rotation && linkedParts[j].IsEnabled) {
                        ViewSettings part = linkedParts[j];
                        Matrix carriageWorld = carriages[(int)door.Elevation].Transform;

                        // With TextureIndex 0, the part is offset by Scale X and Y on the X and Z
                        // axes and turned by door.MaxSpeed times the part's Elevation, in degrees.
                        if (door.TextureIndex == 0) {
                            Vector3 partOffset = new Vector3(part.Scale.X, 0f, part.Scale.Y);
                            Matrix partRotation = GeometryUtil.RotationYDegrees(door.MaxSpeed * part.Elevation);

                            // A ShapeCount of -1 attaches the part directly to the door frame:
                            // first the door's Drag rotation, then its Position, then the carriage
                            // transform.
                            if (part.ShapeCount == -1) {
                                Matrix doorWorld = GeometryUtil.RotationYDegrees(door.Drag) * Matrix.CreateTranslation(door.Position) * carriageWorld;
                                part.World = partRotation * Matrix.CreateTranslation(partOffset) * doorWorld;
                            } else {
                                part.World = partRotation * Matrix.CreateTranslation(partOffset);

                                int match = 0;
                                // Otherwise the part is chained onto the World of the
                                // ShapeCount-th matching part for the same door, counting from 0.
                                // Parts earlier in the list already hold this frame's World, while
                                // later ones still hold the last frame's.
                                for (int k = 0; k < linkedParts.Count; k++) {
                                    if (linkedParts[k].Kind == 1 && linkedParts[k].Segments == door.Rotation && linkedParts[k].Sides == door.Elevation) {
                                        if (match == part.ShapeCount) {
                                            part.World *= linkedParts[k].World;
                                            break;
                                        }
                                        match++;
                                    }
                                }
                            }

                            DrawModel(part.World, part.Identifier);
                        } else if (door.TextureIndex == 1) {
                            Model model = modelsByName[part.Identifier];
                            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
                            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
                            Matrix doorLocal = GeometryUtil.RotationYDegrees(door.Drag) * Matrix.CreateTranslation(door.Position);

                            foreach (ModelMesh modelMesh in model.Meshes) {
                                bool leftLeaf = modelMesh.Name == Resources.StringTable.aFE();
                                if (!leftLeaf && modelMesh.Name != Resources.StringTable.aLR()) continue;

                                // Below 2, MaxSpeed moves both leaves along -X. From 2 up they
                                // stop at X = -2 and then slide apart on Z. Example: 1.5 gives
                                // (-1.5, 0, 0), and 3 gives Z = -1 for the aFE leaf and +1 for the
                                // other.
                                if (door.MaxSpeed < 2f)
                                    part.World = Matrix.CreateTranslation(new Vector3(-door.MaxSpeed, 0f, 0f));
                                else if (leftLeaf)
                                    part.World = Matrix.CreateTranslation(new Vector3(-2f, 0f, -door.MaxSpeed + 2f));
                                else
                                    part.World = Matrix.CreateTranslation(new Vector3(-2f, 0f, door.MaxSpeed - 2f));

                                foreach (BasicEffect basicEffect in modelMesh.Effects) {
                                    basicEffect.FogEnabled = environment.Light.jeMlha;
                                    basicEffect.FogColor = environment.Light.mlhaBarva;
                                    basicEffect.FogStart = 100;
                                    basicEffect.FogEnd = environment.Light.mlhaKonec;
                                    basicEffect.LightingEnabled = true;
                                    basicEffect.DirectionalLight0.Enabled = true;
                                    basicEffect.DirectionalLight0.Direction = environment.Light.smer;
                                    // Unlike DrawModel, no signal brightness is applied here, so
                                    // these leaves always get the full light colours.
                                    basicEffect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1;
                                    basicEffect.AmbientLightColor = environment.Light.barvaV1;
                                    basicEffect.View = environment.Camera.MaticeView();
                                    basicEffect.Projection = environment.Camera.MaticeProjection();
                                    basicEffect.World = boneTransforms[modelMesh.ParentBone.Index] * part.World * doorLocal * carriageWorld;
                                }

                                modelMesh.Draw();
                            }
                        }

                        // The computed World is stored back so that later parts can chain onto it.
                        linkedParts[j] = part;
                    }
                }
            }
        }

        /// <summary>
        /// Both methods read or write the same camera controller flag that Draw sets back to true.
        /// </summary>
        public bool IsRunning() {
            return cameraController.isRunning;
        }

        public void SetActive(bool running) {
            cameraController.isRunning = running;
        }

        /// <summary>
        /// Raises any of the nine stats below zero to zero and leaves larger values unchanged.
        /// </summary>
        public void ClampStats() {
            if (fuelLevel < 0) fuelLevel = 0;
            if (oilPressure < 0) oilPressure = 0;
            if (fogDensity < 0) fogDensity = 0;
            if (brakePressure2 < 0) brakePressure2 = 0;
            if (demandThree < 0) demandThree = 0;
            if (batteryLevel < 0) batteryLevel = 0;
            if (cloudCover < 0) cloudCover = 0;
            if (flags16 < 0) flags16 = 0;
            if (demandTwo < 0) demandTwo = 0;
        }

        public string GetTitle() {
            // The nine values are passed in this fixed order, so each placeholder from {0} to {8}
            // in the uL format maps to the stat at that position.
            return string.Format(Resources.StringTable.uL(), new object[]{ flags16,
                                                             fuelLevel,
                                                             cloudCover,
                                                             demandTwo,
                                                             oilPressure,
                                                             fogDensity,
                                                             brakePressure2,
                                                             batteryLevel,
                                                             demandThree,
                                                           });
        }
        /// <summary>
        /// Joins the Order of every fixed item, separated by Text342, and then appends Text342 and
        /// the sum of their Index values. Example: two fixed items with Orders 2 and 4 and Indexes
        /// 5 and 7 end in 2, 4 and then 12.
        /// </summary>
        public void BuildSignalText() {
            int total = 0;
            string text = Resources.StringTable.Text48();

            for (int j = 0; j < items.Count; j++) {
                RenderFlags item = items[j];
                if (item.IsFixed) {
                    if (text != Resources.StringTable.Text48())
                        text += Resources.StringTable.Text342();

                    total += item.Index;
                    text += item.Order;
                }
            }

            config.pendingText = text + Resources.StringTable.Text342() + total;
        }

        /// <summary>
        /// With renumber true, it rewrites every item's Order and adds nothing. Otherwise it
        /// appends one fixed item built from the arguments.
        /// </summary>
        public void SetSignalGroup(bool renumber, int index = 0, bool hidden = false, int status = 0, string note = "", ushort code = 0) {
            if (renumber) {

                ushort hiddenCount = 0;
                ushort shownCount = 0;
                ushort hiddenOrder = 0;
                ushort shownOrder = 0;

                for (int i = 0; i < items.Count(); i++) {
                    RenderFlags item = items[i];
                    if (item.IsHidden) hiddenCount++;
                    if (!item.IsHidden) shownCount++;
                }

                // When hidden and shown items are mixed, hidden ones are numbered from 1 and shown
                // ones from hiddenCount + 3. Example: items hidden, shown, hidden, shown get 1, 5,
                // 2, 6.
                if (hiddenCount > 0 && shownCount > 0) {

                    hiddenOrder = 1;
                    shownOrder = 2;

                    for (int i = 0; i < items.Count(); i++) {
                        RenderFlags item = items[i];

                        if (item.IsHidden) {
                            item.Order = hiddenOrder;
                            hiddenOrder++;
                        } else {
                            item.Order = (ushort)(shownOrder + hiddenCount + 1);
                            shownOrder++;
                        }

                        items[i] = item;
                    }

                } else {
                    // If all items are hidden or all are shown, they are numbered 0, 1, 2 and so
                    // on in list order.
                    for (int i = 0; i < items.Count(); i++) {
                        RenderFlags item = items[i];
                        item.Order = shownOrder;
                        items[i] = item;
                        shownOrder++;
                    }
                }

                return;
            }

            RenderFlags newItem = new RenderFlags();
            // index is stored as a ushort and status as a byte, so only values from 0 to 65535 and
            // from 0 to 255 keep their value. New items start with Order 0 until the next
            // renumbering.
            newItem.Index = (ushort)index;
            newItem.IsHidden = hidden;
            newItem.Status = (byte)status;
            newItem.Note = note;
            newItem.IsFixed = true;
            newItem.Order = 0;
            newItem.Code = code;
            items.Add(newItem);
        }
        #endregion
    }
}
