/*
 * Loads a prop made of a main and a secondary model, from either a key=value list or a positional
 * value list, then animates the two parts open or closed. SetOpen records the requested state and
 * picks, for each part, whether it moves and which phase its motion starts in. Animate is then
 * called every frame with the elapsed time and runs one of four motion styles chosen by
 * AnimationMode: eased sliding with a settling bounce (0), swinging by stepping a pivot along a
 * turning heading (1), straight sliding with a hold before the main part returns (2), or swinging
 * round a fixed pivot (3). Results land in the public slide, pivot, angle and progress fields, and
 * IsAnimating and RequestClose use the Finished flag or the progress values to report and end
 * motion.
 */
using Simulation2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Scenery
{
    class AnimatedProp
    {
        /// <summary>
        /// Default label text comes from the string table; a matching key in the key=value
        /// constructor replaces it, and the same holds for the next two labels.
        /// </summary>
        public string MainLabel = Resources.StringTable.Text48();

        public string SecondaryLabel = Resources.StringTable.Text48();

        public string TertiaryLabel = Resources.StringTable.Text48();

        /// <summary>
        /// Both constructors require it: its bone count sizes MainBoneTransforms, so a missing
        /// model entry ends construction with a null reference.
        /// </summary>
        public Model MainModel;

        public Model SecondaryModel;

        /// <summary>
        /// FrontModel and FrontBaseModel are loaded only by the positional constructor when at
        /// least 15 values are given; otherwise they stay null.
        /// </summary>
        public Model FrontModel;

        public Model FrontBaseModel;

        /// <summary>
        /// RearModel and RearBaseModel need at least 21 positional values and stay null otherwise,
        /// including every time the key=value constructor is used.
        /// </summary>
        public Model RearModel;

        public Model RearBaseModel;

        /// <summary>
        /// Absolute bone transforms are copied once at construction from the model's rest pose;
        /// nothing in this class recomputes them as the parts move.
        /// </summary>
        public Matrix[] MainBoneTransforms;

        public Matrix[] SecondaryBoneTransforms;

        /// <summary>
        /// Rest position of the main part, with each axis passed through
        /// GeometryUtil.ParseMetersToInches; mode 3 swings the main pivot around a point derived
        /// from it.
        /// </summary>
        public Vector3 MainStartPos = Vector3.Zero;

        public Vector3 SecondaryStartPos = Vector3.Zero;

        public Vector3 PivotOffset;

        /// <summary>
        /// Its meaning depends on AnimationMode: modes 0 and 2 drive only Z, mode 1 moves it step
        /// by step along the current heading, and mode 3 recomputes it from MainStartPos on every
        /// call.
        /// </summary>
        public Vector3 MainPivot = Vector3.Zero;

        public Vector3 SecondaryPivot = Vector3.Zero;

        /// <summary>
        /// RearStart and FrontEnd carry only X and Z, with Y held at 0, and are filled only by the
        /// positional constructor when it gets at least 21 values.
        /// </summary>
        public Vector3 RearStart;

        public Vector3 FrontEnd;

        /// <summary>
        /// X is the swing radius and Y a bearing offset in degrees, both derived from positional
        /// values 21 and 22; with fewer values, or under the key=value constructor, the vector
        /// stays zero.
        /// </summary>
        public Vector2 PivotAngles;

        /// <summary>
        /// Linear offset of the main part: mode 0 sets it to mainSlideRange times MainProgress,
        /// while mode 2 accumulates it directly up to about 80.
        /// </summary>
        public float MainSlide = 0f;

        public float SecondarySlide = 0f;

        /// <summary>
        /// Selects the motion style used by Animate and IsAnimating: 0 is an eased slide with a
        /// bounce, 1 an incremental swing, 2 a straight slide with a hold, 3 a swing around a fixed
        /// pivot. With any other value, Animate changes nothing except WasActive.
        /// </summary>
        public int AnimationMode;

        /// <summary>
        /// A value of 1 keeps the main part still in mode 2 and, when VariantIndex is not 1, makes
        /// RequestClose close at once.
        /// </summary>
        public int StartMode;

        /// <summary>
        /// Swing angle in degrees for modes 1 and 3, starting at -90 for the main part and 270 for
        /// the secondary; the two angles move in opposite directions.
        /// </summary>
        public float MainAngle;

        public float SecondaryAngle;

        /// <summary>
        /// SetOpen clears it on every close request.
        /// </summary>
        public bool Latched = false;

        /// <summary>
        /// Set once opening passes a mode-specific threshold in Animate and cleared when the parts
        /// are back at rest; IsAnimating returns it for modes 1 to 3.
        /// </summary>
        public bool Finished;

        /// <summary>
        /// Copy of the open state, taken at the end of each Animate call.
        /// </summary>
        public bool WasActive;

        /// <summary>
        /// True only after the key=value constructor. SetOpen uses it to decide which VariantIndex
        /// values move which part, so the two list formats map variants to parts the opposite way
        /// round.
        /// </summary>
        public bool Initialized = false;

        public bool IsReady = false;

        /// <summary>
        /// When false, SetOpen moves both parts. When true, VariantIndex 1 moves both, 0 or 2 moves
        /// only one (which one depends on Initialized), and any other index moves neither.
        /// </summary>
        public bool HasVariant = false;

        public bool UsesSecondaryVariant = false;

        public int VariantIndex = 1;

        /// <summary>
        /// Phase of each part in mode 0: 0 is the stepped opening or eased closing, 1 to 6 the
        /// settling bounce near full open, and 100 a direct run that skips the easing (a plain
        /// linear open, or an instant snap shut when closing).
        /// </summary>
        private int mainPhase = 0;

        private int secondaryPhase = 0;

        /// <summary>
        /// Full travel of MainSlide in mode 0, reached at progress 1; a config key can change it.
        /// </summary>
        private float mainSlideRange = 85f;

        private float secondarySlideRange = 85f;

        /// <summary>
        /// Depth of the mode 0 pivot at full progress; the offset grows with the square of
        /// progress, so at progress 0.5 it is a quarter of this value.
        /// </summary>
        private float mainPivotDepth = 19f;

        private float secondaryPivotDepth = 19f;

        /// <summary>
        /// RequestClose writes ActivationRange here when it does not close at once.
        /// </summary>
        public float PendingDelay = 0f;

        public float ActivationRange = 13f;

        /// <summary>
        /// Opening fraction of the main part in mode 0, clamped to 0..1 after every update.
        /// </summary>
        public float MainProgress = 0f;

        public float SecondaryProgress = 0f;

        /// <summary>
        /// Requested open state; only SetOpen changes it.
        /// </summary>
        private bool isOpen = false;

        /// <summary>
        /// SetOpen sets these flags for each part allowed to open; mode 0 opening moves a part only
        /// while its flag is set, and every close clears both.
        /// </summary>
        private bool mainActive = false;

        private bool secondaryActive = false;

        /// <summary>
        /// Opening and closing rates for each part. Mode 0 divides them by 85 so that progress
        /// advances in fractions; the other modes use them as raw distance per unit of elapsed
        /// time.
        /// </summary>
        private float mainOpenSpeed;

        private float secondaryOpenSpeed;

        private float mainCloseSpeed;

        private float secondaryCloseSpeed;

        /// <summary>
        /// holdDelay is a whole number from 0 to 4; in mode 2, holdTimer counts it down on close
        /// before the main part retracts.
        /// </summary>
        private float holdDelay;

        private float holdTimer;

        /// <summary>
        /// Reads one key=value entry per line and skips entry 0. Each line first has every
        /// occurrence of one string-table text replaced by another, then is split on '='. A line
        /// without '=' throws, unknown keys are ignored, and a repeated key overwrites the earlier
        /// value. Both model keys must appear, because bone transforms are read from the models
        /// after the loop.
        /// </summary>
        public AnimatedProp(ContentManager content, string[] entries, string folder)
        {
            int mainSpeed = 0;
            int secondarySpeed = 0;
            for (ushort index = 1; index < entries.Count<string>(); index++)
            {
                string line = entries[index].Replace(Resources.StringTable.Text102(), Resources.StringTable.Text48());
                string[] parts = line.Split('=');
                string name = parts[0].Trim();
                string value = parts[1].Trim();
                string key = name;
                if (key == Resources.StringTable.Text211())
                {
                    // Unlike the positional constructor, the start mode goes through
                    // GeometryUtil.ParseModeCode rather than a plain integer conversion.
                    StartMode = GeometryUtil.ParseModeCode(value);
                }
                else if (key == Resources.StringTable.Text212())
                {
                    AnimationMode = Convert.ToInt16(value);
                }
                else if (key == Resources.StringTable.Text213())
                {
                    // This first speed key feeds the main opening rate, and the second one feeds
                    // the closing rate after the loop. Both are clamped to 20..150, and
                    // Convert.ToInt16 throws on text that is not numeric or is out of range.
                    mainSpeed = MathHelper.Clamp(Convert.ToInt16(value), 20, 150);
                }
                else if (key == Resources.StringTable.Text214())
                {
                    secondarySpeed = MathHelper.Clamp(Convert.ToInt16(value), 20, 150);
                }
                else if (key == Resources.StringTable.Text215())
                {
                    // Slide ranges are used exactly as given, while depths and positions below go
                    // through the inch conversion.
                    mainSlideRange = Convert.ToSingle(value);
                }
                else if (key == Resources.StringTable.Text216())
                {
                    secondarySlideRange = Convert.ToSingle(value);
                }
                else if (key == Resources.StringTable.Text217())
                {
                    mainPivotDepth = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text218())
                {
                    secondaryPivotDepth = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text219())
                {
                    // The model asset path joins a string-table prefix, the folder, another
                    // string-table text and the value.
                    MainModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + value);
                }
                else if (key == Resources.StringTable.Text220())
                {
                    SecondaryModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + value);
                }
                else if (key == Resources.StringTable.Text221())
                {
                    MainStartPos.X = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text222())
                {
                    SecondaryStartPos.X = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text223())
                {
                    MainStartPos.Y = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text224())
                {
                    SecondaryStartPos.Y = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text225())
                {
                    MainStartPos.Z = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text226())
                {
                    SecondaryStartPos.Z = GeometryUtil.ParseMetersToInches(value);
                }
                else if (key == Resources.StringTable.Text227())
                {
                    // The value is clamped to 0..4 and then cast to int, so 2.7 becomes 2 and
                    // negative values become 0.
                    holdDelay = (int)MathHelper.Clamp(Convert.ToSingle(value), 0f, 4f);
                }
                else if (key == Resources.StringTable.Text228())
                {
                    MainLabel = value;
                }
                else if (key == Resources.StringTable.Text229())
                {
                    SecondaryLabel = value;
                }
                else if (key == Resources.StringTable.Text230())
                {
                    TertiaryLabel = value;
                }
                else if (key == Resources.StringTable.Text231())
                {
                    // True only when the value equals one exact string-table text; any other
                    // value, including one that differs only in case, gives false.
                    HasVariant = (value == Resources.StringTable.Text140());
                }
                else if (key == Resources.StringTable.Text232())
                {
                    UsesSecondaryVariant = (value == Resources.StringTable.Text140());
                }
                else if (key == Resources.StringTable.Text233())
                {
                    VariantIndex = Convert.ToInt16(value);
                }
                else if (key == Resources.StringTable.Text234())
                {
                    ActivationRange = Convert.ToSingle(value);
                }
            }
            // This runs after the loop so the models are loaded; if the main or secondary model
            // key is missing, the field is null and this line throws.
            MainBoneTransforms = new Matrix[MainModel.Bones.Count];
            MainModel.CopyAbsoluteBoneTransformsTo(MainBoneTransforms);
            SecondaryBoneTransforms = new Matrix[SecondaryModel.Bones.Count];
            SecondaryModel.CopyAbsoluteBoneTransformsTo(SecondaryBoneTransforms);
            Initialized = true;
            holdTimer = holdDelay;
            // Random.Next excludes its upper bound, so a speed of 100 gives an opening rate from
            // 97 to 102, with the secondary rate 5 lower. A missing speed key keeps 0 and gives a
            // rate from -3 to 2.
            mainOpenSpeed = GeometryUtil.SharedRandom.Next(mainSpeed - 3, mainSpeed + 3);
            secondaryOpenSpeed = mainOpenSpeed - 5f;
            mainCloseSpeed = GeometryUtil.SharedRandom.Next(secondarySpeed - 3, secondarySpeed + 3);
            secondaryCloseSpeed = mainCloseSpeed - 5f;
            // Mode 0 works on progress from 0 to 1, so the rates are scaled down: 100 becomes
            // about 1.18 progress per unit of elapsed time. The early return skips the angle
            // setup, which only the swing modes need.
            if (AnimationMode == 0)
            {
                mainOpenSpeed /= 85f;
                secondaryOpenSpeed /= 85f;
                mainCloseSpeed /= 85f;
                secondaryCloseSpeed /= 85f;
                return;
            }
            // Swing modes start at their rest angles. In mode 3 the pivots are placed at once:
            // with MainAngle at -90, the main heading is PivotAngles.Y - 180 and the secondary
            // heading is -PivotAngles.Y.
            if (AnimationMode == 1 || AnimationMode == 3)
            {
                MainAngle = -90f;
                SecondaryAngle = 270f;
                if (AnimationMode == 3)
                {
                    MainPivot = GeometryUtil.MoveAlongHeading(MainStartPos, MainAngle + PivotAngles.Y - 90f, PivotAngles.X);
                    SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryStartPos, SecondaryAngle - PivotAngles.Y - 270f, PivotAngles.X);
                }
            }
        }

        /// <summary>
        /// Reads a fixed-position value list: 0-2 secondary start, 3-5 main start, 6 secondary
        /// model, 7 main model, 8 start mode, 9 animation mode, 10 hold delay, 12 speed, 13-14
        /// front base and front models, 15-16 front end, 17-18 rear start, 19-20 rear base and rear
        /// models, 21-22 pivot target. At least 13 values are needed; the later groups are optional
        /// and depend on the count.
        /// </summary>
        public AnimatedProp(ContentManager content, string[] values, string folder, bool legacy, int variant = -1)
        {
            int count = values.Count<string>();
            // Clamped to 30..130, a narrower range than the key=value form allows.
            int speed = MathHelper.Clamp((int)Convert.ToInt16(values[12]), 30, 130);
            float delay = (int)MathHelper.Clamp(Convert.ToSingle(values[10]), 0f, 4f);
            // A variant argument of 0 or more turns variants on; the default of -1 leaves
            // VariantIndex at its initial 1.
            HasVariant = (variant > -1);
            if (HasVariant)
            {
                VariantIndex = variant;
            }
            MainPivot = new Vector3(0f);
            SecondaryPivot = new Vector3(0f);
            SecondaryModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + values[6]);
            MainModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + values[7]);
            MainBoneTransforms = new Matrix[MainModel.Bones.Count];
            MainModel.CopyAbsoluteBoneTransformsTo(MainBoneTransforms);
            SecondaryBoneTransforms = new Matrix[SecondaryModel.Bones.Count];
            SecondaryModel.CopyAbsoluteBoneTransformsTo(SecondaryBoneTransforms);
            // Optional groups depend on the value count: 15 values add the front models, 21 add
            // the rear models and the front and rear points, and 23 add the pivot target.
            if (count >= 15)
            {
                FrontModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + values[14]);
                FrontBaseModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + values[13]);
            }
            if (count >= 21)
            {
                RearModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + values[20]);
                RearBaseModel = content.Load<Model>(Resources.StringTable.Text139() + folder + Resources.StringTable.Text138() + values[19]);
                RearStart = new Vector3(GeometryUtil.ParseMetersToInches(values[17]), 0f, GeometryUtil.ParseMetersToInches(values[18]));
                FrontEnd = new Vector3(GeometryUtil.ParseMetersToInches(values[15]), 0f, GeometryUtil.ParseMetersToInches(values[16]));
                PivotAngles = new Vector2(0f);
                if (count >= 23)
                {
                    Vector3 pivotTarget = new Vector3(GeometryUtil.ParseMetersToInches(values[21]), 0f, GeometryUtil.ParseMetersToInches(values[22]));
                    Vector3 origin = new Vector3(0f);
                    // The pivot target becomes a radius and a bearing measured from the origin;
                    // for example, a target at X 3 and Z 4 after conversion gives a radius of 5.
                    // The bearing is shifted by 180 degrees before it is stored.
                    PivotAngles.X = Vector3.Distance(origin, pivotTarget);
                    PivotAngles.Y = GeometryUtil.ComputeBearing(origin, pivotTarget) - 180f;
                }
            }
            MainStartPos = new Vector3(GeometryUtil.ParseMetersToInches(values[3]), GeometryUtil.ParseMetersToInches(values[4]), GeometryUtil.ParseMetersToInches(values[5]));
            SecondaryStartPos = new Vector3(GeometryUtil.ParseMetersToInches(values[0]), GeometryUtil.ParseMetersToInches(values[1]), GeometryUtil.ParseMetersToInches(values[2]));
            AnimationMode = Convert.ToInt16(values[9]);
            StartMode = Convert.ToInt16(values[8]);
            // Here the secondary rate is the random one (speed - 5 to speed + 4) and the main rate
            // is 5 lower. Closing reuses the opening rates, unlike the key=value form, which has a
            // separate close speed.
            secondaryOpenSpeed = GeometryUtil.SharedRandom.Next(speed - 5, speed + 5);
            mainOpenSpeed = secondaryOpenSpeed - 5f;
            mainCloseSpeed = mainOpenSpeed;
            secondaryCloseSpeed = secondaryOpenSpeed;
            holdDelay = delay;
            holdTimer = holdDelay;
            // Same scaling and swing setup as the key=value constructor, but PivotAngles is
            // already parsed here, so mode 3 pivots use the real radius and bearing.
            if (AnimationMode == 0)
            {
                mainOpenSpeed /= 85f;
                secondaryOpenSpeed /= 85f;
                mainCloseSpeed /= 85f;
                secondaryCloseSpeed /= 85f;
                return;
            }
            if (AnimationMode == 1 || AnimationMode == 3)
            {
                MainAngle = -90f;
                SecondaryAngle = 270f;
                if (AnimationMode == 3)
                {
                    MainPivot = GeometryUtil.MoveAlongHeading(MainStartPos, MainAngle + PivotAngles.Y - 90f, PivotAngles.X);
                    SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryStartPos, SecondaryAngle - PivotAngles.Y - 270f, PivotAngles.X);
                }
            }
        }

        /// <summary>
        /// Records the requested state and prepares each part's phase. A close is processed only on
        /// a change from open to closed or with force, and an open only on a change from closed to
        /// open or with force; a repeated call with the same value only clears Latched and
        /// reassigns isOpen. When closing, a part above 0.3 progress gets the eased phase 0 and a
        /// lower one gets 100. When opening, a part below 0.5 gets phase 0 and a part at or above
        /// it gets the direct phase 100.
        /// </summary>
        public void SetOpen(bool open, bool force = false)
        {
            if (!open)
            {
                Latched = false;
            }
            if ((isOpen && !open) || (force && !open))
            {
                if (MainProgress > 0.3f)
                {
                    mainPhase = 0;
                }
                else
                {
                    mainPhase = 100;
                }
                if (SecondaryProgress > 0.3f)
                {
                    secondaryPhase = 0;
                }
                else
                {
                    secondaryPhase = 100;
                }
                // Both run flags are cleared here, although mode 0 closing in Animate does not
                // check them.
                mainActive = false;
                secondaryActive = false;
            }
            else if ((!isOpen & open) || (force & open))
            {
                if (Initialized)
                {
                    // Mapping when Initialized: VariantIndex 2 moves only the main part, 0 moves
                    // only the secondary, and 1 moves both.
                    if ((HasVariant && (VariantIndex == 1 || VariantIndex == 2)) || !HasVariant)
                    {
                        if (MainProgress < 0.5f)
                        {
                            mainPhase = 0;
                        }
                        else
                        {
                            mainPhase = 100;
                        }
                        mainActive = true;
                    }
                    if ((HasVariant && (VariantIndex == 1 || VariantIndex == 0)) || !HasVariant)
                    {
                        if (SecondaryProgress < 0.5f)
                        {
                            secondaryPhase = 0;
                        }
                        else
                        {
                            secondaryPhase = 100;
                        }
                        secondaryActive = true;
                    }
                }
                else
                {
                    // The mapping is reversed for the positional format: VariantIndex 0 moves only
                    // the main part and 2 moves only the secondary.
                    if ((HasVariant && (VariantIndex == 1 || VariantIndex == 0)) || !HasVariant)
                    {
                        if (MainProgress < 0.5f)
                        {
                            mainPhase = 0;
                        }
                        else
                        {
                            mainPhase = 100;
                        }
                        mainActive = true;
                    }
                    if ((HasVariant && (VariantIndex == 1 || VariantIndex == 2)) || !HasVariant)
                    {
                        if (SecondaryProgress < 0.5f)
                        {
                            secondaryPhase = 0;
                        }
                        else
                        {
                            secondaryPhase = 100;
                        }
                        secondaryActive = true;
                    }
                }
            }
            // Assigned last so that the checks above compare against the previous state.
            isOpen = open;
        }

        public bool IsOpen()
        {
            return isOpen;
        }

        /// <summary>
        /// Advances the prop by the elapsed time, following the state last set by SetOpen. Each
        /// mode has an opening branch and a closing branch, and every branch updates the public
        /// slide, pivot or angle fields and turns Finished on or off. Motion happens only inside
        /// these calls, so it must be called every frame.
        /// </summary>
        public void Animate(float elapsed)
        {
            if (IsOpen())
            {
                if (AnimationMode == 0)
                {
                    // A part opens only while SetOpen has set its run flag.
                    if (mainActive)
                    {
                        // Stepped opening: the rate multiplier drops from 1 below 0.2 to 0.55
                        // between 0.46 and 0.75, then rises to 1.2 past 0.79, so the part slows
                        // through the middle and speeds up at the end. For example, at progress
                        // 0.5 with a rate of 1.2, each unit of elapsed time adds 0.66.
                        if (mainPhase == 0 && MainProgress < 1f)
                        {
                            if (MainProgress > 0.2f && MainProgress < 0.26f)
                            {
                                MainProgress += 0.95f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.26f && MainProgress < 0.32f)
                            {
                                MainProgress += 0.85f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.32f && MainProgress < 0.38f)
                            {
                                MainProgress += 0.75f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.38f && MainProgress < 0.46f)
                            {
                                MainProgress += 0.65f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.46f && MainProgress < 0.75f)
                            {
                                MainProgress += 0.55f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.75f && MainProgress < 0.77f)
                            {
                                MainProgress += 0.8f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.77 && MainProgress < 0.79f)
                            {
                                MainProgress += 1f * mainOpenSpeed * elapsed;
                            }
                            else if (MainProgress >= 0.79f)
                            {
                                MainProgress += 1.2f * mainOpenSpeed * elapsed;
                            }
                            else
                            {
                                MainProgress += mainOpenSpeed * elapsed;
                            }
                        }
                        else if (mainPhase == 0)
                        {
                            // Reaching 1 starts the bounce; because the chain below is a separate
                            // if, phase 1 runs in the same call.
                            mainPhase = 1;
                        }
                        // Settling bounce: the part drops to 0.97 at full rate, rises back to 1 at
                        // a third of the rate, drops to 0.9825 at a third, rises at a quarter,
                        // drops to 0.99 at a fifth, then rises to 1 at full rate. This chain
                        // changes phase at most once per call.
                        if (mainPhase == 1 && MainProgress > 0.97f)
                        {
                            MainProgress -= mainOpenSpeed * elapsed;
                        }
                        else if (mainPhase == 1)
                        {
                            mainPhase = 2;
                        }
                        else if (mainPhase == 2 && MainProgress < 1f)
                        {
                            MainProgress += mainOpenSpeed / 3f * elapsed;
                        }
                        else if (mainPhase == 2)
                        {
                            mainPhase = 3;
                        }
                        else if (mainPhase == 3 && MainProgress > 0.9825f)
                        {
                            MainProgress -= mainOpenSpeed / 3f * elapsed;
                        }
                        else if (mainPhase == 3)
                        {
                            mainPhase = 4;
                        }
                        else if (mainPhase == 4 && MainProgress < 1f)
                        {
                            MainProgress += mainOpenSpeed / 4f * elapsed;
                        }
                        else if (mainPhase == 4)
                        {
                            mainPhase = 5;
                        }
                        else if (mainPhase == 5 && MainProgress > 0.99f)
                        {
                            MainProgress -= mainOpenSpeed / 5f * elapsed;
                        }
                        else if (mainPhase == 5)
                        {
                            mainPhase = 6;
                        }
                        else if (mainPhase == 6 && MainProgress < 1f)
                        {
                            MainProgress += mainOpenSpeed * elapsed;
                        }
                        // Direct phase, used when opening began at 0.5 or more: a plain linear run
                        // to 1 with no easing or bounce.
                        if (mainPhase == 100 && MainProgress < 1f)
                        {
                            MainProgress += mainOpenSpeed * elapsed;
                        }
                        // Clamping before the geometry is derived keeps a large elapsed step from
                        // pushing slide or depth past their ranges. For example, progress 0.5 with
                        // the default ranges gives a slide of 42.5 and a pivot Z of -4.75.
                        MainProgress = MathHelper.Clamp(MainProgress, 0f, 1f);
                        MainSlide = mainSlideRange * MainProgress;
                        MainPivot.Z = mainPivotDepth * -(MainProgress * MainProgress);
                    }
                    // The secondary part mirrors the main one with a negative slide and a positive
                    // depth; its phase 6 and direct phase rise at a fifth of its rate instead of
                    // the full rate.
                    if (secondaryActive)
                    {
                        if (secondaryPhase == 0 && SecondaryProgress < 1f)
                        {
                            if (SecondaryProgress > 0.2f && SecondaryProgress < 0.26f)
                            {
                                SecondaryProgress += 0.95f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.26f && SecondaryProgress < 0.32f)
                            {
                                SecondaryProgress += 0.85f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.32f && SecondaryProgress < 0.38f)
                            {
                                SecondaryProgress += 0.75f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.38f && SecondaryProgress < 0.46f)
                            {
                                SecondaryProgress += 0.65f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.46f && SecondaryProgress < 0.75f)
                            {
                                SecondaryProgress += 0.55f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.75f && SecondaryProgress < 0.77f)
                            {
                                SecondaryProgress += 0.8f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.77 && SecondaryProgress < 0.79f)
                            {
                                SecondaryProgress += 1f * secondaryOpenSpeed * elapsed;
                            }
                            else if (SecondaryProgress >= 0.79f)
                            {
                                SecondaryProgress += 1.2f * secondaryOpenSpeed * elapsed;
                            }
                            else
                            {
                                SecondaryProgress += secondaryOpenSpeed * elapsed;
                            }
                        }
                        else if (secondaryPhase == 0)
                        {
                            secondaryPhase = 1;
                        }
                        if (secondaryPhase == 1 && SecondaryProgress > 0.97f)
                        {
                            SecondaryProgress -= secondaryOpenSpeed * elapsed;
                        }
                        else if (secondaryPhase == 1)
                        {
                            secondaryPhase = 2;
                        }
                        else if (secondaryPhase == 2 && SecondaryProgress < 1f)
                        {
                            SecondaryProgress += secondaryOpenSpeed / 3f * elapsed;
                        }
                        else if (secondaryPhase == 2)
                        {
                            secondaryPhase = 3;
                        }
                        else if (secondaryPhase == 3 && SecondaryProgress > 0.9825f)
                        {
                            SecondaryProgress -= secondaryOpenSpeed / 3f * elapsed;
                        }
                        else if (secondaryPhase == 3)
                        {
                            secondaryPhase = 4;
                        }
                        else if (secondaryPhase == 4 && SecondaryProgress < 1f)
                        {
                            SecondaryProgress += secondaryOpenSpeed / 4f * elapsed;
                        }
                        else if (secondaryPhase == 4)
                        {
                            secondaryPhase = 5;
                        }
                        else if (secondaryPhase == 5 && SecondaryProgress > 0.99f)
                        {
                            SecondaryProgress -= secondaryOpenSpeed / 5f * elapsed;
                        }
                        else if (secondaryPhase == 5)
                        {
                            secondaryPhase = 6;
                        }
                        else if (secondaryPhase == 6 && SecondaryProgress < 1f)
                        {
                            SecondaryProgress += secondaryOpenSpeed / 5f * elapsed;
                        }
                        if (secondaryPhase == 100 && SecondaryProgress < 1f)
                        {
                            SecondaryProgress += secondaryOpenSpeed / 5f * elapsed;
                        }
                        SecondaryProgress = MathHelper.Clamp(SecondaryProgress, 0f, 1f);
                        SecondarySlide = secondarySlideRange * -SecondaryProgress;
                        SecondaryPivot.Z = secondaryPivotDepth * (SecondaryProgress * SecondaryProgress);
                    }
                    // Finished turns on once either part passes 0.8.
                    if (MainProgress > 0.8f || SecondaryProgress > 0.8f)
                    {
                        Finished = true;
                    }
                }
                else if (AnimationMode == 1)
                {
                    // Mode 1 swings step by step: each call moves the pivot 12.5 per unit of
                    // elapsed time along the current heading and turns that heading 50 degrees per
                    // unit, tracing an arc. The main angle goes from -90 up to 80 and the
                    // secondary from 270 down to 100, 170 degrees or 3.4 units each. Y is zeroed
                    // so the pivot stays level.
                    if (MainAngle < 80f)
                    {
                        MainPivot = GeometryUtil.MoveAlongHeading(MainPivot, MainAngle, 12.5f * elapsed);
                        MainPivot.Y = 0f;
                        MainAngle += 50f * elapsed;
                    }
                    if (SecondaryAngle > 100f)
                    {
                        SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryPivot, SecondaryAngle, 12.5f * elapsed);
                        SecondaryPivot.Y = 0f;
                        SecondaryAngle -= 50f * elapsed;
                    }
                    // Finished turns on after 150 degrees of main swing, about 3 units of elapsed
                    // time.
                    if (MainAngle > 60f)
                    {
                        Finished = true;
                    }
                }
                else if (AnimationMode == 2)
                {
                    // Mode 2 slides in straight lines: the main part moves out to 80 and its depth
                    // to -15, with the depth rate scaled by 15/80 so both limits arrive together.
                    // StartMode 1 keeps the main part still. Rates are raw here, so a rate of 100
                    // reaches 80 in 0.8 units.
                    if (MainSlide < 80f && StartMode != 1)
                    {
                        MainSlide += mainOpenSpeed * elapsed;
                    }
                    if (SecondarySlide > -80f)
                    {
                        SecondarySlide -= secondaryOpenSpeed * elapsed;
                    }
                    if (MainPivot.Z > -15f && StartMode != 1)
                    {
                        MainPivot.Z -= mainOpenSpeed * 15f / 80f * elapsed;
                    }
                    if (SecondaryPivot.Z < 15f)
                    {
                        SecondaryPivot.Z += secondaryOpenSpeed * 15f / 80f * elapsed;
                    }
                    // Once the secondary part is past -75, every call sets Finished and reloads
                    // the hold timer.
                    if (SecondarySlide < -75f)
                    {
                        Finished = true;
                        holdTimer = holdDelay;
                    }
                }
                else if (AnimationMode == 3)
                {
                    // Mode 3 recomputes each pivot from its start position and the current angle
                    // on every call, so the pivot moves on a circle of radius PivotAngles.X. The
                    // main angle turns from -90 to 37 and the secondary from 270 to 143, 127
                    // degrees each, and Finished is set once the main angle passes 10.
                    if (MainAngle < 37f)
                    {
                        MainPivot = GeometryUtil.MoveAlongHeading(MainStartPos, MainAngle + PivotAngles.Y - 90f, PivotAngles.X);
                        MainPivot.Y = 0f;
                        MainAngle += 50f * elapsed;
                    }
                    if (SecondaryAngle > 143f)
                    {
                        SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryStartPos, SecondaryAngle - PivotAngles.Y - 270f, PivotAngles.X);
                        SecondaryPivot.Y = 0f;
                        SecondaryAngle -= 50f * elapsed;
                    }
                    if (MainAngle > 10f)
                    {
                        Finished = true;
                    }
                }
            }
            else
            {
                if (AnimationMode == 0)
                {
                    // Mode 0 closing uses the phases SetOpen picked: phase 0 eases the main part
                    // down, and any other phase, including 100, snaps it to 0 at once.
                    if (mainPhase == 0 && MainProgress > 0f)
                    {
                        // Closing multipliers are 1.2 above 0.4, 1 between 0.3 and 0.4, 1.1
                        // between 0.2 and 0.3, and 1 below 0.2.
                        if (MainProgress <= 0.4f && MainProgress > 0.3f)
                        {
                            MainProgress -= mainCloseSpeed * elapsed;
                        }
                        else if (MainProgress <= 0.3f && MainProgress > 0.2f)
                        {
                            MainProgress -= 1.1f * mainCloseSpeed * elapsed;
                        }
                        else if (MainProgress <= 0.2f && MainProgress > 0f)
                        {
                            MainProgress -= 1f * mainCloseSpeed * elapsed;
                        }
                        else
                        {
                            MainProgress -= 1.2f * mainCloseSpeed * elapsed;
                        }
                    }
                    else
                    {
                        MainProgress = 0f;
                    }
                    // The secondary part eases down through slowing bands from 1.05 to 0.85, then
                    // uses 1 and 1.2 below 0.35. At 0 it rebounds to 0.015 and falls back to 0
                    // (phases 1 to 3), and phase 3 or 100 snaps it to 0.
                    if (secondaryPhase == 0)
                    {
                        if (SecondaryProgress > 0.6f)
                        {
                            SecondaryProgress -= 1.05f * secondaryCloseSpeed * elapsed;
                        }
                        else if (SecondaryProgress <= 0.6f && SecondaryProgress > 0.5f)
                        {
                            SecondaryProgress -= 1f * secondaryCloseSpeed * elapsed;
                        }
                        else if (SecondaryProgress <= 0.5f && SecondaryProgress > 0.45f)
                        {
                            SecondaryProgress -= 0.95f * secondaryCloseSpeed * elapsed;
                        }
                        else if (SecondaryProgress <= 0.45f && SecondaryProgress > 0.4f)
                        {
                            SecondaryProgress -= 0.9f * secondaryCloseSpeed * elapsed;
                        }
                        else if (SecondaryProgress <= 0.4f && SecondaryProgress > 0.35f)
                        {
                            SecondaryProgress -= 0.85f * secondaryCloseSpeed * elapsed;
                        }
                        else if (SecondaryProgress <= 0.35f && SecondaryProgress > 0.25f)
                        {
                            SecondaryProgress -= 1f * secondaryCloseSpeed * elapsed;
                        }
                        else if (SecondaryProgress <= 0.25f && SecondaryProgress > 0f)
                        {
                            SecondaryProgress -= 1.2f * secondaryCloseSpeed * elapsed;
                        }
                        else
                        {
                            secondaryPhase = 1;
                        }
                    }
                    else if (secondaryPhase == 1 && SecondaryProgress < 0.015f)
                    {
                        SecondaryProgress += 0.77f * secondaryCloseSpeed * elapsed;
                    }
                    else if (secondaryPhase == 1)
                    {
                        secondaryPhase = 2;
                    }
                    else if (secondaryPhase == 2 && SecondaryProgress > 0f)
                    {
                        SecondaryProgress -= 0.5f * secondaryCloseSpeed * elapsed;
                    }
                    else if (secondaryPhase == 2)
                    {
                        secondaryPhase = 3;
                    }
                    else
                    {
                        SecondaryProgress = 0f;
                    }
                    // Geometry is recomputed from the clamped progress even when nothing moved, so
                    // a snapped part also resets its slide and depth.
                    MainProgress = MathHelper.Clamp(MainProgress, 0f, 1f);
                    SecondaryProgress = MathHelper.Clamp(SecondaryProgress, 0f, 1f);
                    MainSlide = mainSlideRange * MainProgress;
                    SecondarySlide = secondarySlideRange * -SecondaryProgress;
                    MainPivot.Z = mainPivotDepth * -(MainProgress * MainProgress);
                    SecondaryPivot.Z = secondaryPivotDepth * (SecondaryProgress * SecondaryProgress);
                    // Finished clears only when both parts are fully back at 0.
                    if (MainProgress == 0f && SecondaryProgress == 0f)
                    {
                        Finished = false;
                    }
                }
                else if (AnimationMode == 1)
                {
                    // Mode 1 closing walks the pivot back along the current heading before turning
                    // it, which reverses the opening arc. Because the steps are incremental, the
                    // end state is forced: within one degree of rest, the angle snaps to -90 or
                    // 270 and the pivot to zero. Only the main snap clears Finished.
                    if (MainAngle > -90f)
                    {
                        MainPivot = GeometryUtil.MoveAlongHeading(MainPivot, MainAngle, -12.5f * elapsed);
                        MainAngle -= 50f * elapsed;
                    }
                    if (SecondaryAngle < 270f)
                    {
                        SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryPivot, SecondaryAngle, -12.5f * elapsed);
                        SecondaryAngle += 50f * elapsed;
                    }
                    if (MainAngle < -89f)
                    {
                        Finished = false;
                        MainAngle = -90f;
                        MainPivot = Vector3.Zero;
                    }
                    if (SecondaryAngle > 269f)
                    {
                        SecondaryAngle = 270f;
                        SecondaryPivot = Vector3.Zero;
                    }
                }
                else if (AnimationMode == 2)
                {
                    // Mode 2 closing holds the main part until holdTimer runs out, while the
                    // secondary part retracts right away. Both return at three times the closing
                    // rate and are clamped at zero.
                    if (holdTimer > 0f)
                    {
                        holdTimer -= 1f * elapsed;
                    }
                    else
                    {
                        if (MainSlide != 0f)
                        {
                            MainSlide -= mainCloseSpeed * 3f * elapsed;
                        }
                        if (MainSlide < 0f)
                        {
                            MainSlide = 0f;
                        }
                        if (MainPivot.Z != 0f)
                        {
                            MainPivot.Z += mainCloseSpeed * 3f * 15f / 80f * elapsed;
                        }
                        if (MainPivot.Z > 0f)
                        {
                            MainPivot.Z = 0f;
                        }
                    }
                    if (SecondarySlide != 0f)
                    {
                        SecondarySlide += secondaryCloseSpeed * 3f * elapsed;
                    }
                    if (SecondarySlide > 0f)
                    {
                        SecondarySlide = 0f;
                    }
                    if (SecondaryPivot.Z != 0f)
                    {
                        SecondaryPivot.Z -= secondaryCloseSpeed * 3f * 15f / 80f * elapsed;
                    }
                    // The secondary depth dropping below zero marks the end of closing: the hold
                    // timer is reloaded and Finished is cleared.
                    if (SecondaryPivot.Z < 0f)
                    {
                        SecondaryPivot.Z = 0f;
                        holdTimer = holdDelay;
                        Finished = false;
                    }
                }
                else if (AnimationMode == 3)
                {
                    // Mode 3 closing runs the same circle backwards; at rest the angle snaps and
                    // the pivot is recomputed from the start position instead of being set to
                    // zero.
                    if (MainAngle > -90f)
                    {
                        MainPivot = GeometryUtil.MoveAlongHeading(MainStartPos, MainAngle + PivotAngles.Y - 90f, PivotAngles.X);
                        MainAngle -= 50f * elapsed;
                    }
                    if (SecondaryAngle < 270f)
                    {
                        SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryStartPos, SecondaryAngle - PivotAngles.Y - 270f, PivotAngles.X);
                        SecondaryAngle += 50f * elapsed;
                    }
                    if (MainAngle < -89f)
                    {
                        Finished = false;
                        MainAngle = -90f;
                        MainPivot = GeometryUtil.MoveAlongHeading(MainStartPos, MainAngle + PivotAngles.Y - 90f, PivotAngles.X);
                    }
                    if (SecondaryAngle > 269f)
                    {
                        SecondaryAngle = 270f;
                        SecondaryPivot = GeometryUtil.MoveAlongHeading(SecondaryStartPos, SecondaryAngle - PivotAngles.Y - 270f, PivotAngles.X);
                    }
                }
            }
            // Taken after the update, so it reflects the state this call used.
            WasActive = IsOpen();
        }

        /// <summary>
        /// Gives the same answer as IsAnimating.
        /// </summary>
        public bool IsMoving => IsAnimating();

        /// <summary>
        /// In mode 0, the prop counts as animating while either part is more than 0.02 open. The
        /// other modes return Finished, which turns on partway through opening and off only when
        /// closing completes.
        /// </summary>
        public bool IsAnimating()
        {
            if (AnimationMode == 0)
            {
                if (MainProgress > 0.02f || SecondaryProgress > 0.02f)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return Finished;
            }
        }

        /// <summary>
        /// Acts only while the prop is open and animating. An immediate request, or StartMode 1
        /// with any VariantIndex except 1, closes through SetOpen without force; otherwise the prop
        /// stays open and PendingDelay takes the value of ActivationRange.
        /// </summary>
        public void RequestClose(bool immediate = false)
        {
            if (IsAnimating() && isOpen)
            {
                if (immediate || (StartMode == 1 && VariantIndex != 1))
                {
                    SetOpen(false, false);
                    return;
                }
                PendingDelay = ActivationRange;
            }
        }
    }
}
