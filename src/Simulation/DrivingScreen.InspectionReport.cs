/*
 * Builds the end-of-drive inspection report and provides a few rendering and housekeeping helpers
 * for the driving screen. BuildReport starts from one of eight random openings, then adds the
 * date, time, client tag and vehicle name. It checks phase progress, the timer and each body
 * condition against thresholds, registering scored entries through AddLabelEntry with a group
 * number from 0 to 10. It then gathers one entry per group into two texts split by IsLocked, picks
 * a closing verdict from the two counts, appends both texts, sets isReportReady and calls
 * BuildSummaryText. DrawModel renders cached models through BasicEffect, Update forwards a pending
 * command to the host once, Clear rebuilds per-node textures, and LoadTexture fills a texture
 * cache on the first request for a key.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Resources;
using Scenery;
using Simulation2;
namespace Simulation
{
    internal partial class DrivingScreen : IGameScreen
    {
        /// <summary>
        /// Must run after the condition fields, Phase, Timer and Scores hold their final values,
        /// because every penalty and every severity band is read from them here. The report is
        /// finished only when BuildSummaryText is called at the end.
        /// </summary>
        public void BuildReport()
        {
            // Next(0, 8) excludes its upper bound, so it returns 0 to 7 and one of the eight cases
            // always assigns reportText before it is extended below.
            switch (Rng.Next(0, 8))
            {
                case 0:
                    {
                        reportText = StringTable.aip();
                        break;
                    }
                case 1:
                    {
                        reportText = StringTable.aiQ();
                        break;
                    }
                case 2:
                    {
                        reportText = StringTable.aiq();
                        break;
                    }
                case 3:
                    {
                        reportText = StringTable.aiR();
                        break;
                    }
                case 4:
                    {
                        reportText = StringTable.air();
                        break;
                    }
                case 5:
                    {
                        reportText = StringTable.aiS();
                        break;
                    }
                case 6:
                    {
                        reportText = StringTable.ais();
                        break;
                    }
                case 7:
                    {
                        reportText = StringTable.aiT();
                        break;
                    }
            }

            // Header block: the date and time come from the clock with their format strings,
            // followed by the client tag and the vehicle name for basePath, each separated by
            // Text342.
            reportText = reportText + StringTable.Text342 () + resources.Clock.VratitDatum (StringTable.aIa ()) + StringTable.rO () + resources.Clock.VratitCas (StringTable.Text315 ()) + StringTable.Text342 () + host.GetClientTag () + StringTable.Text342 () + host.GetVehicleName (basePath) + StringTable.Text342 ();

            if (Phase != 22)
            {
                // Phase 22 counts as complete, so each missing phase is penalised. For example,
                // Phase 18 gives 4 missing and 12 extra, and the penalty is 4 × Scores[7] + 12 ×
                // Scores[6].
                int missingPhases = 22 - Phase;
                int extraPhases = missingPhases * 3;
                int penalty = missingPhases * Scores [7] + extraPhases * Scores [6];
                // Below phase 20 the third argument is true, marking the more severe band; phases
                // 20 and 21 use false.
                if (Phase < 20)
                    this.AddLabelEntry (false, penalty, true, missingPhases, resources.GameWorld.Translate (StringTable.ait ()) + StringTable.aiU () + Scores [7] + StringTable.aiu () + resources.GameWorld.Translate (StringTable.aiV ()), (ushort)0);
                else
                    this.AddLabelEntry (false, penalty, false, missingPhases, resources.GameWorld.Translate (StringTable.ait ()) + StringTable.aiU () + Scores [7] + StringTable.aiu () + resources.GameWorld.Translate (StringTable.aiV ()), (ushort)0);

            }
            // A Timer from 76 upward adds nothing. Below that, the deficit is measured from 100.
            if (Timer < 76f)
            {
                float deficit = 100f - Timer;
                // Each term is truncated separately. For Timer 40, the deficit is 60 and the
                // penalty is (int)(0.6 × Scores[8]) + (int)(60 × Scores[6]).
                int penalty = (int)(deficit / 100f * Scores [8]) + (int)(deficit * Scores [6]);
                if (Timer < 15f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiv ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiW ()), (ushort)1);
                else
                {
                    if (Timer < 50f)
                        this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiv ()), (ushort)1);
                    else
                        this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aiv ()), (ushort)1);
                }

            }
            if (hunger < 70f)
            {
                float deficit = 100f - hunger;
                // For hunger 40, the deficit is 60, so the first term is (int)(1.2 × Scores[9]),
                // plus (int)(60 × Scores[6]).
                int penalty = (int)(deficit / 50f * Scores [9]) + (int)(deficit * Scores [6]);
                if (hunger < 15f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiw ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiX ()), (ushort)2);
                if (hunger < 50f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiw ()), (ushort)2);
                else
                    this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aiw ()), (ushort)2);

            }
            if (thirst < 80f)
            {
                float deficit = 100f - thirst;
                // Dividing by 20 weights thirst more steeply than hunger. For thirst 60, the
                // deficit is 40, giving (int)(2 × Scores[10]) + (int)(40 × Scores[6]).
                int penalty = (int)(deficit / 20f * Scores [10]) + (int)(deficit * Scores [6]);
                if (thirst < 15f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aix ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiX ()), (ushort)3);
                else
                {
                    if (thirst < 50f)
                        this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aix ()), (ushort)3);
                    else
                        this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aix ()), (ushort)3);
                }

            }
            if (fatigue < 85f)
            {
                float deficit = 100f - fatigue;
                // Fatigue has no divisor and triples the Scores[6] term. For fatigue 70, the
                // deficit is 30, giving (int)(30 × Scores[11]) + (int)(90 × Scores[6]).
                int penalty = (int)(deficit * Scores [11]) + (int)(deficit * 3f * Scores [6]);
                if (fatigue < 15f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiY ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiy ()), (ushort)4);
                else
                {
                    if (fatigue < 45f)
                        this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiY ()), (ushort)4);
                    else
                        this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aiY ()), (ushort)4);
                }

            }
            if (stress < 80f)
            {
                // Stress is counted in whole steps of 20 below 100, truncated. For stress 55, (45
                // / 20) becomes 2, so the penalty is 2 × Scores[12] + 16 × Scores[6]. Any value
                // below 80 yields at least one step, and the step count is also passed as the
                // level.
                float steps = (int)((100f - stress) / 20f);
                int penalty = (int)(steps * Scores [12]) + (int)(steps * 8f * Scores [6]);
                if (stress < 40f)
                    this.AddLabelEntry (false, penalty, true, (int)steps, resources.GameWorld.Translate (StringTable.aiZ ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiX ()), (ushort)5);
                else
                {
                    if (stress < 61f)
                        this.AddLabelEntry (false, penalty, true, (int)steps, resources.GameWorld.Translate (StringTable.aiZ ()), (ushort)5);
                    else
                        this.AddLabelEntry (false, penalty, false, (int)steps, resources.GameWorld.Translate (StringTable.aiZ ()), (ushort)5);
                }

            }
            if (cleanliness < 70f)
            {
                float deficit = 100f - cleanliness;
                // Cleanliness uses only its own weight, with no Scores[6] term. For cleanliness
                // 60, the penalty is (int)(40 × Scores[13]).
                int penalty = (int)(deficit * Scores [13]);
                if (cleanliness < 30f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiz ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aJA ()), (ushort)6);
                else
                {
                    if (cleanliness < 50f)
                        this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aiz ()), (ushort)6);
                    else
                        this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aiz ()), (ushort)6);
                }

            }
            // Sleep has two separate texts. Below 30 it adds a fixed Scores[14] in the severe
            // band. From 30 up to 80 it adds a penalty scaled by the deficit with a different
            // text, and from 80 upward it adds nothing.
            if (sleep < 30f)
                this.AddLabelEntry (false, Scores [14], true, 1, resources.GameWorld.Translate (StringTable.aJa ()), (ushort)7);
            else
            {
                if (sleep < 80f)
                {
                    // For sleep 50, the penalty is (int)(50 × Scores[15]).
                    int penalty = (int)((100f - sleep) * Scores [15]);
                    this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aJB ()), (ushort)7);
                }

            }
            if (sickness < 90f)
            {
                // The deficit is truncated to a whole number and then cubed, so the penalty rises
                // very quickly. For sickness 70, the deficit is 30 and the penalty is 27000 ×
                // (Scores[16] / 10).
                float deficit = (int)(100f - sickness);
                int penalty = (int)(deficit * deficit * deficit * (Scores [16] / 10));
                if (sickness < 20f)
                    this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aJb ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiX ()), (ushort)8);
                else
                {
                    if (sickness < 60f)
                        this.AddLabelEntry (false, penalty, true, 1, resources.GameWorld.Translate (StringTable.aJb ()), (ushort)8);
                    else
                        this.AddLabelEntry (false, penalty, false, 1, resources.GameWorld.Translate (StringTable.aJb ()), (ushort)8);
                }

            }
            // For bruises, lower counts are worse and the penalty is always the fixed Scores[17].
            // Only the band chooses the third argument and whether the extra text is appended:
            // below 1, below 3, or below 8.
            if (bruises < 8)
            {
                if (bruises < 1)
                    this.AddLabelEntry (false, Scores [17], true, 1, resources.GameWorld.Translate (StringTable.aJC ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiX ()), (ushort)9);
                else
                {
                    if (bruises < 3)
                        this.AddLabelEntry (false, Scores [17], true, 1, resources.GameWorld.Translate (StringTable.aJC ()), (ushort)9);
                    else
                        this.AddLabelEntry (false, Scores [17], false, 1, resources.GameWorld.Translate (StringTable.aJC ()), (ushort)9);
                }

            }
            // Wounds follow the same pattern as bruises, with the fixed Scores[18] and band limits
            // of 4, 10 and 31.
            if (wounds < 31)
            {
                if (wounds < 4)
                    this.AddLabelEntry (false, Scores [18], true, 1, resources.GameWorld.Translate (StringTable.aJc ()) + StringTable.Text51 () + resources.GameWorld.Translate (StringTable.aiX ()), (ushort)10);
                else
                {
                    if (wounds < 10)
                        this.AddLabelEntry (false, Scores [18], true, 1, resources.GameWorld.Translate (StringTable.aJc ()), (ushort)10);
                    else
                        this.AddLabelEntry (false, Scores [18], false, 1, resources.GameWorld.Translate (StringTable.aJc ()), (ushort)10);
                }
            }
            // Adds one more group-0 entry with a zero penalty and zero level, after all condition
            // entries have been added.
            this.AddLabelEntry (true, 0, false, 0, StringTable.Text48 (), (ushort)0);

            ushort lockedCount = 0;
            ushort openCount = 0;
            int total = 0;
            // Both texts start at the Text48 value. That value serves as the "nothing added yet"
            // marker for the separator test below.
            string lockedText = StringTable.Text48 ();
            string openText = StringTable.Text48 ();
            ushort group = 0;
            ushort maxGroup = 0;
            // Finds the highest group number present, so the loop below visits every group from 0
            // up to it.
            for (int i = 0; i < reportEntries.Count (); i++)
            {
                LabelEntry entry = reportEntries [i];
                if (entry.Group > maxGroup)
                    maxGroup = entry.Group;
            }
            // Groups are visited in ascending order, so the resulting texts are ordered by group
            // number rather than by the order in which entries were added.
            while (group <= maxGroup)
            {
                for (int index = 0; index < reportEntries.Count (); index++)
                {
                    LabelEntry entry = reportEntries [index];
                    if (entry.Group == group)
                    {
                        if (entry.IsLocked)
                        {
                            // The Ri separator goes in only once the text has changed from its
                            // starting value, so the first entry has no leading separator.
                            if (lockedText != StringTable.Text48 ())
                                lockedText += StringTable.Ri ();
                            lockedText = lockedText + entry.Level + StringTable.aJD () + entry.Name + StringTable.Mr () + entry.Kind;
                            lockedCount++;
                        }
                        else
                        {
                            if (openText != StringTable.Text48 ())
                                openText += StringTable.Ri ();
                            openText = openText + entry.Level + StringTable.aJD () + entry.Name + StringTable.Mr () + entry.Kind;
                            openCount++;
                        }
                        // Stops at the first entry matching this group. Any later entries with the
                        // same group number are left out of both texts and both counts.
                        break;
                    }
                }

                group++;
            }

            // Since at most one entry is counted per group, the combined count is at most maxGroup
            // + 1.
            total = lockedCount + openCount;

            // The closing verdict depends on which of the two counts are non-zero and on whether
            // the relevant count exceeds 3, and each branch appends different translated texts.
            if (total == 0)
                reportText = reportText + resources.GameWorld.Translate (StringTable.aJd ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJE ()) + StringTable.aJe ();
            else
            {
                if (openCount > 0 && lockedCount == 0)
                {
                    if (openCount > 3)
                        reportText = reportText + resources.GameWorld.Translate (StringTable.aJF ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJf ()) + StringTable.aJe ();
                    else
                        reportText = reportText + resources.GameWorld.Translate (StringTable.aJG ()) + StringTable.aJg ();
                }
                else
                {
                    if (lockedCount > 0 && openCount == 0)
                    {
                        if (lockedCount > 3)
                            reportText = reportText + resources.GameWorld.Translate (StringTable.aJH ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJh ()) + StringTable.aJe ();
                        else
                            reportText = reportText + resources.GameWorld.Translate (StringTable.aJH ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJG ()) + StringTable.aJe ();
                    }
                    else
                    {
                        if (lockedCount > 0 && openCount > 0)
                        {
                            if (lockedCount > 3)
                                reportText = reportText + resources.GameWorld.Translate (StringTable.aJH ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJh ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJf ()) + StringTable.GetString528 ();
                            else
                                reportText = reportText + resources.GameWorld.Translate (StringTable.aJH ()) + StringTable.Text342 () + resources.GameWorld.Translate (StringTable.aJf ()) + StringTable.aJe ();
                        }
                    }
                }
            }
            // The locked list comes first, then the open list, separated by Text342. Either list
            // may still be at its starting value if no entry fell into it.
            reportText = reportText + lockedText + StringTable.Text342 () + openText;
            isReportReady = true;
            // isReportReady is set before BuildSummaryText runs, so that method sees the report as
            // finished.
            BuildSummaryText ();
        }
        public void DrawModel(string modelName, Matrix world, bool unlit)
        {
            // Absolute bone transforms are needed so each mesh is placed relative to the model
            // root before the caller's world matrix is applied.
            Matrix[] boneTransforms = new Matrix[ModelCache [modelName].Bones.Count];
            ModelCache [modelName].CopyAbsoluteBoneTransformsTo (boneTransforms);
            if (unlit)
            {
                foreach (ModelMesh mesh in ModelCache [modelName].Meshes)
                {
                    // The foreach casts every effect to BasicEffect, so a mesh carrying any other
                    // effect type throws an InvalidCastException here.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = false;
                        effect.View = resources.Camera.MaticeView ();
                        effect.Projection = resources.Camera.MaticeProjection ();
                        // The bone transform is multiplied first, then world, so the mesh is posed
                        // within the model before the whole model is moved.
                        effect.World = boneTransforms [mesh.ParentBone.Index] * world;
                    }
                    mesh.Draw ();
                }
            }
            else
            {
                foreach (ModelMesh mesh in ModelCache [modelName].Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = resources.Light.jeMlha;
                        effect.FogColor = resources.Light.mlhaBarva;
                        // Fog always starts at 100 units; its enable flag, colour and end distance
                        // come from the shared light settings.
                        effect.FogStart = 100f;
                        effect.FogEnd = resources.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = resources.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = resources.Light.difuseV1;
                        effect.AmbientLightColor = resources.Light.barvaV1;
                        effect.View = resources.Camera.MaticeView ();
                        effect.Projection = resources.Camera.MaticeProjection ();
                        effect.World = boneTransforms [mesh.ParentBone.Index] * world;
                    }
                    mesh.Draw ();
                }
            }
        }
        public void Update()
        {
            // Sends a command only when one is pending, then resets it to the Text48 marker, so
            // each command reaches the host once.
            if (PendingCommand != StringTable.Text48 ())
            {
                host.SendStatus (PendingCommand);
                PendingCommand = StringTable.Text48 ();
            }
        }
        public void Clear()
        {
            // The index is a ushort and also indexes Textures, so Textures must be at least as
            // long as boneNodes.
            for (ushort i = 0; i < boneNodes.Count (); i++)
            {
                BoneNode node = boneNodes [i];
                // Each node first gets a strip texture rendered from its material and model IDs.
                // That strip is then copied into the node's slot in Textures.
                node.SecondaryTexture = transforms.RenderStripTexture (node.MaterialId, node.ModelId);
                Textures [i] = transforms.CopyTargetToTexture (node.SecondaryTexture, node.MaterialId);
                // The local copy is stored back so the list holds the new SecondaryTexture, which
                // is required when BoneNode is a value type.
                boneNodes [i] = node;
            }
        }
        public void LoadTexture(string key, string path)
        {
            // Loads only on the first request for a key; later calls with the same key ignore
            // their path and keep the cached texture.
            if (!TextureCache.ContainsKey (key))
            {
                // Rewrites part of the path before handing it to the content manager, which loads
                // the asset by that name.
                path = path.Replace (StringTable.Text307 (), StringTable.Text138 ());
                TextureCache.Add (key, Content.Load<Texture2D> (path));
            }
        }
    }
}
