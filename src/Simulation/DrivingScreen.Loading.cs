/*
 * Sets up a driving session from caller-supplied strings and a vehicle definition file, then
 * prepares the models, sounds, HUD state and physics values the screen uses. LoadLevel first
 * resets its arrays and parses the start position, camera values and saved state strings. It then
 * reads the definition one line at a time. Nested blocks are gathered and passed to ParseEntry,
 * and every line's first token is matched against keys that set fields, load models, build props
 * or load sounds. The same reader is then rewound for Signal2. An optional secondary definition
 * fills in sounds that are still missing, and the method ends by reordering the axle entries and
 * deriving the remaining values. Many keys read values set by earlier lines, so the order of lines
 * in the definition matters.
 */
using System;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using Hashing;
using Resources;
using Scenery;
using Simulation2;

namespace Simulation {
    internal partial class DrivingScreen : IGameScreen {
        /// <summary>
        /// Each parameter has a fixed format, and the Convert calls throw on malformed text.
        /// position holds 3 or 4 numeric strings. pos must have at least 8 elements, though indices
        /// 1 and 2 are not read. rezim is pipe-separated with at least 12 fields. usedModule is
        /// underscore-separated integers. soundSize is the expected model size in KB, and fileSize
        /// feeds the HUD lap count and time value.
        /// </summary>
        public void LoadLevel(string user, string vehicle, string[] position, string defPosition, float[] pos, string brzdy, string velMax, string rezim, string usedModule, string soundSize, short fileSize)
        {
            // A new sound player is built on every load from the host's current gong, voice folder
            // and announcement settings, so changes made between loads take effect here.
            vehicleSounds = new VehicleSoundPlayer(host.GongVariant, host.VoiceFolder, host.NextStopAnnouncement, host.CurrentStopAnnouncement);

            // Fifty slots are reserved, but only indices 0 to 3, 5, 6 and 8 are written by the
            // definition keys below. The loop resets every slot to the type's default value, so
            // slots the definition never fills keep that default.
            modelInstances = new ModelInstance[50];
            for (ushort i = 0; i < modelInstances.Count(); i++) modelInstances[i] = default(ModelInstance);

            // These are replaced with empty arrays so that nothing from a previously loaded level
            // survives into this one.
            Indices = new ushort[0];
            Models = new Model[0];
            BoneTransforms = new Matrix[0];

            // This accumulator collects the lines of the current definition block.
            // StringTable.Text48() is its reset value and is also the value that later checks
            // compare against.
            string iniDataMainUser = StringTable.Text48();
            MainModel = Content.Load<Model>(StringTable.UF());
            // fileSize sets the lap count directly and also scales the current clock hour into the
            // HUD time value through GeometryUtil.AdjustByRange.
            hud.lapCount = fileSize;
            hud.timeValue = GeometryUtil.AdjustByRange((float)resources.Clock.cas.Hour, (float)fileSize);
            hud.showRearDial = false;
            transforms.LoadTextures();

            // The cabin screen is loaded at index 0 before any definition data is read.
            cabinScreen.LoadScreen( 0 );

            // This starts at the reset value and changes only if the definition contains the aGV
            // key. While it keeps that value, primary sound lines are loaded (see the check before
            // the sound branches). Once it changes, a secondary definition is read after the main
            // loop.
            string iniDataSecUser = StringTable.Text48();

            // For example, "2_5_7" gives Scores = [2, 5, 7]. An empty usedModule splits into one
            // empty token, which makes Convert.ToInt16 throw, as does any token outside the Int16
            // range. The variables array is reused later for the tokens of each definition line.
            string[] variables = usedModule.Split('_');
            Scores = new int[variables.Count()];
            for (int i = 0; i < variables.Count(); i++) { Scores[i] = Convert.ToInt16(variables[i]); }

            // A single BasicEffect with vertex colouring is created on the current graphics device
            // for this screen.
            Effect = new BasicEffect(Graphics.GraphicsDevice);
            Effect.VertexColorEnabled = true;

            // lineName and lineVariant must be assigned before ResolveRoute, which reads them
            // here.
            routeCode = brzdy;
            lineName = user;
            lineVariant = vehicle;
            routeInfo = host.ResolveRoute(lineName, lineVariant);

            // X and Z go through Convert.ToInt32, so they must be integer text: "12.5" throws. Y
            // always starts at 0. position[1] is the Y rotation and may be fractional.
            this.position = new Vector3((float)Convert.ToInt32(position[0]), 0, (float)Convert.ToInt32(position[2]));
            rotation.Y = Convert.ToSingle(position[1]);

            // The optional fourth element seeds the articulation and steering. For example, "10"
            // gives trailerAngles.Y = 10, articulation = 10, and steering = lastSteering = -8.
            // Setting lastSteering equal to steering means the first frame starts with no steering
            // change.
            if (position.Count() == 4) {
                trailerAngles.Y = Convert.ToInt16(position[3]);
                articulation = trailerAngles.Y;
                steering = trailerAngles.Y * -0.8f;
                lastSteering = steering;
            }

            // Two values from the axle list end up here, and their ratio becomes ehv after the
            // loop. If neither is supplied, the division is 0/0 and ehv is NaN.
            float[] retardation = new float[2];

            // Every relative asset path below is built from this prefix plus defPosition.
            basePath = StringTable.GetString603() + defPosition;
            // The sphere is centred on the start position just parsed, with a fixed radius of 50.
            BoundingVolume = new BoundingSphere(this.position, 50);

            zoom = pos[0];
            scrollX = pos[3];
            scrollY = pos[7];
            // Casting float to int truncates toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
            frameIndex = (int)pos[4];
            lapCount = (int)pos[5];
            phase = (int)pos[6];

            string[] set = rezim.Split('|');
            // Any field containing an uppercase E, such as a number in exponent form like "1E-05",
            // is replaced by StringTable.Text404() before conversion. The replacement text then
            // goes through Convert like any other field.
            for (ushort i = 0; i < set.Count(); i++) if (set[i].Contains('E')) set[i] = StringTable.Text404();

            // Fields 0, 10 and 11 must be integer text within the Int16 range, and fields 1 to 9
            // are parsed as floats. Fewer than 12 fields throws IndexOutOfRangeException.
            Phase       = Convert.ToInt16(set[0]);
            Timer       = Convert.ToSingle(set[1]);
            hunger      = Convert.ToSingle(set[2]);
            thirst      = Convert.ToSingle(set[3]);
            fatigue     = Convert.ToSingle(set[4]);
            stress      = Convert.ToSingle(set[5]);
            cleanliness = Convert.ToSingle(set[6]);
            sleep       = Convert.ToSingle(set[7]);
            sickness    = Convert.ToSingle(set[8]);
            mood          = Convert.ToSingle(set[9]);
            bruises     = Convert.ToInt16(set[10]);
            wounds      = Convert.ToInt16(set[11]);

            host.SetProgress(1);
            // isPaused is cleared here, and the loop sets it to true only if the Ug key appears.
            isPaused = false;
            // The reader is not closed after the loop when inputHandler is null, because Signal2
            // takes over the same reader after it is rewound.
            StreamReader reader = new StreamReader(TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text239()));
            // depth counts how many definition blocks are currently open. A block opens with a
            // line whose value is StringTable.UG() and closes with a line equal to
            // StringTable.Text100().
            int depth = 0;
            while (reader.Peek() > -1) {
                string inputString = reader.ReadLine();
                // Lines are split on single spaces. Any line other than the terminator must have
                // at least two tokens, or the access to variables[1] below throws.
                variables = inputString.Split(' ');
                if (inputString.Trim() != StringTable.Text100()) {
                    // Both substrings are removed from the value before it is compared or
                    // converted. The same cleanup is applied to the secondary definition.
                    variables[1] = variables[1].Replace(StringTable.Text141(), StringTable.Text48());
                    variables[1] = variables[1].Replace(StringTable.Text142(), StringTable.Text48());
                    if (variables[1] == StringTable.UG()) {
                        // An outermost opener replaces the accumulator with the block name, which
                        // discards any top-level lines gathered since the last block. Nested
                        // openers, and every other line, are appended to it with the
                        // StringTable.Ri() separator.
                        if (depth > 0) iniDataMainUser = iniDataMainUser + StringTable.Ri() + inputString.Trim(); else iniDataMainUser = variables[0];
                        depth++;
                    } else iniDataMainUser = iniDataMainUser + StringTable.Ri() + inputString.Trim();
                } else if (depth > 1) {
                    // Closing a nested block keeps the terminator line in the accumulated text, so
                    // ParseEntry receives the full inner structure.
                    depth--;
                    iniDataMainUser = iniDataMainUser + StringTable.Ri() + inputString.Trim();
                } else {
                    // Closing the outermost block hands the whole block text to ParseEntry and
                    // then resets the accumulator. A terminator seen at depth 0 also ends up here:
                    // it passes the reset value to ParseEntry and sets depth to -1.
                    ParseEntry(iniDataMainUser, basePath);
                    depth--;
                    iniDataMainUser = StringTable.Text48();
                }
                // Block lines are not excluded from this point on. A line inside a block is both
                // accumulated for ParseEntry and matched against all the keys below.
                string key = variables[0];
                // The switch selects a case by the FNV-1a hash of the key. The string comparison
                // inside each case then confirms the match, so a different key with the same hash
                // falls out through break.
                switch (Fnv1aHash.ComputeHash(key)) {
                    case 68963164U:
                        if (!(key == StringTable.aGT())) { break; }
                        // The flag is true for any value other than StringTable.Text404(), and the
                        // HUD gear display follows it.
                        IsPaused2 = (variables[1] == StringTable.Text404() ? false : true);
                        hud.isGearVisible = IsPaused2;
                        break;
                    case 126493673U:
                        if (!(key == StringTable.Uo())) { break; }
                        // Unlike the Text404 checks, this flag is true only for the exact value
                        // StringTable.Text94(). Any other value leaves it false.
                        eja = (variables[1] == StringTable.Text94() ? true : false);
                        break;
                    case 392810960U:
                        if (!(key == StringTable.afa())) { break; }
                        // Any value is accepted here because overlayParam is clamped to the 0 to 1
                        // range after the loop.
                        overlayParam = Convert.ToSingle(variables[1]);
                        break;
                    case 416797868U:
                        if (!(key == StringTable.Uk())) { break; }
                        // The value is multiplied by 1.3 and clamped to the 0 to 20000 range after
                        // the loop. For example, 1000 becomes 1300.
                        powerFactor = Convert.ToSingle(variables[1]) * 1.3f;
                        break;
                    case 477430860U:
                        if (!(key == StringTable.afA())) { break; }
                        // egj is clamped to the 0 to 1 range after the loop.
                        egj = Convert.ToSingle(variables[1]);
                        break;
                    case 498783582U:
                        if (!(key == StringTable.Ug())) { break; }
                        // Only the presence of this key matters, and its value is ignored.
                        isPaused = true;
                        break;
                    case 587685023U:
                        if (!(key == StringTable.UL())) { break; }
                        ai = Convert.ToSingle(variables[1]);
                        break;
                    case 740338321U:
                        if (!(key == StringTable.aGu())) { break; }
                        // The HUD's left aid indicator mirrors this flag.
                        hasStopBrake = (variables[1] == StringTable.Text94() ? true : false);
                        hud.showAidLeft = hasStopBrake;
                        break;
                    case 910790543U:
                        if (!(key == StringTable.UK())) { break; }
                        // brakeFactor is clamped to the 0 to 3.5 range after the loop.
                        brakeFactor = Convert.ToSingle(variables[1]);
                        break;
                    case 1018880643U:
                        if (!(key == StringTable.UJ())) { break; }
                        // eji feeds the rollingResistance formula near the end of the method.
                        eji = Convert.ToInt16(variables[1]);
                        break;
                    case 1784597119U:
                        if (!(key == StringTable.Ui())) { break; }
                        // The flag is true for any value other than StringTable.Text404(), and the
                        // result is passed to Signal2 when the input handler is created.
                        isArticulated = (variables[1] == StringTable.Text404() ? false : true);
                        break;
                    case 1804522661U:
                        if (!(key == StringTable.aGv())) { break; }
                        heaterModeAvailable = (variables[1] == StringTable.Text94() ? true : false);
                        break;
                    case 1817665653U:
                        if (!(key == StringTable.Un())) { break; }
                        // Only the presence of this key matters, not its value.
                        isLoaded = true;
                        break;
                    case 2030449540U:
                        if (!(key == StringTable.UN())) { break; }
                        // This flag decides which of the two coast-sound branches handles the agf
                        // line. It must therefore appear before that line, and the secondary
                        // definition may set it again.
                        isInMirrorSection = (variables[1] == StringTable.Text94() ? true : false);
                        break;
                    case 2112188875U:
                        if (!(key == StringTable.aGt())) { break; }
                        // The same number also becomes the HUD's maximum speed.
                        tankCapacity = Convert.ToInt16(variables[1]);
                        hud.maxSpeed = tankCapacity;
                        break;
                    case 2321964895U:
                        if (!(key == StringTable.Text143())) { break; }
                        // From this line on, later lines use the ModelCache branch instead of the
                        // fixed model fields. Lines before it have already gone through the
                        // fixed-field branch.
                        eed = true;
                        break;
                    case 2360633322U:
                        if (!(key == StringTable.UH())) { break; }
                        MaxStage = Convert.ToInt16(variables[1]);
                        break;
                    case 2506603627U:
                        if (!(key == StringTable.aGV())) { break; }
                        // Setting this stops the remaining primary sound lines from loading and
                        // names the folder read by the secondary pass. Sound lines that appear
                        // before this key are still loaded from the primary definition.
                        iniDataSecUser = variables[1];
                        break;
                    case 2881378921U:
                        if (!(key == StringTable.Um())) { break; }
                        ejl = Convert.ToInt16(variables[1]);
                        break;
                    case 3586403607U:
                        if (!(key == StringTable.aGU())) { break; }
                        // The value is passed directly to the HUD as a skin name.
                        hud.LoadSkin(variables[1]);
                        break;
                    case 3862992595U:
                        if (!(key == StringTable.Ul())) { break; }
                        // The UU entry also writes Weights[1] and Weights[2], so whichever line
                        // comes later wins.
                        Weights[1] = GeometryUtil.ParseMetersToInches(variables[1]);
                        break;
                    case 3879770214U:
                        if (!(key == StringTable.UM())) { break; }
                        Weights[2] = GeometryUtil.ParseMetersToInches(variables[1]);
                        break;
                    case 4034581294U:
                        if (!(key == StringTable.UI())) { break; }
                        // Only the Y component is set. After the loop, Remaining = 2 × Velocity.Y
                        // × Pi. For example, Y = 20 gives about 125.66.
                        Velocity = new Vector3(0f, Convert.ToSingle(GeometryUtil.ParseMetersToInches(variables[1])), 0f);
                        break;
                    case 4188739694U:
                        if (!(key == StringTable.Uj())) { break; }
                        // Any value above 0 turns on the HUD's right aid indicator and adds an
                        // extra sound after the loop.
                        kneelAngle = Convert.ToSingle(variables[1]);
                        break;
                    case 4230409629U:
                        if (!(key == StringTable.Uh())) { break; }
                        // This vector is copied into the OriginOffset of every axle entry built
                        // from the UW line, so it only affects them if it appears earlier in the
                        // file.
                        Acceleration = new Vector3(GeometryUtil.ParseMetersToInches(variables[1]), 0f, 0f);
                        break;
                    case 4279973397U:
                        if (!(key == StringTable.UO())) { break; }
                        eea = (variables[1] == StringTable.Text94() ? true : false);
                        break;
                }
                // Before the eed key has appeared, models go into fixed fields. After it, models
                // are keyed by name in ModelCache. Both paths build their file paths under
                // basePath.
                if (!eed) {
                    switch (Fnv1aHash.ComputeHash(key)) {
                        case 371350564U:
                            if (!(key == StringTable.Text151())) break;
                            // Every fixed model uses the same path pattern: the Text139 prefix,
                            // basePath, the Text138 folder part and the value.
                            ebu = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 603288171U:
                            if (!(key == StringTable.Text152())) break;
                            ebx = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 783703126U:
                            if (!(key == StringTable.Text148())) break;
                            ecb = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 938154209U:
                            if (!(key == StringTable.Text144())) break;
                            ebq = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 2007464569U:
                            if (!(key == StringTable.Text149())) break;
                            ebt = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 2312342104U:
                            if (!(key == StringTable.Text145())) break;
                            eby = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 2440793904U:
                            if (!(key == StringTable.Text150())) break;
                            eca = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 2500971040U:
                            if (!(key == StringTable.Text147())) break;
                            ebz = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                        case 3309933737U:
                            if (!(key == StringTable.Text146())) break;
                            ebr = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                            break;
                    }
                    if (variables[0] == StringTable.Text155()) {
                        // If this optional model fails to load, the exception is swallowed and ebs
                        // keeps its previous value. Every other model load here lets exceptions
                        // propagate.
                        try {
                            ebs = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                        }
                        catch { }
                    } else if (variables[0] == StringTable.Text153()) {
                        ebv = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                        S = true;
                    }

                    // The model is loaded unless the value equals StringTable.Text157(), which
                    // acts as an opt-out value.
                    if (variables[0] == StringTable.Text156() && variables[1] != StringTable.Text157()) {
                        ebw = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                        r = true;
                    }
                } else {
                    if (variables[0] == StringTable.Text158()) {
                        // The value must have the form "file/name" or lista[1] throws. The model
                        // is loaded from the Text197 folder and stored in ModelCache under name.
                        string[] lista = variables[1].Split('/');
                        ModelCache.Add(lista[1], Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text197() + lista[0]));
                        if (lista[1] == StringTable.Text194()) S = true;
                    }
                }
                if (key == StringTable.Text114()) {
                    // The file size is checked before the model is loaded. The check uses the
                    // model file on disk with the Text337 extension appended.
                    Stream modelFile = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1] + StringTable.Text337());
                    // Integer division by 1024 truncates, so 5000 bytes counts as 4 KB.
                    long sizeKb = modelFile.Length;
                    sizeKb /= 1024;
                    long expectedSizeKb = Convert.ToInt16(soundSize);
                    // The model loads only if its size is within one KB of the expected value, or
                    // if the host allows modified vehicles. For example, with an expected size of
                    // 100, sizes 99, 100 and 101 pass, while 98 or 102 are reported through
                    // ReportModifiedVehicle and the model is skipped.
                    if (!(sizeKb <= (expectedSizeKb - 2) || sizeKb >= (expectedSizeKb + 2)) || host.AllowModifiedVehicles) LoadModel(StringTable.aGW(), StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                    else host.ReportModifiedVehicle();
                } else if (key == StringTable.aGw()) {
                    LoadModel(StringTable.aGX(), StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                    // edl records that this second model was supplied.
                    edl = true;
                } else if (key == StringTable.aGx()) LoadModel(StringTable.aGY(), StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                else if (key == StringTable.UP()) {
                    driverModel = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                    // showDriver is set only when a driver model line exists, so it is never set
                    // to false here.
                    showDriver = true;
                } else if (key == StringTable.Up()) {
                    overlayFront = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                    // Both the front and rear overlay lines set the same showOverlay flag.
                    showOverlay = true;
                } else if (key == StringTable.UQ()) {
                    overlayRear = Content.Load<Model>(StringTable.Text139() + basePath + StringTable.Text138() + variables[1]);
                    showOverlay = true;
                } else if (key == StringTable.Uq() || key == StringTable.aGy()) {
                    // The value has the form "model/x/y/z" with an optional fifth part giving the
                    // tilt in degrees. For the aGy key, parts[0] is instead placed between
                    // StringTable.aGZ() and StringTable.aGz() rather than under basePath.
                    string[] parts = variables[1].Split('/');
                    string modelPath = StringTable.Text139() + basePath + StringTable.Text138() + parts[0];

                    if (key == StringTable.aGy()) {
                        modelPath = StringTable.aGZ() + parts[0] + StringTable.aGz();
                    }

                    modelInstances[8] = new ModelInstance(Content, modelPath, true);

                    float tilt = 20f;
                    Vector3 offset = GeometryUtil.ParseVector3Scaled(parts[1], parts[2], parts[3], true);
                    // The Z offset is negated after scaling, so a positive number in the file
                    // moves the model toward negative Z.
                    offset.Z *= -1f;

                    if (parts.Count() == 5) {
                        tilt = Convert.ToSingle(parts[4]);
                    }

                    // With XNA's row-vector convention, the tilt rotation is applied first and the
                    // translation second. For example, "m/1/2/3/15" tilts the model by 15 degrees
                    // and then moves it by the parsed offset. Without a fifth part, the tilt is 20
                    // degrees.
                    CurrentMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(tilt)) * Matrix.CreateTranslation(offset);
                }
                if (variables[0] == StringTable.UR()) {
                    // Both slots take their model from the same value, using two different
                    // suffixes.
                    modelInstances[0] = new ModelInstance(Content, StringTable.Ur() + variables[1] + StringTable.US(), true);
                    modelInstances[1] = new ModelInstance(Content, StringTable.Ur() + variables[1] + StringTable.Us(), true);
                }
                if (variables[0] == StringTable.UT()) {
                    string[] wheelModels = variables[1].Split('/');
                    int index = 0;
                    foreach (string wheelModel in wheelModels) {
                        // The first name goes to slot 0 and every later name to slot 1, because
                        // the index is capped at 1. For "a/b/c", slot 0 gets a and slot 1 gets b
                        // and is then replaced by c.
                        modelInstances[index] = new ModelInstance(Content, StringTable.Text139() + basePath + StringTable.Text138() + wheelModel, true);
                        index++;
                        if (index > 1) index = 1;
                    }
                    host.SetProgress(1);
                }
                if (variables[0] == StringTable.Ut()) {
                    string[] parts = variables[1].Split('/');
                    // Both offsets are converted and then truncated to int. Their sum is used as
                    // the layout width passed to hud.LoadLayout, and offset 0 is passed to the
                    // camera, so this line must come before the agu line.
                    axleOffsets[0] = (int)Convert.ToSingle(GeometryUtil.ParseMetersToInches(parts[0]));
                    axleOffsets[1] = (int)Convert.ToSingle(GeometryUtil.ParseMetersToInches(parts[1]));
                    currentSlot = (int)(axleOffsets[0] + axleOffsets[1]);
                }
                if (variables[0] == StringTable.UU()) {
                    string[] parts = variables[1].Split('/');
                    // The value needs at least seven slash-separated parts. parts[1] must hold two
                    // model names separated by a colon, which go to slots 5 and 6.
                    string[] jointModels = parts[1].Split(':');
                    modelInstances[5] = new ModelInstance(Content, StringTable.Text139() + basePath + StringTable.Text138() + jointModels[0], true);
                    modelInstances[6] = new ModelInstance(Content, StringTable.Text139() + basePath + StringTable.Text138() + jointModels[1], true);
                    LoadModel(StringTable.agA(), StringTable.Text139() + basePath + StringTable.Text138() + parts[2]);
                    // Every Slots entry is refilled from Rng.Next(5, 7) on each load.
                    for (int i = 0; i < Slots.Count(); i++) Slots[i] = Rng.Next(5, 7);
                    Weights[0] = GeometryUtil.ParseMetersToInches(parts[3]);
                    // Unlike the other three weights, parts[4] is converted directly without the
                    // meters-to-inches step, and its value sizes the arrays below.
                    Weights[1] = Convert.ToSingle(parts[4]);
                    Weights[2] = GeometryUtil.ParseMetersToInches(parts[5]);
                    Weights[3] = GeometryUtil.ParseMetersToInches(parts[6]);
                    // For example, Weights[1] = 10 gives 11 bind poses.
                    BindPoses = new Matrix[(int)Weights[1] + 1];
                    hasMiddleJoint = false;
                    if (parts.Count() == 8) hasMiddleJoint = (parts[7] == StringTable.Text94() ? true : false);
                    // For example, with Weights[1] = 10 there are 6 heights when the middle joint
                    // is on and 11 when it is off. The optional eighth part turns it on only when
                    // it equals StringTable.Text94().
                    if (hasMiddleJoint) Heights = new float[(int)(Weights[1] / 2f) + 1];
                    else Heights = new float[(int)(Weights[1] + 1f)];
                    for (ushort i = 0; i < Heights.Count(); i++) Heights[i] = 0;
                }
                if (variables[0] == StringTable.Uu()) {
                    string[] parts = variables[1].Split('/');
                    // Only the first part is used here. Any further parts are ignored.
                    vehicleType = Convert.ToInt16(parts[0]);
                    host.SetProgress(1);
                }
                if (variables[0] == StringTable.qg()) {
                    string[] speeds = variables[1].Split('/');
                    // gearCount equals the number of slash-separated speeds. Each converted speed
                    // is truncated to int, so 12.8 becomes 12.
                    gearCount = speeds.Count();
                    Counters = new int[gearCount];
                    for (int i = 0; i < gearCount; i++) Counters[i] = (int)GeometryUtil.ParseSpeedConverted(speeds[i]);
                    host.SetProgress(1);
                }
                if (variables[0] == StringTable.UV()) {
                    string[] parts = variables[1].Split('/');
                    // Z and X are negated after conversion, while Y keeps its sign.
                    driverOffset.Z = GeometryUtil.ParseMetersToInches(parts[0]) * -1;
                    driverOffset.Y = GeometryUtil.ParseMetersToInches(parts[1]);
                    driverOffset.X = GeometryUtil.ParseMetersToInches(parts[2]) * -1;
                }
                if (variables[0] == StringTable.Uv()) {
                    string[] parts = variables[1].Split('/');
                    // The left mirror's Z and X are negated. In the six-part form, the right
                    // mirror negates Z only and keeps X as written.
                    mirrorCenterLeft.Z = -GeometryUtil.ParseMetersToInches(parts[0]);
                    mirrorCenterLeft.Y = GeometryUtil.ParseMetersToInches(parts[1]);
                    mirrorCenterLeft.X = -GeometryUtil.ParseMetersToInches(parts[2]);
                    if (parts.Count() > 3) {
                        mirrorCenterRight.Z = -GeometryUtil.ParseMetersToInches(parts[3]);
                        mirrorCenterRight.Y = GeometryUtil.ParseMetersToInches(parts[4]);
                        mirrorCenterRight.X = GeometryUtil.ParseMetersToInches(parts[5]);
                    } else {
                        // With only three parts, the right mirror copies the left one with X
                        // flipped. For example, a left X of -a gives a right X of a.
                        mirrorCenterRight = mirrorCenterLeft;
                        mirrorCenterRight.X *= -1;
                    }
                } else if (variables[0] == StringTable.UW()) {
                    // Each slash-separated axle needs at least four colon-separated fields. Field
                    // 0 is the lane index and field 3 the origin Z. Fields 1 and 2 are not read
                    // here.
                    string[] axles = variables[1].Split('/');
                    Effects = new SceneState[axles.Count()];
                    for (ushort i = 0; i < axles.Count(); i++) {
                        string[] fields = axles[i].Split(':');
                        SceneState hhh = new SceneState();
                        hhh.Size = Vector3.Zero;
                        hhh.SizeOffset = Vector3.Zero;
                        hhh.Scale = Vector3.Zero;
                        hhh.ThresholdScale = 0;
                        hhh.LaneIndex = Convert.ToUInt16(fields[0]);
                        hhh.Origin = new Vector3(0, 0, Convert.ToSingle(fields[3]));
                        hhh.OriginOffset = Acceleration;
                        hhh.Heading = 0;
                        hhh.Elevation = 0;
                        hhh.Distance = 0;
                        hhh.Duration = 0;
                        // Every entry starts blocked. After the reordering at the end of the
                        // method, only Effects[1] can be unblocked.
                        hhh.IsBlocked = true;
                        hhh.SegmentIndex = 1;
                        // Lanes 1 and 2 get segment 0, and every other lane keeps segment 1.
                        if (hhh.LaneIndex == 1 || hhh.LaneIndex == 2) hhh.SegmentIndex = 0;
                        Effects[i] = hhh;
                        // Only an axle whose field 0 equals one of these two strings contributes
                        // to the retardation pair. If several match, the last one wins.
                        if (fields[0] == StringTable.Text94()) retardation[0] = Convert.ToSingle(fields[3]);
                        else if (fields[0] == StringTable.GetString529()) retardation[1] = Convert.ToSingle(fields[3]);
                    }
                    host.SetProgress(1);
                } else if (variables[0] == StringTable.Uw()) {
                    string[] parts = variables[1].Split('/');
                    Pair[0] = Convert.ToInt16(parts[0]);
                    Pair[1] = Convert.ToInt16(parts[1]);
                    host.SetProgress(1);
                } else if (variables[0].IndexOf(StringTable.UX()) != -1 && variables[0] != StringTable.UX()) {
                    string[] pipe = variables[1].Split('/');
                    if (variables.Length == 3) ProjectileList.Add(new AnimatedProp(Content, pipe, basePath, true, Convert.ToInt16(variables[2])));
                    else ProjectileList.Add(new AnimatedProp(Content, pipe, basePath, true, -1));
                }
                // Primary sound lines are honoured only until the aGV key sets a secondary source.
                // The secondary pass then supplies the rest.
                if (iniDataSecUser == StringTable.Text48()) {
                    if (variables[0] == StringTable.aga()) {
                        // Every sound follows the same steps: open a stream under basePath, decode
                        // it with SoundEffect.FromStream, and usually create an instance. The
                        // SoundStream and MainSound fields are overwritten each time.
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        accelSound = MainSound.CreateInstance();
                    } else if (variables[0] == StringTable.agB()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agb(), MainSound.CreateInstance());
                    } else if (variables[0] == StringTable.agC()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agc(), MainSound.CreateInstance());
                    } else if (variables[0] == StringTable.agD()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agd(), MainSound.CreateInstance());
                    } else if (variables[0] == StringTable.agE()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.age(), MainSound.CreateInstance());
                    } else if (variables[0] == StringTable.agF()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        startJerkSound = MainSound.CreateInstance();
                    } else if (variables[0] == StringTable.agf() && isInMirrorSection) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        coastSound = MainSound.CreateInstance();
                        coastSound.Volume = 0;
                        coastSound.IsLooped = true;
                    } else if (variables[0] == StringTable.agG()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        brakeHissSound = MainSound.CreateInstance();
                        brakeHissSound.Volume = 0;
                        brakeHissSound.IsLooped = true;
                    } else if (variables[0] == StringTable.agg()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        starterSound = MainSound.CreateInstance();
                        starterSound.Volume = soundVolume;
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agH()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        stopSound = MainSound.CreateInstance();
                        stopSound.Volume = soundVolume;
                    } else if (variables[0] == StringTable.agh()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        // These sounds are kept as SoundEffect objects rather than instances, and
                        // a later line with the same key replaces them.
                        handbrakeReleaseSound = SoundEffect.FromStream(SoundStream);
                    } else if (variables[0] == StringTable.agI()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        handbrakeApplySound = SoundEffect.FromStream(SoundStream);
                    } else if (variables[0] == StringTable.agi() && stopBrakeReleaseSound == null) {
                        // Only the first occurrence is loaded, because the field is tested for
                        // null first.
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        stopBrakeReleaseSound = SoundEffect.FromStream(SoundStream);
                    } else if (variables[0] == StringTable.agJ() && stopBrakeApplySound == null) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        stopBrakeApplySound = SoundEffect.FromStream(SoundStream);
                    } else if (variables[0] == StringTable.agj()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        SoundEffect sound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agK(), sound.CreateInstance());
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agk()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agL(), MainSound.CreateInstance());
                        // The instance is looked up again by key immediately after Add so that its
                        // volume can be set to 0.6.
                        SoundCache[StringTable.agL()].Volume = 0.6f;
                    } else if (variables[0] == StringTable.agl()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agM(), MainSound.CreateInstance());
                        SoundCache[StringTable.agM()].Volume = 0.6f;
                    } else if (variables[0] == StringTable.agm()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        ActiveSound = MainSound.CreateInstance();
                        // The horn start sound comes from the value. The end sound is loaded from
                        // the same name with StringTable.Text87() replaced by StringTable.agN(),
                        // so both files must exist.
                        variables[1] = variables[1].Replace(StringTable.Text87(), StringTable.agN());
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        hornEndSound = SoundEffect.FromStream(SoundStream);
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agn()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agO(), MainSound.CreateInstance());
                        SoundCache[StringTable.agO()].Volume = 0.7f;
                        // An optional third token loads a companion sound under a second key, also
                        // at volume 0.7.
                        if (variables.Count() == 3) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[2]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.ago(), MainSound.CreateInstance());
                            SoundCache[StringTable.ago()].Volume = 0.7f;
                        }
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agP()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        reverseBeepSound = MainSound.CreateInstance();
                    } else if (variables[0] == StringTable.agp()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        idleSound = MainSound.CreateInstance();
                        idleSound.Volume = soundVolume;
                        idleSound.IsLooped = true;
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agQ()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        turboSound = MainSound.CreateInstance();
                        turboSound.Volume = soundVolume;
                        turboSound.IsLooped = true;
                        hasTurboSounds = true;
                    } else if (variables[0] == StringTable.agf()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        coastSound = MainSound.CreateInstance();
                        coastSound.Volume = soundVolume;
                        coastSound.IsLooped = true;
                        hasTurboSounds = true;
                    } else if (variables[0] == StringTable.agq()) {
                        // Each prop that already exists gets a sound labelled StringTable.agR()
                        // followed by 1 if its StartMode is 1, or 0 otherwise. The fifth argument
                        // is SharedRandom.Next(-10, 10) / 100, so a draw of 7 gives 0.07. Props
                        // defined on later lines get no sound from this line.
                        for (int i = 0; i < ProjectileList.Count; i++) {
                            PlaySound(StringTable.agR() + (ProjectileList[i].StartMode == 1 ? 1 : 0), variables[1], StringTable.Text48(), 0.25f, ((float)GeometryUtil.SharedRandom.Next(-10, 10) / 100), false, false);
                            // The label is stored on the prop so that the secondary pass can tell
                            // which props already have this sound.
                            ProjectileList[i].TertiaryLabel = StringTable.agR() + (ProjectileList[i].StartMode == 1 ? 1 : 0);
                        }
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agr()) {
                        for (int i = 0; i < ProjectileList.Count; i++) {
                            PlaySound(StringTable.agS() + (ProjectileList[i].StartMode == 1 ? 1 : 0), variables[1], StringTable.Text48(), 1f, ((float)GeometryUtil.SharedRandom.Next(-20, 20) / 100), false, false);
                            ProjectileList[i].MainLabel = StringTable.agS() + (ProjectileList[i].StartMode == 1 ? 1 : 0);
                        }
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.ags()) {
                        for (int i = 0; i < ProjectileList.Count; i++) {
                            PlaySound(StringTable.agT() + (ProjectileList[i].StartMode == 1 ? 1 : 0), variables[1], StringTable.Text48(), 1f, ((float)GeometryUtil.SharedRandom.Next(-10, 10) / 100), false, false);
                            ProjectileList[i].SecondaryLabel = StringTable.agT() + (ProjectileList[i].StartMode == 1 ? 1 : 0);
                        }
                        host.SetProgress(1);
                    } else if (variables[0] == StringTable.agt()) {
                        SoundStream = TitleContainer.OpenStream(StringTable.Uf() + basePath + StringTable.Text138() + variables[1]);
                        MainSound = SoundEffect.FromStream(SoundStream);
                        SoundCache.Add(StringTable.agU(), MainSound.CreateInstance());
                    }
                }
                if (variables[0] == StringTable.agu()) {
                    string[] carvService = variables[1].Split('/');
                    // The third token is optional. When it is missing, the reset value is passed
                    // instead.
                    var entryName = sceneData.LoadScene(carvService[0], variables.Length > 2 ? variables[2] : StringTable.Text48());
                    // The layout is loaded only if LoadScene returned something other than the
                    // reset value. Its width is the sum of the two axle offsets parsed earlier.
                    if (entryName != StringTable.Text48()) hud.LoadLayout(entryName, 0, (int)(axleOffsets[0] + axleOffsets[1]), false, false, (variables.Length > 2 ? variables[2] : StringTable.Text48()));
                } else if (variables[0] == StringTable.Uy()) {
                    string[] parts = variables[1].Split('/');
                    // Only two first-part values are acted on, and any other leaves slots 2 and 3
                    // unchanged. The second value also fills slot 3 and CameraMatrix from parts 4
                    // to 6.
                    if (parts[0] == StringTable.UZ()) {
                        modelInstances[2] = new ModelInstance(Content, StringTable.Ur() + parts[0] + StringTable.Uz(), true);
                        ProjectionBuffer = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(parts[1], parts[2], parts[3], true));
                    }
                    else if (parts[0] == StringTable.uA())
                    {
                        modelInstances[2] = new ModelInstance(Content, StringTable.Ur() + parts[0] + StringTable.ua(), true);
                        ProjectionBuffer = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(parts[1], parts[2], parts[3], true));
                        modelInstances[3] = new ModelInstance(Content, StringTable.Ur() + parts[0] + StringTable.uB(), true);
                        CameraMatrix = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(parts[4], parts[5], parts[6], true));
                    }
                }
            }
            // When an input handler already exists, the reader is finished and is closed.
            if (inputHandler != null) reader.Close();
            else {
                // DiscardBufferedData must come before the Seek. StreamReader reads ahead into its
                // buffer, and without the discard Signal2 would get stale buffered text instead of
                // starting from the first line.
                reader.DiscardBufferedData();
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
                // Signal2 takes over the rewound reader, so it is not closed here.
                inputHandler = new Signal2(resources, Content, reader, basePath, isArticulated);
            }
            if (kneelAngle > 0f) {
                hud.showAidRight = true;
                // This extra sound is added only when kneelAngle is above 0, and its key is used
                // nowhere else in this method.
                SoundCache.Add(StringTable.agV(), GeometryUtil.LoadSoundInstance(StringTable.agv(), 1));
            }
            else hud.showAidRight = false;

            string line;
            // The secondary definition is read from the named folder directly rather than under
            // basePath. It uses the same file suffix as the primary.
            if (iniDataSecUser != StringTable.Text48()) {
                Stream Dink = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text239());
                reader = new StreamReader(Dink);
                while (reader.Peek() > -1) {
                    line = reader.ReadLine();
                    // Lines are trimmed and terminator lines are skipped. There is no block
                    // handling in this pass, and every other line needs at least two tokens.
                    line = line.Trim();
                    if (line != StringTable.Text100()) {
                        string[] fields = line.Split(' ');
                        fields[1] = fields[1].Replace(StringTable.Text141(), StringTable.Text48());
                        fields[1] = fields[1].Replace(StringTable.Text142(), StringTable.Text48());
                        // This value replaces the primary flag before any coast-sound line of this
                        // file is read.
                        if (fields[0] == StringTable.UN()) isInMirrorSection = (fields[1] == StringTable.Text94() ? true : false);
                        // Most sounds here are loaded only if the primary pass left them missing,
                        // checked by null or ContainsKey. The start-jerk, brake-hiss, starter,
                        // stop, reverse, turbo, horn and mirror-section coast sounds are replaced
                        // unconditionally.
                        if (fields[0] == StringTable.aga() && accelSound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            accelSound = MainSound.CreateInstance();
                        } else if (fields[0] == StringTable.agB() && !SoundCache.ContainsKey(StringTable.agb()) )
                        {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agb(), MainSound.CreateInstance());
                        } else if (fields[0] == StringTable.agC() && !SoundCache.ContainsKey(StringTable.agc()) )
                        {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agc(), MainSound.CreateInstance());
                        } else if (fields[0] == StringTable.agD() && !SoundCache.ContainsKey(StringTable.agd()) )
                        {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agd(), MainSound.CreateInstance());
                        } else if (fields[0] == StringTable.agE() && !SoundCache.ContainsKey(StringTable.age()) )
                        {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.age(), MainSound.CreateInstance());
                        } else if (fields[0] == StringTable.agF()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            startJerkSound = MainSound.CreateInstance();
                        } else if (fields[0] == StringTable.agf() && isInMirrorSection) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            coastSound = MainSound.CreateInstance();
                            coastSound.Volume = 0;
                            coastSound.IsLooped = true;
                        } else if (fields[0] == StringTable.agG()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            brakeHissSound = MainSound.CreateInstance();
                            brakeHissSound.Volume = 0;
                            brakeHissSound.IsLooped = true;
                        } else if (fields[0] == StringTable.agg()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            starterSound = MainSound.CreateInstance();
                            starterSound.Volume = soundVolume;
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agH()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            stopSound = MainSound.CreateInstance();
                            stopSound.Volume = soundVolume;
                        } else if (fields[0] == StringTable.agh() && handbrakeReleaseSound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            handbrakeReleaseSound = SoundEffect.FromStream(SoundStream);
                        } else if (fields[0] == StringTable.agI() && handbrakeApplySound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            handbrakeApplySound = SoundEffect.FromStream(SoundStream);
                        } else if (fields[0] == StringTable.agi() && stopBrakeReleaseSound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            stopBrakeReleaseSound = SoundEffect.FromStream(SoundStream);
                        } else if (fields[0] == StringTable.agJ() && stopBrakeApplySound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            stopBrakeApplySound = SoundEffect.FromStream(SoundStream);
                        } else if (fields[0] == StringTable.agj() && !SoundCache.ContainsKey(StringTable.agK()) ) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            SoundEffect sound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agK(), sound.CreateInstance());
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agk() && !SoundCache.ContainsKey(StringTable.agL()) ) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agL(), MainSound.CreateInstance());
                            SoundCache[StringTable.agL()].Volume = 0.6f;
                        } else if (fields[0] == StringTable.agl() && !SoundCache.ContainsKey(StringTable.agM()) ) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agM(), MainSound.CreateInstance());
                            SoundCache[StringTable.agM()].Volume = 0.6f;
                        } else if (fields[0] == StringTable.agm()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            ActiveSound = MainSound.CreateInstance();
                            fields[1] = fields[1].Replace(StringTable.Text87(), StringTable.agN());
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            hornEndSound = SoundEffect.FromStream(SoundStream);
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agn() && !SoundCache.ContainsKey(StringTable.agO()) ) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agO(), MainSound.CreateInstance());
                            SoundCache[StringTable.agO()].Volume = 0.7f;
                            if (fields.Count() == 3) {
                                SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[2]);
                                MainSound = SoundEffect.FromStream(SoundStream);
                                SoundCache.Add(StringTable.ago(), MainSound.CreateInstance());
                                SoundCache[StringTable.ago()].Volume = 0.7f;
                            }
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agP()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            reverseBeepSound = MainSound.CreateInstance();
                        } else if (fields[0] == StringTable.agp() && idleSound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            idleSound = MainSound.CreateInstance();
                            idleSound.Volume = soundVolume;
                            idleSound.IsLooped = true;
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agQ()) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            turboSound = MainSound.CreateInstance();
                            turboSound.Volume = soundVolume;
                            turboSound.IsLooped = true;
                            hasTurboSounds = true;
                        } else if (fields[0] == StringTable.agf() && coastSound == null) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            coastSound = MainSound.CreateInstance();
                            coastSound.Volume = soundVolume;
                            coastSound.IsLooped = true;
                            hasTurboSounds = true;
                        } else if (fields[0] == StringTable.agq()) {
                            for (int i = 0; i < ProjectileList.Count; i++) {
                                // Only props whose label still equals the reset value get this
                                // sound, so props labelled in the primary pass keep their original
                                // sound.
                                if (ProjectileList[i].TertiaryLabel == StringTable.Text48())
                                {
                                    // Unlike the primary pass, the sound is loaded from the
                                    // secondary folder passed as the third argument.
                                    PlaySound(StringTable.agR() + (ProjectileList[i].StartMode == 1 ? 1 : 0), fields[1], iniDataSecUser, 0.25f, ((float)GeometryUtil.SharedRandom.Next(-10, 10) / 100), false, false);
                                    ProjectileList[i].TertiaryLabel = StringTable.agR() + (ProjectileList[i].StartMode == 1 ? 1 : 0);
                                }
                            }
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agr()) {
                            for (int i = 0; i < ProjectileList.Count; i++) {
                                if (ProjectileList[i].MainLabel == StringTable.Text48())
                                {
                                    PlaySound(StringTable.agS() + (ProjectileList[i].StartMode == 1 ? 1 : 0), fields[1], iniDataSecUser, 1f, ((float)GeometryUtil.SharedRandom.Next(-20, 20) / 100), false, false);
                                    ProjectileList[i].MainLabel = StringTable.agS() + (ProjectileList[i].StartMode == 1 ? 1 : 0);
                                }
                            }
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.ags()) {
                            for (int i = 0; i < ProjectileList.Count; i++) {
                                if (ProjectileList[i].SecondaryLabel == StringTable.Text48()) {
                                    PlaySound(StringTable.agT() + (ProjectileList[i].StartMode == 1 ? 1 : 0), fields[1], iniDataSecUser, 1f, ((float)GeometryUtil.SharedRandom.Next(-10, 10) / 100), false, false);
                                    ProjectileList[i].SecondaryLabel = StringTable.agT() + (ProjectileList[i].StartMode == 1 ? 1 : 0);
                                }
                            }
                            host.SetProgress(1);
                        } else if (fields[0] == StringTable.agt() && !SoundCache.ContainsKey(StringTable.agU()) ) {
                            SoundStream = TitleContainer.OpenStream(StringTable.Uf() + iniDataSecUser + StringTable.Text138() + fields[1]);
                            MainSound = SoundEffect.FromStream(SoundStream);
                            SoundCache.Add(StringTable.agU(), MainSound.CreateInstance());
                        }
                    }
                }
                // Only the secondary reader is closed here. The primary one has already been
                // closed or handed to Signal2.
                reader.Close();
            }
            // The axle entries are reordered by lane index. Output slot 0 takes lane 1, slot 1
            // takes lane 0, and slot 2 takes lane 2 or 3. For example, input lanes [0, 1, 2]
            // become [lane 1, lane 0, lane 2]. When several entries match a slot, the last one in
            // the input wins, and slots past 2 keep the default value.
            SceneState[] loadedEffects = Effects;
            Effects = new SceneState[Effects.Count()];
            ushort slot = 0;
            while (slot < loadedEffects.Count()) {
                for (ushort i = 0; i < loadedEffects.Count(); i++) {
                    if ((slot == 0 && loadedEffects[i].LaneIndex == 1) || (slot ==
                        1 && loadedEffects[i].LaneIndex == 0) || (slot == 2 && loadedEffects[i].LaneIndex == 2) || (slot == 2 && loadedEffects[i].LaneIndex == 3))
                        Effects[slot] = loadedEffects[i];
                }
                slot++;
            }
            // If any entry has lane 2, axleLayout becomes 2 and Effects[1] is unblocked. This
            // requires at least two entries.
            for (ushort id = 0; id < Effects.Count(); id++) if (Effects[id].LaneIndex == 2) { axleLayout = 2; Effects[1].IsBlocked = false; }

            // These clamps apply after both passes, so any value in the file ends up within 0 to
            // 1.
            egj = MathHelper.Clamp(egj, 0, 1);
            overlayParam = MathHelper.Clamp(overlayParam, 0, 1);

            // There is one texture slot per bone node, and the slots are left empty here.
            Textures = new Texture2D[boneNodes.Count()];
            host.SetProgress(3);

            hud.useAltLabel = eja;
            // For example, retardation values of 3 and 6 give 0.5. A second value of 0 gives
            // infinity, or NaN if the first is also 0.
            ehv = retardation[0] / retardation[1];
            // The crash sound comes from a fixed path rather than basePath, so it is the same for
            // every vehicle.
            SoundStream = TitleContainer.OpenStream(StringTable.agW());
            crashSound = SoundEffect.FromStream(SoundStream).CreateInstance();
            // For example, a brake value of 5 becomes 3.5. powerFactor is clamped after its ×1.3
            // scaling, so any file value above about 15385 ends at 20000.
            brakeFactor = MathHelper.Clamp(brakeFactor, 0, 3.5f);
            powerFactor = MathHelper.Clamp(powerFactor, 0, 20000);
            // This uses the Y component set by the UI key. If that key is absent, Velocity.Y keeps
            // its prior value.
            Remaining = 2 * Velocity.Y * SimConstants.Pi;
            // These two models come from fixed paths and are loaded for every vehicle after its
            // own models.
            LoadModel(StringTable.agw(), StringTable.agX());
            LoadModel(StringTable.agx(), StringTable.agY());

            // The seven textures are loaded in a fixed order, so code that uses them depends on
            // indices 0 to 6.
            SpecularTextures = new Texture2D[7];
            SpecularTextures[0] = Content.Load<Texture2D>(StringTable.agy());
            SpecularTextures[1] = Content.Load<Texture2D>(StringTable.agZ());
            SpecularTextures[2] = Content.Load<Texture2D>(StringTable.agz());
            SpecularTextures[3] = Content.Load<Texture2D>(StringTable.aHA());
            SpecularTextures[4] = Content.Load<Texture2D>(StringTable.aHa());
            SpecularTextures[5] = Content.Load<Texture2D>(StringTable.aHB());
            SpecularTextures[6] = Content.Load<Texture2D>(StringTable.aHb());
            // These three pairs of vectors are constants and are the same for every vehicle.
            Positions = new Vector3[2];
            Positions[0] = new Vector3(0, 54.83f, 3.62f);
            Positions[1] = new Vector3(0, 54.15f, 0);
            Normals = new Vector3[2];
            Normals[0] = new Vector3(0, 30.34f, 1.34f);
            Normals[1] = new Vector3(0, 28.89f, -1.18f);
            TexCoords3D = new Vector3[2];
            TexCoords3D[0] = new Vector3(0, -13.5f, 1.89f);
            TexCoords3D[1] = new Vector3(0, -8.89f, 1.18f);
            host.SetProgress(2);
            // The ten sounds are registered with fixed names and levels. Two of them pass true as
            // the sixth argument and a level of 0, and one also passes -0.5 as the fifth argument.
            PlaySound(StringTable.aHC(), StringTable.aHc(), StringTable.Text48(), 0, 0, true, true);
            PlaySound(StringTable.aHD(), StringTable.aHd(), StringTable.Text48(), 0.7f, 0, false, true);
            PlaySound(StringTable.aHE(), StringTable.aHe(), StringTable.Text48(), 1, 0, false, true);
            PlaySound(StringTable.aHF(), StringTable.aHf(), StringTable.Text48(), 0, -0.5f, true, true);
            PlaySound(StringTable.aHG(), StringTable.aHg(), StringTable.Text48(), 1, 0, false, true);
            PlaySound(StringTable.aHH(), StringTable.aHh(), StringTable.Text48(), 1, 0, false, true);
            PlaySound(StringTable.aHI(), StringTable.aHi(), StringTable.Text48(), 1, 0, false, true);
            PlaySound(StringTable.aHJ(), StringTable.aHj(), StringTable.Text48(), 1, 0, false, true);
            PlaySound(StringTable.aHK(), StringTable.aHk(), StringTable.Text48(), 1, 0, false, true);
            PlaySound(StringTable.aHL(), StringTable.aHl(), StringTable.Text48(), 1, 0, false, true);
            // For example, 10 passengers and eji = 12000 give (750 + 12000) / 880 ≈ 14.49.
            // passengerCount must be set before this point.
            rollingResistance = (passengerCount * 75 + eji) / 880f;
            host.SetProgress(1);
            // This must follow the steering setup from the position string so that the initial
            // rotation matches it.
            UpdateSteeringRotation();
            host.SetProgress(1);
            // Only the first axle offset is passed to the camera.
            resources.Camera.maxPosunVenkovniKamery = axleOffsets[0];

            // There is one layer code per prop, so props must be complete before this line.
            hud.layerCodes = new ushort[ProjectileList.Count()];
            UpdateTrafficStates( false );
            // For example, a 1920 × 1080 resolution gives 960 × 540 after halving, and then X = 24
            // and Y = 10.8.
            ScreenSize = host.GetResolution() / 2f;
            ScreenSize.X /= 40;
            ScreenSize.Y /= 50;
        }
    }
}
