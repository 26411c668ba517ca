/*
 * Draws the vehicle body, its joint segments, its attached parts and the nearby scene objects, and
 * maps the vehicle's live control state into per-mesh states. SetVisible is the main draw pass. It
 * reads the camera flags to decide which groups to draw, and it finishes with a culled pass over
 * EffectList that runs even when effectsOnly is set. Reset fills sceneData.MeshStates from fields
 * such as direction, the indicator flags, the door flags, ignitionStage and compressorTimer, then
 * draws the meshes that depend on those states. ModelCache and BoneCache are filled together by
 * LoadModel and read by DrawModel and by every ModelCache lookup here, so each key must be loaded
 * before it is drawn. PlaySound fills SoundCache with one instance per remapped key.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using Simulation2;

namespace Simulation
{
    internal partial class DrivingScreen : IGameScreen
    {
        /// <summary>
        /// With effectsOnly true, everything inside the first block is skipped: the body, joint
        /// segments, parts, announcement, sliders and triggers. Only the EffectList pass at the end
        /// still runs.
        /// </summary>
        public void SetVisible(bool effectsOnly)
        {
            if (!effectsOnly)
            {
                // Since the second group already needs isLoading, the first group reduces to typ
                // == Kabina. The body group is therefore skipped only when typ is Kabina,
                // isLoading is true, both pohledLeveZrcatko and pohledPraveZrcatko are false, and
                // pohledSberace is false. For example, with isLoading false the body is always
                // drawn.
                if (!((resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || !sceneData.isLoading) && (sceneData.isLoading && !resources.Camera.pohledLeveZrcatko && !resources.Camera.pohledPraveZrcatko)) || resources.Camera.pohledSberace)
                {
                    // The model key depends on rezimZrcatka and edl both being true. Either
                    // variant is drawn with Transforms[0] through DrawModel, so it must already be
                    // in ModelCache and BoneCache.
                    if (resources.Camera.rezimZrcatka && edl)
                    {
                        DrawModel(Transforms[0], StringTable.aGX());
                    }
                    else
                    {
                        DrawModel(Transforms[0], StringTable.aGW());
                    }
                    // Articulated vehicles get a row of joint segments placed by BindPoses and a
                    // second body drawn with Transforms[1].
                    if (isArticulated)
                    {
                        // The bound is Weights[1] + 1, so the loop runs i = 0 up to the floor of
                        // Weights[1]. For Weights[1] = 4 it draws five segments, and BindPoses
                        // needs at least five entries.
                        for (ushort i = 0; i < Weights[1] + 1f; i++)
                        {
                            ushort effectSlot = 5;
                            // With hasMiddleJoint, the segment at index (int)(Weights[1] / 2) uses
                            // modelInstances[6] and the rest use modelInstances[5]. For Weights[1]
                            // = 4 or 5 that is segment 2.
                            if (hasMiddleJoint && i == (int)(Weights[1] / 2f))
                                effectSlot = 6;
                            modelInstances[(int)effectSlot].Draw(resources.Camera.MaticeView(), resources.Camera.MaticeProjection(), BindPoses[(int)i]);
                        }
                        if (resources.Camera.rezimZrcatka && edl)
                        {
                            DrawModel(Transforms[1], StringTable.aGY());
                        }
                        else
                        {
                            DrawModel(Transforms[1], StringTable.agA());
                        }
                    }

                    // Each Effects entry picks its model by SegmentIndex. PrimaryMatrix is drawn
                    // when indexAktivniKamery is 0 or 2, and SecondaryMatrix when it is 1 or less.
                    // So 0 draws both, 1 draws the secondary only, 2 draws the primary only, and 3
                    // or more draws neither.
                    for (ushort partIndex = 0; partIndex < Effects.Length; partIndex++)
                    {
                        if (resources.Camera.indexAktivniKamery == 0 || resources.Camera.indexAktivniKamery == 2)
                            modelInstances[(int)Effects[(int)partIndex].SegmentIndex].Draw(resources.Camera.MaticeView(), resources.Camera.MaticeProjection(), Effects[(int)partIndex].PrimaryMatrix);
                        if (resources.Camera.indexAktivniKamery <= 1)
                            modelInstances[(int)Effects[(int)partIndex].SegmentIndex].Draw(resources.Camera.MaticeView(), resources.Camera.MaticeProjection(), Effects[(int)partIndex].SecondaryMatrix);
                    }
                    // The same part drawing is called with true from Reset.
                    inputHandler.DrawParts(Transforms, basePath, false);
                    // Under rezimZrcatka the extra models, the bone nodes and modelInstances[8]
                    // are left out, but the announcement below still runs.
                    if (!resources.Camera.rezimZrcatka)
                    {
                        // Each of these two instances is drawn only once it reports IsLoaded.
                        // Their world matrix is ProjectionBuffer or CameraMatrix applied before
                        // the Transforms[0] body placement.
                        if (modelInstances[2].IsLoaded)
                            modelInstances[2].Draw(resources.Camera.MaticeView(), resources.Camera.MaticeProjection(), ProjectionBuffer * Transforms[0]);
                        if (modelInstances[3].IsLoaded)
                            modelInstances[3].Draw(resources.Camera.MaticeView(), resources.Camera.MaticeProjection(), CameraMatrix * Transforms[0]);

                        // Every bone node redraws all meshes of MainModel unlit, with the node's
                        // World. Nodes whose MaterialId is outside 80..120 inclusive, and all
                        // nodes when textureCount is 0, take Textures[nodeIndex], so Textures must
                        // cover every node index. MaterialId 100..120 takes
                        // DiffuseTextures[textureIndex]. MaterialId 80..99 takes
                        // NormalTextures[textureIndex]. Example: MaterialId 90 with textureCount 3
                        // uses NormalTextures.
                        for (int nodeIndex = 0; nodeIndex < boneNodes.Count; nodeIndex++)
                        {
                            BoneNode item = boneNodes[nodeIndex];
                            if (!(item.MaterialId >= 80 && item.MaterialId <= 120) || textureCount == 0)
                            {
                                foreach (ModelMesh modelMesh in MainModel.Meshes)
                                {
                                    foreach (BasicEffect basicEffect in modelMesh.Effects)
                                    {
                                        basicEffect.Texture = Textures[nodeIndex];
                                        basicEffect.View = resources.Camera.MaticeView();
                                        basicEffect.Projection = resources.Camera.MaticeProjection();
                                        basicEffect.LightingEnabled = false;
                                        basicEffect.DirectionalLight0.Enabled = false;
                                        // Group 0 nodes follow Transforms[0]. Any other Group
                                        // value follows Transforms[1], so on a vehicle that is not
                                        // articulated Transforms[1] must still hold a usable
                                        // matrix.
                                        if (item.Group == 0)
                                            basicEffect.World = item.World * Transforms[0];
                                        else
                                            basicEffect.World = item.World * Transforms[1];
                                    }
                                    // The effects are set in place before each Draw, so Texture
                                    // and World must be rewritten for every node. Otherwise a mesh
                                    // would keep the previous node's values.
                                    modelMesh.Draw();
                                }
                            }
                            else if (item.MaterialId >= 100)
                            {
                                foreach (ModelMesh modelMesh in MainModel.Meshes)
                                {
                                    foreach (BasicEffect basicEffect in modelMesh.Effects)
                                    {
                                        basicEffect.Texture = DiffuseTextures[(int)textureIndex];
                                        basicEffect.View = resources.Camera.MaticeView();
                                        basicEffect.Projection = resources.Camera.MaticeProjection();
                                        basicEffect.LightingEnabled = false;
                                        basicEffect.DirectionalLight0.Enabled = false;
                                        if (item.Group == 0)
                                            basicEffect.World = item.World * Transforms[0];
                                        else
                                            basicEffect.World = item.World * Transforms[1];
                                    }
                                    modelMesh.Draw();
                                }
                            }
                            else
                            {
                                foreach (ModelMesh modelMesh in MainModel.Meshes)
                                {
                                    foreach (BasicEffect basicEffect in modelMesh.Effects)
                                    {
                                        basicEffect.Texture = NormalTextures[(int)textureIndex];
                                        basicEffect.View = resources.Camera.MaticeView();
                                        basicEffect.Projection = resources.Camera.MaticeProjection();
                                        basicEffect.LightingEnabled = false;
                                        basicEffect.DirectionalLight0.Enabled = false;
                                        if (item.Group == 0)
                                            basicEffect.World = item.World * Transforms[0];
                                        else
                                            basicEffect.World = item.World * Transforms[1];
                                    }
                                    modelMesh.Draw();
                                }
                            }
                        }

                        // The second clause repeats the type test, so this reduces to typ ==
                        // Kabina or not IsDragging. The world is PreviousMatrix, then
                        // CurrentMatrix, then the body transform. Reset draws the same chain again
                        // with a driver offset.
                        if (resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || (resources.Camera.typ != JalnoNex.Kamera.CameraType.Kabina && !sceneData.IsDragging))
                        {
                            modelInstances[8].Draw(resources.Camera.MaticeView(), resources.Camera.MaticeProjection(), PreviousMatrix * CurrentMatrix * Transforms[0]);
                        }
                    }
                }
                // The displayed text is lineName, Text249 and lineVariant joined in that order.
                // stopPoints must have at least two entries because index 1 is passed.
                if (announcementsOn)
                {
                    gameScreen.UpdateAndDraw(lineName + StringTable.Text249() + lineVariant, Level, position, stopPoints[1], Throttle, rotation);
                }
                // Sliders and triggers are scene objects carried with the body, and all of them
                // are left out under rezimZrcatka.
                if (!resources.Camera.rezimZrcatka)
                {
                    // This reduces to: not dragging, or the camera type is Kabina.
                    if (!sceneData.IsDragging || (sceneData.IsDragging && resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina))
                    {
                        for (int objectIndex = 0; objectIndex < sceneData.Sliders.Count; objectIndex++)
                        {
                            // XNA multiplies row vectors, so the leftmost matrix is applied first.
                            // Each slider is turned about Y by its Scale value in degrees, then
                            // placed by its own Transform, then carried by Transforms[0].
                            Matrix objectWorld = GeometryUtil.RotationYDegrees(sceneData.Sliders[objectIndex].Scale) * sceneData.Sliders[objectIndex].Transform * Transforms[0];
                            // Bounds is rebuilt only from the mesh whose Name equals the slider's
                            // Tag. If no mesh matches, the previous Bounds stays in place.
                            foreach (ModelMesh modelMesh in ModelCache[sceneData.Sliders[objectIndex].Name].Meshes)
                            {
                                if (modelMesh.Name == sceneData.Sliders[objectIndex].Tag)
                                {
                                    sceneData.Sliders[objectIndex].Bounds = JalnoNex.Mesh3D.VytvoritBoundingBox(modelMesh, BoneCache[sceneData.Sliders[objectIndex].Name][modelMesh.ParentBone.Index], objectWorld);
                                }
                            }
                            // Visible stores the frustum test on the bounds just computed. The
                            // draw loop that follows does not read it.
                            sceneData.Sliders[objectIndex].Visible = resources.Camera.JeKolizeFrustum(sceneData.Sliders[objectIndex].Bounds);
                            foreach (ModelMesh modelMesh in ModelCache[sceneData.Sliders[objectIndex].Name].Meshes)
                            {
                                foreach (BasicEffect basicEffect in modelMesh.Effects)
                                {
                                    // Fog starts at a fixed distance of 100, while its color, end
                                    // distance and on/off state come from resources.Light. The
                                    // same block appears in every lit draw in this file.
                                    basicEffect.FogEnabled = resources.Light.jeMlha;
                                    basicEffect.FogColor = resources.Light.mlhaBarva;
                                    basicEffect.FogStart = 100f;
                                    basicEffect.FogEnd = resources.Light.mlhaKonec;
                                    basicEffect.LightingEnabled = true;
                                    basicEffect.DirectionalLight0.Enabled = true;
                                    basicEffect.DirectionalLight0.Direction = resources.Light.smer;
                                    basicEffect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                    basicEffect.AmbientLightColor = resources.Light.barvaV1;
                                    basicEffect.View = resources.Camera.MaticeView();
                                    basicEffect.Projection = resources.Camera.MaticeProjection();
                                    basicEffect.World = BoneCache[sceneData.Sliders[objectIndex].Name][modelMesh.ParentBone.Index] * objectWorld;
                                    // Only the tagged mesh has its texture replaced. In the Kabina
                                    // view, for Layer 0, once pocetSnimkuGenerovaniZrcatka is
                                    // above 0, it shows the slider's own Texture unlit. Otherwise
                                    // it shows the cached texture at Path with lighting on.
                                    // Untagged meshes keep whatever texture their effect already
                                    // had.
                                    if (modelMesh.Name == sceneData.Sliders[objectIndex].Tag)
                                    {
                                        if (resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && sceneData.Sliders[objectIndex].Layer == 0 && resources.Camera.pocetSnimkuGenerovaniZrcatka > 0)
                                        {
                                            basicEffect.Texture = sceneData.Sliders[objectIndex].Texture;
                                            basicEffect.LightingEnabled = false;
                                            basicEffect.DirectionalLight0.Enabled = false;
                                        }
                                        else
                                        {
                                            basicEffect.Texture = TextureCache[sceneData.Sliders[objectIndex].Path];
                                        }
                                    }
                                }
                                modelMesh.Draw();
                            }
                        }
                    }
                    // Triggers are drawn whenever rezimZrcatka is off, whatever the IsDragging
                    // state. Their world is the bone transform, then Bind, then the body transform
                    // Transforms[0].
                    for (int propIndex = 0; propIndex < sceneData.Triggers.Count; propIndex++)
                    {
                        foreach (ModelMesh modelMesh in ModelCache[sceneData.Triggers[propIndex].BoneName].Meshes)
                        {
                            foreach (BasicEffect basicEffect in modelMesh.Effects)
                            {
                                basicEffect.FogEnabled = resources.Light.jeMlha;
                                basicEffect.FogColor = resources.Light.mlhaBarva;
                                basicEffect.FogStart = 100f;
                                basicEffect.FogEnd = resources.Light.mlhaKonec;
                                basicEffect.LightingEnabled = true;
                                basicEffect.DirectionalLight0.Enabled = true;
                                basicEffect.DirectionalLight0.Direction = resources.Light.smer;
                                basicEffect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                                basicEffect.AmbientLightColor = resources.Light.barvaV1;
                                basicEffect.View = resources.Camera.MaticeView();
                                basicEffect.Projection = resources.Camera.MaticeProjection();
                                basicEffect.World = BoneCache[sceneData.Triggers[propIndex].BoneName][modelMesh.ParentBone.Index] * sceneData.Triggers[propIndex].Bind * Transforms[0];
                            }
                            modelMesh.Draw();
                        }
                    }
                }
            }

            // The lift is applied last to every EffectList mesh, so it always moves the result 8
            // units up in world Y.
            Matrix lift = Matrix.CreateTranslation(new Vector3(0f, 8f, 0f));
            // partMatrix lives outside the mesh loop. A mesh whose name matches none of the seven
            // names below reuses the matrix from the previous mesh, and the very first such mesh
            // gets the all-zero default.
            Matrix partMatrix = default(Matrix);
            for (int stateIndex = 0; stateIndex < EffectList.Count; stateIndex++)
            {
                // Entries that are hidden, or that have WasLit set, are neither culled nor drawn.
                if (!EffectList[stateIndex].IsVisible || EffectList[stateIndex].WasLit) continue;
                // The shared Bounds field is reused as the culling box. Its center is the entry's
                // last position raised by 36, and its size is whatever Bounds already holds.
                Bounds.Center = EffectList[stateIndex].LastPosition;
                Bounds.Center.Y += 36f;
                if (resources.Camera.JeKolizeFrustum(Bounds, 0))
                {
                    SimulationState state = EffectList[stateIndex];
                    // The model key joins afc() with ColumnCount, so each ColumnCount value needs
                    // its own loaded model. ColumnCount also indexes Positions, Normals and
                    // TexCoords3D.
                    foreach (ModelMesh modelMesh in ModelCache[StringTable.afc() + state.ColumnCount].Meshes)
                    {
                        // The first pair of names tilts about X by plus or minus 0.65 times Volume
                        // around a Positions offset. The next pair tilts by the full Volume around
                        // a Normals offset. The third pair adds a TexCoords3D translation before
                        // that tilt. The last name only turns. Every case ends with the OffsetZ
                        // turn about Y. Example: Volume 20 gives plus or minus 13 degrees for the
                        // first pair and plus or minus 20 for the others.
                        if (modelMesh.Name == StringTable.aIc())
                            partMatrix = GeometryUtil.RotationXDegrees(state.Volume * 0.65f) * Matrix.CreateTranslation(Positions[state.ColumnCount]) * GeometryUtil.RotationYDegrees(state.OffsetZ);
                        else if (modelMesh.Name == StringTable.aID())
                            partMatrix = GeometryUtil.RotationXDegrees(-state.Volume * 0.65f) * Matrix.CreateTranslation(Positions[state.ColumnCount]) * GeometryUtil.RotationYDegrees(state.OffsetZ);
                        else if (modelMesh.Name == StringTable.aId())
                            partMatrix = GeometryUtil.RotationXDegrees(-state.Volume) * Matrix.CreateTranslation(Normals[state.ColumnCount]) * GeometryUtil.RotationYDegrees(state.OffsetZ);
                        else if (modelMesh.Name == StringTable.aIE())
                            partMatrix = GeometryUtil.RotationXDegrees(state.Volume) * Matrix.CreateTranslation(Normals[state.ColumnCount]) * GeometryUtil.RotationYDegrees(state.OffsetZ);
                        else if (modelMesh.Name == StringTable.aIe())
                            partMatrix = Matrix.CreateTranslation(TexCoords3D[state.ColumnCount]) * GeometryUtil.RotationXDegrees(state.Volume) * Matrix.CreateTranslation(Normals[state.ColumnCount]) * GeometryUtil.RotationYDegrees(state.OffsetZ);
                        else if (modelMesh.Name == StringTable.aIF())
                            partMatrix = Matrix.CreateTranslation(TexCoords3D[state.ColumnCount]) * GeometryUtil.RotationXDegrees(-state.Volume) * Matrix.CreateTranslation(Normals[state.ColumnCount]) * GeometryUtil.RotationYDegrees(state.OffsetZ);
                        else if (modelMesh.Name == StringTable.aIf())
                            partMatrix = GeometryUtil.RotationYDegrees(state.OffsetZ);

                        foreach (BasicEffect basicEffect in modelMesh.Effects)
                        {
                            basicEffect.FogEnabled = resources.Light.jeMlha;
                            basicEffect.FogColor = resources.Light.mlhaBarva;
                            basicEffect.FogStart = 100f;
                            basicEffect.FogEnd = resources.Light.mlhaKonec;
                            basicEffect.LightingEnabled = true;
                            basicEffect.DirectionalLight0.Enabled = true;
                            basicEffect.DirectionalLight0.Direction = resources.Light.smer;
                            basicEffect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                            basicEffect.AmbientLightColor = resources.Light.barvaV1;
                            basicEffect.View = resources.Camera.MaticeView();
                            basicEffect.Projection = resources.Camera.MaticeProjection();
                            // RowCount picks the texture, and ColumnCount picks the model.
                            basicEffect.Texture = SpecularTextures[state.RowCount];
                            // The order is: mesh-specific motion, then the mesh's bone pose from
                            // load time, then the entry's position, then the lift.
                            basicEffect.World = partMatrix * BoneCache[StringTable.afc() + state.ColumnCount][modelMesh.ParentBone.Index] * Matrix.CreateTranslation(state.LastPosition) * lift;
                        }
                        modelMesh.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the vehicle's live state into sceneData.MeshStates, keyed by each entry's Frame
        /// code, then draws the meshes that read those states. The states are written before any
        /// drawing, so each draw sees the current values.
        /// </summary>
        public void Reset()
        {
            // useAlternateState is true whenever the input handler's non-detailed state is above
            // 0.
            sceneData.useAlternateState = inputHandler.GetState(false) > 0;
            for (int i = 0; i < sceneData.MeshStates.Length; i++)
            {
                // Frame codes not listed here leave that entry's Blend, Loop and Enabled as they
                // were. Codes 16, 17 and 1015 all copy ignitionStage into Blend.
                switch (sceneData.MeshStates[i].Frame)
                {
                    case 16:
                        sceneData.MeshStates[i].Blend = ignitionStage;
                        break;
                    case 17:
                        sceneData.MeshStates[i].Blend = ignitionStage;
                        break;
                    case 1000:
                        sceneData.MeshStates[i].Loop = inputHandler.GetState(false) > 0;
                        break;
                    case 1001:
                        // Loop needs engineRunning plus either an expired StateTimer (0 or below)
                        // or a positive state. Blend takes the detailed state from GetState(true).
                        sceneData.MeshStates[i].Loop = engineRunning && (inputHandler.StateTimer <= 0f || inputHandler.GetState(false) > 0);
                        sceneData.MeshStates[i].Blend = inputHandler.GetState(true);
                        break;
                    case 1002:
                        // Codes 1002, 1003 and 1004 follow direction values 1, 0 and -1. Only one
                        // of the three has Loop true at a time, as long as direction holds one of
                        // those values.
                        sceneData.MeshStates[i].Blend = direction == 1 ? 1 : 0;
                        sceneData.MeshStates[i].Loop = (direction == 1);
                        break;
                    case 1003:
                        sceneData.MeshStates[i].Loop = (direction == 0);
                        break;
                    case 1004:
                        sceneData.MeshStates[i].Blend = direction == -1 ? 1 : 0;
                        sceneData.MeshStates[i].Loop = (direction == -1);
                        break;
                    case 1005:
                        sceneData.MeshStates[i].Blend = stopBrakeManual ? 1 : 0;
                        break;
                    case 1006:
                        sceneData.MeshStates[i].Blend = handbrakeOn ? 1 : 0;
                        break;
                    case 1007:
                        // Blend is 0 when bothActive is set, even if leftActive or rightActive is
                        // also set. Otherwise leftActive gives 1 and rightActive gives -1. For
                        // example, left and right both set without bothActive gives 1.
                        sceneData.MeshStates[i].Blend = (bothActive ? 0 : (leftActive ? 1 : (rightActive ? -1 : 0)));
                        break;
                    case 1008:
                        sceneData.MeshStates[i].Loop = frontDoorActive;
                        break;
                    case 1009:
                        sceneData.MeshStates[i].Loop = rearDoorsActive;
                        break;
                    case 1010:
                        sceneData.MeshStates[i].Loop = brakeTestActive;
                        break;
                    case 1015:
                        sceneData.MeshStates[i].Blend = ignitionStage;
                        break;
                    case 1017:
                        sceneData.MeshStates[i].Loop = ProjectileList[1].Latched;
                        break;
                    case 1018:
                        sceneData.MeshStates[i].Loop = ProjectileList[2].Latched;
                        break;
                    case 1019:
                        sceneData.MeshStates[i].Loop = ProjectileList[3].Latched;
                        break;
                    case 1100:
                        // 1100 is on only while indicatorTimer is positive and at least one of the
                        // three indicator flags is set. The compressor pass below can override it.
                        sceneData.MeshStates[i].Loop = (indicatorTimer > 0f && (bothActive || leftActive || rightActive));
                        break;
                    case 1101:
                        sceneData.MeshStates[i].Loop = handbrakeOn;
                        break;
                    case 1102:
                        sceneData.MeshStates[i].Loop = inputHandler.GetState(false) > 0;
                        break;
                    case 1103:
                        sceneData.MeshStates[i].Loop = inputHandler.GetPartState(SlotKind.Slot13);
                        break;
                    case 1104:
                        sceneData.MeshStates[i].Loop = isVisible;
                        break;
                    case 1105:
                        sceneData.MeshStates[i].Loop = false;
                        break;
                    case 1106:
                        sceneData.MeshStates[i].Loop = false;
                        break;
                    case 1107:
                        sceneData.MeshStates[i].Loop = inputHandler.GetPartState(SlotKind.Slot4);
                        break;
                    case 1108:
                        sceneData.MeshStates[i].Loop = inputHandler.GetPartState(SlotKind.Slot8);
                        break;
                    case 1109:
                        sceneData.MeshStates[i].Loop = inputHandler.GetState(false) == 2;
                        break;
                    case 1110:
                        // 1110 and 1111 are on only in ignition stage 1 while compressorTimer is
                        // strictly between 0 and 6.77.
                        sceneData.MeshStates[i].Loop = (ignitionStage == 1 && compressorTimer > 0f && compressorTimer < 6.77f);
                        break;
                    case 1111:
                        sceneData.MeshStates[i].Loop = (ignitionStage == 1 && compressorTimer > 0f && compressorTimer < 6.77f);
                        break;
                    case 1112:
                        sceneData.MeshStates[i].Loop = inputHandler.GetPartState(SlotKind.Slot0);
                        break;
                    case 1113:
                        sceneData.MeshStates[i].Loop = false;
                        break;
                    case 1114:
                        sceneData.MeshStates[i].Loop = (indicatorTimer > 0f && (bothActive || leftActive));
                        break;
                    case 1115:
                        sceneData.MeshStates[i].Loop = (indicatorTimer > 0f && (bothActive || rightActive));
                        break;
                    case 1116:
                        // 1116 needs brakeInput above 20 and absSpeed above 10, both strict. For
                        // example, absSpeed exactly 10 keeps it off.
                        sceneData.MeshStates[i].Loop = (brakeInput > 20f && absSpeed > 10f);
                        break;
                    case 1117:
                        sceneData.MeshStates[i].Loop = doorsMoving;
                        break;
                    case 1118:
                        sceneData.MeshStates[i].Loop = stopBrakeOn;
                        break;
                    case 1210:
                        sceneData.MeshStates[i].Blend = bothActive ? 1 : 0;
                        // Blend follows bothActive alone, while Enabled also needs a running
                        // indicator timer and an ignition stage above 0.
                        sceneData.MeshStates[i].Enabled = (bothActive && indicatorTimer > 0f && ignitionStage > 0);
                        break;
                    case 1225:
                        sceneData.MeshStates[i].Enabled = doorsMoving;
                        break;
                    case 1227:
                        // VariantIndex 1 becomes Blend 0. ProjectileList is read at indices 0 to
                        // 3, so it needs at least four entries.
                        sceneData.MeshStates[i].Blend = ProjectileList[0].VariantIndex - 1;
                        break;
                    case 1228:
                        sceneData.MeshStates[i].Enabled = heaterOn;
                        break;
                    case 1229:
                        sceneData.MeshStates[i].Enabled = heaterOn;
                        break;
                    case 1244:
                        sceneData.MeshStates[i].Blend = brakeTestActive ? 1 : 0;
                        break;
                    case 1247:
                        sceneData.MeshStates[i].Enabled = frontDoorActive;
                        break;
                    case 1248:
                        sceneData.MeshStates[i].Enabled = rearDoorsActive;
                        break;
                }
                // While compressorTimer is above 0 and below 6.77, this second pass replaces Loop
                // for the listed 11xx codes, so it wins over the first switch. Example: at 3.12,
                // codes 1100, 1103, 1106 and 1109 are on, while 1102, 1104, 1105, 1107 and 1113
                // are off. 1108 needs more than 9.00, which the window never reaches, so it is off
                // throughout. 1101 is on whenever handbrakeOn is set. Codes not listed keep their
                // first-pass value.
                if (compressorTimer > 0)
                {
                    if (sceneData.MeshStates[i].Frame >= 1100 && sceneData.MeshStates[i].Frame < 1200 && compressorTimer < 6.77f)
                    {
                        switch (sceneData.MeshStates[i].Frame)
                        {
                            case 1100:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.00f);
                                break;
                            case 1101:
                                sceneData.MeshStates[i].Loop = ((handbrakeOn && compressorTimer > 0) || compressorTimer > 3.10f);
                                break;
                            case 1102:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.20f);
                                break;
                            case 1103:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.00f);
                                break;
                            case 1104:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.15f);
                                break;
                            case 1105:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.25f);
                                break;
                            case 1106:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.00f);
                                break;
                            case 1107:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.15f);
                                break;
                            case 1108:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 9.00f);
                                break;
                            case 1109:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.05f);
                                break;
                            case 1113:
                                sceneData.MeshStates[i].Loop = (compressorTimer > 3.20f);
                                break;
                        }
                    }
                }
            }
            // The cab meshes get the body transform, the mouse position, speed, engine and
            // ignition values, and a factor of 1. They must run after the MeshStates loop above.
            sceneData.DrawMeshes(Transforms[0], new Vector2(MouseInput.X, MouseInput.Y), absSpeed, engineRunning, ignitionStage, 1f);
            // The true flag distinguishes this call from the one in SetVisible.
            inputHandler.DrawParts(Transforms, basePath, true);
            DrawVehicleModels();
            // This is sceneData's own DrawModel, not the private one below.
            sceneData.DrawModel(Transforms[0], 1f);
            // This is the same instance-8 world as in SetVisible, plus a shift by minus
            // poziceRidice. It is drawn with PohledKabina's view and its maticeProjection_dalka
            // rather than the active camera's matrices.
            modelInstances[8].Draw(resources.Camera.PohledKabina.maticeView, resources.Camera.PohledKabina.maticeProjection_dalka, PreviousMatrix * CurrentMatrix * Transforms[0] * Matrix.CreateTranslation(-resources.Camera.poziceRidice));
        }

        public void Configure(int index, float value, bool flag = false)
        {
        }

        /// <summary>
        /// Draws every mesh of a cached model lit and fogged, with the current camera. Each mesh is
        /// placed by its bone's load-time absolute transform followed by world. modelKey must
        /// already be in both ModelCache and BoneCache, or the dictionary lookup throws.
        /// </summary>
        private void DrawModel(Matrix world, string modelKey)
        {
            foreach (ModelMesh modelMesh in ModelCache[modelKey].Meshes)
            {
                foreach (BasicEffect basicEffect in modelMesh.Effects)
                {
                    basicEffect.FogEnabled = resources.Light.jeMlha;
                    basicEffect.FogColor = resources.Light.mlhaBarva;
                    basicEffect.FogStart = 100f;
                    basicEffect.FogEnd = resources.Light.mlhaKonec;
                    basicEffect.LightingEnabled = true;
                    basicEffect.DirectionalLight0.Enabled = true;
                    basicEffect.DirectionalLight0.Direction = resources.Light.smer;
                    basicEffect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                    basicEffect.AmbientLightColor = resources.Light.barvaV1;
                    basicEffect.View = resources.Camera.MaticeView();
                    basicEffect.Projection = resources.Camera.MaticeProjection();
                    basicEffect.World = BoneCache[modelKey][modelMesh.ParentBone.Index] * world;
                }
                modelMesh.Draw();
            }
        }

        /// <summary>
        /// Loads a model only the first time its key is seen, and stores it alongside a
        /// bone-transform array of matching length. Later calls with the same key do nothing, even
        /// if the path differs.
        /// </summary>
        private void LoadModel(string key, string path)
        {
            if (!ModelCache.ContainsKey(key))
            {
                // Every Text307 in the path is replaced by Text138 before the content load.
                path = path.Replace(StringTable.Text307(), StringTable.Text138());
                ModelCache.Add(key, Content.Load<Model>(path));
                BoneCache.Add(key, new Matrix[ModelCache[key].Bones.Count]);
                // Absolute bone transforms are computed once here. DrawModel and the other draws
                // reuse this array rather than recomputing it from the model's bones.
                ModelCache[key].CopyAbsoluteBoneTransformsTo(BoneCache[key]);
            }
        }

        public Vector3 GetPosition()
        {
            return position;
        }

        /// <summary>
        /// Only the Y component of rotation is returned, in whatever unit rotation holds.
        /// </summary>
        public float GetHeading()
        {
            return rotation.Y;
        }

        /// <summary>
        /// Prepares a sound without starting playback. It remaps the key, then creates one
        /// SoundEffectInstance per remapped key in SoundCache, with the given volume, pitch and
        /// looping.
        /// </summary>
        private void PlaySound(string key, string fileName, string folder = "", float volume = 1f, float pitch = 0f, bool looped = false, bool fromContentRoot = false)
        {
            // A folder equal to Text48 is replaced by basePath. The default empty folder is kept
            // unless Text48 equals it.
            if (folder == StringTable.Text48())
                folder = basePath;

            // Each listed key is swapped for its cache key. Some branches also replace the
            // caller's volume with soundVolume, and a few force looping on. Keys that match no
            // branch pass through unchanged. UK and aHD both map to aHM, so whichever loads first
            // fixes that entry's settings.
            if (key == StringTable.aIG())
            {
                key = StringTable.aIT();
                volume = soundVolume;
            }
            else if (key == StringTable.aIg())
            {
                key = StringTable.aIt();
                volume = soundVolume;
            }
            else if (key == StringTable.aIH())
            {
                key = StringTable.aIU();
                volume = soundVolume;
                looped = true;
            }
            else if (key == StringTable.aIh())
            {
                key = StringTable.aIu();
                volume = soundVolume;
            }
            else if (key == StringTable.aII())
            {
                key = StringTable.aIV();
                volume = soundVolume;
            }
            else if (key == StringTable.aIi())
            {
                key = StringTable.aIv();
                volume = soundVolume;
                looped = true;
            }
            else if (key == StringTable.aIJ())
            {
                key = StringTable.aIW();
            }
            else if (key == StringTable.UK())
            {
                key = StringTable.aHM();
            }
            else if (key == StringTable.aIj())
            {
                key = StringTable.aIw();
                volume = soundVolume;
                looped = true;
            }
            else if (key == StringTable.aIK())
            {
                key = StringTable.aIX();
            }
            else if (key == StringTable.aIk())
            {
                key = StringTable.aIx();
            }
            else if (key == StringTable.aIL())
            {
                key = StringTable.aIY();
            }
            else if (key == StringTable.aIl())
            {
                key = StringTable.agK();
            }
            else if (key == StringTable.aIM())
            {
                key = StringTable.agL();
            }
            else if (key == StringTable.aIm())
            {
                key = StringTable.agM();
            }
            else if (key == StringTable.aIN())
            {
                key = StringTable.aIy();
            }
            else if (key == StringTable.aIn())
            {
                key = StringTable.aIZ();
            }
            else if (key == StringTable.aIO())
            {
                key = StringTable.ahS();
            }
            else if (key == StringTable.aIo())
            {
                key = StringTable.aIz();
            }
            else if (key == StringTable.aIP())
            {
                key = StringTable.aiA();
            }
            else if (key == StringTable.UO())
            {
                key = StringTable.aia();
            }
            else if (key == StringTable.aIp())
            {
                key = StringTable.agO();
            }
            else if (key == StringTable.aIQ())
            {
                key = StringTable.ago();
            }
            else if (key == StringTable.aIq())
            {
                key = StringTable.agd();
            }
            else if (key == StringTable.aIR())
            {
                key = StringTable.agb();
            }
            else if (key == StringTable.aIr())
            {
                key = StringTable.agc();
            }
            else if (key == StringTable.aHI())
            {
                key = StringTable.ahA();
            }
            else if (key == StringTable.aHJ())
            {
                key = StringTable.aha();
            }
            else if (key == StringTable.aHK())
            {
                key = StringTable.ahB();
            }
            else if (key == StringTable.aHL())
            {
                key = StringTable.ahb();
            }
            else if (key == StringTable.aHG())
            {
                key = StringTable.ahr();
            }
            else if (key == StringTable.aHH())
            {
                key = StringTable.aIB();
            }
            else if (key == StringTable.aHD())
            {
                key = StringTable.aHM();
            }
            else if (key == StringTable.aHC())
            {
                key = StringTable.aIA();
            }
            else if (key == StringTable.aHE())
            {
                key = StringTable.aIC();
            }
            else if (key == StringTable.aIS())
            {
                key = StringTable.aiB();
            }
            else if (key == StringTable.aHF())
            {
                key = StringTable.ahC();
            }
            else if (key == StringTable.aIs())
            {
                key = StringTable.agU();
            }

            // The check uses the remapped key. An existing entry is left as it is, so a later call
            // cannot change its Volume, Pitch or IsLooped, or its file.
            if (!SoundCache.ContainsKey(key))
            {
                // With fromContentRoot set, the file is opened under the aib() prefix alone.
                // Otherwise the path is Uf(), then folder, then the Text138 separator, then
                // fileName.
                if (fromContentRoot)
                    SoundStream = TitleContainer.OpenStream(StringTable.aib() + fileName);
                else
                    SoundStream = TitleContainer.OpenStream(StringTable.Uf() + folder + StringTable.Text138() + fileName);
                // SoundStream and MainSound are fields overwritten by each new load. Only the
                // instance in SoundCache stays tied to the key.
                MainSound = SoundEffect.FromStream(SoundStream);
                SoundCache.Add(key, MainSound.CreateInstance());
                SoundCache[key].Volume = volume;
                SoundCache[key].Pitch = pitch;
                SoundCache[key].IsLooped = looped;
            }
        }

        /// <summary>
        /// The Corners array itself is returned, so changes made through the result are seen by
        /// this screen too.
        /// </summary>
        public Vector3[] GetPoints()
        {
            return Corners;
        }
    }
}
