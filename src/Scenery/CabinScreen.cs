/*
 * Drives an in-cab touchscreen terminal whose pages are drawn into a 641×392 render target.
 * LoadScreen reads the stored settings, sounds, fonts, textures, the announcement list and the map
 * list, and registers the clickable rectangles for each page. Update runs every frame: it fades
 * the cursor, eases the screen between full size and a lowered corner view, advances the per-tick
 * timers and the logout sequence, and turns left-button releases on matching rectangles into
 * HandleCommand calls. HandleCommand parses '|'-separated command strings, changes the page and
 * the session state, and always ends with RenderScreen, which redraws the page plus a 512×256
 * copy. Draw composites the bezel, the rendered screen and the cursor onto the back buffer.
 * LoadScreen must run before Update, Draw or HandleCommand, because they use the objects it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Simulation2;

namespace Scenery
{
	/// <summary>
	/// All state lives in instance fields shared by Update, HandleCommand and RenderScreen. The
	/// page field selects both the layout RenderScreen draws and the hotSpots that respond to
	/// clicks.
	/// </summary>
	internal class CabinScreen
	{
		private ContentManager content;

		private SpriteBatch spriteBatch;

		private GraphicsDeviceManager graphics;

		/// <summary>
		/// Supplies GameWorld.Translate for every visible string, the Clock, the Camera type and
		/// the Light state read while drawing.
		/// </summary>
		private SimulationContext context;

		/// <summary>
		/// Source and sink for the persisted settings under keys 2 to 11, the service list passed
		/// to LoadTrains, the client tag used at login and the VoiceFolder path.
		/// </summary>
		private GameHost host;

		/// <summary>
		/// Full-size page surface. Its 641×392 size matches the coordinate space of all hotspot
		/// rectangles and all RenderScreen drawing calls.
		/// </summary>
		private RenderTarget2D screenTarget;

		/// <summary>
		/// Downscaled 512×256 copy of screenTarget, refreshed at the end of every RenderScreen and
		/// handed out by GetRenderTarget(true).
		/// </summary>
		private RenderTarget2D previewTarget;

		/// <summary>
		/// Update calls Play on it every frame while alarmActive is set, so it keeps restarting
		/// until a command or stop event clears the flag and calls Stop.
		/// </summary>
		private SoundEffectInstance alarmSound;

		private SoundEffect clickSound;

		/// <summary>
		/// Palette addressed by index. Entry 2 is rewritten from zoom to fade the bezel, and
		/// entries 13 and 14 are greys derived from dayBrightness and nightBrightness that tint the
		/// whole screen.
		/// </summary>
		private Color[] colors;

		/// <summary>
		/// Top-left corner of the screen area on the back buffer at full size. Hotspot rectangles
		/// are offset from this point when they are hit-tested.
		/// </summary>
		private Vector2 screenOrigin;

		/// <summary>
		/// Displacement added while the screen is lowered or easing. Update recomputes it from zoom
		/// whenever zoom is below 1.
		/// </summary>
		private Vector2 screenOffset;

		/// <summary>
		/// Position where DrawFrame places the frame texture. LoadScreen sets it to the zero
		/// vector.
		/// </summary>
		private Vector2 framePosition;

		/// <summary>
		/// Logout countdown, holding minutes in X and seconds in Y. It is set to 5:00 on entering
		/// logoutStage 2 and is shown on page 1 during stages 2 and 3.
		/// </summary>
		private Vector2 logoutCountdown;

		/// <summary>
		/// Back-buffer position of the map texture's origin point (1024, 813) on page 45. ClampMap
		/// keeps it within fixed bounds.
		/// </summary>
		private Vector2 mapPosition;

		/// <summary>
		/// Scroll distance still to travel on each axis. Each direction command adds ±200, and
		/// Update drains it at 500 units per second.
		/// </summary>
		private Vector2 mapScroll;

		/// <summary>
		/// Vehicle offset on the map, set from world X and Z each divided by 125.8.
		/// </summary>
		private Vector2 vehicleMapPosition;

		private Vector2 mousePosition;

		private Vector2 lastMousePosition;

		/// <summary>
		/// Departure time edited on page 4 in one-minute steps. It is seeded from the clock plus
		/// 240 seconds, then the seconds are truncated to zero.
		/// </summary>
		public DateTime currentTime;

		/// <summary>
		/// The three timers are stored as Vector3. The code reads Y as minutes and Z as seconds (it
		/// computes Y*60+Z), and page 49 colours delayTime red once its X reaches 4.
		/// </summary>
		private Vector3 delayTime;

		private Vector3 driveTime;

		/// <summary>
		/// Starts at (0, 0, 1) so that it is already non-zero, and therefore counting, from the
		/// first tick after LoadScreen.
		/// </summary>
		private Vector3 standTime;

		/// <summary>
		/// Map offset of the stop marker, set from the stop's world X and Z each divided by 125.8.
		/// </summary>
		private Vector2 stopMapPosition;

		/// <summary>
		/// Text buffers that commands address by index. LoadScreen creates only index 0, which
		/// holds the login entry; append commands stop accepting characters at 10.
		/// </summary>
		private string[] inputFields;

		/// <summary>
		/// Compared against StringTable.Text404() to recognise the line-less service set by the
		/// GetString534 command. That value makes pages 5 and 8 fall back to 6 and hides both the
		/// countdown and the stop marker.
		/// </summary>
		private string lineCode;

		/// <summary>
		/// Both fields are stored when a service is confirmed. On the next selection they preselect
		/// the matching station in LoadTrains and the paired route on page 3.
		/// </summary>
		private string previousLine;

		private string previousRoute;

		private string routeCode;

		private string headerText;

		/// <summary>
		/// Index into stops of the row drawn as current on pages 6, 7 and the stop panel.
		/// HandleStopEvent increments it on departure, and ResetSelection can overwrite it.
		/// </summary>
		private int currentStop;

		private ushort screenWidth;

		private ushort screenHeight;

		private Texture2D bezelTexture;

		private Texture2D idleTexture;

		private Texture2D sidePanelDark;

		private Texture2D sidePanelLight;

		private SpriteFont regularFont;

		private SpriteFont smallFont;

		private SpriteFont narrowFont;

		private SpriteFont largeFont;

		/// <summary>
		/// Compared with previousMouseState to detect a left-button release, meaning the button was
		/// Pressed last frame and is Released now.
		/// </summary>
		private MouseState mouseState;

		private MouseState previousMouseState;

		/// <summary>
		/// Public. Commands overwrite it with a string built from a StringTable prefix and the
		/// chosen line, route, stop index or map paths.
		/// </summary>
		public string statusMessage = StringTable.Text48();

		/// <summary>
		/// Set from host.GetClientTag() on login and reset on sign-off. Comparing it with its
		/// StringTable.Text48() starting value is how the code tells whether a driver is signed in.
		/// </summary>
		private string driverId = StringTable.Text48();

		private string vehicleCode = StringTable.Text94();

		private string blockCode = StringTable.GetString537();

		/// <summary>
		/// Last text passed to UpdateSpeed, drawn in the compact header and on pages 5, 6 and 7.
		/// </summary>
		private string countdownText = StringTable.Text48();

		/// <summary>
		/// Cursor opacity from 0 to 1, fading at 8 per second, so a full fade takes about 0.125 s.
		/// </summary>
		private float cursorAlpha = 1f;

		/// <summary>
		/// Double-click accumulator. Each qualifying left release adds 5 and the value decays by 8
		/// per second; see Update for the threshold.
		/// </summary>
		private float clickTimer = 0f;

		public bool showInfoPanel = false;

		/// <summary>
		/// Public value shown on page 49, rounded to one decimal place.
		/// </summary>
		public float meterReading = 0f;

		/// <summary>
		/// Stays false until the first RenderScreen completes, so GetRenderTarget returns
		/// idleTexture before any page exists.
		/// </summary>
		private bool hasRendered = false;

		public bool hideOverlay = false;

		/// <summary>
		/// When set, RenderScreen returns at once and leaves both targets holding their previous
		/// contents.
		/// </summary>
		public bool suppressRender = false;

		public bool showDialog = false;

		/// <summary>
		/// Whether the screen is shown. Update compares it with wasRunning and redraws on any
		/// change.
		/// </summary>
		public bool isRunning = false;

		public bool isHovering = false;

		/// <summary>
		/// Set on every tick while page 45 is open, so that the next departure in HandleStopEvent
		/// returns to the map. A hotspot command that leaves page 45 clears it.
		/// </summary>
		private bool mapRequested = false;

		private bool alarmActive = false;

		private bool atStop = false;

		private bool loggedOut = false;

		public bool trainDeparted = false;

		/// <summary>
		/// True after the PB command. While it is set, the per-tick timers count stand and drive
		/// time instead of delay.
		/// </summary>
		private bool isReturning = false;

		private bool isLoggedIn = false;

		private bool displayOption = false;

		private bool sidePanelEnabled = true;

		private bool clickSoundEnabled = true;

		private bool autoAlarmEnabled = true;

		/// <summary>
		/// 0–10 settings. The tint grey is 255 - (100 - value*10); for example 7 gives 225 and 4
		/// gives 195.
		/// </summary>
		private ushort dayBrightness = 7;

		private ushort nightBrightness = 4;

		/// <summary>
		/// 0–10 settings adjusted on page 16 and persisted with the others.
		/// </summary>
		private ushort announcementVolume = 3;

		private ushort bellVolume = 5;

		private bool wasRunning = false;

		/// <summary>
		/// 1 means full size and 0 means fully lowered. Update eases it exponentially towards the
		/// target set by isLowered.
		/// </summary>
		private float zoom = 1f;

		/// <summary>
		/// Draw scale derived from zoom, running from 1 at full size down to 0.45 when lowered.
		/// </summary>
		private float scale = 1f;

		private float vehicleRotation = 0f;

		/// <summary>
		/// Seconds before departure at which UpdateSpeed raises the alarm. It is adjusted in steps
		/// of 30 and raised only while below 300.
		/// </summary>
		private ushort alarmDelay = 90;

		/// <summary>
		/// Moving-tick count after which page 6 switches to the large page 7. It is adjusted in
		/// steps of 5 up to 120, and values below 5 disable the switch.
		/// </summary>
		private ushort idleThreshold = 15;

		/// <summary>
		/// Counts UpdateSpeed calls with non-zero speed and is reset to zero by a zero-speed call
		/// while atStop.
		/// </summary>
		private ushort movingTicks = 0;

		/// <summary>
		/// Set by LoadScreen. Mode 2 adds 180° to the heading and skips the time page when a
		/// service is chosen; mode 1 enables isHovering.
		/// </summary>
		private ushort cabinMode = 0;

		/// <summary>
		/// Current page number. It selects the RenderScreen layout and the hotSpots whose State
		/// matches it; the value 1 is the login page.
		/// </summary>
		private ushort page = 1;

		/// <summary>
		/// 0 means idle and 1 means a logout was requested. Stage 2 runs the five-minute countdown,
		/// and stages 3 and up advance once per tick until the session resets after 15.
		/// </summary>
		private ushort logoutStage = 0;

		/// <summary>
		/// Highlighted row within the visible window of the page 41 or 42 list. The window's first
		/// item is selectedIndex - listCursor.
		/// </summary>
		private int listCursor = 0;

		private int selectedIndex = 0;

		/// <summary>
		/// Ticks left before the cursor starts fading. Each new tick decrements it, and any mouse
		/// movement resets it to 5.
		/// </summary>
		private int cursorTimeout = 5;

		private int countdownSeconds = 0;

		/// <summary>
		/// While above zero, each tick decrements it and redraws the boot text. IsSessionActive
		/// reports false and hotspots are ignored during that time.
		/// </summary>
		private ushort bootTicks = 0;

		/// <summary>
		/// Mirror of stops.Count, set in LoadStopList and zeroed whenever stops is cleared. Drawing
		/// guards test it before indexing stops.
		/// </summary>
		private ushort stopCount = 0;

		/// <summary>
		/// Tick value seen by the previous Update. A different value marks a new tick for all the
		/// once-per-tick logic.
		/// </summary>
		private int lastTick = 0;

		public bool isLowered = false;

		private bool loginError = false;

		/// <summary>
		/// Cursor in stations on page 2 and in trains on page 3.
		/// </summary>
		private ushort listIndex = 0;

		/// <summary>
		/// Folder searched recursively for map files. It is the user's application-data path with
		/// StringTable.Rl() appended.
		/// </summary>
		private string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringTable.Rl();

		/// <summary>
		/// Public. It is set to ±(screenWidth - 2) when Draw wraps the mouse from one screen edge
		/// to the other.
		/// </summary>
		public short scrollOffset = 0;

		/// <summary>
		/// Filled once by LoadScreen. Update tests the entries in insertion order and acts only on
		/// the first hit, so earlier entries take precedence where rectangles overlap.
		/// </summary>
		private List<HotSpot> hotSpots = new List<HotSpot>();

		private List<TrainItem> trains = new List<TrainItem>();

		private List<StationItem> stations = new List<StationItem>();

		private List<StopItem> stops = new List<StopItem>();

		private List<AnnouncementItem> announcements = new List<AnnouncementItem>();

		private List<MapEntry> maps = new List<MapEntry>();

		/// <summary>
		/// Key 0 is a 1×1 white pixel that, stretched with a source rectangle and tinted, draws
		/// every solid box. Keys 1 to 44 are loaded content.
		/// </summary>
		private Dictionary<ushort, Texture2D> textures = new Dictionary<ushort, Texture2D>();

		/// <summary>
		/// Needs a live graphics device: it takes the viewport size and creates the sprite batch
		/// and both render targets immediately.
		/// </summary>
		public CabinScreen(ContentManager content, GraphicsDeviceManager graphics, SimulationContext context, GameHost host)
		{
			this.content = content;
			this.graphics = graphics;
			this.context = context;
			this.host = host;
			screenWidth = (ushort)graphics.GraphicsDevice.Viewport.Width;
			screenHeight = (ushort)graphics.GraphicsDevice.Viewport.Height;
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
			// Example: a 1920×1080 viewport gives an origin of (960-425, 540-254) = (535, 286).
			screenOrigin = new Vector2(screenWidth / 2 - 425, screenHeight / 2 - 254);
			screenTarget = new RenderTarget2D(graphics.GraphicsDevice, 641, 392, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
			previewTarget = new RenderTarget2D(graphics.GraphicsDevice, 512, 256, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
		}

		/// <summary>
		/// Must run once before Update, Draw or HandleCommand. textures.Add throws on a repeated
		/// key, and a second run would also duplicate every hotspot.
		/// </summary>
		public void LoadScreen(ushort mode)
		{
			// Reads keys 2 to 11 in the same order the settings write in HandleCommand uses. Each
			// of the first six values must parse as an unsigned 16-bit number or Convert throws.
			string[] settings = host.GetSettings(new ushort[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 });
			alarmDelay = Convert.ToUInt16(settings[0]);
			idleThreshold = Convert.ToUInt16(settings[1]);
			dayBrightness = Convert.ToUInt16(settings[2]);
			nightBrightness = Convert.ToUInt16(settings[3]);
			announcementVolume = Convert.ToUInt16(settings[4]);
			bellVolume = Convert.ToUInt16(settings[5]);
			// Any stored value other than StringTable.Text404() counts as on. This matches the
			// write side, which stores Text94() for on and Text404() for off.
			autoAlarmEnabled = settings[6] != StringTable.Text404();
			clickSoundEnabled = settings[7] != StringTable.Text404();
			sidePanelEnabled = settings[8] != StringTable.Text404();
			displayOption = settings[9] != StringTable.Text404();
			delayTime = new Vector3(0f);
			driveTime = new Vector3(0f);
			standTime = new Vector3(0f, 0f, 1f);
			mapPosition = new Vector2(320f, 151f);
			vehicleMapPosition = new Vector2(0f);
			stopMapPosition = new Vector2(0f);
			cabinMode = mode;
			// Only one buffer exists, so any command addressing an index other than 0 throws.
			inputFields = new string[1];
			inputFields[0] = StringTable.Text48();
			Stream stream = TitleContainer.OpenStream(StringTable.RM());
			SoundEffect soundEffect = SoundEffect.FromStream(stream);
			alarmSound = soundEffect.CreateInstance();
			stream = TitleContainer.OpenStream(StringTable.Rm());
			clickSound = SoundEffect.FromStream(stream);
			regularFont = content.Load<SpriteFont>(StringTable.RN());
			smallFont = content.Load<SpriteFont>(StringTable.Rn());
			narrowFont = content.Load<SpriteFont>(StringTable.RO());
			largeFont = content.Load<SpriteFont>(StringTable.Ro());
			bezelTexture = content.Load<Texture2D>(StringTable.RP());
			idleTexture = content.Load<Texture2D>(StringTable.Rp());
			sidePanelDark = content.Load<Texture2D>(StringTable.RQ());
			sidePanelLight = content.Load<Texture2D>(StringTable.Rq());
			// The lambda returns white for every pixel, producing the 1×1 texture used for all
			// solid rectangles.
			textures.Add(0, GeometryUtil.CreateTextureFromFunction(graphics.GraphicsDevice, 1, 1, index => Color.White));
			textures.Add(1, content.Load<Texture2D>(StringTable.RR()));
			textures.Add(2, content.Load<Texture2D>(StringTable.Rr()));
			textures.Add(3, content.Load<Texture2D>(StringTable.RS()));
			textures.Add(4, content.Load<Texture2D>(StringTable.Rs()));
			textures.Add(5, content.Load<Texture2D>(StringTable.RT()));
			textures.Add(6, content.Load<Texture2D>(StringTable.Rt()));
			textures.Add(7, content.Load<Texture2D>(StringTable.RU()));
			textures.Add(8, content.Load<Texture2D>(StringTable.Ru()));
			textures.Add(9, content.Load<Texture2D>(StringTable.RV()));
			textures.Add(10, content.Load<Texture2D>(StringTable.Rv()));
			textures.Add(11, content.Load<Texture2D>(StringTable.RW()));
			textures.Add(12, content.Load<Texture2D>(StringTable.Rw()));
			textures.Add(13, content.Load<Texture2D>(StringTable.RX()));
			textures.Add(14, content.Load<Texture2D>(StringTable.Rx()));
			textures.Add(15, content.Load<Texture2D>(StringTable.RY()));
			textures.Add(16, content.Load<Texture2D>(StringTable.Ry()));
			textures.Add(17, content.Load<Texture2D>(StringTable.RZ()));
			textures.Add(18, content.Load<Texture2D>(StringTable.Rz()));
			textures.Add(19, content.Load<Texture2D>(StringTable.rA()));
			textures.Add(20, content.Load<Texture2D>(StringTable.ra()));
			textures.Add(21, content.Load<Texture2D>(StringTable.rB()));
			textures.Add(22, content.Load<Texture2D>(StringTable.rb()));
			textures.Add(23, content.Load<Texture2D>(StringTable.rC()));
			textures.Add(24, content.Load<Texture2D>(StringTable.rc()));
			textures.Add(25, content.Load<Texture2D>(StringTable.rD()));
			textures.Add(26, content.Load<Texture2D>(StringTable.rd()));
			textures.Add(27, content.Load<Texture2D>(StringTable.rE()));
			textures.Add(28, content.Load<Texture2D>(StringTable.re()));
			textures.Add(29, content.Load<Texture2D>(StringTable.rF()));
			textures.Add(30, content.Load<Texture2D>(StringTable.rf()));
			textures.Add(31, content.Load<Texture2D>(StringTable.rG()));
			textures.Add(32, content.Load<Texture2D>(StringTable.rg()));
			textures.Add(33, content.Load<Texture2D>(StringTable.rH()));
			textures.Add(34, content.Load<Texture2D>(StringTable.rh()));
			textures.Add(35, content.Load<Texture2D>(StringTable.rI()));
			textures.Add(36, content.Load<Texture2D>(StringTable.ri()));
			textures.Add(37, content.Load<Texture2D>(StringTable.rJ()));
			textures.Add(38, content.Load<Texture2D>(StringTable.rj()));
			textures.Add(39, content.Load<Texture2D>(StringTable.rK()));
			textures.Add(40, content.Load<Texture2D>(StringTable.rk()));
			textures.Add(41, content.Load<Texture2D>(StringTable.rL()));
			textures.Add(42, content.Load<Texture2D>(StringTable.rl()));
			textures.Add(43, content.Load<Texture2D>(StringTable.rM()));
			textures.Add(44, content.Load<Texture2D>(StringTable.rm()));
			// Entries 0, 2, 13 and 14 start as white. The three that change are rewritten below
			// and in Update.
			colors = new Color[23];
			colors[0] = Color.White;
			colors[1] = new Color(62, 64, 63);
			colors[2] = Color.White;
			colors[3] = Color.Black;
			colors[4] = new Color(188, 188, 185);
			colors[5] = new Color(180, 177, 171);
			colors[6] = new Color(161, 145, 137);
			colors[7] = new Color(31, 57, 82);
			colors[8] = new Color(226, 226, 224);
			colors[9] = new Color(0, 3, 21);
			colors[10] = new Color(33, 56, 115);
			colors[11] = new Color(195, 34, 62);
			colors[12] = new Color(211, 119, 72);
			colors[13] = Color.White;
			colors[14] = Color.White;
			colors[15] = new Color(246, 242, 178);
			colors[16] = new Color(19, 20, 24);
			colors[17] = new Color(186, 111, 110);
			colors[18] = new Color(142, 170, 212);
			colors[19] = new Color(211, 228, 244);
			colors[20] = new Color(32, 75, 100);
			colors[21] = new Color(61, 91, 50);
			colors[22] = new Color(208, 220, 147);
			// dayBrightness 7 gives 255 - (100 - 70) = 225, so the screen is drawn at about 88%
			// brightness. The range 0–10 keeps the value between 155 and 255.
			colors[13].R = (byte)(255 - (100 - dayBrightness * 10));
			colors[13].G = colors[13].R;
			colors[13].B = colors[13].R;
			colors[14].R = (byte)(255 - (100 - nightBrightness * 10));
			colors[14].G = colors[14].R;
			colors[14].B = colors[14].R;
			framePosition = new Vector2(0f);
			// Reads the announcement list line by line. Each line is space-separated, with the
			// title in part 0, the sound file in part 1 and the message source from part 2
			// onwards.
			Stream listStream = TitleContainer.OpenStream(StringTable.rN() + host.VoiceFolder + StringTable.rn());
			StreamReader streamReader = new StreamReader(listStream);
			while (streamReader.Peek() > -1)
			{
				string line = streamReader.ReadLine();
				string[] parts = line.Split(' ');
				// Only lines starting with a digit are treated as entries; others are skipped.
				if (!char.IsNumber(parts[0][0])) continue;
				// The sound is loaded from the same voice folder, with StringTable.Text138()
				// between the folder and the file name from part 1.
				stream = TitleContainer.OpenStream(StringTable.rN() + host.VoiceFolder + StringTable.Text138() + parts[1]);
				soundEffect = SoundEffect.FromStream(stream);
				AnnouncementItem announcement = new AnnouncementItem();
				announcement.Title = parts[0];
				announcement.Player = soundEffect.CreateInstance();
				// When part 2 equals StringTable.Ri(), part 3 is a key passed to Translate.
				// Otherwise parts 2 onward are joined, with StringTable.rO() inserted before each
				// part once Message differs from its starting value.
				if (parts[2] == StringTable.Ri())
				{
					announcement.Message = context.GameWorld.Translate(parts[3]);
				}
				else
				{
					announcement.Message = StringTable.Text48();
					for (int i = 2; i < parts.Length; i++)
					{
						if (announcement.Message != StringTable.Text48())
						{
							announcement.Message += StringTable.rO();
						}
						announcement.Message += parts[i];
					}
				}
				announcements.Add(announcement);
			}
			// A missing folder yields no maps rather than an exception.
			string[] files = Directory.Exists(dataFolder) ? Directory.GetFiles(dataFolder, StringTable.ro(), SearchOption.AllDirectories) : new string[0];
			int fileCount = files.Length;
			for (int i = 0; i < fileCount; i++)
			{
				string text = File.ReadAllText(files[i]);
				// Each map file's text is '_'-separated. Field 0 becomes the title, and field 2,
				// after removing StringTable.rP(), is used to find that map's image files.
				string[] fields = text.Split('_');
				MapEntry map = new MapEntry();
				map.Title = fields[0];
				map.FilePath = files[i];
				map.ThumbnailPath = StringTable.Text48();
				map.LargePath = StringTable.Text48();
				map.DetailPath = StringTable.Text48();
				fields[2] = fields[2].Replace(StringTable.rP(), StringTable.Text48());
				string[] images = Directory.GetFiles(dataFolder, StringTable.rp() + fields[2] + StringTable.rQ(), SearchOption.AllDirectories);
				foreach (string image in images)
				{
					// Takes the file name after the last backslash and splits it on '_'. Its third
					// field decides whether the image becomes the thumbnail, large or detail path;
					// unmatched images are ignored.
					string[] pathParts = image.Split('\\');
					string[] nameParts = pathParts[pathParts.Length - 1].Split('_');
					if (nameParts[2] == StringTable.MF())
					{
						map.ThumbnailPath = image;
					}
					else if (nameParts[2] == StringTable.Mf())
					{
						map.LargePath = image;
					}
					else if (nameParts[2] == StringTable.MG())
					{
						map.DetailPath = image;
					}
				}
				maps.Add(map);
			}
			// Hotspot states equal page numbers. State 0 entries respond on every page, and state
			// 100 entries respond only on pages 5, 6, 8, 41, 42, 43 and 49. Coordinates are in
			// screenTarget pixels.
			AddHotSpot(0, StringTable.GetString532(), 679, 230, 45, 45);
			AddHotSpot(0, StringTable.GetString533(), 679, 281, 45, 45);
			AddHotSpot(0, StringTable.rq(), 733, 173, 45, 45);
			AddHotSpot(0, StringTable.rR(), 733, 279, 45, 45);
			AddHotSpot(0, StringTable.rr(), 733, 230, 45, 45);
			AddHotSpot(0, StringTable.GetString536(), 679, 173, 45, 45);
			AddHotSpot(1, StringTable.rS(), 322, 35, 73, 73);
			AddHotSpot(1, StringTable.rs(), 401, 35, 73, 73);
			AddHotSpot(1, StringTable.rT(), 480, 35, 73, 73);
			AddHotSpot(1, StringTable.rt(), 322, 111, 73, 73);
			AddHotSpot(1, StringTable.rU(), 401, 111, 73, 73);
			AddHotSpot(1, StringTable.ru(), 480, 111, 73, 73);
			AddHotSpot(1, StringTable.rV(), 322, 189, 73, 73);
			AddHotSpot(1, StringTable.rv(), 401, 189, 73, 73);
			AddHotSpot(1, StringTable.rW(), 480, 189, 73, 73);
			AddHotSpot(1, StringTable.rw(), 322, 266, 73, 73);
			AddHotSpot(1, StringTable.rX(), 401, 266, 73, 73);
			AddHotSpot(1, StringTable.rx(), 480, 266, 73, 73);
			AddHotSpot(1, StringTable.rY(), 558, 35, 80, 304);
			AddHotSpot(1, StringTable.ry(), 29, 269, 239, 65);
			AddHotSpot(2, StringTable.rZ(), 540, 89, 98, 74);
			AddHotSpot(2, StringTable.rz(), 540, 169, 98, 74);
			AddHotSpot(2, StringTable.SA(), 540, 257, 98, 76);
			AddHotSpot(3, StringTable.rZ(), 540, 89, 98, 74);
			AddHotSpot(3, StringTable.rz(), 540, 169, 98, 74);
			AddHotSpot(3, StringTable.Sa(), 540, 257, 98, 76);
			AddHotSpot(4, StringTable.SB(), 226, 172, 110, 68);
			AddHotSpot(4, StringTable.Sb(), 336, 172, 110, 68);
			AddHotSpot(4, StringTable.SC(), 249, 299, 174, 57);
			AddHotSpot(5, StringTable.Sc(), 366, 293, 201, 59);
			// The shared State 100 column uses x 575 and width 63, so it sits in the same place on
			// every page that accepts it.
			AddHotSpot(100, StringTable.rr(), 575, 30, 63, 59);
			AddHotSpot(100, StringTable.SD(), 575, 96, 63, 59);
			AddHotSpot(100, StringTable.Sd(), 575, 165, 63, 59);
			AddHotSpot(100, StringTable.SE(), 575, 232, 63, 59);
			AddHotSpot(100, StringTable.Sc(), 575, 299, 63, 59);
			AddHotSpot(8, StringTable.Se(), 366, 293, 201, 59);
			// Six tiles in two rows at x 12, 223 and 436, matching the positions DrawMenuTile uses
			// for width 195.
			AddHotSpot(9, StringTable.SF(), 12, 36, 195, 139);
			AddHotSpot(9, StringTable.Sf(), 223, 36, 195, 139);
			AddHotSpot(9, StringTable.SG(), 436, 36, 195, 139);
			AddHotSpot(9, StringTable.Sg(), 12, 192, 195, 139);
			AddHotSpot(9, StringTable.SH(), 223, 192, 195, 139);
			AddHotSpot(9, StringTable.Sh(), 436, 192, 195, 139);
			AddHotSpot(11, StringTable.SI(), 54, 33, 141, 70);
			AddHotSpot(11, StringTable.Si(), 201, 33, 141, 70);
			AddHotSpot(11, StringTable.SJ(), 348, 33, 141, 70);
			AddHotSpot(11, StringTable.Sj(), 495, 33, 141, 70);
			AddHotSpot(11, StringTable.SK(), 54, 109, 141, 70);
			AddHotSpot(11, StringTable.Sk(), 201, 109, 141, 70);
			AddHotSpot(11, StringTable.SL(), 348, 109, 141, 70);
			AddHotSpot(11, StringTable.Sl(), 495, 109, 141, 70);
			ushort buttonX = 54;
			ushort buttonY = 185;
			// Lays out up to 8 map buttons, four per row. x steps 54 → 201 → 348 → 495, then wraps
			// to 54 on y 261. RenderScreen's page 11 loop must use the same layout.
			for (ushort mapIndex = 0; mapIndex < maps.Count; mapIndex++)
			{
				if (mapIndex == 8)
				{
					break;
				}
				// The command is StringTable.SM() followed by the map's index.
				AddHotSpot(11, StringTable.SM() + mapIndex, buttonX, buttonY, 141, 70);
				buttonX += 147;
				if (buttonX > 495)
				{
					buttonX = 54;
					buttonY += 76;
				}
			}
			// Six tiles at x 59, 253 and 447, matching DrawMenuTile's positions for width 184.
			AddHotSpot(12, StringTable.Sm(), 59, 36, 184, 139);
			AddHotSpot(12, StringTable.SN(), 253, 36, 184, 139);
			AddHotSpot(12, StringTable.Sn(), 447, 36, 184, 139);
			AddHotSpot(12, StringTable.SO(), 59, 192, 184, 139);
			AddHotSpot(12, StringTable.So(), 253, 192, 184, 139);
			AddHotSpot(12, StringTable.SP(), 447, 192, 184, 139);
			AddHotSpot(13, StringTable.Sp(), 101, 131, 108, 49);
			AddHotSpot(13, StringTable.SQ(), 211, 131, 108, 49);
			AddHotSpot(13, StringTable.Sq(), 369, 131, 108, 49);
			AddHotSpot(13, StringTable.SR(), 479, 131, 108, 49);
			AddHotSpot(13, StringTable.Sr(), 101, 278, 108, 49);
			AddHotSpot(13, StringTable.SS(), 211, 278, 108, 49);
			AddHotSpot(13, StringTable.Ss(), 369, 278, 108, 49);
			AddHotSpot(13, StringTable.ST(), 479, 278, 108, 49);
			AddHotSpot(16, StringTable.St(), 101, 201, 108, 49);
			AddHotSpot(16, StringTable.SU(), 211, 201, 108, 49);
			AddHotSpot(16, StringTable.Su(), 369, 201, 108, 49);
			AddHotSpot(16, StringTable.SV(), 479, 201, 108, 49);
			AddHotSpot(17, StringTable.Sv(), 101, 201, 108, 49);
			AddHotSpot(17, StringTable.SW(), 211, 201, 108, 49);
			AddHotSpot(17, StringTable.Sw(), 369, 201, 108, 49);
			AddHotSpot(17, StringTable.SX(), 479, 201, 108, 49);
			AddHotSpot(15, StringTable.Sx(), 101, 201, 108, 49);
			AddHotSpot(15, StringTable.SY(), 211, 201, 108, 49);
			AddHotSpot(15, StringTable.Sy(), 369, 201, 108, 49);
			AddHotSpot(15, StringTable.SZ(), 479, 201, 108, 49);
			AddHotSpot(18, StringTable.Sz(), 72, 259, 174, 57);
			AddHotSpot(18, StringTable.rR(), 396, 259, 174, 57);
			AddHotSpot(19, StringTable.sA(), 72, 259, 174, 57);
			AddHotSpot(19, StringTable.sa(), 396, 259, 174, 57);
			AddHotSpot(41, StringTable.sB(), 190, 308, 84, 48);
			AddHotSpot(41, StringTable.sb(), 278, 308, 84, 48);
			AddHotSpot(41, StringTable.sC(), 479, 308, 87, 48);
			AddHotSpot(42, StringTable.sc(), 190, 308, 84, 48);
			AddHotSpot(42, StringTable.sD(), 278, 308, 84, 48);
			AddHotSpot(42, StringTable.sd(), 479, 308, 87, 48);
			AddHotSpot(43, StringTable.sE(), 59, 36, 184, 139);
			AddHotSpot(43, StringTable.se(), 253, 36, 184, 139);
			AddHotSpot(43, StringTable.sF(), 447, 36, 184, 139);
			AddHotSpot(43, StringTable.sf(), 59, 192, 184, 139);
			AddHotSpot(43, StringTable.sG(), 253, 192, 184, 139);
			AddHotSpot(43, StringTable.sg(), 447, 192, 184, 139);
			// Eight rectangles ring the 641×392 map page, with 100-pixel bands at the edges and
			// corners, giving the eight direction commands.
			AddHotSpot(45, StringTable.sH(), 0, 60, 100, 271);
			AddHotSpot(45, StringTable.sh(), 0, 331, 100, 60);
			AddHotSpot(45, StringTable.sI(), 0, 0, 100, 60);
			AddHotSpot(45, StringTable.si(), 100, 0, 441, 100);
			AddHotSpot(45, StringTable.sJ(), 100, 291, 441, 100);
			AddHotSpot(45, StringTable.sj(), 541, 60, 100, 271);
			AddHotSpot(45, StringTable.sK(), 541, 331, 100, 60);
			AddHotSpot(45, StringTable.sk(), 541, 0, 100, 60);
			AddHotSpot(49, StringTable.rR(), 366, 293, 201, 59);
		}

		/// <summary>
		/// Per-frame driver. tick is compared with lastTick to run the once-per-tick logic, elapsed
		/// is the frame time in seconds, and vehiclePosition/heading place the map marker.
		/// </summary>
		public void Update(MouseState mouse, int tick, float elapsed, Vector3 vehiclePosition, float heading)
		{
			mouseState = mouse;
			mousePosition.X = mouse.X;
			mousePosition.Y = mouse.Y;
			if (alarmActive)
			{
				alarmSound.Play();
			}
			// Redraws once on any change of isRunning, so the screen is fresh as soon as it
			// appears or hides.
			if (wasRunning != isRunning)
			{
				RenderScreen();
			}
			// World X and Z divided by 125.8 give the marker's map offset. For example, X = 1258
			// moves the marker 10 map pixels.
			vehicleMapPosition.X = vehiclePosition.X / 125.8f;
			vehicleMapPosition.Y = vehiclePosition.Z / 125.8f;
			// Converts degrees to radians via 6.28/360 on the negated heading, with 180° added in
			// mode 2, then adds 0.785 radians (about 45°).
			vehicleRotation = 6.28f * (heading * -1f + ((cabinMode == 2) ? 180 : 0)) / 360f + 0.785f;
			if (lastTick != tick)
			{
				cursorTimeout--;
			}
			// Any movement restores the full 5-tick timeout, so the cursor stays visible while the
			// mouse is in use.
			if (mousePosition != lastMousePosition)
			{
				cursorTimeout = 5;
			}
			if (cursorTimeout > 0)
			{
				if (cursorAlpha < 1f)
				{
					cursorAlpha += 8f * elapsed;
				}
				else
				{
					cursorAlpha = 1f;
				}
			}
			else if (cursorAlpha > 0f)
			{
				cursorAlpha -= 8f * elapsed;
			}
			else
			{
				cursorAlpha = 0f;
			}
			// Map page only: each tick marks the map as requested and, while lowered, keeps it
			// centred on the vehicle.
			if (page == 45)
			{
				if (lastTick != tick)
				{
					mapRequested = true;
					if (isLowered)
					{
						CenterMap();
					}
				}
				// Each axis moves 500·elapsed per frame towards its queued scroll. A 200-unit
				// request finishes in about 0.4 s; ClampMap cancels the remainder at a boundary,
				// and the ±1 dead zone stops jitter.
				bool moved = false;
				if (mapScroll.X > 1f)
				{
					mapScroll.X -= 500f * elapsed;
					mapPosition.X += 500f * elapsed;
					ClampMap();
					moved = true;
				}
				else if (mapScroll.X < -1f)
				{
					mapScroll.X += 500f * elapsed;
					mapPosition.X -= 500f * elapsed;
					ClampMap();
					moved = true;
				}
				if (mapScroll.Y > 1f)
				{
					mapScroll.Y -= 500f * elapsed;
					mapPosition.Y += 500f * elapsed;
					ClampMap();
					moved = true;
				}
				else if (mapScroll.Y < -1f)
				{
					mapScroll.Y += 500f * elapsed;
					mapPosition.Y -= 500f * elapsed;
					ClampMap();
					moved = true;
				}
				if (moved)
				{
					RenderScreen();
				}
			}
			if (tick != lastTick)
			{
				// Before departure, or after the PB command, stand time counts while it is
				// non-zero and drive time counts otherwise. After departure, only delay time
				// counts.
				if (isReturning || !trainDeparted)
				{
					if (standTime.Y != 0f || standTime.Z != 0f)
					{
						standTime = GeometryUtil.AddTimeOffset(standTime, 1);
					}
					else
					{
						driveTime = GeometryUtil.AddTimeOffset(driveTime, 1);
					}
					// When stand time reaches 10:00, 600 seconds are moved into drive time and
					// stand time returns to zero, so drive time counts from then on.
					if (standTime.Y == 10f && standTime.Z == 0f)
					{
						driveTime = GeometryUtil.AddTimeOffset(driveTime, 600);
						standTime.Y = 0f;
						standTime.Z = 0f;
					}
				}
				else
				{
					// Once drive time reaches 30 minutes, both drive and delay time restart from
					// zero.
					if (driveTime.Y >= 30f)
					{
						driveTime = new Vector3(0f);
						delayTime = driveTime;
					}
					delayTime = GeometryUtil.AddTimeOffset(delayTime, 1);
				}
				// During boot, every tick redraws. After that, redraws happen once per tick only
				// while logged in and either running or using the cab camera.
				if (bootTicks > 0)
				{
					bootTicks--;
					RenderScreen();
				}
				else if (isLoggedIn && (isRunning || context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina))
				{
					RenderScreen();
				}
				// Example: with idleThreshold 15, the 16th consecutive moving UpdateSpeed switches
				// page 6 to page 7, and a stop with speed 0 switches it back.
				if (movingTicks > idleThreshold && idleThreshold >= 5 && page == 6 && stopCount > 0)
				{
					page = 7;
				}
				else if (page == 7 && movingTicks == 0)
				{
					page = 6;
				}
				if (logoutStage > 0)
				{
					// Stage 1 becomes the 5:00 countdown only while no driver is signed in;
					// otherwise it waits in stage 1.
					if (logoutStage == 1 && isLoggedIn && driverId == StringTable.Text48())
					{
						logoutCountdown = new Vector2(5f, 0f);
						logoutStage = 2;
					}
					else if (logoutStage == 2)
					{
						// Counts down one second per tick, borrowing a minute when seconds go
						// negative: 5:00 → 4:59 … 0:01 → 0:00, which enters stage 3 after 300
						// ticks.
						logoutCountdown.Y -= 1f;
						if (logoutCountdown.Y < 0f)
						{
							logoutCountdown.X -= 1f;
							logoutCountdown.Y = 59f;
						}
						if (logoutCountdown.X == 0f && logoutCountdown.Y == 0f)
						{
							logoutStage = 3;
						}
					}
					else if (logoutStage >= 3)
					{
						// Stages 3 to 15 are a short shutdown. Page 20 appears at stage 5 and
						// shows its text after stage 6, and stage 16 logs out and returns to page
						// 1.
						logoutStage++;
						if (logoutStage == 5)
						{
							page = 20;
						}
						if (logoutStage > 15)
						{
							logoutStage = 0;
							isLoggedIn = false;
							page = 1;
							RenderScreen();
						}
					}
				}
			}
			// Exponential easing at rate 4 per second. The 0.001/0.999 thresholds snap zoom to
			// exactly 0 or 1 so it settles.
			if (isLowered)
			{
				if (zoom > 0.001f)
				{
					zoom -= zoom * 4f * elapsed;
				}
				else
				{
					zoom = 0f;
				}
			}
			else if (zoom < 0.999f)
			{
				zoom += (1f - zoom) * 4f * elapsed;
			}
			else
			{
				zoom = 1f;
			}
			if (zoom < 1f)
			{
				// At zoom 0 the screen is drawn at 45% scale, shifted so its left edge sits 5 px
				// from the left and its top sits 181 px above the bottom. colors[2] fades fully
				// transparent, hiding the bezel and side panels.
				scale = 0.55f * zoom + 0.45f;
				screenOffset.X = (screenOrigin.X - 5f) * -(1f - zoom);
				screenOffset.Y = (screenHeight - 181 - screenOrigin.Y) * (1f - zoom);
				colors[2].R = (byte)(255f * zoom);
				colors[2].G = colors[2].R;
				colors[2].B = colors[2].R;
				colors[2].A = colors[2].R;
			}
			if (isRunning)
			{
				// A left release with the right button up adds 5. A second release within about a
				// quarter second pushes the timer past 8 and toggles lowered. Hotspot hits call
				// HandleCommand, which zeroes clickTimer, so only releases that miss every hotspot
				// count.
				if (previousMouseState.LeftButton == ButtonState.Pressed && mouse.LeftButton == ButtonState.Released && mouse.RightButton == ButtonState.Released)
				{
					clickTimer += 5f;
				}
				if (clickTimer > 0f)
				{
					clickTimer -= 8f * elapsed;
					if (clickTimer > 8f)
					{
						if (isLowered)
						{
							isLowered = false;
							if (page == 7)
							{
								page = 6;
								movingTicks = 0;
							}
						}
						else
						{
							// When lowering, it first sends StringTable.rR() unless logout is past
							// stage 2 or the map page is showing.
							if (logoutStage < 3 && page != 45)
							{
								HandleCommand(StringTable.rR());
							}
							isLowered = true;
						}
						clickTimer = 0f;
					}
				}
				// Hit tests use the unscaled screenOrigin, so they run only when the screen is
				// nearly full size, the boot is over and logout has not reached stage 3.
				if (zoom > 0.95f && bootTicks == 0 && logoutStage <= 2)
				{
					for (int i = 0; i < hotSpots.Count; i++)
					{
						HotSpot spot = hotSpots[i];
						if (spot.State == page || spot.State == 0 || (spot.State == 100 && (page == 5 || page == 6 || page == 8 || page == 41 || page == 42 || page == 43 || page == 49)))
						{
							Vector2 position = screenOrigin + spot.Position;
							bool inside = position.X < mouse.X && position.X + spot.Width > mouse.X && position.Y < mouse.Y && position.Y + spot.Height > mouse.Y;
							// Any release leaves page 7 for page 6, even one that misses every
							// hotspot.
							if (mouse.LeftButton == ButtonState.Released && previousMouseState.LeftButton == ButtonState.Pressed)
							{
								if (page == 7)
								{
									page = 6;
									movingTicks = 0;
								}
								if (inside)
								{
									HandleCommand(spot.Command);
									if (page != 45 && mapRequested)
									{
										mapRequested = false;
									}
									if (clickSoundEnabled)
									{
										clickSound.Play();
									}
									// Stops after the first hit, so a release triggers at most one
									// command.
									break;
								}
							}
							else if (spot.Command == StringTable.GetString536() && cabinMode == 1)
							{
								// For the StringTable.GetString536() hotspot in mode 1, isHovering
								// is true while the button is held inside it. The hotspot's
								// release sends a GetString536 command, which clears isHovering.
								isHovering = mouse.LeftButton == ButtonState.Pressed && inside;
							}
						}
					}
				}
			}
			// Saved last so that the next frame's release, movement and tick comparisons see this
			// frame's values.
			lastMousePosition = mousePosition;
			previousMouseState = mouse;
			lastTick = tick;
			wasRunning = isRunning;
		}

		/// <summary>
		/// Back-buffer pass. Draw reads only state and screenTarget, and never redraws the page
		/// itself.
		/// </summary>
		public void Draw()
		{
			if (isRunning)
			{
				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
				// In the dark lighting state the bezel is drawn at 9% of colors[2]'s brightness
				// and the dark side-panel texture is used.
				if (context.Light.jeTma)
				{
					Color color = colors[2];
					color.R = (byte)(color.R * 0.09f);
					color.G = color.R;
					color.B = color.R;
					spriteBatch.Draw(bezelTexture, screenOrigin + screenOffset - new Vector2(42f * scale, 69f * scale), null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
				}
				else
				{
					spriteBatch.Draw(bezelTexture, screenOrigin + screenOffset - new Vector2(42f * scale, 69f * scale), null, colors[2], 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
				}
				if (isLoggedIn)
				{
					if (sidePanelEnabled)
					{
						if (context.Light.jeTma)
						{
							spriteBatch.Draw(sidePanelDark, screenOrigin + screenOffset + new Vector2(678f * scale, 170f * scale), null, colors[2], 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
						}
						else
						{
							spriteBatch.Draw(sidePanelLight, screenOrigin + screenOffset + new Vector2(678f * scale, 170f * scale), null, colors[2], 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
						}
					}
					spriteBatch.Draw(textures[1], screenOrigin + screenOffset + new Vector2(730f * scale, 352f * scale), null, colors[2], 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
					// The page surface is tinted with the day grey, or with the night grey on the
					// large page 7. Before login it is drawn at 20% brightness instead.
					spriteBatch.Draw(screenTarget, screenOrigin + screenOffset, null, colors[(page == 7) ? 14 : 13], 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
				}
				else
				{
					Color color2 = colors[2];
					color2.R = (byte)(color2.R * 0.2f);
					color2.G = color2.R;
					color2.B = color2.R;
					spriteBatch.Draw(screenTarget, screenOrigin + screenOffset, null, color2, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
				}
				if (showDialog)
				{
					// Dialog box: a 350×60 white rectangle with a 346×56 dark rectangle inset by 2
					// px, forming a border, and a translated message centred in large font.
					spriteBatch.Draw(textures[0], new Vector2(screenOrigin.X + 145f, screenOrigin.Y + 166f), new Rectangle(0, 0, 350, 60), colors[0]);
					spriteBatch.Draw(textures[0], new Vector2(screenOrigin.X + 147f, screenOrigin.Y + 168f), new Rectangle(0, 0, 346, 56), colors[1]);
					string message = context.GameWorld.Translate(StringTable.sL());
					DrawText(message, screenOrigin.X + 147f + CenterOffset(message, 2, 346, 1f), screenOrigin.Y + 180f, colors[0], largeFont, 1f);
				}
				// The cursor is drawn here only at full size. When lowered, or when the screen is
				// hidden, the camera branches below draw it.
				if (!isLowered && cursorAlpha > 0f && !hideOverlay)
				{
					spriteBatch.Draw(textures[43], mousePosition, null, Color.White, 0f, Vector2.Zero, cursorAlpha, SpriteEffects.None, 0f);
				}
				spriteBatch.End();
			}
			if ((cabinMode == 2 && context.Camera.typ == 0) || context.Camera.typ == JalnoNex.Kamera.CameraType.NasazovaniSberacu)
			{
				if (context.Camera.typ == JalnoNex.Kamera.CameraType.NasazovaniSberacu)
				{
					// In this camera mode the cursor wraps horizontally: leaving the right edge
					// jumps it to x = 2 and records scrollOffset as -(width - 2), and the left
					// edge does the mirror image.
					if (mouseState.X > screenWidth - 1)
					{
						Mouse.SetPosition(2, mouseState.Y);
						scrollOffset = (short)(-screenWidth + 2);
					}
					else if (mouseState.X < 2)
					{
						Mouse.SetPosition(screenWidth - 2, mouseState.Y);
						scrollOffset = (short)(screenWidth - 2);
					}
				}
				if ((isLowered && isRunning) || !isRunning)
				{
					if (cursorAlpha > 0f && !hideOverlay)
					{
						spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
						spriteBatch.Draw(textures[43], mousePosition, null, Color.White, 0f, Vector2.Zero, cursorAlpha, SpriteEffects.None, 0f);
						spriteBatch.End();
					}
				}
			}
			else if (context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && cursorAlpha > 0f && !hideOverlay)
			{
				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
				spriteBatch.Draw(textures[43], mousePosition, null, Color.White, 0f, Vector2.Zero, cursorAlpha, SpriteEffects.None, 0f);
				spriteBatch.End();
			}
		}

		/// <summary>
		/// Called with active true to open a session, or false to request logout. An active call
		/// always cancels a pending logout, even when already logged in.
		/// </summary>
		public void StartSession(bool active, string header, string line, string route, string extra)
		{
			if (active)
			{
				logoutStage = 0;
			}
			if (active && !isLoggedIn)
			{
				lineCode = line;
				routeCode = route;
				headerText = header;
				inputFields[0] = StringTable.Text48();
				// Starts the boot display for one tick; Update decrements it and redraws.
				bootTicks = 1;
				loggedOut = false;
				page = 1;
				isLoggedIn = true;
			}
			else if (!active && isLoggedIn)
			{
				// Only requests logout. Update advances logoutStage from here.
				logoutStage = 1;
			}
		}

		/// <summary>
		/// Redraws the current page into screenTarget, then scales it into previewTarget. Every
		/// state change that should be visible must be followed by a call, which HandleCommand does
		/// at its end.
		/// </summary>
		private void RenderScreen()
		{
			if (suppressRender)
			{
				return;
			}
			string text;
			// The target must be bound before Clear and Begin so that drawing lands in
			// screenTarget and not on the back buffer.
			graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { screenTarget });
			graphics.GraphicsDevice.DepthStencilState = new DepthStencilState { DepthBufferEnable = true };
			graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, null);
			if (isLoggedIn)
			{
				if (bootTicks > 0)
				{
					// The translated boot text is split on '|' and must yield at least eight
					// lines. Lines appear as bootTicks falls below 11, 9, 8, 6, 5 and 4;
					// StartSession sets it to 1, so all lines show.
					string[] lines = context.GameWorld.Translate(StringTable.sl()).Split('|');
					spriteBatch.Draw(textures[0], new Vector2(0f, 0f), new Rectangle(0, 0, 641, 392), colors[9]);
					if (bootTicks < 11)
					{
						DrawText(lines[0], 71f, 68f, colors[0], regularFont, 1f);
					}
					if (bootTicks < 9)
					{
						DrawText(lines[1], 71f, 88f, colors[0], smallFont, 1f);
					}
					if (bootTicks < 8)
					{
						DrawText(lines[2], 71f, 108f, colors[0], smallFont, 1f);
						DrawText(lines[3], 71f, 128f, colors[0], smallFont, 1f);
					}
					if (bootTicks < 6)
					{
						DrawText(lines[4], 71f, 148f, colors[0], smallFont, 1f);
					}
					if (bootTicks < 5)
					{
						DrawText(lines[5], 71f, 168f, colors[0], smallFont, 1f);
					}
					if (bootTicks < 4)
					{
						DrawText(lines[6], 71f, 188f, colors[0], smallFont, 1f);
						DrawText(lines[7], 71f, 208f, colors[0], smallFont, 1f);
					}
				}
				else
				{
					// The line-less service has no departure pages, so pages 5 and 8 redirect to 6
					// before drawing.
					if ((page == 5 || page == 8) && lineCode == StringTable.Text404())
					{
						page = 6;
					}
					if (page == 1)
					{
						DrawFrame(2);
						DrawText(context.GameWorld.Translate(StringTable.sM()), 96f, 49f, colors[0], regularFont, 1f);
						text = context.GameWorld.Translate(StringTable.sm());
						DrawText(text, 31f + CenterOffset(text, 1, 234, 1f), 118f, colors[0], regularFont, 1f);
						DrawText(inputFields[0], 32f + CenterOffset(inputFields[0], 1, 237, 1f), 157f, colors[3], regularFont, 1f);
						if (loginError)
						{
							spriteBatch.Draw(textures[3], new Vector2(29f, 204f), colors[0]);
							DrawText(context.GameWorld.Translate(StringTable.sN()), 61f, 208f, colors[4], regularFont, 0.65f);
						}
						else if (loggedOut)
						{
							spriteBatch.Draw(textures[30], new Vector2(29f, 204f), colors[0]);
							DrawText(context.GameWorld.Translate(StringTable.sn()), 67f, 212f, colors[4], regularFont, 0.75f);
						}
						// During the countdown a red banner shows minutes and seconds,
						// zero-padded, and the sign-off hotspot area is redrawn as a button.
						if (logoutStage == 2 || logoutStage == 3)
						{
							spriteBatch.Draw(textures[0], new Vector2(10f, 0f), new Rectangle(0, 0, 300, 28), colors[11]);
							text = context.GameWorld.Translate(StringTable.sO()) + StringTable.so() + GeometryUtil.FormatPaddedNumber(logoutCountdown.X) + StringTable.Text405() + GeometryUtil.FormatPaddedNumber(logoutCountdown.Y);
							DrawText(text, 10f + CenterOffset(text, 1, 300, 0.7f), 5f, colors[0], regularFont, 0.8f);
							spriteBatch.Draw(textures[0], new Vector2(29f, 269f), new Rectangle(0, 0, 239, 65), colors[4]);
							spriteBatch.Draw(textures[0], new Vector2(30f, 270f), new Rectangle(0, 0, 237, 63), colors[17]);
							text = context.GameWorld.Translate(StringTable.sP());
							// Centres icon plus label in the 239-wide button: half of (text width
							// × 1.15 + 30) is subtracted from the button's centre at 119.
							float halfWidth = (regularFont.MeasureString(text).X * 1.15f + 30f) / 2f;
							spriteBatch.Draw(textures[31], new Vector2(29f + (119f - halfWidth), 288f), colors[0]);
							DrawText(text, 29f + (119f - halfWidth) + 36f, 288f, colors[1], regularFont, 1.15f);
						}
					}
					else if (page == 2)
					{
						DrawFrame(4);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sQ()), 1, false);
						text = context.GameWorld.Translate(StringTable.sq());
						DrawText(text, 49f + CenterOffset(text, 1, 594, 1.1f), 39f, colors[0], regularFont, 1.1f);
						text = context.GameWorld.Translate(StringTable.sR());
						DrawText(text, 63f + CenterOffset(text, 1, 469, 1.3f), 93f, colors[0], regularFont, 1.3f);
						if (stations.Count > 0)
						{
							// Resets a stale cursor, for example after the station list shrinks,
							// so the next three rows index safely.
							if (listIndex >= stations.Count)
							{
								listIndex = 0;
							}
							// Shows previous, current and next entries. At either end a dark box
							// covers the up or down hotspot (538,87 or 538,167) to show there is
							// nothing further.
							if (listIndex > 0)
							{
								StationItem previousStation = stations[listIndex - 1];
								DrawText(previousStation.Code, 96f, 152f, colors[3], regularFont, 1f);
								DrawText(StringTable.sr() + previousStation.Name, 128f, 152f, colors[3], regularFont, 1f);
							}
							else
							{
								spriteBatch.Draw(textures[0], new Vector2(538f, 87f), new Rectangle(0, 0, 102, 78), colors[1]);
							}
							StationItem station = stations[listIndex];
							DrawText(station.Code, 96f, 217f, colors[0], regularFont, 1f);
							DrawText(StringTable.sr() + station.Name, 128f, 217f, colors[0], regularFont, 1f);
							if (listIndex < stations.Count - 1)
							{
								StationItem nextStation = stations[listIndex + 1];
								DrawText(nextStation.Code, 96f, 289f, colors[3], regularFont, 1f);
								DrawText(StringTable.sr() + nextStation.Name, 128f, 289f, colors[3], regularFont, 1f);
							}
							else
							{
								spriteBatch.Draw(textures[0], new Vector2(538f, 167f), new Rectangle(0, 0, 102, 78), colors[1]);
							}
						}
					}
					else if (page == 3)
					{
						DrawFrame(4);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sQ()), 1, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sS()), 2, false);
						text = context.GameWorld.Translate(StringTable.sq());
						DrawText(text, 49f + CenterOffset(text, 1, 594, 1.1f), 39f, colors[0], regularFont, 1.1f);
						text = context.GameWorld.Translate(StringTable.ss());
						DrawText(text, 63f + CenterOffset(text, 1, 469, 1.3f), 93f, colors[0], regularFont, 1.3f);
						if (trains.Count > 0)
						{
							if (listIndex > 0)
							{
								DrawTrainRow(listIndex - 1, 0);
							}
							else
							{
								spriteBatch.Draw(textures[0], new Vector2(538f, 87f), new Rectangle(0, 0, 102, 78), colors[1]);
							}
							DrawTrainRow(listIndex, 1);
							if (listIndex < trains.Count - 1)
							{
								DrawTrainRow(listIndex + 1, 2);
							}
							else
							{
								spriteBatch.Draw(textures[0], new Vector2(538f, 167f), new Rectangle(0, 0, 102, 78), colors[1]);
							}
						}
					}
					else if (page == 4)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sQ()), 1, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sS()), 2, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sT()), 3, false);
						spriteBatch.Draw(textures[10], new Vector2(249f, 279f), colors[0]);
						// Shows currentTime as hours and minutes, each zero-padded.
						DrawSettingBox(context.GameWorld.Translate(StringTable.st()), GeometryUtil.FormatPaddedNumber(currentTime.Hour) + StringTable.Text405() + GeometryUtil.FormatPaddedNumber(currentTime.Minute) + StringTable.sU(), 226, 90, false);
					}
					else if (page == 5)
					{
						DrawFrame(6);
						if (!showDialog)
						{
							DrawStopPanel();
							if (stopCount > 0)
							{
								text = context.GameWorld.Translate(StringTable.su());
								DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 90f, colors[0], largeFont, 1f);
								text = context.GameWorld.Translate(StringTable.sV());
								DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 118f, colors[0], largeFont, 1f);
								// The departure countdown is wrapped in StringTable.sv() and sW()
								// and centred in the 380-wide panel.
								text = StringTable.sv() + countdownText + StringTable.sW();
								DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 180f, colors[0], largeFont, 1f);
								// The red alarm box covers the departure text while the alarm
								// sounds.
								if (alarmActive)
								{
									spriteBatch.Draw(textures[0], new Vector2(189f, 31f), new Rectangle(0, 0, 380, 258), colors[11]);
									text = context.GameWorld.Translate(StringTable.sw());
									DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 90f, colors[0], largeFont, 1f);
									text = context.GameWorld.Translate(StringTable.sX());
									DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 130f, colors[0], largeFont, 1f);
									text = context.GameWorld.Translate(StringTable.sx());
									DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 158f, colors[0], largeFont, 1f);
								}
							}
						}
					}
					else if (page == 6)
					{
						DrawFrame(5);
						if (!showDialog && stopCount > 0)
						{
							// Layout: the previous stop in faded colour, the current stop large,
							// up to five following stops, and the final stop pinned at y 326.
							if (currentStop > 0)
							{
								StopItem previousStop = stops[currentStop - 1];
								DrawText(previousStop.Status, 5f, 36f, colors[6], regularFont, 1.06f);
								DrawText(previousStop.Destination, 76f, 36f, colors[6], regularFont, 1.06f);
							}
							StopItem stop = stops[currentStop];
							DrawText(stop.Time, 4f, 81f, colors[0], largeFont, 0.95f);
							float destinationWidth = largeFont.MeasureString(stop.Destination).X * 0.95f;
							DrawText(stop.Destination, 81f, 81f, colors[0], largeFont, 0.95f);
							if (lineCode != StringTable.Text404())
							{
								// The countdown is yellow while moving. At a stop it is red above
								// 15 s, orange from 2 to 15 s, and yellow otherwise.
								Color countdownColor = colors[15];
								if (atStop)
								{
									if (countdownSeconds > 15)
									{
										countdownColor = colors[11];
									}
									else if (countdownSeconds > 1)
									{
										countdownColor = colors[12];
									}
								}
								DrawText(countdownText, 465f, 77f, countdownColor, largeFont, 1.23f);
							}
							// The icon after the destination is placed 14 px past the measured
							// destination width and differs between standing and moving.
							if (atStop)
							{
								spriteBatch.Draw(textures[25], new Vector2(95f + destinationWidth, 87f), colors[0]);
							}
							else
							{
								spriteBatch.Draw(textures[26], new Vector2(95f + destinationWidth, 87f), colors[0]);
							}
							int rowCount = 5;
							int rowY = 138;
							// A note on the current stop takes one row: only four following stops
							// fit, and they start 37 px lower.
							if (stop.Note != StringTable.Text48())
							{
								spriteBatch.Draw(textures[0], new Vector2(0f, 126f), new Rectangle(0, 0, 568, 36), colors[5]);
								spriteBatch.Draw(textures[0], new Vector2(2f, 127f), new Rectangle(0, 0, 566, 34), colors[0]);
								spriteBatch.Draw(textures[24], new Vector2(3f, 133f), colors[0]);
								DrawText(stop.Note, 30f, 136f, colors[1], narrowFont, 0.66f);
								rowCount = 4;
								rowY += 37;
							}
							// Stops at the end of the list, so fewer rows draw near the final
							// stop.
							for (int i = currentStop + 1; i <= currentStop + rowCount; i++)
							{
								if (i > stopCount - 1)
								{
									break;
								}
								StopItem nextStop = stops[i];
								DrawText(nextStop.Time, 5f, rowY, colors[7], largeFont, 0.8f);
								DrawText(nextStop.Destination, 76f, rowY, colors[7], largeFont, 0.8f);
								rowY += 37;
							}
							StopItem lastStop = stops[stopCount - 1];
							DrawText(lastStop.Time, 46f, 326f, colors[7], largeFont, 0.9f);
							DrawText(lastStop.Destination, 125f, 326f, colors[7], largeFont, 0.9f);
						}
					}
					else if (page == 7)
					{
						// Large page that Update switches to while moving. It shows the countdown,
						// the current stop and the next three stops, and assumes stopCount is
						// above zero.
						spriteBatch.Draw(textures[0], new Vector2(0f, 0f), new Rectangle(0, 0, 641, 392), colors[9]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 52f), new Rectangle(0, 0, 641, 2), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 54f), new Rectangle(0, 0, 641, 81), colors[16]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 201f), new Rectangle(0, 0, 641, 142), colors[16]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 343f), new Rectangle(0, 0, 641, 2), colors[1]);
						DrawText(string.Format(context.GameWorld.Translate(StringTable.sY()), lineCode), 4f, 9f, colors[0], largeFont, 1.14f);
						DrawText(string.Format(context.GameWorld.Translate(StringTable.sy()), lineCode, vehicleCode), 163f, 10f, colors[4], largeFont, 1.04f);
						DrawText(string.Format(context.GameWorld.Translate(StringTable.sZ()), StringTable.Text94()), 369f, 10f, colors[4], largeFont, 1.04f);
						DrawText(context.Clock.VratitCas(StringTable.Text315()), 508f, 9f, colors[0], largeFont, 1.14f);
						DrawText(countdownText, CenterOffset(countdownText, 2, 641, 1.7f), 68f, colors[0], largeFont, 1.7f);
						StopItem stop = stops[currentStop];
						float destinationWidth = largeFont.MeasureString(stop.Destination).X * 1.19f;
						DrawText(stop.Time, 4f, 150f, colors[0], largeFont, 1.19f);
						DrawText(stop.Destination, 90f, 150f, colors[0], largeFont, 1.19f);
						spriteBatch.Draw(textures[27], new Vector2(105f + destinationWidth, 156f), colors[0]);
						int rowY = 212;
						for (int i = currentStop + 1; i <= currentStop + 3; i++)
						{
							if (i > stopCount - 1)
							{
								break;
							}
							StopItem nextStop = stops[i];
							DrawText(nextStop.Time, 5f, rowY, colors[0], largeFont, 1.09f);
							DrawText(nextStop.Destination, 100f, rowY, colors[0], largeFont, 1.09f);
							rowY += 47;
						}
						StopItem lastStop = stops[stopCount - 1];
						DrawText(lastStop.Time + StringTable.sz() + lastStop.Destination, 53f, 350f, colors[0], largeFont, 1.19f);
						spriteBatch.Draw(textures[28], new Vector2(5f, 352f), colors[0]);
					}
					else if (page == 8)
					{
						DrawFrame(6);
						DrawStopPanel();
						if (stopCount > 0)
						{
							text = context.GameWorld.Translate(StringTable.TA());
							DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 90f, colors[0], largeFont, 1f);
							text = context.GameWorld.Translate(StringTable.Ta());
							DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 118f, colors[0], largeFont, 1f);
							text = context.GameWorld.Translate(StringTable.sV());
							DrawText(text, 189f + CenterOffset(text, 1, 380, 1f), 180f, colors[0], largeFont, 1f);
						}
					}
					else if (page == 9)
					{
						DrawFrame(7);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 62, 315), colors[1]);
						DrawMenuTile(context.GameWorld.Translate(StringTable.TB()), 11, 0, 195);
						DrawMenuTile(context.GameWorld.Translate(StringTable.Tb()), 12, 1, 195);
						DrawMenuTile(context.GameWorld.Translate(StringTable.TC()), 13, 2, 195);
						DrawMenuTile(context.GameWorld.Translate(StringTable.Tc()), 14, 3, 195);
						DrawMenuTile(context.GameWorld.Translate(StringTable.TD()), 15, 4, 195);
						DrawMenuTile(context.GameWorld.Translate(StringTable.Td()), 16, 5, 195);
					}
					else if (page == 10)
					{
						DrawFrame(7);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 62, 315), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 641, 54), colors[7]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 81f), new Rectangle(0, 0, 641, 2), colors[0]);
						text = context.GameWorld.Translate(StringTable.TE());
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 42f, colors[0], largeFont, 0.9f);
						text = context.GameWorld.Translate(StringTable.Te());
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 150f, colors[0], largeFont, 0.9f);
					}
					else if (page == 11)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.sQ()), 1, false);
						DrawMapButton(context.GameWorld.Translate(StringTable.TF()), 54, 33);
						DrawMapButton(context.GameWorld.Translate(StringTable.Tf()), 201, 33);
						DrawMapButton(context.GameWorld.Translate(StringTable.TG()), 348, 33);
						DrawMapButton(context.GameWorld.Translate(StringTable.Tg()), 495, 33);
						DrawMapButton(context.GameWorld.Translate(StringTable.TH()), 54, 109);
						DrawMapButton(context.GameWorld.Translate(StringTable.Th()), 201, 109);
						DrawMapButton(context.GameWorld.Translate(StringTable.TI()), 348, 109);
						DrawMapButton(context.GameWorld.Translate(StringTable.Ti()), 495, 109);
						ushort buttonX = 54;
						ushort buttonY = 185;
						for (ushort mapIndex = 0; mapIndex < maps.Count; mapIndex++)
						{
							if (mapIndex == 8)
							{
								break;
							}
							DrawMapButton(maps[mapIndex].Title, buttonX, buttonY);
							buttonX += 147;
							if (buttonX > 495)
							{
								buttonX = 54;
								buttonY += 76;
							}
						}
					}
					else if (page == 12)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.TJ()), 1, false);
						DrawMenuTile(context.GameWorld.Translate(StringTable.Tj()), 18, 0, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.TK()), 19, 1, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.Tk()), 20, 2, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.TL()), 21, 3, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.Tl()), 22, 4, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.TM()), 23, 5, 184);
					}
					else if (page == 13)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.TJ()), 1, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.Tm()), 2, false);
						string idleText = StringTable.Text48();
						// Example: idleThreshold 75 falls in the second band and shows
						// StringTable.Tn() followed by padded 15.
						if (idleThreshold < 60)
						{
							idleText = StringTable.TN() + GeometryUtil.FormatPaddedNumber(idleThreshold);
						}
						else if (idleThreshold < 120)
						{
							idleText = StringTable.Tn() + GeometryUtil.FormatPaddedNumber(idleThreshold - 60);
						}
						else
						{
							idleText = StringTable.TO() + GeometryUtil.FormatPaddedNumber(idleThreshold - 120);
						}
						DrawSettingBox(context.GameWorld.Translate(StringTable.To()), displayOption ? context.GameWorld.Translate(StringTable.Tp()) : context.GameWorld.Translate(StringTable.TP()), 101, 49, true);
						DrawSettingBox(context.GameWorld.Translate(StringTable.TQ()), dayBrightness + StringTable.Tq(), 369, 49, false);
						DrawSettingBox(context.GameWorld.Translate(StringTable.TR()), nightBrightness + StringTable.Tq(), 101, 197, false);
						DrawSettingBox(context.GameWorld.Translate(StringTable.Tr()), idleText, 369, 197, false);
					}
					else if (page == 14)
					{
						spriteBatch.Draw(textures[0], new Vector2(0f, 0f), new Rectangle(0, 0, 641, 392), colors[9]);
						text = context.GameWorld.Translate(StringTable.TK());
						DrawText(text, CenterOffset(text, 1, 641, 1.07f), 143f, colors[0], regularFont, 1.07f);
						text = context.GameWorld.Translate(StringTable.TS());
						DrawText(text, CenterOffset(text, 1, 641, 1.07f), 223f, colors[0], regularFont, 1.07f);
					}
					else if (page == 15)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.TJ()), 1, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.Ts()), 2, false);
						string delayText = StringTable.Text48();
						// Example: the default 90 shows StringTable.Tn() followed by 30. Each band
						// covers 60 units, and values of 360 or more keep the initial text.
						if (alarmDelay < 60)
						{
							delayText = StringTable.TN() + GeometryUtil.FormatPaddedNumber(alarmDelay);
						}
						else if (alarmDelay < 120)
						{
							delayText = StringTable.Tn() + GeometryUtil.FormatPaddedNumber(alarmDelay - 60);
						}
						else if (alarmDelay < 180)
						{
							delayText = StringTable.TO() + GeometryUtil.FormatPaddedNumber(alarmDelay - 120);
						}
						else if (alarmDelay < 240)
						{
							delayText = StringTable.TT() + GeometryUtil.FormatPaddedNumber(alarmDelay - 180);
						}
						else if (alarmDelay < 300)
						{
							delayText = StringTable.Tt() + GeometryUtil.FormatPaddedNumber(alarmDelay - 240);
						}
						else if (alarmDelay < 360)
						{
							delayText = StringTable.TU() + GeometryUtil.FormatPaddedNumber(alarmDelay - 300);
						}
						DrawSettingBox(context.GameWorld.Translate(StringTable.Tu()), autoAlarmEnabled ? context.GameWorld.Translate(StringTable.Tp()) : context.GameWorld.Translate(StringTable.TP()), 101, 121, true);
						DrawSettingBox(context.GameWorld.Translate(StringTable.TV()), delayText, 369, 121, false);
					}
					else if (page == 16)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.TJ()), 1, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.Tv()), 2, false);
						DrawSettingBox(context.GameWorld.Translate(StringTable.TW()), announcementVolume + StringTable.Tq(), 101, 121, false);
						DrawSettingBox(context.GameWorld.Translate(StringTable.Tw()), bellVolume + StringTable.Tq(), 369, 121, false);
					}
					else if (page == 17)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.TJ()), 1, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.TX()), 2, false);
						DrawSettingBox(context.GameWorld.Translate(StringTable.Tx()), sidePanelEnabled ? context.GameWorld.Translate(StringTable.Tp()) : context.GameWorld.Translate(StringTable.TP()), 101, 121, true);
						DrawSettingBox(context.GameWorld.Translate(StringTable.TY()), clickSoundEnabled ? context.GameWorld.Translate(StringTable.Tp()) : context.GameWorld.Translate(StringTable.TP()), 369, 121, true);
					}
					else if (page == 18 || page == 19)
					{
						DrawFrame(7);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 62, 315), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 641, 54), colors[7]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 81f), new Rectangle(0, 0, 641, 2), colors[0]);
						text = context.GameWorld.Translate((page == 18) ? StringTable.Ty() : StringTable.tA());
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 42f, colors[0], largeFont, 0.9f);
						text = context.GameWorld.Translate((page == 18) ? StringTable.TZ() : StringTable.ta());
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 150f, colors[0], largeFont, 0.9f);
						text = context.GameWorld.Translate(StringTable.Tz());
						float halfWidth = (regularFont.MeasureString(text).X * 1.06f + 30f) / 2f;
						spriteBatch.Draw(textures[10], new Vector2(72f, 259f), colors[0]);
						spriteBatch.Draw(textures[32], new Vector2(396f, 259f), colors[0]);
						spriteBatch.Draw(textures[29], new Vector2(396f + (87f - halfWidth), 276f), colors[0]);
						DrawText(text, 396f + (87f - halfWidth) + 30f, 276f, colors[1], regularFont, 1.06f);
					}
					else if (page == 20)
					{
						spriteBatch.Draw(textures[0], new Vector2(0f, 0f), new Rectangle(0, 0, 641, 392), colors[9]);
						if (logoutStage > 6)
						{
							DrawText(context.GameWorld.Translate(StringTable.tB()), 71f, 68f, colors[0], regularFont, 1f);
						}
					}
					else if (page == 31)
					{
						DrawFrame(7);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 62, 315), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 641, 54), colors[7]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 81f), new Rectangle(0, 0, 641, 2), colors[0]);
						text = context.GameWorld.Translate(StringTable.tb());
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 42f, colors[0], largeFont, 0.9f);
						text = context.GameWorld.Translate(StringTable.Te());
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 150f, colors[0], largeFont, 0.9f);
					}
					else if (page == 40)
					{
						DrawFrame(6);
						DrawStopPanel();
					}
					else if (page == 41)
					{
						DrawFrame(6);
						spriteBatch.Draw(textures[34], new Vector2(574f, 98f), colors[0]);
						DrawStopPanel();
						spriteBatch.Draw(textures[33], new Vector2(185f, 272f), colors[0]);
						spriteBatch.Draw(textures[0], new Vector2(193f, 34f), new Rectangle(0, 0, 119, 42), colors[18]);
						text = context.GameWorld.Translate(StringTable.tC());
						DrawText(text, 193f + CenterOffset(text, 1, 119, 0.9f), 46f, colors[1], regularFont, 0.9f);
						spriteBatch.Draw(textures[0], new Vector2(320f, 34f), new Rectangle(0, 0, 119, 42), colors[8]);
						text = context.GameWorld.Translate(StringTable.tc());
						DrawText(text, 320f + CenterOffset(text, 1, 119, 0.9f), 46f, colors[1], regularFont, 0.9f);
						spriteBatch.Draw(textures[0], new Vector2(448f, 34f), new Rectangle(0, 0, 119, 42), colors[8]);
						text = context.GameWorld.Translate(StringTable.tD());
						DrawText(text, 448f + CenterOffset(text, 1, 119, 0.9f), 46f, colors[1], regularFont, 0.9f);
						spriteBatch.Draw(textures[0], new Vector2(193f, 83f), new Rectangle(0, 0, 375, 219), colors[0]);
						spriteBatch.Draw(textures[0], new Vector2(193f, 133f), new Rectangle(0, 0, 375, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(193f, 184f), new Rectangle(0, 0, 375, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(193f, 235f), new Rectangle(0, 0, 375, 1), colors[20]);
						// Shows a four-row window of stops. Example: selectedIndex 6 with
						// listCursor 3 shows stops 3 to 6 with row 3 highlighted.
						ushort firstRow = (ushort)(selectedIndex - listCursor);
						ushort lastRow = (ushort)(selectedIndex + (3 - listCursor));
						ushort row = 0;
						// lastRow is clamped to the last stop. The loop also stops at stopCount.
						if (lastRow > stopCount - 1)
						{
							lastRow = (ushort)(stopCount - 1);
						}
						for (int i = firstRow; i <= lastRow && i < stopCount; i++)
						{
							StopItem stop = stops[i];
							if (listCursor == row)
							{
								spriteBatch.Draw(textures[0], new Vector2(193f, 83 + row * 51), new Rectangle(0, 0, 375, 50), colors[20]);
								DrawText(stop.Time, 196f, 95 + row * 51, colors[0], regularFont, 1f);
								DrawText(stop.Destination, 256f, 95 + row * 51, colors[0], regularFont, 1f);
							}
							else
							{
								DrawText(stop.Time, 196f, 95 + row * 51, colors[3], regularFont, 1f);
								DrawText(stop.Destination, 256f, 95 + row * 51, colors[3], regularFont, 1f);
							}
							row++;
						}
					}
					else if (page == 42)
					{
						DrawFrame(6);
						spriteBatch.Draw(textures[35], new Vector2(575f, 165f), colors[0]);
						DrawStopPanel();
						spriteBatch.Draw(textures[33], new Vector2(185f, 272f), colors[0]);
						spriteBatch.Draw(textures[0], new Vector2(193f, 34f), new Rectangle(0, 0, 119, 42), colors[18]);
						spriteBatch.Draw(textures[0], new Vector2(320f, 34f), new Rectangle(0, 0, 119, 42), colors[8]);
						spriteBatch.Draw(textures[0], new Vector2(448f, 34f), new Rectangle(0, 0, 119, 42), colors[8]);
						spriteBatch.Draw(textures[0], new Vector2(188f, 33f), new Rectangle(0, 0, 381, 273), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 33f), new Rectangle(0, 0, 377, 269), colors[0]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 93f), new Rectangle(0, 0, 377, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 128f), new Rectangle(0, 0, 377, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 163f), new Rectangle(0, 0, 377, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 198f), new Rectangle(0, 0, 377, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 233f), new Rectangle(0, 0, 377, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 268f), new Rectangle(0, 0, 377, 1), colors[20]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 31f), new Rectangle(0, 0, 377, 27), colors[21]);
						DrawText(context.GameWorld.Translate(StringTable.td()), 235f, 36f, colors[0], regularFont, 0.9f);
						// Same windowing as page 41 but with seven rows, holding listCursor 0 to
						// 6, over announcements. Messages are truncated to 340 px.
						ushort firstRow = (ushort)(selectedIndex - listCursor);
						ushort lastRow = (ushort)(selectedIndex + (6 - listCursor));
						ushort row = 0;
						if (lastRow > announcements.Count - 1)
						{
							lastRow = (ushort)(announcements.Count - 1);
						}
						for (int i = firstRow; i <= lastRow && i < announcements.Count; i++)
						{
							AnnouncementItem announcement = announcements[i];
							if (listCursor == row)
							{
								spriteBatch.Draw(textures[0], new Vector2(190f, 59 + row * 35), new Rectangle(0, 0, 377, 34), colors[20]);
								DrawText(announcement.Title, 196f, 67 + row * 35, colors[0], regularFont, 0.9f);
								DrawText(Truncate(announcement.Message, 340, 0.9f), 230f, 67 + row * 35, colors[0], regularFont, 0.9f);
							}
							else
							{
								DrawText(announcement.Title, 196f, 67 + row * 35, colors[3], regularFont, 0.9f);
								DrawText(Truncate(announcement.Message, 340, 0.9f), 230f, 67 + row * 35, colors[3], regularFont, 0.9f);
							}
							row++;
						}
					}
					else if (page == 43)
					{
						DrawFrame(7);
						DrawStepTab(context.GameWorld.Translate(StringTable.sp()), 0, true);
						DrawStepTab(context.GameWorld.Translate(StringTable.tE()), 1, false);
						DrawMenuTile(context.GameWorld.Translate(StringTable.te()), 36, 0, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.tF()), 37, 1, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.tf()), 38, 2, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.tG()), 39, 3, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.tg()), 40, 4, 184);
						DrawMenuTile(context.GameWorld.Translate(StringTable.tH()), 41, 5, 184);
					}
					else if (page == 44 || page == 46 || page == 47 || page == 48)
					{
						DrawFrame(7);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 62, 315), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 27f), new Rectangle(0, 0, 641, 54), colors[7]);
						spriteBatch.Draw(textures[0], new Vector2(0f, 81f), new Rectangle(0, 0, 641, 2), colors[0]);
						string titleKey;
						string bodyKey;
						if (page == 44)
						{
							titleKey = StringTable.te();
							bodyKey = StringTable.th();
						}
						else if (page == 46)
						{
							titleKey = StringTable.tf();
							bodyKey = StringTable.tI();
						}
						else if (page == 47)
						{
							titleKey = StringTable.tG();
							bodyKey = StringTable.ti();
						}
						else
						{
							titleKey = StringTable.tg();
							bodyKey = StringTable.tJ();
						}
						text = context.GameWorld.Translate(titleKey);
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 42f, colors[0], largeFont, 0.9f);
						text = context.GameWorld.Translate(bodyKey);
						DrawText(text, CenterOffset(text, 2, 641, 0.9f), 150f, colors[0], largeFont, 0.9f);
					}
					else if (page == 45)
					{
						// The map is drawn with its (1024, 813) origin at mapPosition, offset 27
						// px down below the header. The vehicle marker is rotated around its
						// centre, and the stop marker is anchored at (9, 24).
						spriteBatch.Draw(textures[42], new Vector2(mapPosition.X, 27f + mapPosition.Y), null, colors[0], 0f, new Vector2(1024f, 813f), 1f, SpriteEffects.None, 0f);
						spriteBatch.Draw(textures[43], new Vector2(mapPosition.X + vehicleMapPosition.X, 27f + mapPosition.Y + vehicleMapPosition.Y), null, colors[0], vehicleRotation, new Vector2(13f, 13f), 1f, SpriteEffects.None, 0f);
						if (lineCode != StringTable.Text404())
						{
							spriteBatch.Draw(textures[44], new Vector2(mapPosition.X + stopMapPosition.X, 27f + mapPosition.Y + stopMapPosition.Y), null, colors[0], 0f, new Vector2(9f, 24f), 1f, SpriteEffects.None, 0f);
						}
					}
					else if (page == 49)
					{
						DrawFrame(6);
						DrawStopPanel();
						spriteBatch.Draw(textures[0], new Vector2(188f, 33f), new Rectangle(0, 0, 381, 260), colors[1]);
						spriteBatch.Draw(textures[0], new Vector2(190f, 33f), new Rectangle(0, 0, 377, 258), colors[22]);
						text = context.GameWorld.Translate(StringTable.tj());
						DrawText(text, 205f + CenterOffset(text, 1, 155, 1f), 54f, colors[1], regularFont, 1f);
						// delayTime turns red once its X component reaches 4. Stand time shows
						// only while non-zero.
						text = GeometryUtil.FormatClockTime(delayTime);
						DrawText(text, 205f + CenterOffset(text, 2, 155, 1.4f), 80f, (delayTime.X >= 4f) ? colors[11] : colors[1], largeFont, 1.4f);
						text = context.GameWorld.Translate(StringTable.tK());
						DrawText(text, 390f + CenterOffset(text, 1, 155, 1f), 54f, colors[1], regularFont, 1f);
						text = GeometryUtil.FormatClockTime(driveTime);
						DrawText(text, 390f + CenterOffset(text, 2, 155, 1.4f), 80f, colors[1], largeFont, 1.4f);
						if (standTime.Y > 0f || standTime.Z > 0f)
						{
							text = GeometryUtil.FormatClockTime(standTime);
							DrawText(text, 390f + CenterOffset(text, 2, 155, 1.4f), 238f, colors[10], largeFont, 1.4f);
						}
						text = context.GameWorld.Translate(StringTable.tk());
						DrawText(text, 205f + CenterOffset(text, 1, 155, 1f), 179f, colors[1], regularFont, 1f);
						text = Math.Round((double)meterReading, 1) + StringTable.tL();
						DrawText(text, 205f + CenterOffset(text, 2, 155, 1f), 238f, colors[1], largeFont, 1.4f);
					}
				}
			}
			else
			{
				spriteBatch.Draw(idleTexture, new Rectangle(0, 0, 641, 392), colors[0]);
			}
			spriteBatch.End();
			// Unbinding before rebinding lets screenTarget be sampled as a texture in the next
			// pass.
			graphics.GraphicsDevice.SetRenderTargets(null);
			graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { previewTarget });
			graphics.GraphicsDevice.DepthStencilState = new DepthStencilState { DepthBufferEnable = true };
			graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, null);
			spriteBatch.Draw(screenTarget, new Rectangle(0, 0, 512, 256), Color.White);
			spriteBatch.End();
			graphics.GraphicsDevice.SetRenderTargets(null);
			// From now on GetRenderTarget returns the targets instead of idleTexture.
			hasRendered = true;
		}

		/// <summary>
		/// row 0, 1 and 2 map to y 152, 217 and 289. The middle row is the selected one and is
		/// drawn in the highlight colour.
		/// </summary>
		private void DrawTrainRow(int index, ushort row)
		{
			ushort y = 152;
			if (row == 1)
			{
				y = 217;
			}
			else if (row == 2)
			{
				y = 289;
			}
			DrawText(trains[index].Code, 96f, y, colors[(row == 1) ? 0 : 3], regularFont, 1f);
			DrawText(StringTable.sr() + trains[index].Label, 128f, y, colors[(row == 1) ? 0 : 3], regularFont, 1f);
		}

		/// <summary>
		/// Step tabs stack down the left edge 65 px apart, starting at y 30. A check icon marks
		/// completed steps.
		/// </summary>
		private void DrawStepTab(string text, ushort index, bool done)
		{
			spriteBatch.Draw(textures[0], new Vector2(1f, 30 + index * 65), new Rectangle(0, 0, 45, 45), colors[4]);
			DrawText(text, 1f + CenterOffset(text, 0, 45, 0.6f), 44 + index * 65, colors[1], smallFont, 0.6f);
			if (done)
			{
				spriteBatch.Draw(textures[8], new Vector2(14f, 80 + index * 65), colors[0]);
			}
		}

		/// <summary>
		/// Compact left-column version of page 6, with text scaled down and truncated to the column
		/// width. It returns at once when there are no stops.
		/// </summary>
		private void DrawStopPanel()
		{
			if (stopCount <= 0)
			{
				return;
			}
			if (currentStop > 0)
			{
				StopItem previousStop = stops[currentStop - 1];
				DrawText(previousStop.Status, 5f, 42f, colors[6], regularFont, 0.6f);
				DrawText(Truncate(previousStop.Destination, 130, 0.6f), 47f, 42f, colors[6], regularFont, 0.6f);
			}
			StopItem stop = stops[currentStop];
			DrawText(stop.Time, 5f, 88f, colors[0], regularFont, 0.8f);
			string destination = Truncate(stop.Destination, 90, 0.8f);
			float destinationWidth = regularFont.MeasureString(destination).X * 0.8f;
			// The icon is placed from the truncated text's width, so it stays next to what is
			// actually drawn.
			spriteBatch.Draw(textures[25], new Vector2(56f + destinationWidth, 86f), colors[0]);
			DrawText(destination, 49f, 87f, colors[0], regularFont, 0.8f);
			int rowCount = 5;
			int rowY = 138;
			if (stop.Note != StringTable.Text48())
			{
				spriteBatch.Draw(textures[0], new Vector2(2f, 126f), new Rectangle(0, 0, 180, 36), colors[5]);
				spriteBatch.Draw(textures[0], new Vector2(3f, 127f), new Rectangle(0, 0, 178, 34), colors[0]);
				spriteBatch.Draw(textures[24], new Vector2(4f, 133f), colors[0]);
				DrawText(Truncate(stop.Note, 178, 0.66f), 30f, 136f, colors[1], narrowFont, 0.66f);
				rowCount = 4;
				rowY += 37;
			}
			for (int i = currentStop + 1; i <= currentStop + rowCount; i++)
			{
				if (i > stopCount - 1)
				{
					break;
				}
				StopItem nextStop = stops[i];
				DrawText(nextStop.Time, 5f, rowY, colors[7], regularFont, 0.73f);
				DrawText(Truncate(nextStop.Destination, 125, 0.73f), 47f, rowY, colors[7], regularFont, 0.73f);
				rowY += 37;
			}
			StopItem lastStop = stops[stopCount - 1];
			DrawText(lastStop.Time, 46f, 331f, colors[7], regularFont, 0.73f);
			DrawText(Truncate(lastStop.Destination, 88, 0.73f), 94f, 331f, colors[7], regularFont, 0.73f);
		}

		/// <summary>
		/// Slots 0 to 2 are the top row at y 36 and slots 3 to 5 the bottom row at y 192. Width 195
		/// gives x 12, 223 or 436; any other width gives 59, 253 or 447, matching the hotspots of
		/// pages 9, 12 and 43.
		/// </summary>
		private void DrawMenuTile(string text, ushort textureKey, ushort slot, ushort width = 195)
		{
			Vector2 position = new Vector2(0f);
			if (slot < 3)
			{
				position.Y = 36f;
			}
			else
			{
				position.Y = 192f;
			}
			if (slot > 2)
			{
				slot -= 3;
			}
			if (width == 195)
			{
				switch (slot)
				{
				case 0:
					position.X = 12f;
					break;
				case 1:
					position.X = 223f;
					break;
				case 2:
					position.X = 436f;
					break;
				}
			}
			else
			{
				switch (slot)
				{
				case 0:
					position.X = 59f;
					break;
				case 1:
					position.X = 253f;
					break;
				case 2:
					position.X = 447f;
					break;
				}
			}
			// The icon is drawn centred on a point 97 px right of and 55 px below the tile's
			// top-left.
			Vector2 origin = new Vector2(textures[textureKey].Width / 2, textures[textureKey].Height / 2);
			spriteBatch.Draw(textures[0], position, new Rectangle(0, 0, width, 139), colors[8]);
			DrawText(text, position.X + CenterOffset(text, 1, width, 0.73f), position.Y + 96f, colors[1], regularFont, 0.73f);
			position.X += 97f;
			position.Y += 55f;
			spriteBatch.Draw(textures[textureKey], position, null, colors[0], 0f, origin, 1f, SpriteEffects.None, 0f);
		}

		/// <summary>
		/// Centres the label on (x+70, y+35) of the button texture, matching the 141×70 hotspots of
		/// page 11.
		/// </summary>
		private void DrawMapButton(string text, ushort x, ushort y)
		{
			spriteBatch.Draw(textures[17], new Vector2(x, y), colors[0]);
			Vector2 size = regularFont.MeasureString(text) * 0.73f;
			DrawText(text, x + 70 - size.X / 2f, y + 35 - size.Y / 2f, colors[1], regularFont, 0.73f);
		}

		/// <summary>
		/// Label and value are centred across 219 px. With toggle, two 109-px buttons sit 81 px
		/// below, labelled with translated StringTable.tl() and tM() texts.
		/// </summary>
		private void DrawSettingBox(string label, string value, ushort x, ushort y, bool toggle = false)
		{
			spriteBatch.Draw(textures[9], new Vector2(x, y), colors[0]);
			DrawText(label, x + CenterOffset(label, 1, 219, 0.7f), y + 6, colors[0], regularFont, 0.7f);
			DrawText(value, x + CenterOffset(value, 1, 219, 1f), y + 44, colors[1], regularFont, 1f);
			if (toggle)
			{
				spriteBatch.Draw(textures[17], new Vector2(x, y + 81), new Rectangle(0, 0, 109, 47), colors[0]);
				string text = context.GameWorld.Translate(StringTable.tl());
				DrawText(text, x + CenterOffset(text, 1, 109, 0.7f), y + 95, colors[1], regularFont, 0.7f);
				spriteBatch.Draw(textures[17], new Vector2(x + 111, y + 81), new Rectangle(0, 0, 109, 47), colors[0]);
				text = context.GameWorld.Translate(StringTable.tM());
				DrawText(text, x + 111 + CenterOffset(text, 1, 109, 0.7f), y + 95, colors[1], regularFont, 0.7f);
			}
		}

		private void DrawFrame(ushort textureKey)
		{
			spriteBatch.Draw(textures[textureKey], framePosition, colors[0]);
			string text;
			// Pages 5 to 8 and 40 and up use the compact service header, except 44, 46 and 47.
			// Page 48 still gets the full header through the check below.
			bool compactHeader = (page >= 5 && page <= 8 || page >= 40) && page != 44 && page != 46 && page != 47;
			if (!compactHeader || page == 48)
			{
				DrawText(headerText, 78f, 8f, colors[0], regularFont, 0.8f);
				DrawText(context.Clock.VratitCas(StringTable.Text315()), 542f, 8f, colors[0], regularFont, 0.8f);
				// A driver is shown only once driverId differs from its starting value.
				if (driverId == StringTable.Text48())
				{
					text = context.GameWorld.Translate(StringTable.tm());
				}
				else
				{
					text = context.GameWorld.Translate(StringTable.tN()) + StringTable.rO() + driverId;
				}
				DrawText(text, 2f + CenterOffset(text, 1, 249, 0.6f), 346f, colors[0], regularFont, 0.6f);
				text = context.GameWorld.Translate(StringTable.tn());
				DrawText(text, 254f + CenterOffset(text, 1, 147, 0.6f), 346f, colors[0], regularFont, 0.6f);
			}
			else
			{
				DrawText(string.Format(context.GameWorld.Translate(StringTable.sY()), lineCode), 3f, 5f, colors[0], regularFont, 0.8f);
				DrawText(string.Format(context.GameWorld.Translate(StringTable.sy()), lineCode, vehicleCode), 143f, 5f, colors[5], regularFont, 0.8f);
				DrawText(string.Format(context.GameWorld.Translate(StringTable.tO()), blockCode), 301f, 5f, colors[5], regularFont, 0.8f);
				DrawText(countdownText, 451f, 5f, colors[5], regularFont, 0.8f);
				DrawText(context.Clock.VratitCas(StringTable.Text315()), 562f, 5f, colors[0], regularFont, 0.8f);
			}
			text = context.GameWorld.Translate(StringTable.to());
			DrawText(text, 2f + CenterOffset(text, 1, 248, 0.65f), 369f, colors[0], regularFont, 0.65f);
			if (showInfoPanel)
			{
				spriteBatch.Draw(textures[0], new Vector2(465f, 365f), new Rectangle(0, 0, 160, 25), colors[10]);
				text = context.GameWorld.Translate(StringTable.tP());
				DrawText(text, 465f + CenterOffset(text, 1, 160, 0.65f), 369f, colors[0], regularFont, 0.65f);
			}
		}

		/// <summary>
		/// Returns the left offset that centres text in width. fontKind 0 is small, 1 regular and 2
		/// large; any other value measures 0 and returns width/2. Example: a 200-px string in 380
		/// gives 90.
		/// </summary>
		private float CenterOffset(string text, ushort fontKind, int width, float scale = 1f)
		{
			float textWidth = 0f;
			if (fontKind == 0)
			{
				textWidth = smallFont.MeasureString(text).X * scale;
			}
			else if (fontKind == 1)
			{
				textWidth = regularFont.MeasureString(text).X * scale;
			}
			else if (fontKind == 2)
			{
				textWidth = largeFont.MeasureString(text).X * scale;
			}
			return (width - textWidth) / 2f;
		}

		/// <summary>
		/// Returns idleTexture until a page has been rendered, then either the preview copy or the
		/// full target.
		/// </summary>
		public Texture2D GetRenderTarget(bool preview)
		{
			if (screenTarget == null || !hasRendered)
			{
				return idleTexture;
			}
			if (preview)
			{
				return previewTarget;
			}
			return screenTarget;
		}

		private void DrawText(string text, float x, float y, Color color, SpriteFont font, float scale = 1f)
		{
			spriteBatch.DrawString(font, text, new Vector2(x, y), color, 0f, new Vector2(0f), scale, SpriteEffects.None, 0f);
		}

		/// <summary>
		/// Positions are relative to screenOrigin and sizes in screen pixels. state selects the
		/// page the hotspot responds on, with 0 for all pages and 100 for the shared list.
		/// </summary>
		private void AddHotSpot(ushort state, string command, ushort x, ushort y, ushort width, ushort height)
		{
			HotSpot spot = new HotSpot();
			spot.State = state;
			spot.Command = command;
			spot.Position = new Vector2(x, y);
			spot.Width = width;
			spot.Height = height;
			hotSpots.Add(spot);
		}

		/// <summary>
		/// Commands are '|'-separated. parts[0] chooses the family and parts[1] and parts[2] carry
		/// arguments, and a failed index or number parse throws. selection, when non-negative,
		/// presets selectedIndex. Every call zeroes clickTimer and redraws.
		/// </summary>
		public void HandleCommand(string command, int selection = -1)
		{
			if (selection > -1)
			{
				selectedIndex = selection;
			}
			string[] parts = command.Split('|');
			// The append family adds parts[2] to buffer parts[1] only while it holds fewer than 10
			// characters. The next two families clear it and remove its last character.
			if (parts[0] == StringTable.Text404() && inputFields[Convert.ToInt16(parts[1])].Length < 10)
			{
				inputFields[Convert.ToInt16(parts[1])] += parts[2];
			}
			else if (parts[0] == StringTable.Text94())
			{
				inputFields[Convert.ToInt16(parts[1])] = StringTable.Text48();
			}
			else if (parts[0] == StringTable.GetString529() && inputFields[Convert.ToInt16(parts[1])].Length > 0)
			{
				inputFields[Convert.ToInt16(parts[1])] = inputFields[Convert.ToInt16(parts[1])].Substring(0, inputFields[Convert.ToInt16(parts[1])].Length - 1);
			}
			else if (parts[0] == StringTable.GetString530())
			{
				// Login: an entry in the buffer signs the driver in. The line-less service goes to
				// station selection; otherwise the flow goes to the departure page.
				if (parts[1] == StringTable.Text404())
				{
					loggedOut = false;
					if (inputFields[0] == StringTable.Text48())
					{
						loginError = true;
					}
					else
					{
						driverId = host.GetClientTag();
						logoutStage = 0;
						if (lineCode == StringTable.Text404())
						{
							LoadTrains(host.GetServiceList());
							listIndex = 0;
							page = 2;
						}
						else
						{
							page = 5;
						}
						loginError = false;
					}
				}
				else if (parts[1] == StringTable.Text94() && listIndex > 0)
				{
					listIndex--;
				}
				else if (parts[1] == StringTable.GetString529())
				{
					// Moves down the list of the current page, with stations on page 2 and trains
					// on page 3, stopping at the last item.
					if (page == 2 && listIndex < stations.Count - 1)
					{
						listIndex++;
					}
					else if (page == 3 && listIndex < trains.Count - 1)
					{
						listIndex++;
					}
				}
				else if (parts[1] == StringTable.GetString530())
				{
					// Station chosen: trains is filtered in place to that station's code before
					// the route is preselected.
					page = 3;
					StationItem station = stations[listIndex];
					lineCode = station.Code;
					listIndex = 0;
					for (int i = trains.Count - 1; i >= 0; i--)
					{
						if (trains[i].Code != lineCode)
						{
							trains.RemoveAt(i);
						}
					}
					// Swaps previousRoute for its paired StringTable value, for example tp() ↔
					// tQ(). tT(), tt(), tU(), tu(), tV(), tv(), tW() and tw() map one way onto the
					// pair members. The matching train on previousLine is then preselected.
					string route = previousRoute;
					if (route == StringTable.tp())
					{
						previousRoute = StringTable.tQ();
					}
					else if (route == StringTable.tQ())
					{
						previousRoute = StringTable.tp();
					}
					else if (route == StringTable.tq())
					{
						previousRoute = StringTable.GetString466();
					}
					else if (route == StringTable.GetString466())
					{
						previousRoute = StringTable.tq();
					}
					else if (route == StringTable.tR())
					{
						previousRoute = StringTable.tr();
					}
					else if (route == StringTable.tr())
					{
						previousRoute = StringTable.tR();
					}
					else if (route == StringTable.tS())
					{
						previousRoute = StringTable.ts();
					}
					else if (route == StringTable.ts())
					{
						previousRoute = StringTable.tS();
					}
					else if (route == StringTable.tT())
					{
						previousRoute = StringTable.tQ();
					}
					else if (route == StringTable.tt())
					{
						previousRoute = StringTable.tp();
					}
					else if (route == StringTable.tU())
					{
						previousRoute = StringTable.GetString466();
					}
					else if (route == StringTable.tu())
					{
						previousRoute = StringTable.tq();
					}
					else if (route == StringTable.tV())
					{
						previousRoute = StringTable.tr();
					}
					else if (route == StringTable.tv())
					{
						previousRoute = StringTable.tR();
					}
					else if (route == StringTable.tW())
					{
						previousRoute = StringTable.ts();
					}
					else if (route == StringTable.tw())
					{
						previousRoute = StringTable.tS();
					}
					for (ushort i = 0; i < trains.Count; i++)
					{
						if (trains[i].Destination == previousRoute && trains[i].Code == previousLine)
						{
							listIndex = i;
							break;
						}
					}
				}
				else if (parts[1] == StringTable.GetString531())
				{
					// In mode 2 the time page is skipped by re-issuing StringTable.SC(), the page
					// 4 confirm hotspot, straight away.
					if (cabinMode == 2)
					{
						routeCode = trains[listIndex].Destination;
						HandleCommand(StringTable.SC());
					}
					else
					{
						routeCode = trains[listIndex].Destination;
						// Proposes a time four minutes ahead with seconds cut off. Example: a
						// clock of 12:00:37 gives 12:04:00.
						currentTime = context.Clock.cas.AddSeconds(240.0);
						currentTime = currentTime.AddSeconds(-currentTime.Second);
						page = 4;
					}
				}
				else if (parts[1] == StringTable.GetString532())
				{
					// Confirmation stores line and route for preselection next time and clears
					// stop progress and timers' flags. It shows the dialog until ResetSelection
					// hides it.
					previousLine = lineCode;
					previousRoute = routeCode;
					stops.Clear();
					currentStop = 0;
					stopCount = 0;
					statusMessage = StringTable.tX() + lineCode + StringTable.Text138() + routeCode;
					showDialog = true;
					trainDeparted = false;
					isReturning = false;
					atStop = false;
					if (lineCode == StringTable.Text404())
					{
						listIndex = 0;
						page = 6;
					}
					else
					{
						page = 5;
					}
				}
				else if (parts[1] == StringTable.GetString533())
				{
					currentTime = currentTime.AddMinutes(-1.0);
				}
				else if (parts[1] == StringTable.GetString534())
				{
					currentTime = currentTime.AddMinutes(1.0);
				}
				else if (parts[1] == StringTable.GetString535())
				{
					// Returns to the page matching progress: login if no driver, departure before
					// departing, the running list while stops remain, page 8 at the end, and
					// station selection when returning.
					if (driverId == StringTable.Text48())
					{
						page = 1;
					}
					else if (!trainDeparted)
					{
						page = 5;
					}
					else if (stopCount - 1 > currentStop && !isReturning)
					{
						page = 6;
					}
					else if (!isReturning)
					{
						page = 8;
					}
					else
					{
						page = 2;
					}
				}
				else if (parts[1] == StringTable.GetString536())
				{
					showInfoPanel = !showInfoPanel;
				}
				else if (parts[1] == StringTable.GetString537())
				{
					displayOption = false;
				}
				else if (parts[1] == StringTable.oQ())
				{
					displayOption = true;
				}
				else if (parts[1] == StringTable.oq() && dayBrightness > 0)
				{
					dayBrightness--;
					// Recomputes the grey immediately so the next RenderScreen pass already uses
					// the new brightness.
					colors[13].R = (byte)(255 - (100 - dayBrightness * 10));
					colors[13].G = colors[13].R;
					colors[13].B = colors[13].R;
				}
				else if (parts[1] == StringTable.oS() && dayBrightness < 10)
				{
					dayBrightness++;
					colors[13].R = (byte)(255 - (100 - dayBrightness * 10));
					colors[13].G = colors[13].R;
					colors[13].B = colors[13].R;
				}
				else if (parts[1] == StringTable.nj() && nightBrightness > 0)
				{
					nightBrightness--;
					colors[14].R = (byte)(255 - (100 - nightBrightness * 10));
					colors[14].G = colors[14].R;
					colors[14].B = colors[14].R;
				}
				else if (parts[1] == StringTable.op() && nightBrightness < 10)
				{
					nightBrightness++;
					colors[14].R = (byte)(255 - (100 - nightBrightness * 10));
					colors[14].G = colors[14].R;
					colors[14].B = colors[14].R;
				}
				else if (parts[1] == StringTable.mX() && idleThreshold > 0)
				{
					idleThreshold -= 5;
				}
				else if (parts[1] == StringTable.oR() && idleThreshold < 120)
				{
					idleThreshold += 5;
				}
				else if (parts[1] == StringTable.@or())
				{
					sidePanelEnabled = false;
				}
				else if (parts[1] == StringTable.os())
				{
					sidePanelEnabled = true;
				}
				else if (parts[1] == StringTable.oT())
				{
					clickSoundEnabled = false;
				}
				else if (parts[1] == StringTable.ot())
				{
					clickSoundEnabled = true;
				}
				else if (parts[1] == StringTable.tx())
				{
					autoAlarmEnabled = false;
				}
				else if (parts[1] == StringTable.oU())
				{
					autoAlarmEnabled = true;
				}
				else if (parts[1] == StringTable.RD() && alarmDelay > 0)
				{
					alarmDelay -= 30;
				}
				else if (parts[1] == StringTable.tY() && alarmDelay < 300)
				{
					alarmDelay += 30;
				}
				else if (parts[1] == StringTable.ou() && announcementVolume > 0)
				{
					announcementVolume--;
				}
				else if (parts[1] == StringTable.ov() && announcementVolume < 10)
				{
					announcementVolume++;
				}
				else if (parts[1] == StringTable.ox() && bellVolume > 0)
				{
					bellVolume--;
				}
				else if (parts[1] == StringTable.oZ() && bellVolume < 10)
				{
					bellVolume++;
				}
				else if (parts[1] == StringTable.Pa())
				{
					// When the alarm is not sounding, this confirms departure: stand time is
					// folded into delay time and page 6 opens. Example: stand 2:15 adds 135 s to
					// the delay.
					if (alarmActive)
					{
						alarmActive = false;
						alarmSound.Stop();
					}
					else
					{
						if (standTime.Y != 0f || standTime.Z != 0f)
						{
							int seconds = (int)(standTime.Y * 60f + standTime.Z);
							delayTime = GeometryUtil.AddTimeOffset(delayTime, seconds);
							standTime.Y = 0f;
							standTime.Z = 0f;
						}
						trainDeparted = true;
						page = 6;
					}
				}
				else if (parts[1] == StringTable.PB())
				{
					// Starts a return leg. The train list is reloaded, and stand time is set
					// non-zero so it resumes counting.
					LoadTrains(host.GetServiceList());
					isReturning = true;
					standTime.Z = 1f;
					page = 2;
				}
				else if (parts[1] == StringTable.Pb())
				{
					// Sign-off clears driver, login entry, stops and progress and shows page 1
					// with the logged-out message.
					statusMessage = StringTable.Text94();
					loggedOut = true;
					driverId = StringTable.Text48();
					inputFields[0] = StringTable.Text48();
					stops.Clear();
					stopCount = 0;
					atStop = false;
					loginError = false;
					isReturning = false;
					trainDeparted = false;
					listIndex = 0;
					currentStop = 0;
					page = 1;
				}
				else if (parts[1] == StringTable.oE())
				{
					// Opens the confirmation page only while the logout countdown is running.
					if (logoutStage == 2)
					{
						page = 19;
					}
				}
				else if (parts[1] == StringTable.PE())
				{
					logoutStage = 3;
					page = 20;
				}
				else if (parts[1] == StringTable.PT())
				{
					// Moves the selection down the stop list. The highlight moves until row 3,
					// after which the window scrolls instead.
					if (selectedIndex < stopCount - 1)
					{
						selectedIndex++;
						if (listCursor < 3)
						{
							listCursor++;
						}
					}
				}
				else if (parts[1] == StringTable.Pt())
				{
					if (selectedIndex > 0)
					{
						selectedIndex--;
						if (listCursor > 0)
						{
							listCursor--;
						}
					}
				}
				else if (parts[1] == StringTable.PU())
				{
					// Choosing another stop only records it in statusMessage and shows the dialog.
					// ResetSelection later copies selectedIndex into currentStop.
					if (selectedIndex != currentStop)
					{
						statusMessage = StringTable.ty() + selectedIndex;
						trainDeparted = true;
						if (standTime.Y != 0f || standTime.Z != 0f)
						{
							int seconds = (int)(standTime.Y * 60f + standTime.Z);
							delayTime = GeometryUtil.AddTimeOffset(delayTime, seconds);
							standTime.Y = 0f;
							standTime.Z = 0f;
						}
						alarmActive = false;
						alarmSound.Stop();
						showDialog = true;
					}
				}
				else if (parts[1] == StringTable.Pu())
				{
					if (selectedIndex < announcements.Count - 1)
					{
						selectedIndex++;
						if (listCursor < 6)
						{
							listCursor++;
						}
					}
				}
				else if (parts[1] == StringTable.PV())
				{
					if (selectedIndex > 0)
					{
						selectedIndex--;
						if (listCursor > 0)
						{
							listCursor--;
						}
					}
				}
				else if (parts[1] == StringTable.Pv())
				{
					// Plays the selected announcement and stops every other one, so only one plays
					// at a time.
					for (ushort i = 0; i < announcements.Count; i++)
					{
						AnnouncementItem announcement = announcements[i];
						if (i == selectedIndex)
						{
							announcement.Player.Play();
						}
						else
						{
							announcement.Player.Stop();
						}
					}
				}
				else if (parts[1] == StringTable.PW())
				{
					// Direction commands queue 200 units of scroll. Update applies them gradually,
					// and repeated presses add up before ClampMap limits them.
					mapScroll.X += 200f;
				}
				else if (parts[1] == StringTable.od())
				{
					mapScroll.X += 200f;
					mapScroll.Y -= 200f;
				}
				else if (parts[1] == StringTable.PX())
				{
					mapScroll.X += 200f;
					mapScroll.Y += 200f;
				}
				else if (parts[1] == StringTable.Px())
				{
					mapScroll.Y += 200f;
				}
				else if (parts[1] == StringTable.PY())
				{
					mapScroll.Y -= 200f;
				}
				else if (parts[1] == StringTable.Pz())
				{
					mapScroll.X -= 200f;
				}
				else if (parts[1] == StringTable.tZ())
				{
					mapScroll.X -= 200f;
					mapScroll.Y -= 200f;
				}
				else if (parts[1] == StringTable.tz())
				{
					mapScroll.X -= 200f;
					mapScroll.Y += 200f;
				}
				// Any action taken on a settings page (13 to 17) writes all ten values back under
				// the keys LoadScreen reads. Booleans are stored as Text94() for on and Text404()
				// for off.
				if (page >= 13 && page <= 17)
				{
					host.SetSettings(new ushort[] { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, new string[10]
					{
						alarmDelay.ToString(),
						idleThreshold.ToString(),
						dayBrightness.ToString(),
						nightBrightness.ToString(),
						announcementVolume.ToString(),
						bellVolume.ToString(),
						autoAlarmEnabled ? StringTable.Text94() : StringTable.Text404(),
						clickSoundEnabled ? StringTable.Text94() : StringTable.Text404(),
						sidePanelEnabled ? StringTable.Text94() : StringTable.Text404(),
						displayOption ? StringTable.Text94() : StringTable.Text404()
					});
				}
			}
			else if (parts[0] == StringTable.GetString531())
			{
				// Navigation: parts[1] is parsed as the new page number, followed by page-specific
				// setup.
				page = Convert.ToUInt16(parts[1]);
				if (page == 41)
				{
					selectedIndex = currentStop;
					// Opens the stop list at the current stop. The highlight is placed at its own
					// row when below 4, otherwise at row 2, so later stops stay visible.
					listCursor = (selectedIndex < 4) ? selectedIndex : 2;
				}
				else if (page == 42)
				{
					selectedIndex = 0;
					listCursor = 0;
				}
				else if (page == 45)
				{
					CenterMap();
				}
				else if (page == 2)
				{
					// Station selection requires a signed-in driver and otherwise falls back to
					// the login page.
					if (driverId == StringTable.Text48())
					{
						page = 1;
					}
					else
					{
						LoadTrains(host.GetServiceList());
						listIndex = 0;
					}
				}
				loginError = false;
			}
			else if (parts[0] == StringTable.GetString532())
			{
				// This family steps back. On these pages it first re-issues StringTable.rR(), then
				// applies the page-specific step: 3 → 2, 4 → 3, submenus via StringTable.rq() or
				// Sg(), and recentring on the map.
				if (page == 9 || page == 18 || page == 40 || page == 41 || page == 42 || page == 43 || page == 44 || page == 46 || page == 47 || page == 48 || page == 49)
				{
					HandleCommand(StringTable.rR());
				}
				if (page == 3)
				{
					page = 2;
					LoadTrains(host.GetServiceList());
				}
				else if (page == 4)
				{
					page = 3;
				}
				else if (page == 10 || page == 11 || page == 12 || page == 31)
				{
					HandleCommand(StringTable.rq());
				}
				else if (page == 13 || page == 14 || page == 15 || page == 16 || page == 17)
				{
					HandleCommand(StringTable.Sg());
				}
				else if (page == 45)
				{
					CenterMap();
				}
			}
			else if (parts[0] == StringTable.GetString533())
			{
				// This family re-issues the command of a hotspot registered for the current page,
				// so a single input can trigger it. Pages without an entry do nothing here.
				if (page == 1)
				{
					HandleCommand(StringTable.rY());
				}
				else if (page == 2)
				{
					HandleCommand(StringTable.SA());
				}
				else if (page == 3)
				{
					HandleCommand(StringTable.Sa());
				}
				else if (page == 4)
				{
					HandleCommand(StringTable.SC());
				}
				else if (page == 5)
				{
					HandleCommand(StringTable.Sc());
				}
				else if (page == 8)
				{
					HandleCommand(StringTable.Se());
				}
				else if (page == 18)
				{
					HandleCommand(StringTable.Sz());
				}
				else if (page == 41)
				{
					HandleCommand(StringTable.sC());
				}
				else if (page == 42)
				{
					HandleCommand(StringTable.sd());
				}
				else if (page == 40 || page == 49)
				{
					HandleCommand(StringTable.rR());
				}
			}
			else if (parts[0] == StringTable.GetString534())
			{
				// Starts a line-less service on route parts[1]. It clears progress, reloads trains
				// and goes straight to the running page.
				lineCode = StringTable.Text404();
				routeCode = parts[1];
				statusMessage = StringTable.UA() + parts[1];
				showDialog = true;
				trainDeparted = false;
				isReturning = false;
				atStop = false;
				stops.Clear();
				currentStop = 0;
				stopCount = 0;
				LoadTrains(host.GetServiceList());
				listIndex = 0;
				page = 6;
			}
			else if (parts[0] == StringTable.GetString535())
			{
				// parts[1] indexes maps. The chosen map's file path and image paths are joined
				// with StringTable.Text138() into statusMessage.
				MapEntry map = maps[Convert.ToInt16(parts[1])];
				statusMessage = StringTable.Ua() + map.FilePath + StringTable.Text138() + map.ThumbnailPath + StringTable.Text138() + map.LargePath + StringTable.Text138() + map.DetailPath;
			}
			else if (parts[0] == StringTable.GetString536())
			{
				isHovering = false;
			}
			clickTimer = 0f;
			RenderScreen();
		}

		/// <summary>
		/// Parses '|'-separated entries of '/'-separated fields: code, destination, and two label
		/// parts. When data equals the StringTable.Text48() value, trains keeps its previous
		/// contents.
		/// </summary>
		private void LoadTrains(string data)
		{
			string[] entries = data.Split('|');
			if (data == StringTable.Text48())
			{
				return;
			}
			bool known;
			trains.Clear();
			foreach (string entry in entries)
			{
				known = false;
				string[] fields = entry.Split('/');
				TrainItem train = new TrainItem();
				train.Code = fields[0];
				train.Destination = fields[1];
				train.Label = fields[2] + StringTable.UB() + fields[3];
				// stations is never cleared here. A station is added only for a code not yet
				// present whose destination is one of tp(), tq(), tR() or tS(), so repeated loads
				// do not duplicate stations.
				for (int i = 0; i < stations.Count; i++)
				{
					if (stations[i].Code == train.Code)
					{
						known = true;
						break;
					}
				}
				if (!known && (train.Destination == StringTable.tp() || train.Destination == StringTable.tq() || train.Destination == StringTable.tR() || train.Destination == StringTable.tS()))
				{
					StationItem station = new StationItem();
					station.Code = train.Code;
					station.Name = train.Label.Replace(StringTable.Ub(), StringTable.UC());
					stations.Add(station);
				}
				trains.Add(train);
			}
			// Preselects the station of the previously used line, if it is present.
			for (ushort i = 0; i < stations.Count; i++)
			{
				if (stations[i].Code == previousLine)
				{
					listIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Replaces the stop list from '|'-separated entries of destination, time and a flag. A
		/// flag equal to StringTable.Text94() attaches the translated StringTable.Uc() note.
		/// Progress restarts at the first stop.
		/// </summary>
		public void LoadStopList(string data, Vector3 stopPosition)
		{
			stopMapPosition.X = stopPosition.X / 125.8f;
			stopMapPosition.Y = stopPosition.Z / 125.8f;
			stops.Clear();
			string[] entries = data.Split('|');
			foreach (string entry in entries)
			{
				string[] fields = entry.Split('/');
				StopItem stop = new StopItem();
				stop.Destination = fields[0];
				stop.Time = fields[1];
				stop.Status = StringTable.Text48();
				if (fields[2] == StringTable.Text94())
				{
					stop.Note = context.GameWorld.Translate(StringTable.Uc());
				}
				else
				{
					stop.Note = StringTable.Text48();
				}
				stops.Add(stop);
			}
			stopCount = (ushort)stops.Count;
			currentStop = 0;
		}

		/// <summary>
		/// Shortens text proportionally instead of measuring each prefix. Example: 20 characters
		/// measuring 200 px with a 100 px limit keep round(18/200·100) = 9 characters, then
		/// StringTable.PS() is appended.
		/// </summary>
		private string Truncate(string text, ushort maxWidth, float scale)
		{
			float width = regularFont.MeasureString(text).X * scale;
			if (width > maxWidth)
			{
				int length = text.Length - 2;
				length = (int)Math.Round((double)(length / width * maxWidth), 0);
				return text.Substring(0, length) + StringTable.PS();
			}
			return text;
		}

		/// <summary>
		/// arrived true marks arrival at the current stop and returns true only when it is the last
		/// stop, after forcing the screen up on page 8. arrived false marks departure: the current
		/// stop is stamped with the clock time and currentStop advances.
		/// </summary>
		public bool HandleStopEvent(bool arrived, Vector3 stopPosition)
		{
			if (arrived)
			{
				alarmActive = false;
				alarmSound.Stop();
				showInfoPanel = false;
				atStop = true;
				trainDeparted = true;
				// Any stand time is folded into delay time and cleared so that timing starts
				// afresh from this stop.
				if (standTime.Y != 0f || standTime.Z != 0f)
				{
					int seconds = (int)(standTime.Y * 60f + standTime.Z);
					delayTime = GeometryUtil.AddTimeOffset(delayTime, seconds);
					standTime.Y = 0f;
					standTime.Z = 0f;
				}
				page = 6;
				if (currentStop == stopCount - 1 && page != 8)
				{
					isRunning = true;
					wasRunning = true;
					isLowered = false;
					page = 8;
					return true;
				}
				return false;
			}
			// Departure returns to the map if the map was the last page ticking.
			if (mapRequested)
			{
				page = 45;
			}
			stopMapPosition.X = stopPosition.X / 125.8f;
			stopMapPosition.Y = stopPosition.Z / 125.8f;
			statusMessage = StringTable.GetString530();
			StopItem stop = stops[currentStop];
			stop.Status = context.Clock.VratitCas(StringTable.UD());
			stops[currentStop] = stop;
			atStop = false;
			currentStop++;
			return false;
		}

		/// <summary>
		/// Receives the countdown text and seconds plus the current speed each call. It can raise
		/// the alarm and counts moving calls for the page 6/7 switch.
		/// </summary>
		public void UpdateSpeed(string text, int seconds, float speed)
		{
			countdownText = text;
			countdownSeconds = seconds;
			// The alarm fires only on the exact call where seconds equals alarmDelay, at the first
			// stop, with a line set, the option on, not at a stop, logged in and past login.
			// Example: the default 90 fires when 90 arrives.
			if (countdownSeconds == alarmDelay && currentStop == 0 && lineCode != StringTable.Text404() && autoAlarmEnabled && !atStop && isLoggedIn && page != 1)
			{
				trainDeparted = false;
				if (!isRunning)
				{
					// At speeds above 50 the screen appears already lowered, with zoom 0.
					if (speed > 50f && !isRunning)
					{
						zoom = 0f;
						isLowered = true;
					}
					isRunning = true;
					wasRunning = true;
				}
				alarmActive = true;
				HandleCommand(StringTable.rR());
			}
			if (speed != 0f)
			{
				movingTicks++;
			}
			else if (atStop)
			{
				movingTicks = 0;
			}
		}

		/// <summary>
		/// Applies the stop chosen on page 41 and hides the dialog shown by the choose or confirm
		/// commands.
		/// </summary>
		public void ResetSelection()
		{
			currentStop = selectedIndex;
			showDialog = false;
		}

		/// <summary>
		/// Keeps mapPosition.X in [-383, 1024] and Y in [-919, 812]. Hitting a bound zeroes that
		/// axis's queued scroll so Update stops moving it.
		/// </summary>
		private void ClampMap()
		{
			if (mapPosition.X > 1024f)
			{
				mapPosition.X = 1024f;
				mapScroll.X = 0f;
			}
			if (mapPosition.X < -383f)
			{
				mapPosition.X = -383f;
				mapScroll.X = 0f;
			}
			if (mapPosition.Y > 812f)
			{
				mapPosition.Y = 812f;
				mapScroll.Y = 0f;
			}
			if (mapPosition.Y < -919f)
			{
				mapPosition.Y = -919f;
				mapScroll.Y = 0f;
			}
		}

		/// <summary>
		/// Either branch sets X to 320 minus the vehicle's map X, and Y to 196 minus its map Y.
		/// This draws the vehicle at x 320 and y 223 of the page, after the 27-px header offset.
		/// Example: vehicle (100, -50) gives (220, 246), then the result is clamped.
		/// </summary>
		private void CenterMap()
		{
			mapPosition = new Vector2(-1024f, -813f) + vehicleMapPosition - new Vector2(320f, 196f);
			if (vehicleMapPosition.X > 0f)
			{
				mapPosition.X = (vehicleMapPosition.X - 320f) * -1f;
			}
			else
			{
				mapPosition.X = vehicleMapPosition.X * -1f + 320f;
			}
			if (vehicleMapPosition.Y > 0f)
			{
				mapPosition.Y = (vehicleMapPosition.Y - 196f) * -1f;
			}
			else
			{
				mapPosition.Y = vehicleMapPosition.Y * -1f + 196f;
			}
			ClampMap();
		}

		/// <summary>
		/// True only while logged in and after the boot display has finished.
		/// </summary>
		public bool IsSessionActive()
		{
			if (isLoggedIn)
			{
				if (bootTicks > 0)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clickable rectangle registered by AddHotSpot. State holds a page number, 0 or 100, and
		/// Command is the string passed to HandleCommand.
		/// </summary>
		private class HotSpot
		{
			public Vector2 Position;

			public ushort Width;

			public ushort Height;

			public ushort State;

			public string Command;
		}

		/// <summary>
		/// Built by LoadTrains from trains whose code was not yet listed. Name is the train label
		/// with StringTable.Ub() replaced by UC().
		/// </summary>
		private class StationItem
		{
			public string Code;

			public ushort Rank;

			public string Name;
		}

		/// <summary>
		/// One parsed service entry. Label joins the third and fourth fields with StringTable.UB().
		/// </summary>
		private class TrainItem
		{
			public string Code;

			public string Destination;

			public string Label;
		}

		/// <summary>
		/// One parsed stop. Status is filled with the clock time when the vehicle departs from that
		/// stop.
		/// </summary>
		private class StopItem
		{
			public string Destination;

			public string Note;

			public string Status;

			public string Time;
		}

		/// <summary>
		/// One announcement line. Player is created from the loaded sound and is started or stopped
		/// by the Pv command.
		/// </summary>
		private class AnnouncementItem
		{
			public string Message;

			public string Title;

			public SoundEffectInstance Player;
		}

		/// <summary>
		/// One map file found under dataFolder, with the paths of its matching images. Image paths
		/// stay at their StringTable.Text48() starting value when no image matched.
		/// </summary>
		private class MapEntry
		{
			public string Title;

			public string FilePath;

			public string ThumbnailPath;

			public string LargePath;

			public string DetailPath;
		}
	}
}
