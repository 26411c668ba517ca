/*
 * Turns one '@'-separated definition string into scene state: its trimmed first segment selects a
 * branch, which builds a mirror setup, a placed model, an extra model with index and offset, a
 * camera-rig slider part, a trigger bone, sound bindings, a gauge, or a new actor controller. Most
 * branches read the later segments as key=value pairs. The mirror, slider and bone branches can
 * also open a content text file of space-separated key/value lines and call LoadModel or
 * LoadTexture. Results are appended to shared collections and fields such as actorDefinitions,
 * boneBindings, models, indices, modelOffsets, cameraRig.Sliders and gauges. The remaining methods
 * restart sounds, switch the two side flags with their sounds and part states, and read or set
 * slider state by index.
 */
namespace Simulation
{
    using Scenery;
    using Simulation2;
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System.IO;

    internal partial class DrivingScreen2 : IGameScreen
    {
        /// <summary>
        /// The trimmed first segment is compared with == (ordinal, case-sensitive) against each
        /// tag, and at most one branch runs; a tag matching none does nothing. Every later segment
        /// must contain '=' or pair[1] throws IndexOutOfRangeException, and a numeric value that
        /// fails to parse makes Convert throw. For example, "T @ k = 1 @ m = 2" yields the tag "T"
        /// and the pairs (k, 1) and (m, 2), each trimmed after the string-table replacement.
        /// </summary>
        public void LoadDefinition(string definition, string folder)
        {
            // Without any '@' the split yields a single part, so the key=value loops are skipped
            // and each branch works only from its defaults.
            string[] parts = definition.Split(new char[] { '@' });
            parts[0] = parts[0].Trim();
            if (parts[0] == Resources.StringTable.Text3717())
            {
                MirrorSetup mirror = new MirrorSetup();
                mirror.Fov = 0f;
                mirror.Layer = -1;
                mirror.Index = 0;
                mirror.Position = Vector3.Zero;
                mirror.Rotation = Vector3.Zero;
                mirror.Eye = Vector3.Zero;
                mirror.Up = Vector3.Zero;
                // The X scale is GeometryUtil.SharedRandom.Next(9, 18) divided by 10, so it can
                // differ between mirror definitions; a draw of 12 gives 1.2. Y stays 0.
                mirror.TextureScale = new Vector2(GeometryUtil.SharedRandom.Next(9, 18) / 10f, 0f);
                mirror.Scale = Vector3.Zero;
                mirror.IsVisible = true;
                mirror.IsLeftSide = false;
                mirror.IsRightSide = false;
                mirror.IsEnabled = false;
                // Segment 0 is the tag, so key=value parsing starts at index 1.
                for (ushort i = 1; i < parts.Count<string>(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                    // Only pair[0] and pair[1] are read: "a=b=c" keeps "b" and drops "c", and a
                    // segment without '=' throws on pair[1].
                    string[] pair = entry.Split(new char[] { '=' });
                    pair[0] = pair[0].Trim();
                    pair[1] = pair[1].Trim();
                    if (pair[0] == Resources.StringTable.Text3326())
                    {
                        // The content path is built from table strings around the value and opened
                        // through TitleContainer. Each line must hold a key, a space and a value,
                        // because an empty line or one without a space makes tokens[1] throw.
                        StreamReader reader = new StreamReader(TitleContainer.OpenStream(Resources.StringTable.Text3032() + pair[1] + Resources.StringTable.Text239()));
                        while (reader.Peek() > -1)
                        {
                            string line = reader.ReadLine();
                            string[] tokens = line.Split(new char[] { ' ' });
                            // Only the value token has the two table substrings replaced; the key
                            // token is compared exactly as read. Two spaces in a row leave
                            // tokens[1] empty, which then fails numeric conversion.
                            tokens[1] = tokens[1].Replace(Resources.StringTable.Text141(), Resources.StringTable.Text48());
                            tokens[1] = tokens[1].Replace(Resources.StringTable.Text142(), Resources.StringTable.Text48());
                            if (tokens[0] == Resources.StringTable.Text2119())
                            {
                                // Aspect is parsed with the same GeometryUtil.ParseMetersToInches
                                // used below for the position, eye and up components.
                                mirror.Aspect = GeometryUtil.ParseMetersToInches(tokens[1]);
                            }
                            else if (tokens[0] == Resources.StringTable.Text3718())
                            {
                                // Fov accumulates: it starts at 0, and this file key and the
                                // segment key of the same name both add to it. A file value of 30
                                // plus a segment value of 5 gives 35, whichever comes first, and
                                // repeated keys keep adding.
                                mirror.Fov += Convert.ToSingle(tokens[1]);
                            }
                            else if (tokens[0] == Resources.StringTable.Text3719() && this.actorDefinitions.Count == 0)
                            {
                                mirror.Name = tokens[1];
                                this.LoadModel(tokens[1], Resources.StringTable.Text2115() + pair[1] + Resources.StringTable.Text138() + tokens[1]);
                            }
                            else if (tokens[0] == Resources.StringTable.Text3720() && this.actorDefinitions.Count > 0)
                            {
                                mirror.Name = tokens[1];
                                this.LoadModel(tokens[1], Resources.StringTable.Text2115() + pair[1] + Resources.StringTable.Text138() + tokens[1]);
                            }
                        }
                    }
                    else if (pair[0] == Resources.StringTable.Text112())
                    {
                        // ToUInt16 throws OverflowException for a negative value or one above
                        // 65535.
                        mirror.Index = Convert.ToUInt16(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3721())
                    {
                        // Position, eye and up are filled one axis at a time, so any omitted axis
                        // keeps the zero set above.
                        mirror.Position.X = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3722())
                    {
                        mirror.Position.Y = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3723())
                    {
                        mirror.Position.Z = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3724())
                    {
                        mirror.Eye.X = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3725())
                    {
                        mirror.Eye.Y = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3726())
                    {
                        mirror.Eye.Z = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3727())
                    {
                        // Only the X up component is forced non-negative: a parsed -2 becomes 2,
                        // while Y and Z keep their sign.
                        mirror.Up.X = Math.Abs(GeometryUtil.ParseMetersToInches(pair[1]));
                    }
                    else if (pair[0] == Resources.StringTable.Text3728())
                    {
                        mirror.Up.Y = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3729())
                    {
                        mirror.Up.Z = GeometryUtil.ParseMetersToInches(pair[1]);
                    }
                    else if (pair[0] == Resources.StringTable.Text3718())
                    {
                        mirror.Fov += Convert.ToSingle(pair[1]);
                    }
                }
                // The mirror is recorded only after all segments are parsed, and the return keeps
                // the remaining tags from being tested.
                this.actorDefinitions.Add(mirror);
                return;
            }
            if (parts[0] == Resources.StringTable.Text2155())
            {
                // Defaults are group 0, untinted, mesh id 19 and opacity 1. Position and rotation
                // collect in locals until the world matrix is built after the loop.
                PlacedModel item = new PlacedModel();
                Vector3 vector = new Vector3(0f);
                Vector3 rotation = new Vector3(0f);
                item.Group = 0;
                item.IsTinted = false;
                item.MeshId = 19;
                item.Opacity = 1f;
                for (ushort i = 1; i < parts.Count<string>(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                    string[] pair = entry.Split(new char[] { '=' });
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();
                    if (key == Resources.StringTable.Text112())
                    {
                        item.Group = Convert.ToUInt16(value);
                    }
                    else if (key == Resources.StringTable.Text103())
                    {
                        // Maps the model value to ModelId. One string gives 0, one gives 1, one
                        // gives 2, and two different strings both give 3. Any other value leaves
                        // ModelId unchanged.
                        if (value != Resources.StringTable.Text2156())
                        {
                            if (value == Resources.StringTable.Text2157())
                            {
                                item.ModelId = 1;
                            }
                            else if (value == Resources.StringTable.Text2158())
                            {
                                item.ModelId = 2;
                            }
                            else if (value == Resources.StringTable.Text2159() || value == Resources.StringTable.Text2160())
                            {
                                item.ModelId = 3;
                            }
                        }
                        else
                        {
                            item.ModelId = 0;
                        }
                    }
                    else if (key == Resources.StringTable.Text2161())
                    {
                        item.MaterialId = Convert.ToUInt16(value);
                    }
                    else if (key == Resources.StringTable.Text105())
                    {
                        vector.X = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text106())
                    {
                        vector.Y = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text107())
                    {
                        vector.Z = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text2162())
                    {
                        // Angles go through ToInt16, so they must be whole numbers in short range;
                        // "12.5" throws FormatException.
                        rotation.X = Convert.ToInt16(value);
                    }
                    else if (key == Resources.StringTable.Text2163())
                    {
                        rotation.Z = Convert.ToInt16(value);
                    }
                    else if (key == Resources.StringTable.Text108())
                    {
                        rotation.Y = Convert.ToInt16(value);
                    }
                    else if (key == Resources.StringTable.Text2164() || key == Resources.StringTable.Text2165())
                    {
                        string[] color = value.Split(new char[] { ',' });
                        item.PrimaryTint.R = Convert.ToByte(color[0]);
                        item.PrimaryTint.G = Convert.ToByte(color[1]);
                        item.PrimaryTint.B = Convert.ToByte(color[2]);
                    }
                    else if (key == Resources.StringTable.Text2166())
                    {
                        string[] color = value.Split(new char[] { ',' });
                        item.SecondaryTint.R = Convert.ToByte(color[0]);
                        item.SecondaryTint.G = Convert.ToByte(color[1]);
                        item.SecondaryTint.B = Convert.ToByte(color[2]);
                    }
                    else if (key == Resources.StringTable.Text2167())
                    {
                        string[] color = value.Split(new char[] { ',' });
                        item.AccentTint.R = Convert.ToByte(color[0]);
                        item.AccentTint.G = Convert.ToByte(color[1]);
                        item.AccentTint.B = Convert.ToByte(color[2]);
                        // Only this tint key sets IsTinted; the other two tint keys set colours
                        // without changing it.
                        item.IsTinted = true;
                    }
                    else if (key == Resources.StringTable.Text3730())
                    {
                        item.Opacity = Convert.ToSingle(value);
                    }
                }
                // Scaling happens after the loop, so the order of the X, Y and Z segments does not
                // matter; a segment value of 2 becomes 2 × SimConstants.InchesPerMeter.
                vector *= Simulation2.SimConstants.InchesPerMeter;
                item.Priority = 0;
                item.Scale = 5f;
                // Scale is 5 unless ModelId is at or below 1, including the 0 given by the first
                // model string, in which case it is 0.04.
                if (item.ModelId <= 1)
                {
                    item.Scale = 0.04f;
                }
                item.Rotation = vector;
                item.Position = rotation;
                item.Label = Resources.StringTable.Text48();
                // Angles are kept in degrees and converted here. With XNA's row-vector order the
                // leftmost factors apply first, so after the two scale factors the model is
                // rotated about X, then Y, then Z, and finally translated to the scaled position.
                item.World = Matrix.CreateScale(item.MaterialId, 19f, 0f) * Matrix.CreateScale(item.Opacity) * Matrix.CreateRotationX(MathHelper.ToRadians(rotation.X)) * Matrix.CreateRotationY(MathHelper.ToRadians(rotation.Y)) * Matrix.CreateRotationZ(MathHelper.ToRadians(rotation.Z)) * Matrix.CreateTranslation(vector);
                item.PrimaryTexture = null;
                item.SecondaryTexture = null;
                // Each placed-model definition appends exactly one entry to boneBindings.
                boneBindings.Add(item);
                return;
            }
            if (parts[0] == Resources.StringTable.Text2168())
            {
                // These flags make only the first model key and the first index key of a
                // definition count; later repeats are ignored.
                bool modelLoaded = false;
                bool indexRead = false;
                Vector3 position = new Vector3(0f);
                for (ushort i = 1; i < parts.Count<string>(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                    string[] pair = entry.Split(new char[] { '=' });
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();
                    if (key == Resources.StringTable.Text114() && !modelLoaded)
                    {
                        modelLoaded = true;
                        // Grows models by one and copies the old entries across, so an array of 2
                        // becomes 3 with the new model loaded into slot 2. The content path is the
                        // table prefix, the folder, a separator and the value.
                        if (this.models.Count<Model>() > 0)
                        {
                            Model[] previousModels = this.models;
                            this.models = new Model[this.models.Count<Model>() + 1];
                            for (ushort j = 0; j < previousModels.Count<Model>(); j++)
                            {
                                this.models[j] = previousModels[j];
                            }
                            this.models[this.models.Count<Model>() - 1] = this.contentManager.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + value);
                        }
                        else
                        {
                            this.models = new Model[1];
                            this.models[0] = this.contentManager.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + value);
                        }
                    }
                    else if (key == Resources.StringTable.Text105())
                    {
                        position.X = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text106())
                    {
                        position.Y = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text107())
                    {
                        position.Z = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text112() && !indexRead)
                    {
                        indexRead = true;
                        // Same grow-and-copy step as models, appending the index parsed with
                        // ToUInt16.
                        if (this.indices.Count<ushort>() > 0)
                        {
                            ushort[] previousIndices = this.indices;
                            this.indices = new ushort[this.indices.Count<ushort>() + 1];
                            for (ushort j = 0; j < previousIndices.Count<ushort>(); j++)
                            {
                                this.indices[j] = previousIndices[j];
                            }
                            this.indices[this.indices.Count<ushort>() - 1] = Convert.ToUInt16(value);
                        }
                        else
                        {
                            this.indices = new ushort[1];
                            this.indices[0] = Convert.ToUInt16(value);
                        }
                    }
                }
                // Exactly one offset is appended per definition of this tag, whether or not a
                // model or index key appeared, so entry n pairs with the nth such definition.
                if (this.modelOffsets.Count<Matrix>() > 0)
                {
                    Matrix[] previousOffsets = this.modelOffsets;
                    this.modelOffsets = new Matrix[this.modelOffsets.Count<Matrix>() + 1];
                    for (ushort j = 0; j < previousOffsets.Count<Matrix>(); j++)
                    {
                        this.modelOffsets[j] = previousOffsets[j];
                    }
                    // These coordinates are read with Convert.ToSingle and scaled by
                    // SimConstants.InchesPerMeter, unlike the mirror and slider branches, which
                    // parse them with ParseMetersToInches.
                    this.modelOffsets[this.modelOffsets.Count<Matrix>() - 1] = Matrix.CreateTranslation(position * Simulation2.SimConstants.InchesPerMeter);
                    return;
                }
                this.modelOffsets = new Matrix[1];
                this.modelOffsets[0] = Matrix.CreateTranslation(position * Simulation2.SimConstants.InchesPerMeter);
                return;
            }
            else if (parts[0] == Resources.StringTable.Text3325())
            {
                // The camera flag is set before any parsing, so it stays set even if a later
                // conversion throws.
                context.Camera.existujeZpetneZrcatko = true;
                PartData part = new PartData();
                Vector3 viewPoint = Vector3.Zero;
                float fieldOfViewRadians = 0f;
                Vector3 partPosition = Vector3.Zero;
                string objectsDir = Resources.StringTable.Text48();
                // Weight, Length and Rotation start at 1000 and keep that value unless a segment
                // or the objects file sets them. The file is read after the segments, so a file
                // value wins: a segment Weight of 5 followed by a file Weight of 7 leaves 7.
                part.Weight = 1000f;
                part.Length = 1000f;
                part.Rotation = 1000f;
                for (ushort i = 1; i < parts.Count<string>(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                    string[] pair = entry.Split(new char[] { '=' });
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();
                    if (key == Resources.StringTable.Text3326())
                    {
                        objectsDir = value;
                    }
                    else if (key == Resources.StringTable.Text3328())
                    {
                        part.Weight = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3327())
                    {
                        part.Length = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3329())
                    {
                        part.Rotation = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3656())
                    {
                        part.Order = Convert.ToInt16(value);
                    }
                    else if (key == Resources.StringTable.Text105())
                    {
                        // Part position uses ParseMetersToInches, while the view point and field
                        // of view below are taken as plain floats.
                        partPosition.X = GeometryUtil.ParseMetersToInches(value);
                    }
                    else if (key == Resources.StringTable.Text106())
                    {
                        partPosition.Y = GeometryUtil.ParseMetersToInches(value);
                    }
                    else if (key == Resources.StringTable.Text107())
                    {
                        partPosition.Z = GeometryUtil.ParseMetersToInches(value);
                    }
                    else if (key == Resources.StringTable.Text3658())
                    {
                        viewPoint.X = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3659())
                    {
                        viewPoint.Y = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3660())
                    {
                        viewPoint.Z = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3657())
                    {
                        fieldOfViewRadians = Convert.ToSingle(value);
                    }
                    else if (key == Resources.StringTable.Text3330())
                    {
                        // IsDragging is overwritten on each occurrence: it is true only for an
                        // exact match with the table string and false for any other value.
                        this.cameraRig.IsDragging = (value == Resources.StringTable.Text140());
                    }
                }
                // The directory taken from the segments, or the default table string, names the
                // file. Each line needs the same key, space and value layout as the mirror file.
                StreamReader reader = new StreamReader(TitleContainer.OpenStream(Resources.StringTable.Text3331() + objectsDir + Resources.StringTable.Text239()));
                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine();
                    string[] tokens = line.Split(new char[] { ' ' });
                    tokens[1] = tokens[1].Replace(Resources.StringTable.Text141(), Resources.StringTable.Text48());
                    tokens[1] = tokens[1].Replace(Resources.StringTable.Text142(), Resources.StringTable.Text48());
                    string key = tokens[0];
                    // File keys for rotation, weight and length override the segment values.
                    // Group, radius and tag come only from here, and the model key loads the model
                    // under the name that part.Name receives below.
                    if (key == Resources.StringTable.Text3329())
                    {
                        part.Rotation = Convert.ToSingle(tokens[1]);
                    }
                    else if (key == Resources.StringTable.Text3328())
                    {
                        part.Weight = Convert.ToSingle(tokens[1]);
                    }
                    else if (key == Resources.StringTable.Text114())
                    {
                        this.LoadModel(Resources.StringTable.Text341() + objectsDir, Resources.StringTable.Text3332() + objectsDir + Resources.StringTable.Text138() + tokens[1]);
                    }
                    else if (key == Resources.StringTable.Text3327())
                    {
                        part.Length = Convert.ToSingle(tokens[1]);
                    }
                    else if (key == Resources.StringTable.Text103())
                    {
                        part.Group = Convert.ToInt16(tokens[1]);
                    }
                    else if (key == Resources.StringTable.Text3662())
                    {
                        part.Radius = Convert.ToSingle(tokens[1]);
                    }
                    else if (key == Resources.StringTable.Text3661())
                    {
                        part.Tag = tokens[1];
                    }
                    // This is a separate if, not part of the else-if chain. The texture is loaded
                    // under the part name, then read back from textureCache into Texture, and Path
                    // is set to that same name.
                    if (tokens[0] == Resources.StringTable.Text3663())
                    {
                        this.LoadTexture(Resources.StringTable.Text341() + objectsDir, Resources.StringTable.Text3332() + objectsDir + Resources.StringTable.Text138() + tokens[1]);
                        part.Path = Resources.StringTable.Text341() + objectsDir;
                        part.Texture = this.textureCache[part.Path];
                    }
                }
                // The camera view is set only when both a nonzero field of view and a non-zero
                // view point were given; either one alone is dropped. The group passed along comes
                // from the objects file.
                if (fieldOfViewRadians != 0f && viewPoint != Vector3.Zero)
                {
                    this.context.Camera.NastavitRotaceKameryProPohledNaZrcatko(viewPoint, fieldOfViewRadians, part.Group);
                }
                part.Layer = 0;
                part.Name = Resources.StringTable.Text341() + objectsDir;
                // Scale copies Rotation, so it is 1000 unless the segments or the file set
                // Rotation.
                part.Scale = part.Rotation;
                part.Transform = Matrix.CreateTranslation(partPosition);
                // The slider starts hidden, and IsValid reports this flag by slider index.
                part.Visible = false;
                // Expects a model loaded under part.Name by the objects file. The mesh whose name
                // equals part.Tag gives the bounds, using its parent bone transform from boneCache
                // and the part translation. If several meshes share the tag the last one wins, and
                // if none matches, Bounds and Center are not set here.
                foreach (ModelMesh modelMesh in this.modelCache[part.Name].Meshes)
                {
                    if (modelMesh.Name == part.Tag)
                    {
                        part.Bounds = JalnoNex.Mesh3D.VytvoritBoundingBox(modelMesh, this.boneCache[part.Name][modelMesh.ParentBone.Index], part.Transform);
                        // Center is the midpoint of the box: Min (0,0,0) and Max (2,4,6) give
                        // (1,2,3).
                        part.Center = (part.Bounds.Min + part.Bounds.Max) / 2f;
                    }
                }
                // Group 0 stores the centre in angularVelocity and group 1 stores it in
                // contactNormal; any other group stores neither.
                if (part.Group == 0)
                {
                    this.angularVelocity = part.Center;
                }
                else if (part.Group == 1)
                {
                    this.contactNormal = part.Center;
                }
                // Sliders are added in definition order, and PridatNovyPohled is called once per
                // slider. DrawTexture and IsValid address sliders by this position.
                this.cameraRig.Sliders.Add(part);
                this.context.Camera.PridatNovyPohled();
                return;
            }
            else if (parts[0] == Resources.StringTable.Text3333())
            {
                BoneData bone = new BoneData();
                Vector3 position = Vector3.Zero;
                float angle = 0f;
                string figuresDir = Resources.StringTable.Text48();
                for (ushort i = 1; i < parts.Count<string>(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                    string[] pair = entry.Split(new char[] { '=' });
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();
                    if (key == Resources.StringTable.Text3326())
                    {
                        figuresDir = value;
                    }
                    else if (key == Resources.StringTable.Text3656())
                    {
                        bone.ParentIndex = Convert.ToInt16(value);
                    }
                    else if (key == Resources.StringTable.Text105())
                    {
                        position.X = GeometryUtil.ParseMetersToInches(value);
                    }
                    else if (key == Resources.StringTable.Text106())
                    {
                        position.Y = GeometryUtil.ParseMetersToInches(value);
                    }
                    else if (key == Resources.StringTable.Text107())
                    {
                        position.Z = GeometryUtil.ParseMetersToInches(value);
                    }
                    else if (key == Resources.StringTable.Text3334())
                    {
                        angle = Convert.ToSingle(value);
                    }
                }
                // As in the slider branch, the directory from the segments picks the file. Only
                // its model key is acted on, loading the model under the same name that
                // bone.BoneName gets.
                StreamReader reader = new StreamReader(TitleContainer.OpenStream(Resources.StringTable.Text3335() + figuresDir + Resources.StringTable.Text239()));
                while (reader.Peek() > -1)
                {
                    string line = reader.ReadLine();
                    string[] tokens = line.Split(new char[] { ' ' });
                    tokens[1] = tokens[1].Replace(Resources.StringTable.Text141(), Resources.StringTable.Text48());
                    tokens[1] = tokens[1].Replace(Resources.StringTable.Text142(), Resources.StringTable.Text48());
                    string key = tokens[0];
                    if (key == Resources.StringTable.Text3336())
                    {
                        string modelName = Resources.StringTable.Text341() + figuresDir;
                        string modelPath = Resources.StringTable.Text3337() + figuresDir + Resources.StringTable.Text138() + tokens[1];
                        this.LoadModel(modelName, modelPath);
                    }
                }
                bone.Index = 0;
                bone.BoneName = Resources.StringTable.Text341() + figuresDir;
                // Bind rotates by the negated angle through GeometryUtil.RotationXDegrees and then
                // translates to the position, so a segment angle of 30 becomes a -30 rotation
                // applied before the offset.
                bone.Bind = GeometryUtil.RotationXDegrees(-angle) * Matrix.CreateTranslation(position);
                // Each definition of this tag appends one trigger to cameraRig.Triggers.
                this.cameraRig.Triggers.Add(bone);
                return;
            }
            if (parts[0] == Resources.StringTable.Text2106())
            {
                // isGameActive is set before parsing. Every key other than the name key and the
                // prefix key is then passed to PlaySound as a sound name.
                isGameActive = true;
                string prefix = Resources.StringTable.Text48();
                for (ushort i = 1; i < parts.Count<string>(); i++)
                {
                    string entry = parts[i].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                    string[] pair = entry.Split(new char[] { '=' });
                    string key = pair[0].Trim();
                    string value = pair[1].Trim();
                    if (key == Resources.StringTable.Text3370())
                    {
                        this.carName = value;
                    }
                    else if (key == Resources.StringTable.Text113())
                    {
                        // The prefix applies only to sound keys that come after it. In "@ a = x @
                        // p = d @ b = y", with p as the prefix key, a uses the initial prefix,
                        // while b uses d, the separator and then y.
                        prefix = value + Resources.StringTable.Text138();
                    }
                    else
                    {
                        this.PlaySound(key, prefix + value, folder, 1f, 0f, false, false);
                    }
                }
                return;
            }
            if (parts[0] == Resources.StringTable.Text2126())
            {
                // The gauge is built from the whole parts array, tag included, together with the
                // folder; each definition adds one gauge.
                this.gauges.Add(new AnimatedProp(this.contentManager, parts, folder));
                return;
            }
            if (parts[0] == Resources.StringTable.Text3731())
            {
                // Each definition of this tag replaces actorController, which SetTurnSignal uses
                // for SetPartState, so the last definition wins.
                this.actorController = new Signal2(this.context, this.contentManager, parts, folder);
            }
        }

        /// <summary>
        /// Stop followed by Play restarts the named sound, and with stopOnly the sound is left
        /// stopped. The name is expected to be a key in soundInstances2.
        /// </summary>
        private void RestartSound(string name, bool stopOnly = false)
        {
            this.soundInstances2[name].Stop();
            if (!stopOnly)
            {
                this.soundInstances2[name].Play();
            }
        }

        /// <summary>
        /// Returns a new array on each call. The positions are fixed: index 0 is the constant 1,
        /// and indices 1 to 6 hold fuelLevel, difficulty, gearIndex, nearPlane, brakeLevel and
        /// alphaValue.
        /// </summary>
        public float[] GetValues()
        {
            return new float[]
            {
                1f,
                this.fuelLevel,
                this.difficulty,
                this.gearIndex,
                this.nearPlane,
                this.brakeLevel,
                this.alphaValue
            };
        }

        /// <summary>
        /// isTrackLoaded follows the left input and pairs with Slot5, and isNetworkGame follows the
        /// right input and pairs with Slot6; isRunning2 is set only when both are on. Turning one
        /// side on clears the other side's flag and part, plays one sound and calls StartEngine.
        /// Turning both on plays another sound, sets all three flags and calls StartEngine.
        /// </summary>
        private void SetTurnSignal(bool left, bool right)
        {
            if (!left && !right)
            {
                // With both inputs off and isRunning2 already false, an active single side is
                // cancelled with its own sound. Otherwise the general off path below runs, which
                // also clears isRunning2; for example, a call with (false, false) right after
                // (true, true) takes the lower path because isRunning2 is still set.
                if (!this.isRunning2 && (this.isTrackLoaded || this.isNetworkGame))
                {
                    this.soundInstances2[Resources.StringTable.Text3404()].Play();
                    this.isNetworkGame = false;
                    this.isTrackLoaded = false;
                    this.actorController.SetPartState(SlotKind.Slot5, false, false);
                    this.actorController.SetPartState(SlotKind.Slot6, false, false);
                    // The Text3409 sound is optional, so its key is checked before stopping it.
                    this.soundInstances2[Resources.StringTable.Text3408()].Stop();
                    if (this.soundInstances2.ContainsKey(Resources.StringTable.Text3409()))
                    {
                        this.soundInstances2[Resources.StringTable.Text3409()].Stop();
                    }
                    return;
                }
                // Reached when isRunning2 is set or when neither flag was on, so this sound also
                // replays when everything is already off.
                this.soundInstances2[Resources.StringTable.Text3400()].Play();
                this.isRunning2 = false;
                this.isNetworkGame = false;
                this.isTrackLoaded = false;
                this.actorController.SetPartState(SlotKind.Slot5, false, false);
                this.actorController.SetPartState(SlotKind.Slot6, false, false);
                this.soundInstances2[Resources.StringTable.Text3408()].Stop();
                if (this.soundInstances2.ContainsKey(Resources.StringTable.Text3409()))
                {
                    this.soundInstances2[Resources.StringTable.Text3409()].Stop();
                    return;
                }
            }
            else
            {
                if (left && right)
                {
                    this.soundInstances2[Resources.StringTable.Text3400()].Play();
                    this.isRunning2 = true;
                    this.isNetworkGame = true;
                    this.isTrackLoaded = true;
                    this.StartEngine();
                    return;
                }
                if (left && !right)
                {
                    // Going from right-only to left-only first clears the right flag and its Slot6
                    // part, so that only one side stays active.
                    if (this.isNetworkGame)
                    {
                        this.isNetworkGame = false;
                        this.actorController.SetPartState(SlotKind.Slot6, false, false);
                    }
                    this.soundInstances2[Resources.StringTable.Text3402()].Play();
                    this.isTrackLoaded = true;
                    this.StartEngine();
                    return;
                }
                if (!left && right)
                {
                    if (this.isTrackLoaded)
                    {
                        this.isTrackLoaded = false;
                        this.actorController.SetPartState(SlotKind.Slot5, false, false);
                    }
                    this.soundInstances2[Resources.StringTable.Text3402()].Play();
                    this.isNetworkGame = true;
                    this.StartEngine();
                }
            }
        }

        /// <summary>
        /// The index is the slider's position in cameraRig.Sliders, in the order definitions added
        /// them. The texture replaces the one set from the objects file.
        /// </summary>
        public void DrawTexture(Texture2D texture, int index)
        {
            this.cameraRig.Sliders[index].Texture = texture;
        }

        /// <summary>
        /// Reports the slider's Visible flag, which LoadDefinition sets to false when it adds the
        /// slider.
        /// </summary>
        public bool IsValid(int index)
        {
            return this.cameraRig.Sliders[index].Visible;
        }
    }
}
