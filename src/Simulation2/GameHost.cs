using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Scenery;

namespace Simulation2
{
	internal class GameHost
	{
		private readonly ContentManager content;
		private readonly GraphicsDeviceManager graphics;
		private readonly CryptoHelper crypto;
		private readonly SimulationContext context;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
		private readonly List<string> settingOrder = new List<string>();
		private readonly HashSet<string> changedSettings = new HashSet<string>();
		private readonly object stateLock = new object();
		private HttpClient http;

		private SpriteFont menuFont;
		private SpriteFont smallFont;
		private Texture2D pixel;
		private SpriteBatch spriteBatch;
		private KeyboardState previousKeys;
		private MouseState previousMouse;

		private int state;
		private bool busy;
		private int menuSelection;
		private int menuPage;
		private int menuCursor;
		private int pendingConfirm;
		private bool resolutionPending;
		private string[] routeFolders = new string[0];
		private string[] drives = new string[0];
		private string chosenRoute;
		private string currentRoute = StringTable.Text48();
		private Dictionary<string, string> routeInfo = new Dictionary<string, string>();
		private List<DialogLine> timetable = new List<DialogLine>();
		private Dictionary<short, Vector3> routePoints = new Dictionary<short, Vector3>();

		private string loadingText = StringTable.Text48();
		private int loadingProgress;
		private string messageText = StringTable.Text48();
		private float messageSeconds;
		private bool messageConfirm;
		private int messageKind;

		public GameHost(ContentManager content, GraphicsDeviceManager graphics, CryptoHelper crypto, SimulationContext context, JoystickInput joystick)
		{
			this.content = content;
			this.graphics = graphics;
			this.crypto = crypto;
			this.context = context;
			PendingTimeUpdate = StringTable.Text48();
			PendingWorldData = StringTable.Text48();
			RequestedRoute = StringTable.Text48();
			LoadedRoute = StringTable.Text48();
			ReadSettingsFile();
			ServerStandIn.StartIfLocal(GetSetting(StringTable.SettingServer()));
		}

		#region Menu

		public Texture2D CursorTexture { get; private set; }

		public float TransitionAlpha { get; set; }

		public bool IsTransitioning { get; set; }

		public bool ShowGameList { get; set; }

		public bool HasGameList
		{
			get { return routeFolders.Length > 0; }
		}

		public void Initialize()
		{
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
			menuFont = content.Load<SpriteFont>(StringTable.MenuFontName());
			smallFont = content.Load<SpriteFont>(StringTable.MenuSmallFontName());
			CursorTexture = content.Load<Texture2D>(StringTable.MenuCursorTexture());
			pixel = new Texture2D(graphics.GraphicsDevice, 1, 1);
			pixel.SetData(new[] { Color.White });
			ApplyResolution();
		}

		public Vector2 MeasureCentered(SpriteFont font, string text, int width, int height, float scale)
		{
			Vector2 size = font.MeasureString(text) * scale;
			return new Vector2((width - size.X) / 2f, (height - size.Y) / 2f);
		}

		public int GetMenuSelection()
		{
			return menuSelection;
		}

		public void ResetMenu(int page)
		{
			menuPage = page;
			menuCursor = 0;
			menuSelection = 0;
			loadingProgress = 0;
			loadingText = StringTable.Text48();
		}

		public void SetLoadingText(string text)
		{
			loadingText = text;
		}

		public void SetProgress(ushort step)
		{
			loadingProgress = Math.Min(100, loadingProgress + step);
		}

		public void ShowMessage(string text)
		{
			messageText = text;
			messageSeconds = 5f;
			messageConfirm = false;
			messageKind = 0;
		}

		public void ShowMessage(int id, int seconds, bool confirm, int kind)
		{
			messageText = context.GameWorld.Translate(StringTable.MenuMessageKey() + id);
			messageSeconds = seconds < 0 ? float.MaxValue : seconds;
			messageConfirm = confirm;
			messageKind = kind;
		}

		public void ShowError(int id)
		{
			ShowMessage(id, -1, false, 1);
		}

		public void ShowNotice(string text)
		{
			DrawPanel(text, new Color(120, 20, 20));
		}

		public void UpdateMenu(KeyboardState keys, MouseState mouse, float seconds)
		{
			if (messageSeconds > 0f && messageSeconds != float.MaxValue)
				messageSeconds -= seconds;
			if (resolutionPending)
			{
				resolutionPending = false;
				ApplyResolution();
			}
			if (busy)
			{
				previousKeys = keys;
				previousMouse = mouse;
				return;
			}
			if (ShowGameList)
			{
				ShowGameList = false;
				menuPage = 1;
				menuCursor = 0;
			}
			string[] items = MenuItems();
			bool clicked = mouse.LeftButton == ButtonState.Pressed && previousMouse.LeftButton == ButtonState.Released;
			for (int i = 0; i < items.Length; i++)
				if (ItemBounds(i).Contains(mouse.X, mouse.Y) && (mouse.X != previousMouse.X || mouse.Y != previousMouse.Y || clicked))
					menuCursor = i;
			if (Pressed(keys, Keys.Down))
				menuCursor = (menuCursor + 1) % items.Length;
			if (Pressed(keys, Keys.Up))
				menuCursor = (menuCursor + items.Length - 1) % items.Length;
			if (messageSeconds > 0f && (Pressed(keys, Keys.Enter) || Pressed(keys, Keys.Escape) || clicked))
			{
				if (messageConfirm)
					SetState(Pressed(keys, Keys.Escape) ? 21 : 20);
				messageSeconds = 0f;
			}
			else if (Pressed(keys, Keys.Enter) || (clicked && ItemBounds(menuCursor).Contains(mouse.X, mouse.Y)))
				ChooseItem(menuCursor);
			else if (Pressed(keys, Keys.Escape) && menuPage != 0)
				SetState(1);
			previousKeys = keys;
			previousMouse = mouse;
		}

		public void DrawMenu()
		{
			Viewport view = graphics.GraphicsDevice.Viewport;
			spriteBatch.Begin();
			spriteBatch.DrawString(menuFont, StringTable.LookupString1759(), new Vector2(60, 40), Color.White);
			if (busy)
			{
				spriteBatch.DrawString(smallFont, loadingText, new Vector2(60, view.Height - 90), Color.White);
				spriteBatch.Draw(pixel, new Rectangle(60, view.Height - 60, view.Width - 120, 12), Color.DimGray);
				spriteBatch.Draw(pixel, new Rectangle(60, view.Height - 60, (view.Width - 120) * loadingProgress / 100, 12), Color.Orange);
			}
			else
			{
				string[] items = MenuItems();
				for (int i = 0; i < items.Length; i++)
				{
					Rectangle box = ItemBounds(i);
					spriteBatch.Draw(pixel, box, i == menuCursor ? new Color(200, 120, 0) : new Color(40, 40, 40));
					spriteBatch.DrawString(smallFont, items[i], new Vector2(box.X, box.Y) + MeasureCentered(smallFont, items[i], box.Width, box.Height, 1f), Color.White);
				}
				if (menuPage == 4)
					spriteBatch.DrawString(smallFont, string.Join(StringTable.Text343(), InfoText().Split('\n').Select(line => GeometryUtil.WrapText(smallFont, line, view.Width - 420, 1f))), new Vector2(360, 120), Color.White);
				MouseState mouse = Mouse.GetState();
				spriteBatch.Draw(CursorTexture, new Vector2(mouse.X, mouse.Y), Color.White);
			}
			spriteBatch.End();
			if (messageSeconds > 0f)
				DrawPanel(messageText, messageKind == 1 ? new Color(120, 20, 20) : new Color(20, 60, 120));
		}

		public void DrawPauseMenu(MouseState mouse)
		{
			Viewport view = graphics.GraphicsDevice.Viewport;
			string[] items = { StringTable.MenuContinue(), StringTable.MenuEndDrive() };
			spriteBatch.Begin();
			spriteBatch.Draw(pixel, new Rectangle(0, 0, view.Width, view.Height), Color.Black * 0.5f);
			for (int i = 0; i < items.Length; i++)
			{
				Rectangle box = new Rectangle(view.Width / 2 - 150, view.Height / 2 - 60 + i * 70, 300, 50);
				bool hover = box.Contains(mouse.X, mouse.Y);
				spriteBatch.Draw(pixel, box, hover ? new Color(200, 120, 0) : new Color(40, 40, 40));
				spriteBatch.DrawString(smallFont, items[i], new Vector2(box.X, box.Y) + MeasureCentered(smallFont, items[i], box.Width, box.Height, 1f), Color.White);
				if (hover && mouse.LeftButton == ButtonState.Pressed && previousMouse.LeftButton == ButtonState.Released)
					SetState(i == 0 ? 499 : 498);
			}
			spriteBatch.Draw(CursorTexture, new Vector2(mouse.X, mouse.Y), Color.White);
			spriteBatch.End();
			previousMouse = mouse;
		}

		public void DrawFade(bool toBlack)
		{
			Viewport view = graphics.GraphicsDevice.Viewport;
			float alpha = MathHelper.Clamp(toBlack ? 1f - TransitionAlpha : TransitionAlpha, 0f, 1f);
			spriteBatch.Begin();
			spriteBatch.Draw(pixel, new Rectangle(0, 0, view.Width, view.Height), Color.Black * alpha);
			spriteBatch.End();
		}

		private void DrawPanel(string text, Color background)
		{
			Viewport view = graphics.GraphicsDevice.Viewport;
			Vector2 size = smallFont.MeasureString(text);
			Rectangle box = new Rectangle((int)(view.Width - size.X) / 2 - 20, view.Height / 3, (int)size.X + 40, (int)size.Y + 30);
			spriteBatch.Begin();
			spriteBatch.Draw(pixel, box, background * 0.9f);
			spriteBatch.DrawString(smallFont, text, new Vector2(box.X + 20, box.Y + 15), Color.White);
			spriteBatch.End();
		}

		private bool Pressed(KeyboardState keys, Keys key)
		{
			return keys.IsKeyDown(key) && previousKeys.IsKeyUp(key);
		}

		private Rectangle ItemBounds(int index)
		{
			return new Rectangle(60, 120 + index * 44, 260, 36);
		}

		private string[] MenuItems()
		{
			switch (menuPage)
			{
				case 1:
					return routeFolders.Concat(new[] { StringTable.MenuBack() }).ToArray();
				case 2:
					return drives.Select(d => d.Split('/')[0]).Concat(new[] { StringTable.MenuBack() }).ToArray();
				case 3:
					return new[]
					{
						StringTable.MenuWeather() + GetSetting(StringTable.LookupString1774()),
						StringTable.MenuBloom() + GetSetting(StringTable.SettingBloom()),
						StringTable.MenuTraffic() + GetSetting(StringTable.SettingTrafficDensity()),
						StringTable.MenuCareer() + GetSetting(StringTable.SettingCareer()),
						StringTable.MenuBack()
					};
				case 4:
					return new[] { StringTable.MenuBack() };
				default:
					return new[] { StringTable.MenuDrive(), StringTable.MenuOptions(), StringTable.MenuInfo(), StringTable.MenuQuit() };
			}
		}

		private void ChooseItem(int index)
		{
			string[] items = MenuItems();
			if (items[index] == StringTable.MenuBack())
			{
				SetState(menuPage == 3 ? 4 : 1);
				return;
			}
			switch (menuPage)
			{
				case 0:
					if (index == 0) SetState(6);
					else if (index == 1) { menuPage = 3; menuCursor = 0; }
					else if (index == 2) SetState(5);
					else { pendingConfirm = 11; ShowMessage(11, -1, true, 0); }
					break;
				case 1:
					chosenRoute = routeFolders[index];
					drives = ReadLines(Path.Combine(RouteFolder(chosenRoute), StringTable.RouteDrivesFile()));
					menuPage = 2;
					menuCursor = 0;
					break;
				case 2:
					SetSetting(StringTable.SettingRoute(), chosenRoute);
					SetSetting(StringTable.SettingDrive(), index.ToString(CultureInfo.InvariantCulture));
					SaveSettings();
					busy = true;
					loadingProgress = 0;
					loadingText = context.GameWorld.Translate(StringTable.MenuLoadingKey());
					SetState(3);
					break;
				case 3:
					string[] keys = { StringTable.LookupString1774(), StringTable.SettingBloom(), StringTable.SettingTrafficDensity(), StringTable.SettingCareer() };
					int[] counts = { 8, 2, 11, 2 };
					int value = (int)SettingNumber(keys[index], 0f);
					if (index == 2) value = (int)Math.Round(SettingNumber(keys[index], 0f) * 10f);
					value = (value + 1) % counts[index];
					SetSetting(keys[index], index == 2 ? (value / 10f).ToString(CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture));
					break;
			}
		}

		private string InfoText()
		{
			string route = GetSetting(StringTable.SettingRoute());
			return route == StringTable.Text48() ? StringTable.Text48() : ReadFileText(Path.Combine(RouteFolder(route), StringTable.RouteInfoTextFile()));
		}

		#endregion

		#region State

		public string PendingWorldData { get; set; }

		public string PendingTimeUpdate { get; set; }

		public bool ReuseContent
		{
			get { return SettingNumber(StringTable.SettingReuseContent(), 1f) == 1f; }
		}

		public int GetState()
		{
			lock (stateLock)
				return state;
		}

		public void SetState(int value)
		{
			lock (stateLock)
				state = value;
		}

		public void SetBusy(bool value)
		{
			busy = value;
		}

		public bool IsReady()
		{
			return !busy && GetState() == 0;
		}

		public void HandleBackRequest()
		{
			SetState(0);
			if (menuPage == 3)
				ReadSettingsFile();
			menuPage = menuPage == 2 ? 1 : 0;
			menuCursor = 0;
		}

		public void HandleOptionsRequest()
		{
			SetState(0);
			SaveSettings();
			resolutionPending = true;
			menuPage = 0;
			menuCursor = 0;
		}

		public void HandleInfoRequest()
		{
			SetState(0);
			menuPage = 4;
			menuCursor = 0;
		}

		public void HandleGameListRequest()
		{
			SetState(0);
			string folder = ResolvePath(StringTable.LookupString1224());
			routeFolders = Directory.Exists(folder)
				? Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray()
				: new string[0];
			menuPage = 1;
			menuCursor = 0;
		}

		public void ConfirmAction()
		{
			menuSelection = pendingConfirm;
			pendingConfirm = 0;
		}

		public void CancelAction()
		{
			pendingConfirm = 0;
		}

		#endregion

		#region Settings

		public bool SettingsError { get; set; }

		public void LoadSettings()
		{
			SettingsError = !ReadSettingsFile();
		}

		public string GetSetting(string key)
		{
			string value;
			return settings.TryGetValue(key, out value) ? value : StringTable.Text48();
		}

		public string[] GetSettings(ushort[] ids)
		{
			return ids.Select(id => GetSetting(StringTable.SettingCabPrefix() + id)).ToArray();
		}

		public void SetSettings(ushort[] ids, string[] values)
		{
			for (int i = 0; i < ids.Length; i++)
				SetSetting(StringTable.SettingCabPrefix() + ids[i], values[i]);
			SaveSettings();
		}

		public string GetTimeSettings()
		{
			return GetSetting(StringTable.SettingTime());
		}

		public void ApplyTimeSettings()
		{
			if (TimeMode() == 1)
				context.Clock.cas = DateTime.Now;
		}

		public bool UseFixedTime
		{
			get { return TimeMode() == 2; }
		}

		public DateTime FixedTime
		{
			get
			{
				int[] parts = GetTimeSettings().Split('_').Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray();
				return new DateTime(parts[2], parts[1], parts[0], parts[3], parts[4], parts[5]);
			}
		}

		public DateTime CurrentTime
		{
			get { return context.Clock.cas; }
		}

		public string GetTimestamp()
		{
			return context.Clock.cas.ToString(StringTable.TimestampFormat(), CultureInfo.InvariantCulture);
		}

		public Vector2 GetResolution()
		{
			string[] size = GetSetting(StringTable.SettingResolution()).Split('x');
			int width, height;
			if (size.Length == 2 && int.TryParse(size[0], out width) && int.TryParse(size[1], out height))
				return new Vector2(width, height);
			return new Vector2(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
		}

		public bool CameraFollowsSteering
		{
			get { return SettingNumber(StringTable.SettingCameraSteering(), 1f) == 1f; }
		}

		public float GetViewDistance()
		{
			return SettingNumber(StringTable.SettingViewDistance(), 2000f);
		}

		public int GetDrawDistance()
		{
			return (int)SettingNumber(StringTable.SettingDrawDistance(), 1500f);
		}

		public ushort DetailLevel
		{
			get { return (ushort)MathHelper.Clamp(SettingNumber(StringTable.SettingDetail(), 2f), 0f, 3f); }
		}

		public bool UseMipmaps
		{
			get { return DetailLevel >= 2; }
		}

		public bool BloomEnabled
		{
			get { return SettingNumber(StringTable.SettingBloom(), 0f) == 1f; }
		}

		public int AntiAliasing
		{
			get { return (int)MathHelper.Clamp(SettingNumber(StringTable.SettingAntiAliasing(), 0f), 0f, 3f); }
		}

		public int GetMultiSampleCount()
		{
			return AntiAliasing == 0 ? 0 : 1 << AntiAliasing;
		}

		public float TrafficDensity
		{
			get { return MathHelper.Clamp(SettingNumber(StringTable.SettingTrafficDensity(), 0.5f), 0f, 1f); }
		}

		public ushort TrafficLimit
		{
			get { return (ushort)SettingNumber(StringTable.SettingTrafficLimit(), 40f); }
		}

		public int ControlMode { get; set; }

		public int DefaultControlMode
		{
			get { return (int)SettingNumber(StringTable.SettingControlMode(), 0f); }
		}

		public bool AutoCenterSteering
		{
			get { return SettingNumber(StringTable.SettingAutoCenter(), 1f) == 1f; }
		}

		public bool AutoMirrorView
		{
			get { return SettingNumber(StringTable.SettingAutoMirror(), 1f) == 1f; }
		}

		public bool EditorEnabled
		{
			get { return SettingNumber(StringTable.SettingEditor(), 0f) == 1f; }
		}

		public bool CanEdit()
		{
			string folder = RouteFolder(currentRoute);
			return currentRoute != StringTable.Text48() && Directory.Exists(folder)
				&& !File.Exists(Path.Combine(folder, StringTable.RouteLockedFile()));
		}

		public bool IsCareerMode()
		{
			return SettingNumber(StringTable.SettingCareer(), 0f) == 1f;
		}

		public bool IsOnlineSession
		{
			get { return SettingNumber(StringTable.SettingOnline(), 0f) == 1f; }
		}

		public string GetJoystickName()
		{
			return GetSetting(StringTable.JoystickNameKey());
		}

		public char GongVariant
		{
			get { string value = GetSetting(StringTable.SettingGong()); return value.Length > 0 ? value[0] : '1'; }
		}

		public string VoiceFolder
		{
			get { return GetSetting(StringTable.SettingVoice()); }
		}

		public int NextStopAnnouncement
		{
			get { return (int)SettingNumber(StringTable.SettingAnnounceNext(), 1f); }
		}

		public int CurrentStopAnnouncement
		{
			get { return (int)SettingNumber(StringTable.SettingAnnounceCurrent(), 1f); }
		}

		public ushort GetDoorSide()
		{
			return (ushort)MathHelper.Clamp(SettingNumber(StringTable.SettingDoorSide(), 0f), 0f, 2f);
		}

		public bool LoadSecondUnit
		{
			get { return SettingNumber(StringTable.SettingSecondUnit(), 0f) == 1f; }
		}

		public string GetFleetStyle()
		{
			return RouteValue(StringTable.RouteFleetStyle());
		}

		public bool AllowModifiedVehicles
		{
			get { return !IsOnlineSession; }
		}

		public void ReportModifiedVehicle()
		{
			SendStatus(StringTable.StatusModifiedVehicle() + GetVehicleName() + StringTable.LookupString1283() + GetClientTag());
			SetState(2000);
		}

		public void ReportCheckpoint()
		{
			SendStatus(StringTable.StatusCheckpoint() + GetRouteName() + StringTable.LookupString1283() + GetTimestamp() + StringTable.LookupString1283() + GetClientTag());
		}

		public string GetClientTag()
		{
			return GetSetting(StringTable.SettingPlayer());
		}

		public string GetDriverName()
		{
			return GetSetting(StringTable.SettingDriverName());
		}

		public void ApplyValues(float[] values)
		{
			if (values == null || !IsCareerMode())
				return;
			List<string> vehicles = GetSetting(StringTable.SettingCareerTotals()).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			int vehicle = vehicles.FindIndex(v => v.Split('_')[0] == values[0].ToString(CultureInfo.InvariantCulture));
			string[] stored = vehicle < 0 ? new string[0] : vehicles[vehicle].Split('_');
			float[] totals = new float[Math.Max(stored.Length, values.Length)];
			float value;
			for (int i = 0; i < totals.Length; i++)
				totals[i] = (i > 0 && i < stored.Length && float.TryParse(stored[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f) + (i < values.Length ? values[i] : 0f);
			if (vehicle >= 0)
				vehicles.RemoveAt(vehicle);
			vehicles.Add(string.Join(StringTable.LookupString1283(), totals.Select(t => t.ToString(CultureInfo.InvariantCulture))));
			SetSetting(StringTable.SettingCareerTotals(), string.Join('|', vehicles));
			SaveSettings();
		}

		private int TimeMode()
		{
			string[] parts = GetTimeSettings().Split('_');
			int mode;
			return parts.Length == 7 && int.TryParse(parts[6], out mode) ? mode : 0;
		}

		private float SettingNumber(string key, float fallback)
		{
			float value;
			return float.TryParse(GetSetting(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		private void SetSetting(string key, string value)
		{
			if (!settings.ContainsKey(key))
				settingOrder.Add(key);
			settings[key] = value;
			changedSettings.Add(key);
		}

		private bool ReadSettingsFile()
		{
			string path = Path.Combine(DataRoot, StringTable.SettingsFilePath());
			if (!File.Exists(path))
				return false;
			settings.Clear();
			settingOrder.Clear();
			foreach (string line in File.ReadAllLines(path))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					SetSetting(line.Substring(0, split).Trim(), line.Substring(split + 1).Trim());
			}
			changedSettings.Clear();
			if (GetTimeSettings().Split('_').Length != 7)
				return false;
			try
			{
				DateTime start = FixedTime;
				return true;
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentOutOfRangeException)
			{
				return false;
			}
		}

		private void SaveSettings()
		{
			Dictionary<string, string> changes = changedSettings.ToDictionary(k => k, k => settings[k]);
			ReadSettingsFile();
			foreach (KeyValuePair<string, string> change in changes)
				SetSetting(change.Key, change.Value);
			File.WriteAllLines(Path.Combine(DataRoot, StringTable.SettingsFilePath()), settingOrder.Select(k => k + '=' + settings[k]));
		}

		private void ApplyResolution()
		{
			Vector2 size = GetResolution();
			graphics.PreferredBackBufferWidth = (int)size.X;
			graphics.PreferredBackBufferHeight = (int)size.Y;
			graphics.IsFullScreen = SettingNumber(StringTable.SettingFullScreen(), 0f) == 1f;
			graphics.PreferMultiSampling = GetMultiSampleCount() > 0;
			graphics.ApplyChanges();
		}

		#endregion

		#region Route and vehicle

		public string RequestedRoute { get; private set; }

		public string LoadedRoute { get; private set; }

		public ushort VariantIndex
		{
			get { return (ushort)SettingNumber(StringTable.SettingVariant(), 0f); }
		}

		public short ScenarioId
		{
			get { return (short)SettingNumber(StringTable.SettingScenario(), 0f); }
		}

		public bool HasCustomSkin()
		{
			return SettingNumber(StringTable.SettingCustomSkin(), 0f) == 1f;
		}

		public string VehicleId
		{
			get { return GetSetting(StringTable.SettingVehicleId()); }
		}

		public ushort RouteStyle
		{
			get { ushort style; return ushort.TryParse(RouteValue(StringTable.RouteStyleKey()), out style) ? style : (ushort)0; }
		}

		public int DayStartHour
		{
			get { int hour; return int.TryParse(RouteValue(StringTable.RouteDayStart()), out hour) ? hour : 5; }
		}

		public int DayEndHour
		{
			get { int hour; return int.TryParse(RouteValue(StringTable.RouteDayEnd()), out hour) ? hour : 22; }
		}

		public string GetSelectedRoute()
		{
			string route = GetSetting(StringTable.SettingRoute());
			string[] list = ReadLines(Path.Combine(RouteFolder(route), StringTable.RouteDrivesFile()));
			int index = (int)SettingNumber(StringTable.SettingDrive(), 0f);
			if (list.Length == 0)
				return StringTable.Text48();
			List<string> fields = list[Math.Min(index, list.Length - 1)].Split('/').ToList();
			fields.Insert(5, route);
			RequestedRoute = route;
			return string.Join(StringTable.Text138(), fields);
		}

		public string[] LoadRouteInfo(string route)
		{
			string folder = RouteFolder(route);
			string[] sections = EditorFile(folder, StringTable.GetString602()).Split('|');
			string[] parts =
			{
				ReadFileText(Path.Combine(folder, StringTable.Text2381())), sections.Length > 3 ? sections[3] : StringTable.Text48(),
				ReadFileText(Path.Combine(folder, StringTable.RouteSignalsFile())), EditorFile(folder, StringTable.LookupString1532()),
				ReadFileText(Path.Combine(folder, StringTable.LookupString1226())), ReadFileText(Path.Combine(folder, StringTable.RouteSurfacesFile())),
				EditorFile(folder, StringTable.LookupString1536()), sections.Length > 2 ? sections[2] : StringTable.Text48(),
				ReadFileText(Path.Combine(folder, StringTable.LookupString1225())), sections[0]
			};
			routeInfo = new Dictionary<string, string>();
			foreach (string line in ReadFileText(Path.Combine(folder, StringTable.RouteInfoFile())).Split('\n'))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					routeInfo[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
			}
			timetable = ReadLines(Path.Combine(folder, StringTable.RouteTimetableFile())).Select(ParseTimetableLine).ToList();
			routePoints = new Dictionary<short, Vector3>();
			foreach (string line in ReadLines(Path.Combine(folder, StringTable.RoutePointsFile())))
			{
				string[] p = line.Split('/');
				routePoints[short.Parse(p[0], CultureInfo.InvariantCulture)] = new Vector3(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture));
			}
			LoadedRoute = currentRoute;
			currentRoute = route;
			return parts;
		}

		public string GetRouteName()
		{
			return currentRoute;
		}

		public string GetVehicleName(string folder = null)
		{
			if (folder == null)
			{
				string[] record = GetSelectedRoute().Split('/');
				folder = record.Length > 4 ? record[4] : StringTable.Text48();
			}
			string name = folder.Replace(StringTable.GetString603(), StringTable.Text48());
			string title = ReadFileText(ResolvePath(Path.Combine(StringTable.VehiclesFolder() + name, StringTable.VehicleNameFile()))).Trim();
			return title == StringTable.Text48() ? name : title;
		}

		public float[] GetVehicleParameters()
		{
			string[] record = GetSelectedRoute().Split('/');
			string name = record.Length > 4 ? record[4].Replace(StringTable.GetString603(), StringTable.Text48()) : StringTable.Text48();
			return ReadFileText(ResolvePath(Path.Combine(StringTable.VehiclesFolder() + name, StringTable.VehicleParametersFile())))
				.Split(new[] { '_', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
		}

		public List<DialogLine> GetTimetable()
		{
			return timetable;
		}

		public DialogLine GetLineInfo(string line, string variant)
		{
			return timetable.FirstOrDefault(l => l.Speaker == line && l.Title == variant);
		}

		public int ResolveRoute(string line, string variant)
		{
			return timetable.FindIndex(l => l.Speaker == line && l.Title == variant);
		}

		public string GetLine(string line, string variant)
		{
			DialogLine info = GetLineInfo(line, variant);
			return info == null ? StringTable.Text48() + '@' + StringTable.Text48() + '@' + line : info.Body + '@' + info.Subtitle + '@' + info.Speaker;
		}

		public string GetLineData(string line, string variant)
		{
			return ReadFileText(Path.Combine(RouteFolder(currentRoute), StringTable.RouteLinesFolder(), line + StringTable.Text249() + variant + StringTable.LineFileExtension()));
		}

		public string GetRoutePoints(string line, string variant)
		{
			DialogLine info = GetLineInfo(line, variant);
			return info == null ? StringTable.Text48() : info.Sound;
		}

		public Vector3 GetPointPosition(short id)
		{
			Vector3 position;
			return routePoints.TryGetValue(id, out position) ? position : Vector3.Zero;
		}

		public float GetDwellTime(string line, string variant)
		{
			DialogLine info = GetLineInfo(line, variant);
			return info == null ? 20f : info.Duration;
		}

		public float[] GetStopPoint(int node, string line, string variant, short index)
		{
			DialogLine info = GetLineInfo(line, variant);
			if (info == null || info.StopPoints == null || index >= info.StopPoints.Length)
				return new float[] { node, 0f };
			string[] stop = info.StopPoints[index].Split(':');
			return new float[] { float.Parse(stop[0], CultureInfo.InvariantCulture), stop.Length > 1 ? float.Parse(stop[1], CultureInfo.InvariantCulture) : 0f };
		}

		public int GetFare(string line, string variant)
		{
			DialogLine info = GetLineInfo(line, variant);
			return info == null ? -1 : info.Priority;
		}

		public bool IsNightLine(string line)
		{
			return RouteValue(StringTable.RouteNightLines()).Split(',').Contains(line);
		}

		public bool HasWeekendService(string line)
		{
			return RouteValue(StringTable.RouteWeekendLines()).Split(',').Contains(line);
		}

		public string GetServiceList()
		{
			return string.Join(StringTable.Text342(), timetable.Select(l => l.Speaker + '/' + l.Title + '/' + l.Body + '/' + l.Subtitle));
		}

		private DialogLine ParseTimetableLine(string text)
		{
			string[] f = text.Split('/');
			DialogLine line = new DialogLine(f[0], f[1], f[2], f[3], StringTable.Text48());
			line.Counts = Numbers(f[4]);
			line.Widths = Numbers(f[5]);
			line.StopPoints = f[6].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			line.Category = f[7];
			line.Rewards = Numbers(f[8]);
			line.Duration = int.Parse(f[9], CultureInfo.InvariantCulture);
			line.Priority = int.Parse(f[10], CultureInfo.InvariantCulture);
			line.Tag = f[11];
			line.Footer = f[12];
			line.Labels = f[13].Split(',');
			line.Options = f[14].Split(',');
			line.Sound = string.Join(StringTable.Text138(), f.Skip(15));
			return line;
		}

		private static int[] Numbers(string list)
		{
			return list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n, CultureInfo.InvariantCulture)).ToArray();
		}

		private string RouteValue(string key)
		{
			string value;
			return routeInfo.TryGetValue(key, out value) ? value : StringTable.Text48();
		}

		private static string EditorFile(string folder, string key)
		{
			return ReadFileText(Path.Combine(folder, key.Split(':')[0] + StringTable.RouteDataFileExtension()));
		}

		private string RouteFolder(string route)
		{
			return ResolvePath(StringTable.LookupString1224() + route.Replace(StringTable.GetString603(), StringTable.Text48()));
		}

		#endregion

		#region Files

		public string DataRoot
		{
			get { return AppContext.BaseDirectory; }
		}

		public string ContentRoot
		{
			get { return AppContext.BaseDirectory; }
		}

		public string ResolvePath(string path)
		{
			return Path.Combine(DataRoot, StringTable.DataFolder(), path);
		}

		public string ReadFile(string path)
		{
			return ReadFileText(ResolvePath(path));
		}

		public void SetText(string name, string text, string folder)
		{
			string path = Path.Combine(RouteFolder(currentRoute), folder, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		public void ClearText(string name, string folder)
		{
			string path = Path.Combine(RouteFolder(currentRoute), folder, name);
			if (File.Exists(path))
				File.Delete(path);
		}

		public void WriteFile(string text, string folder, string name)
		{
			string path = ResolvePath(Path.Combine(folder, name));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
		}

		public void WriteRecord(string record)
		{
			File.AppendAllText(ResolvePath(StringTable.CareerRecordsFile()), record + Environment.NewLine);
		}

		private static string ReadFileText(string path)
		{
			return File.Exists(path) ? File.ReadAllText(path).Replace(StringTable.GetString528(), StringTable.NewLine()) : StringTable.Text48();
		}

		private static string[] ReadLines(string path)
		{
			return File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Trim().Length > 0).ToArray() : new string[0];
		}

		#endregion

		#region Server

		public string Encode(string text)
		{
			return crypto.Encode(text);
		}

		public void SendStatus(string message)
		{
			try
			{
				Client().PostAsync(ServerAddress() + StringTable.ServerStatusPath(), new StringContent(message, Encoding.UTF8));
			}
			catch (InvalidOperationException)
			{
			}
			catch (UriFormatException)
			{
			}
		}

		public string Query(string request, bool encode)
		{
			try
			{
				string query = encode ? Encode(request) : request;
				return Client().GetStringAsync(ServerAddress() + query).GetAwaiter().GetResult();
			}
			catch (HttpRequestException)
			{
				return StringTable.Text48();
			}
			catch (System.Threading.Tasks.TaskCanceledException)
			{
				return StringTable.Text48();
			}
			catch (InvalidOperationException)
			{
				return StringTable.Text48();
			}
			catch (UriFormatException)
			{
				return StringTable.Text48();
			}
		}

		private string ServerAddress()
		{
			return StringTable.ServerScheme() + GetSetting(StringTable.SettingServer()) + StringTable.Text138();
		}

		private HttpClient Client()
		{
			if (http == null)
				http = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
			return http;
		}

		#endregion
	}
}
