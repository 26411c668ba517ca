/*
 * Draws the simulation's 2D heads-up layer and renders two off-screen textures: a cockpit display
 * and a printed form. LoadContent must run first: it creates the SpriteBatch, fonts, palette,
 * atlas regions and lamp list for one of three view modes. LoadSkin and LoadLayout then read
 * space-separated text files into the gauges, glyphs, elements and textures collections. Each
 * frame the caller sets the public fields and calls Update with the elapsed time and mouse state.
 * Update advances every animation and, while the camera type is CameraType.Kabina, refreshes
 * element titles and redraws displayTarget through RenderCockpit. Draw then paints the whole HUD
 * in one SpriteBatch pass, including mapTarget once RenderMapTarget has filled it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;

namespace Simulation2
{
    /// <summary>
    /// Owns two render targets and a SpriteBatch, so every drawing call depends on state built by
    /// earlier calls. LoadContent must run before Update or Draw. LoadLayout must run before the
    /// first cockpit redraw, because that redraw reads displaySize, panelColors and layerCodes.
    /// </summary>
    class HudRenderer
    {
        /// <summary>
        /// Supplies the clock (Clock.cas and VratitCas), the camera state (typ,
        /// jeInteraktivniKabina, prepnoutDoKabiny) and GameWorld.Translate for localized labels.
        /// </summary>
        private Scenery.SimulationContext context;

        /// <summary>
        /// Copied from the mouse on every Update. It is the draw position for both cursor sprites
        /// and is compared with previousMousePos to keep the cursor visible.
        /// </summary>
        public Vector2 mousePos;
        private Vector2 previousMousePos;

        /// <summary>
        /// Atlas table with 56 slots. Each entry's Bounds is the source rectangle in the acN
        /// texture and its Origin is the screen position. Slots 0–6 and 52–55 are filled in every
        /// mode. Slots 7–30, 31–48 and 50–51 are filled only outside mode 2. Mode 2 fills only
        /// 31–36.
        /// </summary>
        private ClipRegion[] regions;

        private ContentManager content;
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private SpriteFont fontSmall;
        private SpriteFont fontClock;
        private SpriteFont fontMedium;
        private SpriteFont fontLarge;
        private SpriteFont fontTitle;
        private SpriteFont fontForm;
        private SpriteFont fontLabel;
        private SoundEffectInstance soundInfo;
        private SoundEffectInstance soundWarning;
        private SoundEffectInstance soundError;
        private SoundEffectInstance soundPopup;

        private MouseState previousMouse;

        /// <summary>
        /// Fixed 14-colour table indexed by notices, popups, tintIndex and DrawRect callers.
        /// LoadSkin may overwrite slot 5, so it has to run after LoadContent.
        /// </summary>
        private Color[] palette = new Color[14];
        /// <summary>
        /// Colour list for cockpit elements, indexed by an element's Frame or by layerCodes. Its
        /// size comes from the aDp layout line, which must come before any Text104 colour lines.
        /// </summary>
        private Color[] panelColors;

        /// <summary>
        /// Position of the last layer-0 gauge read by LoadSkin. The mode-2 lamp row starts 38 px to
        /// its left.
        /// </summary>
        private Vector2 gaugeAnchor;
        private Vector2 tiltBarPos;
        private Vector2 tiltWarnPos;
        private Vector2 powerBarBase;
        private Vector2 powerBarPos;
        private Vector2 lampLabelPos;
        private Vector2 popupPos;
        private Vector2 brakeBarBase;
        private Vector2 lampPanelPos;
        private Vector2 brakeBarPos;
        public Vector2 overlayPos = new Vector2(0);
        private Vector2 seatRowPos;
        /// <summary>
        /// Only Y is animated, between 0 and 157. It is added to every instrument-panel draw so the
        /// panel slides down off screen in the cab view.
        /// </summary>
        private Vector2 panelOffset = Vector2.Zero;

        /// <summary>
        /// Created at 1024×512 in the constructor and replaced by LoadLayout with a target of size
        /// displaySize. RenderCockpit draws into it and ActiveTexture hands it out.
        /// </summary>
        private RenderTarget2D displayTarget;
        /// <summary>
        /// Fixed 610×834 canvas for RenderMapTarget. Its height decides mapScale.
        /// </summary>
        private RenderTarget2D mapTarget;

        public int displayedCount = 0;
        public int modeCount = 1;
        public int modeIndex = 0;
        public int seatState = 1;
        public int dragStep = 0;
        /// <summary>
        /// Zero means the display shows only the backdrop. Any positive value enables boot, blink,
        /// auto-switch and wiper timing.
        /// </summary>
        public int stage;
        /// <summary>
        /// Second of context.Clock.cas seen on the previous Update. A difference marks a new
        /// second, which drives the cursorTimeout, autoSwitchDelay and notice countdowns.
        /// </summary>
        private int lastSecond;
        /// <summary>
        /// Board index requested by ApplySeatFlags. It is applied on the next redraw and then
        /// copied into currentBoard.
        /// </summary>
        private int pendingBoard = 0;
        private int currentBoard = 0;
        /// <summary>
        /// Seconds the cursor stays visible without mouse movement. It is reset to 5 whenever the
        /// mouse moves.
        /// </summary>
        private int cursorTimeout = 5;
        private int glyphSpacing = 1;
        /// <summary>
        /// Pixels added by ScaleToPixels to every computed width. It is set by the aDn layout line.
        /// </summary>
        private int barOffset = 1;
        /// <summary>
        /// Seconds until the next automatic screen switch. The value -1 means no switch is pending.
        /// </summary>
        private int autoSwitchDelay = -1;
        private int movingScreen = 0;
        private int stoppedScreen = 0;
        private int tintIndex = 0;
        private int flashCount = 0;

        /// <summary>
        /// Per-group state codes filled by the caller. An element with Id 2xx, 3xx, 4xx, 5xx or 6xx
        /// reads layerCodes[Id minus 200, 300, 400, 500 or 600], so the array must cover every such
        /// offset used by the layout.
        /// </summary>
        public ushort[] layerCodes;
        public short gear;
        public short lapCount = 0;
        public short gearSelector = 0;
        public short viewMode = 0;
        public int fuelCapacity = 0;

        /// <summary>
        /// Width and height of the cockpit display. It is set only by the aDT layout line, which
        /// LoadLayout and the boot screen both need.
        /// </summary>
        private ushort[] displaySize;
        private ushort screenWidth;
        private ushort screenHeight;
        private ushort halfWidth;
        /// <summary>
        /// Pixels cut from the 154-px tall power and brake bar sources. It is recomputed each
        /// Update.
        /// </summary>
        private ushort powerBarCut;
        private ushort brakeBarCut;

        /// <summary>
        /// Radians of needle sweep per unit of currentSpeed. For example, a speed of 50 adds 0.91
        /// rad to needleRest.
        /// </summary>
        private const float SpeedNeedleFactor = .0182f;
        /// <summary>
        /// Radians per rpm unit on top of a 2.43 base. For example, 2000 rpm gives a target of 2.43
        /// + 1.5 = 3.93 rad.
        /// </summary>
        private const float RpmNeedleFactor = .00075f;

        public float rpm;
        public float speed;
        public float maxSpeed;
        public float currentSpeed = 0;
        public float steerAngle = 0;
        public float smoothedTilt = 0;
        public float mapScale = 1;
        public float remainingDistance = 0;
        public float timeValue = 0;
        public float powerValue = 0;
        public float brakeValue = 0;
        /// <summary>
        /// Percentage from 0 to 100. Fuel bars scale their width by fuelLevel / 100.
        /// </summary>
        public float fuelLevel = 1;
        public float fuelRate = .65f;

        /// <summary>
        /// Seconds between forced cockpit redraws. It is set by the aDo layout line.
        /// </summary>
        private float refreshInterval = 1;
        private float previousSpeed = 0;
        private float wiperPhase = 0;
        private float blinkTimer = 0;
        private float rpmTarget;
        /// <summary>
        /// Counts down at 1.5 per second. On reaching zero it forces a redraw and restarts from
        /// refreshInterval.
        /// </summary>
        private float refreshTimer = 2;
        private float popupProgress;
        private float needleRest = 2.43f;
        private float rpmNeedleRest = 2.25f;
        private float dialNeedleRest = .4f;
        /// <summary>
        /// Sweeps up from the field initializer to needleRest before tracking speed, so the needle
        /// animates on first show.
        /// </summary>
        private float speedNeedleAngle = 2.43f;
        private float rpmNeedleAngle;
        private float dialNeedleAngle = 0;
        private float tiltTarget;
        private float tiltTimer;
        private float popupTitleWidth;
        private float popupTextWidth;
        /// <summary>
        /// Rises from 0 toward 10 while the boot screen is shown. RenderCockpit resets it whenever
        /// stage is 0.
        /// </summary>
        private float bootProgress;
        private float flashAlpha;

        public bool showWheel = true;
        public bool showPanel = false;
        public bool hasCustomBackdrop = false;
        public bool isGearVisible = false;
        public bool needleActive = false;
        public bool indicatorOn = true;
        public bool brakeOverride = false;
        public bool isReady = false;
        public bool hornArmed = false;
        public bool isParked = false;
        public bool showGauge = false;
        public bool holdsBrake = false;
        public bool isReversing = false;
        public bool isActive = false;
        public bool redrawNeeded = true;
        public bool showOverlay = false;
        public bool showAlert = false;
        public bool showRearDial = false;
        public bool showSideBar = false;
        public bool showAidLeft = false;
        public bool showAidRight = false;
        public bool showExtra = false;
        public bool useAltLabel = false;
        public bool isLocked = false;
        public bool isSteering = false;

        /// <summary>
        /// When set, glyph text removes 8 px of spacing after each '.' character.
        /// </summary>
        private bool compactDots = false;
        /// <summary>
        /// Stays false until the first RenderCockpit. Until then ActiveTexture returns the custom
        /// backdrop texture instead of the empty target.
        /// </summary>
        private bool displayRendered = false;
        private bool lampFiveOn = false;
        private bool lampThirteenOn = false;
        private bool autoSwitch = false;
        private bool hideWhenWiping = false;
        private bool wiperOn = false;
        /// <summary>
        /// Chooses the aDH backdrop instead of aDg. It is set when board textures are swapped.
        /// </summary>
        private bool alternateBoard = false;
        /// <summary>
        /// One flag per door. The seat row consumes them in order and ApplySeatFlags replaces the
        /// array with the caller's.
        /// </summary>
        private bool[] doorStates;
        private bool nightMode = false;
        private bool boardActive = false;
        private bool lampSevenOn = false;
        private bool lampSixOn = false;
        private bool mapVisible = false;
        private bool hasBootScreen = false;
        private bool hasDigitTextures = false;

        /// <summary>
        /// Compared with StringTable.Text48() to mean "unset". Draw skips the outlined title while
        /// it holds that value.
        /// </summary>
        public string titleText = StringTable.Text48();
        public string headerText = StringTable.Text48();
        public string speedLabel = StringTable.Text404();
        public string pendingText = StringTable.Text48();
        public string footerText = StringTable.Text48();
        public string extraText = StringTable.Text48();
        /// <summary>
        /// Two element labels swapped on all elements when the board changes. The swap happens only
        /// if both differ from StringTable.Text48().
        /// </summary>
        private string[] boardTextures = { StringTable.Text48(), StringTable.Text48() };
        private string popupTitle = StringTable.Text48();
        private string popupText = StringTable.Text48();

        /// <summary>
        /// Palette index for the popup box, reused for floating-label boxes.
        /// </summary>
        private byte popupColor = 0;
        /// <summary>
        /// Shared fade level for the seat row. All four colour channels take this value, so 0 is
        /// fully transparent.
        /// </summary>
        private byte seatAlpha = 255;
        private char gearLetter = 'N';

        /// <summary>
        /// Timed messages, newest drawn at the top. Offset holds the whole seconds left and Rate
        /// the 0–1 fade level.
        /// </summary>
        private List<RecordEntry> notices = new List<RecordEntry>();
        /// <summary>
        /// Indicator lamps. Start selects the icon at regions[Start + 31], Looping picks the lit or
        /// unlit colour, Enabled and Delay drive the mode-2 slide-in.
        /// </summary>
        private List<ViewOptions> lamps = new List<ViewOptions>();
        /// <summary>
        /// Cockpit elements from LoadLayout, drawn by RenderCockpit in list order. Separator
        /// entries with Id -1 reset the flipped-element offset.
        /// </summary>
        private List<FrameInfo> elements = new List<FrameInfo>();
        private List<PlacementData> gauges = new List<PlacementData>();
        private List<CounterState> seats = new List<CounterState>();
        private List<FloatingLabel> floatingLabels = new List<FloatingLabel>();
        /// <summary>
        /// Holds both content textures and a 1×1 white texture under the StringTable.Text182() key.
        /// Keys come from LoadContent, LoadSkin and LoadLayout, and Dictionary.Add throws on a
        /// repeated key, so no two files may add the same key.
        /// </summary>
        private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Atlas rectangles keyed by one character plus an element Caption. Every character a glyph
        /// element displays must have an entry.
        /// </summary>
        private Dictionary<string, Rectangle> glyphs = new Dictionary<string, Rectangle>();

        /// <summary>
        /// Reads the viewport size once. Later changes to the back buffer are not picked up, and
        /// every screen-edge position in LoadContent and LoadSkin is derived from these values.
        /// </summary>
        public HudRenderer(ContentManager contentManager, GraphicsDeviceManager graphicsManager, Scenery.SimulationContext simulationContext, Vector2 origin)
        {
            screenWidth = (ushort)graphicsManager.GraphicsDevice.Viewport.Width;
            screenHeight = (ushort)graphicsManager.GraphicsDevice.Viewport.Height;
            halfWidth = (ushort)(screenWidth / 2);
            graphics = graphicsManager;
            content = contentManager;
            context = simulationContext;
            displayTarget = new RenderTarget2D(graphicsManager.GraphicsDevice, 1024, 512, true, graphicsManager.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
            mapTarget = new RenderTarget2D(graphicsManager.GraphicsDevice, 610, 834, false, graphicsManager.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
        }

        /// <summary>
        /// Mode 2 builds a compact layout: a tilt bar and six lamps. Modes 0 and 1 build the
        /// instrument panel with gauges, seat row, bars and up to 18 lamps. It must be called once
        /// only, because textures.Add would throw on the second call.
        /// </summary>
        public void LoadContent(bool firstLoad, short mode)
        {
            viewMode = mode;
            // Centres the 500-px popup box horizontally. Its Y is animated later by Draw.
            popupPos = new Vector2((float)(screenWidth / 2 - 250), 0);
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            fontSmall = content.Load<SpriteFont>(StringTable.GetString600());
            fontClock = content.Load<SpriteFont>(StringTable.GetString601());
            fontMedium = content.Load<SpriteFont>(StringTable.acG());
            fontLarge = content.Load<SpriteFont>(StringTable.RN());
            fontTitle = content.Load<SpriteFont>(StringTable.acg());
            fontForm = content.Load<SpriteFont>(StringTable.acH());
            fontLabel = content.Load<SpriteFont>(StringTable.ach());
            palette[0] = new Color(35, 35, 35, 200);
            palette[1] = new Color(65, 65, 65);
            palette[2] = Color.White;
            palette[3] = new Color(95, 123, 35, 200);
            palette[4] = new Color(150, 57, 36, 200);
            palette[5] = new Color(22, 20, 24);
            palette[6] = Color.Red;
            palette[7] = new Color(216, 255, 0);
            palette[8] = new Color(20, 20, 20);
            palette[9] = new Color(9, 7, 8);
            palette[10] = new Color(220, 220, 220);
            palette[11] = new Color(82, 82, 82);
            palette[12] = new Color(35, 63, 144);
            palette[13] = new Color(193, 219, 245);
            regions = new ClipRegion[56];

            // A 1×1 white pixel. Drawing it with a source rectangle of the wanted size and a
            // palette tint gives a solid box of any size, which all plain rectangles here rely on.
            textures.Add(StringTable.Text182(), GeometryUtil.CreateTextureFromFunction(graphics.GraphicsDevice, 1, 1, index => Color.White));
            textures.Add(StringTable.acI(), content.Load<Texture2D>(StringTable.aci()));
            textures.Add(StringTable.acJ(), content.Load<Texture2D>(StringTable.acj()));
            textures.Add(StringTable.acK(), content.Load<Texture2D>(StringTable.ack()));
            textures.Add(StringTable.acL(), content.Load<Texture2D>(StringTable.acl()));
            textures.Add(StringTable.acM(), content.Load<Texture2D>(StringTable.acm()));
            textures.Add(StringTable.acN(), content.Load<Texture2D>(StringTable.acn()));

            regions[0] = new ClipRegion(10, 54, 0, 0, 16, 20);
            regions[1] = new ClipRegion(10, 2, 34, 0, 19, 20);
            regions[2] = new ClipRegion(10, 28, 16, 0, 18, 20);
            regions[3] = new ClipRegion(10, 80, 71, 0, 12, 20);
            regions[4] = new ClipRegion(85, 80, 53, 0, 18, 20);
            regions[5] = new ClipRegion(10, 105, 83, 0, 20, 20);
            regions[6] = new ClipRegion(0, 0, 0, 21, 26, 26);
            // Slots 52 and 53 hold two cursor sprites at the same bottom-right origin. Both are
            // drawn at mousePos, so only their Bounds matter.
            regions[52] = new ClipRegion(screenWidth - 110, screenHeight - 36, 0, 21, 26, 26);
            regions[53] = new ClipRegion(screenWidth - 110, screenHeight - 36, 47, 21, 24, 24);
            // A 2×183 strip at screen centre. Draw renders it twice, at 0° and 90° about (1, 91),
            // to form a crosshair.
            regions[54] = new ClipRegion(screenWidth / 2, screenHeight / 2, 0, 221, 2, 183);
            regions[55] = new ClipRegion(screenWidth / 2 - 293, 321, 47, 223, 92, 80);
            if (mode == 2)
            {
                // The tilt bar starts 20 px inside the right edge. Update slides it between
                // screenWidth - 20 and screenWidth - 2.
                tiltBarPos = new Vector2(screenWidth - 20, screenHeight / 2 - 100);
                tiltWarnPos = tiltBarPos;
                tiltWarnPos.Y -= 45;
                int iconX = 0;
                // Six 29-px icons from atlas row 191, at x = 0, 29, …, 145. Each lamp's Start
                // selects its region at 31 + Start.
                for (int i = 0; i < 6; i++)
                {
                    regions[31 + i] = new ClipRegion(0, 0, iconX, 191, 29, 29);
                    lamps.Add(new ViewOptions(i, 0, false, true));
                    iconX += 29;
                }
            }
            else
            {
                // Slots 7–14 are 37-px tall seat-row icons. The seat row draws regions[Total + 6],
                // or 8/12 for doors and 9/13 for signals.
                regions[7] = new ClipRegion(0, 0, 444, 0, 5, 37);
                regions[8] = new ClipRegion(0, 0, 408, 0, 17, 37);
                regions[9] = new ClipRegion(0, 0, 389, 0, 18, 37);
                regions[10] = new ClipRegion(0, 0, 348, 0, 21, 37);
                regions[11] = new ClipRegion(0, 0, 315, 0, 15, 37);
                regions[12] = new ClipRegion(0, 0, 426, 0, 17, 37);
                regions[13] = new ClipRegion(0, 0, 370, 0, 18, 37);
                regions[14] = new ClipRegion(0, 0, 331, 0, 16, 37);

                // Each following pair is a day and a night version of the same part at the same
                // screen position. Draw picks the odd or even slot by nightMode.
                regions[15] = new ClipRegion(screenWidth - 141, screenHeight - 278, 401, 371, 111, 141);
                regions[16] = new ClipRegion(screenWidth - 141, screenHeight - 278, 290, 371, 111, 141);

                regions[17] = new ClipRegion(screenWidth - 154, screenHeight - 156, 296, 57, 154, 156);
                regions[18] = new ClipRegion(screenWidth - 154, screenHeight - 156, 296, 214, 154, 156);

                regions[19] = new ClipRegion(screenWidth - 30, screenHeight - 490, 482, 0, 30, 365);
                regions[20] = new ClipRegion(0, 0, 451, 7, 30, 154);
                regions[21] = new ClipRegion(screenWidth - 58, screenHeight - 198, 213, 303, 82, 26);
                regions[22] = new ClipRegion(screenWidth - 58, screenHeight - 198, 213, 329, 82, 26);
                regions[23] = new ClipRegion(screenWidth - 60, screenHeight - 64, 192, 356, 98, 31);
                regions[24] = new ClipRegion(screenWidth - 60, screenHeight - 64, 192, 387, 98, 31);
                regions[25] = new ClipRegion(screenWidth - 48, screenHeight + 3, 249, 285, 44, 8);
                regions[26] = new ClipRegion(screenWidth - 48, screenHeight + 3, 249, 294, 44, 8);
                regions[27] = new ClipRegion(screenWidth - 87, screenHeight - 46, 203, 420, 87, 46);
                regions[28] = new ClipRegion(screenWidth - 87, screenHeight - 46, 203, 466, 87, 46);
                regions[29] = new ClipRegion(0, 0, 35, 20, 9, 29);

                regions[30] = new ClipRegion(0, 0, 66, 115, 33, 33);
                regions[50] = new ClipRegion(screenWidth - 110, screenHeight - 36, 93, 443, 108, 33);
                regions[51] = new ClipRegion(screenWidth - 110, screenHeight - 36, 93, 478, 108, 33);
                // Lays out 18 lamp icons on a 33-px grid, eight per row: items 0–7 at y 49, 8–15
                // at y 82, 16–17 at y 115. An icon that is skipped still advances xNeco, so the
                // atlas positions stay fixed.
                int xNeco = 0;
                int yNeco = 49;
                for (int i = 0; i < 18; i++)
                {
                    // && binds tighter than ||, so each clause is a separate index test. Index 11
                    // is skipped only when showRearDial is false and mode > 0. The flags are read
                    // here, so the caller must set them before LoadContent.
                    if (i == 7 && showAidLeft == false || i == 8 && showAidRight == false || i == 11 && showRearDial == false && mode > 0
                        || i == 12 && showRearDial == false || i == 15 && showSideBar == false
                        || i == 16 && showSideBar == false || i == 17 && showExtra == false) { }
                    else
                    {
                        regions[31 + i] = new ClipRegion(0, 0, xNeco, yNeco, 33, 33);
                        lamps.Add(new ViewOptions(i, 2, true, false));
                    }
                    xNeco += 33;
                    // After index 7 and index 15 the column resets and the row moves down 33 px.
                    if (i == 7 || i == 15)
                    {
                        xNeco = 0;
                        yNeco += 33;
                    }
                }

                // Leaves 37 px per lamp plus 191 px for the gear box. For example, 18 lamps on a
                // 1920-px screen put the strip's left edge at 1920 - 666 - 191 = 1063.
                lampPanelPos = new Vector2(screenWidth - lamps.Count * 37 - 191, screenHeight - 41);
                powerBarBase = new Vector2(screenWidth - 30, screenHeight - 483);
                brakeBarBase = new Vector2(screenWidth - 30, screenHeight - 319);
                lampLabelPos = lampPanelPos;
                lampLabelPos.Y -= 45;
                seatRowPos = new Vector2(screenWidth - 180, screenHeight - 82);
            }
            soundInfo = GeometryUtil.LoadSoundInstance(StringTable.acO(), .1f);
            soundWarning = GeometryUtil.LoadSoundInstance(StringTable.aco(), .1f);
            soundError = GeometryUtil.LoadSoundInstance(StringTable.acP(), .1f);
            soundPopup = GeometryUtil.LoadSoundInstance(StringTable.acp(), .1f);
        }

        /// <summary>
        /// Maps value out of range onto length pixels, adds barOffset and rounds. For example,
        /// length 200, range 1, value 0.5 and barOffset 1 give 101. The range must be non-zero.
        /// </summary>
        private int ScaleToPixels(float length, float range, float value)
        {
            return (int)Math.Round((((value / range) * length) + barOffset), 0);
        }

        /// <summary>
        /// Called once per frame before Draw. The fields written at the end of this method feed the
        /// next call's comparisons.
        /// </summary>
        public void Update(float elapsed, MouseState mouse)
        {
            mousePos.X = mouse.X;
            mousePos.Y = mouse.Y;

            // Counts one step per change of the clock's second rather than by elapsed time. The
            // cursor therefore hides about five clock seconds after the mouse stops.
            if (lastSecond != context.Clock.cas.Second)
            {
                if (cursorTimeout > 0)
                {
                    cursorTimeout--;
                }
            }
            if (mousePos != previousMousePos)
            {
                cursorTimeout = 5;
            }

            // Each flash fades at 0.3 per second from 1 to 0.35, about 2.2 seconds, then restarts
            // while more than one flash remains. ResetFlash sets 10, which gives nine fades. Once
            // the count is 1, the next frame clears the overlay.
            if (flashCount > 0)
            {
                flashAlpha -= 0.3f * elapsed;
                if (flashAlpha < 0.35f && flashCount > 1)
                {
                    flashAlpha = 1;
                    flashCount--;
                }
                else if (flashCount == 1)
                {
                    flashCount = 0;
                    flashAlpha = 0;
                }
            }

            if (isActive)
            {
                // At 1.5 per second the boot screen lasts about 6.7 seconds. When it ends in the
                // CameraType.Kabina view, screen 0 is selected.
                if (hasBootScreen && bootProgress < 10)
                {
                    bootProgress += 1.5f * elapsed;
                    if (bootProgress >= 10)
                    {
                        if (context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina)
                        {
                            SetMode(true, 0);
                        }
                    }
                }
                if (context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina)
                {
                    refreshTimer -= 1.5f * elapsed;
                    if (refreshTimer < 0)
                    {
                        refreshTimer = refreshInterval;
                        redrawNeeded = true;
                    }

                    // Every 0.5 seconds (2.5 units at 5 per second), each element with Layer above
                    // 0 counts down by one. Only Layer-0 elements are drawn, so Layer is a delay
                    // in half-second steps that SetMode reloads from Column.
                    if (stage > 0)
                    {
                        blinkTimer -= 5 * elapsed;
                        if (blinkTimer < 0)
                        {
                            blinkTimer = 2.5f;
                            for (int i = 0; i < elements.Count; i++)
                            {
                                if (elements[i].Layer > 0)
                                {
                                    elements[i].Layer--;
                                    refreshTimer = 1;
                                    redrawNeeded = true;
                                }
                            }
                        }

                        if (autoSwitch == true)
                        {
                            // The delay ticks down once per new second. The switch fires on a
                            // later frame within the same second once the delay has reached 0, so
                            // it never fires on the tick frame itself.
                            if (autoSwitchDelay >= 0)
                            {
                                if (lastSecond != context.Clock.cas.Second) autoSwitchDelay--;
                                else
                                {
                                    if (autoSwitchDelay == 0)
                                    {
                                        autoSwitchDelay = -1;
                                        // Above a speed of 2, movingScreen is chosen. Switching to
                                        // any screen other than stoppedScreen while moving makes
                                        // SetMode set a new 120-second delay.
                                        if (currentSpeed > 2)
                                            SetMode(true, movingScreen);
                                        else
                                            SetMode(true, stoppedScreen);
                                    }
                                }
                            }
                            // Starting from rest arms a two-second switch and stopping arms a
                            // one-second switch. This uses previousSpeed from the last frame.
                            if (previousSpeed == 0 && currentSpeed != 0)
                                autoSwitchDelay = 2;
                            else if (previousSpeed > 0 && currentSpeed == 0)
                                autoSwitchDelay = 1;
                        }
                        // The phase falls 3 per second from 2 to -2, then wraps. Redraws happen on
                        // crossing 0 and on the wrap, so 4xx elements hidden while the phase is
                        // positive blink once per cycle of about 1.33 seconds.
                        if (wiperOn == true)
                        {
                            var nextPhase = wiperPhase - 3 * elapsed;
                            if (wiperPhase > 0 && nextPhase <= 0)
                            {
                                redrawNeeded = true;
                            }
                            wiperPhase = nextPhase;
                            if (wiperPhase < -2)
                            {
                                wiperPhase = 2;
                                redrawNeeded = true;
                            }
                        }
                    }
                    if (redrawNeeded == true)
                    {
                        #region TABULE
                        // The labels are rewritten only on a redraw frame, and only when both
                        // board textures are set. currentBoard is committed after RenderCockpit,
                        // so a request made between redraws is not lost.
                        if (pendingBoard != currentBoard)
                        {
                            if (boardTextures[0] != StringTable.Text48() && boardTextures[1] != StringTable.Text48())
                            {
                                if (pendingBoard == 0)
                                {
                                    alternateBoard = false;
                                    for (int i = 0; i < elements.Count; i++)
                                    {
                                        if (elements[i].Label == boardTextures[1])
                                        {
                                            elements[i].Label = boardTextures[0];
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < elements.Count; i++)
                                    {
                                        if (elements[i].Label == boardTextures[0])
                                        {
                                            elements[i].Label = boardTextures[1];
                                        }
                                    }
                                    alternateBoard = true;
                                }
                            }
                        }

                        #endregion
                        #region DIALOGY
                        // Refreshes element Titles and widths that depend on live values before
                        // the display is rendered. Most branches use continue; the 2010 and 2011
                        // branches are the last tests, so they fall through to the end of the
                        // loop.
                        for (int i = 0; i < elements.Count; i++)
                        {
                            if (elements[i].Id == 25)
                            {
                                // For example, Size.X 120 and speed 30 of maxSpeed 60 give 0.5 ×
                                // 120 + barOffset 1 = 61 px.
                                elements[i].SourceRect.Width = ScaleToPixels(elements[i].Size.X, 1, MathHelper.Clamp(speed / maxSpeed, 0, 1));
                                continue;
                            }
                            else if (elements[i].Id == 2000)
                            {
                                // Reads the previous reading back from Title, so Title must hold
                                // an integer in Int16 range. The value is pushed back into the
                                // 680–705 band, jittered by SharedRandom and clamped again.
                                int voltage = Convert.ToInt16(elements[i].Title);
                                if (voltage <= 680) { voltage += 4; }
                                else if (voltage >= 705) { voltage -= 4; }
                                voltage += GeometryUtil.SharedRandom.Next(-5, 5);
                                voltage = MathHelper.Clamp(voltage, 680, 705);
                                // The number is shown only when parked, not reversing, not
                                // steering and not locked. Otherwise the StringTable.Text404()
                                // string is shown.
                                elements[i].Title = !isReversing && !isSteering && isParked && !isLocked ? voltage.ToString() : StringTable.Text404();
                                continue;
                            }
                            else if (elements[i].Id == 2001)
                            {
                                var current = 0f;
                                if (isReversing == true || isSteering == true || isParked == false) current = 0;
                                else if (currentSpeed > 0 && isReversing == false)
                                {
                                    // Power reads positive and braking overrides it as a negative
                                    // value. For example, powerValue 50 gives 148 and brakeValue
                                    // 20 gives -36. A vehicle at rest or not parked reads 0.
                                    current = 2.96f * powerValue;
                                    if (brakeValue > 0) current = 1.8f * -brakeValue;
                                }
                                elements[i].Title = Math.Round(current, 0).ToString();
                                continue;
                            }
                            else if (elements[i].Id == 2004)
                            {
                                elements[i].Title = context.Clock.VratitCas(StringTable.Text315());
                                continue;
                            }
                            else if (elements[i].Id == 2006)
                            {
                                // A two-character speedLabel is split across two elements: 2006
                                // gets the second character and 2007 the first. Longer labels show
                                // GetString536 on both. A one-character label goes to 2006 only.
                                // speedLabel must not be empty.
                                if (speedLabel.Length == 2) elements[i].Title = speedLabel[1].ToString();
                                else if (speedLabel.Length > 2) elements[i].Title = StringTable.GetString536();
                                else elements[i].Title = speedLabel[0].ToString();
                                continue;
                            }
                            else if (elements[i].Id == 2007)
                            {
                                if (speedLabel.Length == 2) elements[i].Title = speedLabel[0].ToString();
                                else if (speedLabel.Length > 2) elements[i].Title = StringTable.GetString536();
                                else elements[i].Title = StringTable.Text48();
                                continue;
                            }
                            else if (elements[i].Id == 2010)
                            {
                                elements[i].Title = lapCount.ToString();
                            }
                            else if (elements[i].Id == 2011)
                            {
                                // fuelLevel is clamped to 0–100 as a percentage of fuelCapacity.
                                // For example, capacity 300 at level 45 gives 135.
                                elements[i].Title = Math.Round(fuelCapacity * MathHelper.Clamp(fuelLevel, 0, 100) / 100f, 0).ToString();
                            }
                        }

                        RenderCockpit(elapsed);
                        redrawNeeded = false;
                        currentBoard = pendingBoard;
                        #endregion
                    }
                }
            }

            // Iterates backwards so RemoveAt does not skip entries. Each entry fades in at 3 per
            // second while Offset is positive and out once it goes negative. Offset drops by one
            // per clock second, and the entry is removed only when it is negative and fully faded.
            // For example, a duration of 3 shows for about three seconds, then fades over about
            // 0.33 seconds.
            for (int i = notices.Count() - 1; i >= 0; i--)
            {
                var notice = notices[i];
                if (notice.Rate < 1 && notice.Offset > 0) notice.Rate += 3 * elapsed;
                else if (notice.Rate > 0 && notice.Offset < 0) notice.Rate -= 3 * elapsed;
                notice.Rate = MathHelper.Clamp(notice.Rate, 0, 1);
                if (lastSecond != context.Clock.cas.Second)
                {
                    notice.Offset--;
                    if (notice.Offset < 0 && notice.Rate == 0)
                    {
                        notices.RemoveAt(i);
                        continue;
                    }
                }
                notices[i] = notice;
            }

            // A label fades in at 2 per second toward 0.95. Its lifetime of 1 runs out in 0.25
            // seconds unless ShowFloatingLabel renews it. Once isFading is set the label only
            // fades out and is removed at zero progress.
            for (int i = floatingLabels.Count - 1; i >= 0; i--)
            {
                floatingLabels[i].lifetime -= 4 * elapsed;
                if (floatingLabels[i].lifetime <= 0) floatingLabels[i].isFading = true;
                if (floatingLabels[i].isFading)
                {
                    if (floatingLabels[i].progress > 0) floatingLabels[i].progress -= 4 * elapsed;
                    if (floatingLabels[i].progress <= 0) floatingLabels.RemoveAt(i);
                }
                else if (floatingLabels[i].progress < .95f) floatingLabels[i].progress += 2 * elapsed;
            }

            // The popup eases toward 100 by 3 × elapsed of the remaining gap, and shrinks by 4 ×
            // elapsed of its value when hidden. Draw scales both box height and text alpha from
            // it.
            if (showGauge)
            {
                if (popupProgress < 100)
                {
                    var remaining = 100 - popupProgress;
                    popupProgress += remaining * 3 * elapsed;
                }
                else popupProgress = 100;
            }
            else
            {
                if (popupProgress > 0) popupProgress -= popupProgress * 4 * elapsed;
                else popupProgress = 0;
            }

            if (viewMode == 2)
            {
                // Moves 1 px per frame, so the slide speed follows the frame rate. The bar sits at
                // screenWidth - 20 when |steerAngle| exceeds 5 and parks at screenWidth - 2
                // otherwise.
                if (steerAngle > 5 || steerAngle < -5)
                {
                    if (tiltBarPos.X > (screenWidth - 20)) tiltBarPos.X -= 1;
                }
                else if (tiltBarPos.X < (screenWidth - 2)) tiltBarPos.X += 1;

                if (steerAngle < -50)
                {
                    if (tiltWarnPos.X > (screenWidth - 20))
                        tiltWarnPos.X -= 2;

                }
                else if (tiltWarnPos.X < screenWidth)
                    tiltWarnPos.X += 2;

                // Samples steerAngle as the target once per second. The target is forced to 0
                // below a speed of 1. It is also forced to 0 when a positive angle is seen with
                // the brake not held, the left button released and no brakeOverride.
                tiltTimer -= 1 * elapsed;
                if (tiltTimer < 0)
                {
                    tiltTimer = 1;
                    tiltTarget = steerAngle;
                    if (holdsBrake == false && previousMouse.LeftButton == ButtonState.Released && steerAngle > 0 && brakeOverride == false) tiltTarget = 0;
                    if (Math.Abs(currentSpeed) < 1f) tiltTarget = 0;
                }

                // Exponential approach at 4 per second. The cockpit tilt bars read smoothedTilt,
                // not the raw angle.
                if (smoothedTilt > tiltTarget) smoothedTilt -= (smoothedTilt - tiltTarget) * 4 * elapsed;
                else if (smoothedTilt < tiltTarget) smoothedTilt += (tiltTarget - smoothedTilt) * 4 * elapsed;

                for (int i = 0; i < lamps.Count(); i++)
                {
                    var lamp = lamps[i];
                    // Delay ramps between 0 and 1 at 3 per second following Enabled. The final
                    // else clamps any overshoot on the following frame.
                    if (lamp.Delay < 1 && lamp.Enabled) lamp.Delay += 3 * elapsed;
                    else if (lamp.Delay > 0 && lamp.Enabled == false) lamp.Delay -= 3 * elapsed;
                    else lamp.Delay = MathHelper.Clamp(lamp.Delay, 0, 1);
                    lamps[i] = lamp;
                }
            }
            else
            {
                if (context.Camera.jeInteraktivniKabina)
                {
                    if (context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina || context.Camera.prepnoutDoKabiny)
                    {
                        // Slides the panel 157 px down while in the cab or switching to it, easing
                        // at 6 per second. It snaps to 157 only after reaching or passing it.
                        if (panelOffset.Y < 157) panelOffset.Y += (157 - panelOffset.Y) * 6 * elapsed;
                        else panelOffset.Y = 157;

                    }
                    else
                    {
                        if (panelOffset.Y > 0) panelOffset.Y -= panelOffset.Y * 6 * elapsed;
                        else panelOffset.Y = 0;
                    }
                }
                if (gearSelector == 0) gearLetter = 'N';
                else if (gearSelector == 1) gearLetter = 'D';
                else gearLetter = 'R';
                // Seat icons fade in below a speed of 5 and out above it. The step is rounded to a
                // byte. For example, at 60 fps a fully missing 255 adds round(12.75) = 13.
                if (currentSpeed < 5)
                {
                    if (seatAlpha < 240)
                    {
                        float missing = 255 - seatAlpha;
                        seatAlpha += (byte)Math.Round(missing * 3 * elapsed, 0);
                    }
                    else seatAlpha = 255;
                }
                else
                {
                    if (seatAlpha > 15) seatAlpha -= (byte)Math.Round(seatAlpha * 3 * elapsed, 0);
                    else seatAlpha = 0;
                }

                // On first show the needle sweeps up 0.03 rad per frame to its rest angle. After
                // that it tracks rest + speed × SpeedNeedleFactor directly.
                if (speedNeedleAngle < needleRest)
                {
                    speedNeedleAngle += 0.03f;
                }
                else
                {
                    speedNeedleAngle = needleRest + ((currentSpeed * SpeedNeedleFactor));
                }

                if (needleActive == true)
                {
                    // The dial climbs 0.05 rad per frame while below target + 0.61. Once there it
                    // snaps to target + 0.67.
                    if (dialNeedleAngle < 1.73f / maxSpeed * speed + 0.61f) dialNeedleAngle += 0.05f;
                    else dialNeedleAngle = 1.73f / maxSpeed * speed + 0.67f;
                    if (rpmNeedleAngle < needleRest) rpmNeedleAngle += 0.03f;
                    else
                    {
                        // The needle steps 0.1 rad toward the target and snaps to it inside a
                        // 0.05-rad dead band, which keeps it from oscillating around the target.
                        rpmTarget = 2.43f + (rpm * RpmNeedleFactor);
                        if (rpmNeedleAngle - rpmTarget > 0.05f)
                            rpmNeedleAngle -= 0.1f;
                        else if (rpmTarget - rpmNeedleAngle > 0.05f)
                            rpmNeedleAngle += 0.1f;
                        else
                            rpmNeedleAngle = rpmTarget;
                    }
                }
                else
                {
                    if (dialNeedleAngle > dialNeedleRest) dialNeedleAngle -= 0.05f;
                    else dialNeedleAngle = dialNeedleRest;
                    if (rpmNeedleAngle > rpmNeedleRest) rpmNeedleAngle -= 0.03f;
                    else rpmNeedleAngle = rpmNeedleRest;
                }

                if (powerValue < 0) powerValue = 0;
                // The float expression equals about powerValue × 3.08. For example, 10 gives 30
                // px.
                powerBarCut = (ushort)(((powerValue * 3.08f) / 4) * 4);
                powerBarPos = new Vector2(powerBarBase.X, powerBarBase.Y);
                if (brakeValue < 0) brakeValue = 0;
                // The inner ushort cast rounds down to a multiple of 4, and any braking adds 4
                // more. For example, brakeValue 10 gives 7 × 4 + 4 = 32 px.
                brakeBarCut = (ushort)((ushort)((brakeValue * 3.08f) / 4) * 4);
                if (brakeValue > 0)
                    brakeBarCut += 4;
                // The brake bar moves down by the amount cut, so it shrinks from the top. The
                // power bar keeps its position and shrinks from the bottom.
                brakeBarPos = new Vector2(brakeBarBase.X, brakeBarBase.Y + brakeBarCut);
            }

            // Must stay at the end: the second-change test, cursor reset, brake sampling and
            // auto-switch all compare against these values on the next call.
            lastSecond = context.Clock.cas.Second;
            previousMousePos = mousePos;
            previousMouse = mouse;
            previousSpeed = currentSpeed;
        }

        /// <summary>
        /// Paints in a fixed order, so later items cover earlier ones. The order is info boxes,
        /// notices, labels, flash, popup, mode-specific instruments, form overlay, footer and title
        /// text, cursor.
        /// </summary>
        public void Draw()
        {
            spriteBatch.Begin();
            // The top-left stack uses 150×25 boxes at y 0, 26, 52, 78 and 104, each with an icon
            // from regions 0–5.
            spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(0, 0), new Rectangle(0, 0, 150, 25), palette[0]);
            spriteBatch.Draw(textures[StringTable.acN()], regions[1].Origin, regions[1].Bounds, palette[2]);
            DrawText(context.Clock.VratitCas(StringTable.Text315()), 35, 5, palette[2], fontClock, 1);

            var headerWidth = (int)fontSmall.MeasureString(headerText).X + 40;
            // The header box widens to the text width plus 40 px but never below 150.
            spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(0, 26), new Rectangle(0, 0, headerWidth < 150 ? 150 : headerWidth, 25), palette[0]);
            spriteBatch.Draw(textures[StringTable.acN()], regions[2].Origin, regions[2].Bounds, palette[2]);
            DrawText(headerText, 35, 31, palette[2], fontSmall);

            var countSuffix = StringTable.rO() + context.GameWorld.Translate(StringTable.acQ());

            // Picks a different translated suffix when displayedCount is between 1 and 4
            // inclusive.
            if (displayedCount >= 1 && displayedCount <= 4)
                countSuffix = StringTable.rO() + context.GameWorld.Translate(StringTable.acq());

            spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(0, 52), new Rectangle(0, 0, 150, 25), palette[0]);
            spriteBatch.Draw(textures[StringTable.acN()], regions[0].Origin, regions[0].Bounds, palette[2]);
            DrawText(displayedCount + countSuffix, 35, 57, palette[2], fontSmall);

            spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(0, 78), new Rectangle(0, 0, 150, 25), palette[0]);
            spriteBatch.Draw(textures[StringTable.acN()], regions[3].Origin, regions[3].Bounds, palette[2]);
            spriteBatch.Draw(textures[StringTable.acN()], regions[4].Origin, regions[4].Bounds, palette[2]);
            DrawText(lapCount + StringTable.acR(), 35, 83, palette[2], fontSmall);
            DrawText(Math.Round(timeValue, 0) + StringTable.acR(), 110, 83, palette[2], fontSmall);

            if (remainingDistance > 0)
            {
                spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(0, 104), new Rectangle(0, 0, 150, 25), palette[0]);
                spriteBatch.Draw(textures[StringTable.acN()], regions[5].Origin, regions[5].Bounds, palette[2]);
                var distanceLabel = useAltLabel ? context.GameWorld.Translate(StringTable.acS()) : context.GameWorld.Translate(StringTable.acr());
                // The unit text is placed 60 px past the label's width. The value between them is
                // expected to fit in that gap.
                var labelWidth = (float)fontSmall.MeasureString(distanceLabel).X + 60;
                DrawText(distanceLabel + StringTable.so() + Math.Round(remainingDistance, 2), 35, 109, palette[2], fontSmall);
                DrawText(useAltLabel ? StringTable.acs() : StringTable.ZL(), 35 + labelWidth, 109, palette[2], fontSmall);
            }

            var noticePos = new Vector2(screenWidth - 240, 10);

            for (int i = notices.Count() - 1; i >= 0; i--)
            {
                var notice = notices[i];
                // Each notice box is centred on screenWidth - 240 and grows to 450 px wide as Rate
                // reaches 1. Id 0 uses palette 3, Id 2 palette 4, any other Id palette 0.
                var halfWidthPx = (int)(225f * notice.Rate);
                ushort colorIndex = 0;
                if (notice.Id == 0)
                    colorIndex = 3;
                else if (notice.Id == 2)
                    colorIndex = 4;
                spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(noticePos.X - halfWidthPx, noticePos.Y), new Rectangle(0, 0, halfWidthPx * 2, 25), palette[colorIndex]);
                var textColor = Color.White;
                // All four channels are scaled by Rate, which fades the white text together with
                // its box.
                textColor.R = (byte)(255 * notice.Rate);
                textColor.G = (byte)(255 * notice.Rate);
                textColor.B = (byte)(255 * notice.Rate);
                textColor.A = (byte)(255 * notice.Rate);
                DrawText(notice.Name, noticePos.X - 215, noticePos.Y + 5, textColor, fontSmall);
                noticePos.Y += 26;
            }

            for (int i = 0; i < floatingLabels.Count; i++)
            {
                var boxWidth = (int)fontSmall.MeasureString(floatingLabels[i].text).X + 10;
                // At progress 0 an appearing box sits 10 px above its place and a fading one ends
                // 10 px below. The text moves 15 px the same way.
                spriteBatch.Draw(textures[StringTable.Text182()],
                    new Vector2(floatingLabels[i].position.X - 5, floatingLabels[i].position.Y - 5 + ((10 - 10 * floatingLabels[i].progress) * (floatingLabels[i].isFading ? 1 : -1))),
                    new Rectangle(0, 0, boxWidth, 25),
                    palette[popupColor] * floatingLabels[i].progress);
                DrawText(floatingLabels[i].text,
                    floatingLabels[i].position.X,
                    floatingLabels[i].position.Y + ((15 - 15 * floatingLabels[i].progress) * (floatingLabels[i].isFading ? 1 : -1)),
                    Color.White * floatingLabels[i].progress,
                    fontSmall);
            }

            if (flashCount > 0)
            {
                // A 600×100 dimmed panel at screen centre. Every layer is multiplied by flashAlpha
                // so it pulses with Update's flash cycle.
                spriteBatch.Draw(textures[StringTable.Text182()], new Vector2((screenWidth / 2) - 300, 220), new Rectangle(0, 0, 600, 100), palette[0] * flashAlpha);
                spriteBatch.Draw(textures[StringTable.acN()], regions[55].Origin, regions[55].Bounds, palette[2] * flashAlpha, 0, new Vector2(1, 91), 1, SpriteEffects.None, 0);
                DrawText(context.GameWorld.Translate(StringTable.acT()), (screenWidth / 2) - 190, 232, Color.White * flashAlpha, fontTitle, .35f);
                DrawText(context.GameWorld.Translate(StringTable.act()), (screenWidth / 2) - 190, 275, Color.White * flashAlpha, fontLarge, .65f);
            }

            if (popupProgress > 0)
            {
                // The box drops to y = 10 and grows to 70 px tall as popupProgress reaches 100.
                // The text is centred with widths that ShowPopup measured at the same 0.35 and
                // 0.65 scales.
                popupPos.Y = (float)popupProgress / 100 * 10;
                spriteBatch.Draw(textures[StringTable.Text182()], popupPos, new Rectangle(0, 0, 500, (int)((float)popupProgress / 100 * 70)), palette[popupColor]);
                var shade = (byte)((float)popupProgress / 100 * 220);
                Color textColor = new Color((int)shade, (int)shade, (int)shade);
                shade = (byte)((float)popupProgress / 100 * 255);
                textColor.A = shade;
                DrawText(popupTitle, popupPos.X + 250 - (popupTitleWidth / 2), popupPos.Y + 10, textColor, fontTitle, .35f);
                DrawText(popupText, popupPos.X + 250 - (popupTextWidth / 2), popupPos.Y + 39, textColor, fontLarge, .65f);
            }

            if (viewMode == 2)
            {
                ushort barColor = 3;
                if (steerAngle < 0) barColor = 4;
                // 6 px per unit of angle, capped at 300 px (an angle of 50). The bar grows up from
                // the bottom of the 300-px track.
                var barHeight = (int)(Math.Abs(steerAngle) * 6);
                if (barHeight > 300) barHeight = 300;
                spriteBatch.Draw(textures[StringTable.Text182()], tiltBarPos, new Rectangle(0, 0, 20, 300), palette[5]);
                spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(tiltBarPos.X, tiltBarPos.Y + 300 - barHeight), new Rectangle(0, 0, 20, barHeight), palette[barColor]);

                // Below -55 the first warning block lights. Below -65 the second block also turns
                // red, otherwise it is drawn dark.
                if (steerAngle < -55)
                {
                    spriteBatch.Draw(textures[StringTable.Text182()], tiltWarnPos, new Rectangle(0, 0, 20, 40), palette[6]);
                    if (steerAngle < -65) spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(tiltWarnPos.X, tiltWarnPos.Y - 45), new Rectangle(0, 0, 20, 40), palette[6]);
                    else spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(tiltWarnPos.X, tiltWarnPos.Y - 45), new Rectangle(0, 0, 20, 40), palette[5]);

                }

                // The skin gauges and sliding lamp row are drawn only outside CameraType.Kabina.
                if (context.Camera.typ != JalnoNex.Kamera.CameraType.Kabina)
                {
                    var rotation = 0f;
                    for (int i = 0; i < gauges.Count; i++)
                    {
                        if (gauges[i].Layer == 0)
                            spriteBatch.Draw(textures[gauges[i].Label], gauges[i].Position, Color.White);
                        else if (gauges[i].Layer == 1)
                        {
                            // Opacity acts as the full-scale divisor. The needle turns through π
                            // when currentSpeed × SpeedUnitsPerKmh equals Opacity, and Size is its
                            // pivot.
                            rotation = SimConstants.Pi * (currentSpeed * SimConstants.SpeedUnitsPerKmh) / gauges[i].Opacity;
                            spriteBatch.Draw(textures[gauges[i].Label],
                                gauges[i].Position,
                                null,
                                Color.White,
                                rotation,
                                new Vector2(gauges[i].Size.X, gauges[i].Size.Y),
                                1, SpriteEffects.None, 0);
                        }
                        else if (gauges[i].Layer == 2)
                        {
                            if (speedLabel == StringTable.Text404())
                                spriteBatch.Draw(textures[gauges[i].Label], gauges[i].Position, Color.White);
                        }
                        else if (gauges[i].Layer == 3)
                        {
                            // Layer 3 centres speedLabel on the gauge position. Opacity is used as
                            // the text scale.
                            Vector2 textSize = (fontTitle.MeasureString(speedLabel) / 2) * gauges[i].Opacity;

                            DrawText(speedLabel, gauges[i].Position.X - textSize.X, gauges[i].Position.Y - textSize.Y, palette[5], fontTitle, gauges[i].Opacity);
                        }
                        else if (gauges[i].Layer == 4)
                        {
                            // Layers 4 and 5 draw one digit texture each, keyed by
                            // StringTable.Zp() plus the digit. They need the ten textures loaded
                            // by LoadSkin, and speedLabel must hold only digits.
                            if (speedLabel.Count() == 2)
                                spriteBatch.Draw(textures[StringTable.Zp() + speedLabel[0].ToString()],
                                    gauges[i].Position,
                                    palette[7]);
                        }
                        else if (gauges[i].Layer == 5)
                        {
                            if (speedLabel.Count() == 2)
                                spriteBatch.Draw(textures[StringTable.Zp() + speedLabel[1].ToString()],
                                    gauges[i].Position,
                                    palette[7]);
                            else
                                spriteBatch.Draw(textures[StringTable.Zp() + speedLabel[0].ToString()],
                                    gauges[i].Position,
                                    palette[7]);
                        }
                    }

                    // Lamps slide up from the bottom edge by 37 × Delay. Each one moves the next
                    // 38 × Delay further left, so half-shown lamps take half the space.
                    var lampPos = new Vector2(gaugeAnchor.X - 38, screenHeight);
                    for (int i = 0; i < lamps.Count; i++)
                    {
                        if (lamps[i].Delay > 0)
                        {
                            lampPos.Y = screenHeight - 37 * lamps[i].Delay;
                            spriteBatch.Draw(textures[StringTable.Text182()], lampPos, new Rectangle(0, 0, 37, 37), palette[5]);
                            spriteBatch.Draw(textures[StringTable.acN()], lampPos + new Vector2(4), regions[lamps[i].Start + 31].Bounds, palette[lamps[i].Looping ? 2 : 8]);
                            lampPos.X -= 38 * lamps[i].Delay;
                        }
                    }
                }
            }
            else
            {
                if (showPanel == true)
                {
                    if (showWheel == true)
                    {
                        // Two draws of the same strip, at 0° and 90° about its (1, 91) midpoint,
                        // form a crosshair centred on the screen.
                        spriteBatch.Draw(textures[StringTable.acN()], regions[54].Origin, regions[54].Bounds, palette[2], 0, new Vector2(1, 91), 1, SpriteEffects.None, 0);
                        spriteBatch.Draw(textures[StringTable.acN()], regions[54].Origin, regions[54].Bounds, palette[2], MathHelper.ToRadians(90), new Vector2(1, 91), 1, SpriteEffects.None, 0);
                    }

                    spriteBatch.Draw(textures[StringTable.acN()], mousePos, regions[53].Bounds, palette[2], 0, new Vector2(12, 12), 1, SpriteEffects.None, 0);
                }
                // The seat row and lamp strip are drawn only while the panel has not fully slid
                // away.
                if (panelOffset.Y < 157)
                {
                    var seatPos = seatRowPos;
                    seatPos += panelOffset;
                    var doorIndex = 0;
                    bool firstSignal = true;
                    Color seatColor = palette[2];
                    seatColor.R = seatAlpha;
                    seatColor.G = seatAlpha;
                    seatColor.B = seatAlpha;
                    seatColor.A = seatAlpha;
                    // Seats are drawn from right to left, each shifted by the next seat's Limit
                    // width. Total 3 shows the first signal from lampSixOn and any later one from
                    // lampSevenOn. Total 2 consumes the next doorStates entry. Any other Total
                    // uses regions[Total + 6].
                    for (int i = 0; i < seats.Count(); i++)
                    {
                        if (seats[i].Total == 3)
                        {
                            if (firstSignal)
                                spriteBatch.Draw(textures[StringTable.acN()], seatPos, regions[lampSixOn ? 13 : 9].Bounds, seatColor);
                            else
                                spriteBatch.Draw(textures[StringTable.acN()], seatPos, regions[lampSevenOn ? 13 : 9].Bounds, seatColor);
                            firstSignal = false;
                        }
                        else if (seats[i].Total == 2)
                        {
                            spriteBatch.Draw(textures[StringTable.acN()], seatPos, regions[doorStates[doorIndex] ? 8 : 12].Bounds, seatColor);
                            doorIndex++;
                        }
                        else
                        {
                            spriteBatch.Draw(textures[StringTable.acN()], seatPos, regions[seats[i].Total + 6].Bounds, seatColor);
                        }
                        if (i + 1 < seats.Count)
                            seatPos.X -= seats[i + 1].Limit;
                    }

                    spriteBatch.Draw(textures[StringTable.Text182()], lampPanelPos + panelOffset, new Rectangle(0, 0, 650, 41), palette[9]);
                    var lampPos = new Vector2(screenWidth - 187, screenHeight - 37) + panelOffset;
                    var gearPos = lampPos;
                    // The gear box shows a large gear letter in mode 1, or when gear is below 1
                    // and visible. A visible positive gear shows letter, separator and number. A
                    // hidden gear shows StringTable.ZN() for 0, StringTable.uF() plus the letter
                    // for -1, or the number.
                    if (needleActive == true)
                    {
                        spriteBatch.Draw(textures[StringTable.acN()], gearPos, regions[30].Bounds, palette[2]);
                        if (viewMode == 1 || (gear < 1 && isGearVisible))
                        {
                            gearPos.X += 10;
                            gearPos.Y += 6;
                            spriteBatch.DrawString(fontClock, gearLetter.ToString(), gearPos, palette[2], 0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);
                        }
                        else if (gear != 0 && isGearVisible)
                        {
                            gearPos.X += 6;
                            gearPos.Y += 5;
                            spriteBatch.DrawString(fontClock, gearLetter.ToString(), gearPos, palette[2]);
                            gearPos.X += 7;
                            gearPos.Y -= 3;
                            spriteBatch.Draw(textures[StringTable.acN()], gearPos, regions[29].Bounds, palette[2]);
                            gearPos.X += 10;
                            gearPos.Y += 16;
                            spriteBatch.DrawString(fontClock, gear.ToString(), gearPos, palette[2]);
                        }
                        else
                        {
                            gearPos.X += 10;
                            gearPos.Y += 6;
                            if (gear == 0)
                                spriteBatch.DrawString(fontClock, StringTable.ZN(), gearPos, palette[2], 0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);
                            else if (gear == -1)
                                spriteBatch.DrawString(fontClock, StringTable.uF() + gearLetter.ToString(), gearPos, palette[2], 0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);
                            else
                                spriteBatch.DrawString(fontClock, gear.ToString(), gearPos, palette[2], 0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);
                        }
                    }
                    else
                        spriteBatch.Draw(textures[StringTable.acN()], gearPos, regions[30].Bounds, palette[8]);

                    // Lamps run leftward from the gear box, 37 px apart, white when Looping and
                    // palette 8 when not.
                    lampPos.X -= 37;
                    for (int i = 0; i < lamps.Count(); i++)
                    {
                        spriteBatch.Draw(textures[StringTable.acN()], lampPos, regions[lamps[i].Start + 31].Bounds, palette[lamps[i].Looping ? 2 : 8]);
                        lampPos.X -= 37;
                    }
                    if (viewMode == 0)
                    {
                        // X also takes panelOffset.Y, so the rpm dial slides diagonally while the
                        // rest of the panel slides straight down.
                        var dialOffset = panelOffset;
                        dialOffset.X += panelOffset.Y;
                        spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 15 : 16].Origin + dialOffset, regions[!nightMode ? 15 : 16].Bounds, palette[tintIndex]);
                        spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 21 : 22].Origin + dialOffset, regions[!nightMode ? 21 : 22].Bounds, palette[tintIndex], rpmNeedleAngle, new Vector2(15, 14), 1, SpriteEffects.None, 0);

                    }
                }

                spriteBatch.Draw(textures[StringTable.acN()], regions[19].Origin + panelOffset, regions[19].Bounds, palette[2]);
                // Both bars use the same 154-px atlas strip with the cut height removed.
                spriteBatch.Draw(textures[StringTable.acN()],
                    powerBarPos + panelOffset,
                    new Rectangle(regions[20].Bounds.X, regions[20].Bounds.Y, regions[20].Bounds.Width, regions[20].Bounds.Height - powerBarCut),
                    palette[tintIndex]);
                spriteBatch.Draw(textures[StringTable.acN()],
                    brakeBarPos + panelOffset,
                    new Rectangle(regions[20].Bounds.X, regions[20].Bounds.Y, regions[20].Bounds.Width, regions[20].Bounds.Height - brakeBarCut),
                    palette[tintIndex]);


                if (panelOffset.Y <= 157)
                {
                    spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 17 : 18].Origin + panelOffset, regions[!nightMode ? 17 : 18].Bounds, palette[tintIndex]);
                    if (viewMode == 0 || showRearDial == true)
                    {
                        spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 27 : 28].Origin + panelOffset, regions[!nightMode ? 27 : 28].Bounds, palette[tintIndex]);
                        spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 25 : 26].Origin + panelOffset, regions[!nightMode ? 25 : 26].Bounds, palette[tintIndex], dialNeedleAngle, new Vector2(42, 4), 1, SpriteEffects.None, 0);
                    }

                    if (showSideBar == true)
                    {
                        spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 50 : 51].Origin + panelOffset, regions[!nightMode ? 50 : 51].Bounds, palette[tintIndex]);
                        // The fuel strip is up to 80 px wide. It is white when not ready, and
                        // palette 13 or palette 8 depending on tintIndex when ready.
                        spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(screenWidth - 95, screenHeight - 16) + panelOffset, new Rectangle(0, 0, (int)(80 * (fuelLevel / 100)), 6), palette[isReady ? tintIndex == 2 ? 13 : 8 : 2]);
                    }

                    spriteBatch.Draw(textures[StringTable.acN()], regions[!nightMode ? 23 : 24].Origin + panelOffset, regions[!nightMode ? 23 : 24].Bounds, palette[tintIndex], speedNeedleAngle, new Vector2(18, 16), 1, SpriteEffects.None, 0);
                }
            }
            if (mapVisible)
            {
                // Forced on every frame while the form is shown. Only ClearSubtitle turns both
                // flags off again.
                showOverlay = true;
                spriteBatch.Draw(mapTarget, overlayPos, null, palette[2], 0, Vector2.Zero, mapScale, SpriteEffects.None, 0);
                if (pendingText != StringTable.acU() && pendingText != StringTable.Text48())
                {
                    // pendingText is '|'-separated. Every field but the last is a row number,
                    // drawn as a mark at y 378 + 20 × row on the form. The last field is printed
                    // as text. Row fields must parse as UInt16.
                    var marks = pendingText.Split('|');
                    for (ushort i = 0; i < marks.Count() - 1; i++)
                        spriteBatch.Draw(textures[StringTable.acJ()],
                            new Vector2(overlayPos.X + (77 * mapScale),
                            overlayPos.Y + ((378 + (Convert.ToUInt16(marks[i]) * 20)) * mapScale)),
                            null, palette[2], 0, Vector2.Zero, mapScale, SpriteEffects.None, 0);

                    DrawText(
                        marks[marks.Count() - 1] + StringTable.acu(),
                        overlayPos.X + (456 * mapScale),
                        overlayPos.Y + (622 * mapScale),
                        palette[12],
                        fontForm, mapScale);
                }
                else DrawText(StringTable.acV(), overlayPos.X + (456 * mapScale), overlayPos.Y + (622 * mapScale), palette[12], fontForm, mapScale);
            }

            // Four black copies offset by 1 px under a Wheat copy give the text a one-pixel
            // outline.
            DrawText(footerText, 9, 100, Color.Black, fontSmall);
            DrawText(footerText, 11, 100, Color.Black, fontSmall);
            DrawText(footerText, 10, 99, Color.Black, fontSmall);
            DrawText(footerText, 10, 101, Color.Black, fontSmall);
            DrawText(footerText, 10, 100, Color.Wheat, fontSmall);

            if (titleText != StringTable.Text48())
            {
                DrawText(titleText, 9, 100, Color.Black, fontClock);
                DrawText(titleText, 11, 100, Color.Black, fontClock);
                DrawText(titleText, 10, 99, Color.Black, fontClock);
                DrawText(titleText, 10, 101, Color.Black, fontClock);
                DrawText(titleText, 10, 100, Color.Wheat, fontClock);
            }

            // Shows the small cursor only while the form overlay is up, the mouse has moved
            // recently and the crosshair panel is off.
            if (showOverlay && cursorTimeout > 0 && showPanel == false)
                spriteBatch.Draw(textures[StringTable.acN()], mousePos, regions[52].Bounds, palette[2]);
            spriteBatch.End();
        }

        /// <summary>
        /// Strips the StringTable.tR() text and turns commas into periods. Ids 2008 and 2009 get
        /// the acv suffix when no period is present. Only the first element with a matching Id is
        /// updated.
        /// </summary>
        public void SetElementText(string text, int id)
        {
            text = text.Replace(StringTable.tR(), StringTable.Text48());
            text = text.Replace(',', '.');
            if (id == 2008 || id == 2009)
            {
                if (!text.Contains('.')) text += StringTable.acv();
            }
            for (int i = 0; i < elements.Count; i++)
                if (elements[i].Id == id)
                {
                    elements[i].Title = text;
                    break;
                }
        }

        public void ClearSubtitle()
        {
            pendingText = StringTable.Text48();
            mapVisible = false;
            showOverlay = false;
        }

        /// <summary>
        /// data must have at least ten '|'-separated fields. Fields 0–7 fill the header lines.
        /// Fields 8 and 9 hold '@'-separated rows, each with at least three '_'-separated fields.
        /// The back buffer is restored as the render target before returning.
        /// </summary>
        public void RenderMapTarget(string data)
        {
            string[] parts = data.Split('|');

            graphics.GraphicsDevice.SetRenderTarget(mapTarget);
            graphics.GraphicsDevice.DepthStencilState = new DepthStencilState() { DepthBufferEnable = true };
            graphics.GraphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin();
            spriteBatch.Draw(textures[StringTable.acI()], new Vector2(0), palette[2]);
            float textWidth = 0;
            float x = 0;
            float left = 70;
            textWidth = fontTitle.MeasureString(context.GameWorld.Translate(StringTable.acW())).X * .35f;
            DrawText(context.GameWorld.Translate(StringTable.acW()), 305 - textWidth / 2, 82, palette[11], fontTitle, .35f);

            if (viewMode < 2)
                DrawText(context.GameWorld.Translate(StringTable.acw()), left, 121, palette[11], fontLarge, .64f);
            else
                DrawText(context.GameWorld.Translate(StringTable.acX()), left, 121, palette[11], fontLarge, .64f);

            // Each label is measured so its underline starts 5 px after the text. The right-hand
            // underline stretches to x = left + 476.
            textWidth = fontLabel.MeasureString(context.GameWorld.Translate(StringTable.acx()) + StringTable.Text405()).X;
            x = textWidth + 5 + left;
            DrawText(context.GameWorld.Translate(StringTable.acx()) + StringTable.Text405(), left, 183, palette[11], fontLabel);
            DrawRect(x, 198, 180, 1, 11);
            DrawText(parts[0], x + 12, 178, palette[12], fontForm);

            x += 190;
            DrawText(context.GameWorld.Translate(StringTable.acY()) + StringTable.Text405(), x, 183, palette[11], fontLabel);
            textWidth = fontLabel.MeasureString(context.GameWorld.Translate(StringTable.acY()) + StringTable.Text405()).X;
            x += textWidth + 5;
            DrawRect(x, 198, 476 - x + left, 1, 11);
            DrawText(parts[1], x + 15, 178, palette[12], fontForm);

            DrawText(context.GameWorld.Translate(StringTable.acy()) + StringTable.Text405(), left, 205, palette[11], fontLabel);
            textWidth = fontLabel.MeasureString(context.GameWorld.Translate(StringTable.acy()) + StringTable.Text405()).X;
            x = left + textWidth + 5;
            DrawRect(x, 218, 180, 1, 11);
            DrawText(parts[2], x + 21, 198, palette[12], fontForm);

            x += 190;
            DrawText(context.GameWorld.Translate(StringTable.acZ()) + StringTable.Text405(), x, 205, palette[11], fontLabel);
            textWidth = fontLabel.MeasureString(context.GameWorld.Translate(StringTable.acZ()) + StringTable.Text405()).X;
            x += textWidth + 5;
            DrawRect(x, 218, 476 - x + left, 1, 11);
            DrawText(parts[3], x + 6, 198, palette[12], fontForm);

            DrawText(context.GameWorld.Translate(StringTable.acz()) + StringTable.Text405(), left, 226, palette[11], fontLabel);
            DrawRect(left, 258, 476, 1, 11);
            DrawRect(left, 278, 476, 1, 11);
            DrawRect(left, 298, 476, 1, 11);
            DrawRect(left, 318, 476, 1, 11);
            DrawText(parts[4], left + 6, 238, palette[12], fontForm);
            DrawText(parts[5], left + 16, 258, palette[12], fontForm);
            DrawText(parts[6], left + 10, 278, palette[12], fontForm);
            DrawText(parts[7], left + 25, 298, palette[12], fontForm);

            DrawText(context.GameWorld.Translate(StringTable.aDA()) + StringTable.Text405(), left, 342, palette[11], fontLabel);
            DrawText(context.GameWorld.Translate(StringTable.aDa()), left, 362, palette[11], fontLabel);
            DrawText(context.GameWorld.Translate(StringTable.aDB()), 108, 362, palette[11], fontLabel);
            DrawText(context.GameWorld.Translate(StringTable.aDb()), 262, 362, palette[11], fontLabel);
            DrawText(context.GameWorld.Translate(StringTable.aDC()), 482, 362, palette[11], fontLabel);
            DrawRect(left, 378, 1, 271, 11);
            DrawRect(99, 378, 1, 271, 11);
            DrawRect(129, 378, 1, 271, 11);
            DrawRect(449, 378, 1, 271, 11);
            DrawRect(545, 378, 1, 271, 11);
            ushort rowY;
            // Draws a row rule every 20 px from 378 to 618 inside the column lines at 70, 99, 129,
            // 449 and 545. Row text starts at 379.
            for (rowY = 378; rowY < 619; rowY += 20)
                DrawRect(left, rowY, 476, 1, 11);
            DrawRect(left, 648, 476, 1, 11);


            rowY = 379;
            // With both lists present, each gets a translated header and a blank row separates
            // them. A single list is printed without a header.
            if (parts[8] != StringTable.Text48())
            {
                if (parts[9] != StringTable.Text48())
                {
                    DrawText(context.GameWorld.Translate(StringTable.aDc()), 95, rowY, palette[12], fontForm);
                    rowY += 20;
                }

                string[] firstRows = parts[8].Split('@');
                foreach (string row in firstRows)
                {
                    string[] fields = row.Split('_');
                    DrawText(fields[0], 105, rowY, palette[12], fontForm);
                    DrawText(fields[1], 145, rowY, palette[12], fontForm);
                    DrawText(fields[2] + StringTable.acu(), 456, rowY, palette[12], fontForm);
                    rowY += 20;
                }
            }
            if (parts[9] != StringTable.Text48())
            {
                if (parts[8] != StringTable.Text48())
                {
                    rowY += 20;
                    DrawText(context.GameWorld.Translate(StringTable.aDD()), 77, rowY, palette[12], fontForm);
                    rowY += 20;
                }

                string[] secondRows = parts[9].Split('@');
                foreach (string row in secondRows)
                {
                    string[] fields = row.Split('_');
                    DrawText(fields[0], 105, rowY, palette[12], fontForm);
                    DrawText(fields[1], 145, rowY, palette[12], fontForm);
                    DrawText(fields[2] + StringTable.acu(), 456, rowY, palette[12], fontForm);
                    rowY += 20;
                }
            }

            DrawText(context.GameWorld.Translate(StringTable.aDd()), 138, 627, palette[11], fontLabel);

            DrawText(context.GameWorld.Translate(StringTable.aDE()), left, 657, palette[11], fontLabel);
            DrawText(context.GameWorld.Translate(StringTable.aDe()), left, 705, palette[11], fontLabel);

            DrawText(context.GameWorld.Translate(StringTable.aDF()), 389, 684, palette[11], fontLabel);

            if (viewMode == 0 || viewMode == 1)
                spriteBatch.Draw(textures[StringTable.acK()], new Vector2(346, 681), palette[2]);
            else if (viewMode == 2)
                spriteBatch.Draw(textures[StringTable.acL()], new Vector2(346, 681), palette[2]);

            spriteBatch.Draw(textures[StringTable.acM()], new Vector2(440, 643), palette[2]);
            spriteBatch.End();
            graphics.GraphicsDevice.SetRenderTarget(null);

            // The form is scaled to fit the screen height and centred horizontally. For example,
            // on a 1280×720 screen the scale is 720 / 834 ≈ 0.863 and X ≈ 640 - 263 = 377.
            float targetHeight = ((Texture2D)mapTarget).Height;
            if (targetHeight > screenHeight)
                mapScale = (1 / targetHeight) * screenHeight;
            else
                mapScale = 1;

            overlayPos = new Vector2((screenWidth / 2) - (((Texture2D)mapTarget).Width * mapScale) / 2, 0);

            mapVisible = true;
        }

        /// <summary>
        /// A new title is accepted only while no popup title is set; later calls are ignored until
        /// the popup is cleared. Passing a title equal to StringTable.Text48() hides the popup and
        /// clears both strings.
        /// </summary>
        public void ShowPopup(string title, string text = "", byte colorIndex = 0)
        {
            if (title != StringTable.Text48())
            {
                if (popupTitle == StringTable.Text48())
                {
                    popupTitle = title;
                    popupText = text;
                    popupTitleWidth = fontTitle.MeasureString(popupTitle).X * .35f;
                    popupTextWidth = fontLarge.MeasureString(popupText).X * .65f;
                    popupColor = colorIndex;
                    showGauge = true;
                    soundPopup.Play();
                }
            }
            else
            {
                showGauge = false;
                popupTitle = StringTable.Text48();
                popupText = StringTable.Text48();
            }
        }

        /// <summary>
        /// Each '/'-separated item is parsed as an Int16 into Total. Limit is set only for the six
        /// listed item strings. Seats are appended to the list without clearing it, and doorStates
        /// is rebuilt with one false flag per seat.
        /// </summary>
        public void ParseSeatList(string list)
        {
            string[] items = list.Split('/');
            foreach (string item in items)
            {
                CounterState seat;
                seat = new CounterState();
                seat.IsLocked = false;
                seat.Total = Convert.ToInt16(item);
                if (item == StringTable.Text94()) seat.Limit = 5;
                else if (item == StringTable.GetString529()) seat.Limit = 17;
                else if (item == StringTable.GetString530()) seat.Limit = 18;
                else if (item == StringTable.GetString531()) seat.Limit = 21;
                else if (item == StringTable.GetString532()) seat.Limit = 15;
                else if (item == StringTable.GetString535()) seat.Limit = 16;
                seats.Add(seat);
            }
            int count = seats.Count();
            doorStates = new bool[count];
            for (int i = 0; i < count; i++)
            {
                doorStates[i] = false;
            }
        }

        /// <summary>
        /// An index of 0 or more jumps straight to that screen. Otherwise the index cycles and
        /// wraps: with modeCount 3, forward from 2 gives 0 and backward from 0 gives 2. Elements in
        /// the new row reload Layer from Column, restarting their staged appearance. Elements with
        /// Row -1 are not touched.
        /// </summary>
        public void SetMode(bool forward, int index = -1)
        {
            if (index > -1) modeIndex = index;
            else if (forward)
            {
                modeIndex++;
                if (modeIndex >= modeCount)
                    modeIndex = 0;
            }
            else
            {
                modeIndex--;
                if (modeIndex < 0)
                    modeIndex = modeCount - 1;
            }
            if (modeIndex != stoppedScreen && currentSpeed > 2f)
                autoSwitchDelay = 120;
            for (int i = 0; i < elements.Count; i++)
                if (elements[i].Row == modeIndex)
                    elements[i].Layer = elements[i].Column;
        }

        /// <summary>
        /// Night dials are used only when ready with a board active. Ready without a board tints
        /// with palette 8, every other case with palette 2.
        /// </summary>
        public void SetRunning(bool ready)
        {
            isReady = ready;
            nightMode = isReady && boardActive ? true : false;
            tintIndex = isReady && !boardActive ? 8 : 2;
        }

        /// <summary>
        /// The board, door and lamp-6/7 states are stored first so the lamp loop can read them.
        /// Lamp 3 lights when any door other than index 0 is open, lamp 4 follows door 0, and lamp
        /// 9 follows the board. doors must hold at least one entry.
        /// </summary>
        public void ApplySeatFlags(bool[] doors, bool lamp0, bool lamp1, bool lamp2, bool lamp5, bool lamp6, bool lamp7, bool lamp8, int board, bool lamp10, bool lamp11, bool lamp12, bool lamp13, bool lamp14, bool lamp15, bool lamp16, bool lamp17)
        {
            pendingBoard = board;
            boardActive = board > 0 ? true : false;
            doorStates = doors;
            lampSixOn = lamp6;
            lampSevenOn = lamp7;

            for (int i = 0; i < lamps.Count(); i++)
            {
                var lamp = lamps[i];
                if (lamp.Start == 0) lamp.Looping = lamp0;
                else if (lamp.Start == 1) lamp.Looping = lamp1;
                else if (lamp.Start == 2) lamp.Looping = lamp2;
                else if (lamp.Start == 3)
                {
                    lamp.Looping = false;
                    if (doorStates.Count() > 1)
                    {
                        for (ushort j = 1; j < doorStates.Count(); j++)
                        {
                            if (doorStates[j]) lamp.Looping = true;
                        }
                    }
                }
                else if (lamp.Start == 4) lamp.Looping = doorStates[0];
                else if (lamp.Start == 5)
                {
                    lamp.Looping = lamp5;
                    lampFiveOn = lamp5;
                }
                else if (lamp.Start == 6) lamp.Looping = lamp6;
                else if (lamp.Start == 7) lamp.Looping = lamp7;
                else if (lamp.Start == 8) lamp.Looping = lamp8;
                else if (lamp.Start == 9) lamp.Looping = boardActive;
                else if (lamp.Start == 10) lamp.Looping = lamp10;
                else if (lamp.Start == 11) lamp.Looping = lamp11;
                else if (lamp.Start == 12) lamp.Looping = lamp12;
                else if (lamp.Start == 13)
                {
                    lamp.Looping = lamp13;
                    lampThirteenOn = lamp13;
                }
                else if (lamp.Start == 14)
                {
                    lamp.Looping = lamp14;
                    wiperOn = lamp14;
                }
                else if (lamp.Start == 15) lamp.Looping = lamp15;
                else if (lamp.Start == 16) lamp.Looping = lamp16;
                else if (lamp.Start == 17) lamp.Looping = lamp17;
                lamps[i] = lamp;

            }
        }

        /// <summary>
        /// Until the first cockpit render, a layout with a custom backdrop shows that texture
        /// instead of the still-empty render target.
        /// </summary>
        public Texture2D ActiveTexture()
            => (hasCustomBackdrop == true && !displayRendered) ? textures[StringTable.aDf()] : displayTarget;

        /// <summary>
        /// X holds hours, Y minutes and Z seconds. Each loop carries one unit per 60, then hours
        /// wrap at 24. For example, (23, 59, 50) plus 15 seconds becomes (0, 0, 5). Negative
        /// results are not normalized.
        /// </summary>
        public Vector3 AddClock(Vector3 time, int seconds)
        {
            time.Z += seconds;
            if (time.Z >= 60)
            {
                for (int rest = (int)time.Z; rest >= 60; rest -= 60)
                {
                    time.Y++;
                    time.Z -= 60;
                }
            }
            if (time.Y >= 60)
            {
                for (int rest = (int)time.Y; rest >= 60; rest -= 60)
                {
                    time.X++;
                    time.Y -= 60;
                }
            }
            if (time.X >= 24)
            {
                for (int rest = (int)time.X; rest >= 24; rest -= 24)
                    time.X -= 24;
            }
            return time;
        }

        /// <summary>
        /// Renders into displayTarget and restores the back buffer before returning. Stage 0 draws
        /// only the backdrop and resets bootProgress, so the next active stage starts with the boot
        /// screen again.
        /// </summary>
        public void RenderCockpit(float elapsed)
        {
            graphics.GraphicsDevice.SetRenderTarget(displayTarget);
            graphics.GraphicsDevice.DepthStencilState = new DepthStencilState() { DepthBufferEnable = true };
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            if (stage == 0)
            {
                if (hasCustomBackdrop == true)
                    spriteBatch.Draw(textures[StringTable.aDf()], Vector2.Zero, Color.White);
                bootProgress = 0;
            }
            else
            {
                if (bootProgress < 10 && hasBootScreen)
                {
                    // The boot screen is either the aDG texture stretched to displaySize, or the
                    // aDg backdrop with Layer-0 elements of Id 3000 (textured) and 3001 (solid
                    // panelColors box).
                    if (textures.ContainsKey(StringTable.aDG()))
                        spriteBatch.Draw(textures[StringTable.aDG()], new Rectangle(0, 0, displaySize[0], displaySize[1]), Color.White);
                    else
                    {
                        spriteBatch.Draw(textures[StringTable.aDg()], new Vector2(0), Color.White);
                        for (int i = 0; i < elements.Count; i++)
                            if (elements[i].Layer == 0)
                            {
                                if (elements[i].Id == 3000) spriteBatch.Draw(textures[elements[i].Label], elements[i].Position, elements[i].SourceRect, Color.White);
                                else if (elements[i].Id == 3001) spriteBatch.Draw(textures[StringTable.Text182()], elements[i].Position, new Rectangle(0, 0, (int)elements[i].Size.X, (int)elements[i].Size.Y), panelColors[elements[i].Frame]);
                            }
                    }
                }
                else
                {
                    float barHeight = 0;
                    int drawMode = 0;
                    int flipOffset = 0;

                    spriteBatch.Draw(textures[alternateBoard ? StringTable.aDH() : StringTable.aDg()], new Vector2(0), Color.White);
                    for (int i = 0; i < elements.Count; i++)
                    {
                        // An element is drawn if it belongs to the current screen or to every
                        // screen (Row -1). It must have finished its delay (Layer 0) and be
                        // visible, or hidden with speed below 2. Ids of 3000 and up are boot-only.
                        if (elements[i].Row == modeIndex || elements[i].Row == -1)
                        {
                            if (elements[i].Layer == 0)
                            {
                                if ((elements[i].Visible || (!elements[i].Visible && currentSpeed < 2)) && elements[i].Id < 3000)
                                {
                                    // drawMode 0 draws nothing, 1 draws the whole texture at
                                    // Position, and 2 draws SourceRect at Position. Id 1000 always
                                    // uses SourceRect.
                                    drawMode = 0;
                                    var element = elements[i];
                                    switch (element.Id)
                                    {
                                        // A separator resets the offset so each run of flipped
                                        // elements starts at its own Position again.
                                        case -1: flipOffset = 0; break;
                                        case 2: drawMode = indicatorOn ? 1 : 0; break;
                                        case 3: drawMode = currentSpeed < 2 ? 1 : 0; break;
                                        case 4:
                                            // Rotates the texture about Size by π × speed × 10 /
                                            // 610. For example, speed 61 turns it 180°.
                                            spriteBatch.Draw(textures[element.Label], element.Position, null, Color.White, SimConstants.Pi * (currentSpeed * 10) / 610f, element.Size, 1, SpriteEffects.None, 0);
                                            break;
                                        case 5: drawMode = gearSelector == 1 ? 1 : 0; break;
                                        case 6:
                                            if (gearSelector == 2)
                                            {
                                                // Rotated by π about its top-left corner, so the
                                                // image is drawn upside down, up and left of
                                                // Position.
                                                spriteBatch.Draw(textures[element.Label], element.Position, null, Color.White, SimConstants.Pi, new Vector2(0), 1, SpriteEffects.None, 0);
                                            }
                                            break;
                                        case 7: drawMode = seatState == 0 ? 2 : 0; break;
                                        case 8: drawMode = seatState == 2 ? 2 : 0; break;
                                        case 9: drawMode = !lampSevenOn && lampSixOn ? 2 : 0; break;
                                        case 10: drawMode = !lampSevenOn && !lampSixOn ? 2 : 0; break;
                                        case 11: drawMode = lampSevenOn ? 2 : 0; break;
                                        case 12: drawMode = lampSixOn ? 2 : 0; break;
                                        case 13: drawMode = !isSteering && isParked ? 2 : 0; break;
                                        case 14: drawMode = isLocked ? 2 : 0; break;
                                        case 15: drawMode = lampFiveOn ? 2 : 0; break;
                                        case 16: drawMode = lampThirteenOn ? 2 : 0; break;
                                        case 17: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 18: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 19: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 20: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 21: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 22: drawMode = hornArmed && currentSpeed > 2 ? 2 : 0; break;
                                        case 23: drawMode = (lampSevenOn || wiperOn) && currentSpeed < 3 ? 2 : 0; break;
                                        case 24: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 25: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 26: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 27: drawMode = gearLetter == 'N' ? 2 : 0; break;
                                        case 28: drawMode = gearLetter == 'D' ? 2 : 0; break;
                                        case 29: drawMode = gearLetter == 'R' ? 2 : 0; break;
                                        case 30: spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White); break;
                                        case 31:
                                            // The width is recomputed from fuelLevel on every
                                            // render. The value set in ApplyElementOptions is
                                            // replaced here.
                                            element.SourceRect.Width = (int)(element.Size.X * (fuelLevel / 100));
                                            spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White);
                                            break;
                                        case 32: drawMode = fuelLevel < 1 && (isSteering || !isParked) ? 2 : 0; break;
                                        case 33: drawMode = fuelLevel < 100 && !isSteering && !isLocked && isParked ? 2 : 0; break;
                                        case 34: drawMode = isSteering ? 2 : 0; break;
                                        case 35: drawMode = fuelLevel < 30 && (isSteering || !isParked) ? 2 : 0; break;
                                        case 36: drawMode = isSteering ? 2 : 0; break;
                                        case 37: drawMode = !isParked ? 2 : 0; break;
                                        case 38: drawMode = isParked ? 2 : 0; break;
                                        case 39: drawMode = 0; break;
                                        case 40: drawMode = 0; break;
                                        case 41: drawMode = isParked ? 1 : 0; break;
                                        case 100:
                                            DrawText(context.Clock.VratitCas(StringTable.Text315()), element.Position.X, element.Position.Y, panelColors[element.Frame], fontLarge, .8f); break;
                                        case 101:
                                            DrawText(System.Math.Round(timeValue, 0) + "", element.Position.X, element.Position.Y, panelColors[element.Frame], fontLarge, .8f); break;
                                        case 102:
                                            DrawText(speedLabel, element.Position.X - fontTitle.MeasureString(speedLabel).X / 2, element.Position.Y, panelColors[element.Frame], fontTitle); break;
                                        case 0: break;
                                        case 1: break;
                                    }

                                    // Tilt bars: Id 0 grows upward from Position when smoothedTilt
                                    // exceeds 3, at Size.Y / 50 px per unit. For example, Size.Y
                                    // 100 and tilt 20 give a 40-px bar.
                                    if (element.Id == 0)
                                    {
                                        if (smoothedTilt > 3)
                                        {
                                            barHeight = (element.Size.Y / 50) * smoothedTilt;
                                            spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(element.Position.X, element.Position.Y - (element.Size.Y / 50) * smoothedTilt), new Rectangle(0, 0, (int)element.Size.X, (int)barHeight), panelColors[element.Frame]);
                                        }
                                    }
                                    if (element.Id == 1)
                                    {
                                        if (smoothedTilt < -3)
                                        {
                                            // The height is clamped to |Size.Y|. A positive Size.Y
                                            // grows the bar down from Position, a negative one
                                            // grows it upward.
                                            barHeight = MathHelper.Clamp(Math.Abs(element.Size.Y) / -50 * smoothedTilt, 0, Math.Abs(element.Size.Y));
                                            if (element.Size.Y > 0)
                                                spriteBatch.Draw(textures[StringTable.Text182()], element.Position, new Rectangle(0, 0, (int)element.Size.X, (int)barHeight), panelColors[element.Frame]);
                                            else
                                                spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(element.Position.X, element.Position.Y - barHeight), new Rectangle(0, 0, (int)element.Size.X, (int)barHeight), panelColors[element.Frame]);
                                        }
                                    }
                                    else if (element.Id >= 200 && element.Id < 299)
                                        spriteBatch.Draw(textures[StringTable.Text182()], element.Position, new Rectangle(0, 0, (int)element.Size.X, (int)element.Size.Y), panelColors[layerCodes[element.Id - 200]]);
                                    else if (element.Id >= 300 && element.Id < 399)
                                    {
                                        // Code 2 shows the element. An empty SourceRect selects
                                        // the whole texture. Id 300 with seatState 0 or 2 instead
                                        // draws the left half of its source, either shifted right
                                        // by half its width plus 3 px or at Position.
                                        if (layerCodes[element.Id - 300] == 2)
                                        {
                                            if (element.SourceRect.Width == 0 && element.SourceRect.Height == 0)
                                                drawMode = 1;
                                            else
                                                drawMode = 2;

                                            if (element.Id == 300 && seatState != 1)
                                            {
                                                drawMode = 0;
                                                if (seatState == 0)
                                                    spriteBatch.Draw(textures[element.Label],
                                                        new Vector2(element.Position.X + element.SourceRect.Width / 2 + 3, element.Position.Y),
                                                        new Rectangle(element.SourceRect.X, element.SourceRect.Y, element.SourceRect.Width / 2, element.SourceRect.Height),
                                                        Color.White);
                                                if (seatState == 2)
                                                    spriteBatch.Draw(textures[element.Label],
                                                        element.Position,
                                                        new Rectangle(element.SourceRect.X, element.SourceRect.Y, element.SourceRect.Width / 2, element.SourceRect.Height),
                                                        Color.White);
                                            }
                                            Console.WriteLine(element.Id + StringTable.aDh() + drawMode + StringTable.ma() + element.SourceRect);
                                        }
                                    }
                                    else if (element.Id >= 400 && element.Id < 499)
                                    {
                                        drawMode = 2;

                                        // 4xx elements are shown unless hideWhenWiping is set,
                                        // their code is not 2, the wiper is on in its positive
                                        // phase, and for Id 400 seatState is 1.
                                        if (hideWhenWiping)
                                            if (layerCodes[element.Id - 400] != 2)
                                                if ((element.Id == 400 && seatState == 1) || element.Id != 400)
                                                    if (wiperOn && wiperPhase > 0)
                                                        drawMode = 0;
                                    }
                                    else if (element.Id >= 500 && element.Id < 599)
                                    {
                                        if (layerCodes[element.Id - 500] == 1)
                                            if (wiperOn && currentSpeed < 1)
                                                drawMode = 2;
                                    }
                                    else if (element.Id >= 600 && element.Id < 699)
                                    {
                                        if (layerCodes[element.Id - 600] == 3)
                                            drawMode = 2;
                                    }
                                    else if (element.Id >= 2000 && element.Id < 2100)
                                    {
                                        // The Title is drawn as glyph sprites keyed by character
                                        // plus Caption. Frame 0 draws left-aligned from Position.
                                        // Frame 1 centres on Position, estimating the width as the
                                        // first glyph's width times the length; with compactDots 8
                                        // px per '.' is subtracted. Frame 2 right-aligns, drawing
                                        // characters from last to first.
                                        if (element.Title != StringTable.Text48())
                                        {
                                            Vector2 glyphPos = element.Position;
                                            if (element.Frame == 0)
                                            {

                                                for (int l = 0; l < element.Title.Length; l++)
                                                {
                                                    spriteBatch.Draw(textures[element.Label], glyphPos, glyphs[element.Title[l].ToString() + element.Caption], Color.White);
                                                    glyphPos.X += glyphs[element.Title[l].ToString() + element.Caption].Width + glyphSpacing;
                                                }
                                            }
                                            else if (element.Frame == 1)
                                            {
                                                float totalWidth = glyphs[element.Title[0].ToString() + element.Caption].Width * ((float)element.Title.Length);
                                                if (compactDots)
                                                    totalWidth = totalWidth - ((element.Title.Split('.').Length - 1) * 8);
                                                glyphPos.X -= totalWidth / 2;

                                                for (int l = 0; l < element.Title.Length; l++)
                                                {
                                                    spriteBatch.Draw(textures[element.Label], glyphPos, glyphs[element.Title[l].ToString() + element.Caption], Color.White);
                                                    glyphPos.X += glyphs[element.Title[l].ToString() + element.Caption].Width + ((compactDots && element.Title[l] == '.') ? glyphSpacing - 8 : glyphSpacing);
                                                }
                                            }
                                            else if (element.Frame == 2)
                                            {
                                                glyphPos.X -= glyphs[element.Title[0].ToString() + element.Caption].Width;
                                                for (int l = element.Title.Length - 1; l >= 0; l--)
                                                {
                                                    spriteBatch.Draw(textures[element.Label], glyphPos, glyphs[element.Title[l].ToString() + element.Caption], Color.White);
                                                    glyphPos.X -= glyphs[element.Title[l].ToString() + element.Caption].Width + glyphSpacing;
                                                }
                                            }
                                        }
                                    }
                                    // Flipped elements are laid out left to right, each dragStep
                                    // pixels after the previous one in the same run. For example,
                                    // with dragStep 20, three flipped elements land at +0, +20 and
                                    // +40.
                                    if (drawMode == 2 && element.Flipped)
                                    {
                                        spriteBatch.Draw(textures[element.Label], new Vector2(element.Position.X + flipOffset, element.Position.Y), element.SourceRect, Color.White);
                                        flipOffset += dragStep;
                                    }
                                    else
                                    {
                                        if (drawMode == 1) spriteBatch.Draw(textures[element.Label], element.Position, Color.White);
                                        else if (drawMode == 2 || element.Id == 1000) spriteBatch.Draw(textures[element.Label], element.Position, element.SourceRect, Color.White);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            spriteBatch.End();
            graphics.GraphicsDevice.SetRenderTarget(null);
            displayRendered = true;
        }

        /// <summary>
        /// Uses the white-pixel texture, so it must be called between Begin and End. colorIndex
        /// indexes palette and must be below 14.
        /// </summary>
        public void DrawRect(float x, float y, float width, float height, ushort colorIndex)
            => spriteBatch.Draw(textures[StringTable.Text182()], new Vector2(x, y), new Rectangle(0, 0, (int)width, (int)height), palette[colorIndex]);

        public void DrawText(string text, float x, float y, Color color, SpriteFont font, float scale = 1)
            => spriteBatch.DrawString(font, text, new Vector2(x, y), color, 0, new Vector2(0), scale, SpriteEffects.None, 0);

        /// <summary>
        /// kind selects both the box colour in Draw and the sound: 0 info, 1 warning, 2 error.
        /// duration is counted in whole clock seconds by Update.
        /// </summary>
        public void PlayNotice(ushort kind, short duration, string text)
        {
            RecordEntry notice;
            notice = new RecordEntry();
            notice.Name = text;
            notice.Id = kind;
            notice.Offset = duration;
            notice.Rate = 0;
            notices.Add(notice);
            if (kind == 0) soundInfo.Play();
            else if (kind == 1) soundWarning.Play();
            else if (kind == 2) soundError.Play();
        }

        /// <summary>
        /// Each line is a key and a '/'-separated value joined by a space; the
        /// StringTable.Text141() and Text142() texts are removed first. A line without a space
        /// throws when tokens[1] is read.
        /// </summary>
        public void LoadSkin(string skinName)
        {
            Stream stream = TitleContainer.OpenStream(StringTable.aDI() + skinName + StringTable.Text239());
            StreamReader reader = new StreamReader(stream);
            while (reader.Peek() > -1)
            {
                string line = reader.ReadLine();
                string[] tokens = line.Split(' ');
                tokens[1] = tokens[1].Replace(StringTable.Text141(), StringTable.Text48());
                tokens[1] = tokens[1].Replace(StringTable.Text142(), StringTable.Text48());
                string[] values = tokens[1].Split('/');
                if (tokens[0] == StringTable.Text250())
                {
                    PlacementData gauge;
                    gauge = new PlacementData();
                    // values[0] is the layer and values[1] the texture key, skipped when it equals
                    // StringTable.Text249(). values[3] and values[4] are offsets from the
                    // bottom-right corner, values[5] and values[6] the size or pivot, and
                    // values[7] the Opacity used by the gauge layers in Draw.
                    if (values[1] != StringTable.Text249())
                    {
                        textures.Add(values[1], content.Load<Texture2D>(StringTable.Ur() + skinName + StringTable.Text138() + values[2]));
                        gauge.Label = (string)values[1];
                    }
                    gauge.Layer = Convert.ToUInt16(values[0]);
                    gauge.Position = new Vector2(screenWidth, screenHeight);
                    gauge.Position.X -= Convert.ToInt16(values[3]);
                    gauge.Position.Y -= Convert.ToInt16(values[4]);
                    gauge.Size = new Vector2(Convert.ToInt16(values[5]), Convert.ToInt16(values[6]));
                    gauge.Opacity = Convert.ToSingle(values[7]);
                    // The last layer-0 gauge in the file sets the lamp-row anchor.
                    if (gauge.Layer == 0) gaugeAnchor = gauge.Position;
                    gauges.Add(gauge);
                }
                // This test is a separate if, so a gauge line is also checked against the keys
                // below without matching any of them.
                if (tokens[0] == StringTable.aDi())
                {
                    PlacementData marker;
                    marker = new PlacementData();
                    marker.Layer = Convert.ToUInt16(values[0]);
                    marker.Position = new Vector2(screenWidth, screenHeight);
                    marker.Position.X -= Convert.ToInt16(values[1]);
                    marker.Position.Y -= Convert.ToInt16(values[2]);
                    marker.Opacity = Convert.ToSingle(values[3]);
                    gauges.Add(marker);
                }
                else if (tokens[0] == StringTable.Text103())
                {
                    if (tokens[1] == StringTable.aDJ())
                    {
                        hasDigitTextures = true;
                        // Loads the ten digit textures under StringTable.Zp() plus the digit,
                        // which gauge layers 4 and 5 look up.
                        for (ushort i = 0; i <= 9; i++)
                            textures.Add(StringTable.Zp() + i, content.Load<Texture2D>(StringTable.Ur() + skinName + StringTable.Text138() + i));
                    }
                }
                else if (tokens[0] == StringTable.aDj())
                {
                    string[] rgb = tokens[1].Split(',');
                    // Replaces palette 5, which is used for the tilt-bar track, gauge text and
                    // lamp backgrounds.
                    palette[5] = new Color(Convert.ToInt16(rgb[0]), Convert.ToInt16(rgb[1]), Convert.ToInt16(rgb[2]));
                }
            }
        }

        /// <summary>
        /// length is divided by SimConstants.InchesPerMeter, rounded, then bucketed: below 13
        /// becomes 12, 13–15 becomes 15, 16–18 becomes 18, and larger values are kept. For example,
        /// 14 becomes 15. The line and length filters in ApplyElementOptions compare against this
        /// bucketed value.
        /// </summary>
        public void LoadLayout(string layoutName, int line, int length, bool optionA, bool optionB, string variant)
        {
            length = (int)Math.Round(length / SimConstants.InchesPerMeter, 0);
            if (length < 13) length = 12;
            else if (length < 16) length = 15;
            else if (length < 19) length = 18;
            hasCustomBackdrop = false;
            modeCount = 1;
            modeIndex = 0;
            isActive = true;
            refreshInterval = 1;
            Stream stream = TitleContainer.OpenStream(StringTable.aDI() + layoutName + StringTable.Text239());
            StreamReader reader = new StreamReader(stream);
            ushort colorCount = 0;
            while (reader.Peek() > -1)
            {
                string text = reader.ReadLine();
                string[] tokens = text.Split(' ');
                tokens[1] = tokens[1].Replace(StringTable.Text141(), StringTable.Text48());
                tokens[1] = tokens[1].Replace(StringTable.Text142(), StringTable.Text48());
                string[] values = tokens[1].Split('/');
                string key = tokens[0];
                switch (key)
                {
                    // Settings lines. barOffset and glyphSpacing take effect only for elements
                    // that come after them in the file, because widths are computed as each
                    // element is read.
                    case var k when k == StringTable.aDK():
                        dragStep = Convert.ToInt16(tokens[1]); break;
                    case var k when k == StringTable.aDk():
                        fuelRate = Convert.ToSingle(tokens[1]); break;
                    case var k when k == StringTable.aDL():
                        autoSwitch = tokens[1] == StringTable.Text140() ? true : false; break;
                    case var k when k == StringTable.aDl():
                        stoppedScreen = Convert.ToInt16(tokens[1]); break;
                    case var k when k == StringTable.aDM():
                        movingScreen = Convert.ToInt16(tokens[1]); break;
                    case var k when k == StringTable.aDm():
                        glyphSpacing = Convert.ToInt16(tokens[1]); break;
                    case var k when k == StringTable.aDN():
                        compactDots = tokens[1] == StringTable.Text140() ? true : false; break;
                    case var k when k == StringTable.aDn():
                        barOffset = Convert.ToInt16(tokens[1]); break;
                    case var k when k == StringTable.aDO():
                        hideWhenWiping = tokens[1] == StringTable.Text140() ? true : false; break;
                    case var k when k == StringTable.aDo():
                        refreshInterval = Convert.ToSingle(tokens[1]); break;
                    case var k when k == StringTable.aDP():
                        boardTextures[0] = values[0];
                        boardTextures[1] = values[1];
                        break;
                    case var k when k == StringTable.aDp():
                        panelColors = new Color[Convert.ToInt16(tokens[1])]; break;
                }
                // The screen count is the number of ';' entries that match StringTable.aDq(), or
                // aDR with optionA set, or aDr with optionB set.
                if (tokens[0] == StringTable.aDQ())
                {
                    modeCount = 0;
                    string[] modes = tokens[1].Split(';');
                    foreach (string mode in modes)
                    {
                        if (mode == StringTable.aDq()) modeCount++;
                        else if (mode == StringTable.aDR() & optionA) modeCount++;
                        else if (mode == StringTable.aDr() & optionB) modeCount++;
                    }
                }
                if (tokens[0] == StringTable.Text250())
                {
                    textures.Add(values[0], content.Load<Texture2D>(StringTable.Ur() + layoutName + StringTable.Text138() + values[1]));
                    if (values[0] == StringTable.aDf()) hasCustomBackdrop = true;
                }
                else if (tokens[0] == StringTable.aDS())
                {
                    FrameInfo separator = new FrameInfo();
                    if (tokens[1] == StringTable.aDs()) separator.Id = -1;
                    elements.Add(separator);
                }
                else if (tokens[0] == StringTable.aDG())
                {
                    if (values[0] == StringTable.Text94()) hasBootScreen = true;
                    else hasBootScreen = false;
                }
                else if (tokens[0] == StringTable.Text104())
                {
                    // Colours fill panelColors in file order, so the aDp size line must come first
                    // and its count must cover every colour line.
                    panelColors[colorCount] = new Color(Convert.ToInt16(values[0]), Convert.ToInt16(values[1]), Convert.ToInt16(values[2]));
                    colorCount++;
                }
                else if (tokens[0] == StringTable.aDT())
                {
                    displaySize = new ushort[2];
                    displaySize[0] = Convert.ToUInt16(values[0]);
                    displaySize[1] = Convert.ToUInt16(values[1]);
                }
                else if (tokens[0] == StringTable.aDi())
                {
                    FrameInfo marker = new FrameInfo();
                    marker.Id = Convert.ToUInt16(values[0]);
                    marker.Position = new Vector2(Convert.ToInt16(values[1]), Convert.ToInt16(values[2]));
                    marker.Frame = Convert.ToUInt16(values[3]);
                    elements.Add(marker);
                }
                else if (tokens[0] == StringTable.aDt())
                {
                    FrameInfo label = new FrameInfo();
                    label.Id = Convert.ToUInt16(values[0]);
                    label.Caption = values[1];
                    label.Label = values[2];
                    // Frame selects glyph alignment: aDU gives 2 (right), Ub gives 0 (left),
                    // anything else 1 (centred). Title holds the initial text.
                    label.Frame = values[3] == StringTable.aDU() ? 2 : values[3] == StringTable.Ub() ? 0 : 1;
                    label.Position = new Vector2((float)Convert.ToInt16(values[4]), Convert.ToInt16(values[5]));
                    label.Title = values[6];
                    // A third token carries options that may filter the element out. Elements
                    // without options are added as they are.
                    if (tokens.Length >= 3) ApplyElementOptions(label, tokens[2], line, length, optionA, optionB, variant);
                    else elements.Add(label);
                }
                else if (tokens[0] == StringTable.aDu())
                {
                    FrameInfo bar = new FrameInfo();
                    bar.Id = Convert.ToUInt16(values[0]);
                    bar.Position = new Vector2((float)Convert.ToInt16(values[1]), Convert.ToInt16(values[2]));
                    bar.Size = new Vector2((float)Convert.ToInt16(values[3]), Convert.ToInt16(values[4]));
                    bar.Frame = Convert.ToUInt16(values[5]);
                    if (tokens.Length >= 3) ApplyElementOptions(bar, tokens[2], line, length, optionA, optionB, variant);
                    else elements.Add(bar);
                }
                else if (tokens[0] == StringTable.aDV())
                {
                    if (tokens.Length >= 3)
                    {
                        // A glyph line with a third token is kept only if that token equals aDv
                        // plus the requested variant. Lines without one apply to every variant.
                        if (tokens[2] == StringTable.aDv() + variant)
                            glyphs.Add(values[0], new Rectangle(Convert.ToInt16(values[1]), Convert.ToInt16(values[2]), Convert.ToInt16(values[3]), Convert.ToInt16(values[4])));
                    }
                    else glyphs.Add(values[0], new Rectangle(Convert.ToInt16(values[1]), Convert.ToInt16(values[2]), Convert.ToInt16(values[3]), Convert.ToInt16(values[4])));
                }
                else if (tokens[0] == StringTable.aDW())
                {
                    FrameInfo sprite = new FrameInfo();
                    sprite.Id = Convert.ToUInt16(values[0]);
                    sprite.Label = values[1];
                    sprite.Position = new Vector2((float)Convert.ToInt16(values[2]), Convert.ToInt16(values[3]));
                    // Size and SourceRect are optional and read only when enough '/' fields are
                    // present.
                    if (values.Length >= 6) sprite.Size = new Vector2((float)Convert.ToInt16(values[4]), Convert.ToInt16(values[5]));
                    if (values.Length >= 10) sprite.SourceRect = new Rectangle(Convert.ToInt16(values[6]), Convert.ToInt16(values[7]), Convert.ToInt16(values[8]), Convert.ToInt16(values[9]));
                    if (tokens.Length >= 3) ApplyElementOptions(sprite, tokens[2], line, length, optionA, optionB, variant);
                    else elements.Add(sprite);
                }
            }
            // displaySize must have been set by an aDT line. The new target replaces the one
            // created in the constructor.
            displayTarget = new RenderTarget2D(graphics.GraphicsDevice, displaySize[0], displaySize[1], true, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
        }

        /// <summary>
        /// Options are ';'-separated key=value pairs. Any failing filter clears include, but every
        /// other option is still applied first.
        /// </summary>
        private void ApplyElementOptions(FrameInfo element, string options, int line, int length, bool optionA, bool optionB, string variant)
        {
            bool include = true;
            string[] entries = options.Split(';');
            foreach (string entry in entries)
            {
                string[] pair = entry.Split('=');
                if (pair[0] == StringTable.aDw()) element.Flipped = true;
                else if (pair[0] == StringTable.aDX())
                {
                    // The aDq value puts the element on every screen (Row -1). Any other value
                    // must be a screen number.
                    if (pair[1] == StringTable.aDq()) element.Row = -1;
                    else element.Row = Convert.ToInt16(pair[1]);
                }
                else if (pair[0] == StringTable.aDx()) element.Size = new Vector2(Convert.ToInt16(pair[1]), Convert.ToInt16(pair[2]));
                else if (pair[0] == StringTable.aDY())
                {
                    // Layer starts equal to Column, so the element waits Column half-second blink
                    // ticks before first showing.
                    element.Column = Convert.ToInt16(pair[1]);
                    element.Layer = element.Column;
                }
                else if (pair[0] == StringTable.aDy())
                {
                    bool found = false;
                    string[] variants = pair[1].Split(',');
                    for (int v = 0; v < variants.Length; v++)
                        if (variants[v] == variant) found = true;
                    if (!found) include = false;
                }
                else if (pair[0] == StringTable.aDZ()) element.Visible = false;
                else if (pair[0] == StringTable.aDz())
                {
                    if (!MatchesFilter(pair[1], line)) include = false;
                }
                else if (pair[0] == StringTable.Ut())
                {
                    if (!MatchesFilter(pair[1], length)) include = false;
                }
                else if (pair[0] == StringTable.aDR() && !optionA) include = false;
                else if (pair[0] == StringTable.aDr() && !optionB) include = false;
            }
            // Pre-sizes fixed-fill bars with Size.Y as the range. For example, Id 31 with Size
            // 200×100 and barOffset 1 gives 100 / 100 × 200 + 1 = 201 px; RenderCockpit later
            // recomputes Id 31 from fuel. Id 25's width is refreshed from speed on each redraw.
            switch (element.Id)
            {
                case 17: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 4); break;
                case 18: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, .3f); break;
                case 19: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 8); break;
                case 20: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 8.3f); break;
                case 21: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 58); break;
                case 24: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 66); break;
                case 25: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 1); break;
                case 26: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 1); break;
                case 30: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 17); break;
                case 31: element.SourceRect.Width = ScaleToPixels(element.Size.X, element.Size.Y, 100); break;
            }
            if (include) elements.Add(element);
        }

        /// <summary>
        /// StringTable.aDq() matches any value. Otherwise the filter must parse as Int16 and equal
        /// value.
        /// </summary>
        private bool MatchesFilter(string filter, int value)
        {
            if (filter == StringTable.aDq()) return true;
            else if (Convert.ToInt16(filter) == value) return true;
            return false;
        }

        /// <summary>
        /// Drops one character at a time and appends StringTable.PS() until fontLarge at the given
        /// scale fits maxWidth. Text that already fits is returned unchanged.
        /// </summary>
        public string FitText(string text, int maxWidth, float scale)
        {
            var width = fontLarge.MeasureString(text).X * scale;
            var result = text;
            if (width > maxWidth)
            {

                while (width > maxWidth)
                {
                    text = text.Substring(0, text.Count() - 1);
                    result = text + StringTable.PS();
                    width = fontLarge.MeasureString(result).X * scale;
                }
            }
            return result;
        }

        /// <summary>
        /// Changes only the first lamp whose Start equals lampId. visible drives the mode-2
        /// slide-in, and lit picks the white or dark icon colour.
        /// </summary>
        public void SetIndicator(ushort lampId, bool visible, bool lit = true)
        {
            for (int i = 0; i < lamps.Count(); i++)
            {
                var lamp = lamps[i];
                if (lamp.Start == lampId)
                {
                    lamp.Enabled = visible;
                    lamp.Looping = lit;
                    lamps[i] = lamp;
                    break;
                }
            }
        }

        /// <summary>
        /// Lamps 0–3 map to 10 + 2 × lamp, plus 1 for any non-zero state. Every other lamp maps to
        /// 18 or 19. For example, lamp 2 with state 5 gives 15.
        /// </summary>
        public uint LampCode(ushort lamp, ushort state)
        {
            if (lamp == 0)
            {
                if (state == 0) return 10;
                else return 11;
            }
            else if (lamp == 1)
            {
                if (state == 0) return 12;
                else return 13;
            }
            else if (lamp == 2)
            {
                if (state == 0) return 14;
                else return 15;
            }
            else if (lamp == 3)
            {
                if (state == 0) return 16;
                else return 17;
            }
            else
            {
                if (state == 0) return 18;
                else return 19;
            }
        }

        public Color WarningColor() => palette[7];

        public void ClearNotices() => notices.Clear();

        public void ResetFlash()
        {
            // Ten counts give nine full fade cycles in Update before the overlay clears.
            flashCount = 10;
            flashAlpha = 1;
        }

        /// <summary>
        /// Every label with a matching id has its lifetime renewed and is moved to the new
        /// position; its text is kept. A new label is added only when no id matches. The position
        /// is shifted 30 px left and 30 px down.
        /// </summary>
        public void ShowFloatingLabel(int id, Vector2 position, string text)
        {
            bool found = false;
            for (int i = 0; i < floatingLabels.Count; i++)
            {
                if (floatingLabels[i].Id == id)
                {
                    floatingLabels[i].lifetime = 1;
                    floatingLabels[i].position = position;
                    floatingLabels[i].position.X -= 30;
                    floatingLabels[i].position.Y += 30;
                    found = true;
                }
            }
            if (!found)
            {
                FloatingLabel label = new FloatingLabel();
                label.progress = 0;
                label.position = position;
                label.position.X -= 30;
                label.position.Y += 30;
                label.text = text;
                label.Id = id;
                label.isFading = false;
                label.lifetime = 1;
                floatingLabels.Add(label);
            }
        }

        /// <summary>
        /// A reference type, so Update and ShowFloatingLabel change entries directly through the
        /// list indexer.
        /// </summary>
        private class FloatingLabel
        {
            public int Id;
            public Vector2 position;
            /// <summary>
            /// Runs from 0 to about 0.95. It drives both the fade and the vertical slide in Draw.
            /// </summary>
            public float progress;
            public bool isFading;
            public string text;
            /// <summary>
            /// Starts at 1 and falls 4 per second. At zero the label switches to fading.
            /// </summary>
            public float lifetime;
        }
    }
}
