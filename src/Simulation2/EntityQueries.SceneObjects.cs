/*
 * Draws cached XNA models using fog and directional light taken from context.Light and view and
 * projection matrices from context.Camera. It also parses '@'-separated scene object lines into
 * billboards, decals and markers, and provides small geometry, phase, lookup and route-caption
 * helpers. Each model is loaded once into a CachedModel that keeps its absolute bone transforms,
 * and every draw method multiplies a mesh's parent-bone transform by the caller's world matrix.
 * ClearAll stops the playing sounds and empties every cache and entity list. After that, each draw
 * call needs its model and texture keys loaded again before it can find them.
 */
namespace Simulation2
{
    using Scenery;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    partial class EntityQueries
    {
        /// <summary>
        /// Looks up the model under modelName + suffix and the texture under textureName + suffix,
        /// so one suffix switches both to the same variant set. Both keys must already be loaded.
        /// When lit, diffuse and ambient light are scaled by a brightness factor. When unlit,
        /// lighting is switched off and only fog and the texture apply.
        /// </summary>
        public void DrawShadedModel(Matrix world, string modelName, string textureName, bool unlit, string suffix, int section)
        {
            float brightness = 1.0f;

            // Brightness is sampled only for a lit draw with a non-negative section, and section
            // -1 keeps the full 1.0. For example, a sampled value of 0.5 halves both the diffuse
            // and the ambient colour below.
            if (!unlit && section > -1) brightness = SampleSection(world.Translation, section);

            foreach (ModelMesh mesh in this.loadedModels[modelName + suffix].Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // BasicEffect objects belong to the model's meshes and keep their settings
                    // between draws, so fog, lighting and matrices are written on every call
                    // rather than once.
                    effect.FogEnabled = context.Light.jeMlha;
                    effect.FogColor = context.Light.mlhaBarva;
                    effect.FogStart = 100;
                    effect.FogEnd = context.Light.mlhaKonec;

                    if (unlit)
                    {
                        effect.LightingEnabled = false;
                        effect.DirectionalLight0.Enabled = false;
                    }
                    else
                    {
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1 * brightness;
                        effect.AmbientLightColor = context.Light.barvaV1 * brightness;
                    }
                    effect.Texture = this.textures[textureName + suffix];
                    effect.View = context.Camera.MaticeView();
                    effect.Projection = context.Camera.MaticeProjection();

                    // bones holds absolute transforms copied when the model was loaded.
                    // Multiplying bone * world first places the mesh inside the model and then
                    // places the model in the scene. In XNA's row-vector convention the left
                    // matrix applies first, so swapping the operands would misplace the meshes.
                    effect.World = this.loadedModels[modelName + suffix].bones[mesh.ParentBone.Index] * world;

                    mesh.Draw();
                }
            }
        }
        /// <summary>
        /// Draws the model stored under StringTable.aEJ() with the texture whose key is
        /// StringTable.afY() followed by the decimal variant number, so variant 3 selects key afY()
        /// + "3". Lighting is not touched here, so the effects keep whatever lighting state earlier
        /// draws left on them.
        /// </summary>
        public void DrawScaledModel(Matrix world, float angle, ushort variant, float height, float width)
        {
            foreach (ModelMesh mesh in this.loadedModels[Resources.StringTable.aEJ()].Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.FogEnabled = context.Light.jeMlha;
                    effect.FogColor = context.Light.mlhaBarva;
                    effect.FogStart = 100;
                    effect.FogEnd = context.Light.mlhaKonec;
                    effect.Texture = this.textures[Resources.StringTable.afY() + variant];
                    effect.View = context.Camera.MaticeView();
                    effect.Projection = context.Camera.MaticeProjection();

                    // Scales X by width and Y by height with Z left at 1, then turns about Y by
                    // angle degrees, then applies world. No bone transform is used, so mesh
                    // offsets stored in the model's bones are not reflected in this draw.
                    effect.World = Matrix.CreateScale(width, height, 1f) * Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * world;
                }

                // Draw runs once per mesh, after all of that mesh's effects have been configured.
                mesh.Draw();
            }
        }
        /// <summary>
        /// Meshes whose name starts with '_' are passed to carModel.DrawMesh with the bone-composed
        /// world, 0.2f and a fixed 1.0f. All other meshes use their BasicEffect at full light. The
        /// first character is read directly, so every mesh name must be non-empty. No texture is
        /// assigned, so each effect keeps the texture it loaded with.
        /// </summary>
        public void DrawModelMeshes(string modelName, Matrix world)
        {
            foreach (ModelMesh mesh in this.loadedModels[modelName].Model.Meshes)
            {
                if (mesh.Name[0] == '_') carModel.DrawMesh(mesh, this.loadedModels[modelName].bones[mesh.ParentBone.Index] * world, 0.2f, 1.0f);
                else
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = context.Light.jeMlha;
                        effect.FogColor = context.Light.mlhaBarva;
                        effect.FogStart = 100;
                        effect.FogEnd = context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1;
                        effect.AmbientLightColor = context.Light.barvaV1;
                        effect.View = context.Camera.MaticeView();
                        effect.Projection = context.Camera.MaticeProjection();

                        effect.World = this.loadedModels[modelName].bones[mesh.ParentBone.Index] * world;
                    }

                    mesh.Draw();
                }
            }
        }
        /// <summary>
        /// Works like DrawModelMeshes, but a non-negative section samples a brightness with
        /// SampleSection. That brightness scales the BasicEffect light and is also passed as the
        /// last argument of carModel.DrawMesh for '_' meshes. Section -1 keeps brightness at 1.0.
        /// </summary>
        public void DrawLitModel(string modelName, Matrix world, int section)
        {
            float brightness = 1.0f;
            if (section > -1) brightness = SampleSection(world.Translation, section);
            foreach (ModelMesh mesh in this.loadedModels[modelName].Model.Meshes)
            {
                if (mesh.Name[0] == '_') carModel.DrawMesh(mesh, this.loadedModels[modelName].bones[mesh.ParentBone.Index] * world, 0.2f, brightness);
                else
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = context.Light.jeMlha;
                        effect.FogColor = context.Light.mlhaBarva;
                        effect.FogStart = 100;
                        effect.FogEnd = context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1 * brightness;
                        effect.AmbientLightColor = context.Light.barvaV1 * brightness;
                        effect.View = context.Camera.MaticeView();
                        effect.Projection = context.Camera.MaticeProjection();

                        effect.World = this.loadedModels[modelName].bones[mesh.ParentBone.Index] * world;
                    }

                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Moves the point distance units along a heading given in degrees, where heading 0 moves
        /// toward -Z. For example, heading 90 with distance 10 subtracts 10 from X and about 0 from
        /// Z. Vector3 is a struct, so only the returned copy changes.
        /// </summary>
        public Vector3 OffsetByHeading(Vector3 position, float heading, float distance)
        {
            position.X -= (float)Math.Sin(MathHelper.ToRadians(heading)) * distance;
            position.Z -= (float)Math.Cos(MathHelper.ToRadians(heading)) * distance;
            return position;
        }
        /// <summary>
        /// Returns first - second wrapped into one half-turn. With absolute set, the result is the
        /// unsigned gap in 0..180. Otherwise it is signed in -180..180. The wrapping assumes both
        /// angles lie in 0..360, so the raw difference stays within one turn either way.
        /// </summary>
        public float AngleDifference(float first, float second, bool absolute = true)
        {
            float difference = first - second;

            // Example traces: 10 and 350 give -340, plus 360 gives 20. 350 and 10 give 340, minus
            // 360 gives -20, which absolute turns into 20. 10 and 30 give -20, which becomes 20
            // only when absolute and stays -20 otherwise.
            if (difference < -180.0f) difference += 360.0f;
            else if (difference < 0.0f && difference >= -180.0f & absolute) difference = difference * (-1.0f);
            else if (difference > 180.0f)
            {
                difference -= 360.0f;
                if (absolute) difference = difference * (-1.0f);
            }

            return difference;
        }
        /// <summary>
        /// Always returns 0.3, whatever points and extra value are passed.
        /// </summary>
        public float GetSpacing(Vector3 from, Vector3 to, uint extra)
        {
            return 0.3f;
        }

        /// <summary>
        /// Playing instances are stopped before the dictionaries are cleared, because after Clear
        /// they can no longer be reached to stop them.
        /// </summary>
        public void ClearAll()
        {
            foreach (KeyValuePair<int, SoundEffectInstance> entry in ambientSounds)
            {
                if (entry.Value.State == SoundState.Playing) entry.Value.Stop();
            }
            foreach (KeyValuePair<int, SoundEffectInstance> entry in channel1Sounds)
            {
                if (entry.Value.State == SoundState.Playing) entry.Value.Stop();
            }
            foreach (KeyValuePair<int, SoundEffectInstance> entry in ambientSounds2)
            {
                if (entry.Value.State == SoundState.Playing) entry.Value.Stop();
            }

            // After the model and texture caches are emptied, every draw method fails to find its
            // keys until they are loaded again.
            this.loadedModels.Clear();
            ambientSounds2.Clear();
            channel1Sounds.Clear();
            ambientSounds.Clear();

            this.textures.Clear();

            platforms.Clear();
            trains.Clear();
            zones.Clear();
            bogies.Clear();
            boundaryMarkers.Clear();
            overheadWires.Clear();
            animatedMeshes.Clear();
            lights.Clear();
            vehicles.Clear();
            lights2.Clear();
            lanes.Clear();
            paths.Clear();
            crossings.Clear();
        }

        /// <summary>
        /// Loads a model through the ContentManager and snapshots its absolute bone transforms
        /// once. Later changes to the model's bones are not seen by draws that read bones.
        /// </summary>
        sealed class CachedModel
        {
            public Model Model;
            public Microsoft.Xna.Framework.Matrix[] bones;

            public CachedModel(ContentManager content, string assetName)
            {
                Model = content.Load<Model>(assetName);
                bones = new Matrix[Model.Bones.Count];
                // The array is sized to Bones.Count because CopyAbsoluteBoneTransformsTo writes
                // one matrix per bone, each already combined with all its parent bones.
                Model.CopyAbsoluteBoneTransformsTo(bones);
            }
        }

        private sealed class LaneNode
        {
            public int Id;

            public Microsoft.Xna.Framework.Vector3 Position;

            public Microsoft.Xna.Framework.Vector3 Direction;

            public Microsoft.Xna.Framework.Vector3 Start;

            public Microsoft.Xna.Framework.Vector3 End;

            public Microsoft.Xna.Framework.Vector3 Control;

            public int Priority;

            public float Speed;

            public float Length;

            public bool IsOpen;

            public int FromId;

            public int ToId;
        }

        /// <summary>
        /// The line is split on '@'. The trimmed first part selects the kind, and the remaining
        /// parts are key=value pairs: billboards go to labels, decals to decals, and markers to
        /// decals2. A first part matching none of the three adds nothing. Each pair must contain
        /// '=', because pair[1] is read unconditionally.
        /// </summary>
        public void ParseObjectLine(string line, int stage, ushort index, string suffix)
        {
            string[] parts = line.Split('@');
            parts[0] = parts[0].Trim();
            if (parts[0] == Resources.StringTable.ul())
            {
                Billboard billboard = new Billboard();

                Vector3 position = new Vector3(0.0f);
                Vector3 rotation = new Vector3(0.0f);

                // Frame defaults to index, and a frame key adds its value to index, so a value of
                // 4 with index 10 gives frame 14.
                billboard.Frame = index;
                billboard.Highlighted = false;
                // Sprite is always 19, and Variant holds stage cast to ushort.
                billboard.Sprite = 19;
                billboard.Variant = (ushort)stage;

                for (ushort i = 1; i < parts.Length; i++)
                {
                    // Each pair has every StringTable.Text102() substring replaced by
                    // StringTable.Text48() before it is split.
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());

                    string[] pair = entry.Split('=');
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();

                    if (key == Resources.StringTable.Text112())
                        billboard.Frame = (ushort)(Convert.ToUInt16(value) + index);
                    else if (key == Resources.StringTable.Text103())
                    {
                        // Five recognised values map to slots 0 to 3, with two of them sharing
                        // slot 3. Any other value leaves Slot at its default of 0.
                        if (value == Resources.StringTable.uM())
                            billboard.Slot = 0;
                        else if (value == Resources.StringTable.um())
                            billboard.Slot = 1;
                        else if (value == Resources.StringTable.uN())
                            billboard.Slot = 2;
                        else if (value == Resources.StringTable.un())
                            billboard.Slot = 3;
                        else if (value == Resources.StringTable.uO())
                            billboard.Slot = 3;
                    }
                    else if (key == Resources.StringTable.uo())
                        billboard.Layer = Convert.ToUInt16(value);
                    else if (key == Resources.StringTable.Text105())
                        position.X = Convert.ToSingle(value);
                    else if (key == Resources.StringTable.Text106())
                        position.Y = Convert.ToSingle(value);
                    else if (key == Resources.StringTable.Text107())
                        position.Z = Convert.ToSingle(value);


                    else if (key == Resources.StringTable.uP())
                        rotation.X = Convert.ToInt16(value);
                    else if (key == Resources.StringTable.up())
                        rotation.Z = Convert.ToInt16(value);
                    else if (key == Resources.StringTable.Text108())
                        rotation.Y = Convert.ToInt16(value);


                    else if (key == Resources.StringTable.uQ() || key == Resources.StringTable.uq())
                    {
                        // The value is a comma list of red, green and blue. Each part must parse
                        // as a byte from 0 to 255, and fewer than three parts throws. Two
                        // different keys both write Primary.
                        string[] components = value.Split(',');
                        billboard.Primary.R = Convert.ToByte(components[0]);
                        billboard.Primary.G = Convert.ToByte(components[1]);
                        billboard.Primary.B = Convert.ToByte(components[2]);
                    }
                    else if (key == Resources.StringTable.uR())
                    {
                        string[] components = value.Split(',');
                        billboard.Secondary.R = Convert.ToByte(components[0]);
                        billboard.Secondary.G = Convert.ToByte(components[1]);
                        billboard.Secondary.B = Convert.ToByte(components[2]);
                    }
                    else if (key == Resources.StringTable.ur())
                    {
                        string[] components = value.Split(',');
                        billboard.Accent.R = Convert.ToByte(components[0]);
                        billboard.Accent.G = Convert.ToByte(components[1]);
                        billboard.Accent.B = Convert.ToByte(components[2]);
                        // Only the third colour key marks the billboard as highlighted.
                        billboard.Highlighted = true;
                    }
                }

                // The three coordinates are converted with SimConstants.InchesPerMeter here, all
                // at once, whereas the decal and marker branches convert each coordinate with
                // GeometryUtil.ParseMetersToInches while parsing.
                position *= SimConstants.InchesPerMeter;

                billboard.Scale3 = position;
                billboard.Rotation3 = rotation;
                billboard.Label = Resources.StringTable.Text48();
                // Scale is Layer on X, 19 on Y and 0 on Z, which flattens the billboard onto its
                // XY plane, and a line without the layer key gets X scale 0. Rotations were parsed
                // as Int16, so fractional degrees fail to parse. They apply in X, Y, Z order
                // before the translation.
                billboard.World = Matrix.CreateScale(billboard.Layer, 19.0f, 0.0f) * Matrix.CreateRotationX(MathHelper.ToRadians((float)rotation.X)) * Matrix.CreateRotationY(MathHelper.ToRadians((float)rotation.Y)) * Matrix.CreateRotationZ(MathHelper.ToRadians((float)rotation.Z)) * Matrix.CreateTranslation(position);
                billboard.Texture = null;

                labels.Add(billboard);
            }
            else if (parts[0] == Resources.StringTable.afy())
            {
                Decal decal = new Decal();

                Vector3 position = Vector3.Zero;
                string modelName = Resources.StringTable.Text48();
                float rotationDefault = 0, rotationAlternate = 0, rotationPrimary = 0;
                int mode = 0;
                // When skip ends up true, the descriptor file is not opened and no decal is added.
                bool skip = false;

                for (ushort i = 1; i < parts.Count(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());

                    string[] pair = entry.Split('=');
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();

                    // Later pairs overwrite earlier ones, and keys that are not recognised are
                    // ignored.
                    if (key == Resources.StringTable.afZ()) modelName = value;
                    else if (key == Resources.StringTable.Text105()) position.X = GeometryUtil.ParseMetersToInches(value);
                    else if (key == Resources.StringTable.Text106()) position.Y = GeometryUtil.ParseMetersToInches(value);
                    else if (key == Resources.StringTable.Text107()) position.Z = GeometryUtil.ParseMetersToInches(value);

                    else if (key == Resources.StringTable.afz()) rotationAlternate = Convert.ToSingle(value);
                    else if (key == Resources.StringTable.aGA()) rotationPrimary = Convert.ToSingle(value);
                    else if (key == Resources.StringTable.aGa()) rotationDefault = Convert.ToSingle(value);

                    else if (key == Resources.StringTable.aGB()) skip = (value == Resources.StringTable.Text140() ? true : false);
                }

                if (!skip)
                {
                    // Reads a descriptor file named from StringTable.aGb(), the model name and
                    // StringTable.Text239(). Its rotation and mode lines are read after the object
                    // line, so they override the rotations given there.
                    Stream stream = TitleContainer.OpenStream(Resources.StringTable.aGb() + modelName + Resources.StringTable.Text239());
                    StreamReader reader = new StreamReader(stream);

                    while (reader.Peek() > -1)
                    {

                        string fileLine = reader.ReadLine();
                        // Every descriptor line must have at least two space-separated tokens,
                        // since tokens[1] is read on each line.
                        string[] tokens = fileLine.Split(' ');
                        tokens[1] = tokens[1].Replace(Resources.StringTable.Text141(), Resources.StringTable.Text48());
                        tokens[1] = tokens[1].Replace(Resources.StringTable.Text142(), Resources.StringTable.Text48());
                        string[] pathParts = tokens[1].Split('/');

                        if (tokens[0] == Resources.StringTable.Text114())
                            LoadMap(Resources.StringTable.Text341() + modelName + suffix, Resources.StringTable.aGC() + modelName + Resources.StringTable.Text138() + tokens[1]);
                        else if (tokens[0] == Resources.StringTable.afz())
                            rotationAlternate = Convert.ToSingle(tokens[1]);
                        else if (tokens[0] == Resources.StringTable.aGA())
                            rotationPrimary = Convert.ToSingle(tokens[1]);
                        else if (tokens[0] == Resources.StringTable.aGa())
                            rotationDefault = Convert.ToSingle(tokens[1]);
                        else if (tokens[0] == Resources.StringTable.Text103())
                            mode = Convert.ToInt16(tokens[1]);
                    }

                    decal.Stage = stage;
                    decal.Index = index;
                    decal.ModelKey = Resources.StringTable.Text341() + modelName + suffix;
                    // Selects the yaw: index 0 uses rotationDefault, otherwise mode 0 uses
                    // rotationPrimary and any other mode uses rotationAlternate. For example,
                    // index 2 with mode 1 rotates by rotationAlternate degrees about Y before
                    // translating to position.
                    decal.Transform = GeometryUtil.RotationYDegrees(index == 0 ? rotationDefault : mode == 0 ? rotationPrimary : rotationAlternate) * Matrix.CreateTranslation(position);


                    decals.Add(decal);
                }
            }
            else if (parts[0] == Resources.StringTable.aGc())
            {
                // Parsed like a decal, except that there is no skip key and its single angle
                // becomes a tilt about X.
                Marker marker = new Marker();

                Vector3 position = Vector3.Zero;
                float angle = 0;
                string soundName = Resources.StringTable.Text48();

                for (ushort i = 1; i < parts.Count(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());

                    string[] pair = entry.Split('=');
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();

                    if (key == Resources.StringTable.afZ()) soundName = value;
                    else if (key == Resources.StringTable.Text105()) position.X = GeometryUtil.ParseMetersToInches(value);
                    else if (key == Resources.StringTable.Text106()) position.Y = GeometryUtil.ParseMetersToInches(value);
                    else if (key == Resources.StringTable.Text107()) position.Z = GeometryUtil.ParseMetersToInches(value);

                    else if (key == Resources.StringTable.aGD()) angle = Convert.ToSingle(value);
                }

                // The file named from StringTable.aGd() and the sound name is always opened, so it
                // must exist for every marker line. Only its lines tagged StringTable.aGE() are
                // used, each passed to LoadMap.
                Stream stream = TitleContainer.OpenStream(Resources.StringTable.aGd() + soundName + Resources.StringTable.Text239());
                StreamReader reader = new StreamReader(stream);

                while (reader.Peek() > -1)
                {
                    string fileLine = reader.ReadLine();
                    string[] tokens = fileLine.Split(' ');
                    tokens[1] = tokens[1].Replace(Resources.StringTable.Text141(), Resources.StringTable.Text48());
                    tokens[1] = tokens[1].Replace(Resources.StringTable.Text142(), Resources.StringTable.Text48());
                    string[] pathParts = tokens[1].Split('/');

                    if (tokens[0] == Resources.StringTable.aGE())
                        LoadMap(Resources.StringTable.Text341() + soundName + suffix, Resources.StringTable.aGe() + soundName + Resources.StringTable.Text138() + tokens[1]);
                }

                marker.Stage = stage;
                marker.Index = index;
                marker.Sound = Resources.StringTable.Text341() + soundName + suffix;
                // The angle is negated and applied about X before translating to the parsed
                // position.
                marker.Pose = GeometryUtil.RotationXDegrees(-angle) * Matrix.CreateTranslation(position);

                decals2.Add(marker);
            }
        }

        /// <summary>
        /// Finds the platform matched by a ShortKeyFilter carrying id and keeps its position in the
        /// foundIndex field, where -1 means no platform matched, so other members can read the last
        /// lookup. Returns true only when a platform is found, its PrimitiveCount is above -2 and
        /// its IsVisible equals visible.
        /// </summary>
        public bool HasSignalState(ushort id, bool visible)
        {
            ShortKeyFilter filter = new ShortKeyFilter();
            filter.Index = id;
            this.foundIndex = platforms.FindIndex(new Predicate<ModelInstance2>(filter.MatchesIndex));
            if (this.foundIndex > -1) if (platforms[this.foundIndex].PrimitiveCount > -2 && visible == platforms[this.foundIndex].IsVisible) return true;
            return false;
        }

        /// <summary>
        /// Stores the phase and rewrites selected defaultStates entries, and entries a phase does
        /// not name keep their earlier values. Phase 1, for instance, sets entries 0 and 1 to 1 and
        /// 5 and leaves entry 2 unchanged. Phases with no branch, such as 3 or 10, change only
        /// phase. defaultStates needs at least three entries.
        /// </summary>
        public void SetPhase(ushort newPhase)
        {
            this.phase = newPhase;
            if (this.phase == 0)
            {
                this.defaultStates[0] = 2;
                this.defaultStates[1] = 3;
                this.defaultStates[2] = 3;
            }
            else if (this.phase == 1)
            {
                this.defaultStates[0] = 1;
                this.defaultStates[1] = 5;
            }
            else if (this.phase == 2)
            {
                this.defaultStates[0] = 3;
                this.defaultStates[1] = 2;
            }
            else if (this.phase == 5)
            {
                this.defaultStates[1] = 1;
                this.defaultStates[2] = 5;
            }
            else if (this.phase == 6)
            {
                this.defaultStates[1] = 3;
                this.defaultStates[2] = 2;
            }
            else if (this.phase == 7) this.defaultStates[2] = 9;
            else if (this.phase == 9) this.defaultStates[2] = 1;
            else if (this.phase >= 24) this.SetPhase(0);
        }

        /// <summary>
        /// Rebuilds the root transform and three bounding spheres from carModel's start and end
        /// points. The returned array must have at least two entries.
        /// </summary>
        public void UpdateBounds()
        {
            Vector3[] points = this.carModel.GetStartEndPoints();
            // points[0] is used as the position and the Y of points[1] as a yaw in degrees. The
            // rotation is applied before the translation.
            this.rootTransform = Matrix.CreateRotationY(MathHelper.ToRadians((float)points[1].Y)) * Matrix.CreateTranslation(points[0]);

            // The camera sphere has a fixed radius of 1180.8 around points[0].
            this.cameraBounds = new BoundingSphere(points[0], 1180.8f);

            // Each focus node is a Vector2-like pair whose X, cast to int, and Y are passed to
            // GetNodePosition. Both spheres have radius 25.
            this.boundsNear = new BoundingSphere(GetNodePosition((int)this.focusStartNode.X, this.focusStartNode.Y), 25);
            this.boundsFar = new BoundingSphere(GetNodePosition((int)this.focusEndNode.X, this.focusEndNode.Y), 25);
        }

        private sealed class RenderItem
        {

            public int Kind;

            public int Group;

            public int Count;

            public Microsoft.Xna.Framework.Vector3 Center;

            public string[] Names;

            public int Slot;

            public int Tier;

            public int Variant;

            public Microsoft.Xna.Framework.Matrix[] Transforms;

            public Microsoft.Xna.Framework.Matrix[] AbsoluteTransforms;

            public Microsoft.Xna.Framework.Matrix Root;

            public Microsoft.Xna.Framework.BoundingSphere[] MeshBounds;

            public Microsoft.Xna.Framework.BoundingSphere[] PartBounds;

            public Microsoft.Xna.Framework.BoundingSphere Bounds;

            public int[] Indices;

            public int[] Alternates;

            public bool Visible;

            public int[] Tags;

            public string[] Labels;

            public string[] Notes;

            public string Title;

            public int[] Links;

            public bool Enabled;

            public bool Locked;

            public int Level;

            public float Scale;
        }

        private sealed class Sign
        {
            public uint Hash;

            public bool IsActive;

            public int Order;

            public string Name;

            public string Label;

            public string Text;

            public Microsoft.Xna.Framework.Vector3 Location;

            public Microsoft.Xna.Framework.Vector3 Size;

            public Microsoft.Xna.Framework.Matrix Placement;

            public float Width;

            public float Height;

            public string Code;

            public Microsoft.Xna.Framework.Matrix Offset;

            public float Duration;

            public ushort Flags;

            public Microsoft.Xna.Framework.Vector3 Min;

            public Microsoft.Xna.Framework.Vector3 Max;
        }

        private sealed class Zone
        {

            public int Index;

            public int Parent;

            public Microsoft.Xna.Framework.Vector3 Origin;

            public Microsoft.Xna.Framework.Vector3 Extent;

            public Microsoft.Xna.Framework.Vector3 Normal;

            public Microsoft.Xna.Framework.Vector3 Tangent;

            public float Radius;

            public string Material;

            public string Texture;

            public float Opacity;

            public Microsoft.Xna.Framework.Vector2 Uv;

            public float Pitch;

            public float Yaw;

            public int Steps;

            public int Repeats;

            public float Left;

            public float Right;

            public float Top;

            public float Bottom;

            public bool Closed;
        }

        private sealed class Stop2
        {
            public int Id;

            public int Phase;

            public int Delay;

            public string Road;

            public string Lane;

            public ushort Count;

            public ushort Limit;

            public float Time;
        }

        private sealed class Pedestrian
        {

            public int Id;

            public int Owner;

            public string Script;

            public Microsoft.Xna.Framework.Vector2 Target;

            public uint Seed;

            public float Speed;

            public float Wait;

            public int Frames;

            public float Turn;

            public float Gap;

            public int Mode;

            public bool Paused;
        }

        private sealed class Crossing
        {
            public bool Muted = false;

            public int Key;

            public ushort Channel;

            public int Group;

            public int Rank;

            public string Sound;

            public Microsoft.Xna.Framework.Vector2 Offset2;

            public Microsoft.Xna.Framework.Matrix Pose;

            public float Volume;
        }

        private sealed class Tree
        {
            public int Tag;

            public Microsoft.Xna.Framework.Matrix Transform;

            public uint Color;

            public string ModelName;

            public float Scale1;

            public float Rotation;

            public float Elevation;

            public float Weight;
        }

        private sealed class Vehicle
        {
            public int Number;

            public Microsoft.Xna.Framework.Vector3 Position;

            public float Distance;

            public float Angle;

            public float Reach;

            public bool IsLeader;

            public bool IsBlocked;

            public ushort Priority;

            public short LaneNumber;

            public short LaneOffset;

            public Microsoft.Xna.Framework.Vector3 Velocity;

            public float Mass;

            public bool IsDamaged;
        }

        private sealed class Timetable
        {
            public string Title;

            public string Description;

            public int[] Starts;

            public int[] Ends;

            public string[] Stops;

            public string[] Routes;

            public string[] Aliases;

            public string Schedule;

            public int Interval;

            public int[] Weekdays;

            public string Note;
        }

        private sealed class Sensor
        {

            public int Category;

            public float Threshold;

            public int Layer;

            public int Type;

            public string Pattern;

            public int Fallback;

            public int[] Options;

            /// <summary>
            /// For type 11 the pattern is a colon-separated integer list moved into Options, and
            /// Pattern is replaced by StringTable.Text48(). For example, "1:4:7" gives Options 1,
            /// 4, 7. Each value must fit an Int16. For other types Pattern is kept and Options
            /// stays null.
            /// </summary>
            public Sensor(int type, int layer, int category, float threshold, string pattern = "", int fallback = -1)
            {
                this.Type = type; this.Layer = layer; this.Threshold = threshold; this.Fallback = fallback;
                this.Category = category; this.Pattern = pattern;

                if (type == 11)
                {
                    string[] values = pattern.Split(':');
                    this.Pattern = Resources.StringTable.Text48();
                    this.Options = new int[values.Length];
                    for (int i = 0; i < values.Length; i++) this.Options[i] = Convert.ToInt16(values[i]);
                }
            }
        }

        private sealed class Trigger
        {
            public Vector3 Anchor;

            public float Range;

            public float Spread;

            public bool Armed;

            public bool Triggered;

            public string EventName;
        }

        private sealed class Path2
        {
            public int Serial;

            public int Source;

            public int Target;

            public int Hops;

            public string FromName;

            public string ToName;

            public string Route;

            public bool IsLooped;

            public bool IsReversed;

            public float Progress;

            public float Cost;

            public float Heuristic;

            public Microsoft.Xna.Framework.Vector3 Entry;

            public Microsoft.Xna.Framework.Vector3 Exit;

            public Microsoft.Xna.Framework.Matrix StartPose;

            public Microsoft.Xna.Framework.Matrix EndPose;

            public int Bucket;
        }

        private sealed class Billboard
        {

            public ushort Slot;

            public ushort Layer;

            public ushort Sprite;

            public Microsoft.Xna.Framework.Matrix World;

            public ushort Frame;


            public ushort Variant;

            public Microsoft.Xna.Framework.Vector3 Rotation3;

            public Microsoft.Xna.Framework.Vector3 Scale3;

            public Microsoft.Xna.Framework.Graphics.Texture2D Texture;

            public string Label;

            public Microsoft.Xna.Framework.Color Primary;

            public Microsoft.Xna.Framework.Color Secondary;

            public Microsoft.Xna.Framework.Color Accent;

            public bool Highlighted;
        }

        private sealed class Decal
        {
            public Microsoft.Xna.Framework.Matrix Transform;

            public string ModelKey;

            public int Stage;

            public int Index;
        }

        private sealed class Marker
        {
            public Microsoft.Xna.Framework.Matrix Pose;

            public string Sound;

            public int Stage;

            public int Index;
        }

        sealed class Beacon
        {

            public int Kind;

            public int Level;

            public int[] Indices;

            public int Count;

            public bool Visible;

            public bool Locked;

            public bool Hidden;

            public int Priority;
        }

        public int FindLaneIndex(int id)
        {
            return indexMap.IndexOf(id);
        }
        /// <summary>
        /// Returns the smallest distance from point to any entry in trains, starting from 40000.
        /// With an empty list, or every train farther away, the result is 40000.
        /// </summary>
        public float NearestRoadDistance(Vector3 point)
        {
            float nearest = 40000;

            for (int i = 0; i < trains.Count; i++)
            {
                float distance = Vector3.Distance(trains[i].Position, point);
                if (distance < nearest) nearest = distance;
            }

            return nearest;
        }
        /// <summary>
        /// Returns count rows of three strings: a label, a text and a time. Unused rows keep
        /// StringTable.Text48(). Captions come from trains whose owner-and-name key contains any
        /// filter string, so an empty filters array yields no captions.
        /// </summary>
        public string[] BuildRouteLabels(string[] filters, int[] stopIds, int count)
        {
            List<TimedCaption> captions = new List<TimedCaption>();

            string[] result = new string[count * 3];

            for (int i = 0; i < result.Length; i++) result[i] = Resources.StringTable.Text48();

            for (int t = 0; t < this.trains.Count; t++)
            {
                // The key is Owner, StringTable.Text249() and Name joined, and a filter matches as
                // a plain substring of that key.
                string routeKey = (this.trains[t].Owner + Resources.StringTable.Text249() + this.trains[t].Name).ToString();
                if (filters.Any(routeKey.Contains))
                {
                    DialogLine line = this.clock.GetLineInfo(this.trains[t].Owner, this.trains[t].Name);
                    if (line != null)
                    {
                        int stopIndex = -1;
                        string footer = Resources.StringTable.Text48();

                        for (int s = 0; s < stopIds.Length; s++)
                        {
                            // Searches every element of line.Counts except the last for the stop
                            // id, keeping the first match's position and the line's footer.
                            for (int c = 0; c < line.Counts.Length - 1; c++) if (line.Counts[c] == stopIds[s])
                                {
                                    stopIndex = c;
                                    footer = line.Footer;
                                    break;
                                }

                            // A caption is added only when the stop id was matched, appears in
                            // Counts, and the train's Level is not past stopIndex. Its time is the
                            // clock's second difference for History[stopIndex].
                            if (this.trains[t].Level <= stopIndex && stopIndex > -1 && line.Counts.Contains(stopIds[s])) captions.Add(new TimedCaption(this.context.Clock.VratitRozdilSekund(this.trains[t].History[stopIndex]), this.trains[t].Rank, this.trains[t].Owner, footer));
                        }
                    }
                }
            }

            // Sorts the captions by ascending seconds, so the soonest come first. List.Sort is not
            // stable, so captions with equal seconds may appear in any order.
            captions.Sort(new Comparison<TimedCaption>((first, second) => first.Seconds.CompareTo(second.Seconds)));
            // The clamp limits the rows to the captions available. For example, count 4 with 2
            // captions fills rows 0 and 1 and leaves the other six slots at their default.
            int shown = MathHelper.Clamp(count, 0, captions.Count);
            int row = 0;
            for (int i = 0; i < shown; i++)
            {
                result[i * 3] = captions[row].Label;
                result[i * 3 + 1] = captions[row].Text;
                // Under 0.6 seconds shows StringTable.Text316(). Otherwise the seconds are rounded
                // to a whole number and StringTable.LookupString871() is appended. Math.Round
                // rounds halves to even by default, so 2.5 shows 2.
                result[i * 3 + 2] = captions[row].Seconds < 0.6f ? Resources.StringTable.Text316() : Math.Round(captions[row].Seconds, 0) + Resources.StringTable.LookupString871();
                row++;
            }

            return result;
        }

        /// <summary>
        /// Follows the chain of heights links from node and adds every visited entry's Length to
        /// length, including the first and the last. Returns the index of a platform reached, -1
        /// when a link is -1, or -2 when the walk arrives at stopNode.
        /// </summary>
        private int TraceLane(out float length, int node, int stopNode = -1)
        {
            int startNode = node;
            length = 0;

            for (;;)
            {
                length += this.heights[node].Length;
                // A link of -2 ends the walk at the platform whose Id equals the current node.
                if (this.heights[node].Id == -2)
                {
                    for (int i = 0; i < platforms.Count; i++) if (platforms[i].Id == node) return i;
                }
                else if (this.heights[node].Id == -1) return -1;
                else
                {
                    // A platform starting at this node with Parent On ends the walk. The start
                    // node is excluded, so a trace that begins on a platform's start node still
                    // moves on.
                    for (int i = 0; i < platforms.Count; i++) if (platforms[i].StartIndex == node && platforms[i].Parent == ToggleState.On && node != startNode) return i;
                    node = this.heights[node].Id;

                    for (int i = 0; i < this.lanes.Count; i++)
                    {
                        if (this.lanes[i].Layer == node && this.lanes[i].Type == 10) node = this.lanes[i].Category; //brana nemá input, ale jen output
                    }

                    // stopNode is compared only after advancing and applying the lane redirect, so
                    // passing the start node itself as stopNode does not return at once.
                    if (node == stopNode) return -2;
                }
            }
        }
    }
}
