/*
 * Turns keyboard, mouse and steering-wheel flags into per-frame camera state for a vehicle
 * simulation: an outside orbit camera, an in-cab driver camera, a rear-bogie view, a pantograph
 * view, mirror views and a free editor camera. Update is the single per-frame entry point. It
 * handles mirror and look-around keys, then runs one mode method that writes position, target,
 * bearing and view matrix into view 0 of the pohledy list. NastavitMaticeProjekce rebuilds the
 * projection matrices of every view whenever zoom, near plane, fog or mode changes. The frustum
 * and accessor methods then answer visibility and matrix queries for whichever view
 * indexAktivniKamery selects.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Simulation2;
using System;
using System.Collections.Generic;

namespace JalnoNex
{

    /// <summary>
    /// Holds all camera state in one object. Positions such as poziceVozidla, poziceRidice and the
    /// mirror positions are public fields that this class only reads, except that Editor overwrites
    /// poziceVozidla with the cursor. Previous-frame input states are kept so that key and button
    /// presses can be detected as edges rather than as held states.
    /// </summary>
    public class Kamera
    {
        /// <summary>
        /// Selects which mode method Update runs. Venkovni is the orbit view, Kabina the driver
        /// view and Editor the cursor orbit. ZadniPojezd and NasazovaniSberacu are fixed views
        /// built from poziceRidice.
        /// </summary>
        public enum CameraType { Venkovni, Kabina, ZadniPojezd, Editor, NasazovaniSberacu };
        /// <summary>
        /// Current mode. Several keys and methods change it during Update, so it can differ between
        /// the start and the end of one frame.
        /// </summary>
        public CameraType typ;
        /// <summary>
        /// Mouse state from the previous Update call. Scroll and drag amounts are taken as the
        /// difference between it and the new state, and it is overwritten at the very end of
        /// Update.
        /// </summary>
        MouseState praveTlacitkoMysi = new MouseState();
        /// <summary>
        /// Keyboard state from the previous Update call, used to act only on the frame where a key
        /// goes from up to down.
        /// </summary>
        KeyboardState praveTlacitkoKlavesnice = new KeyboardState();

        // Pro optimalizaci
        /// <summary>
        /// Koule s kterou má být testována kolize modelu. Není-li model uvnitř této koule nemusí se vykreslovat.
        /// </summary>
        public BoundingSphere kolizniKouleKamery;
        /// <summary>
        /// Vehicle, driver and mirror positions plus the vehicle rotation in degrees (Y is heading,
        /// X pitch, Z roll). The camera modes read them as anchors.
        /// </summary>
        public Vector3 poziceVozidla,
                            poziceRidice,
                            poziceLeveZrcatko,
                            pozicePraveZrcatko,
                            poziceZadniPojezd,
                            rotaceVozidla;
        /// <summary>
        /// Returned by MaticeView instead of the active view's matrix while rezimOdrazuVody is
        /// true. This class never computes it.
        /// </summary>
        public Matrix reflectionViewMatrix;

        /// <summary>
        /// Width-to-height ratio fed into the main view's projection. Changing it through
        /// ResetDefault only takes effect at the next NastavitMaticeProjekce call.
        /// </summary>
        private float aspectRatio { get; set; }

        /// <summary>
        /// Cab view kept in coordinates relative to the driver (origin at poziceRidice). It shares
        /// the main view's projection and is filled only while in Kabina mode.
        /// </summary>
        public Pohled PohledKabina;

        #region Editor
        /// <summary>
        /// Editor request fields. A non-zero editor_nastavitPresunPozice starts a glide of the
        /// cursor to that point. editor_cilovaRotace holds the target yaw, pitch and orbit distance
        /// in degrees and units.
        /// </summary>
        public Vector3 editor_nastavitPresunPozice = Vector3.Zero,
                                    editor_cilovaRotace = new Vector3(20, 25, 500),
                                    editor_poziceKurzoru = Vector3.Zero;
        /// <summary>
        /// Smoothed copy of editor_cilovaRotace that the editor camera actually uses. The arrow
        /// keys move along its yaw, at a speed equal to its distance per second.
        /// </summary>
        private Vector3 editor_trenovanyCil = Vector3.Zero;
        #endregion
        #region Pozice zpetnych zrcatek


        /// <summary>
        /// [X] = natocení kamery,
        /// [Y] = pozice Y,
        /// [Z] = vzdalenost
        /// </summary>
        private Vector3 zpetne_zrcatko_pohled1 = new Vector3(5.33f, 12.27f, 0),
                                zpetne_zrcatko_pohled2 = new Vector3(-19.66f, 0.1366f, 0);

        /// <summary>
        /// Cab zoom (field of view in radians) applied as kabina_cilovyZoom when looking at the
        /// left or right rear mirror.
        /// </summary>
        private float zpetne_zrcatko_zoom1 = 0.973524f,
                      zpetne_zrcatko_zoom2 = 0.84786f;

        /// <summary>
        /// Height added to the editor cursor before the camera orbits it, so the camera looks at a
        /// point above the cursor.
        /// </summary>
        public float editor_vyskaKurzorupevna = 0;
        #endregion

        /// <summary>
        /// While true, key D6 cannot switch from the cab to the outside camera.
        /// </summary>
        public bool vynucenyPohledKabiny = false;

        public bool jeInteraktivniKabina = false;

        #region Venkovní kamera
        /// <summary>
        /// Default cab look direction as offsets (X yaw, Y pitch, Z roll) in degrees. Resets and
        /// the end of side or mirror looks return cilovaRotace_local to it, and F4 overwrites it
        /// with the current look with roll zeroed.
        /// </summary>
        private Vector3 venkovni_cilovaPozice = new Vector3(-1.5f, -5.33f, 0);
        /// <summary>
        /// Target cab look offsets. Mouse drag, presets and resets write it, and rotace_local eases
        /// toward it.
        /// </summary>
        private Vector3 cilovaRotace_local = Vector3.Zero;
        /// <summary>
        /// Smoothed cab look offsets that actually drive the cab camera each frame.
        /// </summary>
        private Vector3 rotace_local = Vector3.Zero;
        /// <summary>
        /// Saved default outside orbit as (yaw degrees, pitch degrees, distance). D6, a quick
        /// double right-click and the end of a side look restore it. F4 in the outside view saves
        /// the current orbit into it.
        /// </summary>
        private Vector3 venkovni_pozice = new Vector3(20, 3, 420);
        /// <summary>
        /// Target outside orbit (yaw, pitch, distance). venkovni_Rotace eases toward it.
        /// </summary>
        public Vector3 venkovni_cilovaRotace = Vector3.Zero;
        /// <summary>
        /// Smoothed outside orbit actually used to place the camera. MaticeRotaceKamery and
        /// VratitRotaciKamery expose it.
        /// </summary>
        private Vector3 venkovni_Rotace = Vector3.Zero;

        /// <summary>
        /// Frozen outside camera position and optional frozen look target. A target of Vector3.Zero
        /// means "keep looking at the vehicle".
        /// </summary>
        private Vector3 rezimPevneKamery_pozice = Vector3.Zero;
        private Vector3 rezimPevneKamery_cil = Vector3.Zero;
        #endregion

        /// <summary>
        /// Vehicle kind set by ResetDefault. Value 1 enables the D7/Tab pantograph look and value 2
        /// enables the D8 rear-bogie view.
        /// </summary>
        private int index_typSoupravy = 0;

        /// <summary>
        /// Current forward shift of the outside camera along the vehicle heading. It eases toward
        /// maxPosunVenkovniKamery during side looks or a cab switch, and back to 0 otherwise.
        /// </summary>
        private float posuvVenkovniKameraZCil = 0;
        /// <summary>
        /// Value of volantPohledPraveZrcatko from the previous frame, used to detect the wheel's
        /// right-mirror request ending.
        /// </summary>
        private bool volantPohledPraveZrcatko_zaloha = false;

        #region Zrcátka
        public bool rezimZrcatka = false;

        /// <summary>
        /// Mirror refresh period and its countdown. 0 turns in-cab mirror rendering off, so mirror
        /// keys fall back to direct mirror views. Above 1 the countdown cycles, for example 2 gives
        /// 1, 2, 1, 2 on successive frames.
        /// </summary>
        public int pocetSnimkuGenerovaniZrcatka = 1, pocetSnimkuDalsiGenerovaniZrcatka = 1;
        #endregion

        /// <summary>
        /// Upper bound for posuvVenkovniKameraZCil. It also scales the extra height added while the
        /// shift is active.
        /// </summary>
        public float maxPosunVenkovniKamery = 0;
        /// <summary>
        /// Steering input and absolute speed used only to compute the cab yaw lean while turning.
        /// </summary>
        public float rotaceVolantu = 0;
        public float rychlostVozidlaAbs = 0;
        /// <summary>
        /// One-shot yaw request for the editor, where -1 means none; Editor consumes it and resets
        /// it. KamerVozZadu also reads it as an absolute yaw in degrees.
        /// </summary>
        public float editor_nastavitRotaceKamery = -1;
        /// <summary>
        /// Terrain height under the outside camera; the orbit camera is kept at least 10 units
        /// above it.
        /// </summary>
        public float vyskaTerenu = 0;
        public float dohledovaVzdalenost = 0;
        /// <summary>
        /// Middle draw distance from the last projection rebuild, at least 5500 and taken before
        /// the fog limit is applied.
        /// </summary>
        public float dohledovaVzdalenostLOD = 0;
        /// <summary>
        /// Direct mirror views: view 0 is moved to the mirror position itself. They differ from
        /// pohledNaLeveZrcatko and pohledNaPraveZrcatko, which only turn the cab camera toward the
        /// mirror.
        /// </summary>
        public bool pohledLeveZrcatko = false;
        public bool pohledPraveZrcatko = false;

        public bool pohledNaLeveZrcatko = false;
        public bool pohledNaPraveZrcatko = false;

        // Pohledy nejsou zrcátka
        public bool pohledVlevo = false;
        /// <summary>
        /// Side-look flags. Key D1 or D2 sets them, and so do the volantPohled flags. While true,
        /// the cab or orbit target is forced to a preset angle.
        /// </summary>
        public bool pohledVpravo = false;
        public bool pohledSberace = false;
        /// <summary>
        /// Enables the cab yaw lean while turning; ResetDefault sets it from its
        /// rotaceKameryZataceni argument.
        /// </summary>
        private bool rolovatVlevoVpravo = true;
        /// <summary>
        /// When false, the editor ignores the scroll wheel for orbit distance.
        /// </summary>
        public bool rolovatVzdalenostKamery = true;
        public bool volantPohledVlevo = false;
        public bool volantPohledVpravo = false;
        public bool volantPohledLeveZrcatko = false;
        public bool volantPohledPraveZrcatko = false;

        /// <summary>
        /// Fixed outside camera mode, toggled with RightControl+RightShift in the outside view.
        /// </summary>
        public bool rezimPevneKamery = false;


        #region Kamera v kabině
        /// <summary>
        /// One-frame swing impulse. Update folds it into maxZhoupnutiKabinaKamery and clears it.
        /// </summary>
        public float silaZhoupnutiKabinakamery = 0;
        /// <summary>
        /// When true, the cab camera turns toward the stored mirror presets while a look-at-mirror
        /// flag is set.
        /// </summary>
        public bool jsouRealnaZpetnaZractka = false;

        /// <summary>
        /// Requests the right-mirror look in the cab without a key. Any manual look change clears
        /// it, and the _var copy from the previous frame detects it being switched off.
        /// </summary>
        public bool pohledNaPraveZrcatkoZapnutAutomaticky = false;
        private bool pohledNaPraveZrcatkoZapnutAutomaticky_var = false;

        /// <summary>
        /// Fog end distance from the last Update. A positive value caps all draw distances in
        /// NastavitMaticeProjekce.
        /// </summary>
        private float konecMlhy = 0;

        /// <summary>
        /// Swing spring state: target amplitude, velocity-like term, current vertical offset
        /// subtracted from the cab camera height, and a motion flag. GeometryUtil.StepSpring
        /// advances all four.
        /// </summary>
        public float maxZhoupnutiKabinaKamery = 0;
        private float zhoupnutiKabinaKamery_zpomalovac = 0;
        public float zhoupnutiKabinaKamery = 0;

        /// <summary>
        /// Tracks the last value passed to NastavitVraceniKameryDoDefaultu so that only a change
        /// from true to false restores the default.
        /// </summary>
        private bool vraceniKameryDoDefaultu = false;
        private bool zhoupnutiKabinaKamery_pohyb = false;

        /// <summary>
        /// Set by D5 to animate the orbit camera toward the vehicle and then switch to Kabina once
        /// the forward shift is within 40 units of its maximum.
        /// </summary>
        public bool prepnoutDoKabiny = false;

        private bool rotaceKameryZataceni = false;

        /// <summary>
        /// rotace is this frame's lean step. kabina_zakladniRotace is the accumulated turning lean,
        /// clamped to ±50 and decaying with speed.
        /// </summary>
        private float rotace = 0, kabina_zakladniRotace = 0;

        /// <summary>
        /// Double right-click detector. Each right-button release adds 5 and it decays at 10 per
        /// second, so two releases close together exceed 9 (cab) or 8 (outside) and reset the view.
        /// </summary>
        private float zhoupnuti_navratKabinyPolohu = 0;

        /// <summary>
        /// Lean from the previous frame. The difference against it accumulates into
        /// kabina_nakreneniKabinyMax, which is added to the cab yaw.
        /// </summary>
        private float kabina_zakladniRotace_posledni = 0;

        /// <summary>
        /// Cab zoom used in the previous frame. When kabina_aktualniZoom differs from it, the
        /// projection is rebuilt.
        /// </summary>
        private float zoomKamery_local = 1.0573f;
        /// <summary>
        /// Field of view actually passed to the main projection. It is kabina_aktualniZoom in the
        /// cab without direct mirror views, otherwise π/4.
        /// </summary>
        private float zoomKamery = 0.7853982f; // 45 stupnu
        /// <summary>
        /// Default cab field of view restored by resets; F4 stores the current zoom here.
        /// </summary>
        private float zoomKamery_local_default = 1.0573f;
        /// <summary>
        /// Target and smoothed cab field of view in radians. The target is clamped to 0.4–1.5, and
        /// the current value eases toward it.
        /// </summary>
        public float kabina_cilovyZoom = 1.0573f;
        private float kabina_aktualniZoom = 1.0573f;
        /// <summary>
        /// Running sum of per-frame lean changes. Starting from 0 it equals minus
        /// kabina_zakladniRotace, and mirror presets subtract it so the mirror stays in view while
        /// leaning.
        /// </summary>
        private float kabina_nakreneniKabinyMax = 0;
        #endregion

        #region Vnitřní proměnné frustumu
        // Pohledy se snímkem
        // 0 - Default pohled kamery
        // 1 - Pohled na boční zrcátko (levé)
        // 2 - Pohled na boční zrcátko (pravé)
        // 3 - Pohled na sběrač (pro snímání)
        public int indexAktivniKamery = 0;
        /// <summary>
        /// Set only by PridatNovyPohled and VycistitPohledy.
        /// </summary>
        public int pocetPohledu = 0;

        /// <summary>
        /// Existuje zpětné zrcátko [true], nebo se používají zrcátka z GPS [false]
        /// </summary>
        public bool existujeZpetneZrcatko = false;
        /// <summary>
        /// Pohled snímku s odrazem vody ve scéně
        /// </summary>
        public bool rezimOdrazuVody = false;
        #endregion
        /// <summary>
        /// View 0 is the main camera that the mode methods write. Views 1–3 get the mirror and
        /// pantograph projections in NastavitMaticeProjekce, and their positions come from
        /// NastavitPoziciKamery and NastavitCilKamery.
        /// </summary>
        private List<Pohled> pohledy = new List<Pohled>();

        /// <summary>
        /// Creates the main view and the cab view, then builds the projections. Both cab look
        /// offsets start at the default, and the outside target starts at the saved orbit, so
        /// neither view animates on the first frame.
        /// </summary>
        public Kamera(float aspectRatio, float dohledovaVzdalenost)
        {
            pohledy.Add(new Pohled());
            PohledKabina = new Pohled();
            kolizniKouleKamery = new BoundingSphere(new Vector3(0), 20);
            this.aspectRatio = aspectRatio;
            NastavitMaticeProjekce(dohledovaVzdalenost);
            rotace_local = venkovni_cilovaPozice;
            cilovaRotace_local = venkovni_cilovaPozice;
            venkovni_cilovaRotace = venkovni_pozice;
        }

        /// <summary>
        /// Rebuilds every view's projection from the base draw distance. Example with 10000 and no
        /// fog: far 25000, middle 6000, near raised from 3000 to 9000, LOD 6000. The argument is
        /// stored before the fog clamp, so repeated calls do not shrink it further.
        /// </summary>
        public void NastavitMaticeProjekce(float dohledovaVzdalenost)
        {
            this.dohledovaVzdalenost = dohledovaVzdalenost;
            float dohledovaVzdalenost_dalka = dohledovaVzdalenost * 2.5f,
                    dohledovaVzdalenost_stredni = dohledovaVzdalenost * 0.6f,
                     dohledovaVzdalenost_blizka = dohledovaVzdalenost * 0.3f;

            float minimalniVzdalenost = 15;
            if (dohledovaVzdalenost_stredni < 5500) dohledovaVzdalenost_stredni = 5500;
            if (dohledovaVzdalenost_blizka < 9000) dohledovaVzdalenost_blizka = 9000;

            // Captured before the fog clamp, so fog never lowers the LOD distance.
            dohledovaVzdalenostLOD = dohledovaVzdalenost_stredni;
            // Only the plain cab view uses the smoothed cab zoom. Direct mirror views and every
            // other mode use a fixed 45° field of view.
            if (typ == CameraType.Kabina && !pohledLeveZrcatko && !pohledPraveZrcatko) zoomKamery = kabina_aktualniZoom;
            else zoomKamery = (float)(Math.PI / 4);

            // Example: fog end 4000 with base 10000 gives base 4000, far 5200 (fog × 1.3), middle
            // 4000 and near 4000.
            if (konecMlhy > 0)
            {
                if (konecMlhy < dohledovaVzdalenost) dohledovaVzdalenost = konecMlhy;
                if (konecMlhy < dohledovaVzdalenost_dalka) dohledovaVzdalenost_dalka = konecMlhy * 1.3f;
                if (konecMlhy < dohledovaVzdalenost_stredni) dohledovaVzdalenost_stredni = konecMlhy;
                if (konecMlhy < dohledovaVzdalenost_blizka) dohledovaVzdalenost_blizka = konecMlhy;
            }
            // Near plane is 15 units normally and 6 for the cab and direct mirror views, so the
            // nearby cab and mirror geometry is not clipped.
            if (pohledLeveZrcatko || pohledPraveZrcatko || typ == CameraType.Kabina) minimalniVzdalenost = 6;
            // View 0 uses the current zoom and aspect. Views 1 and 2 use a fixed 0.9 field of view
            // and 0.9 aspect with half the near distance. View 3 is cut to 400 units (200 near),
            // and views beyond index 3 are left untouched.
            for (int i = 0; i < pohledy.Count; i++)
            {
                if (i == 0) // Hlavní kamera
                    pohledy[0].NastavitMatice(zoomKamery, aspectRatio, minimalniVzdalenost, dohledovaVzdalenost_dalka, dohledovaVzdalenost, dohledovaVzdalenost_stredni, dohledovaVzdalenost_blizka);
                else if (i == 1)
                    pohledy[1].NastavitMatice(0.9f, 0.9f, minimalniVzdalenost, dohledovaVzdalenost_dalka, dohledovaVzdalenost, dohledovaVzdalenost_stredni, dohledovaVzdalenost_blizka / 2);
                else if (i == 2)
                    pohledy[2].NastavitMatice(0.9f, 0.9f, minimalniVzdalenost, dohledovaVzdalenost_dalka, dohledovaVzdalenost, dohledovaVzdalenost_stredni, dohledovaVzdalenost_blizka / 2);
                else if (i == 3)
                    pohledy[3].NastavitMatice(0.9f, 0.9f, minimalniVzdalenost, 400, 400, 400, 200);
            }
            // The cab view always mirrors the main view's projection settings.
            PohledKabina.NastavitMatice(zoomKamery, aspectRatio, minimalniVzdalenost, dohledovaVzdalenost_dalka, dohledovaVzdalenost, dohledovaVzdalenost_stredni, dohledovaVzdalenost_blizka);

        }

        /// <summary>
        /// Nová metoda pohledu na souřadnici ve 3D světě
        /// </summary>
        public void Update(KeyboardState stavKlavesnice, MouseState stavMysi, float delta, float konecMlhy)
        {
            // Each view first rebuilds its view matrix and frustums from the position and target
            // it holds at this point. View 0 is recomputed by the mode code below and gets its
            // frustums rebuilt at the end.
            for (int i = 0; i < pohledy.Count; i++)
                pohledy[i].Update();

            PohledKabina.Update();

            // A change in fog end rebuilds the projections once, rather than on every frame.
            if (!(this.konecMlhy == konecMlhy))
            {
                this.konecMlhy = konecMlhy;
                NastavitMaticeProjekce(dohledovaVzdalenost);
            }
            // Counts the mirror refresh countdown down and reloads it at 0; it is inactive for a
            // period of 0 or 1.
            if (pocetSnimkuGenerovaniZrcatka > 1)
            {
                pocetSnimkuDalsiGenerovaniZrcatka--;
                if (pocetSnimkuDalsiGenerovaniZrcatka <= 0)
                    pocetSnimkuDalsiGenerovaniZrcatka = pocetSnimkuGenerovaniZrcatka;
            }
            if (typ == CameraType.Editor)
                Editor(stavKlavesnice, stavMysi, delta);
            else
            {
                // Adds the impulse against the current amplitude's sign. Example: amplitude 2 and
                // impulse 8 give 2 − 8 × 0.25 = 0. The spring is then stepped only while the
                // amplitude is non-zero.
                if (silaZhoupnutiKabinakamery != 0)
                {
                    if (maxZhoupnutiKabinaKamery > 0)
                        maxZhoupnutiKabinaKamery += silaZhoupnutiKabinakamery * -0.25f;
                    else
                        maxZhoupnutiKabinaKamery += silaZhoupnutiKabinakamery * 0.25f;

                    silaZhoupnutiKabinakamery = 0;
                }
                if (maxZhoupnutiKabinaKamery != 0)
                    zhoupnutiKabinaKamery = GeometryUtil.StepSpring(delta, 2, 22, zhoupnutiKabinaKamery, maxZhoupnutiKabinaKamery, zhoupnutiKabinaKamery_zpomalovac, zhoupnutiKabinaKamery_pohyb,
                out maxZhoupnutiKabinaKamery,
                out zhoupnutiKabinaKamery_zpomalovac,
                out zhoupnutiKabinaKamery_pohyb);

                // A right-button release counts only when the left button is also up. The decay
                // below runs in the same frame, so one click leaves just under 5.
                if (praveTlacitkoMysi.RightButton == ButtonState.Pressed && stavMysi.RightButton == ButtonState.Released && stavMysi.LeftButton == ButtonState.Released)
                    zhoupnuti_navratKabinyPolohu += 5f;
                if (zhoupnuti_navratKabinyPolohu > 0) zhoupnuti_navratKabinyPolohu -= 10 * delta;



                // D1/D2 act as hold-to-look. The flag stays set while the key or the wheel request
                // holds, and is cleared only on the frame the key is released.
                if (stavKlavesnice.IsKeyDown(Keys.D1) || volantPohledVlevo) pohledVlevo = true;
                else if (stavKlavesnice.IsKeyUp(Keys.D1) && praveTlacitkoKlavesnice.IsKeyDown(Keys.D1)) VypnoutPohledVlevo();
                if (stavKlavesnice.IsKeyDown(Keys.D2) || volantPohledVpravo) pohledVpravo = true;
                else if (stavKlavesnice.IsKeyUp(Keys.D2) && praveTlacitkoKlavesnice.IsKeyDown(Keys.D2)) VypnoutPohledVpravo();

                #region Zrcátka
                // A held mirror key picks a direct mirror view when in-cab mirror rendering is
                // off, no rear mirror exists, LeftShift is held in the cab, or the camera is
                // outside. Otherwise the cab camera turns toward the mirror.
                if (stavKlavesnice.IsKeyDown(Keys.D3) || volantPohledLeveZrcatko)
                {
                    if (pocetSnimkuGenerovaniZrcatka == 0 || !existujeZpetneZrcatko ||
                        (stavKlavesnice.IsKeyDown(Keys.LeftShift) && typ == CameraType.Kabina) || typ == CameraType.Venkovni)
                    {
                        pohledLeveZrcatko = true;
                    }
                    else if (existujeZpetneZrcatko)
                        pohledNaLeveZrcatko = true;
                }
                else
                {
                    if (!pohledNaPraveZrcatko && !pohledPraveZrcatko)
                        VypnoutHlavniZrcatka();
                }
                if (stavKlavesnice.IsKeyDown(Keys.D4) || volantPohledPraveZrcatko || (pohledNaPraveZrcatkoZapnutAutomaticky && typ == CameraType.Kabina))
                {
                    // Before the right mirror is enabled, mirror state is cleared on a D3 release
                    // or when the wheel's right request held last frame without a left one, so the
                    // left mirror does not stay active alongside it.
                    if ((stavKlavesnice.IsKeyUp(Keys.D3) && praveTlacitkoKlavesnice.IsKeyDown(Keys.D3)) ||
                        (!volantPohledLeveZrcatko && volantPohledPraveZrcatko_zaloha))
                    {
                        VypnoutHlavniZrcatka();
                    }

                    if (pocetSnimkuGenerovaniZrcatka == 0 || !existujeZpetneZrcatko ||
                        (stavKlavesnice.IsKeyDown(Keys.LeftShift) && typ == CameraType.Kabina) || typ == CameraType.Venkovni)
                    {
                        pohledPraveZrcatko = true;
                    }
                    else if (existujeZpetneZrcatko)
                        pohledNaPraveZrcatko = true;
                }
                else if (!pohledNaLeveZrcatko && !pohledLeveZrcatko)
                    VypnoutHlavniZrcatka();

                // Ends direct mirror views as soon as no key or wheel request holds either mirror.
                if (pohledLeveZrcatko || pohledPraveZrcatko)
                    if (stavKlavesnice.IsKeyUp(Keys.D3) && stavKlavesnice.IsKeyUp(Keys.D4) && !volantPohledLeveZrcatko && !volantPohledPraveZrcatko)
                        VypnoutHlavniZrcatka();

                // In the cab with nothing requesting a mirror, all mirror state is cleared. It is
                // also cleared on the frame the automatic right-mirror request turns off.
                if ((stavKlavesnice.IsKeyUp(Keys.D3) && stavKlavesnice.IsKeyUp(Keys.D4) && !volantPohledLeveZrcatko &&
                    !volantPohledPraveZrcatko && !pohledNaPraveZrcatkoZapnutAutomaticky && typ == CameraType.Kabina) ||
                    (pohledNaPraveZrcatkoZapnutAutomaticky_var && !pohledNaPraveZrcatkoZapnutAutomaticky))
                {
                    VypnoutHlavniZrcatka();
                }
                #endregion

                #region Přepínání opříjezdový/nájezdový pohled
                // D5 starts a transition into the cab. The type is set to Venkovni so that
                // KamerVenku animates the approach and later switches to Kabina.
                if (stavKlavesnice.IsKeyDown(Keys.D5) && praveTlacitkoKlavesnice.IsKeyUp(Keys.D5))
                {
                    pohledNaPraveZrcatkoZapnutAutomaticky = false;
                    typ = CameraType.Venkovni;
                    prepnoutDoKabiny = true;
                }
                else if (stavKlavesnice.IsKeyDown(Keys.D6) && praveTlacitkoKlavesnice.IsKeyUp(Keys.D6) && !vynucenyPohledKabiny)
                {
                    // Leaving the cab puts the orbit close in (15, 10, 10) and at full forward
                    // shift. The easing then swings it out to the saved orbit, and the projection
                    // is rebuilt so the outside near plane and zoom apply.
                    if (typ == CameraType.Kabina)
                    {
                        pohledNaPraveZrcatkoZapnutAutomaticky = false;
                        typ = CameraType.Venkovni;
                        posuvVenkovniKameraZCil = maxPosunVenkovniKamery;
                        venkovni_Rotace.X = 15;
                        venkovni_Rotace.Y = 10;
                        venkovni_Rotace.Z = 10;
                        prepnoutDoKabiny = false;
                        venkovni_cilovaRotace = venkovni_pozice;
                        NastavitMaticeProjekce(dohledovaVzdalenost);
                    }
                    prepnoutDoKabiny = false;
                    typ = CameraType.Venkovni;
                }
                #endregion

                #region Nasazovaní sběrače  / Snímání vlaku
                // Pohled před kabinu
                if ((stavKlavesnice.IsKeyDown(Keys.D7) || stavKlavesnice.IsKeyDown(Keys.Tab)) &&
                    index_typSoupravy == 1)
                    pohledSberace = true;
                else
                    pohledSberace = false;
                #endregion

                // D8 selects the rear-bogie view only for vehicle kind 2, but it rebuilds the
                // projection on any press.
                if (stavKlavesnice.IsKeyDown(Keys.D8) && praveTlacitkoKlavesnice.IsKeyUp(Keys.D8)) // Pohled na zadní pojezd
                {
                    if (index_typSoupravy == 2)
                    {
                        typ = CameraType.ZadniPojezd;
                    }
                    NastavitMaticeProjekce(dohledovaVzdalenost);
                }

                // Direct left mirror: the camera sits at the mirror and looks 150 units backwards
                // along the vehicle heading. The projection is rebuilt every frame here so the 45°
                // view and the 6-unit near plane stay in force.
                if (pohledLeveZrcatko)
                {
                    NastavitMaticeProjekce(dohledovaVzdalenost);
                    pohledy[0].poziceKamery = poziceLeveZrcatko;
                    pohledy[0].cilKamery = GeometryUtil.MoveAlongHeading(pohledy[0].poziceKamery, rotaceVozidla.Y, -150);
                    pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Up);
                    pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, pohledy[0].cilKamery);
                }
                else if (pohledPraveZrcatko)
                {
                    NastavitMaticeProjekce(dohledovaVzdalenost);
                    pohledy[0].poziceKamery = pozicePraveZrcatko;
                    // The right-mirror target is 300 units back and 40 units to the side (heading
                    // − 90). Its height is then lowered by the mirror's height above the vehicle
                    // position.
                    pohledy[0].cilKamery = GeometryUtil.MoveAlongHeadings(pohledy[0].poziceKamery, rotaceVozidla.Y, -300, rotaceVozidla.Y - 90, 40);
                    pohledy[0].cilKamery.Y = pohledy[0].cilKamery.Y - pozicePraveZrcatko.Y + poziceVozidla.Y;
                    pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Up);
                    pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, pohledy[0].cilKamery);
                }
                else if (pohledSberace)
                {
                    // Pantograph look from 40 units above the left mirror toward a point 190 units
                    // above the vehicle position.
                    pohledy[0].poziceKamery = poziceLeveZrcatko;
                    pohledy[0].poziceKamery.Y += 40;
                    pohledy[0].cilKamery = poziceVozidla;
                    pohledy[0].cilKamery.Y += 190;
                    pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Up);
                    pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, pohledy[0].cilKamery);
                }
                else
                {
                    // Runs only when no direct mirror or pantograph look is active. No branch
                    // exists for Editor because that mode is handled above.
                    switch (typ)
                    {
                        case CameraType.Kabina: KamerVeVoze(stavKlavesnice, stavMysi, delta); break;
                        case CameraType.Venkovni: KamerVenku(stavKlavesnice, stavMysi, delta); break;
                        case CameraType.ZadniPojezd: KamerVozZadu(); break;
                        case CameraType.NasazovaniSberacu: PohledSberace(); break;
                    }
                }


            }
            // Culling sphere and view 0 frustums follow the final camera position of this frame,
            // whichever mode set it.
            kolizniKouleKamery.Center = pohledy[0].poziceKamery;
            pohledy[0].NastavitFrustum();

            // Pro výpočet zapnutí pohledu na nové zrcátko.
            pohledNaPraveZrcatkoZapnutAutomaticky_var = pohledNaPraveZrcatkoZapnutAutomaticky;
            // Previous-frame input is saved last, so every edge test above compares against the
            // earlier frame.
            praveTlacitkoKlavesnice = stavKlavesnice;
            praveTlacitkoMysi = stavMysi;
            volantPohledPraveZrcatko_zaloha = volantPohledPraveZrcatko;
        }

        public Vector3 VratitRotaciKamery()
        {
            return venkovni_Rotace;
        }
        /// <summary>
        /// Rotation from the smoothed outside orbit: pitch by orbit X degrees followed by yaw by
        /// orbit Y degrees.
        /// </summary>
        public Matrix MaticeRotaceKamery()
        {
            return GeometryUtil.RotationXDegrees(venkovni_Rotace.X) *
                                    GeometryUtil.RotationYDegrees(venkovni_Rotace.Y);
        }

        #region Update pohledu

        /// <summary>
        /// Driver camera. It eases zoom and look offsets toward their targets, adds the turning
        /// lean and swing, and writes both view 0 in world space and PohledKabina relative to the
        /// driver.
        /// </summary>
        private void KamerVeVoze(KeyboardState stavKlavesnice, MouseState stavMysi, float delta)
        {
            float zmenaZoom;
            // Scroll delta is previous minus current, so scrolling up narrows the field of view.
            // Example: one 120-unit notch at delta 0.016 gives −2.3° (about −0.04 rad).
            float zoomChange = praveTlacitkoMysi.ScrollWheelValue - stavMysi.ScrollWheelValue;
            kabina_cilovyZoom += MathHelper.ToRadians(zoomChange * 1.2f * delta);

            if (stavKlavesnice.IsKeyDown(Keys.NumPad3) && kabina_aktualniZoom > 0.3f)
                kabina_cilovyZoom -= 1f * delta;
            kabina_cilovyZoom = MathHelper.Clamp(kabina_cilovyZoom, .4f, 1.5f);

            // The current zoom closes 7 × delta of the gap each frame and snaps once within
            // 0.0005.
            zmenaZoom = kabina_aktualniZoom - kabina_cilovyZoom;
            if (Math.Abs(zmenaZoom) < 0.0005f)
                kabina_aktualniZoom = kabina_cilovyZoom;
            else
                kabina_aktualniZoom -= zmenaZoom * 7 * delta;

            if (kabina_aktualniZoom != zoomKamery_local)
                NastavitMaticeProjekce(dohledovaVzdalenost);

            // F10 toggles in-cab mirror rendering between off (0) and a period of 2. It works only
            // when a rear mirror exists.
            if (stavKlavesnice.IsKeyDown(Keys.F10) && praveTlacitkoKlavesnice.IsKeyUp(Keys.F10) && existujeZpetneZrcatko)
            {
                if (pocetSnimkuGenerovaniZrcatka > 0)
                {
                    pocetSnimkuGenerovaniZrcatka = 0;
                    pocetSnimkuDalsiGenerovaniZrcatka = 0;
                }
                else
                {
                    pocetSnimkuGenerovaniZrcatka = 2;
                    pocetSnimkuDalsiGenerovaniZrcatka = 2;
                }
            }

            // Uložení pozice
            if (stavKlavesnice.IsKeyDown(Keys.F4) && praveTlacitkoKlavesnice.IsKeyUp(Keys.F4))
            {
                venkovni_cilovaPozice = rotace_local;
                zoomKamery_local_default = kabina_aktualniZoom;
                venkovni_cilovaPozice.Z = 0;
            }

            // Reset pozice kamery
            if ((stavKlavesnice.IsKeyDown(Keys.NumPad0) && praveTlacitkoKlavesnice.IsKeyUp(Keys.NumPad0)) ||
                zhoupnuti_navratKabinyPolohu > 9)
            {
                pohledNaPraveZrcatkoZapnutAutomaticky = false;
                cilovaRotace_local = venkovni_cilovaPozice;
                kabina_cilovyZoom = zoomKamery_local_default;
            }
            // Dragging with the right button held turns the look target. The gain is 4 for yaw and
            // 8 for pitch per pixel per second, and any drag cancels the automatic right-mirror
            // look.
            if (stavMysi.RightButton == ButtonState.Pressed)
            {
                pohledNaPraveZrcatkoZapnutAutomaticky = false;
                cilovaRotace_local.X += (praveTlacitkoMysi.X - stavMysi.X) * 4 * delta;
                cilovaRotace_local.Y += (praveTlacitkoMysi.Y - stavMysi.Y) * 8 * delta;
            }

            // Výpočet rotace kabiny při zatáčení
            if (rolovatVlevoVpravo)
            {
                // Lean step = steering × (speed/80) × delta, squared with its sign kept. Example:
                // steering 10, speed 80, delta 0.02 give 0.2, then 0.04. The accumulated lean then
                // decays by (speed/120) × delta of itself.
                rotace = rotaceVolantu * (rychlostVozidlaAbs / 80) * delta;
                if (rotaceVolantu > 0)
                    rotace *= rotace;
                else if (rotaceVolantu < 0)
                    rotace *= -rotace;

                kabina_zakladniRotace -= rotace;
                kabina_zakladniRotace -= kabina_zakladniRotace * (rychlostVozidlaAbs / 120) * delta;
                kabina_zakladniRotace = MathHelper.Clamp(kabina_zakladniRotace, -50, 50);

                kabina_nakreneniKabinyMax += kabina_zakladniRotace_posledni - kabina_zakladniRotace;
            }

            // Limits manual look to ±60° yaw and −30°..40° pitch. The side-look presets below are
            // applied after this and are not limited by it.
            cilovaRotace_local.X = MathHelper.Clamp(cilovaRotace_local.X, -60, 60);
            cilovaRotace_local.Y = MathHelper.Clamp(cilovaRotace_local.Y, -30, 40);

            if (pohledVlevo)
            {
                pohledNaPraveZrcatkoZapnutAutomaticky = false;

                cilovaRotace_local.X = 55;
                cilovaRotace_local.Y = -11;
                cilovaRotace_local.Z = -7;
            }
            else if (pohledVpravo)
            {
                pohledNaPraveZrcatkoZapnutAutomaticky = false;

                cilovaRotace_local.X = -55;
                cilovaRotace_local.Y = -11;
                cilovaRotace_local.Z = 7;
            }
            // Mirror presets replace the whole target and subtract the current lean. The lean is
            // added back into the yaw later, so the mirror stays framed.
            if (jsouRealnaZpetnaZractka)
            {
                if (pohledNaLeveZrcatko)
                {
                    pohledNaPraveZrcatkoZapnutAutomaticky = false;

                    cilovaRotace_local = zpetne_zrcatko_pohled1;
                    cilovaRotace_local.X -= kabina_nakreneniKabinyMax;
                    kabina_cilovyZoom = zpetne_zrcatko_zoom1;
                }
                else if (pohledNaPraveZrcatko)
                {
                    cilovaRotace_local = zpetne_zrcatko_pohled2;
                    cilovaRotace_local.X -= kabina_nakreneniKabinyMax;
                    kabina_cilovyZoom = zpetne_zrcatko_zoom2;
                }

            }


            // Each offset closes 5 × delta of its gap per frame and snaps once within 0.02°.
            float pomocna = rotace_local.X - cilovaRotace_local.X;
            if (Math.Abs(pomocna) < 0.02f)
                rotace_local.X = cilovaRotace_local.X;
            else
                rotace_local.X -= pomocna * 5 * delta;

            pomocna = rotace_local.Y - cilovaRotace_local.Y;
            if (Math.Abs(pomocna) < 0.02f)
                rotace_local.Y = cilovaRotace_local.Y;
            else
                rotace_local.Y -= pomocna * 5 * delta;

            pomocna = rotace_local.Z - cilovaRotace_local.Z;
            if (Math.Abs(pomocna) < 0.02f)
                rotace_local.Z = cilovaRotace_local.Z;
            else
                rotace_local.Z -= pomocna * 5 * delta;


            // Angles are vehicle rotation plus look offsets in degrees. The accumulated lean adds
            // to yaw only.
            Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(
                    MathHelper.ToRadians(rotaceVozidla.Y + rotace_local.X + kabina_nakreneniKabinyMax),
                    MathHelper.ToRadians(rotaceVozidla.X + rotace_local.Y),
                    MathHelper.ToRadians(rotaceVozidla.Z + rotace_local.Z));

            // The eye moves sideways by yaw/12 and forward by |roll| × 1.3. Example: the left-look
            // preset 55 / −7 moves it 4.6 units sideways and 9.1 units forward.
            pohledy[0].poziceKamery = GeometryUtil.MoveAlongHeading(poziceRidice, rotaceVozidla.Y + 90, rotace_local.X / 12);

            pohledy[0].poziceKamery = GeometryUtil.MoveAlongHeading(pohledy[0].poziceKamery, rotaceVozidla.Y, Math.Abs(rotace_local.Z * 1.3f));
            // Dividing the rotation matrix by 1.5 scales the 150-unit forward vector, so the
            // target lies 100 units ahead.
            pohledy[0].cilKamery = pohledy[0].poziceKamery + Vector3.Transform(new Vector3(0, 0, -150), rotationMatrix / 1.5f);

            pohledy[0].poziceKamery.Y -= zhoupnutiKabinaKamery;

            pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, pohledy[0].cilKamery);
            // The up vector is rotated with the look, so the roll tilts the horizon.
            pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Transform(Vector3.Up, rotationMatrix));


            // Same construction as above with the driver position subtracted out. PohledKabina
            // therefore holds the view relative to the driver, at the origin.
            PohledKabina.poziceKamery = GeometryUtil.MoveAlongHeading(poziceRidice - poziceRidice, rotaceVozidla.Y + 90, rotace_local.X / 12);

            PohledKabina.poziceKamery = GeometryUtil.MoveAlongHeading(PohledKabina.poziceKamery, rotaceVozidla.Y, Math.Abs(rotace_local.Z * 1.3f));
            PohledKabina.cilKamery = PohledKabina.poziceKamery + Vector3.Transform(new Vector3(0, 0, -150), rotationMatrix / 1.5f);

            PohledKabina.poziceKamery.Y -= zhoupnutiKabinaKamery;


            PohledKabina.rotaceKamery = GeometryUtil.ComputeBearing(PohledKabina.poziceKamery, PohledKabina.cilKamery);
            PohledKabina.maticeView =
                Matrix.CreateLookAt(PohledKabina.poziceKamery, PohledKabina.cilKamery, Vector3.Transform(Vector3.Up, rotationMatrix));



            // Stored for next frame's lean difference and zoom-change test.
            kabina_zakladniRotace_posledni = kabina_zakladniRotace;
            zoomKamery_local = kabina_aktualniZoom;
        }
        /// <summary>
        /// Text of the current target look, with the cab zoom included only in the cab.
        /// </summary>
        public string Vystup()
        {
            if (typ == CameraType.Kabina)
                return "CAM[" + cilovaRotace_local.X + "/" + cilovaRotace_local.Y + "/"
                    + cilovaRotace_local.Z + "/" + kabina_cilovyZoom;
            else
                return "CAM[" + venkovni_cilovaRotace.X + "/" + venkovni_cilovaRotace.Y + "/"
                    + venkovni_cilovaRotace.Z;
        }
        /// <summary>
        /// Orbit camera around a point 80 units above the vehicle. It handles fixed-camera mode,
        /// saving and restoring, mouse orbit and zoom, side looks and the animated switch into the
        /// cab.
        /// </summary>
        private void KamerVenku(KeyboardState stavKlavesnice, MouseState stavMysi, float delta)
        {
            // NumPad5 jumps the orbit target to a fixed preset each frame it is held.
            if (stavKlavesnice.IsKeyDown(Keys.NumPad5))
                venkovni_cilovaRotace = new Vector3(83, 7.33f, 785);

            #region Rezim pevné kamery
            if (stavKlavesnice.IsKeyDown(Keys.RightControl))
            {
                if (stavKlavesnice.IsKeyDown(Keys.RightShift) && praveTlacitkoKlavesnice.IsKeyUp(Keys.RightShift))
                {
                    // Turning the fixed mode on freezes the camera at the position it had at that
                    // moment.
                    rezimPevneKamery = !rezimPevneKamery;
                    if (rezimPevneKamery)
                        rezimPevneKamery_pozice = pohledy[0].poziceKamery;
                }
                if (rezimPevneKamery)
                {
                    if (stavKlavesnice.IsKeyDown(Keys.Enter) && praveTlacitkoKlavesnice.IsKeyUp(Keys.Enter))
                    {
                        // Enter toggles a frozen look target, starting 80 units above the vehicle.
                        // NumPad keys then move it at 300 units per second.
                        if (rezimPevneKamery_cil == Vector3.Zero)
                        {
                            rezimPevneKamery_cil = poziceVozidla;
                            rezimPevneKamery_cil.Y += 80;
                        }
                        else
                            rezimPevneKamery_cil = Vector3.Zero;
                    }
                    if (rezimPevneKamery_cil != Vector3.Zero)
                    {
                        if (stavKlavesnice.IsKeyDown(Keys.NumPad4))
                            rezimPevneKamery_cil.X += 300 * delta;
                        if (stavKlavesnice.IsKeyDown(Keys.NumPad6))
                            rezimPevneKamery_cil.X -= 300 * delta;
                        if (stavKlavesnice.IsKeyDown(Keys.NumPad8))
                            rezimPevneKamery_cil.Z += 300 * delta;
                        if (stavKlavesnice.IsKeyDown(Keys.NumPad2))
                            rezimPevneKamery_cil.Z -= 300 * delta;
                        if (stavKlavesnice.IsKeyDown(Keys.NumPad7))
                            rezimPevneKamery_cil.Y -= 300 * delta;
                        if (stavKlavesnice.IsKeyDown(Keys.NumPad9))
                            rezimPevneKamery_cil.Y += 300 * delta;
                    }
                }
            }
            #endregion

            if ((stavKlavesnice.IsKeyDown(Keys.D6) && praveTlacitkoKlavesnice.IsKeyUp(Keys.D6)) ||
                zhoupnuti_navratKabinyPolohu > 8)
                venkovni_cilovaRotace = venkovni_pozice;
            if (stavKlavesnice.IsKeyDown(Keys.F4) && praveTlacitkoKlavesnice.IsKeyUp(Keys.F4))
            {
                venkovni_pozice = venkovni_Rotace;
            }
            // Drag gains are 30 for yaw and 25 for pitch, and pitch is kept within −7..89° so the
            // camera cannot flip over the top.
            if (stavMysi.RightButton == ButtonState.Pressed)
            {
                venkovni_cilovaRotace.X += -(praveTlacitkoMysi.X - stavMysi.X) * 30 * delta;
                venkovni_cilovaRotace.Y += (praveTlacitkoMysi.Y - stavMysi.Y) * 25 * delta;
                venkovni_cilovaRotace.Y = MathHelper.Clamp(venkovni_cilovaRotace.Y, -7, 89);
            }

            // Wraps yaw into 0..360 with a single step, which assumes a change of less than one
            // turn per frame.
            if (venkovni_cilovaRotace.X > 360)
                venkovni_cilovaRotace.X -= 360;
            else if (venkovni_cilovaRotace.X < 0)
                venkovni_cilovaRotace.X += 360;

            // Zoom is proportional to the current distance. Example: distance 600 and one notch up
            // (−120) at delta 0.016 give −120 × 40 × 0.016 = −76.8 units. The distance is then
            // limited to 180–2500.
            venkovni_cilovaRotace.Z += (praveTlacitkoMysi.ScrollWheelValue - stavMysi.ScrollWheelValue) * (venkovni_cilovaRotace.Z / 15) * delta;
            venkovni_cilovaRotace.Z = MathHelper.Clamp(venkovni_cilovaRotace.Z, 180, 2500);

            // During the cab switch the orbit is pulled in to 10 units. This has priority over
            // side looks.
            if (prepnoutDoKabiny)
            {
                venkovni_cilovaRotace.X = 10;
                venkovni_cilovaRotace.Y = 10;
                venkovni_cilovaRotace.Z = 10;
            }
            else if (pohledVlevo)
            {
                rotaceKameryZataceni = false;

                venkovni_cilovaRotace.X = 70;
                venkovni_cilovaRotace.Y = 20;
                venkovni_cilovaRotace.Z = 40;
            }
            else if (pohledVpravo)
            {
                rotaceKameryZataceni = false;

                venkovni_cilovaRotace.X = 290;
                venkovni_cilovaRotace.Y = 20;
                venkovni_cilovaRotace.Z = 40;
            }

            // Easing rate per second: 8 normally, 6 while switching to the cab.
            float cis = 8;
            if (rotaceKameryZataceni || prepnoutDoKabiny) cis = 6;

            float pomocna = venkovni_Rotace.X - venkovni_cilovaRotace.X;
            if (Math.Abs(pomocna) < 0.001f)
                venkovni_Rotace.X = venkovni_cilovaRotace.X;
            else
            {
                // The yaw gap is wrapped to ±180 so the camera turns the short way. Example:
                // current 350 and target 10 give a gap of 340, then −20, so it moves up through
                // 360 and is wrapped back.
                if (pomocna > 180) pomocna -= 360;
                else if (pomocna < -180) pomocna += 360;
                venkovni_Rotace.X -= pomocna * cis * delta;
            }

            if (venkovni_Rotace.X > 360)
                venkovni_Rotace.X -= 360;
            else if (venkovni_Rotace.X < 0)
                venkovni_Rotace.X += 360;


            pomocna = venkovni_Rotace.Y - venkovni_cilovaRotace.Y;
            if (Math.Abs(pomocna) < 0.001f)
                venkovni_Rotace.Y = venkovni_cilovaRotace.Y;
            else
                venkovni_Rotace.Y -= pomocna * cis * delta;

            pomocna = venkovni_Rotace.Z - venkovni_cilovaRotace.Z;
            if (Math.Abs(pomocna) < 0.001f)
                venkovni_Rotace.Z = venkovni_cilovaRotace.Z;
            else
                venkovni_Rotace.Z -= pomocna * cis * delta;

            // During side looks or the switch, the forward shift eases toward its maximum. The
            // switch completes once fewer than 40 units remain, and the projection is rebuilt for
            // the cab.
            if ((pohledVlevo || pohledVpravo) || prepnoutDoKabiny)
            {
                pomocna = maxPosunVenkovniKamery - posuvVenkovniKameraZCil;
                if (pomocna < 40 && prepnoutDoKabiny)
                {
                    typ = CameraType.Kabina;
                    NastavitMaticeProjekce(dohledovaVzdalenost);
                }
                if (pomocna < 0.001f)
                    posuvVenkovniKameraZCil = maxPosunVenkovniKamery;
                else
                    posuvVenkovniKameraZCil += pomocna * cis * delta;
            }
            else
            {
                // Without a side look, the shift decays back toward 0 and is cleared when tiny.
                if (posuvVenkovniKameraZCil > 0)
                {
                    if (posuvVenkovniKameraZCil < 0.001f)
                    {
                        posuvVenkovniKameraZCil = 0;
                        rotaceKameryZataceni = false;
                    }
                    else
                        posuvVenkovniKameraZCil -= posuvVenkovniKameraZCil * cis * delta;
                }
            }

            // Orbit offset: a vector of orbit distance along Z, rotated by vehicle heading plus
            // orbit yaw and by negative orbit pitch.
            Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotaceVozidla.Y + venkovni_Rotace.X), MathHelper.ToRadians(-venkovni_Rotace.Y), 0);
            Vector3 moveVector = new Vector3(0, 0, venkovni_Rotace.Z);

            moveVector = Vector3.Transform(moveVector, rotationMatrix);

            pohledy[0].cilKamery = poziceVozidla;
            pohledy[0].cilKamery.Y += 80;

            if (rezimPevneKamery)
            {
                pohledy[0].poziceKamery = rezimPevneKamery_pozice;
                if (rezimPevneKamery_cil != Vector3.Zero)
                    pohledy[0].cilKamery = rezimPevneKamery_cil;
            }
            else
                pohledy[0].poziceKamery = pohledy[0].cilKamery + moveVector;

            // Keeps the camera at least 10 units above the terrain.
            if (pohledy[0].poziceKamery.Y < vyskaTerenu + 10)
                pohledy[0].poziceKamery.Y = vyskaTerenu + 10;

            // The shift moves camera and target together along the vehicle heading. Outside the
            // switch they are also raised by up to 70 units in proportion to shift/max.
            if (posuvVenkovniKameraZCil > 0)
            {
                pohledy[0].poziceKamery = GeometryUtil.MoveAlongHeading(pohledy[0].poziceKamery, rotaceVozidla.Y, posuvVenkovniKameraZCil);
                pohledy[0].cilKamery = GeometryUtil.MoveAlongHeading(pohledy[0].cilKamery, rotaceVozidla.Y, posuvVenkovniKameraZCil);

                if (!prepnoutDoKabiny && !rotaceKameryZataceni)
                {
                    pohledy[0].poziceKamery.Y += 70 * (1.0f * posuvVenkovniKameraZCil / maxPosunVenkovniKamery);
                    pohledy[0].cilKamery.Y += 70 * (1.0f * posuvVenkovniKameraZCil / maxPosunVenkovniKamery);
                }
            }

            // The stored bearing points at the vehicle position, not at the raised look target.
            pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, poziceVozidla);

            // Second floor, 10 units above the vehicle, applied after the bearing was taken.
            if (pohledy[0].poziceKamery.Y < poziceVozidla.Y + 10)
                pohledy[0].poziceKamery.Y = poziceVozidla.Y + 10;
            pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Up);
        }

        /// <summary>
        /// Rear-bogie view from the driver position. It looks 150 units along +Z turned by the
        /// absolute yaw editor_nastavitRotaceKamery and 40 units down, and is not tied to the
        /// vehicle heading.
        /// </summary>
        private void KamerVozZadu()
        {
            Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(editor_nastavitRotaceKamery), 0, 0);

            pohledy[0].poziceKamery = poziceRidice;

            pohledy[0].cilKamery = pohledy[0].poziceKamery + Vector3.Transform(new Vector3(0, 0, 150), rotationMatrix);
            pohledy[0].cilKamery.Y -= 40;
            pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, pohledy[0].cilKamery);
            pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Transform(Vector3.Up, rotationMatrix));
        }

        /// <summary>
        /// Keeps whatever target view 0 already holds and only moves the eye to the driver
        /// position.
        /// </summary>
        private void PohledSberace()
        {
            pohledy[0].poziceKamery = poziceRidice;
            pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, pohledy[0].cilKamery);
            pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, pohledy[0].cilKamery, Vector3.Up);
        }
        #endregion

        #region Editor
        /// <summary>
        /// Metoda pohledu ke kurzoru
        /// </summary>
        private void Editor(KeyboardState stavKlavesnice, MouseState stavMysi, float delta)
        {
            // The editor treats its cursor as the vehicle, so code that reads poziceVozidla
            // follows the cursor.
            poziceVozidla = editor_poziceKurzoru;

            if (rolovatVzdalenostKamery)
            {
                // Orbit distance changes by 1.5 units per scroll unit, not scaled by delta, and is
                // limited to 100–20000.
                editor_cilovaRotace.Z += (praveTlacitkoMysi.ScrollWheelValue - stavMysi.ScrollWheelValue) * 1.5f;
                editor_cilovaRotace.Z = MathHelper.Clamp(editor_cilovaRotace.Z, 100, 20000);
            }
            if (stavMysi.RightButton == ButtonState.Pressed)
            {
                editor_cilovaRotace.X += -(praveTlacitkoMysi.X - stavMysi.X) * 30 * delta;
                editor_cilovaRotace.Y += (praveTlacitkoMysi.Y - stavMysi.Y) * 25 * delta;
            }
            // Arrow keys move the cursor along the smoothed yaw and its side directions. The speed
            // equals the smoothed orbit distance per second, so a camera at 500 units moves the
            // cursor 500 units/s.
            if (stavKlavesnice.IsKeyDown(Keys.Up)) editor_poziceKurzoru = GeometryUtil.MoveAlongHeading(editor_poziceKurzoru, editor_trenovanyCil.X, editor_trenovanyCil.Z * delta);
            if (stavKlavesnice.IsKeyDown(Keys.Down)) editor_poziceKurzoru = GeometryUtil.MoveAlongHeading(editor_poziceKurzoru, editor_trenovanyCil.X + 180, editor_trenovanyCil.Z * delta);
            if (stavKlavesnice.IsKeyDown(Keys.Left)) editor_poziceKurzoru = GeometryUtil.MoveAlongHeading(editor_poziceKurzoru, editor_trenovanyCil.X + 90, editor_trenovanyCil.Z * delta);
            if (stavKlavesnice.IsKeyDown(Keys.Right)) editor_poziceKurzoru = GeometryUtil.MoveAlongHeading(editor_poziceKurzoru, editor_trenovanyCil.X - 90, editor_trenovanyCil.Z * delta);
            if (editor_cilovaRotace.X > 360)
                editor_cilovaRotace.X -= 360;
            else if (editor_cilovaRotace.X < 0)
                editor_cilovaRotace.X += 360;

            // Editor pitch stays within 1–89°, so the camera is always above the cursor.
            editor_cilovaRotace.Y = MathHelper.Clamp(editor_cilovaRotace.Y, 1, 89);

            // Applies a one-shot yaw request and resets the sentinel to −1.
            if (editor_nastavitRotaceKamery != -1)
            {
                editor_cilovaRotace.X = editor_nastavitRotaceKamery;
                editor_nastavitRotaceKamery = -1;
            }

            // Glides the cursor a fifth of the remaining distance each frame, not scaled by delta.
            // The request is cleared once within 5 units. Vector3.Zero means no request, so the
            // origin itself cannot be requested.
            if (editor_nastavitPresunPozice != Vector3.Zero)
            {
                float vzdalenost = Vector3.Distance(editor_poziceKurzoru, editor_nastavitPresunPozice);
                float rotace = GeometryUtil.ComputeBearing(editor_poziceKurzoru, editor_nastavitPresunPozice);
                if (vzdalenost < 5)
                {
                    editor_poziceKurzoru = editor_nastavitPresunPozice;
                    editor_nastavitPresunPozice = Vector3.Zero;
                }
                editor_poziceKurzoru = GeometryUtil.MoveAlongHeading(editor_poziceKurzoru, rotace, vzdalenost / 5);
            }

            // Each of yaw, pitch and distance closes 20 × delta of its gap per frame. Yaw takes
            // the short way around, as in the outside camera.
            float pomocna = editor_trenovanyCil.X - editor_cilovaRotace.X;
            if (Math.Abs(pomocna) < 0.001f)
                editor_trenovanyCil.X = editor_cilovaRotace.X;
            else
            {
                if (pomocna > 180) pomocna -= 360;
                else if (pomocna < -180) pomocna += 360;
                editor_trenovanyCil.X -= pomocna * 20 * delta;
            }
            if (editor_trenovanyCil.X > 360)
                editor_trenovanyCil.X -= 360;
            else if (editor_trenovanyCil.X < 0)
                editor_trenovanyCil.X += 360;

            pomocna = editor_trenovanyCil.Y - editor_cilovaRotace.Y;
            if (Math.Abs(pomocna) < 0.001f)
                editor_trenovanyCil.Y = editor_cilovaRotace.Y;
            else
                editor_trenovanyCil.Y -= pomocna * 20 * delta;

            pomocna = editor_trenovanyCil.Z - editor_cilovaRotace.Z;
            if (Math.Abs(pomocna) < 0.001f)
                editor_trenovanyCil.Z = editor_cilovaRotace.Z;
            else
                editor_trenovanyCil.Z -= pomocna * 20 * delta;

            Matrix rotationMatrix = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(editor_trenovanyCil.X), MathHelper.ToRadians(-editor_trenovanyCil.Y), 0);
            Vector3 moveVector = new Vector3(0, 0, editor_trenovanyCil.Z);


            moveVector = Vector3.Transform(moveVector, rotationMatrix);
            Vector3 kurzor = editor_poziceKurzoru;
            kurzor.Y += editor_vyskaKurzorupevna;

            // The camera sits on the orbit vector from the raised cursor and looks straight at it
            // with a world-up vector.
            pohledy[0].poziceKamery = kurzor + moveVector;
            pohledy[0].rotaceKamery = GeometryUtil.ComputeBearing(pohledy[0].poziceKamery, kurzor);
            pohledy[0].maticeView = Matrix.CreateLookAt(pohledy[0].poziceKamery, kurzor, Vector3.Up);
        }

        #endregion

        #region Vypnutí/zapnutí pohledů

        /// <summary>
        /// Clears both the key and the wheel request for a left look and sends the current mode's
        /// target back to its default. Other modes are left as they are.
        /// </summary>
        public void VypnoutPohledVlevo()
        {
            pohledVlevo = false;
            volantPohledVlevo = false;

            if (typ == CameraType.Kabina)
                cilovaRotace_local = venkovni_cilovaPozice;
            else if (typ == CameraType.Venkovni)
                venkovni_cilovaRotace = venkovni_pozice;
        }
        public void VypnoutPohledVpravo()
        {
            pohledVpravo = false;
            volantPohledVpravo = false;

            if (typ == CameraType.Kabina)
                cilovaRotace_local = venkovni_cilovaPozice;
            else if (typ == CameraType.Venkovni)
                venkovni_cilovaRotace = venkovni_pozice;
        }

        /// <summary>
        /// Ending direct mirror views rebuilds the projection, restoring the cab zoom and near
        /// plane. Ending look-at-mirror views restores the default cab look and zoom. The look-at
        /// flags are cleared in every case.
        /// </summary>
        private void VypnoutHlavniZrcatka()
        {
            if (pohledPraveZrcatko || pohledLeveZrcatko)
            {
                pohledLeveZrcatko = false;
                pohledPraveZrcatko = false;
                NastavitMaticeProjekce(dohledovaVzdalenost);
            }

            if (pohledNaPraveZrcatko || pohledNaLeveZrcatko)
            {
                cilovaRotace_local = venkovni_cilovaPozice;
                kabina_cilovyZoom = zoomKamery_local_default;
            }
            pohledNaLeveZrcatko = false;
            pohledNaPraveZrcatko = false;
        }
        #endregion

        /// <summary>
        /// Switches to the pantograph view and rebuilds projections for the 45° field of view.
        /// </summary>
        public void NastavitPohledNaSberace()
        {
            typ = CameraType.NasazovaniSberacu;
            NastavitMaticeProjekce(dohledovaVzdalenost);
        }


        /// <summary>
        /// Selects which view later queries use, with no range check against the view count. Any
        /// index above 0 forces the outside mode with mirror mode on, and 0 forces the cab.
        /// </summary>
        public void NastavitIndexKamery(int index)
        {
            indexAktivniKamery = index;
            if (index > 0)
            {
                typ = CameraType.Venkovni;
                rezimZrcatka = true;
            }
            else
            {
                typ = CameraType.Kabina;
                rezimZrcatka = false;
            }
        }

        #region Kamera v kabině
        /// <summary>
        /// Při změnach kamery poloha. Vrací se do nastavené defaultní pozice.
        /// </summary>
        /// <param name="hodnota"></param>
        public void NastavitVraceniKameryDoDefaultu(bool hodnota)
        {
            if (hodnota && !vraceniKameryDoDefaultu)
                vraceniKameryDoDefaultu = true;
            else if (!hodnota && vraceniKameryDoDefaultu)
            {
                if (!pohledVlevo && !pohledVpravo)
                {
                    cilovaRotace_local = venkovni_cilovaPozice;
                    kabina_cilovyZoom = zoomKamery_local_default;
                }
                vraceniKameryDoDefaultu = false;
            }

        }
        #endregion

        #region Metody testování viditelnosti objektů

        /// <summary>
        /// Tests the box against the active view's frustumMale. The test also counts a box that
        /// only intersects the frustum.
        /// </summary>
        public bool JeKolizeFrustum(BoundingBox bb)
        {
            if (pohledy[indexAktivniKamery].frustumMale.Contains(bb) != ContainmentType.Disjoint)
                return true;

            return false;
        }
        /// <summary>
        /// With the main view active, lod 0 tests frustumVelke (base distance), lod 1 frustumMale
        /// (near distance, at least 9000) and lod 2 frustumStredni. Any other lod value returns
        /// false. Other views always use frustumMale.
        /// </summary>
        public bool JeKolizeFrustum(BoundingBox bb, ushort lod)
        {
            if (indexAktivniKamery == 0)
            {
                if (lod == 0)
                {

                    if (pohledy[0].frustumVelke.Contains(bb) != ContainmentType.Disjoint)
                        return true;
                }
                else if (lod == 1)
                {
                    if (pohledy[0].frustumMale.Contains(bb) != ContainmentType.Disjoint)
                        return true;
                }
                else if (lod == 2)
                {
                    if (pohledy[0].frustumStredni.Contains(bb) != ContainmentType.Disjoint)
                        return true;
                }
            }
            else
            {
                if (pohledy[indexAktivniKamery].frustumMale.Contains(bb) != ContainmentType.Disjoint)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Sphere version of the box test, with the same lod-to-frustum mapping.
        /// </summary>
        public bool JeKolizeFrustum(BoundingSphere bb, int lod)
        {
            if (indexAktivniKamery == 0)
            {
                if (lod == 0)
                {

                    if (pohledy[0].frustumVelke.Contains(bb) != ContainmentType.Disjoint)
                        return true;
                }
                else if (lod == 1)
                {
                    if (pohledy[0].frustumMale.Contains(bb) != ContainmentType.Disjoint)
                        return true;
                }
                else if (lod == 2)
                {
                    if (pohledy[0].frustumStredni.Contains(bb) != ContainmentType.Disjoint)
                        return true;
                }
            }
            else
            {
                if (pohledy[indexAktivniKamery].frustumMale.Contains(bb) != ContainmentType.Disjoint)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Point version of the box test. lod defaults to 0, the base-distance frustum.
        /// </summary>
        public bool JeKolizeFrustum(Vector3 p, ushort lod = 0)
        {
            if (indexAktivniKamery == 0)
            {
                if (lod == 0)
                {

                    if (pohledy[0].frustumVelke.Contains(p) != ContainmentType.Disjoint)
                        return true;
                    return false;
                }
                else if (lod == 1)
                {
                    if (pohledy[0].frustumMale.Contains(p) != ContainmentType.Disjoint)
                        return true;
                }
                else if (lod == 2)
                {
                    if (pohledy[0].frustumStredni.Contains(p) != ContainmentType.Disjoint)
                        return true;
                }
            }
            else
            {
                if (pohledy[indexAktivniKamery].frustumMale.Contains(p) != ContainmentType.Disjoint)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 0 when outside frustumVelke, 1 when also inside frustumMale, and 2 when only
        /// inside frustumVelke.
        /// </summary>
        public byte JeKolizeFrustumLOD(BoundingBox bb)
        {
            if (pohledy[indexAktivniKamery].frustumVelke.Contains(bb) != ContainmentType.Disjoint)
            {
                if (pohledy[indexAktivniKamery].frustumMale.Contains(bb) != ContainmentType.Disjoint)
                    return 1;
                return 2;
            }
            return 0;
        }
        public byte JeKolizeFrustumLOD(BoundingSphere bs)
        {
            if (pohledy[indexAktivniKamery].frustumVelke.Contains(bs) != ContainmentType.Disjoint)
            {
                if (pohledy[indexAktivniKamery].frustumMale.Contains(bs) != ContainmentType.Disjoint)
                    return 1;
                return 2;
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Inside this method typ is the int parameter, not the camera mode. 0 sets the left mirror
        /// preset, 1 sets the right one, and other values are ignored.
        /// </summary>
        public void NastavitRotaceKameryProPohledNaZrcatko(Vector3 rotace, float zoom, int typ)
        {
            if (typ == 0)
            {
                zpetne_zrcatko_pohled1 = rotace;
                zpetne_zrcatko_zoom1 = zoom;
            }
            else if (typ == 1)
            {
                zpetne_zrcatko_pohled2 = rotace;
                zpetne_zrcatko_zoom2 = zoom;
            }
        }

        /// <summary>
        /// Vrátí aktuální maticu
        /// </summary>
        /// <returns></returns>
        public Matrix MaticeView()
        {
            // While water reflection is rendered, the externally set reflection matrix replaces
            // the active view's matrix.
            if (rezimOdrazuVody)
                return reflectionViewMatrix;
            else
                return pohledy[indexAktivniKamery].maticeView;
        }
        /// <summary>
        /// Only the far projection is exposed; the shorter ones are used only for the frustums.
        /// </summary>
        public Matrix MaticeProjection()
        {
            return pohledy[indexAktivniKamery].maticeProjection_dalka;
        }

        public float VratitVzdalenost(Vector3 pozice)
        {
            return Vector3.Distance(pohledy[indexAktivniKamery].poziceKamery, pozice);
        }

        public Vector3 PoziceKamery()
        {
            return pohledy[indexAktivniKamery].poziceKamery;
        }

        public float RotaceKamery()
        {
            return pohledy[indexAktivniKamery].rotaceKamery;
        }

        public Vector3 CilKamery()
        {
            return pohledy[indexAktivniKamery].cilKamery;
        }

        /// <summary>
        /// Writes directly into the view at index, with no range check; the Update at the start of
        /// each frame then rebuilds that view's matrix from it.
        /// </summary>
        public void NastavitCilKamery(Vector3 pozice, int index)
        {
            pohledy[index].cilKamery = pozice;
        }
        public void NastavitPoziciKamery(Vector3 pozice, int index)
        {
            pohledy[index].poziceKamery = pozice;
        }


        /// <summary>
        /// Obsahuje všechny nastavení a hodnoty pohledu - frustum, matice projekce, view, pozice apod.
        /// </summary>
        public class Pohled
        {
            public Vector3 poziceKamery = Vector3.Zero,
                          cilKamery = Vector3.Zero;
            public float rotaceKamery = 0;
            /// <summary>
            /// Snímek scény
            /// </summary>
            public Matrix maticeView;
            /// <summary>
            /// Matice projekce pro optimalizovaný seřez - frustum kolize
            /// </summary>
            public BoundingFrustum frustumVelke,
                                   frustumMale,
                                   frustumStredni;

            /// <summary>
            /// Matice projekce pro dálkovou dohledovou vzdálenost
            /// </summary>
            public Matrix maticeProjection_dalka { get; set; }
            /// <summary>
            /// Matice projekce pro střední dohledovou vzdálenost
            /// </summary>
            private Matrix maticeProjection_stredni { get; set; }
            /// <summary>
            /// Matice projekce pro základní dohledovou vzdálenost
            /// </summary>
            private Matrix maticeProjection_male { get; set; }
            /// <summary>
            /// Matice projekce pro blízkou dohledovou vzdálenost
            /// </summary>
            private Matrix maticeProjection_blizka { get; set; }
            public bool vykreslitScenu = true;

            /// <summary>
            /// výpočet frustum kolizí a rotace kamery
            /// </summary>
            public void Update()
            {
                // Rebuilds view matrix, bearing and frustums from the current position and target
                // with a world-up vector.
                maticeView = Matrix.CreateLookAt(poziceKamery, cilKamery, Vector3.Up);
                rotaceKamery = GeometryUtil.ComputeBearing(poziceKamery, cilKamery);
                NastavitFrustum();
            }

            /// <summary>
            /// The frustums start from an all-zero matrix, so visibility tests mean nothing until
            /// NastavitMatice and NastavitFrustum have both run.
            /// </summary>
            public Pohled()
            {
                frustumMale = new BoundingFrustum(new Matrix());
                frustumVelke = new BoundingFrustum(new Matrix());
                frustumStredni = new BoundingFrustum(new Matrix());
            }

            /// <summary>
            /// Nastavení matic projekce pro řez scény.
            /// </summary>
            public void NastavitMatice(float zoomKamery, float aspectRatio, float minimalniVzdalenost, float dohledovaVzdalenost_dalka, float dohledovaVzdalenost, float dohledovaVzdalenost_stredni, float dohledovaVzdalenost_blizka)
            {
                #region Nastavení Matic Projection s různou dohledovou vzdáleností
                // Four projections share field of view, aspect and near plane and differ only in
                // far distance.
                maticeProjection_dalka = Matrix.CreatePerspectiveFieldOfView(zoomKamery, aspectRatio,
                            minimalniVzdalenost, dohledovaVzdalenost_dalka);
                maticeProjection_male = Matrix.CreatePerspectiveFieldOfView(zoomKamery, aspectRatio,
                            minimalniVzdalenost, dohledovaVzdalenost);
                maticeProjection_stredni = Matrix.CreatePerspectiveFieldOfView(zoomKamery, aspectRatio,
                            minimalniVzdalenost, dohledovaVzdalenost_stredni);
                maticeProjection_blizka = Matrix.CreatePerspectiveFieldOfView(zoomKamery, aspectRatio,
                            minimalniVzdalenost, dohledovaVzdalenost_blizka);
                #endregion

            }

            /// <summary>
            /// Nastavení frustum
            /// </summary>
            public void NastavitFrustum()
            {
                // frustumVelke uses the base-distance projection, frustumMale the near projection
                // and frustumStredni the middle one. The far projection has no frustum.
                frustumVelke.Matrix = maticeView * maticeProjection_male;
                frustumMale.Matrix = maticeView * maticeProjection_blizka;
                frustumStredni.Matrix = maticeView * maticeProjection_stredni;
            }
        }
        /// <summary>
        /// Restores mode and flags for a new vehicle. It does not rebuild projections or reset the
        /// look state.
        /// </summary>
        public void ResetDefault(bool rotaceKameryZataceni, float aspectRatio, int typTrakce)
        {
            index_typSoupravy = typTrakce;
            #region Default nastavení
            typ = CameraType.Venkovni;
            jeInteraktivniKabina = false;
            vynucenyPohledKabiny = false;
            existujeZpetneZrcatko = false;
            rolovatVlevoVpravo = rotaceKameryZataceni;
            this.aspectRatio = aspectRatio;
            #endregion

        }
        /// <summary>
        /// Appends a view with zero matrices. It gets a projection at the next
        /// NastavitMaticeProjekce only if its index is 1 to 3.
        /// </summary>
        public void PridatNovyPohled()
        {
            pohledy.Add(new Pohled());
            pocetPohledu = pohledy.Count;
        }

        /// <summary>
        /// Removes every view except the main one, from the end backwards. indexAktivniKamery is
        /// left unchanged, so it must be set to 0 before the next query.
        /// </summary>
        public void VycistitPohledy()
        {
            for (int i = pohledy.Count - 1; i >= 1; i--)
                pohledy.RemoveAt(i);
            pocetPohledu = 1;
        }

    }
}
