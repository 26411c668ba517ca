/*
 * Builds a signal from a text definition, keeps a three-step aspect state (0 to 2) that moves
 * toward a requested target after a countdown, and draws the signal with XNA BasicEffect. One
 * constructor reads key=value lines with nested glow blocks and leaves renderMode at 0. The other
 * reads space-separated lines from a stream and uses renderMode 2, or renderMode 1 for the lines
 * after a certain key. Both constructors fill objekty_model and then freeze it into model_array,
 * which the state and draw methods search by SlotKind. Callers request steps with ChangeState,
 * advance the countdown with Update, and each frame call DrawParts and DrawGlows with a bone array
 * indexed by each entry's MeshIndex or BoneIndex.
 */
namespace Scenery
{
    class Signal2
    {
        /// <summary>
        /// Supplies the camera matrices and the scene light and fog values that every draw path
        /// reads.
        /// </summary>
        private SimulationContext base_;
        /// <summary>
        /// Models loaded by LoadModels, kept in step with sret_kola_bone by index. They are only
        /// needed while the first constructor runs, and both constructors set them to null at the
        /// end.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Model[] model_array_;
        /// <summary>
        /// Sprite model that DrawGlows draws once for each lit glow, scaled and textured for that
        /// glow.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Model model_reflektor;
        /// <summary>
        /// Scratch world matrix for the glow being drawn. Each glow overwrites it inside the
        /// DrawGlows loop.
        /// </summary>
        private Microsoft.Xna.Framework.Matrix reflektor_world;
        /// <summary>
        /// Absolute bone transforms of model_array_[i]. AddMeshes bakes a mesh's parent bone
        /// transform from here into its MeshEntry.Transform.
        /// </summary>
        private Microsoft.Xna.Framework.Matrix[][] sret_kola_bone;
        /// <summary>
        /// Final entries in the order their keys appeared. Every lookup by SlotKind scans this
        /// array, so when several entries share a part they all change together.
        /// </summary>
        private MeshEntry[] model_array;
        /// <summary>
        /// Only the key=value constructor sets this. It stays null for stream-built signals, which
        /// is why every loop over it checks for null first.
        /// </summary>
        private GlowEntry[] reflektory_array;
        /// <summary>
        /// In renderMode 0, the texture for active, powered parts. renderTexture_z2 is used for
        /// inactive parts and renderTexture_z3 for override parts that are on.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D renderTexture_z;
        private Microsoft.Xna.Framework.Graphics.Texture2D renderTexture_z2;
        private Microsoft.Xna.Framework.Graphics.Texture2D renderTexture_z3;
        /// <summary>
        /// Four glow textures. GlowEntry.TextureIndex picks one, so a definition value outside 0 to
        /// 3 throws when DrawGlows runs.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Texture2D[] model_textura;
        /// <summary>
        /// Staging list that AddModel, AddMeshes and AddNamed append to. The constructors copy it
        /// into model_array and then clear it.
        /// </summary>
        private System.Collections.Generic.List<MeshEntry> objekty_model = new System.Collections.Generic.List<MeshEntry>();
        /// <summary>
        /// Models keyed by name for renderMode 1 and DrawGlows. Dictionary.Add throws on a repeated
        /// name, so each name may appear only once in a stream definition.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, Microsoft.Xna.Framework.Graphics.Model> modely_blikace = new System.Collections.Generic.Dictionary<string, Microsoft.Xna.Framework.Graphics.Model>();
        /// <summary>
        /// Aspect currently shown, from 0 to 2. Only Update changes it, by copying targetState when
        /// StateTimer runs out; Reset sets it straight back to 0.
        /// </summary>
        private int currentState = 0;
        /// <summary>
        /// Aspect requested through ChangeState, clamped to 0 to 2.
        /// </summary>
        private int targetState = 0;
        /// <summary>
        /// Chooses the drawing path in DrawParts: 0 for mesh entries with swapped textures, 1 for
        /// named models from modely_blikace, and 2 for active meshes with their own effects.
        /// </summary>
        private int renderMode = 0;
        /// <summary>
        /// Countdown before targetState takes effect. Update subtracts 10 times elapsed from it
        /// while it is positive.
        /// </summary>
        public float StateTimer = 0f;
        /// <summary>
        /// Set when the stream definition renames a named model to the alternate key. renderMode 1
        /// then draws that model for Slot2 while secondaryOn is set.
        /// </summary>
        private bool hasAltModel = false;
        /// <summary>
        /// Hold the on or off requests that SetPartState records for Slot4 and Slot9 while the
        /// matching override flag is set.
        /// </summary>
        private bool secondaryOn = false;
        private bool primaryOn = false;
        /// <summary>
        /// Remembers that Slot0 was asked to be on while a non-zero aspect forced it off, so
        /// returning to aspect 0 can light it again.
        /// </summary>
        private bool slot0Requested = false;
        private bool primaryOverride = false;
        private bool secondaryOverride = false;
        /// <summary>
        /// Latest power flag passed to Update. DrawParts in renderMode 0 shows parts as active only
        /// while it is true; wasPowered holds the previous value so a change can be detected.
        /// </summary>
        private bool powered = false;
        private bool wasPowered = false;
        /// <summary>
        /// Flags read from the definition as true only when the value matches one exact token.
        /// IndicatorThree also controls whether SetPartState applies its Slot0 handling.
        /// </summary>
        public bool IndicatorOne = false;
        public bool IndicatorTwo = false;
        public bool IndicatorThree = false;
        public bool IndicatorFour = false;

        /// <summary>
        /// Parses the key=value definition. The line at index 0 is skipped. The section variable
        /// equals the Text48 sentinel while outside a block; a line containing '{' opens a block,
        /// and the Text100 line closes it. Top-level keys load textures and models, register meshes
        /// by slot, and set flags. Keys inside a glow block fill the newest GlowEntry.
        /// </summary>
        public Signal2(SimulationContext context, Microsoft.Xna.Framework.Content.ContentManager content, string[] lines, string folder)
        {
            // Sprite model for glows, loaded before parsing so DrawGlows can use it even when the
            // definition has no glow blocks.
            model_reflektor = content.Load<Microsoft.Xna.Framework.Graphics.Model>(global::Resources.StringTable.Text95());
            System.Collections.Generic.List<GlowEntry> glows = new System.Collections.Generic.List<GlowEntry>();
            model_textura = new Microsoft.Xna.Framework.Graphics.Texture2D[4];
            model_textura[0] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(global::Resources.StringTable.Text96());
            model_textura[1] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(global::Resources.StringTable.Text97());
            model_textura[2] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(global::Resources.StringTable.Text98());
            model_textura[3] = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>( global::Resources.StringTable.Text99());
            base_ = context;
            // Count how many Slot11 and Slot10 mesh keys have appeared. Each new key of these
            // kinds gets the next index, starting at 0, so SetPartStateByIndex can address it.
            int slot11Index = 0;
            int slot10Index = 0;
            // Asset path prefix. It only affects loads that come after the prefix key, so that key
            // must come before the model and texture keys it should apply to.
            string texturePrefix = global::Resources.StringTable.Text48();
            string section = global::Resources.StringTable.Text48();
            // Glow position, accumulated from the three position keys inside a block. It is reset
            // when a block opens and applied when the block closes.
            Microsoft.Xna.Framework.Vector3 offset = Microsoft.Xna.Framework.Vector3.Zero;
            // Each line is trimmed in place, so the caller's array is changed as well.
            for (ushort i0 = 1; i0 < System.Linq.Enumerable.Count(lines); i0++)
            {
                lines[i0] = lines[i0].Trim();
                if (section != global::Resources.StringTable.Text48())
                {
                    // Closing line of a block. For a glow block the stored Angle and offset are
                    // only combined here, so keys inside the block may come in any order.
                    if(lines[i0].Trim() == global::Resources.StringTable.Text100())
                    {
                        // XNA uses row vectors, so the rotation applies first and the translation
                        // second. For example, Angle 90 with offset (10, 0, 0) turns the sprite
                        // about Y at its own origin and then moves it 10 along X.
                        if (section == global::Resources.StringTable.Text101())
                        glows[glows.Count - 1].Transform = global::Simulation2.GeometryUtil.RotationYDegrees(glows[glows.Count - 1].Angle) * Microsoft.Xna.Framework.Matrix.CreateTranslation(offset);

                        // Any block kind returns to top-level parsing here. Blocks other than glow
                        // blocks only hide their lines from the top-level keys.
                        section = global::Resources.StringTable.Text48();
                    }
                    else
                    {
                    // Removes every Text102 occurrence and splits on '='. A line without '='
                    // leaves a single field, so reading fields[1] throws and construction stops.
                    // Text after a second '=' is dropped.
                    string cleaned = lines[i0].Replace(global::Resources.StringTable.Text102(), global::Resources.StringTable.Text48());
                    string[] fields = cleaned.Split('=');
                    string key = fields[0].Trim();
                    string value = fields[1].Trim();        
                        // Keys inside a non-glow block match nothing here and are ignored.
                        if (section == global::Resources.StringTable.Text101())
                        {
                            // Switches on the FNV-1a hash of the key, then compares the full
                            // string in each case so that a different key with the same hash does
                            // nothing.
                            switch (global::Hashing.Fnv1aHash.ComputeHash(key))
                            {
                                case 1302269806:
                                    // Base size of the sprite. DrawGlows multiplies it by the
                                    // distance factor.
                                    if (key == global::Resources.StringTable.Text109())
                                        glows[glows.Count - 1].GlowScale = System.Convert.ToSingle(value);
                                    break;
                                case 1637693782:
                                    // Position keys go into the offset, not into the entry. The
                                    // closing line turns the offset into Transform.
                                    if (key == global::Resources.StringTable.Text105())
                                        offset.X = global::Simulation2.GeometryUtil.ParseMetersToInches(value);
                                    break;
                                case 3674247429:
                                    if (key == global::Resources.StringTable.Text106())
                                        offset.Y = global::Simulation2.GeometryUtil.ParseMetersToInches(value);
                                    break;
                                case 2960271804:
                                    if (key == global::Resources.StringTable.Text107())
                                        offset.Z = global::Simulation2.GeometryUtil.ParseMetersToInches(value);
                                    break;
                                case 3480312228:
                                    // Rotation about Y in degrees, consumed by RotationYDegrees
                                    // when the block closes.
                                    if (key == global::Resources.StringTable.Text108())
                                        glows[glows.Count - 1].Angle = System.Convert.ToSingle(value);
                                    break;
                                case 2262860287:
                                    // Index into model_textura. Convert.ToInt16 throws on
                                    // non-numeric text.
                                    if (key == global::Resources.StringTable.Text104())
                                        glows[glows.Count - 1].TextureIndex = System.Convert.ToInt16(value);
                                   break;
                                case 1579516331:
                                    // Below this camera distance the glow is not drawn; between
                                    // this value and FarDistance its size grows linearly (see
                                    // DrawGlows).
                                    if (key == global::Resources.StringTable.Text111())
                                        glows[glows.Count - 1].NearDistance = global::Simulation2.GeometryUtil.ParseMetersToInches(value);
                                    break;
                                case 3140718074:
                                   // Links the glow to a SlotKind so SetPartState switches it
                                   // together with meshes of the same part. Unknown names fall
                                   // back to Slot0.
                                   if (key == global::Resources.StringTable.Text103())
                                        glows[glows.Count - 1].Part = this.ParsePartKind(value);
                                    break;
                                case 658981665:
                                    if (key == global::Resources.StringTable.Text110())
                                        glows[glows.Count - 1].FarDistance = global::Simulation2.GeometryUtil.ParseMetersToInches(value);
                                    break;
                                case 3067706233:
                                    // Selects which entry of the bones array passed to DrawGlows
                                    // positions this glow.
                                    if (key == global::Resources.StringTable.Text112())
                                        glows[glows.Count - 1].BoneIndex = System.Convert.ToInt16(value);
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // A line that opens a block. Its first space-separated word becomes the
                    // section name.
                    if (System.Linq.Enumerable.Contains(lines[i0], '{'))///zacatek objektu
                    {
                        // Clears the offset so one glow's position never carries over into the
                        // next block.
                        offset = Microsoft.Xna.Framework.Vector3.Zero;
                        section = lines[i0].Split(' ')[0];
                        // Only glow blocks create an entry. Keys in that block then target
                        // glows[glows.Count - 1], the entry just added.
                        if (section == global::Resources.StringTable.Text101()) glows.Add(new GlowEntry());
                    }
                    else
                    {
                        // Top-level key=value line, split the same way as inside blocks.
                        string cleaned = lines[i0].Replace(global::Resources.StringTable.Text102(), global::Resources.StringTable.Text48());
                        string[] fields = cleaned.Split('=');
                        string key = fields[0].Trim();
                        string value = fields[1].Trim();
                        switch (global::Hashing.Fnv1aHash.ComputeHash(key))
                        {
                            case 769278024:
                                if (key == global::Resources.StringTable.Text115())
                                    renderTexture_z2 = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(global::Resources.StringTable.Text139() + folder + global::Resources.StringTable.Text138() + texturePrefix + value);
                                break;
                            case 2089128555:
                                if (key == global::Resources.StringTable.Text116())
                                    renderTexture_z = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(global::Resources.StringTable.Text139() + folder + global::Resources.StringTable.Text138() + texturePrefix + value);
                                break;
                            case 2601115095:
                                if (key == global::Resources.StringTable.Text117())
                                    renderTexture_z3 = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(global::Resources.StringTable.Text139() + folder + global::Resources.StringTable.Text138() + texturePrefix + value);
                                break;
                            case 3445568525:
                                // Every AddMeshes call here passes slot -1 except the Slot10 and
                                // Slot11 keys, so only those two can be addressed by
                                // SetPartStateByIndex.
                                if (key == global::Resources.StringTable.Text126())
                                    this.AddMeshes(value, -1, SlotKind.Slot2);
                                break;
                            case 2961925722:
                                if (key == global::Resources.StringTable.Text114())
                                    this.LoadModels(content, value, folder, texturePrefix);
                                break;
                            case 4648778:
                                if (key == global::Resources.StringTable.Text123())
                                    IndicatorFour = (value == global::Resources.StringTable.Text140());
                                break;
                            case 506666496:
                                if (key == global::Resources.StringTable.Text134())
                                    this.AddMeshes(value, -1, SlotKind.Slot13);
                                break;
                            case 552795195:
                                if (key == global::Resources.StringTable.Text136())
                                {
                                    // The Slot10 entries from this key get the current counter
                                    // value as their Slot, and the counter advances even if no
                                    // mesh name matched.
                                    this.AddMeshes(value, slot10Index, SlotKind.Slot10);
                                    slot10Index = slot10Index + 1;
                                }
                                break;
                            case 3352617432:
                                if (key == global::Resources.StringTable.Text131())
                                    this.AddMeshes(value, -1, SlotKind.Slot9);
                                break;
                            case 3517779429:
                                if (key == global::Resources.StringTable.Text113())
                                    texturePrefix = value + global::Resources.StringTable.Text138();
                                break;
                            case 2581341142:
                                if (key == global::Resources.StringTable.Text137())
                                    this.AddMeshes(value, -1, SlotKind.Slot16);
                                break;
                            case 2156869004:
                                if (key == global::Resources.StringTable.Text125())
                                    this.AddMeshes(value, -1, SlotKind.Slot3);
                                break;
                            case 869392337:
                                if (key == global::Resources.StringTable.Text130())
                                    this.AddMeshes(value, -1, SlotKind.Slot6);
                                break;
                            case 212249605:
                                if (key == global::Resources.StringTable.Text119())
                                    secondaryOverride = (value == global::Resources.StringTable.Text140());
                                break;
                            case 4152531746:
                                if (key == global::Resources.StringTable.Text135())
                                {
                                    this.AddMeshes(value, slot11Index, SlotKind.Slot11);
                                    slot11Index = slot11Index + 1;
                                }
                                break;
                            case 140328123:
                                if (key == global::Resources.StringTable.Text128())
                                    this.AddMeshes(value, -1, SlotKind.Slot4);
                                break;
                            case 3333528745:
                                if (key == global::Resources.StringTable.Text129())
                                    this.AddMeshes(value, -1, SlotKind.Slot5);
                                break;
                            case 975047342:
                                if (key == global::Resources.StringTable.Text132())
                                    this.AddMeshes(value, -1, SlotKind.Slot8);
                                break;
                            case 2788621347:
                                if (key == global::Resources.StringTable.Text120())
                                    IndicatorOne = (value == global::Resources.StringTable.Text140());
                                break;
                            case 3041476221:
                                if (key == global::Resources.StringTable.Text133())
                                    this.AddMeshes(value, -1, SlotKind.Slot7);
                                break;
                            case 1297216471:
                                if (key == global::Resources.StringTable.Text127())
                                    this.AddMeshes(value, -1, SlotKind.Slot1);
                                break;
                            case 361323147:
                                if (key == global::Resources.StringTable.Text124())
                                    this.AddMeshes(value, -1, SlotKind.Slot0);
                                break;
                            case 2985168923:
                                if (key == global::Resources.StringTable.Text122())
                                    IndicatorThree = (value == global::Resources.StringTable.Text140());
                                break;
                            case 1567923575:
                                if (key == global::Resources.StringTable.Text118())
                                    primaryOverride = (value == global::Resources.StringTable.Text140());
                                break;
                            case 2796527405:
                                if (key == global::Resources.StringTable.Text121())
                                    IndicatorTwo = (value == global::Resources.StringTable.Text140());
                                break;
                        }
                    }
                }
            }
            // Freezes the staging lists into arrays. model_array_ and sret_kola_bone are released
            // because each entry already holds its mesh and its baked bone transform.
            reflektory_array = glows.ToArray();
            model_array = objekty_model.ToArray();
            objekty_model.Clear();
            glows.Clear();
            model_array_ = null;
            sret_kola_bone = null;
        }

        /// <summary>
        /// Parses the line-based stream format. Each line is split on spaces; the first word is the
        /// key and the second is a value cleaned of two tokens. A line with no space has no second
        /// word and throws. The stream starts in renderMode 2, where keys add single-mesh models.
        /// Once the Text143 key appears, the remaining lines are read in renderMode 1, where they
        /// register named entries and load named models. The alternate flag picks mesh index 1
        /// instead of 0 for a few parts.
        /// </summary>
        public Signal2(SimulationContext context, Microsoft.Xna.Framework.Content.ContentManager content, System.IO.StreamReader reader, string folder, bool alternate)
        {
            base_ = context;
            renderMode = 2;
            // Reads until Peek reports the end of the stream.
            while (reader.Peek() > -1)
            {
                string st = reader.ReadLine();
                string[] st2 = st.Split(' ');
                // The closing line is left uncleaned, and it may have no second word.
                if (st.Trim() != global::Resources.StringTable.Text100()) st2[1] = st2[1].Replace(global::Resources.StringTable.Text141(), global::Resources.StringTable.Text48()).Replace(global::Resources.StringTable.Text142(), global::Resources.StringTable.Text48());
                // Switches parsing mode for the rest of the stream. Entries added before this line
                // stay in model_array even though renderMode 1 draws them through named models.
                if (st2[0] == global::Resources.StringTable.Text143())
                {
                    renderMode = 1;
                    this.secondaryOverride = true;
                }
                if (renderMode == 2)
                {
                    // Same hash-then-compare lookup as in the other constructor. Each known key
                    // adds the first mesh of the named model under a fixed SlotKind and mesh
                    // index.
                    switch (global::Hashing.Fnv1aHash.ComputeHash(st2[0]))
                    {
                        case 938154209:
                            if (st2[0] == global::Resources.StringTable.Text144())
                            {
                                this.AddModel(content, SlotKind.Slot5, folder, st2[1], 0);
                            }
                            break;
                        case 2312342104:
                            if (st2[0] == global::Resources.StringTable.Text145())
                            {
                                this.AddModel(content, SlotKind.Slot5, folder, st2[1], 1);
                            }
                            break;
                        case 3309933737:
                            if (st2[0] == global::Resources.StringTable.Text146())
                            {
                                this.AddModel(content, SlotKind.Slot6, folder, st2[1], 0);
                            }
                            break;
                        case 2500971040:
                            if (st2[0] == global::Resources.StringTable.Text147())
                            {
                                this.AddModel(content, SlotKind.Slot6, folder, st2[1], 1);
                            }
                            break;
                        case 783703126:
                            if (st2[0] == global::Resources.StringTable.Text148())
                            {
                                this.AddModel(content, SlotKind.Slot9, folder, st2[1], 1);
                            }
                            break;
                        case 2440793904:
                            if (st2[0] == global::Resources.StringTable.Text150())
                            {
                                this.AddModel(content, SlotKind.Slot1, folder, st2[1], 1);
                            }
                            break;
                        case 2007464569:
                            if (st2[0] == global::Resources.StringTable.Text149())
                            {
                                this.AddModel(content, SlotKind.Slot2, folder, st2[1], 0);
                            }
                            break;
                        case 371350564:
                            if (st2[0] == global::Resources.StringTable.Text151())
                            {
                                this.AddModel(content, SlotKind.Slot7, folder, st2[1], alternate ? 1 : 0);
                            }
                            break;
                        case 603288171:
                            if (st2[0] == global::Resources.StringTable.Text152())
                            {
                                this.AddModel(content, SlotKind.Slot8, folder, st2[1], 0);
                            }
                            break;
                        case 3784184442:
                            if (st2[0] == global::Resources.StringTable.Text153())
                            {
                                this.AddModel(content, SlotKind.Slot4, folder, st2[1], 0);
                            }
                            break;
                        case 2950902471:
                            if (st2[0] == global::Resources.StringTable.Text154())
                            {
                                this.AddModel(content, SlotKind.Slot13, folder, st2[1], 0);
                            }
                            break;
                    }
                    // A failed load for this key is swallowed, so the signal is built without that
                    // part instead of aborting.
                    if (st2[0] == global::Resources.StringTable.Text155())
                    {
                        try
                        {
                            this.AddModel(content, SlotKind.Slot9, folder, st2[1], alternate ? 1 : 0);
                        }
                        catch
                        {
                        }
                    }
                    else if (st2[0] == global::Resources.StringTable.Text156() && st2[1] != global::Resources.StringTable.Text157()) this.AddModel(content, SlotKind.Slot0, folder, st2[1], 0);
                }
                else
                {
                    // The value has the form file/name: names[0] is the model file and names[1] is
                    // its name. A value without '/' throws on names[1].
                    if (st2[0] == global::Resources.StringTable.Text158())
                    {
                        string[] names = st2[1].Split('/');
                        // Known names add a mesh-less entry whose Name is a different string.
                        // DrawParts later builds the dictionary key from that string plus a state
                        // suffix.
                        switch (global::Hashing.Fnv1aHash.ComputeHash(names[1]))
                        {
                            case 528842970:
                                if (names[1] == global::Resources.StringTable.Text174())
                                {
                                    this.AddNamed(SlotKind.Slot11, 0, global::Resources.StringTable.Text191());
                                }
                                break;
                            case 1926506301:
                                if (names[1] == global::Resources.StringTable.Text173())
                                {
                                    this.AddNamed(SlotKind.Slot10, 1, global::Resources.StringTable.Text190());
                                }
                                break;
                            case 4102416691:
                                if (names[1] == global::Resources.StringTable.Text167())
                                {
                                    this.AddNamed(SlotKind.Slot8, 0, global::Resources.StringTable.Text184());
                                }
                                break;
                            case 2428663830:
                                if (names[1] == global::Resources.StringTable.Text170())
                                {
                                    this.AddNamed(SlotKind.Slot9, alternate ? 1 : 0, global::Resources.StringTable.Text187());
                                }
                                break;
                            case 1382602212:
                                if (names[1] == global::Resources.StringTable.Text164())
                                {
                                    this.AddNamed(SlotKind.Slot2, 0, global::Resources.StringTable.Text182());
                                }
                                break;
                            case 1983456993:
                                if (names[1] == global::Resources.StringTable.Text163())
                                {
                                    this.AddNamed(SlotKind.Slot7, alternate ? 1 : 0, global::Resources.StringTable.Text181());
                                }
                                break;
                            case 2107789604:
                                if (names[1] == global::Resources.StringTable.Text169())
                                {
                                    this.AddNamed(SlotKind.Slot1, 1, global::Resources.StringTable.Text186());
                                }
                                break;
                            case 4273835259:
                                if (names[1] == global::Resources.StringTable.Text165())
                                {
                                    this.AddNamed(SlotKind.Slot4, 0, global::Resources.StringTable.Text183());
                                    // This part turns secondaryOverride off again, so when the
                                    // definition contains it, Slot4 is switched through its
                                    // entries and not through secondaryOn.
                                    this.secondaryOverride = false;
                                }
                                break;
                            case 312898704:
                                if (names[1] == global::Resources.StringTable.Text160())
                                {
                                    this.AddNamed(SlotKind.Slot5, 1, global::Resources.StringTable.Text178());
                                }
                                break;
                            case 737872036:
                                if (names[1] == global::Resources.StringTable.Text161())
                                {
                                    this.AddNamed(SlotKind.Slot6, 0, global::Resources.StringTable.Text179());
                                }
                                break;
                            case 3443542231:
                                if (names[1] == global::Resources.StringTable.Text166())
                                {
                                    // This name only enables the primary override. It adds no
                                    // entry, but its model is still loaded into the dictionary
                                    // below.
                                    this.primaryOverride = true;
                                }
                                break;
                            case 938070275:
                                if (names[1] == global::Resources.StringTable.Text175())
                                {
                                    this.AddNamed(SlotKind.Slot11, 1, global::Resources.StringTable.Text192());
                                }
                                break;
                            case 532533619:
                                if (names[1] == global::Resources.StringTable.Text171())
                                {
                                    this.AddNamed(SlotKind.Slot8, 1, global::Resources.StringTable.Text188());
                                }
                                break;
                            case 839382737:
                                if (names[1] == global::Resources.StringTable.Text168())
                                {
                                    this.AddNamed(SlotKind.Slot1, alternate ? 1 : 0, global::Resources.StringTable.Text185());
                                }
                                break;
                            case 1584261744:
                                if (names[1] == global::Resources.StringTable.Text172())
                                {
                                    this.AddNamed(SlotKind.Slot10, 0, global::Resources.StringTable.Text189());
                                }
                                break;
                            case 4151788772:
                                if (names[1] == global::Resources.StringTable.Text162())
                                {
                                    this.AddNamed(SlotKind.Slot6, 1, global::Resources.StringTable.Text180());
                                }
                                break;                
                            case 1618406736:
                                if (names[1] == global::Resources.StringTable.Text159())
                                {
                                    this.AddNamed(SlotKind.Slot5, 0, global::Resources.StringTable.Text177());
                                }
                                break;
                            case 3568824734:
                                if (names[1] == global::Resources.StringTable.Text176())
                                {
                                    this.AddNamed(SlotKind.Slot0, 0, global::Resources.StringTable.Text193());
                                }
                                break;
                        }
                        // Renames the model key and records that the alternate model exists, so
                        // renderMode 1 and DrawGlows look it up under the replacement name.
                        if (names[1] == global::Resources.StringTable.Text194())
                        {
                            names[1] = global::Resources.StringTable.Text195();
                            hasAltModel = true;
                        }
                        if (names[1] == global::Resources.StringTable.Text165())
                            names[1] = global::Resources.StringTable.Text196();
                        // Every line in this branch loads one model. A repeated key after the
                        // renames throws from Dictionary.Add.
                        modely_blikace.Add(names[1], content.Load<Microsoft.Xna.Framework.Graphics.Model>(global::Resources.StringTable.Text139() + folder + global::Resources.StringTable.Text197() + names[0]));
                    }
                }
            }
            // Closes the caller's reader, so it cannot be used after construction.
            reader.Close();
            // No glow entries are created here, so reflektory_array stays null.
            model_array = objekty_model.ToArray();
            objekty_model.Clear();
            model_array_ = null;
            sret_kola_bone = null;
        }

        /// <summary>
        /// Advances the signal once per frame. A change in power switches Slot16 on or off. Because
        /// wasPowered starts false, the first call with power true turns Slot16 on. The aspect
        /// changes only when the countdown crosses zero. At a rate of 10, a timer of 5 runs out
        /// after 0.5 of elapsed in total, for example five calls with elapsed 0.1.
        /// </summary>
        public void Update(float elapsed, bool power)
        {
            this.powered = power;
            if (power != wasPowered)
            {
                if(power)this.SetPartState(SlotKind.Slot16, true);
                else this.SetPartState(SlotKind.Slot16, false);
            }
            // The timer is only decremented while positive, so once it has expired nothing happens
            // until ChangeState sets it again.
            if (StateTimer > 0f)
            {
                StateTimer -= 10f * elapsed;
                if (StateTimer <= 0f)
                {
                    // If the target returned to the current aspect before the countdown ended,
                    // nothing is switched.
                    if (targetState != currentState)
                    {
                        currentState = targetState;
                        if (currentState == 0)
                        {
                            // Aspect 0 switches Slot3, Slot2, Slot1 and Slot8 off and lights Slot0
                            // again if it was requested while forced off.
                            this.SetPartState(SlotKind.Slot3, false);
                            this.SetPartState(SlotKind.Slot2, false);
                            this.SetPartState(SlotKind.Slot1, false);
                            this.SetPartState(SlotKind.Slot8, false);
                            if (this.slot0Requested) this.SetPartState(SlotKind.Slot0, true);
                        }
                        else if (currentState == 1)
                        {
                            // Aspect 1 switches Slot3 and Slot1 on and Slot2 and Slot8 off.
                            this.SetPartState(SlotKind.Slot3, true);
                            this.SetPartState(SlotKind.Slot2, false);
                            this.SetPartState(SlotKind.Slot1, true);
                            this.SetPartState(SlotKind.Slot8, false);
                            if (this.slot0Requested)
                            {
                                // Turning Slot0 off through SetPartState can clear slot0Requested,
                                // so the flag is set again afterwards to keep the request for the
                                // return to aspect 0.
                                this.SetPartState(SlotKind.Slot0, false);
                                this.slot0Requested = true;
                            }
                        }
                        else if (currentState == 2)
                        {
                            // Aspect 2 switches Slot3, Slot2 and Slot1 on and leaves Slot8 as it
                            // was.
                            this.SetPartState(SlotKind.Slot3, true);
                            this.SetPartState(SlotKind.Slot2, true);
                            this.SetPartState(SlotKind.Slot1, true);
                            if (this.slot0Requested)
                            {
                                this.SetPartState(SlotKind.Slot0, false);
                                this.slot0Requested = true;
                            }
                        }
                    }
                }
            }
            // Stored after the checks above, so the next call compares against this frame's value.
            wasPowered = power;            
        }
        /// <summary>
        /// Splits the value on spaces and loads one model per name, caching each model's absolute
        /// bone transforms. For example, "a b" fills index 0 with a and index 1 with b. A second
        /// key of this kind replaces both arrays, so mesh keys always refer to the latest set.
        /// </summary>
        private void LoadModels(Microsoft.Xna.Framework.Content.ContentManager content, string modelNames, string folder, string prefix)
        {
            string[] names = modelNames.Split(' ');
            model_array_ = new Microsoft.Xna.Framework.Graphics.Model[names.Length];
            sret_kola_bone = new Microsoft.Xna.Framework.Matrix[names.Length][];
            for (int i = 0; i < names.Length; i++)
            {
                model_array_[i] = content.Load<Microsoft.Xna.Framework.Graphics.Model>(global::Resources.StringTable.Text139() + folder + global::Resources.StringTable.Text138() + prefix + names[i]);
                sret_kola_bone[i] = new Microsoft.Xna.Framework.Matrix[( model_array_[i]).Bones.Count];
                model_array_[i].CopyAbsoluteBoneTransformsTo(sret_kola_bone[i]);
            }
        }
        /// <summary>
        /// Takes only the first mesh of the model and bakes its parent bone's absolute transform
        /// into the entry. The slot is -1, so SetPartStateByIndex never matches it. meshIndex
        /// selects the caller's bone in the draw methods.
        /// </summary>
        private void AddModel(Microsoft.Xna.Framework.Content.ContentManager content, SlotKind part, string folder, string modelName, int meshIndex)
        {   //otevreni modelu
            Microsoft.Xna.Framework.Graphics.Model model = content.Load<Microsoft.Xna.Framework.Graphics.Model>(global::Resources.StringTable.Text139() + folder + global::Resources.StringTable.Text138() + modelName);
            Microsoft.Xna.Framework.Matrix[] bones = new Microsoft.Xna.Framework.Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);
            objekty_model.Add(new MeshEntry(model.Meshes[0], bones[model.Meshes[0].ParentBone.Index], part, -1, meshIndex));
        }
        /// <summary>
        /// Pairs the i-th name with the i-th loaded model and adds the first mesh in that model
        /// with that name. MeshIndex is set to i. For example, "x y" looks for x in model 0 and y
        /// in model 1, giving MeshIndex 0 and 1. A name with no match adds nothing, and more names
        /// than models throws.
        /// </summary>
        private void AddMeshes(string meshNames, int slot, SlotKind part)
        {
            string[] names = meshNames.Split(' ');
            for (int i = 0; i < names.Length; i++)
            {
                foreach (Microsoft.Xna.Framework.Graphics.ModelMesh mesh in model_array_[i].Meshes)
                {
                    if (mesh.Name == names[i])
                    {
                        objekty_model.Add(new MeshEntry(mesh, sret_kola_bone[i][mesh.ParentBone.Index], part, slot, i));
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Adds an entry without a mesh. Such entries can only be drawn in renderMode 1, where Name
        /// selects a model from modely_blikace.
        /// </summary>
        private void AddNamed(SlotKind part, int meshIndex, string name)
        {
            objekty_model.Add(new MeshEntry(part, meshIndex, name));
        }

        /// <summary>
        /// Returns secondaryOn for Slot4 when the secondary override is set. Otherwise it returns
        /// the IsActive flag of the first entry with the part, or false if there is none.
        /// </summary>
        public bool GetPartState(SlotKind part)
        {
            if (part == SlotKind.Slot4 && this.secondaryOverride) return secondaryOn;
            else
            {
                for (int i = 0; i < model_array.Length;i++) if (model_array[i].Part == part) return model_array[i].IsActive;
                return false;
            }
        }
        /// <summary>
        /// Switches every entry and glow with the given part. Under an override, Slot9 and Slot4
        /// also record the request in primaryOn or secondaryOn, and their entries are still
        /// switched. For Slot0, when IndicatorThree is false or force is set, the request is
        /// remembered and forced off while the aspect is above 0. For example, asking for Slot0 on
        /// at aspect 1 stores the request, leaves the part dark, and lets Update light it on the
        /// return to 0.
        /// </summary>
        public void SetPartState(SlotKind part, bool state, bool force = false)
        {
            if (this.primaryOverride && part == SlotKind.Slot9) primaryOn = state;
            else if (this.secondaryOverride && part == SlotKind.Slot4) secondaryOn = state;
            else if (part == SlotKind.Slot0 && (!this.IndicatorThree || force))
            {
                this.slot0Requested = state;
                if (currentState > 0) state = false;
            }
            // Glows are switched here too, so a glow whose Part matches follows its meshes.
            for (int i = 0; i < model_array.Length; i++) if (model_array[i].Part == part) model_array[i].IsActive = state;
            if (reflektory_array != null)
            {
                for (int i = 0; i < reflektory_array.Length; i++) if (reflektory_array[i].Part == part) reflektory_array[i].IsOn = state;
            }
        }
        /// <summary>
        /// Switches only the entries whose Slot matches the index. Glows are not touched, and
        /// entries added with slot -1 never match a non-negative index.
        /// </summary>
        public void SetPartStateByIndex(SlotKind part, bool state, int slot)
        {
            for (int i = 0; i < model_array.Length; i++) if (model_array[i].Part == part && slot == model_array[i].Slot) model_array[i].IsActive = state;
        }
        /// <summary>
        /// Returns the aspect to 0 immediately and sets every entry and glow to one state.
        /// StateTimer is left as it is; if it is still running, it later expires with target equal
        /// to current and switches nothing. slot0Requested, primaryOn and secondaryOn are also
        /// kept.
        /// </summary>
        public void Reset(bool state)
        {
            currentState = 0;
            targetState = 0;
            for (int i = 0; i < model_array.Length; i++) model_array[i].IsActive = state;
            if (reflektory_array != null)
            {
                for (int i = 0; i < reflektory_array.Length; i++) reflektory_array[i].IsOn = state;
            }
        }

        /// <summary>
        /// Draws the mesh parts using the path chosen by renderMode. In every path the world matrix
        /// is the entry's baked Transform followed by the caller's bone at MeshIndex, so bones must
        /// have more elements than the largest MeshIndex.
        /// </summary>
        public void DrawParts(Microsoft.Xna.Framework.Matrix[] bones, string name, bool lightsOnly)
        {
            if (renderMode == 0)
            {
            for (int ae = 0; ae < model_array.Length; ae++)
            {
                if (lightsOnly && model_array[ae].Part == SlotKind.Slot11 || model_array[ae].Part == SlotKind.Slot10 || model_array[ae].Part == SlotKind.Slot12 || !lightsOnly)
                {
                    // The foreach casts each effect to BasicEffect, so a mesh using any other
                    // effect type throws here.
                    foreach (Microsoft.Xna.Framework.Graphics.BasicEffect effect in model_array[ae].Mesh.Effects)
                    {
                        // A part is drawn lit only while powered and either active or, under the
                        // primary override, a Slot1 part with primaryOn set.
                        if ((model_array[ae].IsActive || this.primaryOverride && model_array[ae].Part == SlotKind.Slot1 && primaryOn) && this.powered)
                        {
                            // Override parts that are on get the third texture; other lit parts
                            // get the normal active texture.
                            if(this.primaryOverride && model_array[ae].Part == SlotKind.Slot1 && primaryOn || this.secondaryOverride && model_array[ae].Part == SlotKind.Slot2 && secondaryOn )effect.Texture = renderTexture_z3;
                            else effect.Texture = renderTexture_z;
                            // Lit parts ignore scene light and fog, so they stay at full
                            // brightness at any distance.
                            effect.LightingEnabled = false;
                            effect.DirectionalLight0.Enabled = false;
                            effect.FogEnabled = false;
                            effect.View = base_.Camera.MaticeView();
                            effect.Projection = base_.Camera.MaticeProjection();
                            effect.World = model_array[ae].Transform * bones[model_array[ae].MeshIndex];
                        }
                        else
                        {
                            // Dark parts use the inactive texture with the scene's fog and
                            // directional light, so they blend in with the rest of the scenery.
                            effect.Texture = renderTexture_z2;
                            effect.FogEnabled = base_.Light.jeMlha;
                            effect.FogColor = base_.Light.mlhaBarva;
                            effect.FogStart = 100f;
                            effect.FogEnd = base_.Light.mlhaKonec;
                            effect.LightingEnabled = true;
                            effect.DirectionalLight0.Enabled = true;
                            effect.DirectionalLight0.Direction = base_.Light.smer;
                            effect.DirectionalLight0.DiffuseColor = base_.Light.difuseV1;
                            effect.AmbientLightColor =  base_.Light.barvaV1;
                            effect.View = base_.Camera.MaticeView();
                            effect.Projection = base_.Camera.MaticeProjection();
                            effect.World = model_array[ae].Transform * bones[model_array[ae].MeshIndex];
                        }
                    }
                    // Draw runs after all effects are set up, so every effect of the mesh shares
                    // the same state choice.
                    model_array[ae].Mesh.Draw();
                }
            }
        }
            else if (renderMode == 1)
            {
                // Each entry draws a named model. The lookup key is Text198, the entry's Name, and
                // a suffix chosen by IsActive; override cases substitute a fixed model. A missing
                // key throws from the dictionary.
                for (int am = 0; am < model_array.Length; am++)
                {
                    // While the secondary override is on, Slot2 uses the alternate model, provided
                    // the definition supplied one.
                    if(model_array[am].Part == SlotKind.Slot2 && this.secondaryOverride && secondaryOn && hasAltModel) this.DrawNamedModel(global::Resources.StringTable.Text195(), bones[model_array[am].MeshIndex], true);
                    else if (model_array[am].Part == SlotKind.Slot1 && this.primaryOverride && primaryOn && model_array[am].Name != global::Resources.StringTable.Text186()) this.DrawNamedModel(global::Resources.StringTable.Text166(), bones[model_array[am].MeshIndex], true);
                    else this.DrawNamedModel(global::Resources.StringTable.Text198() + model_array[am].Name + ( model_array[am].IsActive ? global::Resources.StringTable.Text200() : global::Resources.StringTable.Text199()), bones[model_array[am].MeshIndex], model_array[am].IsActive);
                }
            }
            else if (renderMode == 2)
            {
                // Only active entries are drawn, and their effect lighting and textures are left
                // as loaded; only fog and matrices are set.
                for (int ar = 0; ar < model_array.Length; ar++) if (model_array[ar].IsActive)
                {
                    foreach (Microsoft.Xna.Framework.Graphics.BasicEffect au in model_array[ar].Mesh.Effects)
                    {
                        au.FogEnabled = false;
                        au.View = base_.Camera.MaticeView();
                        au.Projection = base_.Camera.MaticeProjection();
                        au.World = model_array[ar].Transform * bones[model_array[ar].MeshIndex];
                    }
                    model_array[ar].Mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Draws glow sprites for lit glows, sized by camera distance. With NearDistance 100,
        /// FarDistance 500 and the camera 300 away, the factor is (300 - 100) / 400 = 0.5. Beyond
        /// 500 it is 1, and at or below 100 the glow is skipped. If the two distances are equal,
        /// any distance past NearDistance is also past FarDistance, so there is no division by
        /// zero.
        /// </summary>
        public void DrawGlows(Microsoft.Xna.Framework.Matrix[] bones, string name)
         {
            // For one specific name, one of three named models is drawn at bones[0] depending on
            // aspect and secondaryOn, so those models must be in modely_blikace.
            if (name == global::Resources.StringTable.Text201())
            {
                if (currentState > 0 && !secondaryOn) this.DrawNamedModel(global::Resources.StringTable.Text164(), bones[0], true);
                else if (!secondaryOn) this.DrawNamedModel(global::Resources.StringTable.Text202(), bones[0], false);
                if (secondaryOn) this.DrawNamedModel(global::Resources.StringTable.Text194(), bones[0], true);
            }
            if (reflektory_array != null)
            {
                for (int ah = 0; ah < reflektory_array.Length; ah++) if (reflektory_array[ah].IsOn)
                {
                    // The glow's own rotation and offset come first, then the caller's bone at
                    // BoneIndex places it on the signal.
                    reflektor_world = reflektory_array[ah].Transform * bones[reflektory_array[ah].BoneIndex];
                   float scale = Microsoft.Xna.Framework.Vector3.Distance(base_.Camera.PoziceKamery(), reflektor_world.Translation);
                   if (scale > reflektory_array[ah].NearDistance)
                   {
                       if (scale > reflektory_array[ah].FarDistance)scale = 1f;
                       else scale = (scale - reflektory_array[ah].NearDistance) / (reflektory_array[ah].FarDistance - reflektory_array[ah].NearDistance);
                       // Override parts that are on get a larger sprite. In the example above, 0.5
                       // becomes 0.85.
                       if (reflektory_array[ah].Part == SlotKind.Slot1 && this.primaryOverride && primaryOn) scale *= 1.7f;
                       else if (reflektory_array[ah].Part == SlotKind.Slot2 && this.secondaryOverride && secondaryOn) scale *= 1.7f;
                       foreach (Microsoft.Xna.Framework.Graphics.ModelMesh ap in model_reflektor.Meshes)
                       {
                           foreach (Microsoft.Xna.Framework.Graphics.BasicEffect ar in ap.Effects)
                           {
                               // The sprite model is shared by all glows, so its effects are
                               // overwritten for each glow before it is drawn.
                               ar.Texture = model_textura[reflektory_array[ah].TextureIndex];
                               ar.FogEnabled = false;
                               ar.View = base_.Camera.MaticeView();
                               ar.Projection = base_.Camera.MaticeProjection();
                               // The scale is applied before the world transform, so the sprite
                               // grows about its own origin. A GlowScale of 0 makes the sprite
                               // vanish.
                               ar.World = Microsoft.Xna.Framework.Matrix.CreateScale(reflektory_array[ah].GlowScale * scale) * reflektor_world;
                           }
                           ap.Draw();
                       }
                   }
               }
           }
       }

        /// <summary>
        /// Reports whether any entry has the part; glows are not checked.
        /// </summary>
        public bool HasPart(SlotKind part)
        {
            for (int i = 0; i < model_array.Length; i++) if (model_array[i].Part == part) return true;
            return false;
        }
        /// <summary>
        /// Draws a model from the dictionary at a world matrix, recomputing its absolute bone
        /// transforms on every call. When lit is true, fog is turned off and the effects' lighting
        /// settings are left as they are. When it is false, the scene's directional light and fog
        /// are applied. A name not in the dictionary throws.
        /// </summary>
        public void DrawNamedModel(string name, Microsoft.Xna.Framework.Matrix world, bool lit)
        {
            Microsoft.Xna.Framework.Matrix[] ad = new Microsoft.Xna.Framework.Matrix[modely_blikace[name].Bones.Count];
            modely_blikace[name].CopyAbsoluteBoneTransformsTo(ad);
             if (lit)
             {
                 foreach (Microsoft.Xna.Framework.Graphics.ModelMesh ag in modely_blikace[name].Meshes)
                 {
                     foreach (Microsoft.Xna.Framework.Graphics.BasicEffect ai in ag.Effects)
                     {
                         ai.FogEnabled = false;
                         ai.View = base_.Camera.MaticeView();
                         ai.Projection = base_.Camera.MaticeProjection();
                         // Each mesh's own bone transform comes before the caller's world matrix.
                         ai.World = ad[ag.ParentBone.Index] * world;
                     }
                     ag.Draw();
                 }
             }
             else
             {
                 foreach (Microsoft.Xna.Framework.Graphics.ModelMesh ak in modely_blikace[name].Meshes)
                 {
                     foreach (Microsoft.Xna.Framework.Graphics.BasicEffect am in ak.Effects)
                     {
                         am.FogEnabled = base_.Light.jeMlha;
                         am.FogColor = base_.Light.mlhaBarva;
                         am.FogStart = 100f;
                         am.FogEnd = base_.Light.mlhaKonec;
                         am.LightingEnabled = true;
                         am.DirectionalLight0.Enabled = true;
                         am.DirectionalLight0.Direction = base_.Light.smer;
                         am.DirectionalLight0.DiffuseColor = base_.Light.difuseV1;
                         am.AmbientLightColor =  base_.Light.barvaV1;
                         am.View = base_.Camera.MaticeView();
                         am.Projection = base_.Camera.MaticeProjection();
                         am.World = ad[ak.ParentBone.Index] * world;
                     }
                     ak.Draw();
                 }
             }
         }

        /// <summary>
        /// Returns targetState when asked, otherwise the aspect currently shown.
        /// </summary>
        public int GetState(bool target = false)
        {
            if (target) return targetState;
            else return currentState;
        }

        /// <summary>
        /// Steps the target one aspect down or up, clamped to 0 to 2, and chooses the countdown
        /// length. Going from 0 to 1 waits 5 and from 1 to 2 waits 2.5; any other change uses 0.001
        /// unless a countdown is already running. For example, two quick steps up from 0 set the
        /// target to 1 with timer 5 and then to 2 with the timer unchanged, so when it expires the
        /// aspect jumps straight from 0 to 2.
        /// </summary>
        public void ChangeState(bool down)
        {
            targetState = down ? targetState - 1 : targetState + 1;
            targetState = Microsoft.Xna.Framework.MathHelper.Clamp(targetState, 0, 2);
            if (currentState == 0 && targetState == 1) StateTimer = 5f;
            else if (currentState == 1 && targetState == 2) StateTimer  = 2.5f;
            else if (StateTimer <= 0f) StateTimer = 0.001f;
        }

        /// <summary>
        /// Maps a glow's part name to a SlotKind with the hash-then-compare lookup. An unknown
        /// name, or one whose hash matches a case but not its string, falls back to Slot0.
        /// </summary>
        private SlotKind ParsePartKind(string name)
        {
            switch (global::Hashing.Fnv1aHash.ComputeHash(name))
            {
                case 40243917:
                    if (name == global::Resources.StringTable.Text209())
                        return SlotKind.Slot9;
                    break;
                case 1555251707:
                    if (name == global::Resources.StringTable.Text204())
                        return SlotKind.Slot5;
                    break;
                case 2444149557:
                    if (name == global::Resources.StringTable.Text203())
                        return SlotKind.Slot0;
                    break;
                case 1465613579:
                    if (name == global::Resources.StringTable.Text205())
                        return SlotKind.Slot6;
                    break;
                case 3557927236:
                    if (name == global::Resources.StringTable.Text210())
                        return SlotKind.Slot8;
                    break;
                case 3764628899:
                    if (name == global::Resources.StringTable.Text206())
                        return SlotKind.Slot2;
                    break;
                case 3985580857:
                    if (name == global::Resources.StringTable.Text207())
                        return SlotKind.Slot1;
                    break;
                case 3447661417:
                    if (name == global::Resources.StringTable.Text208())
                        return SlotKind.Slot4;
                    break;
            }
            return SlotKind.Slot0;
        }

        /// <summary>
        /// One drawable part. It either holds a mesh with its baked bone transform, used by
        /// renderMode 0 and 2, or only a Name, used by renderMode 1. Slot is -1 unless the entry
        /// came from an indexed mesh key.
        /// </summary>
        private class MeshEntry
        {
            public Microsoft.Xna.Framework.Graphics.ModelMesh Mesh;
            public Microsoft.Xna.Framework.Matrix Transform;
            public SlotKind Part;
            public int Slot;
            public int MeshIndex;
            public string Name;
            public bool IsActive = false;

            /// <summary>
            /// Takes the mesh and the transform baked from its parent bone. IsActive starts false,
            /// so a part stays dark until SetPartState or Reset turns it on.
            /// </summary>
            public MeshEntry(Microsoft.Xna.Framework.Graphics.ModelMesh mesh, Microsoft.Xna.Framework.Matrix transform, SlotKind part, int slot, int meshIndex)
            {
                Part = part;
                Slot = slot;
                MeshIndex = meshIndex;
                Mesh = mesh;
                Transform = transform;
            }
            /// <summary>
            /// An entry without a mesh. Its Mesh stays null, so renderMode 0 or 2 would fail on it.
            /// </summary>
            public MeshEntry(SlotKind part, int meshIndex, string name)
            {
                Part = part;
                Slot = -1;
                MeshIndex = meshIndex;
                Name = name;
            }
        }
        /// <summary>
        /// One glow sprite as read from a glow block. Transform is only computed when the block's
        /// closing line is read; if the block is never closed, it keeps the all-zero default
        /// matrix.
        /// </summary>
        private class GlowEntry
        {
            public int TextureIndex;
            public Microsoft.Xna.Framework.Matrix Transform;
            public SlotKind Part;
            public float Angle;
            public float NearDistance;
            public float FarDistance;
            public float GlowScale;
            public int BoneIndex = 0;
            public bool IsOn = false;
        }
    }
}
