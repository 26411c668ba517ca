using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Scenery;
using Simulation2;
using System;
using System.Collections.Generic;
using System.IO;

namespace Simulation
{
	internal partial class DrivingScreen : IGameScreen
	{
		private GameScreen gameScreen;

		private GameHost host;

		private SimulationContext resources;

		private SceneRenderer sceneData;

		private VehicleSoundPlayer vehicleSounds;

		private Texture2D[] Textures;

		private JoystickInput joystick;

		private CabinScreen cabinScreen;

		private HudRenderer hud;

		private TextRenderer transforms;

		private TerrainMap terrain;

		private ModelInstance[] modelInstances;

		private SceneState[] Effects;

		private Signal2 inputHandler;

		private ContentManager Content;

		private GraphicsDeviceManager Graphics;

		private BoundingSphere BoundingVolume;

		private Model[] Models;

		private Matrix[] BoneTransforms;

		private Matrix[] BindPoses;

		private Matrix WorldMatrix;

		private Matrix ViewMatrix;

		private Matrix ProjectionMatrix;

		private ushort[] Indices;

		private Texture2D[] DiffuseTextures;

		private Texture2D[] NormalTextures;

		private Texture2D[] SpecularTextures;

		private Vector3[] Positions;

		private Vector3[] Normals;

		private Vector3[] TexCoords3D;

		private Vector2 ScreenSize;

		private Vector2 ScreenOffset;

		private Matrix CameraMatrix;

		private Matrix ProjectionBuffer;

		private Vector3 CameraPosition;

		private Vector3 CameraTarget;

		private SoundEffect MainSound;

		private Stream SoundStream;

		private SoundEffect secondarySound;

		private SoundEffect tertiarySound;

		private SoundEffectInstance ActiveSound;

		private SoundEffectInstance soundInstance1;

		private SoundEffectInstance soundInstance2;

		private SoundEffectInstance soundInstance3;

		private SoundEffectInstance soundInstance4;

		private SoundEffectInstance soundInstance5;

		private SoundEffectInstance soundInstance6;

		private SoundEffectInstance soundInstance7;

		private SoundEffectInstance soundInstance8;

		private SoundEffectInstance soundInstance9;

		private SoundEffect soundEffect1;

		private SoundEffect soundEffect2;

		private SoundEffect soundEffect3;

		private SoundEffect soundEffect4;

		private SoundEffectInstance[] SoundPool;

		private SoundEffectInstance[] LoopingSounds;

		private Model MainModel;

		private Model model1;

		private Model model2;

		private Model model3;

		private Model model4;

		private Model model5;

		private Model model6;

		private Model model7;

		private Model model8;

		private Model model9;

		private Model model10;

		private Model model11;

		private Model model12;

		private Model model13;

		private Model model14;

		private Model model15;

		private KeyboardState KeyboardInput;

		private MouseState MouseInput;

		private Matrix CurrentMatrix;

		private Matrix PreviousMatrix;

		private const float MaxSpeed = 40f;

		private const float TurnRadius = 22f;

		private const float DriftLimit = 5f;

		private const float BaseScale = 1f;

		private const float CullDistance = 200f;

		private const float FadeDistance = 100f;

		private float Throttle;

		private int[] Scores;

		private int Lives;

		private int Level;

		private ushort[] Faces;

		private float[] Heights;

		private float Elapsed;

		private float Remaining;

		private BasicEffect Effect;

		private int Phase;

		private float Timer;

		private float hunger;

		private float thirst;

		private float fatigue;

		private float stress;

		private float cleanliness;

		private float sleep;

		private float sickness;

		private float condition;

		private int bruises;

		private int wounds;

		private bool IsPaused2;

		private Vector3 Velocity;

		private Vector3 Acceleration;

		private float auxValue1;

		private float auxValue2;

		private int[] Counters;

		private int counter1;

		private int counter2;

		private int counter3;

		private int counter4;

		private BoundingSphere Bounds = new BoundingSphere(Vector3.Zero, 35f);

		private Vector3[] Corners = new Vector3[]
		{
			Vector3.Zero,
			Vector3.Zero,
			Vector3.Zero,
			Vector3.Zero
		};

		private Matrix[] Transforms = new Matrix[2];

		private Random Rng = new Random();

		private Vector3 position1 = new Vector3(0f);

		private Vector3 position2 = new Vector3(0f);

		private Vector3 position3 = new Vector3(0f);

		private Vector3 mirrorCenterLeft = new Vector3(0f);

		private Vector3 mirrorCenterRight = new Vector3(0f);

		private Vector3 position4 = default(Vector3);

		private Vector3 position5 = new Vector3(0f);

		private Vector3[] positionPair = new Vector3[2];

		private Dictionary<string, Model> ModelCache = new Dictionary<string, Model>();

		private Dictionary<string, Texture2D> TextureCache = new Dictionary<string, Texture2D>();

		private Dictionary<string, SoundEffectInstance> SoundCache = new Dictionary<string, SoundEffectInstance>();

		private Dictionary<string, Matrix[]> BoneCache = new Dictionary<string, Matrix[]>();

		private List<DrivingScreen.CueState> ActorList = new List<DrivingScreen.CueState>();

		private List<AnimatedProp> ProjectileList = new List<AnimatedProp>();

		private List<SimulationState> EffectList = new List<SimulationState>();

		private List<DrivingScreen.BoneNode> boneNodes = new List<DrivingScreen.BoneNode>();

		private List<DrivingScreen.LabelEntry> reportEntries = new List<DrivingScreen.LabelEntry>();

		private float[] Curve = new float[]
		{
			0.1f, 0.1f, 0.1f, 0.12f, 0.15f, 0.22f, 0.32f, 0.42f, 0.53f, 0.69f, 0.8f, 0.9f, 1.03f, 1.15f, 1.3f, 1.5f, 1.4f, 1.35f, 1.15f, 1.1f,
			1f, 1f, 1f, 1f, 1.02f, 1.1f, 1.12f, 1.15f, 1.21f, 1.2f, 1.18f, 1.15f, 1.11f, 1.08f, 1f, 0.95f, 0.9f, 0.85f, 0.8f, 0.72f, 0.55f, 0.4f,
			0.35f, 0.31f, 0.25f, 0.19f, 0.13f, 0.11f
		};

		private bool flag1 = false;

		private float amount1 = 0f;

		private bool flag2 = false;

		private bool flag3 = false;

		private bool flag4 = false;

		private bool flag5 = false;

		private bool flag6 = false;

		private bool flag7 = false;

		private bool flag8 = false;

		private bool flag9 = false;

		private bool flag10 = false;

		public string PendingCommand = StringTable.Text48();

		private bool flag11 = false;

		private bool flag12 = false;

		private bool flag13 = false;

		private bool flag14 = false;

		private bool flag15 = false;

		private bool flag16 = true;

		private bool flag17 = false;

		private bool flag18 = false;

		private bool flag19 = false;

		private bool flag20 = false;

		private bool bothActive = false;

		private bool flag21 = true;

		private bool flag22 = false;

		private bool leftActive = false;

		private bool rightActive = false;

		private bool flag23 = true;

		private bool flag24 = false;

		private bool flag25 = false;

		private bool flag26 = false;

		private bool flag27 = false;

		private bool flag28 = false;

		private bool flag29 = false;

		private bool flag30 = false;

		private bool flag31 = false;

		private bool hasLoaded = false;

		private bool flag32 = false;

		private bool flag33 = false;

		private bool flag34 = false;

		private bool isVisible = false;

		private bool flag35 = false;

		private bool flag36 = false;

		private bool isVisible2 = false;

		private bool flag37 = false;

		private bool flag38 = false;

		private bool flag39 = false;

		private bool flag40 = false;

		private bool isPlaying = false;

		private bool isReportReady = false;

		private bool isMuted = false;

		private bool flag41 = false;

		private bool isPaused = false;

		private bool isLoaded = false;

		private bool flag42 = false;

		private bool flag43 = false;

		private bool flag44 = false;

		private bool flag45 = false;

		private bool flag46 = false;

		private bool flag47 = false;

		private bool flag48 = false;

		private bool flag49 = false;

		private InputMode inputMode = InputMode.ModeNone;

		private int value1 = 0;

		private int value2 = 0;

		private int value3 = 255;

		private int value4 = 0;

		private int value5 = -1;

		private int value6 = 0;

		private int value7 = 0;

		private float amount2 = 0f;

		private ushort code1 = 0;

		private int value8 = 0;

		private int value9 = 0;

		private int value10 = 0;

		private int value11 = 0;

		private int value12 = 0;

		private int frameIndex = 0;

		private int lapCount = 0;

		private int phase = 0;

		private int value13 = 1300;

		private int value14 = 10;

		private int value15 = 0;

		private int value16 = 0;

		private int value17 = 0;

		private int value18 = 0;

		private int value19 = 0;

		private int value20 = 0;

		private int value21 = 0;

		private ushort code2 = 1;

		private short code3 = -1;

		private ushort code4 = 0;

		private ushort code5 = 0;

		private ushort code6 = 0;

		private ushort code7 = 0;

		private int value22 = 0;

		private ushort code8 = 0;

		private ushort code9 = 0;

		private float amount3 = 0f;

		private float amount4 = 0f;

		private float amount5 = 0f;

		private float amount6 = 0f;

		private float amount7 = 0f;

		private float amount8 = 0f;

		private float amount9 = 0f;

		private float amount10 = 0f;

		private float amount11 = 0f;

		private float amount12 = 0f;

		private float amount13 = 0f;

		private float amount14 = 0f;

		private float amount15 = 0f;

		private float amount16 = 0f;

		private float amount17 = 0f;

		private float amount18 = 0f;

		private float amount19 = 0f;

		private float amount20 = 1f;

		private float amount21 = 1f;

		private float amount22 = 0f;

		private float amount23 = 0f;

		private float amount24 = 0f;

		private float amount25 = 0f;

		private float amount26 = 0f;

		private float amount27 = 0f;

		private float amount28 = 0f;

		private float amount29 = 0f;

		private float amount30 = 0f;

		private float amount31 = 0f;

		private float amount32 = 0f;

		private float amount33 = 0f;

		private float amount34 = 0f;

		private float amount35 = 0f;

		private float scrollX = 0f;

		private float scrollY = 0f;

		private float amount36 = 0f;

		private float amount37 = 0f;

		private float amount38 = 0f;

		private float amount39 = 0f;

		private float zoom = 0f;

		private float amount40 = 0f;

		private float amount41 = 0f;

		private float amount42 = 0f;

		private float amount43 = 0f;

		private float amount44 = 0f;

		private float amount45 = 0.35f;

		private float amount46 = 0f;

		private float amount47 = 0f;

		private string LabelText = StringTable.Text48();

		private string activeMirrorName = StringTable.Text48();

		private string text1 = StringTable.Text48();

		private string text2 = StringTable.Text48();

		private string text3 = StringTable.Text48();

		private string reportText = StringTable.Text48();

		private string text4 = StringTable.Text404();

		private string text5 = StringTable.Text2059();

		private string basePath = StringTable.Text2087();

		private string text6 = StringTable.Text2088();

		private string text7 = StringTable.Text48();

		private float[] Weights = new float[4];

		private int[] Slots = new int[20];

		private int[] Pair = new int[2];

		private bool isInMirrorSection = false;

		private bool flag50 = false;

		private int[] indexPair = new int[2];

		private float amount48 = 0f;

		private Vector3 offset1 = Vector3.Zero;

		private Vector3 offset2 = Vector3.Zero;

		private float amount49 = 0f;

		private float amount50 = 0f;

		private int value23 = 0;

		private int MaxStage = 13;

		private float[] Gravity = new float[]
		{
			49f,
			3.5f,
			0.25f
		};

		private Vector3 rotation;

		private float speed;

		private float throttleInput;

		private float absSpeed;

		private float steering;

		private int tutorialStep;

		private Vector3 position;

		private int ignitionStage;

		private float brakeInput;

		private float soundVolume = 1f;

		private SoundEffectInstance coastSound;

		private string lineName = StringTable.Text404();

		private bool doorsRequested;

		private SoundEffectInstance turboSound;

		private ushort promptKind;

		private bool stopBrakeOn;

		private int direction;

		private int gear;

		private Vector3 liftOffset;

		private float mouseThrottle;

		private float refuelAmount;

		private bool doorsOpen;

		private bool engineRunning;

		private SoundEffectInstance brakeHissSound;

		private Vector3 trailerAngles;

		private float rpm;

		private float deceleration;

		private int probeStep;

		private float brakeDip;

		private bool isElectric;

		private bool heaterOn;

		private ushort textureCount;

		private SoundEffectInstance accelSound;

		private bool hasStopBrake;

		private float indicatorCooldown;

		private int currentStop;

		private float curbVolume;

		private bool handbrakeOn = true;

		private ushort currentStopIndex;

		private string lineVariant = StringTable.Text48();

		private int lastDelay;

		private float collisionPush;

		private float lastSpeed;

		private float idleRpm = 700f;

		private bool doorsMoving;

		private float[] axleOffsets = new float[2];

		private string pendingDisplayTexts = StringTable.Text48();

		private SoundEffect stopBrakeReleaseSound;

		private SoundEffect stopBrakeApplySound;

		private bool hasTurboSounds;

		private int deliverySignal;

		private bool displaysLit;

		private bool rearDoorsActive;

		private int fareOverride = -1;

		private int stopHeading;

		private int passengerCount;

		private float swayTarget;

		private bool isArticulated;

		private int curbHits;

		private bool engineStarting;

		private float articulation;

		private float kneelRoll;

		private float compressorTimer;

		private bool kneeling;

		private int alightingPassengers;

		private float slopeAngle;

		private bool isDoorOverride;

		private bool frontDoorActive;

		private bool atStop;

		private bool routeCompleted;

		private int delaySeconds;

		private float sway;

		private float lean;

		private float curbCheckTimer;

		private float trailerSway;

		private SoundEffectInstance idleSound;

		private float airPressure;

		private bool heaterHolding;

		private float tankCapacity = 250f;

		private int displayResetDelay;

		private bool sessionActive;

		private SoundEffectInstance startJerkSound;

		private SoundEffect handbrakeReleaseSound;

		private SoundEffect handbrakeApplySound;

		private SoundEffectInstance reverseBeepSound;

		private bool deliveryPending;

		private float indicatorTimer;

		private bool stopMode;

		private float closestStopDistance;

		private float stopDistance;

		private float lastSteering;

		private int gearCount = 1;

		private float rpmRange = 1500f;

		private int waitingPassengers;

		private Vector3[] stopPoints = new Vector3[2];

		private float impactForce;

		private float mood = 100f;

		private ushort delayMinutes;

		private bool customTexts;

		private bool edl;

		private bool stopBrakeManual;

		private float brakeHeat;

		private ushort openDoorCount;

		private bool brakeTestActive;

		private bool stopModePending;

		private int totalEarly;

		private int totalLate;

		private bool swayRising;

		private float leanTarget;

		private bool announcementsOn;

		private SoundEffectInstance starterSound;

		private float trailerSwayTarget;

		private float olderSpeed;

		private int coldWarningDelay;

		private float stopLabelTimer;

		private bool hornOn;

		private bool rightCancelArmed;

		private bool leftCancelArmed;

		private bool capacityMessageShown;

		private int vehicleType;

		private bool bellPlayed;

		private Model driverModel;

		private ushort textureIndex;

		private float distanceToStop;

		private bool eja;

		private float egj;

		private short eji;

		private bool eed;

		private bool S;

		private float lockedWheelAngle;

		private float displayedWheelAngle;

		private float lastIndicatorTimer;

		private bool doorAlarmOn;

		private bool doorsMovingBefore;

		private string lastPaidLine = StringTable.Text48();

		private string lastPaidRoute = StringTable.Text48();

		private int previousLevel;

		private string delayLog = StringTable.Text48();

		private float leanScale = 1f;

		private float trailerSwayVelocity;

		private Vector3 trailerPosition;

		private int axleLayout;

		private bool hasMiddleJoint;

		private float starterDrain;

		private bool heaterMode;

		private bool heaterNoticeShown;

		private int secondCounter;

		private bool displaysInitialized;

		private float kneelAngle;

		private short zoneIndex = -1;

		private bool autoDoors;

		private bool bellEnabled;

		private SoundEffectInstance stopSound;

		private Vector3 driverOffset;

		private float overlayParam;

		private ushort maxDelay = 20;

		private float ai;

		private short ejl;

		private bool eea;

		private Model ebu;

		private Model ebx;

		private Model ecb;

		private Model ebq;

		private Model ebt;

		private Model eby;

		private Model eca;

		private Model ebz;

		private Model ebr;

		private Model ebs;

		private Model ebv;

		private Model ebw;

		private bool r;

		private float ehv;

		private SoundEffect hornEndSound;

		private float rollingResistance;

		private float swayVelocity;

		private bool trailerSwayRising;

		private float previousPitch;

		private bool tutorialGoalReached;

		private int startCounter;

		private float powerFactor = 1f;

		private bool heaterModeAvailable;

		private float markerValue;

		private float brakeFactor = 1f;

		private float capacityFactor = 1f;

		private bool passengersHurry;

		private float damageLevel;

		private SoundEffectInstance crashSound;

		private int stepCounter;

		private int tickCounter;

		private bool hasArrived;

		private bool hasDeparted;

		private bool isBoarding;

		private int stopCounter;

		private int lapCounter;

		private bool needsReset;

		private SoundEffectInstance auxSound1;

		private SoundEffectInstance auxSound2;

		private SoundEffectInstance auxSound3;

		private SoundEffectInstance auxSound4;

		private SoundEffectInstance auxSound5;

		private SoundEffectInstance auxSound6;

		private Signal2 signals;

		private bool showDriver;

		private bool showOverlay;

		private Model overlayFront;

		private Model overlayRear;

		private bool isAnnounced;

		private bool isClosing;

		private float stopTimer;

		private bool emergencyBrake;

		private int currentSlot;

		private string routeCode = StringTable.Text48();

		private int stepOffset;

		private string lineFolder = StringTable.Text48();

		private int boardedCount;

		private int alightedCount;

		private int penaltyCount;

		private int bonusCount;

		private string statusText = StringTable.Text48();

		private int routeInfo;

		private bool hasRoute;

		private bool hasSchedule;

		private bool stopReached;

		private bool stopAnnounced;

		private bool departureReady;

		public DrivingScreen(ContentManager content, GraphicsDeviceManager graphics, GameScreen gameScreen, GameHost host, SimulationContext context, HudRenderer hud, JoystickInput joystick, TerrainMap terrain)
		{
			this.terrain = terrain;
			this.cabinScreen = new CabinScreen(content, graphics, context, host);
			this.transforms = new TextRenderer(content, graphics, host.UseMipmaps);
			this.sceneData = new SceneRenderer(content, graphics, context, host, hud, this.cabinScreen);
			this.Graphics = graphics;
			this.Content = content;
			this.gameScreen = gameScreen;
			this.host = host;
			this.resources = context;
			this.hud = hud;
			this.joystick = joystick;
		}
	}
}
