/*
 * Loads vehicle types and a road graph for one scene, runs simple AI traffic along Bezier road
 * segments, and draws the moving cars and the parked cars. LoadScene must run first. It builds
 * modelSets, paints, parkedCars and nodes, turns node ids into array indices, adds the player
 * placeholder at cars[0], and seeds the first cars. UpdateTraffic then spawns cars around the
 * player's vehicle, gives each car a gap to whatever is ahead of it (cars, signals, collision hits
 * and the player), turns that gap into a speed, and moves Progress along the node curves.
 * DrawTraffic reads the same cars list and chooses LOD, paint and lamp textures for each mesh. The
 * fields distance, leaderSpeed and remaining are shared scratch values passed between
 * UpdateTraffic and its helper methods while one car is being processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using JalnoNex;
using Simulation2;
using Resources;

namespace Scenery
{

    /// <summary>
    /// Holds all traffic state for one scene. After LoadScene, cars[0] is a placeholder for the
    /// player's vehicle. It is refreshed from playerVehicle instead of being simulated, and both
    /// the update loop and the draw loops skip index 0.
    /// </summary>
    class TrafficRenderer
    {

        /// <summary>
        /// Resources and spawn parameters for one vehicle type, read from a key/value config file.
        /// LoadScene creates one instance per matching data folder, and a car's ModelIndex is that
        /// instance's position in modelSets.
        /// </summary>
        private class VehicleModelSet
        {
            public Model MainModel, BodyModel, WheelModel, LightModel, ShadowModel;
            public Matrix[] MainBoneTransforms, BodyBoneTransforms;
            public BoundingSphere Bounds;
            public Texture2D BodyTexture, GlassTexture, LightTexture, BrakeTexture;
            public Vector3 ModelOffset;
            public int[] SpawnNodeIds;
            public ushort SpawnMaxCount, SpawnLimit, SpawnCounter;
            public bool IsTruck, IsSpecial;
            public ushort BaseSpacing, MaxSpacing;
            public float WheelOffsetX, WheelOffsetY, WheelOffsetZ, Weight;
            public ushort Category;
            public bool HasCurveModel;

            /// <summary>
            /// Reads the config one line at a time. Each recognised key either loads content from
            /// the folder named by name or parses a number. context.ResumePath is set before each
            /// load so it names the folder and file being loaded. A main-model line is required,
            /// because the mesh scan after the loop reads MainModel.Meshes.
            /// </summary>
            public VehicleModelSet(SimulationContext context, ContentManager content, string name, string dataPath)
            {

                // The folder name goes through a string replace before it is used in the config
                // path, the content paths and ResumePath.
                name = name.Replace(StringTable.GetString603(), StringTable.Text48());
                context.ResumePath = name;
                string configPath = StringTable.aGh() + name + StringTable.Text239();
                List<int> spawnNodes = new List<int>();
                HasCurveModel = false;
                using (StreamReader reader = new StreamReader(configPath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {

                        // GeometryUtil.SplitKeyValue gives the key in pair[0] and the value in
                        // pair[1]. Every branch below reads those two slots only.
                        string[] pair = GeometryUtil.SplitKeyValue(line);

                        if (pair[0] == StringTable.aGI())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            // Absolute bone transforms are copied once here, so DrawMainBody can
                            // index MainBoneTransforms by mesh.ParentBone.Index instead of
                            // rebuilding them each frame.
                            MainModel = content.Load<Model>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                            MainBoneTransforms = new Matrix[MainModel.Bones.Count];
                            MainModel.CopyAbsoluteBoneTransformsTo(MainBoneTransforms);
                        }
                        else if (pair[0] == StringTable.aGJ())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            // Loading this second model sets HasCurveModel. DrawVehicle uses that
                            // flag to draw this simpler body beyond its LOD distance.
                            BodyModel = content.Load<Model>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                            BodyBoneTransforms = new Matrix[BodyModel.Bones.Count];
                            BodyModel.CopyAbsoluteBoneTransformsTo(BodyBoneTransforms);
                            HasCurveModel = true;
                        }

                        // A new if-chain starts here, so a key that fell through the chain above
                        // is tested again. Each key only matches its own branch.
                        if (pair[0] == StringTable.aGj())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            WheelModel = content.Load<Model>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                        }

                        if (pair[0] == StringTable.aGK())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            LightModel = content.Load<Model>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                        }
                        else if (pair[0] == StringTable.aGk())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            ShadowModel = content.Load<Model>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                        }
                        else if (pair[0] == StringTable.aGL())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            GlassTexture = content.Load<Texture2D>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                        }
                        else if (pair[0] == StringTable.aGl())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            LightTexture = content.Load<Texture2D>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                        }
                        else if (pair[0] == StringTable.aGM())
                        {

                            context.ResumePath = name + StringTable.ma() + pair[1];
                            BrakeTexture = content.Load<Texture2D>(StringTable.aGi() + name + StringTable.Text138() + pair[1]);
                        }
                        else if (pair[0] == StringTable.Text104()) spawnNodes.Add(Convert.ToInt16(pair[1]));
                        else if (pair[0] == StringTable.aGm()) IsSpecial = pair[1] == StringTable.Text140();
                        else if (pair[0] == StringTable.aGN()) IsTruck = pair[1] == StringTable.Text140();
                        else if (pair[0] == StringTable.aGn()) Category = Convert.ToUInt16(pair[1]);
                        else if (pair[0] == StringTable.aGO()) Weight = Convert.ToUInt16(pair[1]);
                        else if (pair[0] == StringTable.aGo()) BaseSpacing = (ushort)Math.Round(GeometryUtil.ParseMetersToInches(pair[1]));
                        else if (pair[0] == StringTable.aGP()) MaxSpacing = (ushort)Math.Round(GeometryUtil.ParseMetersToInches(pair[1]));
                        else if (pair[0] == StringTable.aGp()) SpawnMaxCount = Convert.ToUInt16(pair[1]);
                        else if (pair[0] == StringTable.aGQ()) SpawnLimit = Convert.ToUInt16(pair[1]);
                        else if (pair[0] == StringTable.aGq()) WheelOffsetY = GeometryUtil.ParseMetersToInches(pair[1]);
                        else if (pair[0] == StringTable.aGR()) WheelOffsetX = GeometryUtil.ParseMetersToInches(pair[1]);
                        else if (pair[0] == StringTable.aGr()) WheelOffsetZ = GeometryUtil.ParseMetersToInches(pair[1]);
                        else if (pair[0] == StringTable.aGS())
                        {

                            // The offset is written as three '/'-separated numbers with Z negated.
                            // DrawTraffic places one flash at this offset and a second one
                            // mirrored in X.
                            string[] offset = pair[1].Split('/');
                            ModelOffset = new Vector3(GeometryUtil.ParseMetersToInches(offset[0]), GeometryUtil.ParseMetersToInches(offset[1]), -GeometryUtil.ParseMetersToInches(offset[2]));
                        }
                    }

                    // The body texture comes from the first mesh whose name starts with '_', taken
                    // from its first effect as a BasicEffect. If no mesh matches, BodyTexture
                    // stays null.
                    for (int i = 0; i < MainModel.Meshes.Count; i++)
                        if (MainModel.Meshes[i].Name[0] == '_')
                        {

                            BodyTexture = (MainModel.Meshes[i].Effects[0] as BasicEffect).Texture;
                            break;
                        }

                    SpawnNodeIds = spawnNodes.ToArray();
                    // Bounds are computed at the origin. SpawnCar copies this sphere, and
                    // GetBoundsAt moves its centre.
                    Bounds = Mesh3D.VytvoritBoundingSphere(MainModel, Matrix.CreateTranslation(new Vector3(0.0f)));
                }

                context.ResumePath += StringTable.aGs();
            }

            /// <summary>
            /// Moves the stored sphere's centre and then returns a copy. Later reads of Bounds
            /// therefore see the new centre as well.
            /// </summary>
            public BoundingSphere GetBoundsAt(Vector3 center)
            {

                Bounds.Center = center;
                return Bounds;
            }
        }

        /// <summary>
        /// A parked car placed during LoadScene. NodeIndex holds the paint index chosen by
        /// PickModel and is passed to DrawVehicle as the paint argument. FadeAlpha is eased in
        /// UpdateTraffic and used as draw alpha.
        /// </summary>
        private class SceneObject
        {
            public Vector3 Position;
            public Matrix WorldMatrix;
            public BoundingSphere Bounds;
            public int ModelId;
            public int NodeIndex;
            public float FadeAlpha, Distance;
        }

        /// <summary>
        /// One road node, plus the cubic Bezier segment from Position through Handle1 and Handle2
        /// to EndPoint, the NextNode's position. After LoadScene, NextNode and AltNode are array
        /// indices, with -1 meaning none. SignalState -1 removes arriving cars, a positive value is
        /// a spawn period, and 0 is an ordinary node. CurveLength holds the heading change along
        /// the segment, not a distance.
        /// </summary>
        private class RoadNode
        {
            public BoundingBox Box;
            public Vector3 Position, Handle1, Handle2, EndPoint;
            public float Heading;
            public ushort NodeId;
            public short NextNode;
            public float Length;
            public short AltNode;
            public byte Priority;
            public sbyte SignalState;
            public float SignalTimer;
            public short[] LinkedNodes;
            public ushort SpeedLimit, SignalId, SignalId2;
            public byte SignalKind, SignalTypeTag;
            public float CurveLength;
            public bool HasMerge, IsJunction, IsSpecialLane;
        }

        /// <summary>
        /// A paint texture with its Fresnel and environment-map factors for envEffect. Every paint
        /// LoadScene builds uses 0.2 and 0.1.
        /// </summary>
        private struct CarPaint
        {
            public Texture2D Texture;
            public float FresnelFactor, EnvironmentAmount;

            public CarPaint(Texture2D texture, float fresnelFactor, float environmentAmount)
            {

                Texture = texture;
                FresnelFactor = fresnelFactor;
                EnvironmentAmount = environmentAmount;
            }
        }

        /// <summary>
        /// A simulated car. Progress runs from 0 to 1 along nodes[NodeIndex]'s curve, and
        /// SegmentLength is that curve's length. GapToLeader is the distance to the nearest thing
        /// ahead, or -1 for free road, and values below -1 force a stop. BrakeLights is used as the
        /// fade alpha when the car is drawn.
        /// </summary>
        private class TrafficCar
        {
            public BoundingSphere Bounds;
            public int ModelIndex;
            public int VariantIndex;
            public int NodeIndex;
            public int NextNodeIndex;
            public bool TakeAlternate;
            public float Progress;
            public Vector3 Position, FrontPosition, Direction;
            public float Heading;
            public float BlinkTimer;
            public float BlinkRate;
            public byte BlinkSide;
            public float TargetSpeed, GapToLeader, SegmentLength, Speed;
            public int CarLength, DesiredSpeed;
            public float Acceleration, DistanceToPlayer, PrevDistance, SteerAngle, WheelAngle;
            public bool IsVisible;
            public bool WasVisible;
            public float BrakeLights;
            public bool IsWaiting, IsStopped;
            public float StopTimer, Responsiveness;
            public int LaneIndex, WaitFrames;
        }

        /// <summary>
        /// An obstacle entry. UpdateTraffic only advances Speed for animated entries, cycling it
        /// from 0 up to 1.2.
        /// </summary>
        private class Obstacle
        {
            public Vector3 Position;
            public Matrix WorldMatrix;
            public BoundingSphere Bounds;
            public int ModelId;
            public int Variant;
            public float Yaw, Scale, Speed;
            public bool IsAnimated, IsVisible;
        }

        private IGameScreen playerVehicle;

        private GameScreen gameScreen;

        private SimulationContext context;

        private TerrainMap terrain;

        private EntityQueries entities;

        private GraphicsDevice device;

        private ContentManager content;

        /// <summary>
        /// Sphere of radius 60 that CheckPlayerAhead steps along the player's length.
        /// </summary>
        private BoundingSphere probeSphere = new BoundingSphere(Vector3.Zero, 60.0f);

        /// <summary>
        /// Sphere of radius 40 that CheckPlayerAhead moves along the traffic car's own path.
        /// </summary>
        private BoundingSphere pathSphere = new BoundingSphere(Vector3.Zero, 40.0f);

        /// <summary>
        /// Sphere of radius 2000, re-centred on each car being updated. It limits the junction
        /// checks and the player-ahead check to nearby vehicles.
        /// </summary>
        private BoundingSphere nearSphere = new BoundingSphere(Vector3.Zero, 2000.0f);

        /// <summary>
        /// Box reused by FindNearestNode, set to 40 units each way around the query point.
        /// </summary>
        private BoundingBox searchBox = new BoundingBox(Vector3.Zero, Vector3.Zero);

        /// <summary>
        /// Collision hits mapped onto road nodes. It is null when the last refresh returned no
        /// hits, so readers must test for null.
        /// </summary>
        private KolizeAuta[] collisionCars;

        private VehicleModelSet[] modelSets;

        private Model shadowModel;

        private Model axleModel;

        private Model flashModel;

        private Texture2D flashTexture;

        private SceneObject[] parkedCars;

        private RoadNode[] nodes;

        private CarPaint[] paints;

        private EnvironmentMapEffect envEffect;

        private TextureCube dayCube;

        private TextureCube nightCube;

        private Texture2D[] blinkTextures;

        /// <summary>
        /// Scratch list reused by FindNearestNode so each call avoids allocating a new list.
        /// </summary>
        private List<ushort> candidateNodes = new List<ushort>();

        private List<TrafficCar> cars = new List<TrafficCar>();

        private List<Obstacle> obstacles = new List<Obstacle>();

        private List<KolizeDoprava> collisionQueries = new List<KolizeDoprava>();

        /// <summary>
        /// Frame number of the previous UpdateTraffic call. Work guarded by lastFrame != frame runs
        /// at most once per distinct frame.
        /// </summary>
        private int lastFrame;

        /// <summary>
        /// updateCursor and updateBatch choose which cars get the expensive gap and speed update on
        /// each call. The cursor moves down by updateBatch per call and wraps to cars.Count.
        /// </summary>
        private short updateCursor = 0;

        private short updateBatch = 50;

        /// <summary>
        /// Per-hour spawn rarity for the current day, indexed by the clock hour. Random.Next(1, n)
        /// == 1 succeeds with probability 1/(n-1), so larger values mean fewer spawns.
        /// </summary>
        private ushort[] hourlyRarity;

        private float trafficDensity;

        public string statusText = StringTable.Text48();

        /// <summary>
        /// distance, leaderSpeed and remaining are shared scratch fields. UpdateTraffic sets
        /// remaining before calling GetSignalStopDistance, and CheckPlayerAhead writes distance and
        /// leaderSpeed.
        /// </summary>
        private float distance = 0f;

        private float leaderSpeed = 0f;

        private float remaining = 0f;

        /// <summary>
        /// Counts down 5 per second from 3, so collision queries and the player placeholder are
        /// refreshed about every 0.6 seconds.
        /// </summary>
        private float collisionTimer = 0f;

        /// <summary>
        /// flashCount and flashTimer are single fields, so every stopped car that draws flashes
        /// uses the same timing.
        /// </summary>
        private int flashCount = 0;

        private float flashTimer = 0f;

        /// <summary>
        /// Number of 75-unit probe steps CheckPlayerAhead takes along the player's vehicle. It is
        /// set at the end of LoadScene.
        /// </summary>
        private int probeSteps = 0;

        /// <summary>
        /// Only stores its dependencies. Nothing can be updated or drawn until LoadScene has built
        /// the arrays.
        /// </summary>
        public TrafficRenderer(GraphicsDevice device, ContentManager content, SimulationContext context, GameScreen gameScreen, IGameScreen playerVehicle, EntityQueries entities, TerrainMap terrain)
        {

            this.context = context;
            this.terrain = terrain;
            this.content = content;
            this.device = device;
            this.playerVehicle = playerVehicle;
            this.gameScreen = gameScreen;
            this.entities = entities;
        }

        /// <summary>
        /// Builds every scene resource in a fixed order. Model sets come before parked cars,
        /// because parked cars call PickModel and index modelSets. Nodes are fully read before
        /// their ids are resolved, because records can reference later nodes. Spawning comes last,
        /// because SpawnCar needs resolved NextNode and Length values.
        /// </summary>
        public void LoadScene(TerrainMap map, string sceneName, string parkedData, string roadData, float density, ushort detailLevel, string[] options, float scale, string dataPath)
        {

            // Starts as an empty array, not null, so UpdateTraffic's null test passes before the
            // first collision refresh.
            collisionCars = new KolizeAuta[0];
            flashModel = content.Load<Model>(StringTable.GetString491());
            flashTexture = content.Load<Texture2D>(StringTable.GetString492());
            Vector3 rotation = Vector3.Zero;
            List<SceneObject> parkedList = new List<SceneObject>();
            List<RoadNode> nodeList = new List<RoadNode>();
            // The order of this array is significant. Index 0 supplies the factors for 'w' and 'q'
            // meshes, and the values in each model's SpawnNodeIds index into it.
            string[] paintNames = { StringTable.GetString493(), StringTable.GetString494(), StringTable.GetString495(), StringTable.GetString496(), StringTable.GetString497(), StringTable.GetString498(), StringTable.GetString494(), StringTable.GetString499(), StringTable.GetString500(), StringTable.GetString501(), StringTable.GetString502(), StringTable.GetString503(), StringTable.GetString504(), StringTable.GetString505(), StringTable.GetString506(), StringTable.GetString507(), StringTable.GetString508(), StringTable.GetString509(), StringTable.GetString510(), StringTable.GetString511(), StringTable.GetString512(), StringTable.GetString513(), StringTable.GetString514(), StringTable.GetString515(), StringTable.GetString516(), StringTable.GetString517(), StringTable.GetString518() };

            paints = new CarPaint[paintNames.Length];
            blinkTextures = new Texture2D[4];
            blinkTextures[0] = content.Load<Texture2D>(StringTable.GetString519());
            blinkTextures[1] = content.Load<Texture2D>(StringTable.GetString520());
            blinkTextures[2] = content.Load<Texture2D>(StringTable.GetString521());
            blinkTextures[3] = content.Load<Texture2D>(StringTable.GetString522());

            for (int i = 0; i < paintNames.Length; i++)
                paints[i] = new CarPaint(content.Load<Texture2D>(StringTable.GetString523() + paintNames[i]), 0.2f, 0.1f);

            // The day cube comes from one of two textures, chosen by whether context.Light.pocasi
            // is 0. ApplyEffectSettings later switches between it and nightCube.
            dayCube = GeometryUtil.CreateCubeFromCross(device, content.Load<Texture2D>(StringTable.GetString464() + ((int)context.Light.pocasi == 0 ? StringTable.GetString466() : StringTable.GetString465())), SimConstants.BufferSizeLarge);

            nightCube = GeometryUtil.CreateCubeFromCross(device, content.Load<Texture2D>(StringTable.GetString467()), SimConstants.BufferSizeSmall);

            envEffect = new EnvironmentMapEffect(device)
            {
                EnvironmentMap = dayCube
            };

            cars.Clear();

            // Every directory under the data path that matches the pattern becomes a model set,
            // numbered in the order GetDirectories returns them. Parked entries with explicit
            // model ids and the special cases for models 11 and 12 depend on that numbering.
            string[] folders = Directory.GetDirectories(dataPath + StringTable.GetString524(), StringTable.GetString525(), SearchOption.AllDirectories);
            modelSets = new VehicleModelSet[folders.Length];

            for (int i = 0; i < folders.Length; i++)
            {

                // Path separators are normalised so that splitting on '/' leaves the folder name
                // as the last part.
                folders[i] = folders[i].Replace(StringTable.Text307(), StringTable.Text138());
                string[] parts = folders[i].Split('/');
                modelSets[i] = new VehicleModelSet(context, content, parts[parts.Length - 1], dataPath);
            }

            context.ResumePath = StringTable.Text48();
            // DayOfWeek gives 0 for Sunday and 6 for Saturday. When context.Clock.jeStatniSvatekCR
            // is set, the day is treated as 0.
            int day = (int)context.Clock.cas.DayOfWeek;
            if (context.Clock.jeStatniSvatekCR) day = 0;

            // Saturday, Sunday and weekday tables, each with 24 hourly values. On a weekday at
            // hour 7 the value is 1, and Random.Next(1, 1) returns 1, so UpdateTraffic's
            // timed-spawn check always passes at that hour.
            if (day == 6) hourlyRarity = new ushort[] { 10, 10, 11, 11, 10, 9, 8, 7, 5, 4, 4, 5, 5, 5, 4, 4, 4, 4, 4, 5, 5, 6, 7, 9 };
            else if (day == 0) hourlyRarity = new ushort[] { 11, 11, 11, 11, 10, 10, 9, 8, 7, 6, 6, 6, 6, 5, 5, 5, 4, 4, 5, 9, 10, 11, 11, 11 };
            else hourlyRarity = new ushort[] { 11, 11, 10, 9, 7, 6, 2, 1, 2, 3, 4, 5, 4, 3, 2, 1, 3, 3, 3, 4, 6, 7, 9, 11 };

            trafficDensity = density;
            // Cars updated per call. For example, detailLevel 3 gives 45 cars.
            updateBatch = (short)(detailLevel * 15);
            shadowModel = content.Load<Model>(StringTable.GetString526());
            axleModel = content.Load<Model>(StringTable.GetString527());

            // Player placeholder at index 0. Its CarLength is playerVehicle.GetIndex(false) + 160,
            // and its 200-radius bounds stay at the origin until the first collision refresh in
            // UpdateTraffic.
            TrafficCar playerCar = new TrafficCar();
            playerCar.Position = Vector3.Zero;
            playerCar.Direction = Vector3.Zero;
            playerCar.Heading = 0;
            playerCar.ModelIndex = 0;
            playerCar.CarLength = playerVehicle.GetIndex(false) + 160;
            playerCar.Bounds = new BoundingSphere(Vector3.Zero, 200f);
            playerCar.WaitFrames = 0;
            cars.Add(playerCar);

            // Parked entries are '|'-separated, with '/'-separated fields: x, z, yaw and an
            // optional model id. Entries with five fields are always kept.
            parkedData = parkedData.Replace(StringTable.GetString528(), StringTable.Text48());
            string[] entries = parkedData.Split('|');
            // chance = 7 - detailLevel, with a minimum of 2, and an entry is kept when
            // Random.Next(1, chance) == 1. detailLevel 5 or more gives Next(1, 2), which keeps
            // every entry. detailLevel 3 gives Next(1, 4), which keeps about one in three.
            int chance = (int)Math.Round((7f - detailLevel), 0);
            if (chance < 2) chance = 2;

            for (int i = 0; i < entries.Length; i++)
            {

                string[] fields = entries[i].Split('/');

                if ((GeometryUtil.SharedRandom.Next(1, chance) == 1 || fields.Length == 5) && entries[i] != StringTable.Text48())
                {

                    if (fields.Length > 2)
                    {

                        SceneObject parked = new SceneObject();
                        parked.Position = new Vector3(Convert.ToInt32(fields[0]), 0.0f, Convert.ToInt32(fields[1]));
                        // The car sits 2 units above the terrain. Its yaw goes into rotation.Y,
                        // and map.GetSlope adjusts rotation to the ground before the world matrix
                        // is built.
                        parked.Position.Y = map.GetHeightAt(parked.Position, true) + 2f;
                        rotation.Y = Convert.ToInt16(fields[2]);
                        rotation = map.GetSlope(parked.Position, rotation);
                        parked.WorldMatrix = GeometryUtil.EulerRotationOrdered(rotation, true) * Matrix.CreateTranslation(parked.Position);
                        parked.ModelId = 1000;

                        // A fourth field gives the model id directly, and a non-empty value
                        // replaces the default of 1000. Without one, PickModel chooses a truck and
                        // writes the paint index into NodeIndex.
                        if (fields.Length >= 4)
                        {
                            if (fields[3] != StringTable.Text48())
                                parked.ModelId = Convert.ToUInt16(fields[3]);
                        }
                        else
                            parked.ModelId = PickModel(out parked.NodeIndex, true);

                        // Bounds come from the main model transformed by the final world matrix.
                        // DrawTraffic and UpdateTraffic use them for frustum tests.
                        parked.Bounds = Mesh3D.VytvoritBoundingSphere(modelSets[parked.ModelId].MainModel, parked.WorldMatrix);
                        parkedList.Add(parked);
                    }
                }
            }

            parkedCars = parkedList.ToArray();
            parkedList.Clear();

            // Road records are '|'-separated. Their fields are id, next id, x, y, z, heading and
            // speed limit, and any further fields are key:value options.
            roadData = roadData.Replace(StringTable.GetString528(), StringTable.Text48());
            List<Int16> nextIds = new List<Int16>();
            List<Int16> altIds = new List<Int16>();
            List<string> linkLists = new List<string>();
            Int16 altId = -1;
            string links = StringTable.Text48();

            string[] records = roadData.Split('|');

            foreach (string record in records)
            {

                if (record != StringTable.Text48())
                {

                    string[] fields = record.Split('/');
                    // altId and links are reset for each record so that one node's options never
                    // carry over to the next node.
                    altId = -1;
                    links = StringTable.Text48();

                    RoadNode node = new RoadNode();
                    // The y field is parsed but then replaced by the terrain height plus 2 a few
                    // lines below.
                    node.Position = new Vector3(Convert.ToInt32(fields[2]), Convert.ToInt32(fields[3]), Convert.ToInt32(fields[4]));
                    node.Heading = Convert.ToSingle(fields[5]);
                    // The speed limit goes through GeometryUtil.ParseSpeedConverted. Cars later
                    // use SpeedLimit as their DesiredSpeed and initial Speed.
                    node.SpeedLimit = (ushort)GeometryUtil.ParseSpeedConverted(fields[6]);
                    node.NodeId = Convert.ToUInt16(fields[0]);
                    node.NextNode = -1;
                    node.AltNode = -1;
                    node.Priority = 0;
                    node.SignalState = 0;
                    node.SignalId = 0;
                    node.SignalId2 = 0;
                    node.SignalKind = 0;
                    node.SignalTypeTag = 0;
                    // Defaults that describe a plain node: no alternate, no signal, no links and
                    // no blinker. Options below only change the fields they name.
                    node.LinkedNodes = new short[0];

                    node.IsJunction = false;
                    node.HasMerge = false;
                    node.IsSpecialLane = false;
                    node.Position.Y = map.GetHeightAt(node.Position, true) + 2f;

                    int extra = fields.Length;
                    extra -= 7;

                    if (extra > 0)
                    {

                        for (int i = 7; i < fields.Length; i++)
                        {

                            string[] option = fields[i].Split(':');
                            string key = option[0];

                            // The alternate option gives the id of an alternate next node and its
                            // Priority. In UpdateTraffic, Priority 1 always takes the alternate
                            // and Priority n ≥ 2 takes it with chance 1/n.
                            if (key == StringTable.Text404())
                            {
                                altId = Convert.ToInt16(option[1]);
                                node.Priority = Convert.ToByte(option[2]);
                            }
                            else if (key == StringTable.Text94())
                            {
                                // SignalState -1 marks a node where cars are removed when they
                                // reach it.
                                node.SignalState = -1;
                            }
                            else if (key == StringTable.GetString529())
                            {
                                // A positive SignalState is the spawn period. UpdateTraffic counts
                                // SignalTimer down from it.
                                node.SignalState = Convert.ToSByte(option[1]);
                            }
                            else if (key == StringTable.GetString530())
                            {
                                // SignalKind 1 reads one or two signal ids through
                                // gameScreen.GetAspect. The second id, when present, can cancel
                                // the stop.
                                node.SignalId = Convert.ToUInt16(option[1]);
                                node.SignalId2 = option.Length == 3 ? Convert.ToUInt16(option[2]) : (ushort)0;
                                node.SignalKind = 1;
                            }
                            else if (key == StringTable.GetString531())
                            {
                                // SignalKind 2 stops cars while gameScreen.IsSwitchLocked is true
                                // for SignalId.
                                node.SignalId = Convert.ToUInt16(option[1]);
                                node.SignalKind = 2;
                            }
                            else if (key == StringTable.GetString532())
                            {
                                // SignalKind 3 stops cars that are waiting, while
                                // playerVehicle.CanAccept returns true for SignalId.
                                node.SignalId = Convert.ToUInt16(option[1]);
                                node.SignalKind = 3;
                            }
                            else if (key == StringTable.GetString533())
                            {
                                // SignalTypeTag 1 and 2 choose the blinker side, and 3 switches
                                // the blinker off. UpdateTraffic reads the tag when a car enters a
                                // node.
                                node.SignalTypeTag = 1;
                            }
                            else if (key == StringTable.GetString534())
                            {
                                node.SignalTypeTag = 2;
                            }
                            else if (key == StringTable.GetString535())
                            {
                                node.SignalTypeTag = 3;
                            }
                            else if (key == StringTable.GetString536())
                            {
                                // Link ids are kept as raw text and resolved only after all nodes
                                // are read.
                                links = option[1];
                            }
                            else if (key == StringTable.GetString537())
                            {
                                node.IsSpecialLane = option[1] == StringTable.Text94();
                            }
                        }
                    }

                    // Next ids, alternate ids and link strings are kept in lists that run parallel
                    // to nodeList, so all three share the node's index.
                    nextIds.Add(Convert.ToInt16(fields[1]));
                    altIds.Add(altId);
                    linkLists.Add(links);
                    nodeList.Add(node);
                }
            }

            // Resolves ids to array indices by scanning every node for each node. An id with no
            // matching node, or -1, leaves NextNode or AltNode at -1.
            for (ushort current = 0; current < nodeList.Count; current++)
            {
                for (short other = 0; other < nodeList.Count; other++)
                {
                    if (nextIds[current] == nodeList[other].NodeId && nextIds[current] != -1)
                        nodeList[current].NextNode = other;
                    if (altIds[current] == nodeList[other].NodeId && altIds[current] != -1)
                        nodeList[current].AltNode = other;
                }

                if (linkLists[current] != StringTable.Text48())
                {

                    // Links are '_'-separated. Positive ids are replaced by the index of the
                    // matching node, while zero and negative values stay as written. UpdateTraffic
                    // passes negative ones, as absolute values, to entities.IsTrainNearSignal.
                    string[] linkIds = linkLists[current].Split('_');
                    nodeList[current].LinkedNodes = new short[linkIds.Length];
                    for (int i = 0; i < linkIds.Length; i++) nodeList[current].LinkedNodes[i] = Convert.ToInt16(linkIds[i]);

                    for (int i = 0; i < nodeList[current].LinkedNodes.Length; i++)
                    {
                        if (nodeList[current].LinkedNodes[i] > 0)
                        {
                            for (short target = 0; target < nodeList.Count; target++)
                            {
                                if (nodeList[target].NodeId == nodeList[current].LinkedNodes[i])
                                {
                                    nodeList[current].LinkedNodes[i] = target;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (nodeList[current].NextNode != -1)
                {

                    RoadNode next = nodeList[nodeList[current].NextNode];
                    // The handles lie at a third of the chord length (distance / 2.93) along the
                    // start heading and along the reversed end heading. This makes the curve leave
                    // and arrive tangent to the node headings. Nodes 2930 apart get handles 1000
                    // long.
                    float handleLength = Vector3.Distance(next.Position, nodeList[current].Position) / 2.93f;
                    nodeList[current].Handle1 = GeometryUtil.MoveAlongHeading(nodeList[current].Position, nodeList[current].Heading, handleLength);
                    nodeList[current].Handle2 = GeometryUtil.MoveAlongHeading(next.Position, (next.Heading - 180f), handleLength);
                    nodeList[current].EndPoint = next.Position;
                    // Length is the arc length of the curve. Car movement divides by it, so every
                    // node with a NextNode gets a measured length here.
                    nodeList[current].Length = MeasureCurveLength(nodeList[current].Position, nodeList[current].Handle1, nodeList[current].Handle2, next.Position);
                }
            }

            Vector3 point = Vector3.Zero;

            for (ushort i = 0; i < nodeList.Count; i++)
            {

                RoadNode node = nodeList[i];

                if (node.NextNode > -1)
                {

                    // The box starts inverted, with a huge min and a very negative max, so the
                    // first ExpandBoundingBox call sets it to the first sample. 100 samples then
                    // grow it around the curve.
                    node.Box = new BoundingBox(new Vector3(50000000), new Vector3(-50000000));

                    for (float t = 0f; t < 1f; t += .01f)
                    {

                        point = GeometryUtil.EvaluateBezier(t, node.Position, node.Handle1, node.Handle2, node.EndPoint);
                        GeometryUtil.ExpandBoundingBox(ref node.Box, point);
                    }

                    // Stores the heading change between this node and its next node.
                    // FindNearestNode uses it plus 10 as its angle tolerance.
                    node.CurveLength = GeometryUtil.WrapAngleDifference(node.Heading, nodeList[node.NextNode].Heading, true);
                    nodeList[i] = node;
                }
            }

            int incoming = 0;

            for (int i = 0; i < nodeList.Count; i++)
            {

                incoming = 0;
                for (int other = 0; other < nodeList.Count; other++)
                {
                    // A node counts as a merge when more than one other node, without links, names
                    // it as NextNode. The merge rule in UpdateTraffic uses this.
                    if (i != other && nodeList[other].NextNode == i && nodeList[other].LinkedNodes.Length == 0) incoming++;
                    nodeList[i].HasMerge = (incoming > 1 ? true : false);
                }
                // Both a node with an alternate and the alternate node itself are marked as
                // junctions, which turns on the nearby-car check in UpdateTraffic.
                if (nodeList[i].AltNode > -1)
                {
                    nodeList[i].IsJunction = true;
                    nodeList[nodeList[i].AltNode].IsJunction = true;
                }
            }

            nodes = nodeList.ToArray();
            nodeList.Clear();

            if (trafficDensity > 0)
            {

                // spawnChance = hourly rarity + 7 - density. On a weekday at hour 8 (rarity 2)
                // with density 3, this gives Next(1, 6), so about one node in five gets a starting
                // car.
                int spawnChance = (int)Math.Round((hourlyRarity[context.Clock.cas.Hour] + (7 - trafficDensity)), 0);

                for (ushort i = 0; i < nodes.Length; i++)
                    if (nodes[i].NextNode > -1 && GeometryUtil.SharedRandom.Next(1, spawnChance) == 1)
                        SpawnCar(i);
            }

            // Effect settings are applied once the cubes and paints exist. probeSteps covers the
            // player's length in 80-unit steps, plus one.
            ApplyEffectSettings();
            probeSteps = (int)Math.Round(playerVehicle.GetIndex(true) / 80f, 0) + 1;
        }

        /// <summary>
        /// Called once per frame with the elapsed seconds and a frame number. Calls that repeat the
        /// same frame number still move cars, but skip the per-frame spawn checks and wait
        /// counters.
        /// </summary>
        public void UpdateTraffic(float deltaTime, int frame)
        {

            // signalGap is written only by GetSignalStopDistance. Comparing it with GapToLeader
            // later shows whether a car's gap came from a kind-3 signal.
            float signalGap = -1;

            for (int i = 0; i < obstacles.Count; i++)
            {

                if (obstacles[i].IsAnimated)
                {

                    // Animated obstacles cycle Speed up at 2 per second and reset to 0 after
                    // passing 1.2.
                    obstacles[i].Speed += 2 * deltaTime;
                    if (obstacles[i].Speed > 1.2f) obstacles[i].Speed = 0;
                }
            }

            collisionTimer -= 5 * deltaTime;

            if (collisionTimer < 0)
            {

                // Cars whose node is marked IsSpecialLane are sent to entities.UpdateCollisions.
                // NodeIndex 65000 is the "no node" value from FindNearestNode and is excluded
                // before nodes is indexed.
                collisionTimer = 3;
                collisionQueries.Clear();

                for (int i = 0; i < cars.Count; i++)
                    if (cars[i].NodeIndex < 65000)
                        if (nodes[cars[i].NodeIndex].IsSpecialLane)
                            collisionQueries.Add(new KolizeDoprava(cars[i].Position, cars[i].Direction.Y, cars[i].Speed));

                KolizeDoprava[] hits = entities.UpdateCollisions(collisionQueries.ToArray());
                Vector3[] corners;
                if (hits.Length != 0)
                {

                    collisionCars = new KolizeAuta[hits.Length];
                    for (int i = 0; i < hits.Length; i++)
                    {

                        // The returned heading is turned 180 degrees and wrapped into 0 to 360
                        // before the nearest-node search. For example, 90 becomes 270 and 200
                        // becomes 20.
                        hits[i].rotace -= 180;
                        if (hits[i].rotace < 0) hits[i].rotace += 360;

                        int nodeIndex;
                        float progress, length;
                        nodeIndex = FindNearestNode(out progress, out length, hits[i].pozice, hits[i].rotace);

                        // Each hit becomes a KolizeAuta holding its node, its progress along that
                        // node and its segment length. The gap code later measures against these
                        // like against another car.
                        collisionCars[i] = new KolizeAuta(hits[i].pozice, nodeIndex, progress, hits[i].rychlost, length);
                    }
                }
                else collisionCars = null;

                // The player placeholder is updated only on this refresh. Its bounds are centred
                // on the average of the four corner points, with a radius to the first corner plus
                // 40.
                cars[0].Position = playerVehicle.GetPosition();
                cars[0].Direction.Y = playerVehicle.GetHeading();
                cars[0].NodeIndex = FindNearestNode(out cars[0].Progress, out cars[0].SegmentLength, cars[0].Position, cars[0].Direction.Y);
                cars[0].Heading = cars[0].Direction.Y;
                cars[0].Speed = playerVehicle.GetElapsed();
                corners = playerVehicle.GetPoints();
                cars[0].Bounds.Center = (corners[0] + corners[1] + corners[2] + corners[3]) / 4;
                cars[0].Bounds.Radius = Vector3.Distance(cars[0].Bounds.Center, corners[0]) + 40;
            }

            if (trafficDensity > 0)
            {

                bool canSpawn = true;
                TrafficCar other = new TrafficCar();

                // This pass spawns cars. Nodes with a positive SignalState spawn on a timer. Other
                // nodes with a next segment spawn in a ring around the player's vehicle, checked
                // at most once per distinct frame.
                for (ushort i = 0; i < nodes.Length; i++)
                {

                    if (nodes[i].SignalState > 0)
                    {

                        // The timer runs down at trafficDensity per second, so SignalState 20 at
                        // density 2 fires every 10 seconds. After firing it is reset to
                        // SignalState, whether or not a car spawned.
                        nodes[i].SignalTimer -= trafficDensity * deltaTime;
                        if (nodes[i].SignalTimer <= 0)
                        {

                            distance = Vector3.Distance(nodes[i].Position, context.Camera.poziceVozidla);
                            if (distance < 59040) if (GeometryUtil.SharedRandom.Next(1, hourlyRarity[context.Clock.cas.Hour]) == 1)
                                {

                                    canSpawn = true;

                                    // A timed spawn is skipped while any car on this node has gone
                                    // less than 240 units along it, so new cars do not overlap.
                                    for (int f = 0; f < cars.Count; f++)
                                        if (cars[f].NodeIndex == i)
                                            if (cars[f].Progress * cars[f].SegmentLength < 240)
                                            {

                                                canSpawn = false;
                                                break;
                                            }

                                    if (canSpawn) SpawnCar(i);
                                }

                            nodes[i].SignalTimer = nodes[i].SignalState;
                        }
                    }
                    else if (lastFrame != frame)
                    {
                        if (nodes[i].SignalState == 0)
                            if (nodes[i].NextNode > -1)
                            {
                                distance = Vector3.Distance(nodes[i].Position, context.Camera.poziceVozidla);
                                // Ring spawns happen only between 57040 and 59040 units from the
                                // player's vehicle, just inside the 59040 removal distance.
                                // Random.Next(1, 30 - density) == 1 gives a 1 in 26 chance at
                                // density 3.
                                if (distance < 59040 && distance > 57040) if (GeometryUtil.SharedRandom.Next(1, (int)(30 - trafficDensity)) == 1)
                                    {

                                        canSpawn = true;

                                        // Unlike timed spawns, a ring spawn is skipped whenever
                                        // any car is already on the node.
                                        for (int f = 0; f < cars.Count; f++)
                                            if (cars[f].NodeIndex == i)
                                            {

                                                canSpawn = false;
                                                break;
                                            }

                                        if (canSpawn) SpawnCar(i);
                                    }
                            }
                    }
                }

                // Parked cars fade in at 0.8 per second while in the frustum, snapping to 1 within
                // 6000 units or above 0.95. Outside the frustum they fade out and snap to 0 below
                // 0.05.
                for (int i = 0; i < parkedCars.Length; i++)
                {
                    if (context.Camera.JeKolizeFrustum(parkedCars[i].Bounds, 2))
                    {
                        parkedCars[i].Distance = Vector3.Distance(parkedCars[i].Position, context.Camera.PoziceKamery());
                        if (parkedCars[i].Distance < 6000) parkedCars[i].FadeAlpha = 1.0f;
                        else if (parkedCars[i].FadeAlpha < 0.95f) parkedCars[i].FadeAlpha += 0.8f * deltaTime;
                        else parkedCars[i].FadeAlpha = 1.0f;
                    }
                    else
                    {
                        if (parkedCars[i].FadeAlpha > 0.05f) parkedCars[i].FadeAlpha -= 0.8f * deltaTime;
                        else parkedCars[i].FadeAlpha = 0.0f;
                    }
                }

                // The loop runs backwards so that RemoveAt(i) only shifts cars already processed.
                // Stopping before index 0 keeps the player placeholder out of the simulation.
                for (int i = cars.Count - 1; i > 0; i--)
                {

                    signalGap = -2;
                    TrafficCar car = cars[i];

                    // A car counts as visible when it is in the frustum or within 3000 units of
                    // the camera.
                    car.IsVisible = context.Camera.JeKolizeFrustum(car.Bounds, 2);
                    if (Vector3.Distance(car.Position, context.Camera.PoziceKamery()) < 3000) car.IsVisible = true;

                    if (car.IsVisible && !car.WasVisible)
                    {

                        // When a car first becomes visible, its pose is rebuilt from the curve,
                        // because pose updates are skipped while it is far away and hidden. The
                        // point 0.05 ahead in progress gives the bearing, and Direction.X comes
                        // from ComputeSpeedCorrectionVector and is drawn as the X rotation.
                        car.FrontPosition = GetCurvePosition(car.NodeIndex, car.Progress + 0.05f, car.NextNodeIndex);
                        car.FrontPosition.Y = terrain.GetHeightAt(car.FrontPosition, true) + 3;
                        car.Position = GetCurvePosition(car.NodeIndex, car.Progress);
                        car.Position.Y = terrain.GetHeightAt(car.Position, true) + 3;
                        car.Direction.Y = GeometryUtil.ComputeBearing(car.Position, car.FrontPosition);
                        car.Direction.X = GeometryUtil.ComputeSpeedCorrectionVector(car.Position, car.FrontPosition, 0.003f);
                        car.Heading = car.Direction.Y;
                        car.DistanceToPlayer = Vector3.Distance(context.Camera.poziceVozidla, car.Position);
                    }

                    if (car.IsVisible)
                    {

                        // BrakeLights works as the draw alpha. It snaps to 1 within 6000 units and
                        // otherwise fades in at 0.8 per second.
                        if (car.DistanceToPlayer < 6000) car.BrakeLights = 1.0f;
                        else if (car.BrakeLights < 0.95f) car.BrakeLights += 0.8f * deltaTime;
                        else car.BrakeLights = 1.0f;

                        // Wheel spin, not scaled by deltaTime. A speed of 680 turns it 35 degrees
                        // per call, and it wraps to 360 below 0.
                        car.SteerAngle -= car.Speed / 68f * 3.5f;
                        if (car.SteerAngle < 0) car.SteerAngle = 360;

                        if (car.Speed > 0)
                        {

                            // The steering target is the bearing to a point 0.30 ahead in
                            // progress, times 1.15. WheelAngle moves toward it at 30 degrees per
                            // second, and Heading eases toward Direction.Y at 7 times the
                            // difference per second.
                            Vector3 ahead = GetCurvePosition(car.NodeIndex, car.Progress + 0.30f, car.NextNodeIndex);
                            float turn = GeometryUtil.WrapAngleDifference(GeometryUtil.ComputeBearing(car.Position, ahead), car.Direction.Y, false) * 1.15f;

                            if (turn > car.WheelAngle) car.WheelAngle += 30 * deltaTime;
                            else if (turn < car.WheelAngle) car.WheelAngle -= 30 * deltaTime;

                            turn = GeometryUtil.WrapAngleDifference(car.Direction.Y, car.Heading, false);
                            car.Heading += turn * 7 * deltaTime;

                            car.WaitFrames++;
                        }
                        else if (lastFrame != frame)
                        {

                            car.WaitFrames++;
                            if (car.WaitFrames >= 3 * 60 && car.IsVisible == false) cars.RemoveAt(i);
                        }

                        if (car.BlinkSide > 0)
                        {

                            // The blink timer runs from 3 down to below -3 and then wraps. The
                            // lamp is lit while the timer is positive, so a BlinkRate of 7 to 9.9
                            // gives a cycle of about 0.6 to 0.86 seconds.
                            car.BlinkTimer -= Math.Abs(car.BlinkRate) * deltaTime;
                            if (car.BlinkTimer < -3) car.BlinkTimer = 3;
                        }
                    }
                    else
                    {

                        if (car.BrakeLights > 0.05f) car.BrakeLights -= 0.8f * deltaTime;
                        else car.BrakeLights = 0;
                    }

                    // Only cars with updateCursor - updateBatch < i ≤ updateCursor get a new gap
                    // and target speed on this call. With 100 cars and a batch of 45, the windows
                    // are 56 to 100, then 11 to 55, then 1 to 10, before the cursor wraps. Other
                    // cars keep their last values but still move.
                    if (i <= updateCursor && i > updateCursor - updateBatch)
                    {

                        car.GapToLeader = -1;
                        distance = -1;
                        leaderSpeed = 0;
                        // Distance left on the current segment. Progress 0.25 on a 2000-unit
                        // segment leaves 1500. GetSignalStopDistance and the link checks below
                        // read this field.
                        remaining = (1 - car.Progress) * car.SegmentLength;

                        // The signal is checked first, so every obstacle found later only replaces
                        // its stop distance when closer.
                        if (nodes[car.NextNodeIndex].SignalKind > 0) car.GapToLeader = GetSignalStopDistance(out signalGap, out car.StopTimer, car.CarLength / 2f, car.NextNodeIndex, car.Speed, car.IsWaiting, car.StopTimer);

                        if (nodes[car.NextNodeIndex].LinkedNodes.Length != 0)
                        {

                            bool blocked = false;
                            bool hasCarLink = false;

                            // Negative links block while entities reports a train near that
                            // signal. A non-negative link blocks while another car above speed 50
                            // is heading into that node from elsewhere. A blocked car stops just
                            // before the end of its segment.
                            foreach (int link in nodes[car.NextNodeIndex].LinkedNodes)
                            {

                                if (link < 0)
                                {
                                    if (entities.IsTrainNearSignal(Math.Abs(link), car.Position))
                                    {
                                        car.GapToLeader = remaining - car.CarLength / 2f;
                                        blocked = true;
                                    }
                                }
                                else
                                {

                                    hasCarLink = true;
                                    for (int g = 0; g < cars.Count; g++)
                                    {
                                        if (cars[g].NextNodeIndex == link && cars[g].NodeIndex != car.NextNodeIndex && cars[g].Speed > 50)
                                        {

                                            car.GapToLeader = remaining - car.CarLength / 2f;
                                            blocked = true;
                                            break;
                                        }
                                    }
                                }

                                if (blocked) break;
                            }

                            // With no block, a nearby car on a linked approach also yields at the
                            // segment end when the player is on another node and moving fast. That
                            // means above 330 with the car over 1000 away, or above 165 with it
                            // over 500 away.
                            if (car.DistanceToPlayer < 2000 & hasCarLink && !blocked)
                                if (cars[0].NodeIndex != car.NodeIndex)
                                {

                                    if (cars[0].Speed > 330 && car.DistanceToPlayer > 1000) car.GapToLeader = remaining;
                                    if (cars[0].Speed > 165 && car.DistanceToPlayer > 500) car.GapToLeader = remaining;
                                }
                        }

                        nearSphere.Center = car.Position;

                        if (collisionCars != null)
                        {

                            for (int f = 0; f < collisionCars.Length; f++)
                            {

                                distance = -1;

                                // A collision car ahead on the same node counts as remaining minus
                                // its own remaining length. One on the next node counts as
                                // remaining plus its covered length. The result is reduced by 250
                                // with a floor of 1, so it still counts as an obstacle.
                                if (collisionCars[f].indexCesty == car.NodeIndex && collisionCars[f].amt > car.Progress)
                                    distance = remaining - (collisionCars[f].delka * (1 - collisionCars[f].amt));
                                else if (collisionCars[f].indexCesty == car.NextNodeIndex)
                                    distance = remaining + (collisionCars[f].delka * collisionCars[f].amt);

                                if (distance > -1)
                                {

                                    distance -= 250;
                                    if (distance < 0) distance = 1;

                                    if (distance < car.GapToLeader || car.GapToLeader == -1)
                                    {

                                        car.GapToLeader = distance;
                                        leaderSpeed = collisionCars[f].rychlost;
                                    }
                                }
                            }
                        }

                        for (int f = 0; f < cars.Count; f++)
                            if (i != f)
                            {

                                distance = -1;
                                other = cars[f];

                                // The distance to another car is taken in five cases: it is ahead
                                // on the same node, it is on the next node, it is on the alternate
                                // node the car will take, it is merging into the same next node,
                                // or it is near a junction. The first three measure along the
                                // road. The last two use straight-line distance.
                                if (other.NodeIndex == car.NodeIndex && other.Progress > car.Progress)
                                    distance = remaining - (other.SegmentLength * (1 - other.Progress));
                                else if (other.NodeIndex == car.NextNodeIndex)
                                    distance = remaining + (other.SegmentLength * other.Progress);
                                else if (nodes[car.NextNodeIndex].AltNode > -1 && car.TakeAlternate && other.NodeIndex == nodes[car.NextNodeIndex].AltNode)
                                    distance = remaining + (other.SegmentLength * other.Progress);
                                else if (car.NextNodeIndex == other.NextNodeIndex && other.NodeIndex != car.NodeIndex && nodes[car.NextNodeIndex].HasMerge)
                                {

                                    // At a merge, the car yields when the other car lies within 25
                                    // degrees of its heading, or when it has farther to go than
                                    // the other car. If the car has 800 left and the other 500,
                                    // the car yields.
                                    if (GeometryUtil.WrapAngleDifference(car.Direction.Y, GeometryUtil.ComputeBearing(car.Position, other.Position), true) < 25)
                                        distance = Vector3.Distance(car.Position, other.Position) - 80;
                                    else if (remaining > other.SegmentLength * (1 - other.Progress)) distance = Vector3.Distance(car.Position, other.Position) - 80;
                                }
                                else if (nodes[car.NodeIndex].IsJunction || nodes[car.NextNodeIndex].IsJunction)
                                {
                                    // Near a junction, another car only counts when it is inside
                                    // nearSphere, heading within 15 degrees of this car, and
                                    // within 12 degrees of straight ahead.
                                    if (nearSphere.Contains(other.Position) == ContainmentType.Contains)
                                    {

                                        float headingDiff = GeometryUtil.WrapAngleDifference(car.Direction.Y, other.Direction.Y, true);

                                        if (headingDiff < 15)
                                        {

                                            float bearingDiff = GeometryUtil.WrapAngleDifference(car.Direction.Y, GeometryUtil.ComputeBearing(car.Position, other.Position), true);
                                            if (bearingDiff < 12)
                                            {

                                                distance = Vector3.Distance(car.Position, other.Position) - 250;
                                                if (distance < 0) distance = 1;
                                            }
                                        }
                                    }
                                }

                                if (distance > -1)
                                {

                                    // CarLength is subtracted so the gap is measured to this car's
                                    // front. The smallest gap wins, and that car's speed becomes
                                    // leaderSpeed.
                                    distance -= car.CarLength;

                                    if (distance < car.GapToLeader || car.GapToLeader == -1)
                                    {

                                        car.GapToLeader = distance;
                                        leaderSpeed = other.Speed;
                                    }
                                }
                            }

                        // The player check runs only when the player's bounds are fully inside
                        // nearSphere, the player is less than 90 degrees off this car's heading,
                        // and the player may be closer than the current gap.
                        if (nearSphere.Contains(cars[0].Bounds) == ContainmentType.Contains)
                            if (GeometryUtil.WrapAngleDifference(car.Direction.Y, GeometryUtil.ComputeBearing(car.Position, cars[0].Position), true) < 90)
                                if (car.DistanceToPlayer - 400 < car.GapToLeader || car.GapToLeader == -1)
                                    car.GapToLeader = CheckPlayerAhead(car.GapToLeader, car.Position, car.SegmentLength, car.Progress, car.NodeIndex, car.NextNodeIndex, car.TakeAlternate, car.CarLength);

                        // A gap equal to signalGap comes from a kind-3 stop. A car already within
                        // 800 and faster than 220 drives on and clears IsWaiting. Otherwise it is
                        // marked stopped, with one or two flashes and a first timer of 0.5 to 1.9.
                        if (!car.IsStopped && car.GapToLeader == signalGap)
                        {
                            if (car.GapToLeader < 800 && car.Speed > 220)
                            {
                                car.GapToLeader = -1;
                                car.IsWaiting = false;
                            }
                            else
                            {
                                car.IsStopped = true;
                                flashCount = GeometryUtil.SharedRandom.Next(1, 3);
                                flashTimer = GeometryUtil.SharedRandom.Next(5, 20) / 10f;
                            }
                        }
                        else if (car.IsStopped && car.Speed < 200)
                        {

                            // The shared flash timer runs down 8 per second. Below -3 it resets,
                            // and while flashes remain it gets a new 0.8 to 2.9 on-period and the
                            // count drops by one. Flashes are drawn while the timer is positive.
                            if (flashTimer > -3) flashTimer -= 8 * deltaTime;
                            else
                            {

                                flashTimer = 0;
                                if (flashCount > 0)
                                {

                                    if (flashTimer < 0.6f)
                                    {

                                        flashTimer = GeometryUtil.SharedRandom.Next(8, 30) / 10f;
                                        flashCount--;
                                    }
                                }
                            }
                        }

                        // Within 1500 units of the segment end, the next node's limit (or the
                        // alternate's) is applied through GetNodeSpeedLimit before the target
                        // speed is computed.
                        if (remaining < 1500 && car.Speed > 0) car.DesiredSpeed = GetNodeSpeedLimit(car.DesiredSpeed, car.NextNodeIndex, car.TakeAlternate);
                        car.TargetSpeed = ComputeTargetSpeed(car.Speed, leaderSpeed, car.GapToLeader, car.DesiredSpeed);
                        car.Acceleration = ComputeAcceleration(car.TargetSpeed, (car.TargetSpeed - car.Speed));
                        // Position and bounds are refreshed from the curve for batched cars.
                        // PrevDistance keeps the previous player distance before it is updated.
                        car.Position = GetCurvePosition(car.NodeIndex, car.Progress);
                        car.Position.Y = terrain.GetHeightAt(car.Position, true) + 3;
                        car.Bounds.Center = car.Position;
                        car.PrevDistance = car.DistanceToPlayer;
                        car.DistanceToPlayer = Vector3.Distance(context.Camera.poziceVozidla, car.Position);
                    }

                    // These checks run every call, including for cars outside the batch. A gap
                    // smaller than the speed caps the speed, so gap 100 with speed 300 gives 95. A
                    // gap of 15 or less, or below -1, stops the car outright.
                    if (car.GapToLeader < car.Speed && car.GapToLeader > -1) car.Speed = car.GapToLeader - 5;
                    else if (car.Speed == 0 && car.GapToLeader < 50 && car.GapToLeader > 0) car.Acceleration = 0;
                    else if ((car.GapToLeader != -1 && car.GapToLeader < 15) || car.GapToLeader < -1)
                    {
                        car.TargetSpeed = 0;
                        car.Speed = 0;
                        car.Acceleration = 0;
                    }

                    // StopTimer decays 4 per second. While it is positive, GetSignalStopDistance
                    // keeps kind-1 cars stopped.
                    if (car.StopTimer > 0) car.StopTimer -= 4 * deltaTime;

                    // Acceleration is scaled by the car's Responsiveness. Braking always applies,
                    // but speeding up only happens below DesiredSpeed.
                    if (car.Acceleration < 0) car.Speed += car.Acceleration * car.Responsiveness * deltaTime;
                    else if (car.Acceleration > 0 && car.Speed < car.DesiredSpeed)
                        car.Speed += car.Acceleration * car.Responsiveness * deltaTime;

                    if (car.Speed < 0) car.Speed = 0;

                    if (car.Speed > 0)
                    {

                        // Progress grows by Speed × dt × 1.8 / 1.7 / SegmentLength. For speed 850,
                        // dt 0.02 and a 1000-unit segment, that is about 0.018 per call.
                        car.Progress += car.Speed * deltaTime * (1.8f / car.SegmentLength / 1.7f);

                        if (car.Progress >= 1)
                        {

                            // On reaching the end, a car is removed if its target node is a
                            // removal node, has no next segment, or takes an alternate that has no
                            // next segment.
                            if (nodes[car.NextNodeIndex].SignalState == -1 || nodes[car.NextNodeIndex].NextNode == -1 || (car.TakeAlternate && nodes[nodes[car.NextNodeIndex].AltNode].NextNode == -1))
                            {

                                cars.RemoveAt(i);
                                continue;
                            }

                            if (car.TakeAlternate)
                            {

                                car.TakeAlternate = false;
                                car.NodeIndex = (ushort)nodes[car.NextNodeIndex].AltNode;
                            }
                            else if (car.NextNodeIndex >= 0) car.NodeIndex = (ushort)car.NextNodeIndex;

                            // The overshoot is rescaled so the distance travelled is kept.
                            // Progress 1.02 on a 1000-unit segment becomes 0.02, and then 0.01 on
                            // a 2000-unit segment.
                            float previousLength = car.SegmentLength;
                            car.SegmentLength = nodes[car.NodeIndex].Length;
                            car.NextNodeIndex = nodes[car.NodeIndex].NextNode;

                            if (car.NextNodeIndex > -1)
                            {
                                // The alternate is chosen at entry. Priority 1 always takes it.
                                // Priority n ≥ 2 takes it when Random.Next(0, n) == 1, a chance of
                                // 1/n. Priority 0 never takes it.
                                if (nodes[car.NextNodeIndex].AltNode >= 0)
                                {

                                    if (nodes[car.NextNodeIndex].Priority == 1) car.TakeAlternate = true;
                                    else
                                    {
                                        if (GeometryUtil.SharedRandom.Next(0, nodes[car.NextNodeIndex].Priority) == 1) car.TakeAlternate = true;
                                    }
                                }
                            }

                            // Entering a new node clears the signal stop, so the flash and stop
                            // logic starts over at the next signal.
                            car.IsStopped = false;
                            car.Progress--;
                            car.Progress *= previousLength / car.SegmentLength;

                            // Blinker state comes from the tags. A tag of 0 or 3 on the node just
                            // entered switches it off. Otherwise the tag of the alternate or next
                            // node, when 1 or 2, chooses the side.
                            if (nodes[car.NodeIndex].SignalTypeTag == 3 || nodes[car.NodeIndex].SignalTypeTag == 0)
                            {
                                car.BlinkSide = 0;
                                car.BlinkTimer = 3;
                            }
                            else if (car.TakeAlternate)
                            {
                                byte side = nodes[nodes[car.NextNodeIndex].AltNode].SignalTypeTag;
                                if (side == 1 || side == 2) car.BlinkSide = side;
                            }
                            else if (nodes[car.NextNodeIndex].SignalTypeTag == 1 || nodes[car.NextNodeIndex].SignalTypeTag == 2) car.BlinkSide = nodes[car.NextNodeIndex].SignalTypeTag;

                            // If the next limit is more than 220 below the current one, the car
                            // targets the next limit plus 110. Otherwise it uses the current limit
                            // plus its LaneIndex offset. With a current limit of 900 and a next
                            // limit of 600, it targets 710. The result is never below 110.
                            if (nodes[car.NextNodeIndex].SpeedLimit - nodes[car.NodeIndex].SpeedLimit < -220)
                                car.DesiredSpeed = (ushort)(nodes[car.NextNodeIndex].SpeedLimit + 110);
                            else
                                car.DesiredSpeed = (ushort)Math.Truncate((float)nodes[car.NodeIndex].SpeedLimit + car.LaneIndex);

                            if (car.DesiredSpeed < 110)
                                car.DesiredSpeed = 110;

                            // Hidden cars far from the player only take the node heading, with no
                            // curve sampling.
                            if (car.BrakeLights <= 0 && car.DistanceToPlayer >= 9840)
                                car.Direction.Y = nodes[car.NodeIndex].Heading;
                        }

                        if (car.BrakeLights > 0 || car.DistanceToPlayer < 9840)
                        {

                            // A car's pose is resampled only when it is drawn or within 9840
                            // units. Above speed 440 the bearing comes from the previous position
                            // to the new one. Slower cars look 0.10 ahead, following the alternate
                            // if one was chosen.
                            if (car.Speed > 440)
                            {

                                car.FrontPosition = car.Position;
                                car.Position = GetCurvePosition(car.NodeIndex, car.Progress);
                                car.Position.Y = terrain.GetHeightAt(car.Position, true) + 3;
                                car.Direction.Y = GeometryUtil.ComputeBearing(car.FrontPosition, car.Position);
                                car.Direction.X = GeometryUtil.ComputeSpeedCorrectionVector(car.FrontPosition, car.Position, 0.003f);
                            }
                            else
                            {

                                if (car.TakeAlternate) car.FrontPosition = GetCurvePosition(car.NodeIndex, car.Progress + 0.10f, nodes[car.NextNodeIndex].AltNode);
                                else car.FrontPosition = GetCurvePosition(car.NodeIndex, car.Progress + 0.10f, car.NextNodeIndex);

                                car.FrontPosition.Y = terrain.GetHeightAt(car.FrontPosition, true) + 3;
                                car.Position = GetCurvePosition(car.NodeIndex, car.Progress);
                                car.Position.Y = terrain.GetHeightAt(car.Position, true) + 3;
                                car.Direction.Y = GeometryUtil.ComputeBearing(car.Position, car.FrontPosition);
                                car.Direction.X = GeometryUtil.ComputeSpeedCorrectionVector(car.Position, car.FrontPosition, 0.003f);
                            }

                            // The bounds centre sits 60 units ahead of the car position along its
                            // bearing.
                            car.Bounds.Center = GeometryUtil.MoveAlongHeading(car.Position, car.Direction.Y, 60f);
                        }
                    }

                    car.WasVisible = car.IsVisible;

                    // Cars beyond 59040 units, the outer edge of the spawn ring, are removed.
                    // Other cars are written back to their slot.
                    if (car.DistanceToPlayer > 59040) cars.RemoveAt(i);
                    else cars[i] = car;
                }

                updateCursor -= updateBatch;
                // When the cursor passes below zero it restarts at the top of the list, so every
                // car index gets a batched update over several calls.
                if (updateCursor < 0) updateCursor = (short)cars.Count;
                lastFrame = frame;
            }
        }

        /// <summary>
        /// pass 2 skips traffic cars and pass 6 skips parked cars. Any other value draws both.
        /// envEffect's view, projection and fog end are set once here for all envEffect draws.
        /// </summary>
        public void DrawTraffic(ushort pass = 0)
        {

            envEffect.View = context.Camera.MaticeView();
            envEffect.Projection = context.Camera.MaticeProjection();
            envEffect.FogEnd = context.Light.mlhaKonec;

            if (trafficDensity > 0)
            {

                if (pass != 2)
                {

                    // In context.Camera.rezimZrcatka mode, cars are chosen by a frustum test and
                    // drawn at full alpha, with signal flashes. Otherwise every car with
                    // BrakeLights above 0 is drawn, using that value as alpha.
                    if (context.Camera.rezimZrcatka)
                    {

                        for (ushort i = 1; i < cars.Count; i++)
                        {

                            if (context.Camera.JeKolizeFrustum(cars[i].Bounds, 1))
                            {

                                TrafficCar car = cars[i];
                                Matrix world = GeometryUtil.RotationXDegrees(car.Direction.X) * GeometryUtil.RotationYDegrees(car.Heading) * Matrix.CreateTranslation(car.Position);
                                // Traffic cars always draw headlights. Brake lamps light when
                                // Acceleration is -100 or less or Speed is below 5. Each blinker
                                // lights while its side is set and BlinkTimer is positive. A
                                // blinkPhase of -1 selects the static texture.
                                DrawVehicle(world, false, Vector3.Distance(context.Camera.PoziceKamery(), car.Position), 1, car.SteerAngle, car.WheelAngle, car.ModelIndex, car.VariantIndex, true,
                                    car.Acceleration <= -100 || car.Speed < 5, (car.BlinkSide == 1 && car.BlinkTimer > 0), (car.BlinkSide == 2 && car.BlinkTimer > 0), -1);

                                if (car.IsStopped && flashTimer > 0 && car.Speed < 200)
                                {

                                    // Two flashes sit at ModelOffset and at its X mirror, turned
                                    // -10 and +10 degrees, drawn in the car's world space.
                                    Matrix flash = GeometryUtil.RotationYDegrees(-10) * Matrix.CreateTranslation(modelSets[car.ModelIndex].ModelOffset);
                                    DrawFlash(flash * world, 3, 3);

                                    flash = GeometryUtil.RotationYDegrees(10) * Matrix.CreateTranslation(new Vector3(-modelSets[car.ModelIndex].ModelOffset.X, modelSets[car.ModelIndex].ModelOffset.Y, modelSets[car.ModelIndex].ModelOffset.Z));
                                    DrawFlash(flash * world, 3, 3);
                                }
                            }
                        }
                    }
                    else
                    {

                        for (ushort i = 1; i < cars.Count; i++)
                        {

                            if (cars[i].BrakeLights > 0)
                            {

                                TrafficCar car = cars[i];
                                Matrix world = GeometryUtil.RotationXDegrees(car.Direction.X) * GeometryUtil.RotationYDegrees(car.Heading) * Matrix.CreateTranslation(car.Position);
                                DrawVehicle(world, false, Vector3.Distance(context.Camera.PoziceKamery(), car.Position), car.BrakeLights, car.SteerAngle, car.WheelAngle, car.ModelIndex, car.VariantIndex,
                                    true, car.Acceleration <= -100 || car.Speed < 5, (car.BlinkSide == 1 && car.BlinkTimer > 0), (car.BlinkSide == 2 && car.BlinkTimer > 0), -1);
                            }
                        }
                    }
                }

                if (pass != 6)
                {

                    if (context.Camera.rezimZrcatka)
                    {

                        // Parked cars pass their NodeIndex as the paint and draw with no lights.
                        // Outside rezimZrcatka mode their alpha is the FadeAlpha eased in
                        // UpdateTraffic.
                        for (ushort i = 0; i < parkedCars.Length; i++)
                            if (context.Camera.JeKolizeFrustum(parkedCars[i].Bounds, 1))
                                DrawVehicle(parkedCars[i].WorldMatrix, true, context.Camera.VratitVzdalenost(parkedCars[i].Position), 1, 0, 0, parkedCars[i].ModelId, parkedCars[i].NodeIndex, false, false, false, false, -1);
                    }
                    else
                    {

                        for (ushort i = 0; i < parkedCars.Length; i++)
                            if (parkedCars[i].FadeAlpha > 0)
                                DrawVehicle(parkedCars[i].WorldMatrix, true, context.Camera.VratitVzdalenost(parkedCars[i].Position), parkedCars[i].FadeAlpha, 0, 0, parkedCars[i].ModelId, parkedCars[i].NodeIndex, false, false, false, false, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Draws every mesh of flashModel with flashTexture, scaled by width in X and height in Y
        /// before the world matrix. It uses the same fog and camera settings as DrawMesh.
        /// </summary>
        private void DrawFlash(Matrix world, float height, float width)
        {

            foreach (ModelMesh mesh in flashModel.Meshes)
            {

                foreach (BasicEffect effect in mesh.Effects)
                {

                    effect.FogEnabled = context.Light.jeMlha;
                    effect.FogColor = context.Light.mlhaBarva;
                    effect.FogStart = 100;
                    effect.FogEnd = context.Light.mlhaKonec;
                    effect.Texture = flashTexture;
                    effect.View = context.Camera.MaticeView();
                    effect.Projection = context.Camera.MaticeProjection();
                    effect.World = Matrix.CreateScale(width, height, 1) * world;
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// A model with a simpler body switches to DrawLodBody beyond 15000 units and then draws no
        /// shadow. Otherwise the full body is drawn, and the shadow mesh too outside rezimZrcatka
        /// mode. Models 11 and 12 get a shadow flattened to zero height and scaled 1.15 by 1.8.
        /// </summary>
        private void DrawVehicle(Matrix world, bool isParked, float cameraDistance, float alpha, float steerAngle, float wheelAngle, int model, int paint, bool headlights, bool braking, bool leftBlink, bool rightBlink, float blinkPhase)
        {

            if (modelSets[model].HasCurveModel && (cameraDistance > (isParked ? 15000 : 15000)))
                DrawLodBody(world, alpha, model, paint);
            else
            {

                DrawMainBody(world, alpha, model, paint, headlights, braking, leftBlink, rightBlink, blinkPhase);

                if (!context.Camera.rezimZrcatka)
                {

                    if (model == 11 || model == 12) DrawMesh(shadowModel.Meshes[0], Matrix.CreateScale(1.15f, 0, 1.8f) * world, alpha);
                    else DrawMesh(shadowModel.Meshes[0], world, alpha);
                }
            }

            // Wheels are requested at every distance. DrawWheels itself draws the model set's
            // ShadowModel mesh instead of wheels beyond the 15000 limit.
            DrawWheels(world, model, 0, wheelAngle, steerAngle, alpha, cameraDistance, (isParked ? 15000 : 15000));
        }

        /// <summary>
        /// Meshes whose names start with '_' or 'w' are drawn through envEffect. 'w' meshes use the
        /// body texture with paints[0] factors, and '_' meshes use the chosen paint's texture and
        /// factors. All other meshes go through DrawMesh with their own BasicEffect.
        /// </summary>
        private void DrawLodBody(Matrix world, float alpha, int model, int paint)
        {

            envEffect.Alpha = alpha;

            foreach (ModelMesh mesh in modelSets[model].BodyModel.Meshes)
            {

                if (mesh.Name[0] == '_' || mesh.Name[0] == 'w')
                {

                    envEffect.Texture = modelSets[model].BodyTexture;
                    if (mesh.Name[0] == 'w')
                    {
                        envEffect.FresnelFactor = paints[0].FresnelFactor;
                        envEffect.EnvironmentMapAmount = paints[0].EnvironmentAmount;
                    }
                    else
                    {
                        envEffect.FresnelFactor = paints[paint].FresnelFactor;
                        envEffect.EnvironmentMapAmount = paints[paint].EnvironmentAmount;
                        envEffect.Texture = paints[paint].Texture;
                    }
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {

                        // Each mesh part is drawn directly, setting vertex and index buffers and
                        // applying envEffect's first pass. ModelMesh.Draw would use the mesh's own
                        // effects instead of envEffect.
                        envEffect.World = modelSets[model].BodyBoneTransforms[mesh.ParentBone.Index] * world;
                        device.SetVertexBuffer(part.VertexBuffer, part.VertexOffset);
                        device.Indices = part.IndexBuffer;
                        envEffect.CurrentTechnique.Passes[0].Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, part.StartIndex, part.PrimitiveCount);
                    }
                }
                else DrawMesh(mesh, modelSets[model].BodyBoneTransforms[mesh.ParentBone.Index] * world, alpha);
            }
        }

        private void DrawMainBody(Matrix world, float alpha, int model, int paint, bool headlights, bool braking, bool leftBlink, bool rightBlink, float blinkPhase)
        {

            envEffect.Alpha = alpha;

            foreach (ModelMesh mesh in modelSets[model].MainModel.Meshes)
            {

                // A mesh goes through envEffect when its name starts with '_', 'w' or 'q'. The
                // first two named lamp meshes also do when neither headlights nor their blinker is
                // lit, and the third when not braking. Lit lamps take the BasicEffect path below,
                // which shows emissive textures.
                bool useEnvironment = !(mesh.Name[0] != '_' && mesh.Name[0] != 'w' && mesh.Name[0] != 'q'
                    && (mesh.Name != StringTable.GetString538() || headlights || leftBlink)
                    && (mesh.Name != StringTable.GetString539() || headlights || rightBlink))
                    || (mesh.Name == StringTable.GetString540() && !braking);

                if (useEnvironment)
                {

                    envEffect.Texture = modelSets[model].BodyTexture;

                    // Names starting with '-' or 'w' use fixed factors, with the map amount scaled
                    // by context.Light.emaOdraz. 'q' meshes use paints[0], and the rest take the
                    // chosen paint's texture.
                    if (mesh.Name[0] == '-' || mesh.Name[0] == 'w')
                    {
                        envEffect.FresnelFactor = 0.1f;
                        envEffect.EnvironmentMapAmount = 0.4f * context.Light.emaOdraz;
                    }
                    else if (mesh.Name[0] == 'q')
                    {

                        envEffect.FresnelFactor = paints[0].FresnelFactor;
                        envEffect.EnvironmentMapAmount = paints[0].EnvironmentAmount;
                    }
                    else
                    {

                        envEffect.FresnelFactor = paints[paint].FresnelFactor;
                        envEffect.EnvironmentMapAmount = paints[paint].EnvironmentAmount;
                        envEffect.Texture = paints[paint].Texture;
                    }

                    // Unlit lamp meshes drawn through envEffect get the model set's GlassTexture
                    // in place of any paint.
                    if ((mesh.Name == StringTable.GetString538() || mesh.Name == StringTable.GetString539()) || mesh.Name == StringTable.GetString540()) envEffect.Texture = modelSets[model].GlassTexture;

                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {

                        envEffect.World = modelSets[model].MainBoneTransforms[mesh.ParentBone.Index] * world;
                        device.SetVertexBuffer(part.VertexBuffer, part.VertexOffset);
                        device.Indices = part.IndexBuffer;
                        envEffect.CurrentTechnique.Passes[0].Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, part.StartIndex, part.PrimitiveCount);
                    }
                }
                else
                {

                    foreach (BasicEffect effect in mesh.Effects)
                    {

                        // For this mesh, a negative blinkPhase shows blinkTextures[0]. From 0 to
                        // 1.2 it steps every 0.2 through textures 1, 3, 1, 2, 3, 2, unlit. Above
                        // 1.2 it keeps the previously assigned texture.
                        if (mesh.Name == StringTable.GetString541() && blinkPhase < 0) effect.Texture = blinkTextures[0];

                        if (mesh.Name == StringTable.GetString541() && blinkPhase >= 0)
                        {

                            effect.AmbientLightColor = Vector3.One;
                            effect.DiffuseColor = Vector3.One;
                            effect.LightingEnabled = false;

                            if (blinkPhase < 0.2f) effect.Texture = blinkTextures[1];
                            else if (blinkPhase < 0.4f) effect.Texture = blinkTextures[3];
                            else if (blinkPhase < 0.6f) effect.Texture = blinkTextures[1];
                            else if (blinkPhase < 0.8f) effect.Texture = blinkTextures[2];
                            else if (blinkPhase < 1.0f) effect.Texture = blinkTextures[3];
                            else if (blinkPhase < 1.2f) effect.Texture = blinkTextures[2];
                        }
                        else if (mesh.Name == StringTable.GetString538() && (leftBlink | headlights))
                        {

                            // Lamp meshes are drawn unlit. A lit blinker shows BrakeTexture, and
                            // headlights alone show LightTexture.
                            effect.LightingEnabled = false;
                            if (leftBlink) effect.Texture = modelSets[model].BrakeTexture;
                            else effect.Texture = modelSets[model].LightTexture;
                        }
                        else if (mesh.Name == StringTable.GetString539() && ((rightBlink | headlights)))
                        {
                            effect.LightingEnabled = false;
                            if (rightBlink) effect.Texture = modelSets[model].BrakeTexture;
                            else effect.Texture = modelSets[model].LightTexture;
                        }
                        else if ((mesh.Name == StringTable.GetString540()) && braking)
                        {
                            effect.LightingEnabled = false;
                            effect.Texture = modelSets[model].LightTexture;
                        }
                        else
                        {
                            // Ordinary meshes use the scene's directional light with difuseV2,
                            // while DrawMesh uses difuseV1.
                            effect.LightingEnabled = true;
                            effect.DirectionalLight0.Enabled = true;
                            effect.DirectionalLight0.Direction = context.Light.smer;
                            effect.DirectionalLight0.DiffuseColor = context.Light.difuseV2;
                            effect.AmbientLightColor = context.Light.barvaV1;
                            effect.DiffuseColor = context.Light.difuseV2;
                        }

                        effect.Alpha = alpha;
                        effect.FogEnabled = context.Light.jeMlha;
                        effect.FogColor = context.Light.mlhaBarva;
                        effect.FogStart = 100;
                        effect.FogEnd = context.Light.mlhaKonec;
                        effect.View = context.Camera.MaticeView();
                        effect.Projection = context.Camera.MaticeProjection();
                        effect.World = modelSets[model].MainBoneTransforms[mesh.ParentBone.Index] * world;
                    }

                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Beyond lodDistance, one ShadowModel mesh replaces all four wheels. Otherwise, wheel 0
        /// sits at -X and wheel 1 at +X turned 180 degrees, both at Z 0. Wheels 2 and 3 repeat this
        /// at -WheelOffsetZ, adding the steering yaw and an axle mesh within 1180.8 units.
        /// </summary>
        private void DrawWheels(Matrix world, int model, float offset, float wheelAngle, float roll, float alpha, float cameraDistance, float lodDistance)
        {

            if (cameraDistance > lodDistance) DrawMesh(modelSets[model].ShadowModel.Meshes[0], world, alpha);
            else
            {

                Matrix spin = GeometryUtil.RotationXDegrees(roll);

                Matrix placement = Matrix.CreateTranslation(new Vector3(-(modelSets[model].WheelOffsetX), (modelSets[model].WheelOffsetY), 0));

                for (int wheel = 0; wheel < 4; wheel++)
                {

                    if (wheel == 1)
                    {

                        // The mirrored wheels spin with the opposite sign, because the 180-degree
                        // turn reverses their X axis.
                        spin = GeometryUtil.RotationXDegrees(-roll);
                        placement = GeometryUtil.RotationYDegrees(180) * Matrix.CreateTranslation(new Vector3(modelSets[model].WheelOffsetX, (modelSets[model].WheelOffsetY), 0));
                    }
                    else if (wheel == 2)
                    {

                        spin = GeometryUtil.RotationXDegrees(roll) * GeometryUtil.RotationYDegrees(wheelAngle);
                        placement = Matrix.CreateTranslation(new Vector3(-(modelSets[model].WheelOffsetX), (modelSets[model].WheelOffsetY), -(modelSets[model].WheelOffsetZ)));

                        if (cameraDistance < 1180.8f)
                            DrawMesh(axleModel.Meshes[0], GeometryUtil.RotationYDegrees(wheelAngle) * placement * world, alpha);
                    }
                    else if (wheel == 3)
                    {

                        spin = GeometryUtil.RotationXDegrees(-roll) * GeometryUtil.RotationYDegrees(wheelAngle);
                        placement = GeometryUtil.RotationYDegrees(180) * Matrix.CreateTranslation(new Vector3(modelSets[model].WheelOffsetX, (modelSets[model].WheelOffsetY), -(modelSets[model].WheelOffsetZ)));

                        if (cameraDistance < 1180.8f)
                            DrawMesh(axleModel.Meshes[0], GeometryUtil.RotationYDegrees(wheelAngle) * placement * world, alpha);
                    }

                    // For models 11 and 12, the pair at Z 0 uses LightModel's mesh in place of the
                    // wheel mesh.
                    if (wheel < 2 && (model == 11 || model == 12))
                        DrawMesh(modelSets[model].LightModel.Meshes[0], spin * placement * world, alpha);
                    else
                        DrawMesh(modelSets[model].WheelModel.Meshes[0], spin * placement * world, alpha);
                }
            }
        }

        /// <summary>
        /// Draws one mesh through its own BasicEffects, with scene fog, directional light and
        /// ambient colour, and the given alpha and world matrix.
        /// </summary>
        private void DrawMesh(ModelMesh mesh, Matrix world, float alpha)
        {

            foreach (BasicEffect effect in mesh.Effects)
            {

                effect.Alpha = alpha;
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
                effect.World = world;
            }

            mesh.Draw();
        }

        /// <summary>
        /// Walks the car's path in steps of 100 units, moving a 40-radius sphere along the current
        /// segment and then along the next or alternate one. When the sphere touches the player's
        /// bounds, it probes along the player's body from behind. The first overlap gives the
        /// distance from that path point to the car, minus carLength, with a floor of 0.
        /// </summary>
        private float CheckPlayerAhead(float gap, Vector3 position, float length, float progress, int node, int next, bool alternate, float carLength)
        {

            bool searching = true;
            // The first sample is already 100 units ahead. If that passes the segment end, the
            // walk starts on the following node without setting wrapped.
            progress += 100 / length;

            if (progress > 1)
            {

                progress--;

                if (alternate) node = nodes[next].AltNode;
                else node = next;

                length = nodes[node].Length;
                pathSphere.Center = nodes[node].Position;
            }
            else pathSphere.Center = GetCurvePosition(node, progress);

            bool wrapped = false;

            while (searching)
            {

                if (pathSphere.Intersects(cars[0].Bounds))
                {

                    // The probe starts GetIndex(false) units behind the player's position and
                    // moves 75 units forward per step, for probeSteps steps. A hit only counts
                    // where the path overlaps the player's body.
                    probeSphere.Center = GeometryUtil.MoveAlongHeading(cars[0].Position, cars[0].Direction.Y - 180, playerVehicle.GetIndex(false));
                    int steps = probeSteps;

                    while (steps > 0)
                    {
                        if (pathSphere.Intersects(probeSphere))
                        {
                            searching = false;
                            distance = Vector3.Distance(pathSphere.Center, position) - carLength;
                            if (distance < 0) distance = 0;

                            if (distance < gap || gap == -1)
                            {
                                gap = distance;
                                // A player found on the path is treated as a stationary leader.
                                // This writes the shared leaderSpeed, which UpdateTraffic passes
                                // on to ComputeTargetSpeed.
                                leaderSpeed = 0;
                            }

                            break;
                        }
                        probeSphere.Center = GeometryUtil.MoveAlongHeading(probeSphere.Center, cars[0].Direction.Y, 75);
                        steps--;
                    }
                }

                if (searching)
                {

                    progress += 100 / length;

                    if (progress > 1)
                    {

                        // The walk ends at its second wrap past progress 1. If the player was
                        // never touched, the gap passed in is returned unchanged.
                        if (wrapped) break;

                        progress--;

                        if (alternate) node = nodes[next].AltNode;
                        else node = next;

                        length = nodes[node].Length;
                        pathSphere.Center = nodes[node].Position;
                        wrapped = true;
                    }
                    else pathSphere.Center = GetCurvePosition(node, progress);
                }
            }

            return gap;
        }

        /// <summary>
        /// Returns how far the car may go before a signal at node stops it, or -1 if it may pass.
        /// It reads the shared remaining, and the result is reduced by half the car's length. With
        /// remaining 1000 and halfLength 200, a stop returns 800.
        /// </summary>
        private float GetSignalStopDistance(out float signalGap, out float stopTimer, float halfLength, int node, float speed, bool waiting, float currentTimer)
        {

            signalGap = -2;
            stopTimer = currentTimer;
            float stopDistance = -1;

            if (nodes[node].SignalKind == 1)
            {

                ushort aspect = gameScreen.GetAspect(nodes[node].SignalId, false);

                // Aspect 1 stops the car only while remaining is greater than its speed, so a fast
                // car already close drives through. Aspect 2 always stops it. A second signal
                // showing aspect 0 cancels the stop.
                if (aspect == 1 && remaining > speed) stopDistance = remaining;
                else if (aspect == 2) stopDistance = remaining;

                if (stopDistance > 0 && nodes[node].SignalId2 > 0)
                {

                    aspect = gameScreen.GetAspect(nodes[node].SignalId2, false);
                    if (aspect == 0) stopDistance = -1;
                }

                // A car standing at a clear signal gets a random StopTimer of 0 to 5/13. It then
                // stays held for a short moment while UpdateTraffic decays the timer.
                if (speed == 0 && stopDistance == -1 && stopTimer <= 0) stopTimer = (GeometryUtil.SharedRandom.Next(0, 6)) / 13f;
                if (stopTimer > 0) stopDistance = remaining;
            }
            else if (nodes[node].SignalKind == 2)
            {

                if (gameScreen.IsSwitchLocked(nodes[node].SignalId)) stopDistance = remaining;
            }
            else if (nodes[node].SignalKind == 3 & waiting)
            {

                if (playerVehicle.CanAccept(nodes[node].SignalId))
                {
                    stopDistance = remaining;
                    // Only this kind sets signalGap, to the same value this method returns.
                    // UpdateTraffic uses that equality to recognise the stop.
                    signalGap = remaining - halfLength;
                }
            }

            if (stopDistance > -1) stopDistance -= halfLength;
            return stopDistance;
        }

        /// <summary>
        /// Uses the alternate node's limit when alternate is set. If the desired speed is above
        /// limit - 110, the limit is returned. With limit 500, desired 450 gives 500 and desired
        /// 300 stays 300.
        /// </summary>
        private int GetNodeSpeedLimit(int desiredSpeed, int node, bool alternate)
        {

            if (alternate) node = nodes[node].AltNode;
            if (nodes[node].SpeedLimit - 110 < desiredSpeed) return nodes[node].SpeedLimit;
            else return desiredSpeed;
        }

        /// <summary>
        /// Turns a gap and a leader speed into a target speed between 0 and desiredSpeed. A gap of
        /// -1 means free road and returns the desired speed, and any gap below -1 is treated as 0.
        /// </summary>
        private float ComputeTargetSpeed(float speed, float leaderSpeed, float gap, float desiredSpeed)
        {

            float target = desiredSpeed;

            if (gap < -1) gap = 0;

            if (gap > -1)
            {

                // A slow or stationary leader (speed under 11) uses distance bands. A gap of 1500
                // at speed 400 targets 150. Under 300 the target is gap / 1.5 + 55, so a gap of
                // 100 targets about 122. A car under speed 5 with a gap under 40, or any gap of 20
                // or less, targets 0.
                if (leaderSpeed < 11)
                {

                    if (gap >= 3500) target = desiredSpeed;
                    else if (gap > 2000)
                    {
                        if (speed > 350) target = 220;
                        else target = 350;
                    }
                    else if (gap > 1000)
                    {
                        if (speed > 330) target = 150;
                        else target = 275;
                    }
                    else if (gap > 300)
                    {
                        if (speed > 200) target = 55;
                        else target = 180;
                    }
                    else if (gap > 20) target = ((speed < 5) && (gap < 40)) ? 0 : gap / 1.5f + 55;
                    else if (gap <= 20) return 0;
                }
                else
                {

                    // Against a moving leader, only a closing car is slowed. Under 200 units it
                    // targets 110 below the leader. Under 1.5 or 2.5 times the leader's speed, in
                    // units, it targets 33 below or equal to the leader. A much faster car that is
                    // still far behind targets 33 above.
                    float difference = speed - leaderSpeed;

                    if (difference >= 0)
                    {

                        if (gap < 200) target = leaderSpeed - 110;
                        else if (gap < leaderSpeed * 1.5f) target = leaderSpeed - 33;
                        else if (gap < leaderSpeed * 2.5f) target = leaderSpeed;
                        else if (difference > 110 && gap < 4000) target = leaderSpeed + 33;
                    }
                    else if (speed == 0 && gap < 120) return 0;
                }
            }

            // Targets under 22 become 0 so cars stop instead of creeping.
            if (target < 22) target = 0;
            return MathHelper.Clamp(target, 0, desiredSpeed);
        }

        /// <summary>
        /// Maps the target and the speed difference to a fixed acceleration. A stop with less than
        /// 55 to lose gives -20, and a difference within ±55 of a non-zero target gives 0. Larger
        /// drops give -100, -250 or -400, and increases give 50 or 100.
        /// </summary>
        private float ComputeAcceleration(float targetSpeed, float speedDifference)
        {

            if (targetSpeed == 0 && speedDifference > -55 && speedDifference <= 0) return -20;
            else if (targetSpeed > 0 && speedDifference < 55 && speedDifference > -55) return 0;
            else if (speedDifference < -300) return -400;
            else if (speedDifference < -200) return -250;
            else if (speedDifference < 0) return -100;
            else if (speedDifference < 100) return 50;
            else return 100;
        }

        /// <summary>
        /// Finds the node whose curve passes nearest to a position and heading, and returns its
        /// progress and length. Candidates need bounds meeting the 80-unit box, a heading within
        /// CurveLength + 10 of the node's, and the position lying that close to the node's heading.
        /// It returns 65000 when no node is a candidate.
        /// </summary>
        private ushort FindNearestNode(out float progress, out float length, Vector3 position, float heading)
        {

            searchBox.Min = position - Vector3.One * 40;
            searchBox.Max = position + Vector3.One * 40;

            float pointDistance = 0;
            progress = 0;
            length = 0;

            if (nodes.Length == 0) return 65000;

            candidateNodes.Clear();

            float bestDistance;
            ushort bestNode;

            for (ushort i = 0; i < nodes.Length; i++)
            {

                if (nodes[i].Box.Intersects(searchBox))
                {
                    if (GeometryUtil.WrapAngleDifference(heading, nodes[i].Heading, true) < nodes[i].CurveLength + 10)
                    {
                        if (GeometryUtil.WrapAngleDifference(nodes[i].Heading, GeometryUtil.ComputeBearing(nodes[i].Position, position), true) < nodes[i].CurveLength + 10) candidateNodes.Add(i);
                    }
                }
            }

            bestDistance = 500;
            bestNode = 0;

            if (candidateNodes.Count > 0)
            {

                Vector3 point = Vector3.Zero;
                bool found = false;

                for (int i = 0; i < candidateNodes.Count; i++)
                {

                    found = false;

                    // Each candidate is sampled at 100 points. Only samples closer than 80 and
                    // closer than the best so far count, and once a curve has produced a hit the
                    // scan stops at the first worse sample. If candidates exist but none comes
                    // within 80, the result is 0 with progress and length left at 0.
                    for (float t = 0; t < 1; t += .01f)
                    {
                        point = GeometryUtil.EvaluateBezier(t, nodes[candidateNodes[i]].Position, nodes[candidateNodes[i]].Handle1, nodes[candidateNodes[i]].Handle2, nodes[candidateNodes[i]].EndPoint);
                        pointDistance = Vector3.Distance(point, position);

                        if (pointDistance < bestDistance && pointDistance < 80)
                        {

                            bestNode = candidateNodes[i];
                            progress = t;
                            bestDistance = pointDistance;
                            length = nodes[candidateNodes[i]].Length;
                            found = true;
                        }
                        else if (found) break;
                    }
                }
            }
            else bestNode = 65000;

            return bestNode;
        }

        /// <summary>
        /// Picks a random model until one is chosen. Each time a model is drawn, its SpawnCounter
        /// rises until it equals SpawnMaxCount, and only then is the model returned and its counter
        /// reset. A model with SpawnMaxCount N is returned about once every N+1 draws of it. With
        /// trucksOnly set, at least one IsTruck model is needed for the loop to end.
        /// </summary>
        private int PickModel(out int paint, bool trucksOnly = false)
        {

            int model = 0;
            paint = 0;

            while (true)
            {

                model = GeometryUtil.SharedRandom.Next(0, modelSets.Length);

                if (modelSets[model].IsTruck && trucksOnly || !trucksOnly)
                {

                    if (modelSets[model].SpawnCounter == modelSets[model].SpawnMaxCount)
                    {

                        modelSets[model].SpawnCounter = 0;
                        // The paint is a random entry of the model's SpawnNodeIds, so that list
                        // must not be empty.
                        paint = modelSets[model].SpawnNodeIds[GeometryUtil.SharedRandom.Next(0, modelSets[model].SpawnNodeIds.Length)];
                        return model;
                    }
                    else modelSets[model].SpawnCounter++;
                }
            }
        }

        /// <summary>
        /// Speed offset added to the node speed limit in UpdateTraffic. Category under 2500 gives
        /// -55 to 76, under 7500 gives -77 to -1, and higher values give -165 to -56.
        /// </summary>
        private int PickLaneIndex(int model)
        {

            if (modelSets[model].Category < 2500) return GeometryUtil.SharedRandom.Next(-55, 77);
            else if (modelSets[model].Category < 7500) return GeometryUtil.SharedRandom.Next(-77, 0);
            else return GeometryUtil.SharedRandom.Next(-165, -55);
        }

        /// <summary>
        /// Multiplier on acceleration. It falls from 0.80–1.19, through 0.60–0.89, to 0.45–0.69 as
        /// Category crosses 2500 and 7500.
        /// </summary>
        private float PickResponsiveness(int model)
        {

            if (modelSets[model].Category < 2500) return GeometryUtil.SharedRandom.Next(80, 120) / 100f;
            else if (modelSets[model].Category < 7500) return GeometryUtil.SharedRandom.Next(60, 90) / 100f;
            else return GeometryUtil.SharedRandom.Next(45, 70) / 100f;
        }

        /// <summary>
        /// Places a new car at the start of node's segment, already moving at the node's speed
        /// limit. It stays hidden until UpdateTraffic's next frustum test.
        /// </summary>
        private void SpawnCar(ushort node)
        {

            int model, paint;
            model = PickModel(out paint);
            TrafficCar car = new TrafficCar();
            car.StopTimer = 0;
            car.ModelIndex = model;
            car.VariantIndex = paint;
            car.Bounds = modelSets[model].Bounds;
            car.NodeIndex = node;
            car.NextNodeIndex = nodes[node].NextNode;
            car.TakeAlternate = false;
            car.Progress = 0;
            car.DesiredSpeed = nodes[node].SpeedLimit;
            car.BrakeLights = 0;
            car.Acceleration = 0;
            car.Position = nodes[node].Position;
            car.Direction = new Vector3(0, nodes[node].Heading, 0);
            car.Heading = nodes[node].Heading;
            car.Speed = nodes[node].SpeedLimit;
            car.BlinkSide = 0;
            car.SegmentLength = nodes[node].Length;
            car.BlinkRate = GeometryUtil.SharedRandom.Next(70, 100) / 10f;
            car.IsVisible = false;
            car.WasVisible = false;
            // CarLength is random, from BaseSpacing + 40 to BaseSpacing + 139. UpdateTraffic
            // subtracts it from every gap.
            car.CarLength = (ushort)GeometryUtil.SharedRandom.Next(modelSets[model].BaseSpacing + 40, modelSets[model].BaseSpacing + 140);
            // Random.Next(1, 5) returns 1 to 4, so three cars in four are waiting cars that kind-3
            // signals can stop.
            car.IsWaiting = (GeometryUtil.SharedRandom.Next(1, 5) == 1 ? false : true);
            car.LaneIndex = PickLaneIndex(model);
            car.Responsiveness = PickResponsiveness(model);
            car.WaitFrames = 0;
            // The bounds are copied from the model set and enlarged by 10% for visibility tests.
            car.Bounds.Radius *= 1.1f;
            cars.Add(car);
        }

        /// <summary>
        /// Evaluates a node's curve at a progress value. When progress passes 1 and next names a
        /// node that itself continues, the point is taken from nodes[node].NextNode at progress -
        /// 1. The next argument is only used for that continuation check.
        /// </summary>
        private Vector3 GetCurvePosition(int node, float progress, int next = -1)
        {

            if (progress > 1 && next > -1)
            {

                if (nodes[next].NextNode > -1)
                {

                    node = nodes[node].NextNode;
                    progress--;
                }
            }

            return GeometryUtil.EvaluateBezier(progress, nodes[node].Position, nodes[node].Handle1, nodes[node].Handle2, nodes[node].EndPoint);
        }

        /// <summary>
        /// Arc length as the sum of chords over about 20000 samples, t stepping by 0.00005.
        /// LoadScene calls it once per node, so the cost is paid only at load.
        /// </summary>
        private float MeasureCurveLength(Vector3 start, Vector3 handle1, Vector3 handle2, Vector3 end)
        {

            Vector3 point = start;
            Vector3 previous = point;
            float length = 0f;

            for (float t = 0f; t <= 1; t += .00005f)
            {

                point = GeometryUtil.EvaluateBezier(t, start, handle1, handle2, end);
                length += Vector3.Distance(previous, point);
                previous = point;
            }

            return length;
        }

        /// <summary>
        /// Includes the player placeholder at cars[0], which has a NodeIndex after the first
        /// collision refresh.
        /// </summary>
        public bool HasVehicleOnNode(short node)
        {

            for (int i = 0; i < cars.Count; i++)
                if (cars[i].NodeIndex == node)
                    return true;
            return false;
        }

        /// <summary>
        /// True only when the sphere meets the player placeholder's bounds and context.FrameCounter
        /// is 1 or less.
        /// </summary>
        public bool IsInViewOfPlayer(BoundingSphere sphere)
        {

            if (sphere.Intersects(cars[0].Bounds) && context.FrameCounter <= 1) return true;
            else return false;
        }

        public Model GetVehicleModel(int index)
        {

            return modelSets[index].MainModel;
        }

        public int GetModelCount()
        {

            return modelSets.Length;
        }

        /// <summary>
        /// Linear search from a node id to its array index, returning -1 when the id is absent.
        /// </summary>
        public short FindNodeIndex(short nodeId)
        {

            for (short i = 0; i < nodes.Length; i++)
                if (nodes[i].NodeId == nodeId) return i;
            return -1;
        }

        /// <summary>
        /// Reads context.Light on each call, choosing the night cube when jeTma is set and updating
        /// fog, light direction and colours. Calling it again brings envEffect in line with the
        /// current lighting.
        /// </summary>
        public void ApplyEffectSettings()
        {

            envEffect.EnvironmentMap = context.Light.jeTma ? nightCube : dayCube;
            envEffect.Texture = paints[0].Texture;
            envEffect.EnvironmentMapSpecular = Vector3.Zero;
            envEffect.FogColor = context.Light.mlhaBarva;
            envEffect.FogStart = 0;
            envEffect.FogEnabled = context.Light.jeMlha;

            envEffect.DirectionalLight0.Enabled = true;
            envEffect.DirectionalLight0.Direction = context.Light.smer;
            envEffect.DirectionalLight0.DiffuseColor = context.Light.difuseV2;
            envEffect.DirectionalLight0.SpecularColor = Vector3.One;

            envEffect.AmbientLightColor = context.Light.barvaV1;
        }
    }
}
