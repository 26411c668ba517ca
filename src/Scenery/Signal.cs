/*
 * Builds scenery objects from parsed parameter text and draws them each frame: animated signal
 * lights, signs with text lines, and a flat water quad. For a Signal, SetState picks target lamp
 * intensities according to its switch mode, Animate fades the displayed intensities toward them
 * and finishes any delayed switch, and DrawModels draws the lamps at those intensities.
 * SignDisplay fills each sign's lines from EntityQueries when the sign comes into view and draws
 * them as sprite text placed in world space. WaterSurface keeps four corners at one height and
 * rebuilds its bounds and GPU buffers whenever the corners or the height change.
 */
namespace Scenery {
    using Simulation2;

    using Resources;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A positioned signal with three lamp intensities that fade toward targets; the animation and
    /// drawing run only for State 0, while IsInRange works for any State.
    /// </summary>
    class Signal {
        private Matrix _worldViev;
        private BoundingBox _boxKolize;
        private SimulationContext _reflektor;
        private Vector3 _teleso;
        /// <summary>
        /// Group and Variant are parsed and stored here but not read by this class.
        /// </summary>
        public int Group;
        public int Variant;
        /// <summary>
        /// KindA and KindB are the two indices that IsInRange accepts.
        /// </summary>
        public int KindA;
        public int KindB;
        public float Radius;
        public int State;
        /// <summary>
        /// Current aspect; it starts at AlignCenter, so a first SetState with AlignCenter changes
        /// nothing.
        /// </summary>
        private Alignment strana = Alignment.AlignCenter;
        /// <summary>
        /// Displayed intensities, index 0 yellow, 1 green, 2 red, each kept within 0..1; green
        /// starts fully lit.
        /// </summary>
        private float[] lastRGB = { 0f, 1f, 0f };
        /// <summary>
        /// Target intensities that lastRGB fades toward; SetState and semaforKrok write them.
        /// </summary>
        private float[] mRGB = { 0f, 1f, 0f };
        /// <summary>
        /// Countdown drained at 2 per second by Animate; when it crosses zero the delayed switch in
        /// semaforKrok runs.
        /// </summary>
        private float blick = 0f;
        /// <summary>
        /// Switch mode: 0 switches targets at once, 1 lights the new lamp over the old one before
        /// switching, 2 blanks every lamp before switching; it starts random in 0..2 and SetMode
        /// overrides it.
        /// </summary>
        private int blickEfect = 0;

        /// <summary>
        /// Reads positional strings: 1 and 9 kinds, 2 group, 3 variant, 4 to 6 position, 7 rotation
        /// in degrees, 8 radius, 10 state. The array needs at least 11 entries, and Convert.ToInt16
        /// throws on text that is not a number.
        /// </summary>
        public Signal(SimulationContext reflektor, TerrainMap mapa, string[] param) {
            _reflektor = reflektor;
            State = Convert.ToInt16(param[10]);
            KindA = Convert.ToInt16(param[1]);
            KindB = Convert.ToInt16(param[9]);
            Group = Convert.ToInt16(param[2]);
            // A param[3] equal to StringTable.Text249() stores -1 instead of being parsed.
            Variant = param[3] == StringTable.Text249() ? -1 : Convert.ToInt16(param[3]);
            Radius = Convert.ToSingle(param[8]);

            _teleso = GeometryUtil.ParseVector3Scaled(param[4], param[5], param[6], false);
            // Adds the terrain height at the parsed point to its Y.
            _teleso.Y += mapa.GetHeightAt(_teleso, true);

            // Rotation comes before translation, so the model turns about its own origin and is
            // then moved to the position.
            _worldViev = GeometryUtil.RotationYDegrees(Convert.ToSingle(param[7])) * Matrix.CreateTranslation(_teleso);

            blickEfect = GeometryUtil.SharedRandom.Next(3);
            // The culling box is 40 units wide on X and Z and spans from 20 below the position to
            // 220 above it.
            _boxKolize = new BoundingBox(_teleso - new Vector3(20), _teleso + new Vector3(20));
            _boxKolize.Max.Y += 200;
        }

        /// <summary>
        /// Moves each displayed intensity toward its target by 3 per second, so a full fade from 0
        /// to 1 takes about a third of a second; example: aTime 0.05 shifts a channel by 0.15. It
        /// also runs down blick and, in modes 1 and 2, performs the pending switch when it expires.
        /// </summary>
        public void Animate(float aTime) {
            if (State == 0) { // je-li State == 0, pak je to semafor
                for (int i = 0; i < mRGB.Length; i++) {
                    if (lastRGB[i] != mRGB[i]) {
                        if (lastRGB[i] > mRGB[i]) 
                            lastRGB[i] -= 3 * aTime;
                        else if (lastRGB[i] < mRGB[i])
                            lastRGB[i] += 3 * aTime;
                        lastRGB[i] = MathHelper.Clamp(lastRGB[i], 0, 1);
                    }
                }
                if (blick > 0) {
                    blick -= 2 * aTime;
                    // The switch fires only on the call where blick reaches zero or below; in mode
                    // 0 it is skipped because SetState already switched.
                    if (blick <= 0)
                        if (blickEfect > 0)
                            semaforKrok();
                }
                // The final clamp keeps every channel within 0..1 even when a target lies outside
                // that range.
                for (int i = 0; i < lastRGB.Length; i++)
                    lastRGB[i] = MathHelper.Clamp(lastRGB[i], 0, 1);
            }
        }

        /// <summary>
        /// Affects later SetState calls; a countdown already running still fires semaforKrok only
        /// if the new mode is above 0.
        /// </summary>
        public void SetMode(int efekt) {
            blickEfect = efekt;
        }

        /// <summary>
        /// Draws model1's lamp meshes with alpha equal to their channel's intensity and model2's
        /// matching meshes with that intensity scaled by camera distance. Meshes whose channel is 0
        /// are skipped, and nothing is drawn when the culling box is outside the camera frustum.
        /// </summary>
        public void DrawModels(ref Model model1, ref Model model2) {
            if (State == 0) {
                if (_reflektor.Camera.JeKolizeFrustum(_boxKolize)) {

                    foreach (ModelMesh mesh in model1.Meshes) {
                        if ((mesh.Name == StringTable.Text308() && lastRGB[2] > 0)) // semafor cervena
                            Prekresli(mesh, _worldViev, lastRGB[2]);
                        else if ((mesh.Name == StringTable.Text309() && lastRGB[1] > 0)) // semafor zelena
                            Prekresli(mesh, _worldViev, lastRGB[1]);
                        else if ((mesh.Name == StringTable.Text310() && lastRGB[0] > 0)) // semafor zluta
                            Prekresli(mesh, _worldViev, lastRGB[0]);
                    }

                    // model2 is invisible within 2000 units and fades in linearly to full at 6000;
                    // example: a camera 4000 away gives (4000 - 2000) / 4000 = 0.5.
                    float distance = Vector3.Distance(_teleso, _reflektor.Camera.PoziceKamery()) - 2000;
                    float alpha = MathHelper.Clamp(distance / 4000, 0, 1);
                    foreach (ModelMesh mesh in model2.Meshes) {
                        if ((mesh.Name == StringTable.Text311() && lastRGB[2] > 0))
                            Prekresli(mesh, _worldViev, alpha * lastRGB[2]);
                        else if ((mesh.Name == StringTable.Text312() && lastRGB[1] > 0))
                            Prekresli(mesh, _worldViev, alpha * lastRGB[1]);
                        else if ((mesh.Name == StringTable.Text313() && lastRGB[0] > 0))
                            Prekresli(mesh, _worldViev, alpha * lastRGB[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets fog from the shared light state, the camera view and projection, the world matrix
        /// and the alpha on each of the mesh's effects, then draws it; the foreach casts every
        /// effect to BasicEffect and throws on any other type.
        /// </summary>
        private void Prekresli(ModelMesh mesh, Matrix world, float blck) {
            foreach (BasicEffect bFx in mesh.Effects) {
                bFx.FogEnabled = _reflektor.Light.jeMlha;
                bFx.FogColor = _reflektor.Light.mlhaBarva;
                // Fog starts at a fixed 100 units, while its end comes from the light state.
                bFx.FogStart = 100;
                bFx.FogEnd = _reflektor.Light.mlhaKonec;
                bFx.View = _reflektor.Camera.MaticeView();
                bFx.Projection = _reflektor.Camera.MaticeProjection();
                bFx.World = world;
                bFx.Alpha = blck;
            }
            mesh.Draw(); // prekreslim mesh
        }

        /// <summary>
        /// Acts only when the aspect changes, so repeated calls with the same value leave a switch
        /// in progress alone. Example in mode 1 from AlignCenter to AlignLeft: red's target joins
        /// green's, both glow for 1.1 / 2 = 0.55 s, then semaforKrok leaves only red.
        /// </summary>
        public void SetState(Alignment strana) {
            if (strana != this.strana) {
                this.strana = strana;

                if (blickEfect == 0)
                    semaforKrok();
                else if (blickEfect == 1) {
                    blick = 1.1f;
                    switch (strana) {
                        case Alignment.AlignRight: mRGB[0] = 1; break; // zluta
                        case Alignment.AlignCenter: mRGB[1] = 1; break; // zelena
                        case Alignment.AlignLeft: mRGB[2] = 1; break; // cervena
                    }
                } else if (blickEfect == 2) {
                    // Mode 2 keeps all lamps dark for 0.8 / 2 = 0.4 s before the new aspect
                    // lights.
                    blick = 0.8f;
                    for (int i = 0; i < mRGB.Length; i++)
                        mRGB[i] = 0;
                }

            }
        }

        /// <summary>
        /// Sets the targets so that only the lamp for the current aspect is on; any other aspect
        /// value leaves the targets as they were.
        /// </summary>
        private void semaforKrok() {
            if (strana == Alignment.AlignRight) {
                mRGB[0] = 1;
                mRGB[1] = 0;
                mRGB[2] = 0;
            } else if (strana == Alignment.AlignCenter) {
                mRGB[0] = 0;
                mRGB[1] = 1;
                mRGB[2] = 0;
            } else if (strana == Alignment.AlignLeft) {
                mRGB[0] = 0;
                mRGB[1] = 0;
                mRGB[2] = 2;
            }
        }

        /// <summary>
        /// True only when index equals KindA or KindB and pos lies strictly closer than Radius; a
        /// Radius of 0 or less never matches.
        /// </summary>
        public bool IsInRange(int index, Vector3 pos) {
            if (index == KindA || index == KindB)
                if (Vector3.Distance(pos, _teleso) < Radius)
                    return true;
            return false;
        }

        public Vector3 GetPosition() {
            return _teleso;
        }

        public Alignment GetState() {
            return strana;
        }
    }

    /// <summary>
    /// Label holds the text argument and Text holds the color argument. Seconds is aMinutes plus
    /// aHours / 60 rounded to one decimal; example: aHours 30 and aMinutes 5 give 0.5 + 5 = 5.5.
    /// </summary>
    struct TimedCaption {
        public float Seconds;
        public string Label;
        public string Text;
        public TimedCaption(int aHours, int aMinutes, string text, string color) {
            Label = text;
            Text = color;
            Seconds = (float)Math.Round(aHours / 60f, 1);
            Seconds += aMinutes;
        }
    }

    /// <summary>
    /// Holds one SignEntry per saved string and draws the clock and text lines of each visible sign
    /// as sprite strings placed in 3D.
    /// </summary>
    class SignDisplay {
        private ContentManager _content;
        private GraphicsDevice _device;
        private SimulationContext _context;
        private EntityQueries _queries;
        private SpriteFont _font;
        /// <summary>
        /// One entry per constructor string, in the same order.
        /// </summary>
        private SignEntry[] _tryda;
        /// <summary>
        /// Shared offset: DrawBillboardString writes X and Y for each string, and Draw also uses Y
        /// as the cursor for the current row; Z stays at -0.09.
        /// </summary>
        private Vector3 position = new Vector3(0, 0, -0.09f);
        /// <summary>
        /// Blink timer cycling from 0.9 down to -0.4.
        /// </summary>
        private float cas = 0;

        /// <summary>
        /// Each entry is split on '/': field 1 holds segment sizes joined by '_', 2 the line count,
        /// 3 to 5 the position, 6 the rotation, 7 the mirrored flag, 8 the keys joined by '_'. An
        /// entry with fewer than nine fields throws IndexOutOfRangeException.
        /// </summary>
        public SignDisplay(GraphicsDevice device, ContentManager content, SimulationContext context, TerrainMap mapa, EntityQueries queries, List<string> ulozeni) {
            _content = content;
            _device = device;
            _context = context;
            _queries = queries;

            _font = content.Load<SpriteFont>(StringTable.Text314());
            _tryda = new SignEntry[ulozeni.Count];

            for (int i = 0; i < ulozeni.Count; i++) {
                string[] parametry = ulozeni[i].Split('/');
                string[] pole = parametry[1].Split('_');

                _tryda[i] = new SignEntry();
                _tryda[i].SegmentSizes = new int[pole.Length];
                _tryda[i].LineCount = Convert.ToInt16(parametry[2]);
                _tryda[i].TopLines = new string[_tryda[i].LineCount];
                _tryda[i].MiddleLines = new string[_tryda[i].LineCount];
                _tryda[i].BottomLines = new string[_tryda[i].LineCount];
                _tryda[i].IsLoaded = false;
                // Mirrored only when field 7 equals StringTable.Text94() exactly.
                _tryda[i].Mirrored = parametry[7] == StringTable.Text94() ? true : false;

                string[] pole2 = parametry[8].Split('_');
                
                for (int x = 0; x < pole.Length; x++)
                    _tryda[i].SegmentSizes[x] = Convert.ToInt16(pole[x]);
                // Every line starts with the same placeholder from StringTable.Text48 until the
                // first Refresh replaces it.
                for (int xx = 0; xx < _tryda[i].LineCount; xx++) {
                    _tryda[i].TopLines[xx] = StringTable.Text48();
                    _tryda[i].MiddleLines[xx] = StringTable.Text48();
                    _tryda[i].BottomLines[xx] = StringTable.Text48();
                }
                Vector3 worldPos = new Vector3(Convert.ToSingle(parametry[3]), Convert.ToSingle(parametry[4]), Convert.ToSingle(parametry[5]));
                worldPos.Y += mapa.GetHeightAt(worldPos, true);
                // The value goes to RotationYDegrees, the helper Signal uses with its rotation in
                // degrees.
                float radians = Convert.ToSingle(parametry[6]);

                _tryda[i].Transform = GeometryUtil.RotationYDegrees(radians) * Matrix.CreateTranslation(worldPos);
                // The visibility sphere has radius 60 around the grounded position.
                _tryda[i].Bounds = new BoundingSphere(worldPos, 60);
                _tryda[i].Keys = new string[pole2.Length];
                for (int ii = 0; ii < pole2.Length; ii++)
                    _tryda[i].Keys[ii] = pole2[ii];
            }
        }

        /// <summary>
        /// Skips the mirror and water-reflection passes. For each sign in the frustum it fills the
        /// lines on first sight, draws the clock and then LineCount rows, plus a copy turned 180
        /// degrees for mirrored signs. IsLoaded records whether the sign was visible on this frame,
        /// so a sign that leaves view and comes back gets a fresh Refresh.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, BasicEffect effect, float dtime) {
            if (!_context.Camera.rezimZrcatka && !_context.Camera.rezimOdrazuVody) {
                // cas drops by dtime and wraps from below -0.4 to 0.9, a cycle of about 1.3 s that
                // is positive for about 0.9 s of it.
                cas -= 1 * dtime;
                if (cas < -0.4f)
                    cas = 0.9f;

                for (int i = 0; i < _tryda.Length; i++) {
                    if (_context.Camera.JeKolizeFrustum(_tryda[i].Bounds, 2)) {
                        if (!_tryda[i].IsLoaded)
                            _tryda[i].Refresh(_queries);

                        // The clock string at (-0.4, 0.555) overwrites position.Y, which is why
                        // the row cursor is reset right after.
                        DrawBillboardString(spriteBatch, effect, -0.4f, 0.555f, _tryda[i].Transform, _context.Clock.VratitCas(StringTable.Text315()));
                        if (_tryda[i].Mirrored) DrawBillboardString(spriteBatch, effect, -0.4f, 0.555f, GeometryUtil.RotationYDegrees(180) * _tryda[i].Transform, _context.Clock.VratitCas(StringTable.Text315()));

                        // Rows start at 0.3251 and step down by 0.0895; example: the third row
                        // sits at 0.3251 - 2 * 0.0895 = 0.1461.
                        position.Y = 0.3251f;
                        for (int j = 0; j < _tryda[i].LineCount; j++) {
                            // Columns sit at X 0.68, 0.54 and -0.52 for the top, middle and bottom
                            // strings.
                            DrawBillboardString(spriteBatch, effect, 0.68f, position.Y, _tryda[i].Transform, _tryda[i].TopLines[j]);
                            DrawBillboardString(spriteBatch, effect, 0.54f, position.Y, _tryda[i].Transform, _tryda[i].MiddleLines[j]);
                            // A bottom line equal to StringTable.Text316() blinks, drawn only
                            // while cas is above zero; any other bottom text always shows.
                            if (_tryda[i].BottomLines[j] != StringTable.Text316() || (_tryda[i].BottomLines[j] == StringTable.Text316() && cas > 0))
                                DrawBillboardString(spriteBatch, effect, -0.52f, position.Y, _tryda[i].Transform, _tryda[i].BottomLines[j]);

                            if (_tryda[i].Mirrored) {
                                DrawBillboardString(spriteBatch, effect, 0.68f, position.Y, GeometryUtil.RotationYDegrees(180) * _tryda[i].Transform, _tryda[i].TopLines[j]);
                                DrawBillboardString(spriteBatch, effect, 0.54f, position.Y, GeometryUtil.RotationYDegrees(180) * _tryda[i].Transform, _tryda[i].MiddleLines[j]);
                                if (_tryda[i].BottomLines[j] != StringTable.Text316() || (_tryda[i].BottomLines[j] == StringTable.Text316() && cas > 0))
                                    DrawBillboardString(spriteBatch, effect, -0.52f, position.Y, GeometryUtil.RotationYDegrees(180) * _tryda[i].Transform, _tryda[i].BottomLines[j]);
                            }

                            position.Y -= 0.0895f;
                        }
                        _tryda[i].IsLoaded = true;
                    } else
                        _tryda[i].IsLoaded = false;
                }
            }
        }

        /// <summary>
        /// Scales the offset in position by InchesPerMeter and then applies world. Each call runs
        /// its own Begin and End with depth read only and no culling, so text behind scenery is
        /// hidden but writes no depth; it is drawn rotated 180 degrees at scale 0.085.
        /// </summary>
        void DrawBillboardString(SpriteBatch spriteBatch, BasicEffect effect, float rx, float ry, Matrix world, string text) {
            position.X = rx;
            position.Y = ry;
            effect.World = Matrix.CreateTranslation(position * Simulation2.SimConstants.InchesPerMeter) * world;
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null,
                 DepthStencilState.DepthRead, RasterizerState.CullNone, effect);
            spriteBatch.DrawString(_font, text, Vector2.Zero, Color.OrangeRed,
                MathHelper.ToRadians(180),  Vector2.Zero, 0.085f, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        /// <summary>
        /// Queries the line text again only for signs marked loaded, meaning visible on the last
        /// Draw; others refresh when they next enter view.
        /// </summary>
        public void RefreshVisible() {
            for (int i = 0; i < _tryda.Length; i++)
                if (_tryda[i].IsLoaded)
                    _tryda[i].Refresh(_queries);
        }

        private class SignEntry {
            public BoundingSphere Bounds;
            public Matrix Transform;
            public int LineCount;
            public int[] SegmentSizes;
            public string[] TopLines;
            public string[] MiddleLines;
            public string[] BottomLines;
            public bool Mirrored;
            public string[] Keys;
            public bool IsLoaded;

            /// <summary>
            /// BuildRouteLabels must return at least 3 * LineCount strings, three per row in top,
            /// middle, bottom order; example: row 1 takes indices 3, 4 and 5.
            /// </summary>
            public void Refresh(EntityQueries queries) {
                string[] aa = queries.BuildRouteLabels(Keys, SegmentSizes, LineCount);
                for (int i = 0; i < LineCount; i++) {
                    TopLines[i] = aa[i * 3];
                    MiddleLines[i] = aa[(i * 3) + 1];
                    BottomLines[i] = aa[(i * 3) + 2];
                }
            }
        }
    }

    /// <summary>
    /// A single flat quad built from four corners at one height, drawn with an effect that receives
    /// the view, reflection view, projection, textures and tuning values.
    /// </summary>
    class WaterSurface {
        private ContentManager _conent;
        private GraphicsDevice _device;
        private BoundingBox _box;
        private SimulationContext _context;
        private VertexBuffer _VertexBuffer;
        private IndexBuffer _IndexBuffer;
        private Texture2D _alfa;
        private Texture2D _rozcestnik;
        /// <summary>
        /// Corner array shared by reference with the caller and with GetCorners; init and Describe
        /// modify it in place.
        /// </summary>
        private Vector3[] _rozcest;
        /// <summary>
        /// Point produced by MoveAlongHeading from the heading at distance 1; it is passed to the
        /// effect, and Describe turns it back into a bearing.
        /// </summary>
        private Vector3 rozcest_pos;
        private Effect _fx;
        private float _rot_od_zeme = 0;
        /// <summary>
        /// Surface height: every corner is set to this Y, and the bounds reach 40 above and below
        /// it.
        /// </summary>
        private float rozdelovac = 10;
        private float mapSize = 0.001f;
        private float section = 0.6f;
        /// <summary>
        /// Only stored, returned and reported; nothing here draws with it.
        /// </summary>
        private int _dyn_text_count = 0;

        /// <summary>
        /// Stores the settings, loads two textures and the effect, then builds bounds and buffers
        /// through init; aRozcest needs at least four corners.
        /// </summary>
        public WaterSurface(GraphicsDevice device, ContentManager conent, SimulationContext context, Vector3[] aRozcest, int aDynResy, float aVisota, float aSize = 0.002f, float aSection = 0.6f, float aRot_od_zeme = 0) { 
            _conent = conent;
            _device = device;
            _context = context;
            rozdelovac = aVisota;
            _dyn_text_count = aDynResy;
            mapSize = aSize;
            section = aSection;
            _rot_od_zeme = aRot_od_zeme;
            rozcest_pos = GeometryUtil.MoveAlongHeading(Vector3.Zero, aRot_od_zeme, 1);
            _rozcest = aRozcest;
            _alfa = conent.Load<Texture2D>(StringTable.Text317());
            _rozcestnik = conent.Load<Texture2D>(StringTable.Text318());
            _fx = conent.Load<Effect>(StringTable.Text319());
            init();
        }

        /// <summary>
        /// Called again after any corner or height change, so the bounds and drawn quad match the
        /// current data.
        /// </summary>
        private void init() {
            predej_pozice();
            SetUpVertices(_rozcest);
            SetUpIndices();
        }

        /// <summary>
        /// The bounds form a square in X and Z centred on the corners' average, with half-width
        /// equal to the farthest corner's distance; example: corners (0,0), (100,0), (100,100),
        /// (0,100) average to (50,50) and give a half-width of about 70.7.
        /// </summary>
        private void predej_pozice() {
            // Compute BoundingBox
            Vector3 mid = Vector3.Zero;
            float max_vzdal = 0;
            for (int i = 0; i < _rozcest.Length; i++)
                mid += _rozcest[i];
            mid /= _rozcest.Length;
            for (int i = 0; i < _rozcest.Length; i++) {
                float temp_rada = Vector3.Distance(mid, _rozcest[i]);
                if (temp_rada > max_vzdal)
                    max_vzdal = temp_rada;
            }
            Vector3 boxMin, boxMax;
            boxMin = new Vector3(mid.X - max_vzdal, rozdelovac - 40, mid.Z - max_vzdal);
            boxMax = new Vector3(mid.X + max_vzdal, rozdelovac + 40, mid.Z + max_vzdal);
            _box = new BoundingBox(boxMin, boxMax);
        }

        /// <summary>
        /// Flattens every corner to the surface height, then builds four vertices in corner order,
        /// so the corners must run around the quad. The texture repeats once per 100 units between
        /// corners 0 and 2; example: corners 0 and 2 at X 0 and 400 give s = 4.
        /// </summary>
        private void SetUpVertices(Vector3[] points) {
            for (int i = 0; i < points.Length; i++)
                points[i].Y = rozdelovac;

            VertexPositionTexture[] pointList = new VertexPositionTexture[4];
            float s = (_rozcest[2].X - _rozcest[0].X) / 100; //(200 / 2)
            float v = (_rozcest[2].Z - _rozcest[0].Z) / 100; //(200 / 2)

            pointList[0] = new VertexPositionTexture(points[0], new Vector2(0, 0));
            pointList[1] = new VertexPositionTexture(points[1], new Vector2(s, 0));
            pointList[2] = new VertexPositionTexture(points[2], new Vector2(s, v));
            pointList[3] = new VertexPositionTexture(points[3], new Vector2(0, v)); 
            _VertexBuffer =
            new VertexBuffer(_device, typeof(VertexPositionTexture), pointList.Length, BufferUsage.WriteOnly);
            _VertexBuffer.SetData<VertexPositionTexture>(pointList);
        }

        /// <summary>
        /// Triangles 2-1-0 and 0-3-2 share the diagonal between corners 0 and 2 and together cover
        /// the quad.
        /// </summary>
        private void SetUpIndices() {
            int[] indices = new int[6];
            indices[0] = 2; //bodD
            indices[1] = 1; //bodC
            indices[2] = 0; //bodA
            indices[3] = 0; //bodA
            indices[4] = 3; //bodB
            indices[5] = 2; //bodD

            _IndexBuffer = new IndexBuffer(_device,
            IndexElementSize.ThirtyTwoBits,
            indices.Length, BufferUsage.WriteOnly);
            _IndexBuffer.SetData(indices);
        }

        /// <summary>
        /// Binds the quad buffers, sets every effect parameter, applies the first pass of the first
        /// technique and draws the two triangles, then unbinds the vertex buffer. The world matrix
        /// is identity because the corners are already in world space.
        /// </summary>
        public void Render(float power, Texture2D sign2, Texture2D sign3) {
            
            _device.SetVertexBuffer(_VertexBuffer);
            _device.Indices = _IndexBuffer;

            _fx.Parameters[StringTable.Text320()].SetValue(Matrix.Identity);
            _fx.Parameters[StringTable.Text321()].SetValue(_context.Camera.MaticeView());
            _fx.Parameters[StringTable.Text322()].SetValue(_context.Camera.reflectionViewMatrix);
            _fx.Parameters[StringTable.Text323()].SetValue(_context.Camera.MaticeProjection());
            _fx.Parameters[StringTable.Text324()].SetValue(sign2);
            _fx.Parameters[StringTable.Text325()].SetValue(sign3);
            _fx.Parameters[StringTable.Text326()].SetValue(_alfa);
            // Both parameters receive twice the section value, and the map size is halved.
            _fx.Parameters[StringTable.Text327()].SetValue(section * 2);
            _fx.Parameters[StringTable.Text328()].SetValue(section * 2);
            _fx.Parameters[StringTable.Text329()].SetValue(power);
            _fx.Parameters[StringTable.Text330()].SetValue(mapSize / 2);
            _fx.Parameters[StringTable.Text331()].SetValue(rozcest_pos);
            _fx.Parameters[StringTable.Text332()].SetValue(_context.Camera.PoziceKamery());

            _fx.Techniques[0].Passes[0].Apply();
            _device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 2);
            _device.SetVertexBuffer(null);
        }

        public BoundingBox GetBounds() {
            return _box;
        }

        public Vector3[] GetCorners() {
            return _rozcest;
        }

        /// <summary>
        /// Replaces one corner and rebuilds everything; the new corner's Y is overridden by the
        /// surface height.
        /// </summary>
        public void SetCorner(int i, Vector3 pos) {
            _rozcest[i] = pos;
            init();
        }

        /// <summary>
        /// Rounds each corner's X and Z in place, and the buffers keep the unrounded values until
        /// the next init. The heading is recovered from rozcest_pos and rounded to a whole number.
        /// </summary>
        public string Describe() {
            for (int i = 0; i < _rozcest.Length; i++) {
                _rozcest[i].X = (int)Math.Round(_rozcest[i].X);
                _rozcest[i].Z = (int)Math.Round(_rozcest[i].Z);
            }

            float f = (float)Math.Round(GeometryUtil.ComputeBearing(Vector3.Zero, rozcest_pos), 0);
            return string.Format(StringTable.Text333(),
                                _dyn_text_count,
                                rozdelovac,
                                mapSize,
                                section,
                                f,
                                _rozcest[0].X, _rozcest[0].Z,
                                _rozcest[1].X, _rozcest[1].Z,
                                _rozcest[2].X, _rozcest[2].Z,
                                _rozcest[3].X, _rozcest[3].Z);
        }

        /// <summary>
        /// Indices 0 and 1 read the int param, 2 to 4 read value, and any other index changes
        /// nothing. Only the height change rebuilds the buffers and bounds; the others reach the
        /// effect on the next Render.
        /// </summary>
        public void SetParameter(int a, int param = 0, float value = 0) {
            switch (a) {
                case 0:
                    _dyn_text_count = param;
                    break;
                
                case 1:
                    // The height takes only whole numbers because it comes from the int argument.
                    rozdelovac = param;
                    init();
                    break;
                
                case 2:
                    rozcest_pos = GeometryUtil.MoveAlongHeading(Vector3.Zero, value, 1);
                    _rot_od_zeme = value;
                    break;
                
                case 3:
                    section = value;
                    break;
                
                case 4:
                    mapSize = value;
                    break;
            }
        }

        /// <summary>
        /// Uses the same indices as SetParameter and returns 0 for any other.
        /// </summary>
        public float GetParameter(int a) {
            switch (a) {
                case 0:
                    return _dyn_text_count;
                
                case 1:
                    return rozdelovac;
                
                case 2:
                    return _rot_od_zeme;
                
                case 3:
                    return section;
                
                case 4:
                    return mapSize;

                default:
                    return 0;
            }
        }
    }
}
