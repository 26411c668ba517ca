/*
 * Builds a track scene from three texts. AddLabel first sorts route lines from trainData into
 * forward and reverse TrackZone definitions and loads the models and textures. It then reads
 * slash-separated mapData records into lane nodes, platforms, render items, station spheres,
 * signals and beacons. Map records refer to nodes by original numeric ids, and indexMap keeps
 * those ids in file order so that later passes can swap each one for an array position through
 * IndexOf. The remaining passes link items to platforms and segments, expand beacon endpoints into
 * node chains, compute curve handles and lengths, resolve route endpoints, move blocker sensors
 * into spheres and start sounds. The constructor must run first, because it supplies the terrain
 * map, road builder and content manager these passes use.
 */
using Scenery;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using JalnoNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Simulation2
{
    partial class EntityQueries
    {
        private GameScreen carModel;
        private GameHost clock;
        private TextRenderer animator;
        private SimulationContext context;
        /// <summary>
        /// Every parsed position is lifted onto the ground by adding GetHeightAt of this terrain to
        /// its Y coordinate.
        /// </summary>
        private TerrainMap heightMap;
        /// <summary>
        /// At the end of map parsing, NodeCount receives the number of records tagged
        /// StringTable.Text341().
        /// </summary>
        private RoadBuilder interpolator;
        /// <summary>
        /// Filled from records tagged StringTable.Zm(). The array is sized by a first-pass count of
        /// map lines starting with 'n'.
        /// </summary>
        private Signal[] junctionNodes;
        /// <summary>
        /// Filled from records tagged StringTable.ZR(). After remapping, each Indices array holds
        /// the whole node chain from the start index to the end index.
        /// </summary>
        private Beacon[] segments;
        /// <summary>
        /// Lane nodes in file order, so position i here matches position i of indexMap. Id holds
        /// the index of the linked node after remapping, and values below 0 are treated as having
        /// no link.
        /// </summary>
        private LaneNode[] heights;
        private ContentManager contentManager;
        private GraphicsDeviceManager graphicsManager;

        /// <summary>
        /// Class of each station sphere, read from field 3 and kept parallel to stationSpheres.
        /// </summary>
        private int[] signalClasses;
        private int lastSecond;
        private KeyboardState previousKeyboard;

        /// <summary>
        /// Reset to an empty array on each AddLabel call.
        /// </summary>
        private KolizeDoprava[] collisionVehicles;
        /// <summary>
        /// blockers gets one radius-40 sphere per type-13 sensor. stationSpheres gets one radius-10
        /// sphere per station record.
        /// </summary>
        private BoundingSphere[] blockers, stationSpheres;
        /// <summary>
        /// Forward routes come first, then reverse routes, each group in the order its lines appear
        /// in trainData.
        /// </summary>
        private TrackZone[] routeDefinitions;

        /// <summary>
        /// AddLabel sets this to a sphere of radius 109 around the origin.
        /// </summary>
        private BoundingSphere worldBounds;

        // Position
        private Vector3 cameraPosition = new Vector3(0.0f), cameraTarget = new Vector3(0.0f), cameraUp = new Vector3(0.0f);
        /// <summary>
        /// AddLabel converts only the X components from original node ids to indices. With the
        /// initial zero, X becomes the index of id 0, or -1 if no node declares that id.
        /// </summary>
        private Vector2 focusStartNode = Vector2.Zero, focusEndNode = Vector2.Zero;

        private BoundingSphere cameraBounds;

        private Matrix rootTransform, viewMatrix, projectionMatrix, overlayMatrix, pendingMatrix = new Matrix();

        private BoundingSphere boundsNear, boundsFar;

        // Instance management
        private Dictionary<String, CachedModel> loadedModels = new Dictionary<String, CachedModel>();
        private Dictionary<int, SoundEffectInstance>
            ambientSounds = new Dictionary<int, SoundEffectInstance>(),
            channel1Sounds = new Dictionary<int, SoundEffectInstance>(),
            ambientSounds2 = new Dictionary<int, SoundEffectInstance>();
        private Dictionary<String, Texture2D> textures = new Dictionary<string, Texture2D>();
        private Dictionary<String, float> fadeByTrain = new Dictionary<String, float>(), gradeLimits = new Dictionary<string, float>(), namedValuesC = new Dictionary<string, float>();

        /// <summary>
        /// Platform records (StringTable.Text391()). StartIndex and Id hold lane node indices once
        /// remapping is done.
        /// </summary>
        private List<ModelInstance2> platforms = new List<ModelInstance2>();
        /// <summary>
        /// Render items from StringTable.Zp() records. Group and Count start as platform
        /// RenderGroup values and are rewritten into positions in the platform list.
        /// </summary>
        private List<RenderItem> controlLinks = new List<RenderItem>();
        private List<EntityRecord> trains = new List<EntityRecord>();
        private List<Zone> zones = new List<Zone>();
        private List<Sign> bogies = new List<Sign>();
        private List<Stop2> boundaryMarkers = new List<Stop2>();
        private List<Pedestrian> overheadWires = new List<Pedestrian>();
        private List<Crossing> animatedMeshes = new List<Crossing>();
        private List<Tree> lights = new List<Tree>();
        private List<Vehicle> vehicles = new List<Vehicle>();
        private List<Timetable> lights2 = new List<Timetable>();
        /// <summary>
        /// Sensors. AddLabel remaps those present before junction processing, appends one per
        /// junction, and removes every type-13 entry into blockers.
        /// </summary>
        private List<Sensor> lanes = new List<Sensor>();
        /// <summary>
        /// Each Anchor arrives with an original node id in X and an offset in Y. AddLabel replaces
        /// it with a world position.
        /// </summary>
        private List<Trigger> crossings = new List<Trigger>();
        private List<Path2> paths = new List<Path2>();
        private List<Billboard> labels = new List<Billboard>();
        private List<Decal> decals = new List<Decal>();
        private List<Marker> decals2 = new List<Marker>();
        /// <summary>
        /// Original node ids in the order the numeric map lines were read. IndexOf on this list
        /// turns an id into a lane node index, or -1 for an unknown id. Entries come from
        /// Convert.ToUInt16, so -1 itself is never found.
        /// </summary>
        private List<int> indexMap = new List<int>();
        private List<KolizeDoprava> collisionList = new List<KolizeDoprava>();
        private List<int> pendingIds = new List<int>(), activeIds = new List<int>();

        // Floats
        private float spawnTimer = 1.0f, deltaTime = 0.0f, maxSpeed = 86.0f;
        private float sweepAngle = 0.0f, brakeForce = 0.0f, rise = 0.0f, offsetX = 0.0f, climbSpeed = 0.0f;

        public float[] channelLevels = new float[2];

        private ushort[] defaultStates = new ushort[3] { 3, 3, 3 };

        public bool isPaused = false;

        /// <summary>
        /// blockedNodeId and endNodeId start as original node ids, and AddLabel replaces them with
        /// their indices. They therefore hold indices only after a map has been loaded.
        /// </summary>
        private Int32 activeAmbient = -1, hornSoundIndex = -1, loopIndex = -1, currentStop = 0, blockedNodeId = 723, lastEventIndex = -1, objectCount = 0, endNodeId = 743, foundIndex = 0;
        private ushort activeStateCode = 0;
        private float cameraZoom = 1.0f, idleTime = 1.0f;

        private bool hasSignalUpdate = false;
        public bool breached = false;

        public ushort phase;

        private bool alarmRaised = false;
        public string statusText = StringTable.Text48();

        /// <summary>
        /// Stores the supplied services and creates the text renderer. AddLabel depends on the
        /// terrain map, road builder and simulation context given here.
        /// </summary>
        public EntityQueries(ContentManager Content, SimulationContext _sizeScript, GraphicsDeviceManager Graphics, GameScreen _dopravnik, GameHost _zaver, TerrainMap _pmk, RoadBuilder _napajeni) 
        { graphicsManager = Graphics; contentManager = Content; context = _sizeScript; heightMap = _pmk; carModel = _dopravnik; clock = _zaver; animator = new TextRenderer(Content, Graphics, false); interpolator = _napajeni;  }

        // Nacitani mapy
        public String AddLabel(out String nodeList, GraphicsDevice device, String mapData, String trainData, String nodeData, ushort mode)
        {
            // Each line of trainData is classified by its first slash-separated field. One
            // StringTable tag marks a forward route, another marks a reverse route, and all other
            // lines are ignored.
            List<String> forwardLines = new List<String>(), reverseLines = new List<String>();
            using (StringReader reader = new StringReader(trainData))
            {
                String line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Split(new char[1] { '/' })[0] == StringTable.mX()) forwardLines.Add(line);
                    else if (line.Split(new char[1] { '/' })[0] == StringTable.oR()) reverseLines.Add(line);
                }
            }
            // Example: 3 forward lines and 2 reverse lines put forward routes at indices 0 to 2
            // and reverse routes at 3 and 4, each built with its direction flag.
            routeDefinitions = new TrackZone[forwardLines.Count + reverseLines.Count];
            int index = 0;
            for (int i = 0; i < forwardLines.Count; i++) routeDefinitions[index++] = new TrackZone(forwardLines[i], true);
            for (int i = 0; i < reverseLines.Count; i++) routeDefinitions[index++] = new TrackZone(reverseLines[i], false);
            collisionVehicles = new KolizeDoprava[0];

            worldBounds = new BoundingSphere(Vector3.Zero, 109.0f);

            List<LaneNode> laneNodes = new List<LaneNode>();
            // The text renderer loads its textures before any map model or texture is loaded.
            animator.LoadTextures();

            // Nacteni modelu
            LoadMap(StringTable.adm(), StringTable.adN());
            // Platform parsing later indexes loadedModels by record names and by StringTable.Zm()
            // plus a level. Every such key must therefore be registered by these LoadMap calls
            // before mapData is parsed.
            LoadMap(StringTable.adn(), StringTable.adO());
            // The host's variant index is inserted into the three texture paths below, between a
            // shared prefix and a suffix that differs per texture.
            ushort variantIndex = clock.VariantIndex;
            LoadMap(StringTable.ado(), StringTable.adP());
            LoadMap(StringTable.adp(), StringTable.adQ());
            LoadMap(StringTable.adq(), StringTable.adR());
            LoadTexture(StringTable.adr(), StringTable.adS());
            LoadTexture(StringTable.ads(), StringTable.adT() + variantIndex + StringTable.ZL());
            LoadTexture(StringTable.adt(), StringTable.adT() + variantIndex + StringTable.Text182());
            LoadTexture(StringTable.adU(), StringTable.adT() + variantIndex + StringTable.Zp());
            LoadTexture(StringTable.adu(), StringTable.adV());
            LoadTexture(StringTable.adv(), StringTable.adW());
            LoadTexture(StringTable.adw(), StringTable.adX());
            LoadTexture(StringTable.adx(), StringTable.adY());
            LoadTexture(StringTable.ady(), StringTable.adZ());
            LoadTexture(StringTable.adz(), StringTable.aEA());
            LoadTexture(StringTable.aEa(), StringTable.aEB());
            LoadTexture(StringTable.aEb(), StringTable.aEC());
            LoadTexture(StringTable.aEc(), StringTable.aED());
            LoadTexture(StringTable.aEd(), StringTable.aEE());
            LoadTexture(StringTable.aEe(), StringTable.aEF());
            LoadTexture(StringTable.aEf(), StringTable.aEG());
            LoadTexture(StringTable.aEg(), StringTable.aEH());
            LoadTexture(StringTable.aEh(), StringTable.aEI());

            // Two different keys are registered from the same model path.
            LoadMap(StringTable.aEi(), StringTable.UF());
            LoadMap(StringTable.HeadSignPinnedModel(), StringTable.UF());

            LoadMap(StringTable.aEJ(), StringTable.GetString491());
            LoadTexture(StringTable.aEj(), StringTable.GetString492());

            LoadTexture(StringTable.aEK(), StringTable.VJ());
            LoadTexture(StringTable.aEk(), StringTable.Vj());
            LoadMap(StringTable.aEL(), StringTable.aEl());
            LoadTexture(StringTable.aEM(), StringTable.aEm());

            LoadTexture(StringTable.aEN(), StringTable.aEn());
            LoadTexture(StringTable.aEO(), StringTable.aEo());

            LoadTexture(StringTable.aEP(), StringTable.aEp());
            LoadTexture(StringTable.aEQ(), StringTable.aEq());
            LoadTexture(StringTable.aER(), StringTable.aEr());
            LoadTexture(StringTable.aES(), StringTable.aEs());
            // States 4 to 9 reuse the aES texture path: trailing '3' characters are trimmed and
            // the state number is appended. Each texture is registered under
            // StringTable.CentralModel() followed by the same number.
            for (int state = 4; state < 10; state++)
                LoadTexture(StringTable.CentralModel() + state, StringTable.aEs().TrimEnd('3') + state);
            LoadTexture(StringTable.aET(), StringTable.aEt());
            LoadTexture(StringTable.aEU(), StringTable.aEu());
            LoadTexture(StringTable.aEV(), StringTable.aEv());

            LoadMap(StringTable.GetString563(), StringTable.aEW());

            LoadMap(StringTable.MF(), StringTable.aEw());
            LoadMap(StringTable.Mf(), StringTable.aEX());
            LoadMap(StringTable.MG(), StringTable.aEx());
            LoadMap(StringTable.Mg(), StringTable.aEY());
            LoadMap(StringTable.MH(), StringTable.aEy());
            LoadMap(StringTable.Mh(), StringTable.aEZ());
            LoadMap(StringTable.MI(), StringTable.aEz());
            LoadMap(StringTable.Mi(), StringTable.aeA());
            LoadMap(StringTable.MJ(), StringTable.aea());
            LoadMap(StringTable.Mj(), StringTable.aeB());
            LoadMap(StringTable.aeb(), StringTable.aeC());
            LoadMap(StringTable.aec(), StringTable.aeD());
            LoadMap(StringTable.aed(), StringTable.aeE());
            LoadMap(StringTable.aee(), StringTable.aeF());

            // Start nacitani mapy
            String[] ALL = mapData.Split(new char[1] { '\n', });
            // _cisloVyhyb later counts type-13 sensors to size blockers. _cisloHradel counts
            // StringTable.Text341() records.
            ushort _cisloVyhyb = 0, _cisloHradel = 0;
            // The first pass only counts lines by their first character, to size the arrays. The
            // second pass writes through its own counters, so each line starting with 'k', 'n' or
            // 'u' must be exactly one station, signal or beacon record. More records than counted
            // would index past the array end.
            int OBSAH_KLICU = 0, OBSAH_NAVESTIDLO = 0, OBSAH_USEK = 0;
            for (int i = 0; i < ALL.Length; i++)
                if (ALL[i] != StringTable.Text48())
                    switch (ALL[i][0])
                    {
                        // Klice
                        case 'k':
                            OBSAH_KLICU++;
                            break;
                        // Navestidla
                        case 'n':
                            OBSAH_NAVESTIDLO++;
                            break;
                        // Usek
                        case 'u':
                            OBSAH_USEK += 1;
                            break;
                        default:
                            break;
                    }
            junctionNodes = new Signal[OBSAH_NAVESTIDLO];
            stationSpheres = new BoundingSphere[OBSAH_KLICU];
            segments = new Beacon[OBSAH_USEK];
            signalClasses = new int[OBSAH_KLICU];
            // The counters are reset so they serve as write positions during the second pass.
            OBSAH_KLICU = 0;
            OBSAH_NAVESTIDLO = 0;
            OBSAH_USEK = 0;
            // The second pass dispatches on the whole first field rather than its first character.
            foreach (String _line in ALL)
            {
                if (_line != StringTable.Text48())
                {
                    String[] parsedLine = _line.Split('/');
                    // A line whose first character is a digit is a lane node. Its first field is
                    // the original id and goes into indexMap, so the node's index and its indexMap
                    // position stay equal.
                    if (Char.IsNumber(parsedLine[0][0]))
                    {
                        LaneNode _navestidlo = new LaneNode();
                        indexMap.Add(Convert.ToUInt16(parsedLine[0]));
                        _navestidlo.Id = Convert.ToInt16(parsedLine[1]);
                        _navestidlo.Position.X = Convert.ToSingle(parsedLine[2]);
                        _navestidlo.Position.Y = Convert.ToSingle(parsedLine[3]);
                        _navestidlo.Position.Z = Convert.ToSingle(parsedLine[4]);
                        _navestidlo.Control.X = Convert.ToSingle(parsedLine[5]);
                        _navestidlo.Control.Y = Convert.ToSingle(parsedLine[6]);
                        _navestidlo.Control.Z = Convert.ToSingle(parsedLine[7]);
                        _navestidlo.Priority = Convert.ToUInt16(parsedLine[8]);
                        // FromId defaults to MapSignalAspect of the priority. ToId defaults to 0
                        // when Control.Z is non-zero and to -1 otherwise. Optional fields 9 to 11
                        // override IsOpen, FromId (unless the field equals StringTable.Text249())
                        // and ToId.
                        _navestidlo.FromId = MapSignalAspect(_navestidlo.Priority);
                        _navestidlo.ToId = _navestidlo.Control.Z != 0.0f ? (short)0 : (short)-1;
                        _navestidlo.IsOpen = false;
                        if (parsedLine.Length > 9)
                            _navestidlo.IsOpen = (parsedLine[9] == StringTable.Text94()) ? true : false;
                        if (parsedLine.Length > 10)
                            if (parsedLine[10] != StringTable.Text249())
                                _navestidlo.FromId = Convert.ToInt16(parsedLine[10]);
                        if (parsedLine.Length > 11)
                            _navestidlo.ToId = Convert.ToInt16(parsedLine[11]);
                        laneNodes.Add(_navestidlo);
                    }
                    else if (parsedLine[0] == StringTable.Text391())
                    {
                        // A platform record has at least 18 fields, and a 19th gives Level. Fields
                        // 4 to 6 are the position, 7 to 9 the rotation in degrees, 10 to 12 flags,
                        // 13 to 16 an optional second placement, and 17 the RenderGroup.
                        ModelInstance2 _usek = new ModelInstance2();
                        _usek.RenderGroup = Convert.ToUInt16(parsedLine[17]);
                        _usek.StartIndex = Convert.ToUInt16(parsedLine[1]);
                        _usek.Id = Convert.ToUInt16(parsedLine[2]);
                        _usek.Level = 0;

                        if (parsedLine.Length == 19)
                            _usek.Level = Convert.ToInt16(parsedLine[18]);

                        _usek.IsVisible = false;
                        _usek.PrimitiveCount = -2;
                        _usek.LodIndex = 0;
                        _usek.Name = parsedLine[3];
                        _usek.Scale = 0.0f;
                        Vector3 _vectorB, _vectorP;
                        _vectorP.X = Convert.ToSingle(parsedLine[4]);
                        _vectorP.Y = Convert.ToSingle(parsedLine[5]);
                        _vectorP.Z = Convert.ToSingle(parsedLine[6]);
                        _vectorB.X = Convert.ToSingle(parsedLine[7]);
                        _vectorB.Y = Convert.ToSingle(parsedLine[8]);
                        _vectorB.Z = Convert.ToSingle(parsedLine[9]);
                        // Fields 10 to 12 are compared with StringTable.Text404(). A match sets
                        // Parent On but turns IsEnabled and IsVisible off.
                        _usek.Parent = (parsedLine[10] == StringTable.Text404() ? ToggleState.On : ToggleState.Off);
                        _usek.IsEnabled = parsedLine[11] == StringTable.Text404() ? false : true;
                        _usek.IsVisible = parsedLine[12] == StringTable.Text404() ? false : true;
                        // After this line, Y includes the terrain height. The shadow test below
                        // uses the lifted value, so only platforms above -30 cast shadows.
                        _vectorP.Y += heightMap.GetHeightAt(_vectorP, true);
                        _usek.ViewMatrix = GeometryUtil.RotationXDegrees(_vectorB.X) * GeometryUtil.RotationYDegrees(_vectorB.Y) * Matrix.CreateTranslation(_vectorP);
                        if (_vectorP.Y > -30.0f) _usek.CastsShadow = true;
                        else _usek.CastsShadow = false;
                        // Names in this group get IsDirty and a positive Scale. All other names
                        // get a negative Scale. Scale stays 0 for invisible platforms and later
                        // becomes the Y rotation of LocalMatrix in degrees: a visible Mh gives 1
                        // degree, and a visible name outside both checks gives -1.6.
                        if ((_usek.Name == StringTable.GetString563()) || (_usek.Name == StringTable.MF()) || (_usek.Name == StringTable.Mh() || (_usek.Name == StringTable.Mi())) || (_usek.Name == StringTable.MI()))
                        {
                            _usek.IsDirty = true;
                            if (_usek.IsVisible) _usek.Scale = (_usek.Name == StringTable.Mh() || _usek.Name == StringTable.Mi()) ? 1.0f : 1.6f;
                        }
                        else
                        {
                            _usek.IsDirty = false;
                            if (_usek.IsVisible) _usek.Scale = (_usek.Name == StringTable.Mh() || _usek.Name == StringTable.MI()) ? -1.0f : -1.6f;
                        }
                        // A second placement is built only when Parent is On or Level is non-zero,
                        // and only if its X and Z fields differ from StringTable.Text404(). Its
                        // bounds use the model keyed by StringTable.Zm() plus Level; for example,
                        // level 2 looks up that prefix followed by "2".
                        if (_usek.Parent == ToggleState.Off && _usek.Level == 0) _usek.IsCulled = false;
                        else
                        {
                            if (parsedLine[13] != StringTable.Text404() && parsedLine[15] != StringTable.Text404())
                            {
                                _vectorP = new Vector3(Convert.ToSingle(parsedLine[13]), Convert.ToInt32(parsedLine[14]), Convert.ToSingle(parsedLine[15]));
                                _vectorP.Y += heightMap.GetHeightAt(_vectorP, true);
                                _usek.WorldMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(Convert.ToSingle(parsedLine[16])));
                                _usek.WorldMatrix *= Matrix.CreateTranslation(_vectorP);
                                _usek.IsCulled = true;
                                _usek.WorldBounds = Mesh3D.VytvoritBoundingSphere(loadedModels[StringTable.Zm() + _usek.Level].Model, _usek.WorldMatrix);
                            }
                            else _usek.IsCulled = false;
                        }
                        _usek.LocalMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(_usek.Scale));
                        // The Dictionary indexer throws KeyNotFoundException if the platform name
                        // was not loaded by LoadMap earlier.
                        _usek.LocalBounds = Mesh3D.VytvoritBoundingSphere(loadedModels[_usek.Name].Model, _usek.ViewMatrix);
                        // These stay -1 unless lane tracing later in AddLabel assigns them.
                        _usek.MaterialIndex = -1;
                        _usek.TextureIndex = -1;
                        platforms.Add(_usek);
                    }
                    else if (parsedLine[0] == StringTable.Zp())
                    {
                        // A render item record has 13 fixed fields, and every further field adds
                        // one part, so MAX is the part count. For example, 16 fields give 3 parts.
                        RenderItem _pom = new RenderItem();
                        Vector3 _vectorP;

                        int MAX = parsedLine.Length - 13;

                        _pom.Scale = 0.0f;
                        _pom.Count = -1;

                        _pom.Enabled = _pom.Locked = false;

                        _pom.Kind = Convert.ToInt16(parsedLine[1]);
                        _pom.Visible = parsedLine[2] == StringTable.Text94() ? true : false;
                        _pom.Group = Convert.ToInt16(parsedLine[3]);
                        _pom.Tier = Convert.ToInt16(parsedLine[5]);
                        _pom.Variant = Convert.ToInt16(parsedLine[6]);

                        _pom.Names = parsedLine[8].Split(new char[1] { '_' });

                        _pom.Slot = Convert.ToInt16(parsedLine[7]);
                        _pom.Transforms = new Matrix[MAX];
                        _pom.PartBounds = new BoundingSphere[MAX];
                        _pom.Alternates = new int[MAX];
                        _pom.Notes = new String[MAX];
                        _pom.Links = new int[MAX];
                        _pom.Tags = new int[MAX];
                        _pom.MeshBounds = new BoundingSphere[MAX];
                        _pom.AbsoluteTransforms = new Matrix[MAX];

                        // Single-part form: field 4 equals StringTable.Text249() and there is
                        // exactly one trailing field. Fields 9 to 13 give the alternate, position
                        // and rotation, and both transforms are built from the same values.
                        if ((parsedLine[4] == StringTable.Text249() && MAX == 1))
                        {
                            _pom.Level = 1;
                            _pom.Notes[0] = StringTable.adu();
                            _pom.Alternates[0] = Convert.ToInt16(parsedLine[9]);
                            _vectorP = GeometryUtil.ParseVector3Scaled(parsedLine[10], parsedLine[11], parsedLine[12], false);
                            _vectorP.Y += heightMap.GetHeightAt(_vectorP, true);
                            _pom.Transforms[0] = GeometryUtil.RotationYFromString(parsedLine[13]) * Matrix.CreateTranslation(_vectorP);
                            _pom.PartBounds[0] = new BoundingSphere(_vectorP, 40.0f);
                            _pom.AbsoluteTransforms[0] = GeometryUtil.RotationYFromString(parsedLine[13]) * Matrix.CreateTranslation(_vectorP);
                            _pom.MeshBounds[0] = new BoundingSphere(_vectorP, 40.0f);
                            _pom.Tags[0] = -1;
                        }
                        else
                        {
                            // Multi-part form: field 4 is a platform RenderGroup that is later
                            // replaced by a platform index, and fields 9 to 12 place the root.
                            // Each trailing field is an underscore-separated part: index,
                            // alternate, one placement in subfields 2 to 5, and another in 6 to 9.
                            _pom.Level = 0;
                            _pom.Count = Convert.ToInt16(parsedLine[4]);
                            _pom.Indices = new int[MAX];
                            _pom.Labels = new string[MAX];
                            _pom.Title = StringTable.adu();
                            for (int i = 0; i < MAX; i++)
                            {
                                _pom.Notes[i] = StringTable.adu();
                                _pom.Labels[i] = StringTable.adu();
                                _pom.Links[i] = -2;
                                _pom.Tags[i] = -1;
                            }
                            _vectorP = GeometryUtil.ParseVector3Scaled(parsedLine[9], parsedLine[10], parsedLine[11], false);
                            _vectorP.Y += heightMap.GetHeightAt(_vectorP, true);
                            _pom.Root = GeometryUtil.RotationYFromString(parsedLine[12]) * Matrix.CreateTranslation(_vectorP);
                            _pom.Bounds = new BoundingSphere(_vectorP, 40.0f);

                            // Each part gets two placements. Both are lifted onto the terrain and
                            // wrapped in radius-40 spheres.
                            for (int i = 0; i < (parsedLine.Length - 13); i++)
                            {
                                String[] partFields = parsedLine[i + 13].Split(new char[1] { '_' });
                                _pom.Indices[i] = Convert.ToInt16(partFields[0]);
                                _pom.Alternates[i] = Convert.ToInt16(partFields[1]);
                                _vectorP = GeometryUtil.ParseVector3Scaled(partFields[2], partFields[3], partFields[4], false);
                                _vectorP.Y += heightMap.GetHeightAt(_vectorP, true);
                                _pom.AbsoluteTransforms[i] = GeometryUtil.RotationYFromString(partFields[5]) * Matrix.CreateTranslation(_vectorP);
                                _pom.MeshBounds[i] = new BoundingSphere(_vectorP, 40.0f);

                                _vectorP = GeometryUtil.ParseVector3Scaled(partFields[6], partFields[7], partFields[8], false);
                                _vectorP.Y += heightMap.GetHeightAt(_vectorP, true);
                                _pom.Transforms[i] = GeometryUtil.RotationYFromString(partFields[9]) * Matrix.CreateTranslation(_vectorP);
                                _pom.PartBounds[i] = new BoundingSphere(_vectorP, 40.0f);
                            }
                        }
                        controlLinks.Add(_pom);
                    }
                    else if (parsedLine[0] == StringTable.mQ()) LoadTrackRecord(parsedLine);
                    else if (parsedLine[0] == StringTable.Text392())
                    {
                        // Station record: x and z are integers from fields 1 and 2. The height
                        // comes from field 4 when the line has exactly 5 fields and is 8
                        // otherwise, and the terrain height is added on top. For example, a field
                        // 4 of 3 on ground at 12 gives a centre Y of 15.
                        float _floatVar = (parsedLine.Length == 5) ? Convert.ToSingle(parsedLine[4]) : 8.0f;
                        stationSpheres[OBSAH_KLICU] = new BoundingSphere(new Vector3(Convert.ToInt32(parsedLine[1]), _floatVar, Convert.ToInt32(parsedLine[2])), 10.0f);
                        stationSpheres[OBSAH_KLICU].Center.Y += heightMap.GetHeightAt(stationSpheres[OBSAH_KLICU].Center, true);
                        signalClasses[OBSAH_KLICU] = Convert.ToInt16(parsedLine[3]);
                        OBSAH_KLICU++;
                    }
                    else if (parsedLine[0] == StringTable.Zm()) junctionNodes[OBSAH_NAVESTIDLO++] = new Signal(context, heightMap, parsedLine);
                    else if (parsedLine[0] == StringTable.ZR())
                    {
                        // Beacon record: fields 2 and 3 are the original ids of the start and end
                        // nodes, which are expanded into the full node chain after remapping.
                        segments[OBSAH_USEK] = new Beacon();
                        segments[OBSAH_USEK].Kind = Convert.ToInt16(parsedLine[1]);
                        segments[OBSAH_USEK].Level = Convert.ToInt16(parsedLine[4]);
                        segments[OBSAH_USEK].Indices = new int[2] { Convert.ToInt16(parsedLine[2]), Convert.ToInt16(parsedLine[3]) };
                        segments[OBSAH_USEK].Count = -2;
                        segments[OBSAH_USEK].Locked = false;
                        segments[OBSAH_USEK].Hidden = true;
                        segments[OBSAH_USEK].Priority = Convert.ToInt16(parsedLine[5]);
                        OBSAH_USEK++;
                    }
                    else if (parsedLine[0] == StringTable.Text341()) _cisloHradel++;
                }
            }

            // The node array keeps indexMap order, and all the remapping below depends on that.
            heights = laneNodes.ToArray();

            interpolator.NodeCount = _cisloHradel;

            // From here on, each stored original id is replaced by its position in indexMap. An id
            // that no numeric line declared becomes -1.
            focusStartNode.X = indexMap.IndexOf((int)focusStartNode.X);
            focusEndNode.X = indexMap.IndexOf((int)focusEndNode.X);
            endNodeId = indexMap.IndexOf(endNodeId);
            blockedNodeId = indexMap.IndexOf(blockedNodeId);

            // In mode 2, nodeData is a '.'-separated list of id and value pairs. Each pair is
            // rebuilt as the remapped index, StringTable.NZ() and the value, then appended with
            // JoinWithSeparator.
            if (mode == 2)
            {
                String[] _bull = nodeData.Split(new char[1] { '.' });
                nodeData = StringTable.Text48();
                for (ushort i = 0; i < _bull.Length; i += 2)
                    nodeData = GeometryUtil.JoinWithSeparator(nodeData, indexMap.IndexOf(Convert.ToInt16(_bull[i])) + StringTable.NZ() + _bull[i + 1], StringTable.NZ());
            }
            // In all other modes, nodeData is handed back unchanged.
            nodeList = nodeData;

            for (int i = 0; i < heights.Length; i++)
            {
                // Ids of -2 or lower are left as they are. Any other value is looked up, so an
                // unknown id, or -1, ends up as -1.
                if (heights[i].Id > -2) heights[i].Id = indexMap.IndexOf(heights[i].Id);
            }
            for (int i = 0; i < platforms.Count; i++)
            {
                platforms[i].StartIndex = indexMap.IndexOf(platforms[i].StartIndex);
                platforms[i].Id = indexMap.IndexOf(platforms[i].Id);
            }
            // Only sensors already in the list at this point are remapped. The junction sensors
            // added below are built from KindA values that have already been converted.
            for (int i = 0; i < lanes.Count; i++)
            {
                Sensor _navestidlo = lanes[i];
                _navestidlo.Category = indexMap.IndexOf(_navestidlo.Category);
                if (_navestidlo.Type == 10) _navestidlo.Layer = indexMap.IndexOf(_navestidlo.Layer);
                else if (_navestidlo.Type == 11)
                    for (int optionIndex = 0; optionIndex < _navestidlo.Options.Length; optionIndex++)
                        _navestidlo.Options[optionIndex] = indexMap.IndexOf(_navestidlo.Options[optionIndex]);
                else if (_navestidlo.Type == 13) _cisloVyhyb++;
                lanes[i] = _navestidlo;
            }
            // Group and Count arrive as platform RenderGroup values and are replaced by the
            // position of the matching platform, with Center taking that platform's translation.
            // When several platforms match, the last one wins; a value with no match stays as
            // read.
            for (int i = 0; i < controlLinks.Count; i++)
            {
                for (int alternateIndex = 0; alternateIndex < controlLinks[i].Alternates.Length; alternateIndex++) controlLinks[i].Alternates[alternateIndex] = indexMap.IndexOf(controlLinks[i].Alternates[alternateIndex]);
                var _puvodniSkupina = controlLinks[i].Group;
                var _puvodniPocet = controlLinks[i].Count;
                for (int platformIndex = 0; platformIndex < platforms.Count; platformIndex++)
                {
                    if (platforms[platformIndex].RenderGroup == _puvodniSkupina)
                    {
                        controlLinks[i].Group = platformIndex;
                        controlLinks[i].Center = platforms[platformIndex].ViewMatrix.Translation;
                    }
                    else if (platforms[platformIndex].RenderGroup == _puvodniPocet) controlLinks[i].Count = platformIndex;
                }
            }
            int VYSTUP = 0;

            List<int> _hradlaList = new List<int>();
            // Each segment's two end ids become indices. GetNextNode is then followed from the
            // start until the end index comes up, collecting every node on the way. For example,
            // start 5 with a chain of 6, 7, 8 and end 8 yields {5, 6, 7, 8}. The loop only ends if
            // the chain reaches the end node.
            for (int i = 0; i < segments.Length; i++)
            {
                _hradlaList.Clear();
                segments[i].Indices[0] = indexMap.IndexOf(segments[i].Indices[0]);
                segments[i].Indices[1] = indexMap.IndexOf(segments[i].Indices[1]);
                VYSTUP = segments[i].Indices[0];
                while (VYSTUP != segments[i].Indices[1])
                {
                    _hradlaList.Add(VYSTUP);
                    VYSTUP = GetNextNode(VYSTUP);
                }
                // Kind 2 segments also take the nodes with original ids 1899, 1900 and 1901,
                // placed just before the end node.
                if (segments[i].Kind == 2)
                {
                    _hradlaList.Add(indexMap.IndexOf(1899));
                    _hradlaList.Add(indexMap.IndexOf(1900));
                    _hradlaList.Add(indexMap.IndexOf(1901));
                }
                _hradlaList.Add(segments[i].Indices[1]);
                segments[i].Indices = _hradlaList.ToArray();
            }
            // Group and Variant arrive as segment Kind values and become the index of the matching
            // segment, with the last match winning. Each junction also appends a sensor built from
            // 1, 2, its KindA node and 0.97 when State is 0 or 0.4 otherwise, carrying the
            // junction index.
            for (int i = 0; i < junctionNodes.Length; i++)
            {
                junctionNodes[i].KindA = indexMap.IndexOf(junctionNodes[i].KindA);
                junctionNodes[i].KindB = indexMap.IndexOf(junctionNodes[i].KindB);
                var _puvodniSkupina = junctionNodes[i].Group;
                var _puvodniVarianta = junctionNodes[i].Variant;
                for (int segmentIndex = 0; segmentIndex < segments.Length; segmentIndex++)
                {
                    if (segments[segmentIndex].Kind == _puvodniSkupina)
                        junctionNodes[i].Group = segmentIndex;
                    else if (segments[segmentIndex].Kind == _puvodniVarianta)
                        junctionNodes[i].Variant = segmentIndex;
                }
                lanes.Add(new Sensor(1, 2, junctionNodes[i].KindA, (junctionNodes[i].State == 0 ? 0.97f : 0.4f), StringTable.Text48(), i));
            }
            // The record lines are built from node positions before terrain height is added in the
            // next loop, so they carry the raw map heights.
            StringBuilder _sb = new StringBuilder();
            int CISLO_UZLU = 69;
            for (int i = 0; i < heights.Length; i++)
            {
                // Only linked nodes with a positive priority contribute. StringTable.Text343() is
                // appended for each of them, because StringBuilder.ToString never returns null,
                // even when MapIndexToCode gives -1 and no record line follows.
                if (heights[i].Id > -1 && heights[i].Priority > 0)
                {
                    CISLO_UZLU = MapIndexToCode(heights[i].Priority);
                    if (_sb.ToString() != null) _sb.Append(StringTable.Text343());
                    if (CISLO_UZLU > -1) _sb.Append(BuildRecordLine(CISLO_UZLU, heights[i].Position, heights[i].Control, heights[heights[i].Id].Position, heights[heights[i].Id].Control));
                }
            }
            // Each node is lifted onto the terrain here. The curve handles below are computed from
            // these lifted positions.
            for (int i = 0; i < heights.Length; i++)
            {
                LaneNode _vyh = heights[i];
                _vyh.Position.Y += heightMap.GetHeightAt(_vyh.Position, true);
                heights[i] = _vyh;
            }
            // For each linked node, the handle length is the chord to the linked node divided by
            // 2.93. Direction extends from this node along its Control.Y heading, and Start
            // extends back from the linked node along its heading minus 180. For example, nodes
            // 58.6 apart get handles 20 long.
            for (int i = 0; i < heights.Length; i++)
            {
                LaneNode _vyhybka = heights[i];
                if (_vyhybka.Id > -1)
                {
                    LaneNode _vyhybka2 = heights[_vyhybka.Id];
                    float _floatVar = Vector3.Distance(_vyhybka2.Position, _vyhybka.Position) / 2.93f;
                    _vyhybka.Direction = OffsetByHeading(_vyhybka.Position, _vyhybka.Control.Y, _floatVar);
                    _vyhybka.Start = OffsetByHeading(_vyhybka2.Position, _vyhybka2.Control.Y - 180.0f, _floatVar);
                    // When both nodes share Control.X, each handle moves toward the other end's
                    // height by the height difference divided by 2.93. Otherwise each handle's Y
                    // shifts by its own node's Control.X times the handle length over 100; for
                    // example, Control.X 2 with a handle of 20 raises Direction by 0.4.
                    if (_vyhybka.Control.X == _vyhybka2.Control.X)
                    {
                        _vyhybka.Direction.Y -= (_vyhybka.Position.Y - _vyhybka2.Position.Y) / 2.93f;
                        _vyhybka.Start.Y += (_vyhybka.Position.Y - _vyhybka2.Position.Y) / 2.93f;
                    }
                    else
                    {
                        _vyhybka.Direction.Y += _vyhybka.Control.X * (_floatVar / 100.0f);
                        _vyhybka.Start.Y -= _vyhybka2.Control.X * (_floatVar / 100.0f);
                    }
                    _vyhybka.End = _vyhybka2.Position;
                    _floatVar = Vector3.Distance(_vyhybka2.Position, _vyhybka.Position);
                    // The straight chord is used as the length only when heading and Control.X
                    // both match. Otherwise MeasureCurveLength runs over the node, both handles
                    // and the linked node.
                    if (_vyhybka.Control.Y == _vyhybka2.Control.Y && _vyhybka.Control.X == _vyhybka2.Control.X) _vyhybka.Length = _floatVar;
                    else _vyhybka.Length = MeasureCurveLength(_vyhybka.Position, _vyhybka.Direction, _vyhybka.Start, _vyhybka2.Position);
                    _vyhybka.Speed = MeasureSpanMeters(_vyhybka.Position, _vyhybka.Control.Y, _vyhybka2.Position, _vyhybka2.Control.Y);
                    heights[i] = _vyhybka;
                }
            }
            // Platforms whose StartIndex and Id differ trace a lane from StartIndex; those with
            // Parent On also trace from Id. TraceLane's result and out distance are stored as
            // MaterialIndex and MinDistance, or as TextureIndex and MaxDistance.
            for (int i = 0; i < platforms.Count; i++)
            {
                if (platforms[i].StartIndex != platforms[i].Id)
                {
                    platforms[i].MaterialIndex = TraceLane(out float _f, platforms[i].StartIndex, -1);
                    platforms[i].MinDistance = _f;
                    if (platforms[i].Parent == ToggleState.On)
                    {
                        platforms[i].TextureIndex = TraceLane(out _f, platforms[i].Id, -1);
                        platforms[i].MaxDistance = _f;
                    }
                }
            }
            // Waypoints are remapped first. The first two and last two then give PointA to PointD
            // at offset 0 before BuildZones runs, so each route needs at least two waypoints.
            for (int i = 0; i < routeDefinitions.Length; i++)
            {
                for (int waypointIndex = 0; waypointIndex < routeDefinitions[i].Waypoints.Length; waypointIndex++) routeDefinitions[i].Waypoints[waypointIndex] = indexMap.IndexOf(routeDefinitions[i].Waypoints[waypointIndex]);
                routeDefinitions[i].PointA = GetNodePosition(routeDefinitions[i].Waypoints[0], 0.0f);
                routeDefinitions[i].PointB = GetNodePosition(routeDefinitions[i].Waypoints[1], 0.0f);
                routeDefinitions[i].PointC = GetNodePosition(routeDefinitions[i].Waypoints[routeDefinitions[i].Waypoints.Length - 2], 0.0f);
                routeDefinitions[i].PointD = GetNodePosition(routeDefinitions[i].Waypoints[routeDefinitions[i].Waypoints.Length - 1], 0.0f);
                routeDefinitions[i].BuildZones();
            }

            // Type-13 sensors counted during remapping become radius-40 blocker spheres at their
            // node and Threshold offset, and are removed from lanes. Walking backwards keeps
            // RemoveAt from shifting entries not yet visited, and it fills blockers in reverse
            // list order.
            blockers = new BoundingSphere[(int)_cisloVyhyb];
            _cisloVyhyb = 0;
            for (int i = lanes.Count - 1; i >= 0; i--)
            {
                Sensor _navestidlo = lanes[i];
                if (_navestidlo.Type == 13)
                {
                    blockers[(int)_cisloVyhyb] = new BoundingSphere(GetNodePosition(_navestidlo.Category, _navestidlo.Threshold), 40.0f);
                    _cisloVyhyb++;
                    lanes.RemoveAt(i);
                }
            }

            // Mode 2 starts thirteen extra sounds in three groups selected by the third argument.
            // Group 0 passes 0.13 as the last argument, and groups 1 and 2 pass 0.0.
            if (mode == 2)
            {
                PlaySound(0, StringTable.aef(), (ushort)0, 0.13f);
                PlaySound(1, StringTable.aeG(), (ushort)0, 0.13f);
                PlaySound(2, StringTable.aeg(), (ushort)0, 0.13f);
                PlaySound(3, StringTable.aeH(), (ushort)0, 0.13f);
                PlaySound(4, StringTable.aeh(), (ushort)0, 0.13f);
                PlaySound(0, StringTable.aeI(), (ushort)1, 0.0f);
                PlaySound(1, StringTable.aei(), (ushort)1, 0.0f);
                PlaySound(2, StringTable.aeJ(), (ushort)1, 0.0f);
                PlaySound(3, StringTable.aej(), (ushort)1, 0.0f);
                PlaySound(0, StringTable.aeK(), (ushort)2, 0.0f);
                PlaySound(1, StringTable.aek(), (ushort)2, 0.0f);
                PlaySound(2, StringTable.aeL(), (ushort)2, 0.0f);
                PlaySound(3, StringTable.ael(), (ushort)2, 0.0f);
            }

            // These two sounds start in every mode.
            PlaySound(5, StringTable.aeM(), (ushort)0, 1.0f);
            PlaySound(6, StringTable.aem(), (ushort)0, 1.0f);

            // Each crossing's Anchor holds an original node id in X and an offset in Y. It is
            // replaced by the world position at that offset, and Range gains the bearing from
            // there to the point 0.01 further along the same node.
            int OCHRANA = 0;
            float PRISTUP = 0.0f;
            for (ushort i = 0; i < crossings.Count; i++)
            {
                Trigger _cil = crossings[i];
                OCHRANA = indexMap.IndexOf((int)_cil.Anchor.X);
                PRISTUP = _cil.Anchor.Y;
                _cil.Anchor = GetNodePosition(OCHRANA, PRISTUP);
                _cil.Range += GeometryUtil.ComputeBearing(_cil.Anchor, GetNodePosition(OCHRANA, PRISTUP + 0.01f));
                crossings[i] = _cil;
            }

            // Zavrseni nacitani
            return _sb.ToString();
        }
    }
}
