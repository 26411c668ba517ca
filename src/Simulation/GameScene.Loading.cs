/*
 * Builds a level scene from one definition file, or from two when feed.LoadSecondUnit is set, plus
 * the sub-files those definitions name, and fills the GameScene's collections and settings from
 * them. Each line of a definition file is split on its first space into a key and a value. Opener
 * and closer lines group lines into blocks that go to ParseEntry. Every line is also matched
 * against keys that set scalar fields or append emitters, carriages, cues, meshes, animations,
 * doors and couplers. After both passes it pairs couplers across the two units, parses the weather
 * string, clamps settings, loads fixed textures and sounds, picks a start point and calls
 * Configure.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System;
using System.Linq;
using Resources;
using Scenery;
using Simulation2;
using MeshInstance = Simulation2.MeshInstance;
using SceneNode = Simulation2.SceneNode;

namespace Simulation {

    internal partial class GameScene : IGameScreen {
        /// <summary>
        /// parameters must hold at least seven elements, because indices 2, 4, 5 and 6 are read.
        /// counterList is an underscore-separated list of integers. weather needs at least nine
        /// '|'-separated fields. startOptions holds index/offset pairs.
        /// </summary>
        public void LoadLevel(string lineName,string fontName,string[]startOptions,string driverName,float[]parameters,string subtitle,string reserved1,string weather,string counterList,string reserved2,short timeOffset) {
            announcer = new VehicleSoundPlayer(feed.GongVariant, feed.VoiceFolder, feed.NextStopAnnouncement, feed.CurrentStopAnnouncement);
            // Reset here so flagAh stays false unless the first definition file sets it through
            // the StringTable.ajX() key.
            flagAh=false;
            actorManager.isLoading=false;
            shipModel = contentManager.Load<Model>(StringTable.UF());
            // timeOffset is stored as is and is also combined with the environment clock's hour by
            // GeometryUtil.AdjustByRange.
            config.lapCount = timeOffset;
            config.timeValue = GeometryUtil.AdjustByRange(environment.Clock.cas.Hour, timeOffset);
            cameraController.LoadScreen((ushort)2);
            backgroundRenderer.LoadTextures();
            // secondFile must be filled from a StringTable.aaG() entry during pass 0, because pass
            // 1 opens its file by that name. block collects the lines of the open block, and
            // secondLifetime is applied to landmarks[2] after both passes.
            string secondFile = StringTable.Text48();
            string block = StringTable.Text48();
            float secondLifetime = 0.0f;
            // A counterList of "3_0_12" gives counters {3, 0, 12}. A part that is not an integer,
            // including an empty one from a doubled or trailing underscore, makes Convert.ToInt32
            // throw FormatException.
            string[] counterParts = counterList.Split('_');
            counters = new int[counterParts.Count()];
            for (int i = 0; i < counterParts.Count(); i++)
            {
                counters[i] = Convert.ToInt32(counterParts[i]);
            }
            subtitleText = subtitle;
            lineId = lineName;
            fontPath = fontName;
            targetC = feed.ResolveRoute(lineId, fontPath);
            float[] ratio = new float[2];
            // driverId is the first unit's folder name. Cue and texture entries (StringTable.afD()
            // and StringTable.Text158()) build their asset paths from it even on pass 1.
            driverId = StringTable.GetString603() + driverName;
            routeCode = parameters[2];
            countJ = (int)parameters[4];
            score = (int)parameters[5];
            countL = (int)parameters[6];
            feed.SetProgress((ushort)1);
            // passes is 2 only when the feed asks for a second unit. On pass 1 the second file is
            // read, and several IDs below add pass to the number given in the file.
            int passes = 1;
            if (feed.LoadSecondUnit) passes = 2;
            string folder=StringTable.Text48();
            // The pass value is added to emitter, carriage, mesh, animation and door indices and
            // stored as coupler Priority and view Sides. This keeps the two units' entries apart
            // in the shared collections.
            for (ushort pass = 0; pass < passes; pass++)
            {
                folder = driverId;
                Stream stream = TitleContainer.OpenStream(StringTable.Uf() + driverId + StringTable.Text239());
                // On pass 1 folder and stream are replaced, so the lines read and the folder used
                // by later asset paths belong to the second file.
                if (pass == 1)
                {
                    folder = StringTable.GetString603() + secondFile;
                    stream = TitleContainer.OpenStream(StringTable.Uf() + folder + StringTable.Text239());
                }
                StreamReader reader = new StreamReader(stream);
                // meshCount and objectCount restart at zero on each pass. Mesh and door indices
                // are therefore local to one file, while coupler Stage below counts across both
                // passes.
                int meshCount=0;
                int objectCount = 0;
                int depth = 0;
                while (reader.Peek() > -1)
                {
                    string text = reader.ReadLine();
                    // Each line must contain a space unless it is a closer, because entry[1] is
                    // read right away. A line without one throws IndexOutOfRangeException.
                    string[] entry = text.Split(' ');//[0] - имя, [1] - содержимое
                    // A line whose trimmed text equals StringTable.Text100() closes a block. Every
                    // other line either opens one, when its cleaned value equals StringTable.UG(),
                    // or is appended to block.
                    if (text.Trim() != StringTable.Text100())
                    {
                        // Both substrings are removed from the value before it is compared or
                        // parsed. The same cleaning is repeated for every sub-file below.
                        entry[1] = entry[1].Replace(StringTable.Text141(),StringTable.Text48());
                        entry[1] = entry[1].Replace(StringTable.Text142(),StringTable.Text48());
                        if (entry[1] == StringTable.UG())
                        {
                            // At depth zero an opener starts a new block holding only its name,
                            // which drops any top-level lines gathered since the last ParseEntry.
                            // Deeper openers are appended with the StringTable.Ri() separator.
                            if (depth > 0) block += StringTable.Ri() + text.Trim(); else block = entry[0];
                            depth += 1;
                        }
                        else block += StringTable.Ri() + text.Trim();
                    }
                    else
                    {
                        // Inner closers are kept in the block text, so ParseEntry receives the
                        // nested structure whole. For lines "A <opener>", "B <opener>", "y 2",
                        // closer, closer, the first closer lowers depth from 2 to 1, and the
                        // second hands "A", "B ...", "y 2" and the inner closer to ParseEntry.
                        if (depth > 1)
                        {
                            depth -= 1;
                            block += StringTable.Ri() + text.Trim();
                        }
                        else
                        {
                            ParseEntry(block, pass);
                            // A closer found at depth zero still calls ParseEntry and drives depth
                            // negative. Later openers then still take the reset branch, because
                            // depth is not above zero.
                            depth -= 1;
                            block = StringTable.Text48();
                        }
                    }

                    // The key checks below run for every line at every depth, including lines
                    // inside blocks and closer lines. Scalar keys are honoured only in the first
                    // file, except for the two that pass 1 adds to.
                    if (pass == 0)
                    {
                        if (entry[0] == StringTable.UH())
                        {
                            // Convert.ToSingle parses with the current culture's number format, as
                            // do the other Convert.ToSingle calls in this method.
                            maxSpeed = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.Uh())
                        {
                            rotationB = GeometryUtil.ParseMetersToInches(entry[1]);
                        }
                        else if (entry[0] == StringTable.UI())
                        {
                            rotationA = GeometryUtil.ParseMetersToInches(entry[1]);
                        }
                        else if (entry[0] == StringTable.UJ())
                        {
                            phaseA = Convert.ToInt32(entry[1]);
                        }
                        else if (entry[0] == StringTable.UK())
                        {
                            timerA = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.Uk())
                        {
                            timerB = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.Ul())
                        {
                            colorValues[1] = GeometryUtil.ParseMetersToInches(entry[1]);
                        }
                        else if (entry[0] == StringTable.UM())
                        {
                            colorValues[2] = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.Um())
                        {
                            phaseB = Convert.ToInt16(entry[1]);
                        }
                        else if (entry[0] == StringTable.aGU())
                        {
                            statusText = entry[1];
                            // The skin is loaded on the spot, while the file is still being read,
                            // not after parsing ends.
                            config.LoadSkin(statusText);
                        }
                        else if (entry[0] == StringTable.aju())
                        {
                            // flagG is also set by the StringTable.ajv() key, compared against a
                            // different string. Whichever of the two appears later in the file
                            // decides the value.
                            flagG = entry[1] == StringTable.Text94();
                        }
                        else if (entry[0] == StringTable.Text143())
                        {
                            lampMode = Convert.ToUInt16(entry[1]);
                        }
                        else if (entry[0] == StringTable.Un())
                        {
                            // The presence of this key alone sets flagX, and its value is ignored.
                            // A later StringTable.ajV() line can still clear it.
                            flagX = true;
                        }
                        else if (entry[0] == StringTable.ajV())
                        {
                            flagX = entry[1] == StringTable.Text140();
                        }
                        else if (entry[0] == StringTable.ajv())
                        {
                            flagG = entry[1] == StringTable.Text140();
                        }
                        else if (entry[0] == StringTable.ajW())
                        {
                            flagAj = entry[1] == StringTable.Text140();
                        }
                        else if (entry[0] == StringTable.ajw())
                        {
                            config.ParseSeatList(entry[1]);
                        }
                        else if (entry[0] == StringTable.ajX())
                        {
                            flagAh = entry[1] == StringTable.Text140();
                        }
                        else if (entry[0] == StringTable.afA())
                        {
                            // animationTime and meshDepth are clamped to 0..1 after all passes, so
                            // any value outside that range is accepted here but pinned later.
                            animationTime = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.afa())
                        {
                            meshDepth = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.ajx())
                        {
                            ratioA = Convert.ToSingle(entry[1]);
                        }
                        else if (entry[0] == StringTable.aGv())
                        {
                            isFiring = entry[1] == StringTable.Text94();
                        }
                        else if (entry[0] == StringTable.ajY())
                        {
                            // Clamped to 0..60 after parsing, so a file value of 90 ends up as 60.
                            doorCloseDelay = Convert.ToInt16(entry[1]);
                        }
                        else if (entry[0] == StringTable.aJo())
                        {
                            meshNameFilter = entry[1];
                        }
                    }
                    else
                    {
                        // In the second file these two keys add to the first file's values instead
                        // of replacing them. For example, phaseA 5 followed by 3 gives 8.
                        if (entry[0] == StringTable.UJ())
                        {
                            phaseA += Convert.ToInt32(entry[1]);
                        }
                        else if (entry[0] == StringTable.Uk())
                        {
                            timerB += Convert.ToSingle(entry[1]);
                        }
                    }
                    // This key is checked on both passes and its value needs a '/'. parts[0] names
                    // the second unit's file, and parts[1] becomes the lifetime later written to
                    // landmarks[2].
                    if (entry[0] == StringTable.aaG())
                    {
                        string[] parts = entry[1].Split('/');
                        secondFile = parts[0];
                        secondLifetime = GeometryUtil.ParseMetersToInches(parts[1]);
                    }
                    // An emitter entry holds index/texture/effect/size-Y/size-X/lifetime. Size.X
                    // comes from parts[4] and Size.Y from parts[3]. Both models are loaded from
                    // the current folder under their plain names as keys.
                    if (entry[0] == StringTable.afC())
                    {
                        string[] parts = entry[1].Split('/');
                        LoadModel(parts[1], StringTable.Text139() + folder + StringTable.Text138() + parts[1]);
                        LoadModel(parts[2], StringTable.Text139() + folder + StringTable.Text138() + parts[2]);
                        ParticleEmitter emitter = new ParticleEmitter();
                        emitter.Index = (Convert.ToUInt16(parts[0]) + pass);
                        emitter.Lifetime = GeometryUtil.ParseMetersToInches(parts[5]);
                        emitter.Effect = parts[2];
                        emitter.Texture = parts[1];
                        emitter.Size = new Vector2(GeometryUtil.ParseMetersToInches(parts[4]), GeometryUtil.ParseMetersToInches(parts[3]));
                        emitter.Intensity = 0.0f;
                        emitter.Tint = Vector3.Zero;
                        emitter.Sequence = new int[4];
                        landmarks.Add(emitter);
                    }
                    else
                    if (entry[0] == StringTable.Text112())
                    {
                        // A carriage entry needs at least nine '/' fields. Fields 2 and 3 are
                        // optional models, and a value equal to StringTable.Text249() skips them.
                        // Model keys are prefix + id + folder, so the same id in both units yields
                        // different keys.
                        string[] parts = entry[1].Split('/');
                        LoadModel(StringTable.afc() + parts[0] + folder, StringTable.Text139() + folder + StringTable.Text138() + parts[1]);
                        if (parts[2]!=StringTable.Text249()) LoadModel(StringTable.oP() + parts[0] + folder, StringTable.Text139() + folder + StringTable.Text138() + parts[2]);
                        if (parts[3] != StringTable.Text249()) LoadModel(StringTable.oo() + parts[0] + folder, StringTable.Text139() + folder + StringTable.Text138() + parts[3]);
                        ModelDefinition definition = new ModelDefinition();
                        definition.Id = Convert.ToUInt16(parts[0]) + (uint)pass;
                        if (parts[2] == StringTable.Text249()) definition.Description = StringTable.Text48(); else definition.Description = StringTable.oP() + parts[0] + folder;
                        if (parts[3] == StringTable.Text249()) definition.Category = StringTable.Text48(); else definition.Category = StringTable.oo() + parts[0] + folder;
                        // Only first-unit carriages are marked IsLocked.
                        if (pass == 0) definition.IsLocked = true; else definition.IsLocked = false;
                        definition.Title = StringTable.afc() + parts[0] + folder;
                        // The bounds copy whatever positionF and headPosition hold at the moment
                        // this line is read, not values from the file.
                        definition.MinBounds = positionF;
                        definition.MaxBounds = headPosition;
                        definition.Friction = GeometryUtil.ParseMetersToInches(parts[4]);
                        // When parts[5] equals StringTable.Text249(), Elasticity keeps its
                        // default.
                        if (parts[5] != StringTable.Text249()) definition.Elasticity = GeometryUtil.ParseMetersToInches(parts[5]);
                        definition.Tag = parts[6];
                        definition.Weight = GeometryUtil.ParseMetersToInches(parts[7]);
                        definition.Layer = Convert.ToUInt16(parts[8]);
                        definition.Damping = 0;
                        definition.Threshold = 0.0f;
                        definition.Pressure = 0.0f;
                        definition.Depth = 0.0f;
                        definition.Mass = 0.0f;
                        definition.Thickness = 0;
                        definition.IsVisibleInEditor=false;
                        definition.IsSelectable=false;
                        carriages.Add(definition);
                    }
                    else
                    if (entry[0] == StringTable.afD())
                    {
                        // A cue entry is tier/level/name/path/group/volume/slot. The name model is
                        // optional and is skipped when it equals StringTable.Text249().
                        string[] parts = entry[1].Split('/');
                        SoundCue cue = new SoundCue();
                        cue.Tier= Convert.ToUInt16(parts[0]);
                        cue.Level= Convert.ToUInt16(parts[1]);
                        cue.Path = parts[3];
                        LoadModel(parts[3], StringTable.Text139() + driverId + StringTable.Text138() + parts[3]);
                        if (parts[2] != StringTable.Text249())
                        {
                            cue.Name = parts[2];
                            LoadModel(parts[2], StringTable.Text139() + driverId + StringTable.Text138() + parts[2]);
                        }
                        else cue.Name = StringTable.Text48();
                        cue.Group = Convert.ToUInt16(parts[4]);
                        cue.Slot = Convert.ToUInt16(parts[6]);
                        cue.Volume = GeometryUtil.ParseMetersToInches(parts[5]);
                        bellows.Add(cue);
                    }
                    else
                    if (entry[0] == StringTable.afd())
                    {
                        // A mesh entry names a sub-file in parts[0] and gives zone, Z, Y and
                        // flags. An optional sixth field equal to StringTable.Text94() switches to
                        // another subfolder.
                        string[] parts = entry[1].Split('/');
                        string subfolder = StringTable.Text48();
                        if (parts.Length>=6)if(parts[5]==StringTable.Text94())subfolder=StringTable.afE();
                        Stream meshStream= TitleContainer.OpenStream(StringTable.afe() + subfolder + StringTable.afF() + parts[0] + StringTable.Text239());
                        StreamReader meshReader = new StreamReader(meshStream);
                        MeshInstance mesh = new MeshInstance();
                        mesh.Width = 0.0f;
                        mesh.Index = meshCount;
                        // X is fixed at 0, Y comes from parts[3] and Z from parts[2].
                        mesh.Location = new Vector3(0.0f, GeometryUtil.ParseMetersToInches(parts[3]), GeometryUtil.ParseMetersToInches(parts[2]));
                        mesh.Flags = Convert.ToUInt16(parts[4]);
                        // Zone adds pass, so zone 3 in the second file becomes 4.
                        mesh.Zone = Convert.ToInt16(parts[1]) + pass;
                        mesh.IsActive = false;
                        mesh.IsVisible = false;
                        mesh.IsCollidable = false;
                        while (meshReader.Peek()>-1)
                        {
                            string meshLine = meshReader.ReadLine();
                            string [] meshEntry = meshLine.Split(' ');
                            // Every sub-file line also needs a space, or meshEntry[1] throws.
                            meshEntry[1] = meshEntry[1].Replace(StringTable.Text141(),StringTable.Text48());
                            meshEntry[1] = meshEntry[1].Replace(StringTable.Text142(),StringTable.Text48());
                            string[] values=meshEntry[1].Split('/');
                            // Each of these lines adds a view tied to this mesh through Segments
                            // (the mesh's index in this pass) and Sides (the pass).
                            if (meshEntry[0] == StringTable.aff())
                            {
                                ViewSettings view = new ViewSettings();
                                LoadModel(values[2], StringTable.afG() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + values[2]);
                                // When values[1] equals StringTable.Text249(), the center comes
                                // straight from values[4] and values[3] and ShapeCount is -1.
                                // Otherwise the center goes through GeometryUtil.MoveAlongHeading
                                // with heading 0 and distance values[3].
                                if (values[1] == StringTable.Text249()) view.Center = new Vector3(0.0f, GeometryUtil.ParseMetersToInches(values[4]), GeometryUtil.ParseMetersToInches(values[3])); else
                                    view.Center = GeometryUtil.MoveAlongHeading(new Vector3(0.0f, GeometryUtil.ParseMetersToInches(values[4]), 0.0f), 0.0f, GeometryUtil.ParseMetersToInches(values[3]));
                                view.Identifier = values[2];
                                view.Segments = meshCount;
                                view.Sides = pass;
                                view.ShapeCount = values[1] == StringTable.Text249() ? -1 : Convert.ToInt16(values[1]);
                                view.Kind = 0;
                                view.Elevation = Convert.ToSingle(values[5]);
                                // Slot is an optional seventh field and defaults to 0.
                                view.Slot = values.Length < 7 ? 0 : Convert.ToInt16(values[6]);
                                linkedParts.Add(view);
                            }
                            else
                            if (meshEntry[0] == StringTable.Text114())
                            {
                                mesh.Name = meshEntry[1];
                                LoadModel(meshEntry[1], StringTable.afG() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + meshEntry[1]);
                            }
                            else
                            if (meshEntry[0] == StringTable.afg())
                                mesh.Height = Convert.ToSingle(meshEntry[1]);
                        }
                        // The mesh is stored only after its sub-file has been read to the end, so
                        // its Name and Height reflect the last matching lines.
                        pantographs.Add(mesh);
                        meshCount += 1;
                    }
                    else
                    if (entry[0] == StringTable.Text158()){
                        string[] parts = entry[1].Split('/');
                        LoadModel(parts[1], StringTable.Text139() + driverId + StringTable.Text197() + parts[0]);
                        int partCount=parts.Count();
                        if(partCount>=4 && !texturesByName.ContainsKey(parts[2])){
                            // If any pair uses the name StringTable.aeS(), musicEnabled is turned
                            // off.
                            if(parts[2]==StringTable.aeS())musicEnabled=false;
                            texturesByName.Add(parts[2],contentManager.Load<Texture2D>(StringTable.Text139() + driverId + StringTable.Text197() + parts[3]));
                        }
                        if(partCount>=6 && !texturesByName.ContainsKey(parts[4])){
                            if(parts[4]==StringTable.aeS())musicEnabled=false;
                            texturesByName.Add(parts[4],contentManager.Load<Texture2D>(StringTable.Text139() + driverId + StringTable.Text197() + parts[5]));
                        }
                        if(partCount==8 && !texturesByName.ContainsKey(parts[6])){
                            if(parts[6]==StringTable.aeS())musicEnabled=false;
                            texturesByName.Add(parts[6],contentManager.Load<Texture2D>(StringTable.Text139() + driverId + StringTable.Text197() + parts[7]));
                        }
                    }
                    else
                    if (entry[0] == StringTable.Text101()) {
                        string[] parts = entry[1].Split('/');
                        // An entry whose source equals StringTable.aez() is accepted only on pass
                        // 0. Every other source is accepted on both passes.
                        if((parts[1]==StringTable.aez()&&pass==0) || parts[1]!=StringTable.aez())
                        {
                            MeshTransform transform = new MeshTransform();
                            transform.Channel = (ushort)(Convert.ToUInt16(parts[0]) + pass);
                            // Channel is parts[0] plus pass. The view translation comes from
                            // parts[2..4], followed by delay, release and attack, so eight fields
                            // are needed.
                            transform.View = Matrix.CreateTranslation(new Vector3(GeometryUtil.ParseMetersToInches(parts[2]), GeometryUtil.ParseMetersToInches(parts[3]), GeometryUtil.ParseMetersToInches(parts[4])));
                            transform.Source = parts[1];
                            transform.Delay = Convert.ToInt16(parts[5]);
                            transform.Gain = 1;
                            transform.Release = Convert.ToSingle(parts[6]);
                            transform.Attack = Convert.ToSingle(parts[7]);
                            animations.Add(transform);
                        }
                    }
                    else
                    if (entry[0] == StringTable.UN() && pass == 0) {
                        string[] parts = entry[1].Split('/');
                        string subfolder = StringTable.Text48();
                        if (parts.Length >= 2) subfolder = StringTable.ajy();
                        Stream soundListStream = TitleContainer.OpenStream(StringTable.afe() + subfolder + StringTable.afF() + parts[0] +  StringTable.Text239());
                        StreamReader soundReader = new StreamReader(soundListStream);
                        while (soundReader.Peek() > -1)
                        {
                            string soundLine = soundReader.ReadLine();
                            string[] soundEntry = soundLine.Split(' ');
                            soundEntry[1] = soundEntry[1].Replace(StringTable.Text141(), StringTable.Text48());
                            soundEntry[1] = soundEntry[1].Replace(StringTable.Text142(), StringTable.Text48());
                            string[] values = soundEntry[1].Split('/');
                            // Only StringTable.ajZ() lines are used. values[0] is the sound file,
                            // values[1] its name or one of two special names, and values[2] an
                            // optional volume read only when there are exactly three fields.
                            if (soundEntry[0] == StringTable.ajZ())
                            {
                                if (values[1] == StringTable.ajz()) {
                                    // The array is sized from doors as they stand now, that is,
                                    // the objects listed before this entry in the first file,
                                    // times passes. Each slot loads its own SoundEffect from a
                                    // newly opened stream.
                                    soundInstances = new SoundEffectInstance[doors.Count()*passes];
                                    for(ushort i=0;i<soundInstances.Count();i++){
                                        soundStream = TitleContainer.OpenStream(StringTable.afe() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + values[0]);
                                        primarySound = SoundEffect.FromStream(soundStream);
                                        soundInstances[i] = primarySound.CreateInstance();
                                        // Random.Next excludes its upper bound, so pitch falls in
                                        // -0.20..0.19 in 0.01 steps.
                                        soundInstances[i].Pitch = GeometryUtil.SharedRandom.Next(-20,20) / 100.0f;
                                        if (values.Count() == 3) {
                                            float volume = Convert.ToSingle(values[2]);
                                            soundInstances[i].Volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
                                        }
                                    }
                                } else
                                if (values[1] == StringTable.aKA()) {
                                    musicInstances = new SoundEffectInstance[doors.Count()*passes];
                                    for(ushort i=0;i<musicInstances.Count();i++){
                                        soundStream = TitleContainer.OpenStream(StringTable.afe() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + values[0]);
                                        primarySound = SoundEffect.FromStream(soundStream);
                                        musicInstances[i] = primarySound.CreateInstance();
                                        // This pitch spread is narrower, -0.10..0.09.
                                        musicInstances[i].Pitch = GeometryUtil.SharedRandom.Next(-10, 10) / 100.0f;
                                        if (values.Count() == 3) {
                                            float volume = Convert.ToSingle(values[2]);
                                            musicInstances[i].Volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
                                        }
                                    }
                                } else
                                {
                                    // Dictionary.Add throws ArgumentException if the name is
                                    // already present. This happens with a name repeated in the
                                    // list, or with one of the fixed names that are added after
                                    // parsing.
                                    soundsByName.Add(values[1], GeometryUtil.LoadSoundInstance(StringTable.afG() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + values[0], 1.0f));
                                    if (values.Count() == 3) {
                                        float volume=Convert.ToSingle(values[2]);
                                        // The volume is clamped, so "1.5" becomes 1.0 and "-0.2"
                                        // becomes 0.0.
                                        soundsByName[values[1]].Volume = MathHelper.Clamp(volume, 0.0f, 1.0f);
                                    }
                                }
                            }
                        }
                    }
                    else
                    if (entry[0] == StringTable.agu() && pass == 0)
                    {
                        string[] parts = entry[1].Split('/');
                        // The layout is loaded only when LoadScene returns something other than
                        // StringTable.Text48(). A third space-separated token on the line is
                        // passed through as the layout's last argument.
                        string actorName = actorManager.LoadScene(parts[0],StringTable.Text48());
                        if (actorName!=StringTable.Text48())config.LoadLayout(actorName, 2, 0, false, false, entry.Length>2?entry[2]:StringTable.Text48());
                    }
                    if (entry[0] == StringTable.Ut() && pass == 0)
                    {
                        string[] parts = entry[1].Split('/');
                        // Math.Round uses banker's rounding by default, so a parsed 2.5 becomes 2
                        // and 3.5 becomes 4. pairCounts[0] is handed to the camera at the end.
                        pairCounts[0] = (int)Math.Round(GeometryUtil.ParseMetersToInches(parts[0]),0);
                        pairCounts[1] = (int)Math.Round(GeometryUtil.ParseMetersToInches(parts[1]),0);
                    }
                    if (entry[0]==StringTable.qg() && pass==0)
                    {
                        // The cast truncates toward zero, so 7.9 becomes 7.
                        currentIndex = (int)GeometryUtil.ParseSpeedConverted(entry[1]);
                        feed.SetProgress((ushort)1);
                    }

                    if (entry[0] == StringTable.Uv() && pass == 0)
                    {
                        string[] parts = entry[1].Split('/');
                        // From fields p0, p1, p2 the left offset becomes (-p2, p1, -p0).
                        leftMirrorOffset.Z = -GeometryUtil.ParseMetersToInches(parts[0]);
                        leftMirrorOffset.Y = GeometryUtil.ParseMetersToInches(parts[1]);
                        leftMirrorOffset.X = -GeometryUtil.ParseMetersToInches(parts[2]);
                        if (parts.Count() > 3)
                        {
                            pivotAxisY.Z = -GeometryUtil.ParseMetersToInches(parts[3]);
                            pivotAxisY.Y = GeometryUtil.ParseMetersToInches(parts[4]);
                            pivotAxisY.X = GeometryUtil.ParseMetersToInches(parts[5]);
                        }
                        else
                        {
                            // With only three fields the pivot mirrors the left offset in X,
                            // giving (p2, p1, -p0). This follows the same sign rule as the
                            // six-field branch, where X keeps its sign and Z is negated.
                            pivotAxisY = leftMirrorOffset;
                            pivotAxisY.X *= -1;
                        }
                    }
                    else
                    if (entry[0] == StringTable.Uw())
                    {
                        string[] parts = entry[1].Split('/');
                        // These offsets add up over every such line in both files.
                        offsets[0] += Convert.ToInt16(parts[0]);
                        offsets[1] += Convert.ToInt16(parts[1]);
                        feed.SetProgress((ushort)1);
                    }
                    else
                    if (entry[0] == StringTable.UX())
                    {
                        // A door entry needs at least ten fields: sub-file, mesh index, elevation,
                        // X/Y/Z position, drag, scale, hidden flag and opacity. An optional
                        // eleventh field equal to StringTable.Text94() picks another subfolder.
                        string[] parts = entry[1].Split('/');
                        string subfolder = StringTable.Text48();
                        if (parts.Length >= 11) if (parts[10] == StringTable.Text94()) subfolder = StringTable.afj();
                        Stream objectStream = TitleContainer.OpenStream(StringTable.afe() + subfolder + StringTable.afF() + parts[0] + StringTable.Text239());
                        StreamReader objectReader = new StreamReader(objectStream);
                        ObjectSettings settings = new ObjectSettings();
                        settings.MaxSpeed = 0.0f;
                        // Rotation holds this door's index within the pass, and views from its
                        // sub-file use the same number in Segments.
                        settings.Rotation = (short)objectCount;
                        settings.Position = new Vector3(GeometryUtil.ParseMetersToInches(parts[3]), GeometryUtil.ParseMetersToInches(parts[4]), GeometryUtil.ParseMetersToInches(parts[5]));
                        settings.Elevation = (short)(Convert.ToInt16(parts[2]) + pass);
                        settings.Drag = Convert.ToSingle(parts[6]);
                        // On pass 1 the mesh index from the file is ignored and 0 is used instead.
                        settings.MeshIndex = pass == 0 ? Convert.ToUInt16(parts[1]) : (ushort)0;
                        settings.TextureIndex = 0;
                        // A door is hidden unless parts[8] equals StringTable.Text404().
                        settings.IsHidden = parts[8] != StringTable.Text404();
                        settings.Opacity = GeometryUtil.ParseMetersToInches(parts[9]);
                        settings.Scale = Convert.ToSingle(parts[7]);

                        while (objectReader.Peek() > -1)
                        {
                            string objectLine = objectReader.ReadLine();
                            string[] objectEntry = objectLine.Split(' ');
                            objectEntry[1] = objectEntry[1].Replace(StringTable.Text141(), StringTable.Text48());
                            objectEntry[1] = objectEntry[1].Replace(StringTable.Text142(), StringTable.Text48());
                            string[] values = objectEntry[1].Split('/');
                            // Views from door sub-files use Kind 1, and their Sides is the door's
                            // Elevation, which already includes pass. The model key is the
                            // sub-file name plus the part name, so equal part names in different
                            // objects do not collide.
                            if (objectEntry[0] == StringTable.aff())
                            {
                                ViewSettings view = new ViewSettings();
                                view.Segments = objectCount;
                                view.Sides = settings.Elevation;
                                view.ShapeCount = values[1] == StringTable.Text249() ? -1 : Convert.ToInt16(values[1]);
                                view.Scale = new Vector2(GeometryUtil.ParseMetersToInches(values[3]), GeometryUtil.ParseMetersToInches(values[4]));
                                view.Kind = 1;
                                view.Identifier = parts[0] + values[2];
                                LoadModel(parts[0] + values[2], StringTable.afG() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + values[2]);
                                view.Elevation = Convert.ToSingle(values[5]);
                                linkedParts.Add(view);
                            }
                            if (objectEntry[0] == StringTable.afK())
                            {
                                ViewSettings view = new ViewSettings();
                                view.Segments = objectCount;
                                view.Sides = settings.Elevation;
                                view.ShapeCount = values[1] == StringTable.Text249() ? -1 : Convert.ToInt16(values[1]);
                                view.Scale = new Vector2(GeometryUtil.ParseMetersToInches(values[3]), GeometryUtil.ParseMetersToInches(values[4]));
                                view.Kind = 1;
                                view.Identifier = parts[0] + values[2];
                                LoadModel(parts[0] + values[2], StringTable.afG() + subfolder + StringTable.afF() + parts[0] + StringTable.Text138() + values[2]);
                                view.Elevation = Convert.ToSingle(values[5]);
                                // Views from this key differ from the ones above only in being
                                // enabled.
                                view.IsEnabled = true;
                                linkedParts.Add(view);
                            }
                            else
                            {
                                // A StringTable.Text114() line with a real value is skipped here.
                                // Only StringTable.afg() and StringTable.afk() lines change the
                                // door's settings.
                                if (objectEntry[0] == StringTable.Text114() && objectEntry[1] != StringTable.Text249()) { continue; }
                                else
                                    if (objectEntry[0] == StringTable.afg())
                                    settings.Acceleration = Convert.ToSingle(objectEntry[1]);
                                else
                                    if (objectEntry[0] == StringTable.afk())
                                    settings.TextureIndex = Convert.ToUInt16(objectEntry[1]);
                            }
                        }
                        // The door is stored after its sub-file is read, so doors.Count() at any
                        // moment counts only the door entries seen so far.
                        doors.Add(settings);
                        objectCount += 1;
                        feed.SetProgress((ushort)1);
                    }
                    else
                    if(entry[0]==StringTable.afH()){
                        string[] parts=entry[1].Split('/');
                        SceneNode node=new SceneNode();
                        // Stage is the coupler's position in the shared list across both passes.
                        // The pairing step after the passes relies on this index.
                        node.Stage=(ushort)couplers.Count();
                        node.Priority=pass;
                        // Shape starts at 100. For paired couplers it is later replaced with the
                        // partner's index.
                        node.Shape=100;
                        node.IsTransparent=parts[3]!=StringTable.Text404();
                        // Z comes from parts[1] and Y from parts[2], and X from parts[5] when
                        // there are at least six fields, otherwise 0.
                        node.Direction=new Vector3(parts.Length>=6?GeometryUtil.ParseMetersToInches(parts[5]):0f,GeometryUtil.ParseMetersToInches(parts[2]),GeometryUtil.ParseMetersToInches(parts[1]));
                        node.Anchor=node.Direction;
                        // XNA uses row vectors, so the translation is applied before the Y
                        // rotation and the position is rotated too. With 180°, a Direction of (0,
                        // 5, 10) ends at (0, 5, -10).
                        node.LocalMatrix=Matrix.CreateTranslation(node.Direction)*Matrix.CreateRotationY(MathHelper.ToRadians(node.IsTransparent?0f:180f));
                        node.IsFlipped=false;
                        node.Amplitude=0;
                        node.Frequency=0;
                        string subfolder=StringTable.Text48();
                        if(parts.Length>=5)if(parts[4]==StringTable.Text94())subfolder=StringTable.afh();
                        Stream nodeStream=TitleContainer.OpenStream(StringTable.afe()+subfolder+StringTable.afF()+parts[0]+StringTable.Text239());
                        StreamReader nodeReader=new StreamReader(nodeStream);
                        while(nodeReader.Peek()>-1){
                            string nodeLine=nodeReader.ReadLine();
                            string[] nodeEntry=nodeLine.Split(' ');
                            nodeEntry[1]=nodeEntry[1].Replace(StringTable.Text141(),StringTable.Text48());
                            nodeEntry[1]=nodeEntry[1].Replace(StringTable.Text142(),StringTable.Text48());
                            string[] values=nodeEntry[1].Split('/');
                            // Order is read as an integer. An Order of 1 makes the pairing step
                            // copy Suffix into Prefix.
                            if(nodeEntry[0]==StringTable.Text103())node.Order=Convert.ToUInt16(nodeEntry[1]);else
                            if(nodeEntry[0]==StringTable.Text114()&& nodeEntry[1]!=StringTable.Text249()){
                                node.Prefix=parts[0]+nodeEntry[1];
                                LoadModel(parts[0]+nodeEntry[1],StringTable.afG()+subfolder+StringTable.afF()+parts[0]+StringTable.Text138()+nodeEntry[1]);
                            }else
                            if(nodeEntry[0]==StringTable.afI()&& nodeEntry[1]!=StringTable.Text249()){
                                node.Suffix=parts[0]+nodeEntry[1];
                                LoadModel(parts[0]+nodeEntry[1],StringTable.afG()+subfolder+StringTable.afF()+parts[0]+StringTable.Text138()+nodeEntry[1]);
                            }else
                            if(nodeEntry[0]==StringTable.afi()&& nodeEntry[1]!=StringTable.Text249()){
                                node.Sprite=parts[0]+nodeEntry[1];
                                LoadModel(parts[0]+nodeEntry[1],StringTable.afG()+subfolder+StringTable.afF()+parts[0]+StringTable.Text138()+nodeEntry[1]);
                            }else
                            if(nodeEntry[0]==StringTable.afJ()&& nodeEntry[1]!=StringTable.Text249()){
                                node.Suffix=parts[0]+nodeEntry[1];
                                LoadModel(parts[0]+nodeEntry[1],StringTable.afG()+subfolder+StringTable.afF()+parts[0]+StringTable.Text138()+nodeEntry[1]);
                            }
                            else
                            if(nodeEntry[0]==StringTable.Ut())node.Phase = Convert.ToSingle(nodeEntry[1]);
                        }

                        couplers.Add(node);
                    }
                }
                // layerCodes is rebuilt and door states refreshed after each pass, so after pass 1
                // they cover both units' doors.
                config.layerCodes=new ushort[doors.Count()];
                UpdateDoorStates(false);
                reader.Close();
            }
            if (passes > 1)
            {
                // The second unit's couplers are expected to follow the first unit's in the list.
                // Couplers at odd indices i are paired with i + half - 1. With 8 couplers, half is
                // 4 and the loop runs for i = 1 and 3, pairing 1 with 4 and 3 with 6.
                int half = couplers.Count / passes;
                // This needs at least three emitters in landmarks.
                landmarks[2].Lifetime = secondLifetime;
                for (int i = 1; i < couplers.Count - half; i += 2)
                {
                    couplers[i].IsFlipped=true;
                    couplers[i].Shape = i+half-1;
                    // For a paired coupler whose Order is 1, Prefix is replaced by Suffix on both
                    // sides of the pair.
                    if (couplers[i].Order == 1) couplers[i].Prefix = couplers[i].Suffix;
                    couplers[i+half-1].IsFlipped=true;
                    couplers[i+half-1].Shape = i;
                    if (couplers[i + half-1].Order == 1) couplers[i+half - 1].Prefix = couplers[i+ half - 1].Suffix;
                }
            }

            string[] weatherValues=weather.Split('|');
            // Any field containing 'E' is replaced with StringTable.Text404() before it is parsed.
            for (ushort i = 0; i < weatherValues.Count(); i++) if (weatherValues[i].Contains('E')) weatherValues[i] = StringTable.Text404();
            // The first field is clamped to 0..20, so "25" stores 20 in flags16.
            float windValue=MathHelper.Clamp((int)Convert.ToInt16(weatherValues[0]), 0, 20);
            flags16 = Convert.ToUInt16(windValue);

            fuelLevel = Convert.ToSingle(weatherValues[1]);
            cloudCover=Convert.ToSingle(weatherValues[2]);
            demandTwo=Convert.ToSingle(weatherValues[3]);
            oilPressure=Convert.ToSingle(weatherValues[4]);
            fogDensity=Convert.ToSingle(weatherValues[5]);
            brakePressure2=Convert.ToSingle(weatherValues[6]);
            batteryLevel=Convert.ToSingle(weatherValues[7]);
            demandThree=Convert.ToSingle(weatherValues[8]);

            // These clamps run after both passes, so they apply to the final values from the
            // files.
            animationTime = MathHelper.Clamp(animationTime, 0, 1);
            meshDepth = MathHelper.Clamp(meshDepth, 0, 1);
            doorCloseDelay =MathHelper.Clamp(doorCloseDelay, 0, 60);

            // The array is sized to signDisplays, and its slots are not filled here.
            backTextures = new Texture2D[signDisplays.Count()];
            LoadModel(StringTable.aEJ(), StringTable.GetString491());
            // Adding throws ArgumentException if a texture entry in a definition file already used
            // one of these names.
            texturesByName.Add(StringTable.aEj(), contentManager.Load<Texture2D>(StringTable.GetString492()));
            texturesByName.Add(StringTable.aEK(), contentManager.Load<Texture2D>(StringTable.VJ()));
            texturesByName.Add(StringTable.aEk(), contentManager.Load<Texture2D>(StringTable.Vj()));

            feed.SetProgress((ushort)3);
            valueY = ratio[0] / ratio[1];

            // These fixed sounds are added after the sound lists. A list that already defined one
            // of these names makes Add throw.
            soundsByName.Add(StringTable.aKa(), GeometryUtil.LoadSoundInstance(StringTable.aKB(), 1.0f));
            soundsByName.Add(StringTable.aKb(), GeometryUtil.LoadSoundInstance(StringTable.aKC(), 1.0f));
            soundsByName.Add(StringTable.aKc(), GeometryUtil.LoadSoundInstance(StringTable.aKD(), 1.0f));
            soundsByName.Add(StringTable.aKd(), GeometryUtil.LoadSoundInstance(StringTable.aKE(), 1.0f));
            soundsByName.Add(StringTable.aKe(), GeometryUtil.LoadSoundInstance(StringTable.aKF(), 1.0f));
            soundsByName.Add(StringTable.aKf(), GeometryUtil.LoadSoundInstance(StringTable.aKG(), 1.0f));
            soundsByName.Add(StringTable.aKg(), GeometryUtil.LoadSoundInstance(StringTable.aKH(), 1.0f));
            soundsByName.Add(StringTable.aKh(), GeometryUtil.LoadSoundInstance(StringTable.aKI(), 1.0f));
            soundsByName.Add(StringTable.aKi(), GeometryUtil.LoadSoundInstance(StringTable.aKJ(), 1.0f));
            soundsByName.Add(StringTable.aKj(), GeometryUtil.LoadSoundInstance(StringTable.aKK(), 1.0f));
            soundsByName.Add(StringTable.aKk(), GeometryUtil.LoadSoundInstance(StringTable.aKL(), 1.0f));
            soundsByName.Add(StringTable.aKl(), GeometryUtil.LoadSoundInstance(StringTable.aKM(), 1.0f));
            soundsByName.Add(StringTable.aKm(), GeometryUtil.LoadSoundInstance(StringTable.aKN(), 1.0f));
            soundsByName.Add(StringTable.aKn(), GeometryUtil.LoadSoundInstance(StringTable.aKO(), 1.0f));
            soundsByName.Add(StringTable.aKo(), GeometryUtil.LoadSoundInstance(StringTable.aKP(), 1.0f));
            soundsByName.Add(StringTable.aKp(), GeometryUtil.LoadSoundInstance(StringTable.aKQ(), 1.0f));
            soundsByName.Add(StringTable.aKq(), GeometryUtil.LoadSoundInstance(StringTable.aKR(), 1.0f));
            soundsByName.Add(StringTable.aKr(), GeometryUtil.LoadSoundInstance(StringTable.aKS(), 1.0f));
            soundsByName.Add(StringTable.aKs(), GeometryUtil.LoadSoundInstance(StringTable.aKT(), 1.0f));
            soundsByName.Add(StringTable.aKt(), GeometryUtil.LoadSoundInstance(StringTable.aKU(), 1.0f));
            soundsByName.Add(StringTable.aKu(), GeometryUtil.LoadSoundInstance(StringTable.aKV(), 1.0f));
            soundsByName.Add(StringTable.aKv(), GeometryUtil.LoadSoundInstance(StringTable.aKW(), 1.0f));
            soundsByName.Add(StringTable.aKw(), GeometryUtil.LoadSoundInstance(StringTable.aKX(), 1.0f));
            soundsByName.Add(StringTable.aKx(), GeometryUtil.LoadSoundInstance(StringTable.aKY(), 1.0f));
            // For i from 1 to 6, the names StringTable.aKy() + i + suffix for three suffixes must
            // already be in soundsByName, or the indexer throws KeyNotFoundException.
            for (int i = 1; i < 7; i++)soundsByName[StringTable.aKy() + i + StringTable.mQ()].Volume = 0.6f;
            for (int i = 1; i < 7; i++)soundsByName[StringTable.aKy() + i + StringTable.Text187()].Volume = 0.6f;
            for (int i = 1; i < 7; i++)soundsByName[StringTable.aKy() + i + StringTable.Text181()].Volume = 0.6f;

            soundStream = TitleContainer.OpenStream(StringTable.agW());
            secondarySound = SoundEffect.FromStream(soundStream);
            
            // timerA is clamped to 0..3.5 and timerB to 0..20000, after pass 1 may have added to
            // timerB.
            timerA = MathHelper.Clamp(timerA, 0.0f, 3.5f);
            timerB = MathHelper.Clamp(timerB, 0.0f, 20000.0f);

            baseScale = 118.12039f;
            
            LoadModel(StringTable.agw(), StringTable.agX());
            
            LoadModel(StringTable.agx(), StringTable.agY());

            // Seven fixed textures fill diffuseTextures at indices 0 to 6.
            diffuseTextures = new Texture2D[7];
            diffuseTextures[0] = contentManager.Load<Texture2D>(StringTable.agy());            
            diffuseTextures[1] = contentManager.Load<Texture2D>(StringTable.agZ());            
            diffuseTextures[2] = contentManager.Load<Texture2D>(StringTable.agz());            
            diffuseTextures[3] = contentManager.Load<Texture2D>(StringTable.aHA());            
            diffuseTextures[4] = contentManager.Load<Texture2D>(StringTable.aHa());            
            diffuseTextures[5] = contentManager.Load<Texture2D>(StringTable.aHB());            
            diffuseTextures[6] = contentManager.Load<Texture2D>(StringTable.aHb());            

            positionsA = new Vector3[2];
            positionsA[0] = new Vector3(0.0f, 54.83f, 3.62f);
            positionsA[1] = new Vector3(0.0f, 54.15f, 0.0f);
            positionsB = new Vector3[2];
            positionsB[0] = new Vector3(0.0f, 30.34f, 1.34f);
            positionsB[1] = new Vector3(0.0f, 28.89f, -1.18f);
            positionsC = new Vector3[2];
            positionsC[0] = new Vector3(0.0f, -13.5f, 1.89f);
            positionsC[1] = new Vector3(0.0f, -8.89f, 1.18f);
            feed.SetProgress((ushort)2);
            valueW = (passengerCount * 80 + phaseA) / 880;
            feed.SetProgress((ushort)1);
            // curveValues holds the absolute lifetime of every emitter except the first. Lifetimes
            // {x, -2, 3} give {2, 3}.
            curveValues = new float[landmarks.Count()-1];
            for(int i=1;i<landmarks.Count();i++){
                ParticleEmitter emitter = landmarks[i];
                curveValues[i-1] = Math.Abs(emitter.Lifetime);
            }
            ushort startIndex=0;
            float startOffset=0.0f;            
            // With more than two entries a random pair is chosen. Six entries give a choice of
            // 0..2, and choice 2 reads elements 4 and 5. An odd trailing element is never picked.
            // Two entries use the first pair, and fewer than two throw.
            if (startOptions.Length > 2)
            {
                int choice = GeometryUtil.SharedRandom.Next(0, startOptions.Count() / 2);
                startIndex = Convert.ToUInt16(startOptions[choice * 2]);
                startOffset = Convert.ToSingle(startOptions[choice * 2 + 1]);
            }
            else
            {
                startIndex = Convert.ToUInt16(startOptions[0]);
                startOffset = Convert.ToSingle(startOptions[1]);
            }

            // targetD is set to 0 only when all three named sounds are loaded, and otherwise keeps
            // its earlier value.
            if (soundsByName.ContainsKey(StringTable.aKZ()) && soundsByName.ContainsKey(StringTable.aKz()) && soundsByName.ContainsKey(StringTable.akA()))
                targetD = 0;

            // Configure runs only after every collection, sound and texture above is loaded.
            Configure(startIndex, startOffset, true);
            environment.Camera.maxPosunVenkovniKamery = pairCounts[0];

            positionsD = indexer.GetStartEndPoints();
        }
    }

}
