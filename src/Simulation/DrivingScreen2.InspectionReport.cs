/*
 * Builds the inspection report text and holds the content helpers that the driving screen uses for
 * models, textures and sounds. BuildReport checks a set of state fields against thresholds and
 * records each shortfall through ArrangeCarriages. It then walks the resulting carriages by group
 * and writes a header, a summary and the locked and unlocked lists into modelName, finishing with
 * isTextReady and BuildCarriageString. LoadModel, LoadTexture and PlaySound fill keyed caches only
 * on the first request for a key. DrawModel reads modelCache and boneCache, so a model must be
 * loaded under its name before it is drawn.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Simulation2;

namespace Simulation
{
    internal partial class DrivingScreen2 : IGameScreen
    {
        /// <summary>
        /// Rebuilds modelName from scratch on every call and finishes by setting isTextReady and
        /// calling BuildCarriageString. Each check below passes a penalty computed from entries of
        /// lapTimes, a count, a translated text and a group number to ArrangeCarriages.
        /// </summary>
        public void BuildReport()
        {
            // random.Next(0, 8) returns 0 to 7, and all eight values have a case, so modelName is
            // always replaced here before anything is appended.
            switch (random.Next(0, 8))
            {
                case 0: modelName = StringTable.aip(); break;
                case 1: modelName = StringTable.aiQ(); break;
                case 2: modelName = StringTable.aiq(); break;
                case 3: modelName = StringTable.aiR(); break;
                case 4: modelName = StringTable.air(); break;
                case 5: modelName = StringTable.aiS(); break;
                case 6: modelName = StringTable.ais(); break;
                case 7: modelName = StringTable.aiT(); break;
            }
            // Text342 separates the header fields: date and time from the clock, client tag, and
            // vehicle name taken from defaultFolder.
            modelName = modelName + StringTable.Text342() + context.Clock.VratitDatum(StringTable.aIa()) + StringTable.rO() + context.Clock.VratitCas(StringTable.Text315())
                + StringTable.Text342() + inputState.GetClientTag() + StringTable.Text342() + inputState.GetVehicleName(defaultFolder) + StringTable.Text342();

            // Any day count other than 22 is reported, under group 0, the same group number that
            // the closing ArrangeCarriages call uses.
            if (dayCounter != 22)
            {
                // For example, dayCounter 18 gives missing 4 and extra 12, so penalty =
                // 4·lapTimes[7] + 12·lapTimes[6]. lapTimes[7] is also printed inside the message.
                int missing = 22 - dayCounter; int extra = missing * 3;
                int penalty = missing * lapTimes[7] + extra * lapTimes[6];
                // Below 20 days the third argument is true. At 20 or 21 it is false.
                if (dayCounter < 20) { this.ArrangeCarriages(false, penalty, true, missing, context.GameWorld.Translate(StringTable.ait()) + StringTable.aiU() + lapTimes[7] + StringTable.aiu() + context.GameWorld.Translate(StringTable.aiV()), 0); }
                else { this.ArrangeCarriages(false, penalty, false, missing, context.GameWorld.Translate(StringTable.ait()) + StringTable.aiU() + lapTimes[7] + StringTable.aiu() + context.GameWorld.Translate(StringTable.aiV()), 0); }
            }
            if (coolantLevel < 76)
            {
                // For example, coolantLevel 60 gives deficit 40, so penalty =
                // (int)(0.4·lapTimes[8]) + (int)(40·lapTimes[6]). Each part is truncated
                // separately.
                float deficit = 100f - coolantLevel; int penalty = (int)(deficit / 100f * lapTimes[8]) + (int)(deficit * lapTimes[6]);
                // The checks below use three tiers. The worst tier appends a second translated
                // text after Text51 and passes true. The middle tier passes true with the short
                // text. The mildest tier passes false.
                if (coolantLevel < 15) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiv()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiW()), (ushort)1); }
                else if (coolantLevel < 50) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiv()), (ushort)1); }
                else { this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aiv()), (ushort)1); }
            }
            if (brakeForce < 70)
            {
                // The divisor is 50 here rather than 100, so brakeForce 40 gives deficit 60 and
                // penalty = (int)(1.2·lapTimes[9]) + (int)(60·lapTimes[6]).
                float deficit = 100f - brakeForce; int penalty = (int)(deficit / 50f * lapTimes[9]) + (int)(deficit * lapTimes[6]);
                if (brakeForce < 15) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiw()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiX()), (ushort)2); }
                else if (brakeForce < 50) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiw()), (ushort)2); }
                else { this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aiw()), (ushort)2); }
            }
            if (airPressure < 80)
            {
                // With a divisor of 20, airPressure 70 gives deficit 30 and
                // (int)(1.5·lapTimes[10]) + (int)(30·lapTimes[6]).
                float deficit = 100f - airPressure; int penalty = (int)(deficit / 20f * lapTimes[10]) + (int)(deficit * lapTimes[6]);
                if (airPressure < 15) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aix()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiX()), (ushort)3); }
                else if (airPressure < 50) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aix()), (ushort)3); }
                else { this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aix()), (ushort)3); }
            }
            if (fuelLevel2 < 85)
            {
                // fuelLevel2 is weighted three times on lapTimes[6]. For example, 40 gives deficit
                // 60 and (int)(60·lapTimes[11]) + (int)(180·lapTimes[6]).
                float deficit = 100f - fuelLevel2; int penalty = (int)(deficit * lapTimes[11]) + (int)(deficit * 3f * lapTimes[6]);
                if (fuelLevel2 < 15) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiY()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiy()), (ushort)4); }
                else if (fuelLevel2 < 45) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiY()), (ushort)4); }
                else { this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aiY()), (ushort)4); }
            }
            if (moodLevel < 80)
            {
                // steps counts whole 20-point drops below 100. moodLevel 65 gives 35/20 = 1.75,
                // truncated to 1, and moodLevel 30 gives 3. Because moodLevel is below 80, steps
                // is at least 1, and it is also passed as the count.
                float steps = (int)((100f - moodLevel) / 20f); int penalty = (int)(steps * lapTimes[12]) + (int)(steps * 8f * lapTimes[6]);
                if (moodLevel < 40) { this.ArrangeCarriages(false, penalty, true, (int)steps, context.GameWorld.Translate(StringTable.aiZ()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiX()), (ushort)5); }
                else if (moodLevel < 61) { this.ArrangeCarriages(false, penalty, true, (int)steps, context.GameWorld.Translate(StringTable.aiZ()), (ushort)5); }
                else { this.ArrangeCarriages(false, penalty, false, (int)steps, context.GameWorld.Translate(StringTable.aiZ()), (ushort)5); }
            }
            if (cameraDistance < 70)
            {
                // Only lapTimes[13] is used here. cameraDistance 40 gives penalty
                // (int)(60·lapTimes[13]).
                float deficit = 100f - cameraDistance; int penalty = (int)(deficit * lapTimes[13]);
                if (cameraDistance < 30) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiz()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aJA()), (ushort)6); }
                else if (cameraDistance < 50) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aiz()), (ushort)6); }
                else { this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aiz()), (ushort)6); }
            }

            // Below 30 a flat lapTimes[14] is charged with flag true. From 30 up to below 80 the
            // penalty scales with (100 − boilerHeat)·lapTimes[15], with a different text and flag
            // false. At 80 or more nothing is recorded.
            if (boilerHeat < 30) { this.ArrangeCarriages(false, lapTimes[14], true, 1, context.GameWorld.Translate(StringTable.aJa()), (ushort)7); }
            else if (boilerHeat < 80) { int penalty = (int)((100f - boilerHeat) * lapTimes[15]); this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aJB()), (ushort)7); }

            if (boilerPressure < 90)
            {
                // The deficit is truncated to a whole number and then cubed. lapTimes elements are
                // integral, since they are assigned to int without a cast, so lapTimes[16]/10 is
                // integer division. For example, pressure 70 gives 30³ = 27000 times
                // (lapTimes[16]/10).
                float deficit = (int)(100f - boilerPressure); int penalty = (int)(deficit * deficit * deficit * (lapTimes[16] / 10));
                if (boilerPressure < 20) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aJb()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiX()), (ushort)8); }
                else if (boilerPressure < 60) { this.ArrangeCarriages(false, penalty, true, 1, context.GameWorld.Translate(StringTable.aJb()), (ushort)8); }
                else { this.ArrangeCarriages(false, penalty, false, 1, context.GameWorld.Translate(StringTable.aJb()), (ushort)8); }
            }
            // Fewer than 8 hits costs a flat lapTimes[17]. Only the tier, chosen at below 1 or
            // below 3, changes the flag and text.
            if (hitCount < 8)
            {
                if (hitCount < 1) { this.ArrangeCarriages(false, lapTimes[17], true, 1, context.GameWorld.Translate(StringTable.aJC()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiX()), (ushort)9); }
                else if (hitCount < 3) { this.ArrangeCarriages(false, lapTimes[17], true, 1, context.GameWorld.Translate(StringTable.aJC()), (ushort)9); }
                else { this.ArrangeCarriages(false, lapTimes[17], false, 1, context.GameWorld.Translate(StringTable.aJC()), (ushort)9); }
            }
            // The same flat scheme applies with lapTimes[18], using tiers at below 4 and below 10
            // and a cut-off at 31.
            if (frameCounter < 31)
            {
                if (frameCounter < 4) { this.ArrangeCarriages(false, lapTimes[18], true, 1, context.GameWorld.Translate(StringTable.aJc()) + StringTable.Text51() + context.GameWorld.Translate(StringTable.aiX()), (ushort)10); }
                else if (frameCounter < 10) { this.ArrangeCarriages(false, lapTimes[18], true, 1, context.GameWorld.Translate(StringTable.aJc()), (ushort)10); }
                else { this.ArrangeCarriages(false, lapTimes[18], false, 1, context.GameWorld.Translate(StringTable.aJc()), (ushort)10); }
            }
            // This call passes true as the first argument, unlike every check above, and comes
            // last before the carriages are read back.
            this.ArrangeCarriages(true, 0, false, 0, StringTable.Text48(), (ushort)0);
            ushort lockedCount; ushort unlockedCount; int totalCount; string lockedText, unlockedText; ushort group; ushort maxGroup;
            // lockedText and unlockedText start as Text48, which the loop below treats as the
            // "nothing added yet" marker before inserting the Ri separator.
            lockedCount = 0; unlockedCount = 0; totalCount = 0; lockedText = StringTable.Text48(); unlockedText = StringTable.Text48(); group = 0; maxGroup = 0;

            // Finds the highest group number so the next loop knows how far to count.
            for (int i = 0; i < carriages.Count(); i++)
            {
                MeshTag tag = carriages[i];
                if (tag.Group > maxGroup) { maxGroup = tag.Group; }
            }
            // Visits every group value from 0 to maxGroup in order, so the lists come out sorted
            // by group rather than by position in carriages.
            while (group <= maxGroup)
            {
                for (int j = 0; j < carriages.Count(); j++)
                {
                    MeshTag tag = carriages[j];
                    if (tag.Group == group)
                    {
                        if (tag.IsLocked)
                        {
                            if (lockedText != StringTable.Text48()) { lockedText = lockedText + StringTable.Ri(); }
                            lockedText = lockedText + tag.Level + StringTable.aJD() + tag.Name + StringTable.Mr() + tag.Kind;
                            lockedCount = (ushort)(lockedCount + 1);
                        }
                        else
                        {
                            if (unlockedText != StringTable.Text48()) { unlockedText = unlockedText + StringTable.Ri(); }
                            unlockedText = unlockedText + tag.Level + StringTable.aJD() + tag.Name + StringTable.Mr() + tag.Kind;
                            unlockedCount = (ushort)(unlockedCount + 1);
                        }
                        // Only the first carriage found for each group is listed. Later carriages
                        // with the same group are skipped, and groups with no carriage add
                        // nothing.
                        break;
                    }
                }
                group = (ushort)(group + 1);
            }
            totalCount = (ushort)(lockedCount + unlockedCount);
            // No listed carriage at all gets its own message. Otherwise the branch depends on
            // which of the two counts are non-zero and whether the relevant one exceeds 3.
            if (totalCount == 0) { modelName = modelName + context.GameWorld.Translate(StringTable.aJd()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJE()) + StringTable.aJe(); }
            else
            {
                if (unlockedCount > 0 && lockedCount == 0)
                {
                    if (unlockedCount > 3) { modelName = modelName + context.GameWorld.Translate(StringTable.aJF()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJf()) + StringTable.aJe(); }
                    else { modelName = modelName + context.GameWorld.Translate(StringTable.aJG()) + StringTable.aJg(); }
                }
                else if (lockedCount > 0 && unlockedCount == 0)
                {
                    if (lockedCount > 3) { modelName = modelName + context.GameWorld.Translate(StringTable.aJH()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJh()) + StringTable.aJe(); }
                    else { modelName = modelName + context.GameWorld.Translate(StringTable.aJH()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJG()) + StringTable.aJe(); }
                }
                else if (lockedCount > 0 && unlockedCount > 0)
                {
                    // With both kinds present, only lockedCount decides the wording. For example,
                    // 5 locked and 1 unlocked takes this longer form, and 2 locked with 9 unlocked
                    // takes the shorter one.
                    if (lockedCount > 3) { modelName = modelName + context.GameWorld.Translate(StringTable.aJH()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJh()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJf()) + StringTable.GetString528(); }
                    else { modelName = modelName + context.GameWorld.Translate(StringTable.aJH()) + StringTable.Text342() + context.GameWorld.Translate(StringTable.aJf()) + StringTable.aJe(); }
                }
            }
            // The locked list always precedes the unlocked list. A list that had no entries stays
            // as the Text48 marker.
            modelName = modelName + lockedText + StringTable.Text342() + unlockedText;
            isTextReady = true; BuildCarriageString();
        }

        public void Update()
        {
            // Forwards a queued status once through inputState.SendStatus and then resets it to
            // the marker, so each queued value is sent a single time.
            if (pendingSound != StringTable.Text48()) { inputState.SendStatus(pendingSound); pendingSound = StringTable.Text48(); }
        }

        /// <summary>
        /// Meshes named highlightMeshName go to meshRenderer with modelScale2. All other meshes are
        /// lit and drawn here. name must already be in modelCache and boneCache.
        /// </summary>
        public void DrawModel(Matrix world, string name)
        {
            foreach (ModelMesh mesh in modelCache[name].Meshes)
            {
                if (mesh.Name == highlightMeshName) { meshRenderer.DrawMesh(mesh, boneCache[name][mesh.ParentBone.Index] * world, modelScale2, 1f); }
                else
                {
                    // The foreach casts every effect to BasicEffect, so meshes drawn on this path
                    // must only carry BasicEffect instances.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.FogEnabled = context.Light.jeMlha; effect.FogColor = context.Light.mlhaBarva;
                        // Fog always starts at 100, and only its end distance comes from
                        // context.Light.
                        effect.FogStart = 100f; effect.FogEnd = context.Light.mlhaKonec;
                        effect.LightingEnabled = true;
                        effect.DirectionalLight0.Enabled = true;
                        effect.DirectionalLight0.Direction = context.Light.smer;
                        effect.DirectionalLight0.DiffuseColor = context.Light.difuseV1;
                        effect.AmbientLightColor = context.Light.barvaV1;
                        effect.View = context.Camera.MaticeView();
                        effect.Projection = context.Camera.MaticeProjection();
                        // The absolute bone transform is applied before world, so each mesh keeps
                        // its placement inside the model.
                        effect.World = boneCache[name][mesh.ParentBone.Index] * world;
                    }
                    mesh.Draw();
                }
            }
        }

        public void LoadModel(string key, string path)
        {
            // Repeat calls with a known key do nothing, even if path differs.
            if (!modelCache.ContainsKey(key))
            {
                // Text307 is replaced with Text138, the same string PlaySound puts between folder
                // and file name.
                path = path.Replace(StringTable.Text307(), StringTable.Text138());
                modelCache.Add(key, contentManager.Load<Model>(path));
                boneCache.Add(key, new Matrix[modelCache[key].Bones.Count]);
                // Absolute bone transforms are computed once here, and DrawModel reuses this array
                // on every frame.
                modelCache[key].CopyAbsoluteBoneTransformsTo(boneCache[key]);
            }
        }

        /// <summary>
        /// Maps a sound key to a cache name and then creates, but does not start, a
        /// SoundEffectInstance for that name.
        /// </summary>
        public void PlaySound(string name, string fileName, string folder = "", float volume = 1.0f, float pitch = 0.0f, bool isLooped = false, bool fromRoot = false)
        {
            // When folder equals the Text48 marker, defaultFolder is used instead.
            if (folder == StringTable.Text48()) { folder = defaultFolder; }
            string key = name;
            // Several keys override the caller's volume with defaultVolume or force looping. Three
            // keys also set endingSoundPlayed, alternateEndingPlayed or isLoaded, even when the
            // sound is already cached. Unmatched keys keep name as given.
            if (key == StringTable.aIG()) { name = StringTable.aIT(); volume = defaultVolume; }
            else if (key == StringTable.aIg()) { name = StringTable.aIt(); volume = defaultVolume; }
            else if (key == StringTable.aIH()) { name = StringTable.aIU(); volume = defaultVolume; isLooped = true; }
            else if (key == StringTable.aIh()) { name = StringTable.aIu(); volume = defaultVolume; }
            else if (key == StringTable.aII()) { name = StringTable.aIV(); volume = defaultVolume; }
            else if (key == StringTable.aIi()) { name = StringTable.aIv(); volume = defaultVolume; isLooped = true; }
            else if (key == StringTable.aIJ()) { name = StringTable.aIW(); }
            else if (key == StringTable.UK()) { name = StringTable.aHM(); }
            else if (key == StringTable.aIj()) { name = StringTable.aIw(); volume = defaultVolume; isLooped = true; }
            else if (key == StringTable.aji()) { name = StringTable.aJT(); volume = defaultVolume; isLooped = true; endingSoundPlayed = true; }
            else if (key == StringTable.ajJ()) { name = StringTable.aJU(); volume = defaultVolume; isLooped = true; alternateEndingPlayed = true; }
            else if (key == StringTable.aIK()) { name = StringTable.aIX(); }
            else if (key == StringTable.aIk()) { name = StringTable.aIx(); }
            else if (key == StringTable.aIL()) { name = StringTable.aIY(); }
            else if (key == StringTable.aIl()) { name = StringTable.agK(); }
            else if (key == StringTable.aIM()) { name = StringTable.agL(); }
            else if (key == StringTable.aIm()) { name = StringTable.agM(); }
            else if (key == StringTable.aIN()) { name = StringTable.aIy(); }
            else if (key == StringTable.aIn()) { name = StringTable.aIZ(); }
            else if (key == StringTable.aIO()) { name = StringTable.ahS(); }
            else if (key == StringTable.aIo()) { name = StringTable.aIz(); }
            else if (key == StringTable.aIP()) { name = StringTable.aiA(); }
            else if (key == StringTable.UO()) { name = StringTable.aia(); }
            else if (key == StringTable.aIp()) { name = StringTable.agO(); }
            else if (key == StringTable.aIQ()) { name = StringTable.ago(); }
            else if (key == StringTable.aIq()) { name = StringTable.agd(); }
            else if (key == StringTable.aJr()) { name = StringTable.age(); }
            else if (key == StringTable.aIR()) { name = StringTable.agb(); }
            else if (key == StringTable.aIr()) { name = StringTable.agc(); }
            else if (key == StringTable.aHI()) { name = StringTable.ahA(); }
            else if (key == StringTable.aHJ()) { name = StringTable.aha(); }
            else if (key == StringTable.aHK()) { name = StringTable.ahB(); }
            else if (key == StringTable.aHL()) { name = StringTable.ahb(); }
            else if (key == StringTable.aHG()) { name = StringTable.ahr(); }
            else if (key == StringTable.aHH()) { name = StringTable.aIB(); }
            else if (key == StringTable.aHD()) { name = StringTable.aHM(); }
            else if (key == StringTable.aHC()) { name = StringTable.aIA(); }
            else if (key == StringTable.aHE()) { name = StringTable.aIC(); }
            else if (key == StringTable.aIS()) { name = StringTable.aiB(); }
            else if (key == StringTable.aHF()) { name = StringTable.ahC(); }
            else if (key == StringTable.ajj()) { name = StringTable.ajI(); }
            else if (key == StringTable.ajK()) { name = StringTable.aJw(); }
            else if (key == StringTable.ajk()) { name = StringTable.aJx(); }
            else if (key == StringTable.ajL()) { name = StringTable.Text179(); }
            else if (key == StringTable.ajl()) { name = StringTable.aJZ(); isLooped = true; }
            else if (key == StringTable.ajM()) { name = StringTable.ajA(); isLoaded = true; }
            else if (key == StringTable.aIs()) { name = StringTable.agU(); }

            // The cache is keyed by the mapped name. If that name is already present, nothing is
            // opened, and the volume, pitch and loop values of this call are not applied.
            if (!soundInstances2.ContainsKey(name))
            {
                // fromRoot builds the path as aib plus fileName. Otherwise the path is Uf, the
                // folder, Text138 and fileName.
                if (fromRoot) { soundStream = TitleContainer.OpenStream(StringTable.aib() + fileName); }
                else { soundStream = TitleContainer.OpenStream(StringTable.Uf() + folder + StringTable.Text138() + fileName); }
                // soundStream and engineSound are fields that are overwritten on each load. Only
                // the created instance is kept, in soundInstances2.
                engineSound = SoundEffect.FromStream(soundStream);
                soundInstances2.Add(name, engineSound.CreateInstance());
                soundInstances2[name].Volume = volume;
                soundInstances2[name].Pitch = pitch;
                soundInstances2[name].IsLooped = isLooped;
            }
        }

        public void LoadTexture(string key, string path)
        {
            // Like LoadModel, the first path loaded for a key wins, after the same Text307
            // replacement.
            if (!textureCache.ContainsKey(key))
            {
                path = path.Replace(StringTable.Text307(), StringTable.Text138());
                textureCache.Add(key, contentManager.Load<Texture2D>(path));
            }
        }

        /// <summary>
        /// Re-renders each binding's strip texture and stores a copied texture at the same index in
        /// carTextures, which therefore needs at least as many slots as boneBindings.
        /// </summary>
        public void Clear()
        {
            for (ushort i = 0; i < boneBindings.Count(); i++)
            {
                PlacedModel placed = boneBindings[(int)i];
                // The entry is read into a local, updated and written back to boneBindings[i]. If
                // PlacedModel is a value type, this write-back is what keeps the new
                // SecondaryTexture.
                placed.SecondaryTexture = sceneLoader.RenderStripTexture(placed.MaterialId, placed.ModelId); carTextures[(int)i] = sceneLoader.CopyTargetToTexture(placed.SecondaryTexture, placed.MaterialId); boneBindings[(int)i] = placed;
            }
        }
    }
}
