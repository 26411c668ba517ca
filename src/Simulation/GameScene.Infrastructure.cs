/*
 * Draws the frame's world objects through XNA models and BasicEffect, with nearly all of them
 * placed relative to the Transform of an entry in carriages. A full pass draws landmarks,
 * carriages with their couplers and tag-selected light meshes, segment chains between carriage
 * pairs, sign displays, door-linked parts, actor sliders, pantograph parts and trigger meshes. A
 * simplified pass skips all of that, and pedestrians are drawn in both cases. Several loops
 * compute matrices, angles or bounds on an element and store them back into couplers, linkedParts,
 * pantographs or actorManager.Sliders, where later lookups in the same pass read them. List order
 * therefore decides whether a partner or parent value is fresh or was left from its previous
 * update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using Simulation2;
using Resources;

namespace Simulation
{
    partial class GameScene : IGameScreen
    {

        /// <summary>
        /// When simplified is true, only the pedestrian loop at the end runs. Otherwise the first
        /// group of loops runs when the camera type is not Kabina, or when pohledLeveZrcatko or
        /// pohledPraveZrcatko is set. The door, pantograph and trigger loops run regardless of
        /// camera type, while actorManager.Sliders also need rezimZrcatka to be false.
        /// </summary>
        public void SetVisible(bool simplified)
        {



            // Everything up to the pedestrian loop is skipped for a simplified pass, including the
            // indexer update that runs when areDoorsOpen is set.
            if (!simplified)
            {

               
                // af first gets a value just before the trigger loop, where it starts at 1 and is
                // then replaced by a section sample for each trigger mesh when activeSignalIndex
                // is above -1.
                float af;




                /////////////////////////////////////////////////////////////////
                ///Systémové informace DÁT
                ///
                if (!(environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && !environment.Camera.pohledLeveZrcatko) || environment.Camera.pohledPraveZrcatko)
                {
                    //TROLEJE
                    for (int i = 0; i < landmarks.Count(); i++)
                    {
                        // Each landmark is drawn up to three times: its Texture model at Origin,
                        // and, outside rezimZrcatka mode, its Effect model over both Extent and
                        // Pivot.
                        ParticleEmitter p = landmarks[i];

                        // XNA multiplies row vectors, so the leftmost factor acts first. The model
                        // is tilted about X by the gradient factor from Extent to Pivot, turned
                        // about Z by the negated Normal.Z and about Y by Normal.Y, and only then
                        // moved to Origin.
                        Matrix a6 = GeometryUtil.RotationXDegrees(distanceScaler.ComputeGradientFactor(p.Extent, p.Pivot)) * GeometryUtil.RotationZDegrees(-p.Normal.Z) * GeometryUtil.RotationYDegrees(p.Normal.Y) * Matrix.CreateTranslation(p.Origin);

                        DrawModel(a6, p.Texture);

                        if (!environment.Camera.rezimZrcatka)
                        {
                            // Vector3 is a value type, so raising a5 by Size.Y leaves p.Extent
                            // untouched; a5 is then reused for the Pivot copy.
                            Vector3 a5 = p.Extent;
                            a5.Y += p.Size.Y;
                            // The X rotation uses timeScale, which goes through
                            // MathHelper.ToRadians and is therefore read as degrees, while the Z
                            // and Y turns follow the same Normal components as the Texture model.
                            Matrix e6 = Matrix.CreateRotationX(MathHelper.ToRadians(timeScale)) * GeometryUtil.RotationZDegrees(-p.Normal.Z) * Matrix.CreateRotationY(MathHelper.ToRadians(p.Normal.Y)) * Matrix.CreateTranslation(a5);
                            DrawModel(e6, p.Effect);
                            a5 = p.Pivot;
                            a5.Y += p.Size.Y;
                            e6 = Matrix.CreateRotationX(MathHelper.ToRadians(timeScale)) * GeometryUtil.RotationZDegrees(-p.Normal.Z) * Matrix.CreateRotationY(MathHelper.ToRadians(p.Normal.Y)) * Matrix.CreateTranslation(a5);
                            DrawModel(e6, p.Effect);
                        }



                    }

                    //NÁVĚSTIDLA + STOŽÁRY + DROBNÉ OBJEKTY                    
                    for (int i = 0; i < carriages.Count(); i++)
                    {
                        // The carriage Transform is also the parent matrix for couplers matched by
                        // Id, and for the later loops that index carriages directly by Tier,
                        // Level, MipLevels, Elevation, Layer, Zone or Index.
                        ModelDefinition p = carriages[i];
                        DrawModel(p.Transform, p.Title);

                       

                        //KOLEJ
                        if (!(environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina))
                        {
                        
                        // The whole coupler scan runs once per carriage, so the work grows with
                        // carriages times couplers; it is skipped entirely for a Kabina camera.
                        for (int j = 0; j < couplers.Count(); j++)
                        {
                            // && binds tighter than ||, so this reads (j == 0 && rezimZrcatka) ||
                            // !rezimZrcatka. Outside rezimZrcatka every coupler passes; inside it
                            // only index 0 does. For example, with rezimZrcatka set and j = 3,
                            // both halves are false.
                            if (j == 0 && environment.Camera.rezimZrcatka || !environment.Camera.rezimZrcatka )
                            {

                                
                                SceneNode k = couplers[j];

                                // A coupler belongs to the carriage whose Id equals its Priority;
                                // a coupler whose Priority matches no Id is never drawn.
                                if (k.Priority == p.Id)
                                {
                                    // Flipped couplers take their world position from the carriage
                                    // on each pass and branch on Order. Order 0 is drawn from
                                    // computed angles, 1 straight from GlobalMatrix and 2 as a
                                    // stretched span; any other Order only has its matrices
                                    // updated.
                                    if (k.IsFlipped == true)
                                    {

                                        //REŽIM movedelta
                                        k.GlobalMatrix = k.LocalMatrix * p.Transform;
                                        // Direction keeps only the translation of GlobalMatrix.
                                        // For Order 0 and 2 the drawn rotation comes from
                                        // Amplitude and Frequency, not from the carriage matrix.
                                        k.Direction = k.GlobalMatrix.Translation;

                                        if (k.Order == 0)
                                        {

                                           

                                            // When IsTransparent is false, the Amplitude and
                                            // Frequency already stored on k are used unchanged for
                                            // the draw below.
                                            if (k.IsTransparent == true)
                                            {
                                                for (int l = 0; l < couplers.Count(); l++)
                                                {
                                                    // The partner is the first coupler whose Stage
                                                    // equals k.Shape, and the break means only that one
                                                    // is updated. Its Direction is whatever was last
                                                    // stored for it; for a partner handled later in this
                                                    // pass, that value comes from its previous update.
                                                    if (couplers[l].Stage == k.Shape)
                                                    {
                                                        k.Amplitude = GeometryUtil.ComputeBearing(k.Direction, couplers[l].Direction);
                                                        // The partner faces the other way: a bearing of 30
                                                        // on k gives -150 on the partner.
                                                        couplers[l].Amplitude = k.Amplitude - 180;

                                                        // Equal heights give no tilt. Otherwise the partner
                                                        // gets the negated gradient factor, so a factor of
                                                        // 2.5 on k becomes -2.5 on the partner.
                                                        if (k.Direction.Y != couplers[l].Direction.Y)
                                                        {
                                                            k.Frequency = distanceScaler.ComputeGradientFactor(k.Direction, couplers[l].Direction);
                                                            couplers[l].Frequency = k.Frequency * -1f;
                                                        }
                                                        else
                                                        {
                                                            k.Frequency = 0f;
                                                            couplers[l].Frequency = 0f;
                                                        }

                                                        // valueAc is overwritten by each Order 0 coupler
                                                        // that finds a partner, so after the loops it holds
                                                        // the amplitude from the last one processed.
                                                        valueAc = k.Amplitude;

                                                        break;
                                                    }
                                                }
                                            }



                                            // k is stored back at index j so the collection keeps
                                            // the new GlobalMatrix, Direction and angles that
                                            // partner lookups and later passes read.
                                            couplers[j] = k;
                                            // The Prefix model is tilted by Frequency about X,
                                            // turned by Amplitude about Y and placed at Direction;
                                            // the optional Sprite model uses the same matrix.
                                            DrawModel(Matrix.CreateRotationX(MathHelper.ToRadians(k.Frequency)) * Matrix.CreateRotationY(MathHelper.ToRadians(k.Amplitude)) * Matrix.CreateTranslation(k.Direction), k.Prefix);

                                            if (k.Sprite != null) DrawModel(Matrix.CreateRotationX(MathHelper.ToRadians(k.Frequency)) * Matrix.CreateRotationY(MathHelper.ToRadians(k.Amplitude)) * Matrix.CreateTranslation(k.Direction), k.Sprite);

                                        }
                                        else if (k.Order == 1)
                                        {
                                            // Order 1 uses the full carriage-relative
                                            // GlobalMatrix, so it keeps the carriage's own
                                            // rotation instead of computed angles.
                                            DrawModel(k.GlobalMatrix, k.Prefix);                                          

                                        }
                                        else if (k.Order == 2)
                                        {
                                            // Order 2 repeats the partner search of Order 0 and
                                            // also sets Phase, but leaves valueAc alone.
                                            if (k.IsTransparent == true)
                                            {
                                                for (int l = 0; l < couplers.Count(); l++)
                                                {
                                                    if (couplers[l].Stage == k.Shape)
                                                    {
                                                        k.Amplitude = GeometryUtil.ComputeBearing(k.Direction, couplers[l].Direction);
                                                        couplers[l].Amplitude = k.Amplitude - 180;

                                                        if (k.Direction.Y != couplers[l].Direction.Y)                                                        {
                                                            k.Frequency = distanceScaler.ComputeGradientFactor(k.Direction, couplers[l].Direction);
                                                            couplers[l].Frequency = k.Frequency * -1f;
                                                        }
                                                        else
                                                        {
                                                            k.Frequency = 0f;
                                                            couplers[l].Frequency = 0f;
                                                        }

                                                        // Phase is half the distance between the two
                                                        // couplers divided by 12.91008, and both couplers
                                                        // share it. For a distance of 51.64032 it is
                                                        // 51.64032 / 2 / 12.91008 = 2.
                                                        k.Phase = Vector3.Distance(k.Direction, couplers[l].Direction) / 2f / 12.91008f;
                                                        couplers[l].Phase = k.Phase;

                                                        break;
                                                    }
                                                }
                                            }

                                            couplers[j] = k;


                                            // The meshes are drawn here directly so a per-coupler
                                            // X scale of Phase can come before each mesh's bone
                                            // transform, with the partner angles and Direction
                                            // applied after it.
                                            foreach (var mesh in modelsByName[k.Prefix].Meshes)
                                            {
                                                foreach (BasicEffect effect in mesh.Effects)
                                                {
                                                    // These BasicEffect objects belong to the model and
                                                    // keep whatever the previous draw left in them, so
                                                    // fog, light, view and projection are all rewritten
                                                    // before every draw. Fog always starts at 100, and
                                                    // its end follows environment.Light.mlhaKonec.
                                                    effect.FogEnabled = environment.Light.jeMlha;
                                                    effect.FogColor = environment.Light.mlhaBarva;
                                                    effect.FogStart = 100;
                                                    effect.FogEnd = environment.Light.mlhaKonec;
                                                    effect.LightingEnabled = true;
                                                    effect.DirectionalLight0.Enabled = true;
                                                    effect.DirectionalLight0.Direction = environment.Light.smer;
                                                    effect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1;
                                                    effect.AmbientLightColor = environment.Light.barvaV1;
                                                    effect.View = environment.Camera.MaticeView();
                                                    effect.Projection = environment.Camera.MaticeProjection();
                                                    // With Phase 2 the mesh is doubled along its own X
                                                    // axis before the bone transform, then tilted by
                                                    // Frequency, turned by Amplitude and moved to
                                                    // Direction.
                                                    effect.World = Matrix.CreateScale(k.Phase, 1, 1) * boneTransformsByName[k.Prefix][mesh.ParentBone.Index] * GeometryUtil.RotationXDegrees(k.Frequency) * GeometryUtil.RotationYDegrees(k.Amplitude) * Matrix.CreateTranslation(k.Direction);
                                                }
                                                mesh.Draw();
                                            }


                                        }

                                       
                                    }
                                    else if (k.Order != 2)
                                    {
                                        k.GlobalMatrix = k.LocalMatrix * p.Transform;

                                        DrawModel(k.GlobalMatrix, k.Prefix);

                                        // cutters

                                        if (k.Suffix != null && k.Order == 0) DrawModel(k.GlobalMatrix, k.Suffix);
                                    }
                                }

                            }
                        }
                        }









                        // Light meshes are picked from the carriage Tag; this is skipped when the
                        // Tag equals StringTable.Text48 or in rezimZrcatka mode. The Tag is split
                        // on underscores and each part is matched on its own, so one carriage can
                        // set several lights. In every branch, the last DrawModelMeshes argument
                        // is true exactly when a texture other than TextureUnlit or
                        // TextureUnlitAlt is chosen. Where musicEnabled is checked, it switches
                        // between the plain Lit and Unlit pair and the Alt pair.
                        if (p.Tag != StringTable.Text48() && !environment.Camera.rezimZrcatka)
                        {

                            //NASTAVENÍ NÁVĚSTIDEL                     

                            string[] b = p.Tag.Split('_');

                            // Each part runs through one else-if chain, so at most one branch
                            // fires; a part matching no entry draws nothing, and a repeated part
                            // is drawn once per occurrence. A-named departure and progress lights
                            // need accelerating, B-named ones need decelerating, and both need
                            // forwardSpeed above 0. Door lights light whenever doorState is 2,
                            // whatever lampMode is. For ProgressMoving and SubstituteMoving,
                            // brakeLevel below -3 with lampMode 0 is checked first, so brakeLevel
                            // -5, lampMode 0 and doorState 2 still pick the moving or yellow
                            // texture.
                            foreach (string c in b)
                            {

                                /////////////////////////////////////PŘÍPRAVA CESTY NA ZÁKLADĚ IDENTIFIKÁTORŮ BLOKŮ PRO VŠECHNA NÁVĚST.
                                ///

                                if (c == StringTable.DepartureGreenA())
                                {
                                    //OdjezdováZelená                                   
                                    if (accelerating == true && forwardSpeed > 0) DrawModelMeshes(p.Transform, StringTable.DepartureGreenA(), StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.DepartureGreenA(), StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.DepartureGreenB())
                                {
                                    //OdjezdováZelená                                   
                                    if (decelerating == true && forwardSpeed > 0) DrawModelMeshes(p.Transform, StringTable.DepartureGreenB(), StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.DepartureGreenB(), StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.ProgressWhiteA())
                                {
                                    //PostupováBílá                                   
                                    if (accelerating == true && forwardSpeed > 0) DrawModelMeshes(p.Transform, StringTable.ProgressWhiteA(), musicEnabled ? StringTable.TextureLit() : StringTable.TextureLitAlt(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.ProgressWhiteA(), musicEnabled ? StringTable.TextureUnlit() : StringTable.TextureUnlitAlt(), false);
                                }
                                else if (c == StringTable.ProgressWhiteB())
                                {
                                    //PostupováBílá                                   
                                    if (decelerating == true && forwardSpeed > 0) DrawModelMeshes(p.Transform, StringTable.ProgressWhiteB(), musicEnabled ? StringTable.TextureLit() : StringTable.TextureLitAlt(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.ProgressWhiteB(), musicEnabled ? StringTable.TextureUnlit() : StringTable.TextureUnlitAlt(), false);
                                }
                                else if (c == StringTable.DepartureWhiteA1() || c == StringTable.DepartureWhiteA2())
                                {
                                    //OdjezdováBílá                                  
                                    if (accelerating == true && forwardSpeed > 0) DrawModelMeshes(p.Transform, c, StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, c, StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.DepartureWhiteB1() || c == StringTable.DepartureWhiteB2())
                                {
                                    //OdjezdováBílá                                    
                                    if (decelerating == true && forwardSpeed > 0) DrawModelMeshes(p.Transform, c, StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, c, StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.DoorLight1() || c == StringTable.DoorLight2() || c == StringTable.DoorLight3() || c == StringTable.DoorLight4())
                                {
                                    //MPD světla pokud je povolená do jakékoliv cesty
                                    if ((lampMode != 2 && doorState == 2) || (lampMode == 2 && doorState == 2)) DrawModelMeshes(p.Transform, c, StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, c, StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.ProgressMoving())
                                {                                    
                                    //PostupováStěhovací s pohyblivoudn návěstí
                                    if (brakeLevel < -3 && lampMode == 0) DrawModelMeshes(p.Transform, StringTable.ProgressMoving(), StringTable.TextureMoving(), true);
                                    else if ((lampMode != 2 && doorState == 2) || (lampMode == 2 && doorState == 2)) DrawModelMeshes(p.Transform, StringTable.ProgressMoving(), musicEnabled ? StringTable.TextureLit() : StringTable.TextureLitAlt(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.ProgressMoving(), musicEnabled ? StringTable.TextureUnlit() : StringTable.TextureUnlitAlt(), false);
                                }
                                else if (c == StringTable.SubstituteMoving())
                                {                                    
                                    //ZástupnáStěhovací s pohyblivoudn návěstí
                                    if (brakeLevel < -3 && lampMode == 0) DrawModelMeshes(p.Transform, StringTable.SubstituteMoving(), StringTable.TextureYellow(), true);
                                    else if (doorState == 2) DrawModelMeshes(p.Transform, StringTable.SubstituteMoving(), StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.SubstituteMoving(), StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.Speed40Light())
                                {
                                    //návěst do 40 pro semafory
                                    if (p.IsLocked == true)
                                    {
                                        // Speed40Light reacts only while the carriage IsLocked.
                                        // flagN or flagF picks the speed texture first. Otherwise
                                        // && binds before ||, so the light is lit for lampMode 0
                                        // with doorState at least 1 and flagC clear, for lampMode
                                        // 1 with doorState at least 1, or for lampMode 2 with
                                        // doorState exactly 2. For example, lampMode 2 with
                                        // doorState 1 stays unlit, while lampMode 1 with doorState
                                        // 1 is lit.
                                        if (flagN || flagF)  DrawModelMeshes(p.Transform, StringTable.Speed40Light(), StringTable.TextureSpeed40(), true);
                                        else if (lampMode == 0 && doorState >= 1 && !flagC || (lampMode == 1 && doorState >= 1) || (lampMode == 2 && doorState == 2)) DrawModelMeshes(p.Transform, StringTable.Speed40Light(), StringTable.TextureLit(), true);
                                        else DrawModelMeshes(p.Transform, StringTable.Speed40Light(), StringTable.TextureUnlit(), false);
                                    }
                                    else DrawModelMeshes(p.Transform, StringTable.Speed40Light(), StringTable.TextureUnlit(), false);

                                        
                                }
                                else if (c == StringTable.Speed40Departure())
                                {
                                    //návěst do 40 pro odjezdové a stěhovací
                                    if (lampMode >= 1 && brakeLevel < -3) DrawModelMeshes(p.Transform, StringTable.Speed40Departure(), StringTable.TextureSpeed40(), true);
                                    else if ((lampMode == 0 && (brakeLevel < -55 || stopBrakeOn)) || (lampMode >= 1 && doorState == 2)) DrawModelMeshes(p.Transform, StringTable.Speed40Departure(), musicEnabled ? StringTable.TextureLit() : StringTable.TextureLitAlt(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.Speed40Departure(), musicEnabled ? StringTable.TextureUnlit() : StringTable.TextureUnlitAlt(), false);
                                }
                                else if (c == StringTable.ReleaseLight())
                                {
                                    //odbytové světlo pro odjezdové a stěhovací
                                    if (brakeLevel < -55 || stopBrakeOn) DrawModelMeshes(p.Transform, StringTable.ReleaseLight(), musicEnabled ? StringTable.TextureYellow() : StringTable.TextureLitAlt(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.ReleaseLight(), musicEnabled ? StringTable.TextureUnlit() : StringTable.TextureUnlitAlt(), false);
                                }
                                else if (c == StringTable.DoorSpeed40())
                                {
                                    //MPD případové do 40
                                    if (doorState == 1) DrawModelMeshes(p.Transform, StringTable.DoorSpeed40(), StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.DoorSpeed40(), StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.SwitchWhiteDouble())
                                {
                                    //PřestaveníBílá obrácené dvě bílé
                                    if (reverserPosition == 2) DrawModelMeshes(p.Transform, StringTable.SwitchWhiteDouble(), musicEnabled ? StringTable.TextureLit() : StringTable.TextureLitAlt(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.SwitchWhiteDouble(), musicEnabled ? StringTable.TextureUnlit() : StringTable.TextureUnlitAlt(), false);
                                }
                                else if (c == StringTable.SwitchWhite())
                                {
                                    //PřestaveníBílá obrácené
                                    if (reverserPosition == 2) DrawModelMeshes(p.Transform, StringTable.SwitchWhite(), StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, StringTable.SwitchWhite(), StringTable.TextureUnlit(), false);
                                }
                                else if (c == StringTable.BlockLabel1() || c == StringTable.BlockLabel2() || c == StringTable.BlockLabel3())
                                {

                                    //PopisekPodleBlokuBily

                                    DrawModelMeshes(p.Transform, c, StringTable.TextureUnlit(), false);

                                }
                                else if (c == StringTable.StopBraking())
                                {
                                    //brzděním do zastávky
                                    if (flagO == true) DrawModelMeshes(p.Transform, c, StringTable.TextureLit(), true);
                                    else DrawModelMeshes(p.Transform, c, StringTable.TextureUnlit(), false);
                                }

                                // The WarningLight check sits outside the else-if chain and runs
                                // for every part: the light is lit when flagZ or flagY is set and
                                // unlit otherwise.
                                if (flagZ == true || flagY)
                                {
                                    if (c == StringTable.WarningLight())
                                    {
                                        DrawModelMeshes(p.Transform, c, StringTable.TextureLit(), true);
                                    }
                                }
                                else
                                {
                                    if (c == StringTable.WarningLight()) DrawModelMeshes(p.Transform, c, StringTable.TextureUnlit(), false);
                                }

                            }
                        }

                      
                    }
                    //KONEC NÁVĚSTIDEL + STOŽÁRY


                    //DROTY
                    for (int i = 0; i < bellows.Count(); i++)
                    {


                        // Each entry draws a chain of repeated pieces that starts at carriage Tier
                        // and is aimed by its difference from carriage Level; both indexes must be
                        // valid positions in carriages.
                        SoundCue p = bellows[i];

                        ModelDefinition a4 = carriages[p.Tier];
                        ModelDefinition a3 = carriages[p.Level];

                        // The chain starts behind carriage Tier on its local Z axis, at Friction
                        // plus half the Volume. e3 is reused below as the per-piece step, with its
                        // Z overwritten.
                        Vector3 e3 = new Vector3(0f, 0f, -a4.Friction - p.Volume / 2f);
                        Matrix e4 = Matrix.CreateTranslation(e3) * a4.Transform;
                        Matrix e5;
                        e5 = default(Matrix);
                        Matrix e6;
                        e6 = default(Matrix);


                        // e7 is the piece count: Group, plus one when Name differs from
                        // StringTable.Text48, so that the separate Name piece fits in. If e7 is 0,
                        // the float divisions below give non-finite values, but the loop then
                        // draws nothing.
                        uint e7 = p.Group;

                        if (p.Name != StringTable.Text48())
                        {
                            e7++;
                        }

                        // Only a MaxBounds.X difference beyond 0.3 either way is spread over the
                        // pieces as X tilt; a difference of 0.2 leaves e9 at 0.
                        float e8 = a4.MaxBounds.X - a3.MaxBounds.X;
                        float e9 = 0f;
                        if (e8 > 0.3f || e8 < -0.3f)
                        {
                            e9 = e8 / (float)e7;
                        }
                        // e8 is reused here: it now holds the wrapped Y angle difference between
                        // the two carriages divided by the piece count, so each step turns by the
                        // same share.
                        e8 = GeometryUtil.WrapAngleDifference(a4.MaxBounds.Y, a3.MaxBounds.Y, false) / (float)e7;
                        // ea is the index of the Name piece, taken from Group and not from e7; for
                        // Group 3 it is 1 by integer division.
                        int ea = p.Group / 2;
                        // For example, Group 3 with Name set gives e7 = 4 and ea = 1. Volume 8
                        // gives a step of 2, and MaxBounds.X 10 against 9 gives e9 = 0.25 of tilt
                        // per step.
                        float eb = p.Volume / (float)e7;
                        e3.Z = eb;
                        // Each step tilts and turns by one share, then moves eb along Z. e5 starts
                        // as one step and gains another for each later piece, so piece j sits j +
                        // 1 steps out from the start matrix e4.
                        e6 = GeometryUtil.RotationXDegrees(-e9) * GeometryUtil.RotationYDegrees(-e8) * Matrix.CreateTranslation(e3);
                        e5 = e6;

                        for (int j = 0; j < e7; j++)
                        {
                            if (j > 0)
                            {
                                e5 *= e6;
                            }
                            // Every piece uses the Path model, except index ea, which uses Name
                            // when Name is not StringTable.Text48.
                            string ec = p.Path;
                            if (j == ea && p.Name != StringTable.Text48())
                            {
                                ec = p.Name;
                            }
                            DrawModel(e5 * e4, ec);
                        }
                    }



                    //DOPRAVNÍ ZNAČKY

                    for (int i = 0; i < signDisplays.Count; i++)
                    {
                        // Each display is drawn with shipModel, placed by UvTransform on carriage
                        // MipLevels, and its texture is chosen by Columns, Ambient.Y and
                        // stopListPageCount.
                        MaterialData p = signDisplays[i];

                        // The back texture at index i is used when Columns is outside 80 to 120,
                        // when stopListPageCount is 0, or when Columns is at least 100 and
                        // Ambient.Y is 0 or 180. With three pages, Columns 90 goes to
                        // secondaryTextures, Columns 110 with Ambient.Y 90 goes to normalTextures,
                        // and Columns 110 with Ambient.Y 180, or Columns 130, goes to the back
                        // texture.
                        if (!(p.Columns <= 120 && p.Columns >= 80 && stopListPageCount != 0) || (p.Columns >= 100 && (p.Ambient.Y == 0 || p.Ambient.Y == 180)))
                        {
                            foreach (var mesh in shipModel.Meshes)
                            {
                                foreach (BasicEffect effect in mesh.Effects)
                                {
                                    // backTextures is indexed by display position, so it needs at
                                    // least as many entries as signDisplays.
                                    effect.Texture = backTextures[i];
                                    effect.View = environment.Camera.MaticeView();
                                    effect.Projection = environment.Camera.MaticeProjection();
                                    effect.LightingEnabled = false;
                                    effect.DirectionalLight0.Enabled = false;
                                    effect.World = p.UvTransform * carriages[(int)p.MipLevels].Transform;
                                }
                                mesh.Draw();
                            }

                        }
                        else if (p.Columns >= 100)
                        {
                            foreach (var mesh in shipModel.Meshes)
                            {
                                foreach (BasicEffect effect in mesh.Effects)
                                {
                                    // Both page branches index by stopListPage, so normalTextures
                                    // and secondaryTextures need an entry for every page number it
                                    // can hold.
                                    effect.Texture = normalTextures[(int)stopListPage];
                                    effect.View = environment.Camera.MaticeView();
                                    effect.Projection = environment.Camera.MaticeProjection();
                                    effect.LightingEnabled = false;
                                    effect.DirectionalLight0.Enabled = false;
                                    effect.World = p.UvTransform * carriages[(int)p.MipLevels].Transform;
                                }
                                mesh.Draw();
                            }
                        }
                        else
                        {
                            foreach (var mesh in shipModel.Meshes)
                            {
                                foreach (BasicEffect effect in mesh.Effects)
                                {
                                    effect.Texture = secondaryTextures[(int)stopListPage];
                                    effect.View = environment.Camera.MaticeView();
                                    effect.Projection = environment.Camera.MaticeProjection();
                                    // Only this branch writes FogEnabled; the other two leave
                                    // whatever value these shipModel effects last had.
                                    effect.FogEnabled = false;
                                    effect.LightingEnabled = false;
                                    effect.DirectionalLight0.Enabled = false;
                                    effect.World = p.UvTransform * carriages[(int)p.MipLevels].Transform;
                                }
                                mesh.Draw();
                            }

                        }

                    }

                    //KONEC SYS

                }


                /////////////////////////////////////////////////////////////////
                ///KRESLENÍ NÁVĚSTIDEL STANIC
                ///
                for (int i = 0; i < doors.Count; i++)
                {
                    // For each door, the linkedParts with Kind 1, Segments equal to the door's
                    // Rotation and IsEnabled false are placed and drawn. TextureIndex 0 chains
                    // matrices, 1 slides and shades each mesh, and any other value draws nothing.
                    ObjectSettings p = doors[i];
                    //NAVESTIDLA S GEOMETRIÍ NESOUCI KONECNY POCET POMOCI
                    for (int j = 0; j < linkedParts.Count; j++)
                    {

                        ViewSettings k = linkedParts[j];

                        //NASTAVIT ZAKLADNI MESH NAVESTIDLA
                        if (k.Kind == 1 && k.Segments == p.Rotation && !k.IsEnabled)
                        {

                            if (p.TextureIndex == 0)
                            {
                                // ki places the door: turned by Drag about Y, moved to Position,
                                // then carried by carriage Elevation.
                                Matrix ki = GeometryUtil.RotationYDegrees(p.Drag) * Matrix.CreateTranslation(p.Position) * carriages[(int)p.Elevation].Transform;
                                // A ShapeCount of -1 marks a part attached straight to the door.
                                // Its World turns about Y by MaxSpeed times the part's own
                                // Elevation at offset (Scale.X, 0, Scale.Y); for example, MaxSpeed
                                // 0.5 and Elevation 90 give 45.
                                if (k.ShapeCount == -1)
                                {
                                    Vector3 kl = new Vector3(k.Scale.X, 0f, k.Scale.Y);
                                    k.World = GeometryUtil.RotationYDegrees(p.MaxSpeed * k.Elevation) * Matrix.CreateTranslation(kl) * ki;
                                    DrawModel(k.World, k.Identifier);
                                }
                                else
                                {
                                    Vector3 km = new Vector3(k.Scale.X, 0f, k.Scale.Y);
                                    // Other parts hang on a parent: the ShapeCount-th part with
                                    // Kind 1 and the same Segments, counted without regard to
                                    // IsEnabled. The parent's World is read as currently stored,
                                    // so only a parent earlier in linkedParts has been updated
                                    // this pass. If no parent is found, World stays unplaced by
                                    // the door.
                                    k.World = GeometryUtil.RotationYDegrees(p.MaxSpeed * k.Elevation) * Matrix.CreateTranslation(km);

                                    int kn = 0;
                                    for (int l = 0; l < linkedParts.Count; l++)
                                    {
                                        if (linkedParts[l].Kind == 1 && linkedParts[l].Segments == p.Rotation)
                                        {
                                            // With ShapeCount 1, the parent is the second matching
                                            // part in list order.
                                            if (kn == k.ShapeCount)
                                            {
                                                k.World *= linkedParts[l].World;
                                                break;
                                            }
                                            kn++;
                                        }
                                    }

                                    DrawModel(k.World, k.Identifier);
                                }
                            }
                            else if (p.TextureIndex == 1)
                            {

                                // TextureIndex 1 draws each mesh directly so it can be slid and
                                // shaded separately; ko starts at 1 for each part.
                                float ko = 1;
                                Matrix[] kp = new Matrix[modelsByName[k.Identifier].Bones.Count];
                                // Absolute bone transforms are copied into a new array on every
                                // call.
                                modelsByName[k.Identifier].CopyAbsoluteBoneTransformsTo(kp);


                                foreach (ModelMesh mesh in modelsByName[k.Identifier].Meshes)
                                {
                                    // Below 2, MaxSpeed slides the meshes along -X by that amount.
                                    // From 2 up, X is held at -2 and the rest moves along Z,
                                    // negatively for the mesh named MirroredMeshName and
                                    // positively for the others; MaxSpeed 3.5 gives Z of -1.5 or
                                    // 1.5.
                                    if (p.MaxSpeed < 2)
                                    {
                                        k.World = Matrix.CreateTranslation(new Vector3(-p.MaxSpeed, 0, 0));
                                    }
                                    else {
                                        k.World = Matrix.CreateTranslation(new Vector3(-2, 0, mesh.Name == StringTable.MirroredMeshName() ? -p.MaxSpeed + 2 : p.MaxSpeed - 2));
                                    }

                                    Matrix kr = kp[mesh.ParentBone.Index] * k.World * GeometryUtil.RotationYDegrees(p.Drag) * Matrix.CreateTranslation(p.Position) * carriages[(int)p.Elevation].Transform;

                                    // When activeSignalIndex is above -1, each mesh's light
                                    // colours are scaled by SampleSection at that mesh's position;
                                    // otherwise ko stays 1.
                                    if (activeSignalIndex > -1) ko = distanceScaler.SampleSection(kr.Translation, activeSignalIndex);

                                    foreach (BasicEffect effect in mesh.Effects)
                                    {
                                        effect.FogEnabled = environment.Light.jeMlha;
                                        effect.FogColor = environment.Light.mlhaBarva;
                                        effect.FogStart = 100;
                                        effect.FogEnd = environment.Light.mlhaKonec;
                                        effect.LightingEnabled = true;
                                        effect.DirectionalLight0.Enabled = true;
                                        effect.DirectionalLight0.Direction = environment.Light.smer;
                                        effect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1 * ko;
                                        effect.AmbientLightColor = environment.Light.barvaV1 * ko;
                                        effect.View = environment.Camera.MaticeView();
                                        effect.Projection = environment.Camera.MaticeProjection();
                                        effect.World = kr;
                                    }
                                    mesh.Draw();
                                }
                            }

                            // k is written back whether or not it was drawn, carrying the World
                            // set by either branch; for TextureIndex 1 that is the slide offset of
                            // the last mesh.
                            linkedParts[j] = k;
                        }
                    }
                    //KONEC NÁVĚSTIDLA S GEOMETRIÍ NESOUCÍ KONEČNÝ POČET POMOCI
                }
                //KONEC KRESLENÍ SVĚTEL

                ///////////////////////////////////////////////////////////////////
                ///===================NÁVĚSTIDLA VÁZANÁ NA POHYB VLASRNÍ LOKO

                if (!environment.Camera.rezimZrcatka) {
                    // Sliders are skipped in rezimZrcatka mode, and while actorManager.IsDragging
                    // is set they are drawn only for a Kabina camera.
                    if (actorManager.IsDragging == false || (actorManager.IsDragging == true && environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina))
                    {
                        float ks = 1;

                        Matrix kt;
                        Matrix ku;

                        for (int i = 0; i < actorManager.Sliders.Count; i++)
                        {
                            // kt places the slider: turned about Y by its Scale, moved by its
                            // Transform, then carried by carriage Layer.
                            kt = GeometryUtil.RotationYDegrees(actorManager.Sliders[i].Scale) * actorManager.Sliders[i].Transform;

                            kt = kt * carriages[actorManager.Sliders[i].Layer].Transform;

                            // Layer 0 sliders recompute their bounds from the mesh named by Tag
                            // and set Visible from the camera frustum; if no mesh matches, Bounds
                            // and Center keep their previous values.
                            if (actorManager.Sliders[i].Layer == 0)
                            {
                                foreach (ModelMesh mesh in modelsByName[actorManager.Sliders[i].Name].Meshes)
                                {                                

                                    if (mesh.Name == actorManager.Sliders[i].Tag)
                                    {
                                        actorManager.Sliders[i].Bounds = JalnoNex.Mesh3D.VytvoritBoundingBox(mesh, boneTransformsByName[actorManager.Sliders[i].Name][mesh.ParentBone.Index], kt);
                                        // Center is the midpoint of the box, so Min (0,0,0) and
                                        // Max (2,4,6) give (1,2,3).
                                        actorManager.Sliders[i].Center = (actorManager.Sliders[i].Bounds.Min + actorManager.Sliders[i].Bounds.Max) / 2;
                                    }
                                }

                                //rovněž se hýbe s výhledem strojvedoucího

                                actorManager.Sliders[i].Visible = environment.Camera.JeKolizeFrustum(actorManager.Sliders[i].Bounds);
                            }

                            foreach (ModelMesh mesh in modelsByName[actorManager.Sliders[i].Name].Meshes)
                            {
                                ku = boneTransformsByName[actorManager.Sliders[i].Name][mesh.ParentBone.Index] * kt;

                                // ks is declared once for all sliders and changes only when
                                // activeSignalIndex is above -1.
                                if (activeSignalIndex > -1) ks = distanceScaler.SampleSection(ku.Translation, activeSignalIndex);

                                foreach (BasicEffect effect in mesh.Effects)
                                {
                                    // The Tag mesh takes the slider's own Texture for a Kabina
                                    // camera on Layer 0 while pocetSnimkuGenerovaniZrcatka is
                                    // above 0, and the texturesByName entry at Path otherwise; all
                                    // other meshes keep their model texture.
                                    if (mesh.Name == actorManager.Sliders[i].Tag)
                                    {
                                        if (environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && actorManager.Sliders[i].Layer == 0 && environment.Camera.pocetSnimkuGenerovaniZrcatka > 0)
                                        {
                                            effect.Texture = actorManager.Sliders[i].Texture;
                                        }
                                        else {

                                            effect.Texture = texturesByName[actorManager.Sliders[i].Path];
                                        }

                                        
                                    }

                                    effect.FogEnabled = environment.Light.jeMlha;
                                    effect.FogColor = environment.Light.mlhaBarva;
                                    effect.FogStart = 100;
                                    effect.FogEnd = environment.Light.mlhaKonec;
                                    effect.LightingEnabled = true;
                                    effect.DirectionalLight0.Enabled = true;
                                    effect.DirectionalLight0.Direction = environment.Light.smer;
                                    effect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1 * ks;
                                    effect.AmbientLightColor = environment.Light.barvaV1 * ks;
                                    effect.View = environment.Camera.MaticeView();
                                    effect.Projection = environment.Camera.MaticeProjection();
                                    effect.World = ku;

                                    // The Tag check is repeated after the lighting lines because
                                    // in the Kabina case it must switch lighting off, and doing
                                    // that earlier would be undone by the LightingEnabled = true
                                    // set above.
                                    if (mesh.Name == actorManager.Sliders[i].Tag)
                                    {
                                        if (environment.Camera.typ == JalnoNex.Kamera.CameraType.Kabina && actorManager.Sliders[i].Layer == 0 && environment.Camera.pocetSnimkuGenerovaniZrcatka > 0)
                                        {
                                            effect.Texture = actorManager.Sliders[i].Texture;

                                            effect.LightingEnabled = false;
                                            effect.DirectionalLight0.Enabled = false;

                                        }
                                        else
                                        {

                                            effect.Texture = texturesByName[actorManager.Sliders[i].Path];
                                        }

                                    }



                                }
                                mesh.Draw();
                            }

                        }



                    }

                    

                }
            
                //////////////////////////////////////////////////////////////////
                ///KOLEJE VNĚJŠÍ ZÁVORY


                for (int i = 0; i < pantographs.Count(); i++)
                {




                    // Placement is stored on the pantograph on each pass and is the root matrix
                    // for its Kind 0 linked parts below.
                    pantographs[i].Placement = GeometryUtil.RotationYDegrees(pantographs[i].Flags) * Matrix.CreateTranslation(pantographs[i].Location)
                        * carriages[pantographs[i].Zone].Transform;

                    DrawModel(pantographs[i].Placement, pantographs[i].Name);

                    for (int j = 0; j < linkedParts.Count; j++)
                    {
                        ViewSettings p = linkedParts[j];

                        // Kind 0 parts belong to the pantograph whose Index equals their Segments.
                        if (p.Kind == 0 && p.Segments == pantographs[i].Index)
                        {
                            // Slot decides how Width times the part's Elevation acts: 0 tilts
                            // about X, 3 stretches along Z and 4 along Y, the scales being that
                            // product plus 1. Width 0.5 and Elevation 2 give a tilt of 1 or a
                            // scale of 2. Any other Slot keeps the World already stored on the
                            // part.
                            switch (p.Slot)
                            {
                                case 0:
                                    p.World = GeometryUtil.RotationXDegrees(pantographs[i].Width * p.Elevation);
                                    break;
                                case 3:
                                    p.World = Matrix.CreateScale(1, 1, pantographs[i].Width * p.Elevation + 1);
                                    break;
                                case 4:
                                    p.World = Matrix.CreateScale(1, pantographs[i].Width * p.Elevation + 1, 1);
                                    break;
                            }

                            // Center is applied after the slot transform, so rotation and scale
                            // act about the part's own origin before it is offset.
                            p.World *= Matrix.CreateTranslation(p.Center);

                            if (p.ShapeCount == -1)
                            {
                                p.World *= pantographs[i].Placement;
                            }
                            else
                            {
                                // As with the door parts, the parent is the ShapeCount-th matching
                                // part in list order, and its World is read as currently stored.
                                int w = 0;
                                for (int k = 0; k < linkedParts.Count; k++)
                                {
                                    if (linkedParts[k].Kind == 0 && linkedParts[k].Segments == pantographs[i].Index)
                                    {
                                        if (w == p.ShapeCount)
                                        {
                                            p.World *= linkedParts[k].World;
                                            break;
                                        }
                                        w++;
                                    }
                                }

                                // For the mesh named BarrierTipMesh, the chained position, raised
                                // by 2.5 on Y, is kept in the pantograph's Rotation field.
                                if (p.Identifier == StringTable.BarrierTipMesh())
                                {
                                    pantographs[i].Rotation = p.World.Translation;
                                    pantographs[i].Rotation.Y += 2.5f;
                                }

                            }
                            DrawModel(p.World, p.Identifier);
                            // p is stored back so child parts later in the list chain onto this
                            // World.
                            linkedParts[j] = p;
                        }
                    }


                }//KONEC KOLEJE VNĚJŠÍ ZÁVORY

                //casovaci nebo jiny mesh

                af = 1;

                // Each trigger's meshes are placed by bone transform, then Bind, then carriage
                // Index, and shaded by af when activeSignalIndex is above -1.
                for (int i = 0; i < actorManager.Triggers.Count; i++)
                {
                    foreach (ModelMesh mesh in modelsByName[actorManager.Triggers[i].BoneName].Meshes)
                    {
                        Matrix a6 = boneTransformsByName[actorManager.Triggers[i].BoneName][mesh.ParentBone.Index] * actorManager.Triggers[i].Bind * carriages[actorManager.Triggers[i].Index].Transform;

                        if (activeSignalIndex > -1) af = distanceScaler.SampleSection(a6.Translation, activeSignalIndex);

                        foreach (BasicEffect effect in mesh.Effects)
                        {
                            effect.FogEnabled = environment.Light.jeMlha;
                            effect.FogColor = environment.Light.mlhaBarva;
                            effect.FogStart = 100;
                            effect.FogEnd = environment.Light.mlhaKonec;
                            effect.LightingEnabled = true;
                            effect.DirectionalLight0.Enabled = true;
                            effect.DirectionalLight0.Direction = environment.Light.smer;
                            effect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1 * af;
                            effect.AmbientLightColor = environment.Light.barvaV1 * af;
                            effect.View = environment.Camera.MaticeView();
                            effect.Projection = environment.Camera.MaticeProjection();
                            effect.World = a6;
                        }
                        mesh.Draw();
                    }
                }



                //VYKRESLENI TABULE CASU

                if (areDoorsOpen) indexer.UpdateAndDraw(lineId + StringTable.Text249() + fontPath, currentStopId, positionF, pairVelocities[1], elapsedSeconds, headPosition);
                //KONEC SYSTEM DAT


            }



            Matrix kw = Matrix.CreateTranslation(new Vector3(0, 8, 0)); //umisťovat krcmici o 8 výše oproti nakladiští

            // kk is shared across meshes and pedestrians, so a mesh whose name matches none of the
            // limb or body entries is drawn with the kk of the mesh before it.
            Matrix kk = default(Matrix);
           
            // This loop runs for simplified and full passes alike.
            for (int i = 0; i < pedestrians.Count(); i++)
            {
                // Only pedestrians with IsVisible set and WasLit clear are considered. The shared
                // boundingSphere is moved to 36 above LastPosition for the frustum test, keeping
                // its radius.
                if (pedestrians[i].IsVisible && !pedestrians[i].WasLit)
                {
                    boundingSphere.Center = pedestrians[i].LastPosition;
                    boundingSphere.Center.Y += 36;

                    if (environment.Camera.JeKolizeFrustum(boundingSphere, 0))
                    {

                        SimulationState kx = pedestrians[i];                      

                        // The model name is PedestrianModelPrefix followed by ColumnCount, and the
                        // same ColumnCount indexes positionsA, positionsB and positionsC, while
                        // RowCount picks the texture.
                        foreach (var mesh in modelsByName[StringTable.PedestrianModelPrefix() + kx.ColumnCount].Meshes)
                        {
                            // Volume drives the swing through GeometryUtil: arms use 0.65 of it,
                            // and each arm turns against the leg on its side. Volume 20 gives left
                            // arm 13, right arm -13, left leg -20 and right leg 20.
                            if (mesh.Name == StringTable.PedestrianArmLeft())
                            {
                                kk = GeometryUtil.RotationXDegrees(kx.Volume * 0.65f) * Matrix.CreateTranslation(positionsA[kx.ColumnCount]) * GeometryUtil.RotationYDegrees(kx.OffsetY);
                            }
                            else if (mesh.Name == StringTable.PedestrianArmRight())
                            {
                                kk = GeometryUtil.RotationXDegrees(-kx.Volume * 0.65f) * Matrix.CreateTranslation(positionsA[kx.ColumnCount]) * GeometryUtil.RotationYDegrees(kx.OffsetY);
                            }
                            else if (mesh.Name == StringTable.PedestrianLegLeft())
                            {
                                kk = GeometryUtil.RotationXDegrees(-kx.Volume) * Matrix.CreateTranslation(positionsB[kx.ColumnCount]) * GeometryUtil.RotationYDegrees(kx.OffsetY);
                            }
                            else if (mesh.Name == StringTable.PedestrianLegRight())
                            {
                                kk = GeometryUtil.RotationXDegrees(kx.Volume) * Matrix.CreateTranslation(positionsB[kx.ColumnCount]) * GeometryUtil.RotationYDegrees(kx.OffsetY);
                            }
                            else if (mesh.Name == StringTable.PedestrianShinLeft())
                            {
                                // Shin meshes are first offset by positionsC, then rotated by
                                // Volume with the sign opposite to the leg on their side, then
                                // moved by positionsB like the legs.
                                kk = Matrix.CreateTranslation(positionsC[kx.ColumnCount]) * GeometryUtil.RotationXDegrees(kx.Volume) * Matrix.CreateTranslation(positionsB[kx.ColumnCount]) * GeometryUtil.RotationYDegrees(kx.OffsetY);
                            }
                            else if (mesh.Name == StringTable.PedestrianShinRight())
                            {
                                kk = Matrix.CreateTranslation(positionsC[kx.ColumnCount]) * GeometryUtil.RotationXDegrees(-kx.Volume) * Matrix.CreateTranslation(positionsB[kx.ColumnCount]) * GeometryUtil.RotationYDegrees(kx.OffsetY);
                            }
                            else if (mesh.Name == StringTable.PedestrianBody()) kk = GeometryUtil.RotationYDegrees(kx.OffsetY);

                            foreach (BasicEffect effect in mesh.Effects)
                            {
                                effect.FogEnabled = environment.Light.jeMlha;
                                effect.FogColor = environment.Light.mlhaBarva;
                                effect.FogStart = 100;
                                effect.FogEnd = environment.Light.mlhaKonec;
                                effect.LightingEnabled = true;
                                effect.DirectionalLight0.Enabled = true;
                                effect.DirectionalLight0.Direction = environment.Light.smer;
                                effect.DirectionalLight0.DiffuseColor = environment.Light.difuseV1;
                                effect.AmbientLightColor = environment.Light.barvaV1;
                                effect.View = environment.Camera.MaticeView();
                                effect.Projection = environment.Camera.MaticeProjection();
                                effect.Texture = diffuseTextures[kx.RowCount];
                                // The limb matrix kk comes before the mesh's bone transform, then
                                // the pedestrian moves to LastPosition and finally up by kw.
                                effect.World = kk * boneTransformsByName[StringTable.PedestrianModelPrefix() + kx.ColumnCount][mesh.ParentBone.Index] * Matrix.CreateTranslation(kx.LastPosition )  * kw;
                            }
                            mesh.Draw();
                        }
                    }
                }
            }












        }


    }
}
