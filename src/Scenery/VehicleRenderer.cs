using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Simulation2;

using System;
using System.Collections.Generic;
using System.IO;

namespace Scenery
{
    /// <summary>
    /// Vykreslení a animace vozidla
    /// </summary>
    internal class VehicleRenderer
    {
        private struct ModelInstance
        {
            public bool hasShadow;
            public Vector3 frontBogieOffset;

            public Vector3 rearBogieOffset;

            public Vector2 bogieAngles;

            public Model FrontModel;

            public Model FrontModelAlt;

            public Model RearModel;

            public Model RearModelAlt;

            public Model CoupleModel;

            public Model CoupleModelAlt;

            public Vector3 frontPosition;

            public Vector3 rearPosition;

            public float frontYaw;

            public float rearYaw;

            public float yawOffset;

            public float rearYawOffset;

            public Vector3 frontCouplingOffset;

            public Vector3 rearCouplingOffset;

            public float frontTravel;

            public float travelBase;

            public Vector3 boundsCentre;

            public bool isActive;

            public bool isVisible;

            public int bogieType;

            public int couplingType;

            public bool isReversed;

            public float wheelDistance;

            public float wheelDistanceAlt;
        }

        private struct DisplayEntry
        {
            public bool hasTertiaryColor;

            public ushort textureType;

            public ushort textureStyle;

            public ushort loopCount;

            public Matrix displayMatrix;

            public ushort frameIndex;

            public Vector3 entryOffset;

            public Vector3 entryScale;

            public Texture2D baseTexture;

            public Texture2D currentTexture;

            public string pendingText;

            public ushort textureStep;

            public float scrollTimer;

            public Color primaryColor;

            public Color secondaryColor;

            public Color tertiaryColor;
        }

        private GameScreen gameScreen;
        private SimulationContext context;
        private Matrix[] bodyMatrices = new Matrix[2];

        private Vector3 rotation = new Vector3(0f);

        private Vector3 position = new Vector3(0f);

        private Vector3 cabinOffset = new Vector3(0f);

        private Vector3 rearBodyPosition = default(Vector3);

        private Dictionary<string, Model> namedModels = new Dictionary<string, Model>();

        private Texture2D[] displayTextures;

        private TextRenderer textRenderer;

        private List<ModelInstance> bogies = new List<ModelInstance>();

        private List<DisplayEntry> displays = new List<DisplayEntry>();

        private TerrainMap terrain;

        private global::Simulation2.ModelInstance[] partModels;

        private SceneState[] wheelSets;

        private ContentManager content;

        private GraphicsDeviceManager graphics;

        private Model[] attachedModels;

        private Matrix[] attachedOffsets;

        private Matrix[] sectionMatrices;

        private ushort[] attachedBodyIndex;

        private bool texturesReady = false;

        private bool optionEnabled = true;

        private float previousPitch = 0f;

        public bool isPaused = false;

        public string sceneName = StringTable.Text48();

        private bool usesNamedModels = false;

        private bool splitSections = false;

        private bool stopOnOverstretch = true;

        private bool showPartA = false;

        private bool showPartB = false;

        private bool showPartC = false;

        private bool showPartD = false;

        private bool showPartE = false;

        private bool showPartG = false;

        private bool showPartH = false;

        private bool jointBlocked = true;

        private bool jointOverstretched = false;

        private bool showPartI = false;

        private bool hasPartG = false;

        private bool hasPartE = false;

        private bool isArticulated = false;

        private bool hasUnderbody = false;

        private bool hasRoof = false;

        private bool isSpecialVariant = false;

        private bool isMarkedVariant = false;

        private bool alternativeFont = false;

        private bool showPartJ = false;

        private bool showPartJAlt = false;

        private bool displayBacklight = false;

        private bool springActive = false;

        private int lastSecond;

        private int partFMode = 0;

        private int stateCounterB = 0;

        private int stateCounterA = 0;

        private int stateCounterC = 0;

        private ushort axleMode = 1;

        private ushort displayResetCountdown = 0;

        private int currentStopIndex = 0;

        private ushort[] routeStopThresholds;

        private float[] sectionOffsets;

        private ushort routeFrameIndex = 0;

        private ushort routeFrameCount = 0;

        private Texture2D[] frontRouteTextures;

        private Texture2D[] sideRouteTextures;

        private float pitchOffset = 0f;

        private float springPosition = 0f;

        private float springAcceleration = 0f;

        private float springVelocity = 0f;

        private float bumpOffset = 0f;

        private float averagePitch = 0f;

        private float routeFrameTimer = 1f;

        private float trackOffset = 0f;

        private float speed = 0f;

        private float suspensionFactor = 0f;

        private float steering = 0f;

        private float bumpLevel = 0f;

        private float wheelAngle;

        private float rollOffset = 0f;

        private Matrix tiltMatrix;

        private Matrix headingMatrix;

        private Matrix rollMatrix;

        private float stateValueA = 0f;

        private float stateValueB = 0f;

        private float wheelCircumference;

        private float wheelBaseRatio = 0f;

        private float distanceTravelled = 0f;

        private float previousSpeed = 0f;

        private float olderSpeed = 0f;

        private float jointAngle = 0f;

        private float previousSteering = 0f;

        private Matrix secondaryAccessoryOffset;

        private Matrix accessoryOffset;

        private float frameDelta;

        private string pendingTextCommand = StringTable.Text48();

        private string displayMode = StringTable.Text404();

        private string vehicleFolder = StringTable.Ud();

        private Vector3 lookAheadPosition;

        private Vector3 bodyPosition;

        private Model displayModel;

        private Model partModelA;

        private Model partModelB;

        private Model partModelC;

        private Model partModelD;

        private Model partModelF;

        private Model partModelE;

        private Model partModelG;

        private Model partModelH;

        private Model rearPartModelA;

        private Model rearPartModelB;

        private Model rearPartModelD;

        private Model rearPartModelC;

        private Model underbodyModel;

        private Model roofModel;

        private Model rearRoofModel;

        private Matrix lampMatrix;

        private Matrix lampBaseMatrix;

        private Vector3 jointRotation = Vector3.Zero;

        private Vector3 bodyLift = Vector3.Zero;

        private Vector3 wheelRadiusOffset;

        private Vector3 wheelOffset;

        private float tuningValueA;
        private float tuningValueB;
        private float tuningValueC = 0f;
        private float tuningValueD = 0f;

        private int[] speedSteps;

        private int speedStepCount;

        private int configCodeA;

        private int configCodeB;

        private int configCodeC = 0;

        private int configCodeD = 13;

        private int[] sectionSeeds = new int[20];

        private int[] displayRange = new int[2];

        private bool isAlternativeType = false;

        private bool useAlternativeLayout = false;

        private int[] lookAhead = new int[2];

        private float[] sectionParams = new float[4];

        private BasicEffect vertexColorEffect;

        public VehicleRenderer(ContentManager content, GraphicsDeviceManager graphics, GameScreen gameScreen, SimulationContext context, TerrainMap terrain)
        {
            this.terrain = terrain;
            this.textRenderer = new TextRenderer(content, graphics, false);
            this.graphics = graphics;
            this.content = content;
            this.gameScreen = gameScreen;
            this.context = context;
        }

        /// <summary>
        /// Načtení konfigurace vozidla a jeho modelů
        /// </summary>
        public void Load(string[] args, string folder)
        {
            folder = StringTable.Ue();
            this.partModels = new global::Simulation2.ModelInstance[50];
            for (ushort i = 0; i < this.partModels.Length; i++)
            {
                this.partModels[i] = default(global::Simulation2.ModelInstance);
            }
            this.attachedBodyIndex = new ushort[0];
            this.attachedModels = new Model[0];
            this.attachedOffsets = new Matrix[0];
            string block = StringTable.Text48();
            this.displayModel = this.content.Load<Model>(StringTable.UF());
            this.textRenderer.LoadTextures();
            this.vertexColorEffect = new BasicEffect(this.graphics.GraphicsDevice);
            this.vertexColorEffect.VertexColorEnabled = true;
            this.position = new Vector3(-113721f, 3317f, -68292f);
            this.rotation.Y = 117f;
            if (args.Length == 4)
            {
                this.jointRotation.Y = Convert.ToInt16(args[3]);
                this.jointAngle = this.jointRotation.Y;
                this.steering = this.jointRotation.Y * -0.8f;
                this.previousSteering = this.steering;
            }
            float[] axleDistances = new float[2];
            this.vehicleFolder = StringTable.GetString603() + folder;
            this.isSpecialVariant = false;
            Stream stream = TitleContainer.OpenStream(StringTable.Uf() + this.vehicleFolder + StringTable.Text239());
            StreamReader reader = new StreamReader(stream);
            while (reader.Peek() > -1)
            {
                string line = reader.ReadLine();
                string[] parts = line.Split(' ');
                if (line != StringTable.Text100())
                {
                    parts[1] = parts[1].Replace(StringTable.Text141(), StringTable.Text48());
                    parts[1] = parts[1].Replace(StringTable.Text142(), StringTable.Text48());
                    if (parts[1] == StringTable.UG())
                    {
                        block = parts[0];
                    }
                    else
                    {
                        block = block + StringTable.Ri() + line.Trim();
                    }
                }
                else
                {
                    this.ParseLine(block);
                    block = StringTable.Text48();
                }

                string key = parts[0];
                if (key == StringTable.Ug())
                {
                    this.isSpecialVariant = true;
                }
                else if (key == StringTable.UH())
                {
                    this.configCodeD = Convert.ToInt16(parts[1]);
                }
                else if (key == StringTable.Uh())
                {
                    this.wheelOffset = new Vector3(GeometryUtil.ParseMetersToInches(parts[1]), 0f, 0f);
                }
                else if (key == StringTable.UI())
                {
                    this.wheelRadiusOffset = new Vector3(0f, GeometryUtil.ParseMetersToInches(parts[1]), 0f);
                }
                else if (key == StringTable.Ui())
                {
                    this.isArticulated = parts[1] != StringTable.Text404();
                }
                else if (key == StringTable.UJ())
                {
                    this.configCodeA = Convert.ToInt16(parts[1]);
                }
                else if (key == StringTable.Uj())
                {
                    this.tuningValueB = Convert.ToSingle(parts[1]);
                }
                else if (key == StringTable.UK())
                {
                    this.tuningValueC = Convert.ToSingle(parts[1]);
                }
                else if (key == StringTable.Uk())
                {
                    this.tuningValueD = Convert.ToSingle(parts[1]) * 1.3f;
                }
                else if (key == StringTable.UL())
                {
                    this.tuningValueA = Convert.ToSingle(parts[1]);
                }
                else if (key == StringTable.Ul())
                {
                    this.sectionParams[1] = GeometryUtil.ParseMetersToInches(parts[1]);
                }
                else if (key == StringTable.UM())
                {
                    this.sectionParams[2] = GeometryUtil.ParseMetersToInches(parts[1]);
                }
                else if (key == StringTable.Um())
                {
                    this.configCodeC = Convert.ToInt16(parts[1]);
                }
                else if (key == StringTable.UN())
                {
                    this.isAlternativeType = parts[1] == StringTable.Text94();
                }
                else if (key == StringTable.Text143())
                {
                    this.usesNamedModels = true;
                }
                else if (key == StringTable.Un())
                {
                    this.isMarkedVariant = true;
                }
                else if (key == StringTable.UO())
                {
                    this.optionEnabled = parts[1] == StringTable.Text94();
                }
                else if (key == StringTable.Uo())
                {
                    this.useAlternativeLayout = parts[1] == StringTable.Text94();
                }

                if (!this.usesNamedModels)
                {
                    if (key == StringTable.Text144())
                    {
                        this.partModelA = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text145())
                    {
                        this.rearPartModelA = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text146())
                    {
                        this.partModelB = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text147())
                    {
                        this.rearPartModelB = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text148())
                    {
                        this.rearPartModelC = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text149())
                    {
                        this.partModelD = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text150())
                    {
                        this.rearPartModelD = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text151())
                    {
                        this.partModelF = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (key == StringTable.Text152())
                    {
                        this.partModelH = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    }

                    if (parts[0] == StringTable.Text155())
                    {
                        try
                        {
                            this.partModelC = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                        }
                        catch
                        {
                        }
                    }
                    else if (parts[0] == StringTable.Text153())
                    {
                        this.partModelE = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                        this.hasPartE = true;
                    }
                    if (parts[0] == StringTable.Text156() && parts[1] != StringTable.Text157())
                    {
                        this.partModelG = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                        this.hasPartG = true;
                    }
                }
                else if (parts[0] == StringTable.Text158())
                {
                    string[] modelParts = parts[1].Split('/');
                    this.namedModels.Add(modelParts[1], this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text197() + modelParts[0]));
                    if (modelParts[1] == StringTable.Text194())
                    {
                        this.hasPartE = true;
                    }
                }

                if (parts[0] == StringTable.Text114())
                {
                    this.partModels[4] = new global::Simulation2.ModelInstance(this.content, StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1], true);
                }

                if (parts[0] == StringTable.UP())
                {
                    this.underbodyModel = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    this.hasUnderbody = true;
                }
                else if (parts[0] == StringTable.Up())
                {
                    this.roofModel = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    this.hasRoof = true;
                }
                else if (parts[0] == StringTable.UQ())
                {
                    this.rearRoofModel = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + parts[1]);
                    this.hasRoof = true;
                }
                else if (parts[0] == StringTable.Uq())
                {
                    string[] lampParts = parts[1].Split('/');
                    float lampAngle = 20f;
                    Vector3 lampOffset = new Vector3(0f);
                    this.partModels[8] = new global::Simulation2.ModelInstance(this.content, StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + lampParts[0], true);
                    if (lampParts.Length == 5)
                    {
                        lampAngle = Convert.ToSingle(lampParts[4]);
                    }
                    lampOffset.X = (int)GeometryUtil.ParseMetersToInches(lampParts[1]);
                    lampOffset.Y = (int)GeometryUtil.ParseMetersToInches(lampParts[2]);
                    lampOffset.Z = (int)(GeometryUtil.ParseMetersToInches(lampParts[3]) * -1f);
                    this.lampMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(lampAngle)) * Matrix.CreateTranslation(lampOffset);
                }

                if (parts[0] == StringTable.UR())
                {
                    this.partModels[0] = new global::Simulation2.ModelInstance(this.content, StringTable.Ur() + parts[1] + StringTable.US(), true);
                    this.partModels[1] = new global::Simulation2.ModelInstance(this.content, StringTable.Ur() + parts[1] + StringTable.Us(), true);
                }

                if (parts[0] == StringTable.UT())
                {
                    string[] wheelModels = parts[1].Split('/');
                    int slot = 0;
                    foreach (string wheelModel in wheelModels)
                    {
                        this.partModels[slot] = new global::Simulation2.ModelInstance(this.content, StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + wheelModel, true);
                        slot++;
                        if (slot > 1)
                        {
                            slot = 1;
                        }
                    }
                }

                if (parts[0] == StringTable.Ut())
                {
                    string[] aheadParts = parts[1].Split('/');
                    this.lookAhead[0] = (int)GeometryUtil.ParseMetersToInches(aheadParts[0]);
                    this.lookAhead[1] = (int)GeometryUtil.ParseMetersToInches(aheadParts[1]);
                }

                if (parts[0] == StringTable.UU())
                {
                    string[] sectionParts = parts[1].Split('/');
                    string[] sectionModels = sectionParts[1].Split(':');
                    this.partModels[5] = new global::Simulation2.ModelInstance(this.content, StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + sectionModels[0], true);
                    this.partModels[6] = new global::Simulation2.ModelInstance(this.content, StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + sectionModels[1], true);
                    this.partModels[7] = new global::Simulation2.ModelInstance(this.content, StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + sectionParts[2], true);
                    for (int i = 0; i < this.sectionSeeds.Length; i++)
                    {
                        this.sectionSeeds[i] = GeometryUtil.SharedRandom.Next(5, 7);
                    }
                    this.sectionParams[0] = GeometryUtil.ParseMetersToInches(sectionParts[3]);
                    this.sectionParams[1] = Convert.ToSingle(sectionParts[4]);
                    this.sectionParams[2] = GeometryUtil.ParseMetersToInches(sectionParts[5]);
                    this.sectionParams[3] = GeometryUtil.ParseMetersToInches(sectionParts[6]);
                    this.sectionMatrices = new Matrix[(int)this.sectionParams[1] + 1];
                    this.splitSections = false;
                    if (sectionParts.Length == 8)
                    {
                        this.splitSections = sectionParts[7] == StringTable.Text94();
                    }
                    if (this.splitSections)
                    {
                        this.sectionOffsets = new float[(int)(this.sectionParams[1] / 2f) + 1];
                    }
                    else
                    {
                        this.sectionOffsets = new float[(int)(this.sectionParams[1] + 1f)];
                    }
                    for (ushort i = 0; i < this.sectionOffsets.Length; i++)
                    {
                        this.sectionOffsets[i] = 0f;
                    }
                }

                if (parts[0] == StringTable.Uu())
                {
                    string[] codeParts = parts[1].Split('/');
                    this.configCodeB = Convert.ToInt16(codeParts[0]);
                }

                if (parts[0] == StringTable.qg())
                {
                    string[] stepParts = parts[1].Split('/');
                    this.speedStepCount = stepParts.Length;
                    this.speedSteps = new int[this.speedStepCount];
                    for (int i = 0; i < this.speedStepCount; i++)
                    {
                        this.speedSteps[i] = (int)GeometryUtil.ParseSpeedConverted(stepParts[i]);
                    }
                }

                if (parts[0] == StringTable.UV())
                {
                    string[] cabinParts = parts[1].Split('/');
                    this.cabinOffset.Z = GeometryUtil.ParseMetersToInches(cabinParts[0]) * -1f;
                    this.cabinOffset.Y = GeometryUtil.ParseMetersToInches(cabinParts[1]);
                    this.cabinOffset.X = GeometryUtil.ParseMetersToInches(cabinParts[2]) * -1f;
                }

                if (parts[0] != StringTable.Uv())
                {
                    if (parts[0] == StringTable.UW())
                    {
                        string[] axleParts = parts[1].Split('/');
                        this.wheelSets = new SceneState[axleParts.Length];
                        for (ushort i = 0; i < axleParts.Length; i++)
                        {
                            string[] axleValues = axleParts[i].Split(':');
                            SceneState wheelSet = new SceneState();
                            wheelSet.Size = Vector3.Zero;
                            wheelSet.SizeOffset = Vector3.Zero;
                            wheelSet.Scale = Vector3.Zero;
                            wheelSet.ThresholdScale = 0f;
                            wheelSet.LaneIndex = Convert.ToUInt16(axleValues[0]);
                            wheelSet.Origin = new Vector3(0f, 0f, Convert.ToSingle(axleValues[3]));
                            wheelSet.OriginOffset = this.wheelOffset;
                            wheelSet.Heading = 0f;
                            wheelSet.Elevation = 0f;
                            wheelSet.Distance = 0f;
                            wheelSet.Duration = 0f;
                            wheelSet.IsBlocked = true;
                            wheelSet.SegmentIndex = 1;
                            if (wheelSet.LaneIndex == 1 || wheelSet.LaneIndex == 2)
                            {
                                wheelSet.SegmentIndex = 0;
                            }
                            this.wheelSets[i] = wheelSet;
                            if (axleValues[0] == StringTable.Text94())
                            {
                                axleDistances[0] = Convert.ToSingle(axleValues[3]);
                            }
                            else if (axleValues[0] == StringTable.GetString529())
                            {
                                axleDistances[1] = Convert.ToSingle(axleValues[3]);
                            }
                        }
                    }
                    else if (parts[0] == StringTable.Uw())
                    {
                        string[] rangeParts = parts[1].Split('/');
                        this.displayRange[0] = Convert.ToInt16(rangeParts[0]);
                        this.displayRange[1] = Convert.ToInt16(rangeParts[1]);
                    }
                    else if (parts[0].IndexOf(StringTable.UX()) != -1)
                    {
                        string[] bogieParts = parts[1].Split('/');
                        int travel = MathHelper.Clamp((int)Convert.ToInt16(bogieParts[12]), 30, 130);
                        float frontDistance = (int)MathHelper.Clamp(Convert.ToSingle(bogieParts[10]), 0f, 4f);
                        float rearDistance = (int)MathHelper.Clamp(Convert.ToSingle(bogieParts[11]), 0f, 4f);
                        int partCount = bogieParts.Length;
                        ModelInstance item = default(ModelInstance);
                        item.isActive = false;
                        item.yawOffset = 0f;
                        item.rearYawOffset = 0f;
                        item.frontCouplingOffset = new Vector3(0f);
                        item.rearCouplingOffset = new Vector3(0f);
                        item.isReversed = false;
                        item.FrontModelAlt = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + bogieParts[6]);
                        item.FrontModel = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + bogieParts[7]);
                        if (partCount >= 15)
                        {
                            item.RearModel = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + bogieParts[14]);
                            item.RearModelAlt = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + bogieParts[13]);
                            item.frontBogieOffset = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[17]), 0f, GeometryUtil.ParseMetersToInches(bogieParts[18]));
                            item.rearBogieOffset = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[15]), 0f, GeometryUtil.ParseMetersToInches(bogieParts[16]));
                            Vector3 couplingPoint = new Vector3(GeometryUtil.ParseMetersToInches(StringTable.Ux()), 0f, GeometryUtil.ParseMetersToInches(StringTable.UY()));
                            Vector3 origin = new Vector3(0f);
                            item.bogieAngles.X = Vector3.Distance(origin, couplingPoint);
                            item.bogieAngles.Y = GeometryUtil.ComputeBearing(origin, couplingPoint) - 180f;
                        }
                        if (partCount >= 21)
                        {
                            item.CoupleModel = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + bogieParts[20]);
                            item.CoupleModelAlt = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + bogieParts[19]);
                            item.frontBogieOffset = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[17]), 0f, GeometryUtil.ParseMetersToInches(bogieParts[18]));
                            item.rearBogieOffset = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[15]), 0f, GeometryUtil.ParseMetersToInches(bogieParts[16]));
                            item.bogieAngles = new Vector2(0f);
                            Vector3 couplingPoint = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[21]), 0f, GeometryUtil.ParseMetersToInches(bogieParts[22]));
                            Vector3 origin = new Vector3(0f);
                            item.bogieAngles.X = Vector3.Distance(origin, couplingPoint);
                            item.bogieAngles.Y = GeometryUtil.ComputeBearing(origin, couplingPoint) - 180f;
                        }
                        item.frontPosition = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[3]), GeometryUtil.ParseMetersToInches(bogieParts[4]), GeometryUtil.ParseMetersToInches(bogieParts[5]));
                        item.rearPosition = new Vector3(GeometryUtil.ParseMetersToInches(bogieParts[0]), GeometryUtil.ParseMetersToInches(bogieParts[1]), GeometryUtil.ParseMetersToInches(bogieParts[2]));
                        item.bogieType = Convert.ToInt16(bogieParts[9]);
                        item.couplingType = Convert.ToInt16(bogieParts[8]);
                        item.travelBase = GeometryUtil.SharedRandom.Next(travel - 10, travel + 10);
                        item.frontTravel = item.travelBase - 5f;
                        item.wheelDistance = frontDistance;
                        item.wheelDistanceAlt = item.wheelDistance;
                        if (item.bogieType == 1 || item.bogieType == 3)
                        {
                            item.frontYaw = -90f;
                            item.rearYaw = 270f;
                            if (item.bogieType == 3)
                            {
                                item.frontCouplingOffset = GeometryUtil.MoveAlongHeading(item.frontPosition, item.frontYaw + item.bogieAngles.Y - 90f, item.bogieAngles.X);
                                item.rearCouplingOffset = GeometryUtil.MoveAlongHeading(item.rearPosition, item.rearYaw - item.bogieAngles.Y - 270f, item.bogieAngles.X);
                            }
                        }
                        this.bogies.Add(item);
                    }
                    else if (parts[0] == StringTable.Uy())
                    {
                        string[] accessoryParts = parts[1].Split('/');
                        if (accessoryParts[0] == StringTable.UZ())
                        {
                            this.partModels[2] = new global::Simulation2.ModelInstance(this.content, StringTable.Ur() + accessoryParts[0] + StringTable.Uz(), true);
                            this.accessoryOffset = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(accessoryParts[1], accessoryParts[2], accessoryParts[3], true));
                        }
                        else if (accessoryParts[0] == StringTable.uA())
                        {
                            this.partModels[2] = new global::Simulation2.ModelInstance(this.content, StringTable.Ur() + accessoryParts[0] + StringTable.ua(), true);
                            this.accessoryOffset = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(accessoryParts[1], accessoryParts[2], accessoryParts[3], true));
                            this.partModels[3] = new global::Simulation2.ModelInstance(this.content, StringTable.Ur() + accessoryParts[0] + StringTable.uB(), true);
                            this.secondaryAccessoryOffset = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(accessoryParts[4], accessoryParts[5], accessoryParts[6], true));
                        }
                    }
                }
            }
            reader.Close();

            SceneState[] loadedWheelSets = this.wheelSets;
            this.wheelSets = new SceneState[loadedWheelSets.Length];
            for (ushort slot = 0; slot < loadedWheelSets.Length; slot++)
            {
                for (ushort i = 0; i < loadedWheelSets.Length; i++)
                {
                    ushort lane = loadedWheelSets[i].LaneIndex;
                    if ((slot == 0 && lane == 1) || (slot == 1 && lane == 0) || (slot == 2 && lane == 2) || (slot == 2 && lane == 3))
                    {
                        this.wheelSets[slot] = loadedWheelSets[i];
                    }
                }
            }
            for (ushort i = 0; i < this.wheelSets.Length; i++)
            {
                if (this.wheelSets[i].LaneIndex == 2)
                {
                    this.axleMode = 2;
                    this.wheelSets[1].IsBlocked = false;
                }
            }
            this.displayTextures = new RenderTarget2D[this.displays.Count];
            this.wheelBaseRatio = axleDistances[0] / axleDistances[1];
            this.wheelCircumference = 2f * this.wheelRadiusOffset.Y * SimConstants.Pi;
        }

        /// <summary>
        /// Aktualizace pohybu, podvozků a kloubu v každém snímku
        /// </summary>
        public void Update(GameTime gameTime, KeyboardState keyboard, MouseState mouse, float elapsed)
        {
            this.frameDelta = elapsed;
            int totalSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

            this.lookAheadPosition = GeometryUtil.MoveAlongHeading(this.position, this.rotation.Y, this.lookAhead[0]);
            if (totalSeconds != this.lastSecond)
            {
                if (!this.texturesReady)
                {
                    this.RefreshTextures();
                    this.texturesReady = true;
                    if (!(this.displays[0].textureType > 1))
                    {
                        this.UpdateTextures(StringTable.oZ(), StringTable.ub(), StringTable.ub(), StringTable.oZ(), false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
                        this.pendingTextCommand = StringTable.Text48();
                    }
                    this.UpdateTextureAnimation(elapsed, true);
                }
                if (this.displayResetCountdown > 0)
                {
                    this.displayResetCountdown--;
                    if (this.displayResetCountdown == 0)
                    {
                        DisplayEntry entry = this.displays[0];
                        if (entry.textureType == 1)
                        {
                            this.displayBacklight = false;
                        }
                        else if (entry.textureType >= 2)
                        {
                            this.UpdateTextures(StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
                            this.displayBacklight = false;
                        }
                    }
                }
            }
            if (this.routeFrameCount > 0 && this.displayBacklight)
            {
                this.routeFrameTimer -= 1f * elapsed;
                if (this.routeFrameTimer < 0f)
                {
                    this.routeFrameTimer = 2.5f;
                    this.routeFrameIndex++;
                    if (this.routeFrameIndex >= this.routeFrameCount)
                    {
                        this.routeFrameIndex = 1000;
                        for (ushort i = 0; i < this.routeStopThresholds.Length; i++)
                        {
                            if (this.routeStopThresholds[i] > this.currentStopIndex)
                            {
                                this.routeFrameIndex = i;
                                break;
                            }
                        }
                    }
                    this.routeFrameIndex = (ushort)MathHelper.Clamp((int)this.routeFrameIndex, 0, this.routeFrameCount - 1);
                }
            }
            this.UpdateTextureAnimation(elapsed, false);
            if (this.trackOffset > 1f && this.speed > 0f)
            {
                this.speed = 0f;
            }
            else if (this.trackOffset < -1f && this.speed < 0f)
            {
                this.speed = 0f;
            }
            if (this.trackOffset < -1f)
            {
                if (this.speed < 0f)
                {
                    this.speed = 0f;
                }
                else
                {
                    this.trackOffset += this.speed * elapsed;
                }
            }
            else if (this.trackOffset > 1f)
            {
                if (this.speed > 0f)
                {
                    this.speed = 0f;
                }
                else
                {
                    this.trackOffset += this.speed * elapsed;
                }
            }
            if (this.steering != 0f)
            {
                float sideOffset = this.wheelOffset.X * this.steering / 45f;
                float sideHeading = ((this.steering > 0f) ? (this.rotation.Y + 90f) : (this.rotation.Y - 90f));
                Vector3 pivot = GeometryUtil.MoveAlongHeading(this.position, sideHeading, sideOffset);
                pivot = GeometryUtil.MoveAlongHeading(pivot, this.rotation.Y, this.speed * elapsed);
                this.position = GeometryUtil.MoveAlongHeading(pivot, sideHeading - 180f, sideOffset);
            }
            else
            {
                this.position = GeometryUtil.MoveAlongHeading(this.position, this.rotation.Y, this.speed * elapsed);
            }
            this.rotation.Y += this.steering * this.speed * 0.3f * elapsed * elapsed;
            if (this.rotation.Y < 0f)
            {
                this.rotation.Y += 360f;
            }
            if (this.rotation.Y > 360f)
            {
                this.rotation.Y -= 360f;
            }
            if (this.speed < 0f && this.isArticulated)
            {
                if (Math.Abs(this.jointRotation.Y) > 60f)
                {
                    if (this.stopOnOverstretch)
                    {
                        this.jointOverstretched = true;
                    }
                    else
                    {
                        this.jointBlocked = true;
                    }
                }
                else
                {
                    float delta = this.steering * (this.speed / SimConstants.GainTable[0]) * elapsed / SimConstants.GainTable[1];
                    this.jointAngle -= delta;
                    this.jointAngle -= this.jointAngle * (this.speed / SimConstants.GainTable[0]) * elapsed * SimConstants.GainTable[2];
                    this.jointRotation.Y = this.jointAngle * -1f;
                }
            }
            else
            {
                float delta = this.steering * (this.speed / SimConstants.GainTable[0]) * elapsed / SimConstants.GainTable[1];
                this.jointAngle -= this.jointAngle * (this.speed / SimConstants.GainTable[0]) * elapsed * SimConstants.GainTable[3];
                this.jointAngle -= delta;
                this.jointRotation.Y = this.jointAngle * -1f;
            }
            if (this.springVelocity != 0f)
            {
                this.springPosition = GeometryUtil.StepSpring(elapsed, 2f, 14f, this.springPosition, this.springVelocity, this.springAcceleration, this.springActive, out this.springVelocity, out this.springAcceleration, out this.springActive);
            }
            this.rotation.Z = 0f;
            for (ushort index = 0; index < this.wheelSets.Length; index++)
            {
                SceneState wheelSet = this.wheelSets[index];
                if (wheelSet.LaneIndex == 0)
                {
                    wheelSet.Scale = this.position;
                }
                else if (wheelSet.LaneIndex == 3)
                {
                    wheelSet.Scale = this.rearBodyPosition + Vector3.Transform(wheelSet.Origin, GeometryUtil.RotationXDegrees(this.rotation.X - this.jointRotation.X) * GeometryUtil.RotationYDegrees(this.rotation.Y - this.jointRotation.Y));
                }
                else
                {
                    wheelSet.Scale = this.position + Vector3.Transform(wheelSet.Origin, GeometryUtil.RotationXDegrees(this.rotation.X) * GeometryUtil.RotationYDegrees(this.rotation.Y));
                }
                if (wheelSet.LaneIndex == 3)
                {
                    wheelSet.Size = wheelSet.Scale + Vector3.Transform(wheelSet.OriginOffset, GeometryUtil.RotationXDegrees(wheelSet.ThresholdScale) * GeometryUtil.RotationYDegrees(this.rotation.Y - this.jointRotation.Y));
                    wheelSet.SizeOffset = wheelSet.Scale + Vector3.Transform(-wheelSet.OriginOffset, GeometryUtil.RotationXDegrees(wheelSet.ThresholdScale) * GeometryUtil.RotationYDegrees(this.rotation.Y - this.jointRotation.Y));
                }
                else
                {
                    wheelSet.Size = wheelSet.Scale + Vector3.Transform(wheelSet.OriginOffset, GeometryUtil.RotationXDegrees(wheelSet.ThresholdScale) * GeometryUtil.RotationYDegrees(this.rotation.Y));
                    wheelSet.SizeOffset = wheelSet.Scale + Vector3.Transform(-wheelSet.OriginOffset, GeometryUtil.RotationXDegrees(wheelSet.ThresholdScale) * GeometryUtil.RotationYDegrees(this.rotation.Y));
                }
                wheelSet.Size.Y = this.terrain.GetHeightAt(wheelSet.Size, true) + 3f;
                wheelSet.SizeOffset.Y = this.terrain.GetHeightAt(wheelSet.SizeOffset, true) + 3f;
                wheelSet.ThresholdScale = GeometryUtil.ComputeSpeedCorrection(wheelSet.Size.Y, wheelSet.SizeOffset.Y, Math.Abs(wheelSet.OriginOffset.X * 2f), 0.003f);
                wheelSet.Scale.Y = (wheelSet.Size.Y + wheelSet.SizeOffset.Y) / 2f;
                wheelSet.Heading += wheelSet.Size.Y - wheelSet.Distance;
                wheelSet.Elevation += wheelSet.SizeOffset.Y - wheelSet.Duration;
                if (Math.Abs(wheelSet.Acceleration) < 0.1f && (wheelSet.ProgressRate != wheelSet.DurationLeft || wheelSet.Threshold != wheelSet.Progress))
                {
                    float impulse = Math.Abs(wheelSet.ProgressRate - wheelSet.DurationLeft);
                    float impulse2 = Math.Abs(wheelSet.Threshold - wheelSet.Progress);
                    impulse = (impulse + impulse2) / 2f * (this.suspensionFactor / 500f);
                    if (wheelSet.DurationLeft > 0f || wheelSet.Progress > 0f)
                    {
                        wheelSet.Acceleration = impulse;
                    }
                    else if (wheelSet.DurationLeft < 0f || wheelSet.Progress < 0f)
                    {
                        wheelSet.Acceleration = 0f - impulse;
                    }
                    if (wheelSet.MaxSpeed > wheelSet.Acceleration)
                    {
                        wheelSet.IsActive = false;
                    }
                    else
                    {
                        wheelSet.IsActive = true;
                    }
                }
                if (index == 0)
                {
                    if (this.suspensionFactor > 0f && this.bumpLevel / 30f > this.bumpOffset)
                    {
                        this.bumpOffset += 10f * elapsed;
                    }
                    if (this.bumpLevel / 30f < this.bumpOffset)
                    {
                        this.bumpOffset -= 10f * elapsed;
                    }
                    if (this.speed <= 2f && this.previousSpeed > this.speed && this.bumpOffset > 0f && Math.Abs(wheelSet.Acceleration) < 0.01f)
                    {
                        wheelSet.MaxSpeed = this.bumpOffset;
                        wheelSet.Acceleration = this.bumpOffset / -3f;
                        wheelSet.Braking = 0f;
                        wheelSet.IsActive = false;
                        if (Math.Abs(this.wheelSets[1].Acceleration) < 0.01f)
                        {
                            this.wheelSets[1].Acceleration = this.bumpOffset / 3f;
                            this.wheelSets[1].Braking = 0f;
                            this.wheelSets[1].IsActive = true;
                        }
                        if (this.isArticulated)
                        {
                            this.springPosition = 0f;
                            this.springVelocity = this.bumpOffset;
                            this.springAcceleration = 0f;
                            wheelSet.IsActive = true;
                        }
                        this.bumpOffset = 0f;
                    }
                }
                wheelSet.MaxSpeed = GeometryUtil.StepSpring(elapsed, 2.5f, 9f, wheelSet.MaxSpeed, wheelSet.Acceleration, wheelSet.Braking, wheelSet.IsActive, out wheelSet.Acceleration, out wheelSet.Braking, out wheelSet.IsActive);
                wheelSet.Distance = wheelSet.Size.Y;
                wheelSet.Duration = wheelSet.SizeOffset.Y;
                wheelSet.Heading = GeometryUtil.ApplyDamping(elapsed, wheelSet.Heading, this.suspensionFactor / this.speedSteps[this.speedSteps.Length - 1]);
                wheelSet.Elevation = GeometryUtil.ApplyDamping(elapsed, wheelSet.Elevation, this.suspensionFactor / this.speedSteps[this.speedSteps.Length - 1]);
                wheelSet.Weight = GeometryUtil.ComputeSpeedCorrection(wheelSet.Size.Y - wheelSet.Heading - wheelSet.MaxSpeed - ((index == 0) ? this.bumpOffset : 0f), wheelSet.SizeOffset.Y - wheelSet.Elevation - wheelSet.MaxSpeed - ((index == 0) ? this.bumpOffset : 0f), Math.Abs(wheelSet.OriginOffset.X * 2f), 0.003f);
                wheelSet.ScaleOffset = wheelSet.Scale;
                wheelSet.ScaleOffset.Y = (wheelSet.Size.Y - wheelSet.Heading - wheelSet.MaxSpeed - ((index == 0) ? this.bumpOffset : 0f) + (wheelSet.SizeOffset.Y - wheelSet.Elevation - wheelSet.MaxSpeed - ((index == 0) ? this.bumpOffset : 0f))) / 2f;
                if (index == 1)
                {
                    wheelSet.ScaleOffset.Y += this.pitchOffset * -2.1f;
                }
                if (wheelSet.IsBlocked && wheelSet.LaneIndex < 3)
                {
                    this.rotation.Z += wheelSet.Weight;
                }
                else
                {
                    this.jointRotation.Z = wheelSet.Weight;
                }
                if (wheelSet.LaneIndex == 3)
                {
                    this.tiltMatrix = GeometryUtil.RotationYDegrees(this.rotation.Y - this.jointRotation.Y);
                }
                else
                {
                    this.tiltMatrix = GeometryUtil.RotationYDegrees(this.rotation.Y);
                }
                wheelSet.PrimaryMatrix = GeometryUtil.RotationXDegrees(this.wheelAngle);
                if (wheelSet.LaneIndex == 1)
                {
                    wheelSet.PrimaryMatrix *= GeometryUtil.RotationYDegrees(this.steering);
                }
                else if (wheelSet.LaneIndex == 2)
                {
                    wheelSet.PrimaryMatrix *= GeometryUtil.RotationYDegrees(this.steering / -3f);
                }
                wheelSet.PrimaryMatrix *= Matrix.CreateTranslation(-this.wheelOffset) * GeometryUtil.RotationYDegrees(180f) * GeometryUtil.RotationZDegrees(0f - wheelSet.ThresholdScale) * this.tiltMatrix * Matrix.CreateTranslation(this.wheelRadiusOffset + wheelSet.Scale + this.bodyLift);
                wheelSet.SecondaryMatrix = GeometryUtil.RotationXDegrees(-this.wheelAngle);
                if (wheelSet.LaneIndex == 1)
                {
                    wheelSet.SecondaryMatrix *= GeometryUtil.RotationYDegrees(this.steering);
                }
                else if (wheelSet.LaneIndex == 2)
                {
                    wheelSet.SecondaryMatrix *= GeometryUtil.RotationYDegrees(this.steering / -3f);
                }
                wheelSet.SecondaryMatrix *= Matrix.CreateTranslation(-this.wheelOffset) * GeometryUtil.RotationZDegrees(0f - wheelSet.ThresholdScale) * this.tiltMatrix * Matrix.CreateTranslation(this.wheelRadiusOffset + wheelSet.Scale + this.bodyLift);
                this.wheelSets[index] = wheelSet;
                if (wheelSet.IsBlocked && wheelSet.LaneIndex < 3 && index > 0)
                {
                    this.position.Y = this.wheelSets[1].Scale.Y;
                    this.previousPitch = this.rotation.X;
                    this.bodyPosition = this.wheelSets[1].ScaleOffset;
                    this.rotation.Z /= 2f;
                    if (this.axleMode < 2)
                    {
                        this.rotation.X = this.pitchOffset + GeometryUtil.ComputeSpeedCorrection(this.wheelSets[1].ScaleOffset.Y, this.wheelSets[0].ScaleOffset.Y, 0f - this.wheelSets[0].Origin.Z, 0.003f);
                    }
                    #region Výpočet kloubu

                    if (this.isArticulated)
                    {
                        Vector3 sectionRotation = this.rotation;
                        Vector3 sectionPosition = this.bodyPosition + Vector3.Transform(new Vector3(0f, 0f, this.sectionParams[3]), GeometryUtil.RotationXDegrees(this.rotation.X) * GeometryUtil.RotationYDegrees(this.rotation.Y));
                        this.jointRotation.X = GeometryUtil.ComputeSpeedCorrection(sectionPosition.Y, this.wheelSets[2].ScaleOffset.Y, Vector3.Distance(sectionPosition, this.wheelSets[2].ScaleOffset), 0.003f) + this.rotation.X;
                        this.jointRotation.Z = this.rotation.Z - this.wheelSets[2].ThresholdScale;
                        float offset = this.springPosition;
                        ushort offsetIndex;
                        if (this.splitSections)
                        {
                            for (ushort i = 0; i < this.sectionOffsets.Length; i++)
                            {
                                offset -= this.springPosition / (this.sectionOffsets.Length / 2 + 1);
                                this.sectionOffsets[i] = offset;
                            }
                        }
                        else
                        {
                            for (ushort i = 0; i < this.sectionOffsets.Length; i++)
                            {
                                offset -= this.springPosition / (this.sectionOffsets.Length + 1);
                                this.sectionOffsets[i] = offset;
                            }
                        }
                        offsetIndex = 0;
                        for (ushort i = 0; i < this.sectionParams[1] + 1f; i++)
                        {
                            if (this.splitSections && i == (int)(this.sectionParams[1] / 2f))
                            {
                                offset = this.sectionParams[2] + this.sectionOffsets[offsetIndex];
                                offsetIndex = 0;
                            }
                            else
                            {
                                offset = this.sectionParams[2] + this.sectionOffsets[offsetIndex];
                                offsetIndex = (ushort)(offsetIndex + 1);
                            }
                            sectionPosition += Vector3.Transform(new Vector3(0f, 0f, offset), GeometryUtil.RotationXDegrees(sectionRotation.X) * GeometryUtil.RotationYDegrees(sectionRotation.Y));
                            this.sectionMatrices[i] = Matrix.CreateTranslation(-this.wheelRadiusOffset) * GeometryUtil.RotationZDegrees(this.rollOffset - sectionRotation.Z) * GeometryUtil.RotationXDegrees(sectionRotation.X) * GeometryUtil.RotationYDegrees(sectionRotation.Y) * Matrix.CreateTranslation(new Vector3(sectionPosition.X, sectionPosition.Y + this.wheelRadiusOffset.Y + this.bodyLift.Y, sectionPosition.Z));
                            if (i < this.sectionParams[1])
                            {
                                sectionRotation -= this.jointRotation / this.sectionParams[1];
                            }
                        }
                        sectionPosition += Vector3.Transform(new Vector3(0f, 0f, this.sectionParams[2] + this.sectionOffsets[Math.Min(offsetIndex, this.sectionOffsets.Length - 1)]), GeometryUtil.RotationXDegrees(sectionRotation.X) * GeometryUtil.RotationYDegrees(sectionRotation.Y));
                        this.rearBodyPosition = sectionPosition;
                        this.bodyMatrices[1] = Matrix.CreateTranslation(-this.wheelRadiusOffset) * GeometryUtil.RotationZDegrees(this.rollOffset - sectionRotation.Z) * GeometryUtil.RotationXDegrees(sectionRotation.X) * GeometryUtil.RotationYDegrees(sectionRotation.Y) * Matrix.CreateTranslation(new Vector3(sectionPosition.X, sectionPosition.Y + this.wheelRadiusOffset.Y + this.bodyLift.Y, sectionPosition.Z));
                    }

                    #endregion Výpočet kloubu
                }
            }
            this.tiltMatrix = GeometryUtil.RotationXDegrees(this.rotation.X);
            this.headingMatrix = GeometryUtil.RotationYDegrees(this.rotation.Y);
            this.rollMatrix = GeometryUtil.RotationZDegrees(this.rollOffset - this.rotation.Z);
            this.bodyMatrices[0] = Matrix.CreateTranslation(-this.wheelRadiusOffset) * this.rollMatrix * this.tiltMatrix * this.headingMatrix * Matrix.CreateTranslation(new Vector3(this.bodyPosition.X, this.bodyPosition.Y + this.wheelRadiusOffset.Y + this.bodyLift.Y, this.bodyPosition.Z));
            this.averagePitch = (this.isArticulated ? ((this.rotation.X + this.jointRotation.X) / 2f) : this.rotation.X);
            if (this.axleMode == 2)
            {
                this.rotation.X = this.pitchOffset + GeometryUtil.ComputeSpeedCorrection(this.wheelSets[2].ScaleOffset.Y, this.wheelSets[0].ScaleOffset.Y, 0f - this.wheelSets[0].Origin.Z + this.wheelSets[2].Origin.Z, 0.003f);
                float heightDifference = this.wheelSets[2].ScaleOffset.Y - this.wheelSets[0].ScaleOffset.Y;
                float distanceRatio = this.wheelSets[2].Origin.Z / this.wheelSets[0].Origin.Z;
                this.bodyPosition.Y = this.wheelSets[2].ScaleOffset.Y + heightDifference * distanceRatio;
            }
            if (this.wheelAngle > 360f)
            {
                this.wheelAngle -= 360f;
                this.distanceTravelled += this.wheelCircumference / SimConstants.InchesPerMeter / 1000f;
            }
            else if (this.wheelAngle < 0f)
            {
                this.wheelAngle += 360f;
                this.distanceTravelled += this.wheelCircumference / SimConstants.InchesPerMeter / 1000f;
            }
            this.lastSecond = totalSeconds;
            this.olderSpeed = this.previousSpeed;
            this.previousSpeed = this.speed;
            this.previousSteering = this.steering;
        }

        /// <summary>
        /// Vykreslení karoserie, dílů, kol a cedulí
        /// </summary>
        public void DrawSceneObjects(bool skip)
        {
            if (skip)
            {
                return;
            }
            this.partModels[4].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.bodyMatrices[0]);
            if (this.isArticulated)
            {
                for (ushort i = 0; i < this.sectionParams[1] + 1f; i++)
                {
                    ushort slot = 5;
                    if (this.splitSections && i == (int)(this.sectionParams[1] / 2f))
                    {
                        slot = 6;
                    }
                    this.partModels[slot].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.sectionMatrices[i]);
                }
                this.partModels[7].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.bodyMatrices[1]);
            }
            if (this.partModels[2].IsLoaded)
            {
                this.partModels[2].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.accessoryOffset * this.bodyMatrices[0]);
            }
            if (this.partModels[3].IsLoaded)
            {
                this.partModels[3].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.secondaryAccessoryOffset * this.bodyMatrices[0]);
            }
            Matrix rearBodyMatrix = default(Matrix);
            this.partModels[8].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.lampBaseMatrix * this.lampMatrix * this.bodyMatrices[0]);
            if (this.usesNamedModels)
            {
                if (this.isArticulated)
                {
                    rearBodyMatrix = this.bodyMatrices[1];
                }
                if (this.showPartB)
                {
                    this.DrawNamedModel(StringTable.Text161(), this.bodyMatrices[0], true);
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.Text162(), rearBodyMatrix, true);
                    }
                }
                else
                {
                    this.DrawNamedModel(StringTable.uC(), this.bodyMatrices[0], false);
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.uc(), rearBodyMatrix, false);
                    }
                }
                if (this.showPartA)
                {
                    this.DrawNamedModel(StringTable.Text159(), this.bodyMatrices[0], true);
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.Text160(), rearBodyMatrix, true);
                    }
                }
                else
                {
                    this.DrawNamedModel(StringTable.uD(), this.bodyMatrices[0], false);
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.ud(), rearBodyMatrix, false);
                    }
                }
                bool useTailModels = false;
                string brakeModelPrefix = StringTable.uE();
                if (!this.namedModels.ContainsKey(StringTable.Text170()))
                {
                    brakeModelPrefix = StringTable.ue();
                    useTailModels = true;
                }
                if (this.showPartC)
                {
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(brakeModelPrefix + StringTable.uF(), rearBodyMatrix, true);
                    }
                    else
                    {
                        this.DrawNamedModel(brakeModelPrefix + StringTable.uF(), this.bodyMatrices[0], true);
                    }
                }
                else if (!this.namedModels.ContainsKey(StringTable.uf()) && !useTailModels)
                {
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(brakeModelPrefix + StringTable.GetString567(), rearBodyMatrix, false);
                    }
                    else
                    {
                        this.DrawNamedModel(brakeModelPrefix + StringTable.GetString567(), this.bodyMatrices[0], false);
                    }
                }
                if (this.showPartD)
                {
                    if (!this.showPartE || this.namedModels.ContainsKey(StringTable.Text165()))
                    {
                        this.DrawNamedModel(StringTable.Text164(), this.bodyMatrices[0], true);
                    }
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.Text169(), rearBodyMatrix, true);
                    }
                    if (useTailModels && !this.showPartC)
                    {
                        if (this.isArticulated)
                        {
                            this.DrawNamedModel(StringTable.Text168(), rearBodyMatrix, true);
                        }
                        else
                        {
                            this.DrawNamedModel(StringTable.Text168(), this.bodyMatrices[0], true);
                        }
                    }
                }
                else
                {
                    if (!this.showPartE || this.namedModels.ContainsKey(StringTable.Text165()))
                    {
                        this.DrawNamedModel(StringTable.Text202(), this.bodyMatrices[0], false);
                    }
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.uG(), rearBodyMatrix, false);
                    }
                    if (useTailModels && !this.showPartC)
                    {
                        if (this.isArticulated)
                        {
                            this.DrawNamedModel(StringTable.ug(), rearBodyMatrix, true);
                        }
                        else
                        {
                            this.DrawNamedModel(StringTable.ug(), this.bodyMatrices[0], true);
                        }
                    }
                }
                if (this.showPartE)
                {
                    this.DrawNamedModel(StringTable.Text194(), this.bodyMatrices[0], true);
                    if (this.isArticulated && !this.showPartD)
                    {
                        this.DrawNamedModel(StringTable.Text169(), rearBodyMatrix, true);
                    }
                }
                else if (this.namedModels.ContainsKey(StringTable.Text165()))
                {
                    this.DrawNamedModel(StringTable.Text165(), this.bodyMatrices[0], false);
                }
                if (this.partFMode == -1)
                {
                    if (this.isArticulated)
                    {
                        this.DrawNamedModel(StringTable.Text163(), rearBodyMatrix, true);
                    }
                    else
                    {
                        this.DrawNamedModel(StringTable.Text163(), this.bodyMatrices[0], true);
                    }
                }
                else if (this.isArticulated)
                {
                    this.DrawNamedModel(StringTable.uH(), rearBodyMatrix, false);
                }
                else
                {
                    this.DrawNamedModel(StringTable.uH(), this.bodyMatrices[0], false);
                }
                if (this.namedModels.ContainsKey(StringTable.uh()))
                {
                    if (this.showPartG)
                    {
                        this.DrawNamedModel(StringTable.Text176(), this.bodyMatrices[0], true);
                    }
                    else
                    {
                        this.DrawNamedModel(StringTable.uh(), this.bodyMatrices[0], false);
                    }
                }
                if (this.showPartH)
                {
                    if (this.namedModels.ContainsKey(StringTable.Text167()))
                    {
                        this.DrawNamedModel(StringTable.Text167(), this.bodyMatrices[0], true);
                    }
                    if (this.isArticulated && this.namedModels.ContainsKey(StringTable.Text171()))
                    {
                        this.DrawNamedModel(StringTable.Text171(), rearBodyMatrix, true);
                    }
                }
                else
                {
                    if (this.namedModels.ContainsKey(StringTable.uI()))
                    {
                        this.DrawNamedModel(StringTable.uI(), this.bodyMatrices[0], false);
                    }
                    if (this.isArticulated && this.namedModels.ContainsKey(StringTable.ui()))
                    {
                        this.DrawNamedModel(StringTable.ui(), rearBodyMatrix, false);
                    }
                }
                if (this.showPartI)
                {
                    if (this.namedModels.ContainsKey(StringTable.Text172()))
                    {
                        this.DrawNamedModel(StringTable.Text172(), this.bodyMatrices[0], true);
                    }
                    if (this.isArticulated && this.namedModels.ContainsKey(StringTable.Text173()))
                    {
                        this.DrawNamedModel(StringTable.Text173(), rearBodyMatrix, true);
                    }
                }
                else
                {
                    if (this.namedModels.ContainsKey(StringTable.uJ()))
                    {
                        this.DrawNamedModel(StringTable.uJ(), this.bodyMatrices[0], true);
                    }
                    if (this.isArticulated && this.namedModels.ContainsKey(StringTable.uj()))
                    {
                        this.DrawNamedModel(StringTable.uj(), rearBodyMatrix, true);
                    }
                }
                if (this.showPartJ || this.showPartJAlt)
                {
                    if (this.namedModels.ContainsKey(StringTable.Text174()))
                    {
                        this.DrawNamedModel(StringTable.Text174(), this.bodyMatrices[0], true);
                    }
                    if (this.isArticulated && this.namedModels.ContainsKey(StringTable.Text175()))
                    {
                        this.DrawNamedModel(StringTable.Text175(), rearBodyMatrix, true);
                    }
                }
                else
                {
                    if (this.namedModels.ContainsKey(StringTable.uK()))
                    {
                        this.DrawNamedModel(StringTable.uK(), this.bodyMatrices[0], true);
                    }
                    if (this.isArticulated && this.namedModels.ContainsKey(StringTable.uk()))
                    {
                        this.DrawNamedModel(StringTable.uk(), rearBodyMatrix, true);
                    }
                }
            }
            else
            {
                Matrix rearMatrix = this.bodyMatrices[1];
                if (this.showPartB)
                {
                    this.DrawModel(this.partModelB, this.bodyMatrices[0]);
                    if (this.isArticulated)
                    {
                        this.DrawModel(this.rearPartModelB, rearMatrix);
                    }
                }
                if (this.showPartA)
                {
                    this.DrawModel(this.partModelA, this.bodyMatrices[0]);
                    if (this.isArticulated)
                    {
                        this.DrawModel(this.rearPartModelA, rearMatrix);
                    }
                }
                if (this.showPartC)
                {
                    if (this.isArticulated)
                    {
                        this.DrawModel(this.rearPartModelC, rearMatrix);
                    }
                    else
                    {
                        this.DrawModel(this.partModelC, this.bodyMatrices[0]);
                    }
                }
                if (this.showPartD)
                {
                    this.DrawModel(this.partModelD, this.bodyMatrices[0]);
                    if (this.isArticulated)
                    {
                        this.DrawModel(this.rearPartModelD, rearMatrix);
                    }
                }
                if (this.showPartE && this.hasPartE)
                {
                    this.DrawModel(this.partModelE, this.bodyMatrices[0]);
                }
                if (this.partFMode == -1)
                {
                    this.DrawModel(this.partModelF, this.bodyMatrices[0]);
                }
                if (this.showPartG && this.hasPartG)
                {
                    this.DrawModel(this.partModelG, this.bodyMatrices[0]);
                }
                if (this.showPartH)
                {
                    this.DrawModel(this.partModelH, this.bodyMatrices[0]);
                }
            }
            for (ushort i = 0; i < this.wheelSets.Length; i++)
            {
                this.partModels[this.wheelSets[i].SegmentIndex].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.wheelSets[i].PrimaryMatrix);
                this.partModels[this.wheelSets[i].SegmentIndex].Draw(this.context.Camera.MaticeView(), this.context.Camera.MaticeProjection(), this.wheelSets[i].SecondaryMatrix);
            }
            if (this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || this.context.Camera.pohledLeveZrcatko || this.context.Camera.pohledPraveZrcatko)
            {
                return;
            }
            for (int index = 0; index < this.displays.Count; index++)
            {
                DisplayEntry entry = this.displays[index];
                if (entry.textureStyle <= 120 && entry.textureStyle >= 80 && this.routeFrameCount != 0)
                {
                    if (entry.textureStyle >= 100)
                    {
                        foreach (ModelMesh mesh in this.displayModel.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.Texture = this.frontRouteTextures[this.routeFrameIndex];
                                effect.View = this.context.Camera.MaticeView();
                                effect.Projection = this.context.Camera.MaticeProjection();
                                effect.FogEnabled = this.context.Light.jeMlha;
                                effect.FogColor = this.context.Light.mlhaBarva;
                                effect.FogStart = 100f;
                                effect.FogEnd = this.context.Light.mlhaKonec;
                                if (this.displayBacklight)
                                {
                                    effect.LightingEnabled = false;
                                    effect.DirectionalLight0.Enabled = false;
                                }
                                else
                                {
                                    effect.LightingEnabled = true;
                                    effect.DirectionalLight0.Enabled = true;
                                    effect.DirectionalLight0.Direction = this.context.Light.smer;
                                    effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                                    effect.AmbientLightColor = this.context.Light.barvaV1;
                                }
                                effect.World = ((entry.frameIndex != 0) ? (entry.displayMatrix * this.bodyMatrices[1]) : (entry.displayMatrix * this.bodyMatrices[0]));
                            }
                            mesh.Draw();
                        }
                    }
                    else
                    {
                        foreach (ModelMesh mesh in this.displayModel.Meshes)
                        {
                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.Texture = this.sideRouteTextures[this.routeFrameIndex];
                                effect.View = this.context.Camera.MaticeView();
                                effect.Projection = this.context.Camera.MaticeProjection();
                                if (this.displayBacklight)
                                {
                                    effect.FogEnabled = false;
                                    effect.LightingEnabled = false;
                                    effect.DirectionalLight0.Enabled = false;
                                }
                                else
                                {
                                    effect.FogEnabled = this.context.Light.jeMlha;
                                    effect.FogColor = this.context.Light.mlhaBarva;
                                    effect.FogStart = 100f;
                                    effect.FogEnd = this.context.Light.mlhaKonec;
                                    effect.LightingEnabled = true;
                                    effect.DirectionalLight0.Enabled = true;
                                    effect.DirectionalLight0.Direction = this.context.Light.smer;
                                    effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                                    effect.AmbientLightColor = this.context.Light.barvaV1;
                                }
                                effect.World = ((entry.frameIndex != 0) ? (entry.displayMatrix * this.bodyMatrices[1]) : (entry.displayMatrix * this.bodyMatrices[0]));
                            }
                            mesh.Draw();
                        }
                    }
                }
                else
                {
                    foreach (ModelMesh mesh in this.displayModel.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.Texture = this.displayTextures[index];
                            effect.View = this.context.Camera.MaticeView();
                            effect.Projection = this.context.Camera.MaticeProjection();
                            effect.FogEnabled = this.context.Light.jeMlha;
                            effect.FogColor = this.context.Light.mlhaBarva;
                            effect.FogStart = 100f;
                            effect.FogEnd = this.context.Light.mlhaKonec;
                            if (this.displayBacklight)
                            {
                                effect.LightingEnabled = false;
                                effect.DirectionalLight0.Enabled = false;
                            }
                            else
                            {
                                effect.LightingEnabled = true;
                                effect.DirectionalLight0.Enabled = true;
                                effect.DirectionalLight0.Direction = this.context.Light.smer;
                                effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                                effect.AmbientLightColor = this.context.Light.barvaV1;
                            }
                            effect.World = ((entry.frameIndex != 0) ? (entry.displayMatrix * this.bodyMatrices[1]) : (entry.displayMatrix * this.bodyMatrices[0]));
                        }
                        mesh.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Aktualizace osvětlení načtených dílů
        /// </summary>
        public void UpdateEffects()
        {
            for (ushort i = 0; i < this.partModels.Length; i++)
            {
                if (this.partModels[i].IsLoaded)
                {
                    this.partModels[i].ApplyLighting(true, this.context.Light);
                }
            }
        }

        private void DrawModel(Model model, Matrix world)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh modelMesh in model.Meshes)
            {
                foreach (BasicEffect effect in modelMesh.Effects)
                {
                    effect.View = this.context.Camera.MaticeView();
                    effect.Projection = this.context.Camera.MaticeProjection();
                    effect.World = transforms[modelMesh.ParentBone.Index] * world;
                }
                modelMesh.Draw();
            }
        }

        /// <summary>
        /// Nastavení textů na cedulích vozidla
        /// </summary>
        public void UpdateTextures(string primaryText, string secondaryText, string routeText, string sideText, bool compact, string stops, string topExtra1 = "", string topExtra2 = "", string routeExtra = "")
        {
            bool sideDone = false;
            bool frontDone = false;
            for (ushort index = 0; index < this.displays.Count; index++)
            {
                DisplayEntry entry = this.displays[index];
                if (!this.displayBacklight && entry.textureType > 1 || (entry.textureType <= 1 && !this.texturesReady))
                {
                    this.pendingTextCommand = string.Format(StringTable.uL(), primaryText, secondaryText, routeText, sideText, compact ? StringTable.Text94() : StringTable.Text404(), stops, topExtra1, topExtra2, routeExtra);
                    return;
                }
                if (entry.textureStyle > 120)
                {
                    entry.pendingText = this.textRenderer.HyphenateText(primaryText, secondaryText, entry.textureStyle, compact, topExtra1, topExtra2);
                    entry.textureStep = 0;
                }
                else if (entry.textureStyle >= 110)
                {
                    if (stops != StringTable.Text48() && primaryText != StringTable.Text404())
                    {
                        if (!frontDone)
                        {
                            bool singleColor = false;
                            if (this.displayMode == StringTable.Text404() || this.alternativeFont)
                            {
                                singleColor = true;
                            }
                            string[] stopNames = stops.Split('|');
                            this.routeFrameCount = (ushort)(stopNames.Length + 1);
                            this.routeFrameIndex = 0;
                            this.frontRouteTextures = new Texture2D[this.routeFrameCount];
                            for (ushort i = 0; i < stopNames.Length; i++)
                            {
                                this.frontRouteTextures[i] = this.textRenderer.RenderGlyphRow(null, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, 0, entry.textureStyle, this.textRenderer.HyphenateText(primaryText, routeText + StringTable.Text342() + stopNames[i], entry.textureStyle, compact, routeExtra, StringTable.Text48()), singleColor);
                                this.frontRouteTextures[i] = this.textRenderer.CopyTargetToTexture(this.frontRouteTextures[i], entry.textureStyle);
                            }
                            this.frontRouteTextures[this.routeFrameCount - 1] = this.textRenderer.RenderGlyphRow(null, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, 0, entry.textureStyle, this.textRenderer.HyphenateText(primaryText, routeText + StringTable.Text342(), entry.textureStyle, compact, routeExtra, StringTable.Text48()), singleColor);
                            this.frontRouteTextures[this.routeFrameCount - 1] = this.textRenderer.CopyTargetToTexture(this.frontRouteTextures[this.routeFrameCount - 1], entry.textureStyle);
                            frontDone = true;
                        }
                    }
                    else
                    {
                        entry.pendingText = this.textRenderer.HyphenateText(primaryText, routeText, entry.textureStyle, compact, routeExtra, StringTable.Text48());
                        entry.textureStep = 0;
                    }
                }
                else if (entry.textureStyle >= 80)
                {
                    if (stops != StringTable.Text48() && primaryText != StringTable.Text404())
                    {
                        if (!sideDone)
                        {
                            string[] stopNames = stops.Split('|');
                            this.routeFrameCount = (ushort)(stopNames.Length + 1);
                            this.sideRouteTextures = new Texture2D[this.routeFrameCount];
                            for (ushort i = 0; i < stopNames.Length; i++)
                            {
                                this.sideRouteTextures[i] = this.textRenderer.RenderGlyphRow(null, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, 0, entry.textureStyle, this.textRenderer.HyphenateText(primaryText, routeText + StringTable.Text342() + stopNames[i], entry.textureStyle, compact, routeExtra, StringTable.Text48()), true);
                                this.sideRouteTextures[i] = this.textRenderer.CopyTargetToTexture(this.sideRouteTextures[i], entry.textureStyle);
                            }
                            this.sideRouteTextures[this.routeFrameCount - 1] = this.textRenderer.RenderGlyphRow(null, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, 0, entry.textureStyle, this.textRenderer.HyphenateText(primaryText, routeText + StringTable.Text342(), entry.textureStyle, compact, routeExtra, StringTable.Text48()), true);
                            this.sideRouteTextures[this.routeFrameCount - 1] = this.textRenderer.CopyTargetToTexture(this.sideRouteTextures[this.routeFrameCount - 1], entry.textureStyle);
                            sideDone = true;
                        }
                    }
                    else
                    {
                        entry.pendingText = this.textRenderer.HyphenateText(primaryText, routeText, entry.textureStyle, compact, routeExtra, StringTable.Text48());
                        entry.textureStep = 0;
                    }
                }
                else
                {
                    entry.pendingText = this.textRenderer.HyphenateText(primaryText, sideText, entry.textureStyle, compact, StringTable.Text48(), StringTable.Text48());
                    entry.textureStep = 0;
                }
                this.displays[index] = entry;
            }
        }

        /// <summary>
        /// Postupné vykreslování textu na cedulích
        /// </summary>
        public void UpdateTextureAnimation(float elapsed, bool immediate = false)
        {
            immediate = true;
            if (!this.texturesReady)
            {
                return;
            }
            for (ushort index = 0; index < this.displays.Count; index++)
            {
                DisplayEntry entry = this.displays[index];
                if (entry.pendingText == StringTable.Text48())
                {
                    continue;
                }
                entry.scrollTimer -= 7f * elapsed;
                if (entry.scrollTimer < 0f)
                {
                    if (entry.textureType > 1)
                    {
                        bool singleColor = false;
                        if (this.displayMode == StringTable.Text404() || this.alternativeFont)
                        {
                            singleColor = true;
                        }
                        entry.scrollTimer = 1f;
                        entry.currentTexture = this.textRenderer.RenderGlyphRow(entry.currentTexture, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, entry.textureStep, entry.textureStyle, entry.pendingText, singleColor);
                        entry.pendingText = StringTable.Text48();
                    }
                    else if (this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || immediate)
                    {
                        entry.currentTexture = this.textRenderer.RenderGlyphRow(entry.currentTexture, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, entry.textureStep, entry.textureStyle, entry.pendingText, true);
                        entry.pendingText = StringTable.Text48();
                    }
                    else
                    {
                        entry.scrollTimer = 0.04f;
                        string[] textParts = entry.pendingText.Split('.');
                        entry.currentTexture = this.textRenderer.RenderGlyphRow(entry.currentTexture, entry.hasTertiaryColor, entry.primaryColor, entry.secondaryColor, entry.tertiaryColor, entry.textureType, entry.textureStep, entry.textureStyle, textParts[0], true);
                        entry.pendingText = StringTable.Text48();
                        if (textParts.Length > 1)
                        {
                            entry.textureStep++;
                            for (ushort i = 1; i < textParts.Length; i++)
                            {
                                if (entry.pendingText != StringTable.Text48())
                                {
                                    entry.pendingText += StringTable.NZ();
                                }
                                entry.pendingText += textParts[i];
                            }
                        }
                    }
                    this.displayTextures[index] = this.textRenderer.CopyTargetToTexture(entry.currentTexture, entry.textureStyle);
                }
                this.displays[index] = entry;
            }
        }

        /// <summary>
        /// Vykreslení podvozků a přídavných modelů
        /// </summary>
        public void Draw(bool skip)
        {
            if (skip)
            {
                return;
            }
            if (this.context.Camera.typ != JalnoNex.Kamera.CameraType.Kabina && !this.context.Camera.pohledLeveZrcatko && !this.context.Camera.pohledPraveZrcatko)
            {
                for (ushort index = 0; index < this.attachedModels.Length; index++)
                {
                    Matrix[] transforms = new Matrix[this.attachedModels[index].Bones.Count];
                    this.attachedModels[index].CopyAbsoluteBoneTransformsTo(transforms);
                    foreach (ModelMesh mesh in this.attachedModels[index].Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.FogEnabled = this.context.Light.jeMlha;
                            effect.FogColor = this.context.Light.mlhaBarva;
                            effect.FogStart = 100f;
                            effect.FogEnd = this.context.Light.mlhaKonec;
                            effect.LightingEnabled = true;
                            effect.DirectionalLight0.Enabled = true;
                            effect.DirectionalLight0.Direction = this.context.Light.smer;
                            effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                            effect.AmbientLightColor = this.context.Light.barvaV1;
                            effect.View = this.context.Camera.MaticeView();
                            effect.Projection = this.context.Camera.MaticeProjection();
                            effect.World = transforms[mesh.ParentBone.Index] * this.attachedOffsets[index] * ((this.attachedBodyIndex[index] != 0) ? this.bodyMatrices[1] : this.bodyMatrices[0]);
                        }
                        mesh.Draw();
                    }
                }
            }
            foreach (ModelInstance bogie in this.bogies)
            {
                Matrix yaw = Matrix.CreateRotationY(MathHelper.ToRadians(bogie.yawOffset));
                Matrix translation = Matrix.CreateTranslation(bogie.frontPosition);
                Matrix placement;
                if (bogie.bogieType == 3)
                {
                    placement = Matrix.CreateTranslation(bogie.frontCouplingOffset);
                }
                else
                {
                    placement = translation * Matrix.CreateTranslation(bogie.frontCouplingOffset);
                }
                Matrix[] transforms = new Matrix[bogie.FrontModel.Bones.Count];
                bogie.FrontModel.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in bogie.FrontModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = this.context.Light.jeMlha;
                        effect.FogColor = this.context.Light.mlhaBarva;
                        effect.FogStart = 100f;
                        effect.FogEnd = this.context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = this.context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        effect.AmbientLightColor = this.context.Light.barvaV1;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = transforms[mesh.ParentBone.Index] * yaw * placement * ((bogie.couplingType == 2) ? this.bodyMatrices[1] : this.bodyMatrices[0]);
                    }
                    mesh.Draw();
                }
                if (bogie.RearModel != null)
                {
                    float radians = MathHelper.ToRadians(bogie.frontYaw + 90f);
                    Matrix frontRotation = Matrix.CreateRotationY(radians);
                    foreach (ModelMesh mesh in bogie.RearModel.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.FogEnabled = this.context.Light.jeMlha;
                            effect.FogColor = this.context.Light.mlhaBarva;
                            effect.FogStart = 100f;
                            effect.FogEnd = this.context.Light.mlhaKonec;
                            effect.LightingEnabled = true;
                            effect.DirectionalLight0.Enabled = true;
                            effect.DirectionalLight0.Direction = this.context.Light.smer;
                            effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                            effect.AmbientLightColor = this.context.Light.barvaV1;
                            effect.View = this.context.Camera.MaticeView();
                            effect.Projection = this.context.Camera.MaticeProjection();
                            effect.World = frontRotation * yaw * translation * ((bogie.couplingType == 2) ? this.bodyMatrices[1] : this.bodyMatrices[0]);
                        }
                        mesh.Draw();
                    }
                }
                yaw = Matrix.CreateRotationY(MathHelper.ToRadians(bogie.rearYawOffset));
                translation = Matrix.CreateTranslation(bogie.rearPosition);
                if (bogie.bogieType == 3)
                {
                    placement = Matrix.CreateTranslation(bogie.rearCouplingOffset);
                }
                else
                {
                    placement = translation * Matrix.CreateTranslation(bogie.rearCouplingOffset);
                }
                transforms = new Matrix[bogie.FrontModelAlt.Bones.Count];
                bogie.FrontModelAlt.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in bogie.FrontModelAlt.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = this.context.Light.jeMlha;
                        effect.FogColor = this.context.Light.mlhaBarva;
                        effect.FogStart = 100f;
                        effect.FogEnd = this.context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = this.context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        effect.AmbientLightColor = this.context.Light.barvaV1;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = transforms[mesh.ParentBone.Index] * yaw * placement * ((bogie.couplingType == 2) ? this.bodyMatrices[1] : this.bodyMatrices[0]);
                    }
                    mesh.Draw();
                }
                if (bogie.RearModelAlt == null)
                {
                    continue;
                }
                float rearRadians = MathHelper.ToRadians(bogie.rearYaw - 270f);
                Matrix rearRotation = Matrix.CreateRotationY(rearRadians);
                foreach (ModelMesh mesh in bogie.RearModelAlt.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = this.context.Light.jeMlha;
                        effect.FogColor = this.context.Light.mlhaBarva;
                        effect.FogStart = 100f;
                        effect.FogEnd = this.context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = this.context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        effect.AmbientLightColor = this.context.Light.barvaV1;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = rearRotation * yaw * translation * ((bogie.couplingType == 2) ? this.bodyMatrices[1] : this.bodyMatrices[0]);
                    }
                    mesh.Draw();
                }
            }
            if (this.hasUnderbody)
            {
                Matrix[] transforms = new Matrix[this.underbodyModel.Bones.Count];
                this.underbodyModel.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in this.underbodyModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = this.context.Light.jeMlha;
                        effect.FogColor = this.context.Light.mlhaBarva;
                        effect.FogStart = 100f;
                        effect.FogEnd = this.context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = this.context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        effect.AmbientLightColor = this.context.Light.barvaV1;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = transforms[mesh.ParentBone.Index] * this.bodyMatrices[0] * Matrix.CreateTranslation(new Vector3(0f, 0f - this.bodyLift.Y + 1.12f, 0f));
                    }
                    mesh.Draw();
                }
            }
            if (this.hasRoof)
            {
                Matrix[] transforms = new Matrix[this.roofModel.Bones.Count];
                this.roofModel.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in this.roofModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = this.context.Light.jeMlha;
                        effect.FogColor = this.context.Light.mlhaBarva;
                        effect.FogStart = 100f;
                        effect.FogEnd = this.context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = this.context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        effect.AmbientLightColor = this.context.Light.barvaV1;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = transforms[mesh.ParentBone.Index] * this.bodyMatrices[0];
                    }
                    mesh.Draw();
                }
                if (this.isArticulated)
                {
                    Matrix[] rearTransforms = new Matrix[this.rearRoofModel.Bones.Count];
                    this.rearRoofModel.CopyAbsoluteBoneTransformsTo(rearTransforms);
                    foreach (ModelMesh mesh in this.rearRoofModel.Meshes)
                    {
                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.FogEnabled = this.context.Light.jeMlha;
                            effect.FogColor = this.context.Light.mlhaBarva;
                            effect.FogStart = 100f;
                            effect.FogEnd = this.context.Light.mlhaKonec;
                            effect.LightingEnabled = true;
                            effect.DirectionalLight0.Enabled = true;
                            effect.DirectionalLight0.Direction = this.context.Light.smer;
                            effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                            effect.AmbientLightColor = this.context.Light.barvaV1;
                            effect.View = this.context.Camera.MaticeView();
                            effect.Projection = this.context.Camera.MaticeProjection();
                            effect.World = rearTransforms[mesh.ParentBone.Index] * this.bodyMatrices[1];
                        }
                        mesh.Draw();
                    }
                }
            }
            if (this.context.Camera.typ != JalnoNex.Kamera.CameraType.Kabina || this.context.Camera.pohledLeveZrcatko || this.context.Camera.pohledPraveZrcatko)
            {
                return;
            }
            for (ushort index = 0; index < this.attachedModels.Length; index++)
            {
                Matrix[] transforms = new Matrix[this.attachedModels[index].Bones.Count];
                this.attachedModels[index].CopyAbsoluteBoneTransformsTo(transforms);
                foreach (ModelMesh mesh in this.attachedModels[index].Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = this.context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                        effect.AmbientLightColor = this.context.Light.barvaV1;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = transforms[mesh.ParentBone.Index] * this.attachedOffsets[index] * ((this.attachedBodyIndex[index] != 0) ? this.bodyMatrices[1] : this.bodyMatrices[0]);
                    }
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Vykreslení pojmenovaného modelu
        /// </summary>
        public void DrawNamedModel(string name, Matrix world, bool unlit)
        {
            Matrix[] transforms = new Matrix[this.namedModels[name].Bones.Count];
            this.namedModels[name].CopyAbsoluteBoneTransformsTo(transforms);
            if (unlit)
            {
                foreach (ModelMesh mesh in this.namedModels[name].Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = false;
                        effect.View = this.context.Camera.MaticeView();
                        effect.Projection = this.context.Camera.MaticeProjection();
                        effect.World = transforms[mesh.ParentBone.Index] * world;
                    }
                    mesh.Draw();
                }
                return;
            }
            foreach (ModelMesh mesh in this.namedModels[name].Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.FogEnabled = this.context.Light.jeMlha;
                    effect.FogColor = this.context.Light.mlhaBarva;
                    effect.FogStart = 100f;
                    effect.FogEnd = this.context.Light.mlhaKonec;
                    effect.LightingEnabled = true;
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = this.context.Light.smer;
                    effect.DirectionalLight0.DiffuseColor = this.context.Light.difuseV1;
                    effect.AmbientLightColor = this.context.Light.barvaV1;
                    effect.View = this.context.Camera.MaticeView();
                    effect.Projection = this.context.Camera.MaticeProjection();
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                }
                mesh.Draw();
            }
        }

        public Vector3 GetPosition(int index)
        {
            return this.bogies[index].boundsCentre;
        }

        public bool HasVisibleUnit(int coupling)
        {
            for (int i = 0; i < this.bogies.Count; i++)
            {
                ModelInstance bogie = this.bogies[i];
                if (bogie.isActive && bogie.couplingType == coupling)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Obnovení textur všech cedulí
        /// </summary>
        public void RefreshTextures()
        {
            for (ushort index = 0; index < this.displays.Count; index++)
            {
                DisplayEntry entry = this.displays[index];
                entry.currentTexture = this.textRenderer.RenderStripTexture(entry.textureStyle, entry.textureType);
                this.displayTextures[index] = this.textRenderer.CopyTargetToTexture(entry.currentTexture, entry.textureStyle);
                this.displays[index] = entry;
            }
        }

        /// <summary>
        /// Zpracování bloku konfigurace (cedule nebo přídavný model)
        /// </summary>
        public void ParseLine(string line)
        {
            string[] fields = line.Split('@');
            fields[0] = fields[0].Trim();
            if (fields[0] == StringTable.ul())
            {
                DisplayEntry item = default(DisplayEntry);
                Vector3 displayPosition = new Vector3(0f);
                Vector3 value = new Vector3(0f);
                item.frameIndex = 0;
                item.hasTertiaryColor = false;
                item.loopCount = 19;
                for (ushort i = 1; i < fields.Length; i++)
                {
                    string setting = fields[i].Replace(StringTable.Text102(), StringTable.Text48());
                    string[] keyAndValue = setting.Split('=');
                    string settingKey = keyAndValue[0].Trim();
                    string settingValue = keyAndValue[1].Trim();
                    if (settingKey == StringTable.Text112())
                    {
                        item.frameIndex = Convert.ToUInt16(settingValue);
                    }
                    else if (settingKey == StringTable.Text103())
                    {
                        if (settingValue == StringTable.uM())
                        {
                            item.textureType = 0;
                        }
                        else if (settingValue == StringTable.um())
                        {
                            item.textureType = 1;
                        }
                        else if (settingValue == StringTable.uN())
                        {
                            item.textureType = 2;
                        }
                        else if (settingValue == StringTable.un())
                        {
                            item.textureType = 3;
                        }
                        else if (settingValue == StringTable.uO())
                        {
                            item.textureType = 3;
                        }
                    }
                    else if (settingKey == StringTable.uo())
                    {
                        item.textureStyle = Convert.ToUInt16(settingValue);
                    }
                    else if (settingKey == StringTable.Text105())
                    {
                        displayPosition.X = Convert.ToSingle(settingValue);
                    }
                    else if (settingKey == StringTable.Text106())
                    {
                        displayPosition.Y = Convert.ToSingle(settingValue);
                    }
                    else if (settingKey == StringTable.Text107())
                    {
                        displayPosition.Z = Convert.ToSingle(settingValue);
                    }
                    else if (settingKey == StringTable.uP())
                    {
                        value.X = Convert.ToInt16(settingValue);
                    }
                    else if (settingKey == StringTable.up())
                    {
                        value.Z = Convert.ToInt16(settingValue);
                    }
                    else if (settingKey == StringTable.Text108())
                    {
                        value.Y = Convert.ToInt16(settingValue);
                    }
                    else if (settingKey == StringTable.uQ() || settingKey == StringTable.uq())
                    {
                        string[] rgb = settingValue.Split(',');
                        item.primaryColor.R = Convert.ToByte(rgb[0]);
                        item.primaryColor.G = Convert.ToByte(rgb[1]);
                        item.primaryColor.B = Convert.ToByte(rgb[2]);
                    }
                    else if (settingKey == StringTable.uR())
                    {
                        string[] rgb = settingValue.Split(',');
                        item.secondaryColor.R = Convert.ToByte(rgb[0]);
                        item.secondaryColor.G = Convert.ToByte(rgb[1]);
                        item.secondaryColor.B = Convert.ToByte(rgb[2]);
                    }
                    else if (settingKey == StringTable.ur())
                    {
                        string[] rgb = settingValue.Split(',');
                        item.tertiaryColor.R = Convert.ToByte(rgb[0]);
                        item.tertiaryColor.G = Convert.ToByte(rgb[1]);
                        item.tertiaryColor.B = Convert.ToByte(rgb[2]);
                        item.hasTertiaryColor = true;
                    }
                }
                displayPosition *= SimConstants.InchesPerMeter;
                item.textureStep = 0;
                item.scrollTimer = 5f;
                if (item.textureType <= 1)
                {
                    item.scrollTimer = 0.04f;
                }
                item.entryScale = displayPosition;
                item.entryOffset = value;
                item.pendingText = StringTable.Text48();
                item.displayMatrix = Matrix.CreateScale(item.textureStyle, 19f, 0f) * GeometryUtil.RotationXDegrees(value.X) * GeometryUtil.RotationYDegrees(value.Y) * GeometryUtil.RotationZDegrees(value.Z) * Matrix.CreateTranslation(displayPosition);
                item.baseTexture = null;
                item.currentTexture = null;
                this.displays.Add(item);
                return;
            }
            if (fields[0] != StringTable.uS())
            {
                return;
            }
            bool hasModel = false;
            bool hasBodyIndex = false;
            Vector3 attachmentPosition = new Vector3(0f);
            for (ushort i = 1; i < fields.Length; i++)
            {
                string setting = fields[i].Replace(StringTable.Text102(), StringTable.Text48());
                string[] keyAndValue = setting.Split('=');
                string settingKey = keyAndValue[0].Trim();
                string settingValue = keyAndValue[1].Trim();
                if (settingKey == StringTable.Text114() && !hasModel)
                {
                    hasModel = true;
                    if (this.attachedModels.Length != 0)
                    {
                        Model[] previousModels = this.attachedModels;
                        this.attachedModels = new Model[this.attachedModels.Length + 1];
                        for (ushort j = 0; j < previousModels.Length; j++)
                        {
                            this.attachedModels[j] = previousModels[j];
                        }
                        this.attachedModels[this.attachedModels.Length - 1] = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + settingValue);
                    }
                    else
                    {
                        this.attachedModels = new Model[1];
                        this.attachedModels[0] = this.content.Load<Model>(StringTable.Text139() + this.vehicleFolder + StringTable.Text138() + settingValue);
                    }
                    continue;
                }
                if (settingKey == StringTable.Text105())
                {
                    attachmentPosition.X = Convert.ToSingle(settingValue);
                    continue;
                }
                if (settingKey == StringTable.Text106())
                {
                    attachmentPosition.Y = Convert.ToSingle(settingValue);
                    continue;
                }
                if (settingKey == StringTable.Text107())
                {
                    attachmentPosition.Z = Convert.ToSingle(settingValue);
                    continue;
                }
                if (settingKey == StringTable.Text112() && !hasBodyIndex)
                {
                    hasBodyIndex = true;
                    if (this.attachedBodyIndex.Length != 0)
                    {
                        ushort[] previousBodyIndices = this.attachedBodyIndex;
                        this.attachedBodyIndex = new ushort[this.attachedBodyIndex.Length + 1];
                        for (ushort j = 0; j < previousBodyIndices.Length; j++)
                        {
                            this.attachedBodyIndex[j] = previousBodyIndices[j];
                        }
                        this.attachedBodyIndex[this.attachedBodyIndex.Length - 1] = Convert.ToUInt16(settingValue);
                        continue;
                    }
                    this.attachedBodyIndex = new ushort[1];
                    this.attachedBodyIndex[0] = Convert.ToUInt16(settingValue);
                }
            }
            if (this.attachedOffsets.Length != 0)
            {
                Matrix[] previousOffsets = this.attachedOffsets;
                this.attachedOffsets = new Matrix[this.attachedOffsets.Length + 1];
                for (ushort i = 0; i < previousOffsets.Length; i++)
                {
                    this.attachedOffsets[i] = previousOffsets[i];
                }
                this.attachedOffsets[this.attachedOffsets.Length - 1] = Matrix.CreateTranslation(attachmentPosition * SimConstants.InchesPerMeter);
                return;
            }
            this.attachedOffsets = new Matrix[1];
            this.attachedOffsets[0] = Matrix.CreateTranslation(attachmentPosition * SimConstants.InchesPerMeter);
        }

        public float[] GetState()
        {
            return new float[7]
            {
                0f,
                this.stateValueA,
                this.stateValueB,
                this.stateCounterA,
                this.stateCounterB,
                this.distanceTravelled,
                this.stateCounterC
            };
        }
    }
}
