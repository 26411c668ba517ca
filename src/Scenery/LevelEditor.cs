/*
 * Holds the working state of a level editor. The constructor takes a content manager, a graphics
 * device and a set of simulation and rendering collaborators, stores each in a field and records
 * the viewport size. The remaining fields hold mode selections, camera and brush values, GPU
 * resources, text tables and per-category object lists that the rest of the partial class works
 * on. Apart from field initializers, only the constructor and the nested id filter contain logic
 * here; the filter compares an editor link's id with the first text part it holds.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Simulation2;

namespace Scenery {
	internal partial class LevelEditor
	{
		/// <summary>
		/// Each collaborator is stored by its type rather than by a matching field name: the
		/// SceneryRenderer goes to modelRenderer, the TerrainMap to cameraController, the
		/// RoadBuilder to audioManager and the EntityQueries to gameTimer. Read a field's declared
		/// type before relying on its name. No argument is null-checked, and a null graphicsDevice
		/// throws on the Viewport read below.
		/// </summary>
		public LevelEditor(ContentManager content, GraphicsDevice graphicsDevice, SimulationContext scene, GameScreen gameScreen, GameHost gameHost, EntityQueries entityQueries, TrafficRenderer trafficRenderer, SurfaceRenderer surfaceRenderer, TerrainMap terrainMap, SceneryRenderer sceneryRenderer, DistanceGauge distanceGauge, RoadBuilder roadBuilder)
		{
			this.modelRenderer = sceneryRenderer;
			this.scene = scene;
			this.meshBuilder = surfaceRenderer;
			this.cameraController = terrainMap;
			this.meshBuilder2 = distanceGauge;
			this.audioManager = roadBuilder;
			this.contentLocation = gameHost;
			this.terrain = gameScreen;
			this.gameTimer = entityQueries;
			this.inputHandler = trafficRenderer;
			// The viewport size is copied once at construction, so a 1280 by 720 viewport leaves
			// 1280 and 720 here even if the device's viewport changes later, unless other code
			// reassigns these fields.
			this.screenWidth = graphicsDevice.Viewport.Width;
			this.screenHeight = graphicsDevice.Viewport.Height;
			this.graphicsDevice = graphicsDevice;
			this.content = content;
		}

		private SimulationContext scene;

		private SurfaceRenderer meshBuilder;

		private TerrainMap cameraController;

		private DistanceGauge meshBuilder2;

		private RoadBuilder audioManager;

		private SceneryRenderer modelRenderer;

		private GameScreen terrain;

		private GameHost contentLocation;

		private EntityQueries gameTimer;

		private TrafficRenderer inputHandler;

		/// <summary>
		/// These ten selection fields, up to currentTheme, each start at a fixed enum member. Only
		/// currentMode is public, so it is the only one that code outside the class can switch; the
		/// others change only inside this partial class.
		/// </summary>
		public EditMode currentMode = EditMode.Save;

		private ChunkState currentPhase = ChunkState.Stage0;

		private BrushMode currentStep = BrushMode.Navigate;

		private BrushState currentState = BrushState.Step0;

		private HighlightMode currentView = HighlightMode.None;

		private CameraMode currentTool = CameraMode.Mode0;

		private EditState currentLayer = EditState.Platform;

		private ChunkFlag currentFilter = ChunkFlag.Flag0;

		private Option currentSort = Option.Idle;

		private ChunkToggle currentTheme = ChunkToggle.Toggle0;

		private ContentManager content;

		private GraphicsDevice graphicsDevice;

		private BasicEffect basicEffect;

		private BasicEffect overlayEffect;

		/// <summary>
		/// MouseState is a struct, so assigning one of these fields to another copies the whole
		/// snapshot. Keeping a current and an earlier snapshot is what allows button presses to be
		/// told apart from held buttons.
		/// </summary>
		private MouseState mouseState;

		private MouseState previousMouseState;

		private MouseState lastMouseState;

		private KeyboardState keyboard;

		private SpriteBatch spriteBatch;

		private SpriteFont font;

		private SpriteFont hudFont;

		/// <summary>
		/// This sphere has radius 30 and is centred at the origin.
		/// </summary>
		private BoundingSphere boundingSphere = new BoundingSphere(Vector3.Zero, 30f);

		/// <summary>
		/// Its min and max corners are equal, so the box starts with zero volume at the origin.
		/// </summary>
		private BoundingBox boundingBox = new BoundingBox(Vector3.Zero, Vector3.Zero);

		private Ray pickRay;

		private Vector3 startPosition = Vector3.Zero;

		private Vector3 endPosition = Vector3.Zero;

		private Vector3 cameraPosition = Vector3.Zero;

		private Vector3 cameraTarget = Vector3.Zero;

		/// <summary>
		/// Array fields without an initializer, such as colors, items and textures, are null until
		/// they are assigned, so indexing them earlier throws.
		/// </summary>
		private Color[] colors;

		private LevelEditor.MeshChunk[] items;

		private Texture2D[] textures;

		private Texture2D texture;

		/// <summary>
		/// These five points trace a square with corners 0.3 from the centre on each axis. The
		/// fifth point repeats the first, so drawing the points in sequence closes the outline with
		/// four segments.
		/// </summary>
		private Vector2[] cornerOffsets = new Vector2[]
		{
			new Vector2(-0.3f, -0.3f),
			new Vector2(-0.3f, 0.3f),
			new Vector2(0.3f, 0.3f),
			new Vector2(0.3f, -0.3f),
			new Vector2(-0.3f, -0.3f)
		};

		private Vector2 anchor = Vector2.Zero;

		private Vector2 origin = Vector2.Zero;

		private Vector2 selectionOffset = Vector2.Zero;

		private Model groundModel;

		private Model wallModel;

		private Model towerModel;

		private Model roofModel;

		private Model doorModel;

		private Model fenceModel;

		private Model rockModel;

		private Model model;

		private Model stairModel;

		private Model bridgeModel;

		private Model propModel;

		private Vector3 cameraPosition2 = Vector3.Zero;

		/// <summary>
		/// The vertex and index arrays start null. The index array uses 32-bit ints rather than
		/// 16-bit values.
		/// </summary>
		private VertexPositionNormalTexture[] vertices;

		private int[] indices;

		private string header = Resources.StringTable.Text48();

		private bool isEnabled = true;

		private string[] buttonLabels = new string[4];

		private int sampleX;

		private int indexCount;

		private float fractionX;

		private float fractionZ;

		private float zoom;

		private float distance;

		private float maxDistance = 200f;

		private float minDistance = 0f;

		private bool isPaused = false;

		private bool isDragging = false;

		private float brushStrength = 10f;

		/// <summary>
		/// Both slots start at -1, a value that can never be a valid array index.
		/// </summary>
		private int[] selectedIndices = new int[]
		{
			-1,
			-1
		};

		private Vector3 selectedPosition = Vector3.Zero;

		private Vector3 position;

		private bool hovered = false;

		private string cacheKey = Resources.StringTable.Text48();

		/// <summary>
		/// These four indices also start at -1, which lies outside any array range.
		/// </summary>
		private int selectedIndex = -1;

		private int focusedIndex = -1;

		private int pendingIndex = -1;

		private int lastIndex = -1;

		private float elapsedTime = 0f;

		private float fadeTime = 0f;

		private string positionText = Resources.StringTable.Text48();

		private float alpha = 0f;

		private Vector3 gravityDirection = Vector3.Zero;

		private float startHeight = 0f;

		private int angleDegrees = 30;

		private bool descending = true;

		private int currentLevel = 1;

		private Vector3[] positions;

		private float[] heights;

		/// <summary>
		/// The table holds 21 strings, fetched in order from consecutive entries of the resource
		/// string table.
		/// </summary>
		private string[] keyNames = new string[]
		{
			Resources.StringTable.GetString542(),
			Resources.StringTable.GetString543(),
			Resources.StringTable.GetString544(),
			Resources.StringTable.GetString545(),
			Resources.StringTable.GetString546(),
			Resources.StringTable.GetString547(),
			Resources.StringTable.GetString548(),
			Resources.StringTable.GetString549(),
			Resources.StringTable.GetString550(),
			Resources.StringTable.GetString551(),
			Resources.StringTable.GetString552(),
			Resources.StringTable.GetString553(),
			Resources.StringTable.GetString554(),
			Resources.StringTable.GetString555(),
			Resources.StringTable.GetString556(),
			Resources.StringTable.GetString557(),
			Resources.StringTable.GetString558(),
			Resources.StringTable.GetString559(),
			Resources.StringTable.GetString560(),
			Resources.StringTable.GetString561(),
			Resources.StringTable.GetString562()
		};

		/// <summary>
		/// The table holds 21 values, 0 to 20, and each value equals its own position. This means
		/// keyIndices[i] used as an index into keyNames selects keyNames[i]. Both tables must stay
		/// the same length, or a lookup past 20 throws.
		/// </summary>
		private ushort[] keyIndices = new ushort[]
		{
			0,
			1,
			2,
			3,
			4,
			5,
			6,
			7,
			8,
			9,
			10,
			11,
			12,
			13,
			14,
			15,
			16,
			17,
			18,
			19,
			20
		};

		private float scrollX = 0f;

		private float scrollY = 0f;

		private ushort firstSlot = 0;

		private ushort lastSlot = 0;

		private bool isVisible = false;

		/// <summary>
		/// Reading a missing key through the indexer throws KeyNotFoundException, and adding a
		/// duplicate key with Add throws as well; TryGetValue and the indexer setter avoid these
		/// exceptions.
		/// </summary>
		private Dictionary<int, string> indexToText = new Dictionary<int, string>();

		private int retryCount = 0;

		private bool isArmed = false;

		private int stepIndex = 0;

		private int stepLimit = 0;

		private int minIndex = -1;

		private int maxIndex = -1;

		private bool isReady = true;

		private bool isFinished = false;

		private int roundNumber = 0;

		private float caretTimer = 3f;

		private float lineOffset = 0f;

		private ushort firstCell = 0;

		private ushort lastCell = 0;

		private string footerText = Resources.StringTable.Text48();

		private bool isHighlighted = false;

		public bool IsSaving = false;

		private string[] labels;

		private string[] names;

		private string[] tags;

		private Vector3 cursor;

		private string[] notes;

		private ushort rowIndex = 0;

		private ushort columnIndex = 0;

		private bool isBusy = false;

		private string headerText = Resources.StringTable.Text48();

		private Vector3[] anchors;

		private Vector3 target;

		/// <summary>
		/// The single-argument Vector2 constructor sets both X and Y to 33.
		/// </summary>
		private Vector2 panelSize = new Vector2(33f);

		private float speed;

		private float borderWidth = 3f;

		private float padding = 0f;

		private float opacity = 0f;

		private bool isExpanded = false;

		private bool isVisibleByDefault = true;

		private bool hasQueuedChanges = false;

		public int activeIndex = 0;

		private int pendingCount = 0;

		private int screenWidth;

		private int screenHeight;

		private ushort firstRecord = 0;

		private uint frameCount = 0;

		private uint lastFrameCount = 0;

		private uint spawnCount = 0;

		private uint killCount = 0;

		private ushort lastRecord = 0;

		private Vector3 velocity;

		private Vector3 windDirection = Vector3.Zero;

		private float windStrength = 0f;

		private bool isRaining = false;

		/// <summary>
		/// These short fields start at -1 or 0, and a short holds values from -32768 to 32767.
		/// </summary>
		private short primaryOffset = -1;

		private short activeField = -1;

		private ushort bufferStart = 0;

		private short shortOffset = 0;

		private int spawnIndex = -1;

		private short targetOffset = -1;

		private Vector3 brushScale;

		private float friction;

		private string[] captions;

		private string[] hints;

		private string[] editTexts;

		private string[] extraTexts;

		private string[] errors;

		private short activeItem = -1;

		private ushort caretPosition = 0;

		private float storedHeight = 0f;

		private short modelValue = 0;

		private VertexPositionNormalTexture[] brushVertices;

		private int[] brushIndices;

		private short maxOffset = -1;

		private bool caretVisible = false;

		private ushort editMode = 0;

		private ushort currentPage = 0;

		private ushort pageSize = 0;

		private bool isLoaded = false;

		private ushort loadedCount = 0;

		/// <summary>
		/// The array has 50 slots, all null until they are filled, so reading a slot before
		/// assignment yields null rather than an empty string.
		/// </summary>
		private string[] fieldValues = new string[50];

		private Vector3 lightDirection;

		private int currentLineIndex = 0;

		private ushort logLimit = 9;

		/// <summary>
		/// The three volume slots start at 0 because int array elements default to zero.
		/// </summary>
		private int[] channelVolumes = new int[3];

		private int channelIndex = 0;

		private ushort channelStep = 1;

		private int channelTarget = -1;

		private int channelPriority = 0;

		private int multiplier = 1;

		private int bonusCount = 0;

		private int comboCount = 0;

		private int comboStep = 1;

		private int score = 0;

		private int bestScore = 0;

		private bool isMusicOn = true;

		private string playerName = Resources.StringTable.Text48();

		private bool isMuted = false;

		private ushort healthPoints = 0;

		private float damage = 0f;

		private float jumpHeight = 120f;

		private float gravityStrength = 157.44f;

		private float spinAngle = 0f;

		/// <summary>
		/// Both menu tables have 10 slots whose entries are null until they are assigned.
		/// </summary>
		private string[] menuOptions = new string[10];

		private string[] menuHelp = new string[10];

		private Vector3 spawnPoint = Vector3.Zero;

		private ushort inventoryCount = 0;

		private float idleTime = 0f;

		public bool isExporting = false;

		private EnvironmentMapEffect environmentEffect;

		/// <summary>
		/// Every list from here onward is created empty at construction, never null, so it can be
		/// enumerated or counted without a null check.
		/// </summary>
		private List<Entity> animations = new List<Entity>();

		private List<Node> nodes = new List<Node>();

		private List<ActorState> links = new List<ActorState>();

		private List<ActorEntry> constraints = new List<ActorEntry>();

		private List<Cable> cables = new List<Cable>();

		private List<Beacon> sensors = new List<Beacon>();

		private List<BoundsItem> springs = new List<BoundsItem>();

		private List<Probe> joints = new List<Probe>();

		private List<Button> buttons = new List<Button>();

		private List<Panel> panels = new List<Panel>();

		private List<Crossing> cameras = new List<Crossing>();

		private List<PointMarker> lights = new List<PointMarker>();

		private List<ContentRef> portals = new List<ContentRef>();

		private List<SoundRef> waypoints = new List<SoundRef>();

		private List<Anchor> anchors2 = new List<Anchor>();

		private List<Obstacle> railNodes = new List<Obstacle>();

		private List<Building> landmarks = new List<Building>();

		private List<BoundsEntry> decals = new List<BoundsEntry>();

		private List<Label> pickups = new List<Label>();

		private List<ItemEntry> enemies = new List<ItemEntry>();

		private List<Anchor2> anchors3 = new List<Anchor2>();

		private List<Block> blocks = new List<Block>();

		private List<Annotation> annotations = new List<Annotation>();

		private List<Cluster> clusters = new List<Cluster>();

		private List<Link> links2 = new List<Link>();

		private List<AreaEntry> labelsList = new List<AreaEntry>();

		private List<Billboard> billboards = new List<Billboard>();

		private List<ArrowGroup> arrowGroups = new List<ArrowGroup>();

		private List<EditorLink> doors = new List<EditorLink>();

		private List<EditorLine> cells = new List<EditorLine>();

		private List<Region> regions = new List<Region>();

		private List<Bounds> bounds = new List<Bounds>();

		private List<BrushSetting> brushSettings = new List<BrushSetting>();

		private List<Attachment> attachments = new List<Attachment>();

		private List<int> selectedIds = new List<int>();

		private List<int> redoIndices = new List<int>();

		private List<int> addedIds = new List<int>();

		private List<Vector3> trailPoints = new List<Vector3>();

		private List<int> visibleIds = new List<int>();

		private List<Beacon2> quests = new List<Beacon2>();

		private List<BoundingSphereItem> dialogs = new List<BoundingSphereItem>();

		private List<BoundingBoxItem> boxRegions = new List<BoundingBoxItem>();

		private List<WaterSurface> itemList = new List<WaterSurface>();

		private List<int> queuedIds = new List<int>();

		/// <summary>
		/// Like indexToText, this dictionary throws on a duplicate Add and on an indexer read of a
		/// missing id.
		/// </summary>
		private Dictionary<int, string> idToName = new Dictionary<int, string>();

		/// <summary>
		/// String keys use the default comparer, so lookups are ordinal and case-sensitive. For
		/// example, a key "Wall" and a key "wall" are separate entries.
		/// </summary>
		private Dictionary<string, Texture2D> textures2 = new Dictionary<string, Texture2D>();

		private Dictionary<string, Model> modelCache = new Dictionary<string, Model>();

		private float cameraSpeed = 0f;

		private int frameIndex = 0;

		private bool isInitialized = false;

		private bool isReloading = false;

		/// <summary>
		/// saveFileName and logFileName both start with the same string from one table entry, so
		/// they are equal until one of them is reassigned.
		/// </summary>
		private string saveFileName = Resources.StringTable.GetString563();

		private string logFileName = Resources.StringTable.GetString563();

		/// <summary>
		/// Matches editor links by id, using only the first entry of Parts as the id text; any
		/// later entries are ignored.
		/// </summary>
		private sealed class IdFilter
		{
			public string[] Parts;

			/// <summary>
			/// Returns false when Parts is null or empty, when Parts[0] is not a whole number from
			/// 0 to 65535, or when that number differs from link.Id. NumberStyles.Integer allows
			/// surrounding spaces and a leading sign, so " 42 " and "+42" both match an id of 42.
			/// "70000" overflows a ushort and "-1" lies below its range, and both give false rather
			/// than throwing. InvariantCulture keeps the parse the same on every machine.
			/// </summary>
			public bool Matches(EditorLink link)
			{
				ushort id;
				// The && chain short-circuits from left to right. The null check therefore runs
				// before Length is read, and link is only read after a successful parse.
				return Parts != null && Parts.Length > 0 && ushort.TryParse(Parts[0], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out id) && link.Id == id;
			}
		}
	}
}
