/*
 * Hosts a MonoGame driving simulation with three modes (menu and loading, driving, and a level
 * editor), and splits the work between the game loop and a background thread. Update polls
 * keyboard, mouse and joystick, moves the simulated clock forward one second per real second and
 * then runs the logic of the current mode. Draw renders the scene to offscreen targets for water,
 * cabin mirrors and the main view, adds optional bloom and then puts the frame together.
 * NacitaciVlakno wakes about once a second and reacts to numeric state codes read from zatizeni:
 * it loads a route, builds the renderers and the simulation object, sends periodic status and runs
 * editor save commands. The two sides share fields such as stav, stavEditoru, obsahNacten and the
 * renderer references, and Driving mode needs the objects that only a finished route load creates.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Scenery;
using Simulation;
using Simulation2;

namespace JalnoNex
{
    /// <summary>
    /// Game subclass that owns every renderer and subsystem and passes the shared SimulationContext
    /// to each of them. The mode field stav decides which branch of Update, Draw and the loading
    /// thread runs.
    /// </summary>
    public class Hra : Game
    {
        /// <summary>
        /// Simulation object picked from slhodnota during a route load (DrivingScreen,
        /// DrivingScreen2 or GameScene). It stays null until the first load, so every Driving-mode
        /// path depends on that load having finished.
        /// </summary>
        IGameScreen simulace;
        /// <summary>
        /// Context shared by all subsystems; its Clock, Light and Camera are read and written by
        /// both the game thread and the loading thread.
        /// </summary>
        SimulationContext kontext;
        CryptoHelper sifrovani;
        JoystickInput joystick;
        HudRenderer hud;
        GameScreen scena;
        LevelEditor editor;
        SceneryRenderer krajina;
        TrafficRenderer doprava;
        GameHost zatizeni;
        EntityQueries entity;
        SurfaceRenderer povrch;
        TerrainMap teren;
        SkyboxRenderer obloha;
        DistanceGauge meridlo;
        RoadBuilder silnice;
        /// <summary>
        /// Last GameTime seen by Update, kept so the drawing helpers can pass the elapsed
        /// milliseconds divided by 100 to teren.Draw.
        /// </summary>
        GameTime casHry;
        /// <summary>
        /// Background worker running NacitaciVlakno; its priority is raised to Highest during a
        /// route load and set back to Normal afterwards.
        /// </summary>
        Thread wThread;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Current and previous input snapshots; key actions compare the two so that each one fires
        /// only on the frame the key goes down.
        /// </summary>
        KeyboardState ksClavier;
        MouseState ksMys;
        KeyboardState ksClavierPredchozi;
        MouseState ksMysPredchozi;

        Color pozadiBarva;
        BloomFilter bloomEfekt;
        Texture2D screenshot;
        /// <summary>
        /// Four 256x512 targets for the cabin mirror views; view i is drawn into slot i-1, so the
        /// camera may have at most five views.
        /// </summary>
        RenderTarget2D[] prerendereryZrcadla;
        /// <summary>
        /// Offscreen target for the main scene, created at viewport size during a route load; Draw
        /// and the screenshot capture both blit it to the screen.
        /// </summary>
        RenderTarget2D RenderGlavní;
        RenderTarget2D prerenderZrcatkaLCD;
        RenderTarget2D odrazVody;
        RenderTarget2D lomVody;
        Texture2D bloom;
        /// <summary>
        /// Whole seconds of total game time; when it differs from the previous value, the
        /// once-per-second block in Update runs.
        /// </summary>
        int PocetSekund;
        int PredchoziPocetSekund;
        string[] argumenty;

        /// <summary>
        /// Current mode, written by both threads; it starts in Loading and becomes Driving only
        /// after a route load has finished and the fade has run.
        /// </summary>
        GameMode stav = GameMode.Loading;
        /// <summary>
        /// Anchor position the streamed scenery was last built around; the loading thread rebuilds
        /// once the vehicle moves farther than the view distance from it.
        /// </summary>
        Vector3 predchoziPoziceVozidla = Vector3.Zero;
        /// <summary>
        /// Snapshot of zatizeni.GetState() taken at the start of each loading-thread pass, so every
        /// branch in that pass sees the same code.
        /// </summary>
        int stavOvladani = 0;
        /// <summary>
        /// Countdowns measured in loading-thread passes of about one second: position query every
        /// 30, status every 180 (600 in an online session), editor status every 60.
        /// </summary>
        ushort odpocetPozice = 30;
        ushort odpocetStavu = 180;
        ushort odpocetEditoru = 60;
        /// <summary>
        /// Passes until the next automatic editor export; reset to 1200 each time it fires.
        /// </summary>
        int odpocetExportu = 1200;
        /// <summary>
        /// Seconds left in which Enter saves the captured screenshot; set to 5 by a capture and
        /// counted down once per second in Update.
        /// </summary>
        int pocetTiku = 0;
        /// <summary>
        /// Value read from the route string (index 8) that picks the simulation class (0, 1 or 2)
        /// and is also passed to the scene, camera and HUD.
        /// </summary>
        ushort slhodnota = 0;
        /// <summary>
        /// Editor handshake: 0 means driving, 1 means a build was requested from Update and 2 means
        /// the loading thread has built the editor.
        /// </summary>
        ushort stavEditoru = 0;
        /// <summary>
        /// Fog distance set by the weather at load time; Update eases kontext.Light.mlhaKonec back
        /// to it after the pause effect.
        /// </summary>
        float cilovaMlhaKonec = 0f;
        /// <summary>
        /// Frame time in seconds, used as the step for every time-based update in the frame.
        /// </summary>
        float sekund = 0f;
        /// <summary>
        /// True when the loaded route content is being kept for reuse; the next load then skips the
        /// full scenery build unless the route, weather or variant changed.
        /// </summary>
        bool obsahNacten = false;
        bool skrytUI = false;
        bool menuOtevreno = false;
        /// <summary>
        /// Selects which exit notice Draw shows and whether a final status is sent before the exit
        /// countdown starts.
        /// </summary>
        int typHlaseni = 0;
        bool skrytPanel = false;
        /// <summary>
        /// Latches true on the first frame the window is active and is never reset; the settings
        /// load and the simulation updates wait for it.
        /// </summary>
        bool AplikaceAktivni = false;
        bool nastaveniNactena = false;
        /// <summary>
        /// Weather and variant of the last load, compared with the new request to decide whether
        /// the terrain-dependent renderers must be rebuilt.
        /// </summary>
        string posledniPocasi = StringTable.Text48();
        int posledniVarianta = 0;
        /// <summary>
        /// Seconds until Exit; the loading thread sets it to 7 and the once-per-second block in
        /// Update counts it down.
        /// </summary>
        int odpocetUkonceni = 0;
        bool jeZima = false;

        /// <summary>
        /// Keeps the command-line arguments, raises the process priority and asks for a 1200x670
        /// window with multisampling, a 24-bit depth/8-bit stencil buffer and no vertical sync.
        /// </summary>
        public Hra(string[] args)
        {
            argumenty = args;

            // The Process handle is disposed right after the priority is set; the priority stays
            // on the process.
            using (Process p = Process.GetCurrentProcess())
                p.PriorityClass = ProcessPriorityClass.High;

            graphics = new GraphicsDeviceManager(this);
            graphics.GraphicsProfile = GraphicsProfile.HiDef;

            graphics.PreferredBackBufferWidth = 1200;
            graphics.PreferredBackBufferHeight = 670;
            graphics.IsFullScreen = false;
            graphics.SynchronizeWithVerticalRetrace = false;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            graphics.PreferMultiSampling = true;
        }

        /// <summary>
        /// Builds the subsystems in dependency order, starts the loading thread and allocates the
        /// mirror targets. The aspect ratio passed to the context comes from the preferred back
        /// buffer, 1200/670 ≈ 1.79.
        /// </summary>
        protected override void Initialize()
        {
            IsMouseVisible = false;
            IsFixedTimeStep = true;
            Window.Title = StringTable.LookupString1759();
            // Typed characters reach the level editor only while stav is Editor; in any other mode
            // they are dropped.
            Window.TextInput += (sender, e) => { if (stav == GameMode.Editor) editor.ReceiveCharacter(e.Character); };
            Content.RootDirectory = StringTable.LookupString1760();
            AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);

            float ratio = (float)graphics.PreferredBackBufferWidth / graphics.PreferredBackBufferHeight;
            kontext = new SimulationContext(ratio, 2000f);
            sifrovani = new CryptoHelper();
            joystick = new JoystickInput(kontext);
            // teren has to exist before the surface, gauge, road and scenery renderers, which all
            // take it in their constructors, and zatizeni must exist before kontext.LoadContent
            // receives it.
            teren = new TerrainMap(GraphicsDevice, Content, kontext);
            povrch = new SurfaceRenderer(GraphicsDevice, Content, kontext, teren);
            obloha = new SkyboxRenderer(GraphicsDevice, Content, kontext);
            meridlo = new DistanceGauge(GraphicsDevice, Content, kontext, povrch, teren);
            silnice = new RoadBuilder(GraphicsDevice, Content, kontext, povrch, teren);
            krajina = new SceneryRenderer(GraphicsDevice, Content, kontext, teren);
            zatizeni = new GameHost(Content, graphics, sifrovani, kontext, joystick);
            GeometryUtil.InitializeRandom();
            kontext.LoadContent(Content, zatizeni);

            scena = new GameScreen(Content, graphics, zatizeni, kontext, teren);
            entity = new EntityQueries(Content, kontext, graphics, scena, zatizeni, teren, silnice);

            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);

            // The culture and decimal separator are set on the main thread and then copied to the
            // worker, so number parsing in the loading thread (int.Parse, Convert.ToSingle) uses
            // the same format.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(StringTable.LookupString1761());
            System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = StringTable.LookupString1331();
            // The worker is created after the culture change so that its CurrentCulture can be
            // assigned before it starts.
            wThread = new System.Threading.Thread(NacitaciVlakno);

            wThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            RenderBootstrapper.Initialize(zatizeni);
            wThread.Start();
            wThread.IsBackground = true;

            // Mirror targets have mipmaps and a 24-bit depth buffer so that full scene passes can
            // be drawn into them.
            prerendereryZrcadla = new RenderTarget2D[4];

            for (int i = 0; i < 4; i++)
             prerendereryZrcadla[i] = new RenderTarget2D(graphics.GraphicsDevice, 256, 512, true, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);

            graphics.ApplyChanges();
            base.Initialize();
        }

        /// <summary>
        /// Runs after Initialize; the host is initialised before the joystick connects, because the
        /// joystick name comes from the host.
        /// </summary>
        protected override void LoadContent()
        {
            pozadiBarva = new Color(20, 20, 20, 1);
            zatizeni.Initialize();
            joystick.Connect(zatizeni.GetJoystickName());
        }

        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Per-frame logic. It handles the debug clock keys first, then once-per-second work,
        /// joystick and function-key actions, and finally the branch for the current mode. The
        /// previous input state is stored at the very end, so every edge test in this call compares
        /// against the last frame.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            casHry = gameTime;
            // The latch only moves from false to true, so losing focus later does not stop the
            // updates that depend on it.
            if (AplikaceAktivni == false)
                AplikaceAktivni = IsActive;
            ksClavier = Keyboard.GetState();
            ksMys = Mouse.GetState();

            // Frame length in seconds; at 60 frames per second this is about 0.0167.
            sekund = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);

            PocetSekund = (int)gameTime.TotalGameTime.TotalSeconds;
            bool plus = ksClavier.IsKeyDown(Keys.Add);
            bool minus = ksClavier.IsKeyDown(Keys.Subtract);
            // Holding Add or Subtract turns the numpad into clock controls. NumPad0 resets the
            // clock to the real time and NumPad1–9 shift it by that many minutes, or hours while
            // PageUp is held. Example: Add + PageUp + NumPad3 adds 3 hours.
            if (plus || minus)
            {
                // Edge test against the previous frame so that holding the key does not reset the
                // clock every frame.
                if (ksClavier.IsKeyDown(Keys.NumPad0) && ksClavierPredchozi.IsKeyDown(Keys.NumPad0) == false)
                    kontext.Clock.cas = DateTime.Now;

                bool hodiny = ksClavier.IsKeyDown(Keys.PageUp);
                Keys[] pole = new Keys[] { Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, Keys.NumPad5, Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9 };
                foreach (Keys tl in pole)
                {
                    if (ksClavier.IsKeyDown(tl) && ksClavierPredchozi.IsKeyDown(tl) == false)
                    {
                        // Key offset from NumPad1 plus one gives the amount, so NumPad5 gives 5;
                        // break applies only the first newly pressed key in array order.
                        int intro = tl - Keys.NumPad1 + 1;
                        TimeSpan cas = hodiny ? TimeSpan.FromHours(intro) : TimeSpan.FromMinutes(intro);
                        kontext.Clock.cas = plus ? kontext.Clock.cas.Add(cas) : kontext.Clock.cas.Subtract(cas);
                        break;
                    }
                }
                // Lighting is not refreshed during Loading because AktualizovatOsvetleni uses
                // scena, simulace, hud and doprava, which stay null until the first route load.
                if (stav != GameMode.Loading)
                    AktualizovatOsvetleni();
            }
            else if (stav == GameMode.Driving)
            {
                // Driving-only debug keys without Add/Subtract: NumPad1 forces the lighting for
                // hour 12, NumPad2 turns on day/night alternation and forces hour 23.
                if (ksClavier.IsKeyDown(Keys.NumPad1) && ksClavierPredchozi.IsKeyUp(Keys.NumPad1))
                    AktualizovatOsvetleni(true, 12);

                if (ksClavier.IsKeyDown(Keys.NumPad2) && ksClavierPredchozi.IsKeyUp(Keys.NumPad2))
                {
                    kontext.Light.set_povolenoStridaniDneNoci = true;
                    AktualizovatOsvetleni(true, 23);
                }
            }

            // Runs once per whole second of game time, however many frames fall within that
            // second.
            if (PocetSekund != PredchoziPocetSekund)
            {
                // Exit countdown started by the loading thread; reaching exactly 0 here ends the
                // game.
                if (odpocetUkonceni > 0)
                {
                    odpocetUkonceni -= 1;
                    if (odpocetUkonceni == 0)
                        this.Exit();
                }
                // Screenshot confirmation window, counted down from the 5 that ZachytitScreenshoty
                // sets.
                if (pocetTiku > 0)
                    pocetTiku--;

                // The simulated clock gains one second per real second; at the top of each
                // simulated hour the lighting is recalculated.
                kontext.Clock.cas = kontext.Clock.cas.AddSeconds(1);
                if (kontext.Clock.cas.Minute == 0 && kontext.Clock.cas.Second == 0 && stav != GameMode.Loading)
                {
                    AktualizovatOsvetleni();
                }
            }

            // F6 opens the joystick control panel, but only while a joystick is connected.
            if (ksClavier.IsKeyDown(Keys.F6) && ksClavierPredchozi.IsKeyUp(Keys.F6) && joystick.isConnected)
                joystick.OpenControlPanel();

            if (joystick.isConnected)
                joystick.UpdateButtons(stav == GameMode.Driving);
            // Text captured by the joystick is passed to the HUD title once and then cleared, so
            // it is not applied again.
            if (hud != null && joystick.captureText != null)
            {
                hud.titleText = joystick.captureText;
                joystick.captureText = null;
            }

            // F5 chords switch between driving and the editor once a route is loaded; while F5 is
            // held, the F11/F12/PrintScreen/Enter actions in the else branch are skipped.
            if (ksClavier.IsKeyDown(Keys.F5) && stav != GameMode.Loading)
            {
                if (ksClavier.IsKeyDown(Keys.D9) && ksClavierPredchozi.IsKeyUp(Keys.D9))
                {
                    if (zatizeni.EditorEnabled)
                    {
                        if (zatizeni.CanEdit())
                        {
                            hud.PlayNotice(0, 10, StringTable.LookupString1762());
                            // First request: stavEditoru goes from 0 to 1 and the loading thread
                            // builds the editor and switches mode. Later requests: when the editor
                            // is already built (2), the mode switches back to Editor directly.
                            if (stavEditoru == 0)
                                stavEditoru = 1;
                            else if (stavEditoru == 2) stav = GameMode.Editor;
                        }
                        else hud.PlayNotice(1, 10, StringTable.LookupString1763());
                    }
                }
                // F5+0 returns to driving with the outside camera and sets stavEditoru back to 0,
                // which re-enables the driving update below.
                if (ksClavier.IsKeyDown(Keys.D0) && ksClavierPredchozi.IsKeyUp(Keys.D0))
                {
                    kontext.Camera.typ = Kamera.CameraType.Venkovni;
                    stav = GameMode.Driving;
                    stavEditoru = 0;
                    zatizeni.SendStatus(StringTable.LookupString1764() + zatizeni.GetRouteName());
                }
            }
            else
            {
                // else-if chain, so at most one of these actions runs per frame, in this priority
                // order. Back+Home is tested on held keys, not on the edge, so the train
                // description is rewritten every frame while both are held.
                if (ksClavier.IsKeyDown(Keys.F12) && ksClavierPredchozi.IsKeyUp(Keys.F12))
                    skrytUI = !skrytUI;
                else if (ksClavier.IsKeyDown(Keys.F11) && ksClavierPredchozi.IsKeyUp(Keys.F11))
                    skrytPanel = !skrytPanel;
                else if (ksClavier.IsKeyDown(Keys.PrintScreen) && ksClavierPredchozi.IsKeyUp(Keys.PrintScreen) && stav == GameMode.Driving)
                    ZachytitScreenshoty(graphics.GraphicsDevice);
                else if (ksClavier.IsKeyDown(Keys.Back) && ksClavier.IsKeyDown(Keys.Home) && hud != null)
                    hud.titleText = entity.DescribeTrains();
                else if (ksClavier.IsKeyDown(Keys.Enter) && ksClavierPredchozi.IsKeyUp(Keys.Enter) && stav == GameMode.Driving && pocetTiku > 0)
                {
                    // Save failures are swallowed; pocetTiku has already been set to 0 inside
                    // UlozitScreenshot, so the capture cannot be saved twice.
                    try
                    {
                        UlozitScreenshot();
                    }
                    catch { }
                }
            }

            // Driving logic runs only while no editor build is pending or active (stavEditoru 0).
            if (stav == GameMode.Driving && stavEditoru == 0)
            {
                obloha.Update(sekund);
                if (kontext.Camera.typ == Kamera.CameraType.Venkovni)
                    kontext.Camera.vyskaTerenu = teren.GetHeightAt(kontext.Camera.PoziceKamery(), true);
                // While paused in fog, the fog end distance grows by 1500 per second up to 15000.
                // Each step rebuilds the projection and reloads the scene.
                if (scena.IsPaused && kontext.Light.jeMlha)
                {
                    if (kontext.Light.mlhaKonec < 15000)
                    {
                        kontext.Light.mlhaKonec += 1500 * sekund;
                        kontext.Camera.NastavitMaticeProjekce(zatizeni.GetViewDistance());
                        scena.ReloadContent();
                    }
                }
                else if (kontext.Light.jeMlha == true)
                    if (kontext.Light.mlhaKonec != cilovaMlhaKonec)
                    {
                        // Outside the pause, the fog distance eases back down by 1500 per second
                        // and snaps to the target once within 10 above it. Example: target 2800,
                        // current 2805, frame 1/60 s → 2780, and 2780−10 < 2800 snaps it to 2800.
                        // A value below the target snaps up at once.
                        if (kontext.Light.mlhaKonec > cilovaMlhaKonec)
                            kontext.Light.mlhaKonec -= 1500 * sekund;
                        if (kontext.Light.mlhaKonec - 10 < cilovaMlhaKonec)
                            kontext.Light.mlhaKonec = cilovaMlhaKonec;
                        kontext.Camera.NastavitMaticeProjekce(zatizeni.GetViewDistance());
                        scena.ReloadContent();
                    }

                // Escape toggles the pause menu but is ignored during a fade; opening the menu in
                // Driving deactivates the simulation and clears the HUD title.
                if (ksClavier.IsKeyDown(Keys.Escape) && ksClavierPredchozi.IsKeyUp(Keys.Escape) && !zatizeni.IsTransitioning)
                {
                    menuOtevreno = !menuOtevreno;
                    if (menuOtevreno && stav == GameMode.Driving) simulace.SetActive(false);

                    if (hud.titleText != StringTable.Text48())
                        hud.titleText = StringTable.Text48();
                }

                if (menuOtevreno)
                {
                    // Enter in the pause menu sets host state 498. When 498 is seen, the game
                    // returns to Loading and sets 987, which the loading thread handles by
                    // shutting down the simulation.
                    if (ksClavier.IsKeyDown(Keys.Enter) && ksClavierPredchozi.IsKeyUp(Keys.Enter))
                        zatizeni.SetState(498);
                    if (zatizeni.GetState() == 498)
                    {
                        stav = GameMode.Loading;
                        zatizeni.SetState(987);
                        zatizeni.ShowMessage(23, -1, false, 0);
                        scena.StopEmitters();
                        menuOtevreno = false;
                    }
                    else if (zatizeni.GetState() == 499)
                    {
                        // State 499 closes the menu without leaving the route.
                        zatizeni.SetState(0);
                        menuOtevreno = false;
                    }
                }
                else
                {
                    // Input, the gauge and the HUD update only while the window has focus; without
                    // focus the simulation only gets its volume and speed steps.
                    if (IsActive)
                    {
                        if (stav == GameMode.Driving)
                        {
                            simulace.HandleInput(gameTime, ksClavier, ksMys, sekund);
                            meridlo.Update(sekund);
                        }

                        hud.Update(sekund, ksMys);
                    }
                    else
                    {
                        // Background volume and speed steps run only after the window has been
                        // active once.
                        if (stav == GameMode.Driving && AplikaceAktivni == true)
                        {
                            simulace.SetVolume(sekund);
                            simulace.SetSpeed(sekund);
                        }
                    }
                    // Traffic, entities and the scene keep running while unfocused; traffic skips
                    // frames while kontext.IsDirty is set.
                    if (AplikaceAktivni == true)
                    {
                        // Traffic update gets both the frame step and the whole-second counter.
                        if (kontext.IsDirty == false)
                            doprava.UpdateTraffic(sekund, PocetSekund);

                        entity.Update(gameTime, ksClavier, ksMys, sekund);

                        scena.Update(gameTime, ksClavier, false, IsActive, slhodnota);
                    }
                }
            }
            else if (stav == GameMode.Editor)
            {
                // Editor mode: sky, traffic and editor input update only with focus, but the scene
                // update always runs and uses the fixed value 2 with the editor flag set.
                obloha.Update(sekund);
                if (IsActive)
                {
                    doprava.UpdateTraffic(sekund, PocetSekund);
                    editor.Update(gameTime, ksClavier, ksMys, sekund);
                }

                // Context mode mirrors the editor's current mode every frame so that other
                // subsystems see it.
                kontext.Mode = editor.currentMode;

                scena.Update(gameTime, ksClavier, true, IsActive, 2);
            }
            else if (stav == GameMode.Loading)
            {
                // Menu handling; menu selection 11 quits the game.
                IsMouseVisible = false;
                zatizeni.UpdateMenu(ksClavier, ksMys, sekund);
                if (zatizeni.GetMenuSelection() == 11)
                    Exit();

                // The fade-in rises by 1 per second; once it reaches 1 the mode becomes Driving.
                // Draw then lowers it back to 0 and clears IsTransitioning.
                if (zatizeni.IsTransitioning)
                {
                    if (zatizeni.TransitionAlpha < 1) { zatizeni.TransitionAlpha += 1f * sekund; }
                    else { zatizeni.TransitionAlpha = 1; stav = GameMode.Driving; }
                }
            }
            // Previous states are stored after every edge test in this frame has run; storing them
            // earlier would hide the key presses.
            ksClavierPredchozi = ksClavier;
            PredchoziPocetSekund = PocetSekund;
            ksMysPredchozi = ksMys;
            if (joystick.isConnected)
                joystick.SavePreviousState();

            base.Update(gameTime);
        }

        /// <summary>
        /// Per-mode rendering. Device states are reset at the start because SpriteBatch and the
        /// earlier passes leave blend, depth and sampler states changed.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            if (stav == GameMode.Driving)
            {
                // In Driving the camera is updated in Draw with the input from the last Update,
                // before any pass reads its matrices.
                simulace.Unload();
                kontext.Camera.Update(ksClavier, ksMys, sekund, kontext.Light.mlhaKonec);
                if (stavEditoru == 0)
                {
                    // Water reflection and refraction targets are filled before the main pass so
                    // the terrain can sample them.
                    if (teren.WaterVisible) VykreslitOdrazyVody();
                    // Cabin mirrors are rendered only in the interactive cabin view and not while
                    // looking through the Sberace view or either mirror view.
                    if (kontext.Camera.typ == Kamera.CameraType.Kabina && kontext.Camera.jeInteraktivniKabina && kontext.Camera.pohledSberace == false && kontext.Camera.pohledLeveZrcatko == false && kontext.Camera.pohledPraveZrcatko == false)
                    {
                        // Mirror views are re-rendered only on frames where the camera's counter
                        // equals 1; on other frames the textures from the last pass are reused.
                        if (kontext.Camera.pocetSnimkuDalsiGenerovaniZrcatka == 1)
                        {
                            // View i draws into slot i-1, camera index i is active during the
                            // pass, and index 0 is restored before the next view or the main pass.
                            for (int i = 1; i < kontext.Camera.pocetPohledu; i++)
                                if (simulace.IsValid(i - 1))
                                {
                                    graphics.GraphicsDevice.SetRenderTargets(prerendereryZrcadla[i - 1]);
                                    GraphicsDevice.Clear(kontext.Light.oblohaBarva);
                                    kontext.Camera.NastavitIndexKamery(i);
                                    BudovaniScény(true);
                                    kontext.Camera.NastavitIndexKamery(0);
                                    graphics.GraphicsDevice.SetRenderTargets(null);
                                    simulace.DrawTexture(prerendereryZrcadla[i - 1], i - 1);
                                }
                        }
                        // The LCD overlay target is cleared to transparent and simulace.Reset runs
                        // while it is bound; the overlay is later stretched over the main view.
                        graphics.GraphicsDevice.SetRenderTargets(prerenderZrcatkaLCD);
                        GraphicsDevice.Clear(Color.Transparent);
                        simulace.Reset();
                        graphics.GraphicsDevice.SetRenderTargets(null);
                    }

                    // States are reset again because the mirror passes may have changed them
                    // before the main pass.
                    GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                    GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;
                    GraphicsDevice.BlendState = BlendState.AlphaBlend;
                    // The main scene goes to RenderGlavní with labels included
                    // (BudovaniScény(false)), so bloom and screenshots can reuse it.
                    graphics.GraphicsDevice.SetRenderTargets(RenderGlavní);
                    GraphicsDevice.Clear(kontext.Light.oblohaBarva);
                    BudovaniScény(false);

                    // The LCD overlay is blended over the main target under the same cabin-view
                    // conditions, unless F11 has hidden the panel.
                    if (skrytPanel == false && kontext.Camera.typ == Kamera.CameraType.Kabina && kontext.Camera.jeInteraktivniKabina && !kontext.Camera.pohledSberace && !kontext.Camera.pohledLeveZrcatko && !kontext.Camera.pohledPraveZrcatko)
                    {
                        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
                        spriteBatch.Draw(prerenderZrcatkaLCD, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
                        spriteBatch.End();
                    }
                    graphics.GraphicsDevice.SetRenderTargets(null);

                    // Bloom settings depend on darkness: at night strength is 1.2, streak length
                    // 1, threshold 0.8 with luminance; by day 0.65, 0.75, 0.9 without luminance.
                    if (zatizeni.BloomEnabled)
                    {
                        if (kontext.Light.jeTma)
                        {
                            bloomEfekt.BloomStrengthMultiplier = 1.2f;
                            bloomEfekt.BloomStreakLength = 1;
                            bloomEfekt.BloomThreshold = 0.8f;
                            bloomEfekt.BloomUseLuminance = true;
                        }
                        else
                        {
                            bloomEfekt.BloomStrengthMultiplier = 0.65f;
                            bloomEfekt.BloomStreakLength = 0.75f;
                            bloomEfekt.BloomThreshold = 0.9f;
                            bloomEfekt.BloomUseLuminance = false;
                        }
                        bloom = bloomEfekt.Draw(RenderGlavní, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
                        graphics.GraphicsDevice.SetRenderTargets(null);
                    }

                    // Final composite with additive blending: the main image and, if enabled, the
                    // bloom texture are added at full screen size.
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null);
                    spriteBatch.Draw(RenderGlavní, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
                    if (zatizeni.BloomEnabled)
                        spriteBatch.Draw(bloom, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
                    // simulace.Start runs inside the open sprite batch, but only for the
                    // NasazovaniSberacu camera.
                    if (kontext.Camera.typ == Kamera.CameraType.NasazovaniSberacu)
                        simulace.Start();
                    spriteBatch.End();
                }

                if (menuOtevreno == true)
                    zatizeni.DrawPauseMenu(ksMys);
                // While the exit countdown runs, a translated notice is shown; typHlaseni 1
                // selects the other text.
                if (odpocetUkonceni > 0)
                    zatizeni.ShowNotice(typHlaseni == 1 ? kontext.GameWorld.Translate(StringTable.LookupString1766()) : kontext.GameWorld.Translate(StringTable.LookupString1765()));
                if (skrytUI == false)
                {
                    simulace.Pause2();
                    hud.Draw();
                }
                // Fade-out half of the transition: alpha drops by 1 per second, and once it goes
                // below 0 it is clamped and the transition ends.
                if (zatizeni.IsTransitioning)
                {
                    zatizeni.DrawFade(false);
                    zatizeni.TransitionAlpha -= 1f * sekund;
                    if (zatizeni.TransitionAlpha < 0)
                    {
                        zatizeni.IsTransitioning = false;
                        zatizeni.TransitionAlpha = 0;
                    }
                }
            }
            else if (stav == GameMode.Editor)
            {
                // Editor rendering in a fixed order: scene, brush strokes, bounds and cells, the
                // terrain overlay (except in Bounds mode), editor scene, sky, models, trains and
                // switches, and then labels last so they stay on top.
                GraphicsDevice.Clear(kontext.Light.oblohaBarva);
                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;
                GraphicsDevice.BlendState = BlendState.AlphaBlend;

                kontext.Camera.Update(ksClavier, ksMys, sekund, kontext.Light.mlhaKonec);

                scena.DrawScene(2);
                editor.DrawBrushStrokes();
                editor.DrawBoundsAndCells();

                if (editor.currentMode != LevelEditor.EditMode.Bounds)
                    teren.DrawEditorOverlay();

                editor.DrawScene();
                obloha.Draw();
                editor.DrawModels();
                scena.UpdateTrainsAndSwitches();
                scena.DrawScene();
                editor.DrawScene(sekund);
                editor.DrawPreviewModel();
                scena.DrawLabels();
                editor.DrawLabels();
            }
            else if (stav == GameMode.Loading)
            {
                // Menu mode only clears to the dark background colour and draws the host menu.
                GraphicsDevice.Clear(pozadiBarva);
                zatizeni.DrawMenu();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Renders the water reflection and refraction textures. The camera is mirrored across the
        /// water plane for the reflection, and only terrain is drawn for the refraction.
        /// </summary>
        void VykreslitOdrazyVody()
        {
            // A new depth state with depth testing turned on is assigned for these passes.
            graphics.GraphicsDevice.DepthStencilState = new DepthStencilState() { DepthBufferEnable = true };
            Vector3 rotace = kontext.Camera.VratitRotaciKamery();
            Matrix rotaceMatice = Matrix.CreateRotationX(MathHelper.ToRadians(rotace.Y)) * Matrix.CreateRotationY(MathHelper.ToRadians(rotace.X));
            Vector3 pozice = kontext.Camera.PoziceKamery();
            Vector3 cil = kontext.Camera.CilKamery();
            Vector3 odrazenaPozice = pozice;
            // The height is mirrored about the water plane: y' = 2h − y. Example: water at 10 and
            // camera at 25 give 20 − 25 = −5.
            odrazenaPozice.Y = -pozice.Y + teren.WaterHeight * 2f;
            Vector3 odrazenyCil = cil;
            odrazenyCil.Y = -cil.Y + teren.WaterHeight * 2f;
            // The up vector is Down because the mirrored view is upside down; the camera uses this
            // matrix while rezimOdrazuVody is set.
            kontext.Camera.reflectionViewMatrix = Matrix.CreateLookAt(odrazenaPozice, odrazenyCil, Vector3.Down);
            kontext.Camera.rezimOdrazuVody = true;

            // The reflection pass draws the scene, terrain, sky, scenery and surface into
            // odrazVody; the targets were created during the route load at the configured
            // resolution.
            graphics.GraphicsDevice.SetRenderTargets(odrazVody);
            GraphicsDevice.Clear(Color.Transparent);
            scena.DrawScene(slhodnota);
            simulace.SetVisible(skrytPanel);
            teren.Draw((float)casHry.TotalGameTime.TotalMilliseconds / 100f);
            obloha.Draw();
            krajina.DrawBatches();
            povrch.Draw();
            graphics.GraphicsDevice.SetRenderTargets(null);

            // The refraction pass draws only the terrain into lomVody.
            graphics.GraphicsDevice.SetRenderTargets(lomVody);
            GraphicsDevice.Clear(Color.Transparent);
            teren.Draw((float)casHry.TotalGameTime.TotalMilliseconds / 100f);
            graphics.GraphicsDevice.SetRenderTargets(null);

            // The terrain gets both textures and reflection mode is switched off, so the next
            // passes use the normal view.
            teren.SetWaterTextures(odrazVody, lomVody);
            kontext.Camera.rezimOdrazuVody = false;
        }

        /// <summary>
        /// Draws one full scene pass shared by the mirror views and the main view; proZrcadlo skips
        /// the labels. The sky is drawn first and simulace.SetEnabled is called at a point that
        /// depends on the camera type.
        /// </summary>
        void BudovaniScény(bool proZrcadlo)
        {
            obloha.Draw();
            simulace.SetVisible(skrytPanel);
            scena.DrawScene(slhodnota);
            entity.RenderObjects();
            teren.Draw((float)casHry.TotalGameTime.TotalMilliseconds / 100f);
            krajina.DrawBatches();
            povrch.Draw();
            doprava.DrawTraffic(0);
            meridlo.Draw();
            silnice.DrawRoad();
            scena.DrawScene();
            entity.UpdateJunctionMeters();
            // For outside and NasazovaniSberacu cameras the simulation draws before the trains and
            // switches; for Kabina it draws after them (below).
            if (kontext.Camera.typ == Kamera.CameraType.Venkovni || kontext.Camera.typ == Kamera.CameraType.NasazovaniSberacu) simulace.SetEnabled(skrytPanel);
            scena.UpdateTrainsAndSwitches();
            entity.UpdateTrains();
            if (kontext.Camera.typ == Kamera.CameraType.Kabina) simulace.SetEnabled(skrytPanel);
            if (proZrcadlo == false) scena.DrawLabels();
        }

        /// <summary>
        /// Sends a status line built from slhodnota, the simulation title and name, and the vehicle
        /// id, joined by the same separator string.
        /// </summary>
        void OdeslatStav()
        {
            zatizeni.SendStatus(StringTable.LookupString1767() + slhodnota + StringTable.LookupString1283() + simulace.GetTitle() + StringTable.LookupString1283() + simulace.GetName() + StringTable.LookupString1283() + zatizeni.VehicleId);
        }

        /// <summary>
        /// Shuts down the current simulation; only mode 0 does anything. It sends the final status,
        /// clears the scene (unless content is being reused), clears the entities, resets the menu
        /// and clears the camera views.
        /// </summary>
        void UkoncitSimulaci(int rezim)
        {
            if (rezim == 0)
            {
                OdeslatStav();
                simulace.Draw();
                if (zatizeni.ReuseContent == false)
                    scena.ClearAll();
                entity.ClearAll();
                zatizeni.ResetMenu(0);
                kontext.Camera.VycistitPohledy();
            }
        }

        /// <summary>
        /// Copies the last composite (main target plus bloom) into a new viewport-sized target and
        /// keeps it as the pending screenshot. Enter within 5 seconds then saves it.
        /// </summary>
        void ZachytitScreenshoty(GraphicsDevice graphicsDv)
        {
            // A new target is allocated on each capture; UlozitScreenshot disposes it after
            // saving.
            RenderTarget2D cil = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
            graphicsDv.SetRenderTarget(cil);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null);
            spriteBatch.Draw(RenderGlavní, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
            if (zatizeni.BloomEnabled)
                spriteBatch.Draw(bloom, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), Color.White);
            spriteBatch.End();

            graphicsDv.SetRenderTarget(null);

            screenshot = cil;

            hud.PlayNotice(0, 5, kontext.GameWorld.Translate(StringTable.LookupString1768()));
            pocetTiku = 5;
        }

        /// <summary>
        /// Writes the pending screenshot as PNG into a folder under the user's Personal folder. The
        /// name is built from the simulated date and time plus a counter, and the first free name
        /// is used.
        /// </summary>
        void UlozitScreenshot()
        {
            // The window is cleared first so that a second Enter cannot save the texture that is
            // disposed below.
            pocetTiku = 0;
            hud.ClearNotices();
            int i = 0;

            // The directory is created if it is missing; GetFolderPath is also asked to create the
            // Personal folder.
            string zakladniCesta = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) + StringTable.LookupString1769();
            string zakladniNazev = StringTable.LookupString1770() + kontext.Clock.VratitDatum(StringTable.LookupString1771()) + StringTable.LookupString1283() + kontext.Clock.VratitCas(StringTable.LookupString1772()) + StringTable.LookupString1283();
            string konecnyCelyNazev = zakladniNazev + i + StringTable.LookupString1773();

            if (Directory.Exists(zakladniCesta) == false)
                Directory.CreateDirectory(zakladniCesta);

            // The counter starts at 0 and moves up until the name is free. Example: if files
            // ending in 0 and 1 exist, the file ending in 2 is written.
            while (File.Exists(zakladniCesta + konecnyCelyNazev) == true)
            {
                i++;
                konecnyCelyNazev = zakladniNazev + i + StringTable.LookupString1773();
            }

            // The PNG keeps the texture's full size; the texture is disposed right after writing.
            using (FileStream stream = new FileStream(zakladniCesta + konecnyCelyNazev, FileMode.Create))
            {
                screenshot.SaveAsPng(stream, screenshot.Width, screenshot.Height);
                screenshot.Dispose();
            }

        }
        #region Vlákna

        /// <summary>
        /// Worker loop that wakes about once a second. In Loading mode it acts on host state codes
        /// (settings, shutdown, menu requests, the full route load); in Driving mode it sends
        /// periodic status and handles streaming and editor start-up; in Editor mode it runs the
        /// save commands set in editor.activeIndex.
        /// </summary>
        void NacitaciVlakno()
        {
            // The condition is checked from inside the thread itself, so it holds for as long as
            // the thread runs; the loop ends only by return.
            while (wThread.IsAlive == true)
            {
                System.Threading.Thread.Sleep(1000);
                // stav is read without locking, so a pass can see a mode that the game thread
                // changes during that pass.
                if (stav == GameMode.Loading)
                {
                    stavOvladani = zatizeni.GetState();

                    // Settings load once, and only after the window has been active; an online
                    // session lengthens the status interval to 600 passes.
                    if (nastaveniNactena == false)
                    {
                        zatizeni.SetBusy(true);
                        if (AplikaceAktivni)
                        {
                            zatizeni.LoadSettings();
                            if (zatizeni.IsOnlineSession)
                                odpocetStavu = 600;

                            // The time settings must split on '_' into exactly 7 integer parts,
                            // and there must be no earlier settings error; otherwise the error
                            // flag is set.
                            string[] parametry = zatizeni.GetTimeSettings().Split('_');
                            if (parametry.Length == 7 && zatizeni.SettingsError == false)
                            {
                                int[] parametryNazev = Array.ConvertAll<string, int>(parametry, int.Parse);
                                kontext.Clock.AktualizovatCas(parametryNazev);
                                zatizeni.ApplyTimeSettings();
                            }
                            else zatizeni.SettingsError = true;

                            // On a settings error, error 21 is shown and the host state is reset;
                            // nastaveniNactena is still set, so loading is not retried.
                            if (zatizeni.SettingsError)
                            {
                                zatizeni.ShowError(21);
                                zatizeni.SetState(0);
                            }
                            nastaveniNactena = true;
                            zatizeni.SetBusy(false);
                        }
                    }

                    // Code 987 comes from the pause menu path in Update. The simulation is shut
                    // down, message 4 is shown and the simulation's values are handed back to the
                    // host.
                    if (stavOvladani == 987)
                    {
                        zatizeni.SetState(0);
                        zatizeni.SetBusy(true);
                        UkoncitSimulaci(0);
                        zatizeni.SetBusy(false);
                        zatizeni.ShowMessage(4, -1, false, 0);
                        zatizeni.ApplyValues(simulace.GetValues());
                    }
                    if (stavOvladani == 4)
                    {
                        zatizeni.HandleOptionsRequest();
                        zatizeni.SetBusy(false);
                    }
                    if (stavOvladani == 1)
                    {
                        zatizeni.HandleBackRequest();
                        zatizeni.SetBusy(false);
                    }
                    // Game list request: if no list is available the list view is flagged for
                    // display; otherwise a connected joystick without bindings triggers message 6.
                    if (stavOvladani == 6)
                    {
                        zatizeni.HandleGameListRequest();
                        zatizeni.SetBusy(false);
                        if (zatizeni.HasGameList == false)
                            zatizeni.ShowGameList = true;
                        else
                        {
                            if (joystick.HasBindings() == false && joystick.isConnected)
                                zatizeni.ShowMessage(6, -1, false, 4);
                        }
                    }
                    // Code 3 loads the selected route and builds everything that Driving mode
                    // needs; at the end the state is reset to 0 and IsTransitioning is set so
                    // Update can fade into Driving.
                    if (stavOvladani == 3)
                    {
                        wThread.Priority = System.Threading.ThreadPriority.Highest;

                        // Water targets are created at the configured resolution, not the viewport
                        // size.
                        Vector2 rozliseni = zatizeni.GetResolution();
                        odrazVody = new RenderTarget2D(graphics.GraphicsDevice, (int)rozliseni.X, (int)rozliseni.Y, true, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
                        lomVody = new RenderTarget2D(graphics.GraphicsDevice, (int)rozliseni.X, (int)rozliseni.Y, true, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
                        kontext.Camera.pohledNaPraveZrcatkoZapnutAutomaticky = false;

                        string nastaveniPocasi = zatizeni.GetSetting(StringTable.LookupString1774());
                        DateTime casPred = kontext.Clock.cas;

                        // The route descriptor splits on '/' and indices up to 8 are read, so it
                        // needs at least nine parts; part 5 names the route folder and part 8
                        // gives slhodnota.
                        string[] trasa = zatizeni.GetSelectedRoute().Split('/');
                        string[] komponent = zatizeni.LoadRouteInfo(trasa[5]);

                        slhodnota = Convert.ToUInt16(trasa[8]);

                        kontext.Camera.ResetDefault(zatizeni.CameraFollowsSteering, GraphicsDevice.Viewport.AspectRatio, slhodnota);

                        // Detail level 0 suspends the context.
                        kontext.IsSuspended = zatizeni.DetailLevel == 0;

                        // Kept content is thrown away when the route, weather or variant changed.
                        // The terrain-dependent renderers are rebuilt in dependency order and
                        // obsahNacten is cleared, which forces the full load below.
                        if ((zatizeni.RequestedRoute != zatizeni.LoadedRoute || nastaveniPocasi != posledniPocasi || posledniVarianta != zatizeni.VariantIndex) && obsahNacten)
                        {
                            obsahNacten = false;
                            teren = new TerrainMap(GraphicsDevice, Content, kontext);
                            povrch = new SurfaceRenderer(GraphicsDevice, Content, kontext, teren);
                            scena = new GameScreen(Content, graphics, zatizeni, kontext, teren);
                            meridlo = new DistanceGauge(GraphicsDevice, Content, kontext, povrch, teren);
                            silnice = new RoadBuilder(GraphicsDevice, Content, kontext, povrch, teren);
                            krajina = new SceneryRenderer(GraphicsDevice, Content, kontext, teren);
                            entity = new EntityQueries(Content, kontext, graphics, scena, zatizeni, teren, silnice);
                        }

                        kontext.Camera.NastavitMaticeProjekce(zatizeni.GetViewDistance());
                        hud = new HudRenderer(Content, graphics, kontext, zatizeni.GetResolution());
                        kontext.FrameCounter = slhodnota;

                        // Picks the simulation class; a slhodnota other than 0, 1 or 2 leaves
                        // simulace as it was.
                        switch (slhodnota)
                        {
                            case 0:
                                simulace = new DrivingScreen(Content, graphics, scena, zatizeni, kontext, hud, joystick, teren);
                                break;
                            case 1:
                                simulace = new DrivingScreen2(Content, graphics, scena, zatizeni, kontext, hud, joystick, teren, meridlo);
                                break;
                            case 2:
                                simulace = new GameScene(Content, graphics, scena, zatizeni, kontext, entity, hud, silnice, joystick, teren);
                                break;
                        }

                        hud.holdsBrake = joystick.isConnected;
                        // Traffic needs the new simulace and entities, and the scene is
                        // initialised with traffic, so these three lines must stay in this order.
                        doprava = new TrafficRenderer(graphics.GraphicsDevice, Content, kontext, scena, simulace, entity, teren);
                        scena.Initialize(doprava, entity);
                        zatizeni.SetProgress(4);

                        // Eight weather settings map to winter/fog flags, a fog distance (0, 2800
                        // or 9000) and a weather type. An unmatched setting leaves the previous
                        // light values as they were.
                        if (nastaveniPocasi == StringTable.Text404())
                        {
                            kontext.Light.jeZima = false;
                            kontext.Light.jeMlha = false;
                            kontext.Light.mlhaKonec = 0f;
                            kontext.Light.pocasi = TypPocasi.Jasno;
                        }
                        else if (nastaveniPocasi == StringTable.Text94())
                        {
                            kontext.Light.jeZima = false;
                            kontext.Light.jeMlha = true;
                            kontext.Light.mlhaKonec = 2800f;
                            kontext.Light.pocasi = TypPocasi.MirnaMlha;
                        }
                        else if (nastaveniPocasi == StringTable.GetString529())
                        {
                            kontext.Light.jeZima = false;
                            kontext.Light.jeMlha = true;
                            kontext.Light.mlhaKonec = 9000f;
                            kontext.Light.pocasi = TypPocasi.HustaMlha;
                        }
                        else if (nastaveniPocasi == StringTable.GetString530())
                        {
                            kontext.Light.jeZima = false;
                            kontext.Light.jeMlha = false;
                            kontext.Light.mlhaKonec = 0f;
                            kontext.Light.pocasi = TypPocasi.Zatazeno;
                        }
                        else if (nastaveniPocasi == StringTable.GetString531())
                        {
                            kontext.Light.jeZima = true;
                            kontext.Light.jeMlha = false;
                            kontext.Light.mlhaKonec = 0f;
                            kontext.Light.pocasi = TypPocasi.Jasno;
                            jeZima = true;
                        }
                        else if (nastaveniPocasi == StringTable.GetString532())
                        {
                            kontext.Light.jeZima = true;
                            kontext.Light.jeMlha = true;
                            kontext.Light.mlhaKonec = 2800f;
                            kontext.Light.pocasi = TypPocasi.MirnaMlha;
                            jeZima = true;
                        }
                        else if (nastaveniPocasi == StringTable.GetString533())
                        {
                            kontext.Light.jeZima = true;
                            kontext.Light.jeMlha = true;
                            kontext.Light.mlhaKonec = 9000f;
                            kontext.Light.pocasi = TypPocasi.HustaMlha;
                            jeZima = true;
                        }
                        else if (nastaveniPocasi == StringTable.GetString534())
                        {
                            kontext.Light.jeZima = true;
                            kontext.Light.jeMlha = false;
                            kontext.Light.mlhaKonec = 0f;
                            kontext.Light.pocasi = TypPocasi.Zatazeno;
                            jeZima = true;
                        }

                        // The winter field is taken from the light settings in every case,
                        // including unmatched weather.
                        jeZima = kontext.Light.jeZima;
                        posledniPocasi = nastaveniPocasi;
                        posledniVarianta = zatizeni.VariantIndex;
                        // The fog distance chosen here becomes the target that Update eases back
                        // to after the pause effect.
                        cilovaMlhaKonec = kontext.Light.mlhaKonec;

                        string popisky = StringTable.Text48();
                        // Full load: map, labels, timetable, gauge, road, surface, scene build and
                        // scenery objects. With reused content, only the labels, timetable and
                        // bounds are refreshed.
                        if (obsahNacten == false)
                        {
                            teren.LoadMap(komponent[7]);
                            string dalsiPopisky = entity.AddLabel(out popisky, graphics.GraphicsDevice, komponent[9], komponent[4], trasa[3], slhodnota);
                            entity.LoadTimetable(zatizeni.GetTimetable());
                            // Extra labels are added to component 5 after a separator only when
                            // both parts differ from StringTable.Text48(); otherwise they are
                            // added with no separator.
                            if (komponent[5] != StringTable.Text48() && dalsiPopisky != StringTable.Text48())
                                komponent[5] += StringTable.Text343();
                            komponent[5] += dalsiPopisky;
                            meridlo.Load(komponent[1]);
                            silnice.LoadRoad(komponent[9]);
                            povrch.Load(komponent[5], zatizeni.ContentRoot, zatizeni.DetailLevel);
                            scena.Build(trasa[5], graphics.GraphicsDevice, komponent, zatizeni.GetResolution(), jeZima);
                            entity.UpdateBounds();
                            krajina.LoadObjects(komponent[8], zatizeni.ContentRoot);
                        }
                        else
                        {
                            entity.AddLabel(out popisky, graphics.GraphicsDevice, komponent[9], komponent[4], trasa[3], slhodnota);
                            entity.LoadTimetable(zatizeni.GetTimetable());
                            entity.UpdateBounds();
                        }

                        obloha.LoadContent((float)zatizeni.GetViewDistance());
                        zatizeni.SetProgress(3);

                        // The skin starts from a default and is replaced by a host query whose
                        // prefix depends on slhodnota when a custom skin exists.
                        string vzhled = StringTable.LookupString1776();
                        if (zatizeni.HasCustomSkin())
                        {
                            if (slhodnota == 0 || slhodnota == 1)
                                vzhled = zatizeni.Query(StringTable.LookupString1777() + zatizeni.GetVehicleName(), false);
                            else if (slhodnota == 2)
                                vzhled = zatizeni.Query(StringTable.LookupString1778() + zatizeni.GetVehicleName(), false);
                        }

                        zatizeni.SetProgress(5);
                        simulace.LoadLevel(trasa[1], trasa[2], popisky.Split('.'), trasa[4], zatizeni.GetVehicleParameters(), trasa[5], StringTable.Text48(), vzhled, trasa[6], trasa[7], zatizeni.ScenarioId);
                        zatizeni.SetProgress(8);
                        // Host state 2000 after the level load ends the game and also returns from
                        // the worker.
                        if (zatizeni.GetState() == 2000)
                        {
                            Exit();
                            return;
                        }
                        zatizeni.SetProgress(2);
                        simulace.Refresh();
                        hud.LoadContent(zatizeni.HasCustomSkin(), (short)slhodnota);
                        scena.LoadPathData(trasa[1], trasa[2]);
                        zatizeni.SetProgress(1);

                        // Part 6 of the route splits on '_' and index 36 is read as the traffic
                        // parameter, so it needs at least 37 parts; the traffic and model files
                        // are read from the route folder.
                        string[] parametryTrasy = trasa[6].Split('_');
                        string cestaDopravy = zatizeni.ReadFile(Path.Combine(StringTable.LookupString1224() + trasa[5], StringTable.LookupString1779()));
                        zatizeni.SetProgress(3);
                        string cestaModelu = zatizeni.ReadFile(Path.Combine(StringTable.LookupString1224() + trasa[5], StringTable.LookupString1780()));
                        zatizeni.SetProgress(3);
                        doprava.LoadScene(teren, trasa[5], cestaDopravy, cestaModelu, zatizeni.TrafficDensity, zatizeni.TrafficLimit, trasa[3].Split('.'), Convert.ToSingle(parametryTrasy[36]), zatizeni.ContentRoot);
                        if (obsahNacten == false)
                            scena.UpdateTriggers();
                        zatizeni.SetProgress(6);

                        // Part 3 gives the start. For slhodnota 2 it is a lane id and a distance
                        // along that lane; otherwise X, angle and Z. Example: "120.90.-340" gives
                        // X 120, Z −340, angle 90, with Y left at 0.
                        string[] start = trasa[3].Split('.');
                        Vector3 startPozice = Vector3.Zero;
                        float startUhel = 0f;
                        if (slhodnota == 2)
                        {
                            int pruh = entity.FindLaneIndex(Convert.ToInt16(start[0]));
                            startPozice = entity.GetNodePosition(pruh, Convert.ToSingle(start[1]));
                        }
                        else
                        {
                            startPozice.X = Convert.ToInt32(start[0]);
                            startPozice.Z = Convert.ToInt32(start[2]);
                            startUhel = Convert.ToInt16(start[1]);
                        }

                        // On a full load, scenery is built around the start position and that
                        // position becomes the streaming anchor.
                        if (obsahNacten == false)
                        {
                            scena.LoadLevel(startPozice, false);
                            povrch.UpdatePosition(startPozice);
                            krajina.BuildBatches(startPozice);
                            predchoziPoziceVozidla = startPozice;
                        }

                        zatizeni.SendStatus(StringTable.LookupString1781() + (int)startPozice.X + StringTable.Text405() + (int)startPozice.Z + StringTable.LookupString1283() + Math.Round((double)startUhel, 0) + StringTable.LookupString1283() + zatizeni.GetVehicleName() + StringTable.LookupString1283() + simulace.GetDescription());
                        zatizeni.SetProgress(6);
                        simulace.FormatText(trasa[1], true, trasa[2]);
                        simulace.Refresh();
                        zatizeni.SetLoadingText(kontext.GameWorld.Translate(StringTable.LookupString1782()));
                        entity.RebuildSchedules(simulace.GetLabel());
                        // Channel levels set during the load configure the simulation once; the
                        // array is then replaced with zeros so they are not applied again.
                        if (entity.channelLevels[0] != 0f)
                        {
                            simulace.Configure((int)entity.channelLevels[0], entity.channelLevels[1], false);
                            entity.channelLevels = new float[2];
                        }
                        entity.UpdateVehicles(true);
                        zatizeni.SetProgress(6);
                        // Lighting is forced after a load, whether or not the hour changed.
                        AktualizovatOsvetleni(true);

                        // Because the game thread adds one second to the clock per real second,
                        // the clock difference is roughly the load time in seconds.
                        TimeSpan dobaNacitani = kontext.Clock.cas - casPred;

                        // Main and LCD targets are plain when anti-aliasing is 0; otherwise they
                        // are multisampled with the host's sample count and discard their
                        // contents.
                        if (zatizeni.AntiAliasing == 0)
                        {
                            RenderGlavní = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
                            prerenderZrcatkaLCD = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);
                        }
                        else
                        {
                            RenderGlavní = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24, zatizeni.GetMultiSampleCount(), RenderTargetUsage.DiscardContents);
                            prerenderZrcatkaLCD = new RenderTarget2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, false, graphics.GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24, zatizeni.GetMultiSampleCount(), RenderTargetUsage.DiscardContents);
                        }

                        // A new bloom filter is created on every load at the current viewport
                        // size.
                        bloomEfekt = new BloomFilter();
                        bloomEfekt.Load(GraphicsDevice, Content, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, SurfaceFormat.Color, null);
                        bloomEfekt.BloomPreset = BloomFilter.BloomPresets.Focussed;

                        zatizeni.SendStatus(StringTable.LookupString1783() + dobaNacitani.TotalSeconds + StringTable.LookupString1283() + zatizeni.GetVehicleName());
                        zatizeni.SetLoadingText(StringTable.Text48());
                        zatizeni.SetBusy(false);
                        // When content reuse is enabled, the next load of the same route, weather
                        // and variant skips the full scenery build.
                        if (zatizeni.ReuseContent)
                            obsahNacten = true;
                        zatizeni.SetState(0);
                        zatizeni.IsTransitioning = true;
                        wThread.Priority = System.Threading.ThreadPriority.Normal;
                    }

                    // Codes 5, 20, 21 and 2500 run host actions; 20, 21 and 2500 reset the state
                    // to 0 first.
                    if (stavOvladani == 5)
                        zatizeni.HandleInfoRequest();

                    if (stavOvladani == 20)
                    {
                        zatizeni.SetState(0);
                        zatizeni.ConfirmAction();
                    }
                    else if (stavOvladani == 21)
                    {
                        zatizeni.SetState(0);
                        zatizeni.CancelAction();
                    }
                    else if (stavOvladani == 2500)
                    {
                        zatizeni.SetState(0);
                        kontext.GameWorld.ApplyUpdate(zatizeni.PendingWorldData);
                    }
                }
                else if (stav == GameMode.Driving)
                {
                    // Online session: a position query goes out every 600 passes. Because of the
                    // decrement right after the reset, the next query comes 600 passes later.
                    if (zatizeni.IsOnlineSession)
                    {
                        if (odpocetStavu == 0)
                        {
                            zatizeni.Query(StringTable.LookupString1784() + (int)kontext.Camera.poziceVozidla.X + StringTable.Text405() + (int)kontext.Camera.poziceVozidla.Z + StringTable.LookupString1785() + kontext.Camera.rotaceVozidla + StringTable.LookupString1785() + zatizeni.GetVehicleName() + StringTable.LookupString1785() + zatizeni.VehicleId + StringTable.LookupString1785() + simulace.GetDescription() + StringTable.LookupString1786(), false);
                            // A report type above 0 starts the 7-second exit countdown that Update
                            // runs; type 1 also sends a final status first.
                            if (typHlaseni > 0)
                            {
                                if (typHlaseni == 1) zatizeni.SendStatus(StringTable.LookupString1787() + zatizeni.GetVehicleName() + StringTable.LookupString1283() + zatizeni.VehicleId);
                                odpocetUkonceni = 7;
                            }
                            odpocetStavu = 600;
                        }
                        odpocetStavu--;
                    }
                    else
                    {
                        // Offline: a position query every 30 passes and a status every 180, each
                        // counter reset before its decrement.
                        if (odpocetPozice == 0)
                        {
                            zatizeni.Query(StringTable.LookupString1784() + (int)kontext.Camera.poziceVozidla.X + StringTable.Text405() + (int)kontext.Camera.poziceVozidla.Z + StringTable.LookupString1785() + kontext.Camera.rotaceVozidla + StringTable.LookupString1785() + zatizeni.GetVehicleName() + StringTable.LookupString1785() + zatizeni.VehicleId + StringTable.LookupString1785() + simulace.GetDescription() + StringTable.LookupString1788(), false);
                            if (typHlaseni > 0)
                            {
                                if (typHlaseni == 1) zatizeni.SendStatus(StringTable.LookupString1787() + zatizeni.GetVehicleName() + StringTable.LookupString1283() + zatizeni.VehicleId);
                                odpocetUkonceni = 7;
                            }
                            odpocetPozice = 30;
                        }
                        odpocetPozice--;
                        if (odpocetStavu == 0)
                        {
                            OdeslatStav();
                            odpocetStavu = 180;
                        }
                        odpocetStavu--;
                    }

                    // Builds the editor that Update requested. The camera switches to Editor with
                    // the cursor at the vehicle position flattened to Y 0. stav changes before the
                    // lighting call, so AktualizovatOsvetleni uses hour 12.
                    if (stavEditoru == 1)
                    {
                        scena.LoadLevel(Vector3.Zero, true);
                        editor = new LevelEditor(Content, graphics.GraphicsDevice, kontext, scena, zatizeni, entity, doprava, povrch, teren, krajina, meridlo, silnice);
                        editor.BuildLevel(0, (int)zatizeni.GetResolution().X);
                        kontext.Camera.typ = Kamera.CameraType.Editor;
                        kontext.Camera.editor_poziceKurzoru = kontext.Camera.poziceVozidla;
                        kontext.Camera.editor_poziceKurzoru.Y = 0f;
                        stavEditoru = 2;
                        stav = GameMode.Editor;
                        AktualizovatOsvetleni();
                    }

                    // Streaming: once the vehicle is farther from the anchor than the view
                    // distance, the scene, surface and scenery are rebuilt around the vehicle.
                    if (Vector3.Distance(kontext.Camera.poziceVozidla, predchoziPoziceVozidla) > kontext.Camera.dohledovaVzdalenost)
                    {
                        predchoziPoziceVozidla = kontext.Camera.poziceVozidla;
                        scena.LoadLevel(predchoziPoziceVozidla, false);
                        povrch.UpdatePosition(predchoziPoziceVozidla);
                        krajina.BuildBatches(predchoziPoziceVozidla);
                    }

                    // A pending time update uses the same '_'-separated integer format as the
                    // settings; it is cleared after being applied and the lighting follows.
                    if (zatizeni.PendingTimeUpdate != StringTable.Text48())
                    {
                        string[] casti = zatizeni.PendingTimeUpdate.Split('_');
                        int[] hodnoty = Array.ConvertAll<string, int>(casti, int.Parse);
                        kontext.Clock.AktualizovatCas(hodnoty);
                        zatizeni.PendingTimeUpdate = StringTable.Text48();
                        AktualizovatOsvetleni();
                    }

                    // The simulation's Initialize and Update run once per pass, so about once a
                    // second.
                    simulace.Initialize();
                    simulace.Update();
                }
                else if (stav == GameMode.Editor)
                {
                    // Editor status goes out every 60 passes.
                    odpocetEditoru--;
                    if (odpocetEditoru == 0)
                    {
                        odpocetEditoru = 60;
                        zatizeni.SendStatus(StringTable.LookupString1789() + zatizeni.GetRouteName());
                    }

                    // Automatic export runs once the counter drops below 0 while no command is
                    // active and no export is running; Select mode skips the export but still
                    // resets the counter.
                    odpocetExportu--;
                    if (odpocetExportu < 0 && editor.activeIndex == 0 && editor.isExporting == false)
                    {
                        odpocetExportu = 1200;
                        if (editor.currentMode != LevelEditor.EditMode.Select)
                            editor.ExportDirectives();
                    }

                    // editor.activeIndex serves as a command slot: each command sets it to -1
                    // first so the next pass does not repeat it, then to -200 on success, or to
                    // -400 when the guarded commands throw. Height lookups are turned off around
                    // the commands that rebuild data.
                    if (editor.activeIndex == 1)
                    {
                        // Command 1 writes the colliders to a file in the route folder and sends
                        // the encoded scene description and colliders in one status line.
                        teren.HeightLookupDisabled = true;
                        editor.activeIndex = -1;
                        string popis = scena.BuildDescription();
                        popis = zatizeni.Encode(popis);
                        string kolize = editor.SerializeColliders();
                        zatizeni.WriteFile(kolize, StringTable.LookupString1224() + zatizeni.GetRouteName().Replace(StringTable.GetString603(), StringTable.Text48()), StringTable.LookupString1226());
                        kolize = zatizeni.Encode(kolize);
                        editor.IsSaving = true;
                        zatizeni.SendStatus(StringTable.LookupString1790() + popis + StringTable.LookupString1283() + kolize + StringTable.LookupString1283() + zatizeni.GetRouteName().Replace(StringTable.GetString603(), StringTable.Text48()));
                        editor.ShiftLabelsBelow(StringTable.Text94());
                        editor.activeIndex = -200;
                        editor.IsSaving = false;
                        teren.HeightLookupDisabled = false;
                    }
                    else if (editor.activeIndex == 2)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            teren.HeightLookupDisabled = true;
                            editor.SaveScene();
                            editor.ShiftLabelsBelow(StringTable.GetString529());
                            editor.activeIndex = -200;
                            teren.HeightLookupDisabled = false;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 3)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            teren.HeightLookupDisabled = true;
                            editor.SaveWires();
                            editor.ShiftLabelsBelow(StringTable.GetString530());
                            editor.activeIndex = -200;
                            teren.HeightLookupDisabled = false;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 4)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            editor.SavePointMarkers();
                            editor.ShiftLabelsBelow(StringTable.GetString531());
                            editor.activeIndex = -200;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 6)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            editor.ExportPanels();
                            editor.ShiftLabelsBelow(StringTable.GetString533());
                            editor.activeIndex = -200;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 7)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            editor.SaveAndReset(true);
                            editor.ShiftLabelsBelow(StringTable.GetString534());
                            editor.activeIndex = -200;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 8)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            teren.HeightLookupDisabled = true;
                            editor.SaveObjectLayers();
                            editor.ShiftLabelsBelow(StringTable.GetString535());
                            editor.activeIndex = -200;
                            teren.HeightLookupDisabled = false;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 13)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            teren.HeightLookupDisabled = true;
                            scena.BuildDescription();
                            editor.activeIndex = -200;
                            teren.HeightLookupDisabled = false;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 14)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            teren.HeightLookupDisabled = true;
                            editor.SaveAndReset(false);
                            editor.activeIndex = -200;
                            teren.HeightLookupDisabled = false;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 15)
                    {
                        editor.activeIndex = -1;
                        try
                        {
                            teren.HeightLookupDisabled = true;
                            editor.SaveHeightmap();
                            editor.activeIndex = -200;
                            editor.ShiftLabelsBelow(StringTable.LookupString1423());
                            teren.HeightLookupDisabled = false;
                        }
                        catch
                        {
                            editor.activeIndex = -400;
                        }
                    }
                    else if (editor.activeIndex == 16)
                    {
                        teren.HeightLookupDisabled = true;
                        editor.activeIndex = -1;
                        editor.SaveMapData();
                        editor.activeIndex = -200;
                        editor.ShiftLabelsBelow(StringTable.LookupString1539());
                        teren.HeightLookupDisabled = false;
                    }
                    else if (editor.activeIndex == 17)
                    {
                        // Command 17 does not set -1 first; it sets -200 after saving the spans.
                        teren.HeightLookupDisabled = true;
                        editor.SaveSpans();
                        editor.activeIndex = -200;
                        editor.ShiftLabelsBelow(StringTable.LookupString1346());
                        teren.HeightLookupDisabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the light settings for the season and hour, and reloads lighting-dependent
        /// resources when the light state changes or vynutit is set. Editor mode always uses hour
        /// 12.
        /// </summary>
        void AktualizovatOsvetleni(bool vynutit = false, int hodina = -1)
        {
            if (hodina == -1) hodina = kontext.Clock.cas.Hour;
            if (stav == GameMode.Editor) hodina = 12;
            // Seasonal factor cos(2π(day−172)/365.25): 1 on day 172, about −1 half a year later.
            // The two hours passed on range from 4 to 7 and from 16 to 21. Example: a factor of 0
            // gives Math.Round(5.5)=6 and Math.Round(18.5)=18 (round to even).
            double rocniDoba = Math.Cos(MathHelper.TwoPi * (kontext.Clock.cas.DayOfYear - 172) / 365.25);
            kontext.Light.PrvotniNastaveniSvetla((ushort)Math.Round(5.5 - 1.5 * rocniDoba), (ushort)Math.Round(18.5 + 2.5 * rocniDoba), true);

            // When the light changes, the scene, simulation, HUD and traffic effects are all
            // updated; these objects must already exist.
            if (kontext.Light.AktualizovatNasviceni(hodina) || vynutit)
            {
                scena.ReloadContent();
                simulace.Stop2();
                hud.SetRunning(kontext.Light.jeTma);
                doprava.ApplyEffectSettings();
            }
        }
        #endregion

        /// <summary>
        /// Modes stored in stav; the game starts in Loading.
        /// </summary>
        private enum GameMode : int
        {
            Loading = 0,
            Driving = 1,
            Editor = 2
        }
    }
}
