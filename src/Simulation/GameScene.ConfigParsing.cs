/*
 * ParseEntry reads one configuration entry whose fields are separated by '@', chooses a branch by
 * the trimmed first field, and turns the remaining name=value fields into scene data. Depending on
 * the branch, the result is a MaterialData added to signDisplays, growth of the models, indices
 * and boneMatrices arrays, new acceleration components, a PartData added to actorManager.Sliders,
 * or a BoneData added to actorManager.Triggers. The part and bone branches also open a per-model
 * calibration file and load assets named from it. DrawTexture and IsValid address Sliders by the
 * order parts were added. RebuildPath swaps pantograph and door state, then walks along a track
 * node to find where it passes closest to the last landmark.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using Simulation2;
using MeshInstance = Simulation2.MeshInstance;
using JalnoNex;

namespace Simulation
{
    internal partial class GameScene : IGameScreen
    {
        /// <summary>
        /// A first field matching none of the kind keys adds nothing. In every branch, a field
        /// without '=' makes parsedattribs[1] throw IndexOutOfRangeException, and a value the
        /// Convert call cannot parse throws FormatException.
        /// </summary>
        public void ParseEntry(string entry, ushort layer)
        {
            string[] splitinfo = entry.Split('@');
            // Only the kind field is trimmed here; the other fields are trimmed after they are
            // split on '='.
            splitinfo[0] = splitinfo[0].Trim();
            if (splitinfo[0] == StringTable.MaterialEntryKey())
            {
                MaterialData novePrekazka = new MaterialData();
                Vector3 bufferPosun = new Vector3(0);
                Vector3 bufferOtoceni = new Vector3(0);
                // MipLevels starts at the entry's layer, and an explicit value is added to the
                // layer: value 2 on layer 3 gives 5.
                novePrekazka.MipLevels = layer;
                novePrekazka.IsTwoSided = false;
                // Rows is fixed at 19, the same constant used as the Y scale of UvTransform below.
                novePrekazka.Rows = 19;
                for (ushort index = 1; index < splitinfo.Count(); index++)
                {
                    // Each field has every StringTable.Text102() substring replaced with
                    // StringTable.Text48() before it is split into name and value.
                    string attribsplit = splitinfo[index].Replace(StringTable.Text102(), StringTable.Text48());
                    string[] parsedattribs = attribsplit.Split('=');
                    string attribname = parsedattribs[0].Trim();
                    // Only the text between the first and second '=' is used as the value;
                    // anything after a second '=' is dropped.
                    string value = parsedattribs[1].Trim();
                    if (attribname == StringTable.Text112()) novePrekazka.MipLevels = (ushort)(Convert.ToUInt16(value) + layer);
                    else if (attribname == StringTable.Text103())
                    {
                        // A frame value matching none of the keys leaves Frames unchanged; two
                        // different keys both map to 3.
                        if (value == StringTable.FrameType0()) novePrekazka.Frames = 0;
                        else if (value == StringTable.FrameType1()) novePrekazka.Frames = 1;
                        else if (value == StringTable.FrameType2()) novePrekazka.Frames = 2;
                        else if (value == StringTable.FrameType3()) novePrekazka.Frames = 3;
                        else if (value == StringTable.FrameType3Alt()) novePrekazka.Frames = 3;
                    }
                    else if (attribname == StringTable.ColumnsKey()) novePrekazka.Columns = Convert.ToUInt16(value);
                    else if (attribname == StringTable.Text105()) bufferPosun.X = Convert.ToSingle(value);
                    else if (attribname == StringTable.Text106()) bufferPosun.Y = Convert.ToSingle(value);
                    else if (attribname == StringTable.Text107()) bufferPosun.Z = Convert.ToSingle(value);
                    else if (attribname == StringTable.AmbientXKey()) bufferOtoceni.X = Convert.ToInt16(value);
                    else if (attribname == StringTable.AmbientZKey()) bufferOtoceni.Z = Convert.ToInt16(value);
                    else if (attribname == StringTable.Text108()) bufferOtoceni.Y = Convert.ToInt16(value);
                    else if (attribname == StringTable.AmbientColorKey() || attribname == StringTable.AmbientColorAltKey())
                    {
                        // Colours are given as "R,G,B" bytes: fewer than three parts throws
                        // IndexOutOfRangeException, and a component above 255 throws
                        // OverflowException. Two different keys set the ambient colour.
                        string[] spl1 = value.Split(',');
                        novePrekazka.AmbientColor.R = Convert.ToByte(spl1[0]);
                        novePrekazka.AmbientColor.G = Convert.ToByte(spl1[1]);
                        novePrekazka.AmbientColor.B = Convert.ToByte(spl1[2]);
                    }
                    else if (attribname == StringTable.DiffuseColorKey())
                    {
                        string[] spl1 = value.Split(',');
                        novePrekazka.DiffuseColor.R = Convert.ToByte(spl1[0]);
                        novePrekazka.DiffuseColor.G = Convert.ToByte(spl1[1]);
                        novePrekazka.DiffuseColor.B = Convert.ToByte(spl1[2]);
                    }
                    else if (attribname == StringTable.SpecularColorKey())
                    {
                        string[] spl1 = value.Split(',');
                        novePrekazka.SpecularColor.R = Convert.ToByte(spl1[0]);
                        novePrekazka.SpecularColor.G = Convert.ToByte(spl1[1]);
                        novePrekazka.SpecularColor.B = Convert.ToByte(spl1[2]);
                        // The specular key is the only one that makes the material two-sided;
                        // without it IsTwoSided keeps the false set above.
                        novePrekazka.IsTwoSided = true;
                    }
                }
                novePrekazka.Quality = 0;
                novePrekazka.Shininess = 5;
                // Shininess is 5 unless Frames is 0 or 1, in which case it drops to 0.04.
                if (novePrekazka.Frames <= 1) novePrekazka.Shininess = 0.04f;
                // Diffuse holds the position offset converted from meters to inches, while Ambient
                // keeps the rotation angles in degrees.
                novePrekazka.Diffuse = bufferPosun * SimConstants.InchesPerMeter;
                novePrekazka.Ambient = bufferOtoceni;
                novePrekazka.ShaderName = StringTable.Text48();
                // With XNA's row-vector order, points are scaled by (Columns, 19, 0), rotated
                // about X, then Y, then Z, and translated last. A Z scale of 0 flattens the
                // result, and a missing Columns value (0) collapses X as well.
                novePrekazka.UvTransform = Matrix.CreateScale(novePrekazka.Columns, 19, 0) * GeometryUtil.RotationXDegrees(bufferOtoceni.X) * GeometryUtil.RotationYDegrees(bufferOtoceni.Y) * GeometryUtil.RotationZDegrees(bufferOtoceni.Z) * Matrix.CreateTranslation(novePrekazka.Diffuse);
                novePrekazka.DiffuseMap = null;
                novePrekazka.NormalMap = null;
                // The finished material is appended to signDisplays.
                signDisplays.Add(novePrekazka);
            }
            else if (splitinfo[0] == StringTable.ModelEntryKey())
            {
                // These flags make only the first path key and the first index key of an entry
                // count; later duplicates are ignored.
                bool pathLoaded = false;
                bool meshLoaded = false;
                Vector3 bufferPosun = new Vector3(0);
                for (ushort bod = 1; bod < splitinfo.Count(); bod++)
                {
                    string attribsplit = splitinfo[bod].Replace(StringTable.Text102(), StringTable.Text48());
                    string[] parsedattribs = attribsplit.Split('=');
                    string attribname = parsedattribs[0].Trim();
                    string value = parsedattribs[1].Trim();
                    if (attribname == StringTable.Text114() && !pathLoaded)
                    {
                        pathLoaded = true;
                        // models is grown by one through a copy into a new array. Count() on a
                        // null array throws, so models must already be non-null, even if it is
                        // empty.
                        if (models.Count() > 0)
                        {
                            Model[] previousModels = models;
                            models = new Model[models.Count() + 1];
                            for (ushort index = 0; index < previousModels.Count(); index++)
                            {
                                models[index] = previousModels[index];
                            }
                            // The asset name is StringTable.Text139() + driverId +
                            // StringTable.Text138() + the value, loaded through contentManager.
                            models[models.Count() - 1] = contentManager.Load<Model>(StringTable.Text139() + driverId + StringTable.Text138() + value);
                        }
                        else
                        {
                            models = new Model[1];
                            models[0] = contentManager.Load<Model>(StringTable.Text139() + driverId + StringTable.Text138() + value);
                        }
                    }
                    else if (attribname == StringTable.Text105()) bufferPosun.X = Convert.ToSingle(value);
                    else if (attribname == StringTable.Text106()) bufferPosun.Y = Convert.ToSingle(value);
                    else if (attribname == StringTable.Text107()) bufferPosun.Z = Convert.ToSingle(value);
                    else if (attribname == StringTable.Text112() && !meshLoaded)
                    {
                        meshLoaded = true;
                        // indices is grown the same way as models, holding the parsed index value.
                        if (indices.Count() > 0)
                        {
                            ushort[] previousIndices = indices;
                            indices = new ushort[indices.Count() + 1];
                            for (ushort index = 0; index < previousIndices.Count(); index++)
                            {
                                indices[index] = previousIndices[index];
                            }
                            indices[indices.Count() - 1] = Convert.ToUInt16(value);
                        }
                        else
                        {
                            indices = new ushort[1];
                            indices[0] = Convert.ToUInt16(value);
                        }
                    }
                }
                // boneMatrices gains one entry for every model entry, while models and indices
                // grow only when their keys are present. The three lengths therefore match only
                // when each entry supplies both keys.
                if (boneMatrices.Count() > 0)
                {
                    Matrix[] previousMatrices = boneMatrices;
                    boneMatrices = new Matrix[boneMatrices.Count() + 1];
                    for (ushort index = 0; index < previousMatrices.Count(); index++)
                    {
                        boneMatrices[index] = previousMatrices[index];
                    }
                    // The offset is converted from meters to inches: X = 1 gives a translation of
                    // SimConstants.InchesPerMeter along X.
                    boneMatrices[boneMatrices.Count() - 1] = Matrix.CreateTranslation(bufferPosun * SimConstants.InchesPerMeter);
                }
                else
                {
                    boneMatrices = new Matrix[1];
                    boneMatrices[0] = Matrix.CreateTranslation(bufferPosun * SimConstants.InchesPerMeter);
                }
            }
            else if (splitinfo[0] == StringTable.AccelerationEntryKey())
            {
                // Only the components named in the entry are overwritten. The others keep earlier
                // values, so several acceleration entries combine component by component.
                for (ushort index = 1; index < splitinfo.Count(); index++)
                {
                    string attribsplit = splitinfo[index].Replace(StringTable.Text102(), StringTable.Text48());
                    string[] parsedattribs = attribsplit.Split('=');
                    string attribname = parsedattribs[0].Trim();
                    string value = parsedattribs[1].Trim();
                    if (attribname == StringTable.Text105()) acceleration.X = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.Text106()) acceleration.Y = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.Text107()) acceleration.Z = GeometryUtil.ParseMetersToInches(value);
                }
            }
            else if (splitinfo[0] == StringTable.PartEntryKey())
            {
                // Any part entry turns on the camera flag, whatever layer the entry is on.
                environment.Camera.existujeZpetneZrcatko = true;
                PartData zrcatko = new PartData();
                Vector3 zrcatkoPosun = Vector3.Zero;
                Vector3 usesneOtoceniKamery = Vector3.Zero;
                float usesneOtoceniKameryOUhelZrcatkaKTrenazeruDoprava = 0;
                string zrcatkoModel3D = StringTable.Text48();
                // Weight, Length and Rotation default to 1000. Entry fields override these
                // defaults, and matching lines in the calibration file, read afterwards, override
                // both.
                zrcatko.Weight = 1000;
                zrcatko.Length = 1000;
                zrcatko.Rotation = 1000;
                ushort index = 1;
                while (index < splitinfo.Count())
                {
                    string attribsplit = splitinfo[index].Replace(StringTable.Text102(), StringTable.Text48());
                    string[] parsedattribs = attribsplit.Split('=');
                    string attribname = parsedattribs[0].Trim();
                    string value = parsedattribs[1].Trim();
                    if (attribname == StringTable.ModelNameKey()) zrcatkoModel3D = value;
                    else if (attribname == StringTable.OrderKey()) zrcatko.Order = Convert.ToInt16(value);
                    else if (attribname == StringTable.Text105()) zrcatkoPosun.X = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.Text106()) zrcatkoPosun.Y = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.Text107()) zrcatkoPosun.Z = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.LengthKey()) zrcatko.Length = Convert.ToSingle(value);
                    else if (attribname == StringTable.WeightKey()) zrcatko.Weight = Convert.ToSingle(value);
                    else if (attribname == StringTable.RotationKey()) zrcatko.Rotation = Convert.ToSingle(value);
                    else if (attribname == StringTable.ViewAngleKey()) usesneOtoceniKameryOUhelZrcatkaKTrenazeruDoprava = Convert.ToSingle(value);
                    else if (attribname == StringTable.CameraRotationXKey()) usesneOtoceniKamery.X = Convert.ToSingle(value);
                    else if (attribname == StringTable.CameraRotationYKey()) usesneOtoceniKamery.Y = Convert.ToSingle(value);
                    else if (attribname == StringTable.CameraRotationZKey()) usesneOtoceniKamery.Z = Convert.ToSingle(value);
                    else if (attribname == StringTable.DraggableKey()) actorManager.IsDragging = (value == StringTable.Text140()) ? true : false;
                    index++;
                }
                // The calibration file is found from the model name given in the entry. Each line
                // is read as "key value" split on single spaces, and StringTable.Text141() and
                // StringTable.Text142() are removed from the value. A line without a space throws
                // IndexOutOfRangeException.
                Stream kdeSeNacitaTenPrevod = TitleContainer.OpenStream(StringTable.PartCalibrationFolder() + zrcatkoModel3D + StringTable.Text239());
                StreamReader prevodNactenSXNaString = new StreamReader(kdeSeNacitaTenPrevod);
                while (prevodNactenSXNaString.Peek() > -1)
                {
                    string line = prevodNactenSXNaString.ReadLine();
                    string[] parts = line.Split(' ');
                    parts[1] = parts[1].Replace(StringTable.Text141(), StringTable.Text48());
                    parts[1] = parts[1].Replace(StringTable.Text142(), StringTable.Text48());
                    string klic = parts[0];
                    // The model is registered under StringTable.Text341() + model name, the same
                    // key that modelsByName and boneTransformsByName are read with below for layer
                    // 0.
                    if (klic == StringTable.Text114()) LoadModel(StringTable.Text341() + zrcatkoModel3D, StringTable.PartModelFolder() + zrcatkoModel3D + StringTable.Text138() + parts[1]);
                    else if (klic == StringTable.TagKey()) zrcatko.Tag = parts[1];
                    else if (klic == StringTable.LengthKey()) zrcatko.Length = Convert.ToSingle(parts[1]);
                    else if (klic == StringTable.WeightKey()) zrcatko.Weight = Convert.ToSingle(parts[1]);
                    else if (klic == StringTable.RotationKey()) zrcatko.Rotation = Convert.ToSingle(parts[1]);
                    else if (klic == StringTable.RadiusKey()) zrcatko.Radius = Convert.ToSingle(parts[1]);
                    else if (klic == StringTable.Text103()) zrcatko.Group = Convert.ToInt16(parts[1]);
                    // This check stands outside the preceding else-if chain, so it is tested for
                    // every line. It loads the texture and immediately reads it back from
                    // texturesByName under the same name.
                    if (parts[0] == StringTable.TextureKey())
                    {
                        LoadTexture(StringTable.Text341() + zrcatkoModel3D, StringTable.PartModelFolder() + zrcatkoModel3D + StringTable.Text138() + parts[1]);
                        zrcatko.Path = StringTable.Text341() + zrcatkoModel3D;
                        zrcatko.Texture = texturesByName[zrcatko.Path];
                    }
                }
                // The mirror view rotation is applied only when the view angle is non-zero and at
                // least one camera rotation component is non-zero.
                if (usesneOtoceniKameryOUhelZrcatkaKTrenazeruDoprava != 0 && usesneOtoceniKamery != Vector3.Zero) environment.Camera.NastavitRotaceKameryProPohledNaZrcatko(usesneOtoceniKamery, usesneOtoceniKameryOUhelZrcatkaKTrenazeruDoprava, zrcatko.Group);
                zrcatko.Layer = layer;
                zrcatko.Name = StringTable.Text341() + zrcatkoModel3D;
                // On layer 0, Scale takes Rotation. On other layers it takes Weight for Group 0
                // and Length otherwise; for example, layer 2, Group 1 with the default Length
                // gives 1000.
                zrcatko.Scale = (layer == 0) ? zrcatko.Rotation : ((zrcatko.Group == 0) ? zrcatko.Weight : zrcatko.Length);
                zrcatko.Transform = Matrix.CreateTranslation(zrcatkoPosun);
                // Parts start hidden; IsValid reports this flag.
                zrcatko.Visible = false;
                if (layer == 0)
                {
                    // For layer 0, a bounding box is built from the mesh whose name equals Tag.
                    // Its bone transform is applied, then a rotation of Scale degrees about Y,
                    // then the part translation, and Center is the box midpoint. If several meshes
                    // match, the last one wins; if none matches, Bounds and Center keep their
                    // defaults.
                    foreach (ModelMesh mesh in modelsByName[zrcatko.Name].Meshes)
                    {
                        if (mesh.Name == zrcatko.Tag)
                        {
                            zrcatko.Bounds = Mesh3D.VytvoritBoundingBox(mesh, boneTransformsByName[zrcatko.Name][mesh.ParentBone.Index], GeometryUtil.RotationYDegrees(1 * zrcatko.Scale) * zrcatko.Transform); zrcatko.Center = (zrcatko.Bounds.Min + zrcatko.Bounds.Max) / 2;
                        }
                    }
                    // Group chooses which offset receives the centre. Groups 2 and 3 both write
                    // cameraOffset, and any other group writes none of the offsets, although a
                    // camera view is still added.
                    switch (zrcatko.Group)
                    {
                        case 0: leftMirrorOffset = zrcatko.Center;
                            break;
                        case 1: pivotAxisY = zrcatko.Center;
                            break;
                        case 2: cameraOffset = zrcatko.Center;
                            break;
                        case 3: cameraOffset = zrcatko.Center;
                            break;
                    }
                    environment.Camera.PridatNovyPohled();
                }
                // Every part is added to Sliders, whatever its layer, and its position in that
                // list is the index later passed to DrawTexture and IsValid.
                actorManager.Sliders.Add(zrcatko);
            }
            else if (splitinfo[0] == StringTable.BoneEntryKey())
            {
                // Bone entries follow the part pattern: fields first, then a calibration file of
                // which only the bone model key lines are used.
                BoneData aktivniVendor = new BoneData();
                Vector3 posunos = Vector3.Zero;
                float otocenos = 0;
                string SXovej = StringTable.Text48();
                for (ushort index = 1; index < splitinfo.Count(); index++)
                {
                    string attribsplit = splitinfo[index].Replace(StringTable.Text102(), StringTable.Text48());
                    string[] parsedattribs = attribsplit.Split('=');
                    string attribname = parsedattribs[0].Trim();
                    string value = parsedattribs[1].Trim();
                    if (attribname == StringTable.ModelNameKey()) SXovej = value;
                    else if (attribname == StringTable.OrderKey()) aktivniVendor.ParentIndex = Convert.ToInt16(value);
                    else if (attribname == StringTable.Text105()) posunos.X = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.Text106()) posunos.Y = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.Text107()) posunos.Z = GeometryUtil.ParseMetersToInches(value);
                    else if (attribname == StringTable.BoneRotationKey()) otocenos = Convert.ToSingle(value);
                }
                Stream kdeSeNacitaTenPrevod = TitleContainer.OpenStream(StringTable.BoneCalibrationFolder() + SXovej + StringTable.Text239());
                StreamReader prevodNactenSXNaString = new StreamReader(kdeSeNacitaTenPrevod);
                while (prevodNactenSXNaString.Peek() > -1)
                {
                    string line = prevodNactenSXNaString.ReadLine();
                    string[] parts = line.Split(' ');
                    parts[1] = parts[1].Replace(StringTable.Text141(), StringTable.Text48());
                    parts[1] = parts[1].Replace(StringTable.Text142(), StringTable.Text48());
                    if (parts[0] == StringTable.BoneModelKey()) LoadModel(StringTable.Text341() + SXovej, StringTable.BoneModelFolder() + SXovej + StringTable.Text138() + parts[1]);
                }
                // Index stores the entry's layer.
                aktivniVendor.Index = layer;
                aktivniVendor.BoneName = StringTable.Text341() + SXovej;
                // Bind rotates about X by the negated angle and then translates, so an angle of 90
                // gives a rotation of -90 degrees.
                aktivniVendor.Bind = GeometryUtil.RotationXDegrees(-otocenos) * Matrix.CreateTranslation(posunos);
                actorManager.Triggers.Add(aktivniVendor);
            }
        }
        /// <summary>
        /// soundTimer accumulates elapsed time on every call. The tick restarts only while
        /// brakeLevel is strictly between -49 and 49, and outside that band the timer keeps
        /// growing. On re-entering the band, a timer already past 7.143 therefore fires at once.
        /// </summary>
        private void UpdateSound(float elapsed)
        {
            soundTimer += elapsed;
            if (brakeLevel < 49 && brakeLevel > -49)
            {
                if (soundTimer > 7.143f || soundTimer < -7.143f)
                {
                    soundsByName[StringTable.TickSoundName()].Stop();
                    soundsByName[StringTable.TickSoundName()].Play();
                    soundTimer = 0;
                }
            }
            // Because && binds tighter than ||, the sound plays when lateralOffset > 5 with
            // brakeLevel <= 5, or when lateralOffset < -5 with brakeLevel >= -5. Play is called on
            // every update in which this holds.
            if (lateralOffset > 5 && brakeLevel <= 5 || lateralOffset < -5 && brakeLevel >= -5) soundsByName[StringTable.ThresholdSoundName()].Play();
        }
        public float[] GetValues()
        {
            // The array always has six slots; slot 0 is the constant 2 and the rest copy current
            // fields.
            float[] values = new float[6];
            values[0] = 2;
            values[1] = accumulatedDistance;
            values[2] = score;
            values[3] = countJ;
            values[4] = routeCode;
            values[5] = countL;
            return values;
        }
        /// <summary>
        /// index refers to the order in which ParseEntry added parts to Sliders.
        /// </summary>
        public void DrawTexture(Texture2D texture, int index)
        {
            actorManager.Sliders[index].Texture = texture;
        }
        public bool IsValid(int index)
        {
            return actorManager.Sliders[index].Visible;
        }
        public void Start()
        {
        }
        private void RebuildPath()
        {
            int nodeIndex;
            Vector3 bufferPozice;
            ParticleEmitter brzdnaChumelka;
            float progress;
            float previousDistance, distance;
            // With fewer than two pantographs, nothing is swapped. Otherwise the first and last
            // exchange Width, Rotation, Timer, IsActive and IsLooping and are written back to the
            // first and last slots.
            if (pantographs.Count() > 1)
            {
                MeshInstance prvniRonWC = pantographs[0];
                MeshInstance poslednRonWC = pantographs[pantographs.Count() - 1];
                float width = prvniRonWC.Width;
                Vector3 rotation = prvniRonWC.Rotation;
                float timer = prvniRonWC.Timer;
                bool isActive = prvniRonWC.IsActive;
                bool isLooping = prvniRonWC.IsLooping;
                prvniRonWC.Width = poslednRonWC.Width;
                prvniRonWC.Rotation = poslednRonWC.Rotation;
                prvniRonWC.Timer = poslednRonWC.Timer;
                prvniRonWC.IsActive = poslednRonWC.IsActive;
                prvniRonWC.IsLooping = poslednRonWC.IsLooping;
                poslednRonWC.Width = width;
                poslednRonWC.Rotation = rotation;
                poslednRonWC.Timer = timer;
                poslednRonWC.IsActive = isActive;
                poslednRonWC.IsLooping = isLooping;
                pantographs[0] = prvniRonWC;
                pantographs[pantographs.Count() - 1] = poslednRonWC;
            }
            // This runs only when at least one door is visible. MaxSpeed, IsEnabled and IsVisible
            // are mirrored end to end, and IsSolid follows the new IsVisible. With 5 doors, 0↔4
            // and 1↔3 are swapped, while door 2 is left untouched, including its IsSolid.
            if (doors.Any(door => door.IsVisible == true))
            {
                int half = (int)(doors.Count() / 2);
                float maxSpeed = 0;
                bool isEnabled;
                bool isVisible;
                for (ushort i = 0; i < half; i++)
                {
                    maxSpeed = doors[i].MaxSpeed;
                    isEnabled = doors[i].IsEnabled;
                    isVisible = doors[i].IsVisible;
                    doors[i].MaxSpeed = doors[doors.Count() - 1 - i].MaxSpeed;
                    doors[i].IsEnabled = doors[doors.Count() - 1 - i].IsEnabled;
                    doors[i].IsVisible = doors[doors.Count() - 1 - i].IsVisible;
                    doors[i].IsSolid = doors[i].IsVisible;
                    doors[doors.Count() - 1 - i].MaxSpeed = maxSpeed;
                    doors[doors.Count() - 1 - i].IsEnabled = isEnabled;
                    doors[doors.Count() - 1 - i].IsVisible = isVisible;
                    doors[doors.Count() - 1 - i].IsSolid = doors[doors.Count() - 1 - i].IsVisible;
                }
            }
            config.PlayNotice(0, 20, environment.GameWorld.Translate(StringTable.StatusNoticeKey()));
            accelerating = false;
            decelerating = false;
            // The search starts at progress 0 on the node linked to cabChangeObjectIndex and aims
            // at the Pivot of the last landmark.
            nodeIndex = distanceScaler.GetTrackObjectLink(cabChangeObjectIndex);
            bufferPozice = distanceScaler.GetNodePosition(nodeIndex, 0f);
            brzdnaChumelka = landmarks[landmarks.Count() - 1];
            progress = 0;
            // The start value 10000 lets the first sample pass unless it is already farther than
            // 10000, in which case the loop stops at progress 0.
            previousDistance = 10000;
            distance = 0;
            // progress advances in steps of 0.0005 until the distance first grows, and it stops
            // one step past the nearest sample. For distances 30, 20, 25 at progress 0, 0.0005 and
            // 0.001, it stops with progress 0.001.
            while (true)
            {
                distance = Vector3.Distance(bufferPozice, brzdnaChumelka.Pivot);
                if (distance > previousDistance)
                {
                    float[] nodeInfo = distanceScaler.GetNodeInfo(nodeIndex, true, true);
                    // Alpha is 1 / nodeInfo[1] / 1.2, so nodeInfo[1] = 2 gives about 0.4167. The
                    // node index and stop progress are stored in Capacity and Spread.
                    landmarks[0].Alpha = 1 / nodeInfo[1] / 1.2f;
                    landmarks[0].Contrast = nodeInfo[1];
                    landmarks[0].Capacity = nodeIndex;
                    landmarks[0].Spread = progress;
                    flagA = false;
                    crowdLevel = 1;
                    break;
                }
                else
                {
                    progress += 0.0005f;
                    bufferPozice = distanceScaler.GetNodePosition(nodeIndex, progress);
                    previousDistance = distance;
                }
            }
        }
    }
}
