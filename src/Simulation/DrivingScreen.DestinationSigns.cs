using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.IO;
using System.Linq;
using Resources;
using Scenery;
using Simulation2;
using JalnoNex;

namespace Simulation
{
    internal partial class DrivingScreen : IGameScreen
    {
        public void UpdateTrafficStates(bool checkStop)
        {
            float distanceFactor = 0;
            if (checkStop)
                if (ActorList.Count() > 0)
                {
                    distanceToStop = Vector3.Distance(position, gameScreen.GetStationPosition(ActorList[currentStopIndex].Count, 0, false));
                    distanceFactor = distanceToStop - 100;
                }
            for (int i = 0; i < ProjectileList.Count; i++)
            {
                if (ProjectileList[i].IsAnimating())
                    hud.layerCodes[i] = 2;
                else
                {
                    if (ProjectileList[i].Latched && checkStop && (Rng.Next(0, (int)Math.Truncate(distanceFactor / 400)) == 1 || distanceToStop < 3000))
                    {
                        if (SoundCache.ContainsKey(StringTable.WarningSoundName()) && !isVisible)
                            SoundCache[StringTable.WarningSoundName()].Play();
                        isVisible = true;
                        hud.layerCodes[i] = 3;
                    }
                    else
                        if (hud.layerCodes[i] != 3)
                        hud.layerCodes[i] = 1;
                }
            }
        }

        public void Stop2()
        {
            for (ushort i = 0; i < modelInstances.Count(); i++)
            {
                if (modelInstances[i].IsLoaded) modelInstances[i].ApplyLighting(true, resources.Light);
            }
        }

        public float GetElapsed()
        {
            return absSpeed;
        }

        public void Initialize()
        {
            string command = cabinScreen.statusMessage;
            cabinScreen.statusMessage = StringTable.Text48();
            if (command != StringTable.Text48())
            {
                string[] args = command.Split('/');
                if (args[0] == StringTable.Text404())
                {
                    resources.IsDirty = true;
                    customTexts = false;
                    lineName = args[1];
                    lineVariant = args[2];
                    routeInfo = host.ResolveRoute(lineName, lineVariant);
                    lastPaidLine = StringTable.Text48();
                    lastPaidRoute = StringTable.Text48();
                    hasRoute = false;
                    hasSchedule = false;
                    ClearSchedule();
                    this.FormatText(lineName, false, lineVariant);
                    Refresh();
                    gameScreen.LoadPathData(lineName, lineVariant);

                    resources.IsDirty = false;
                    cabinScreen.showDialog = false;

                    delayMinutes = 0;
                    hasLoaded = false;
                    stopReached = false;
                    stopAnnounced = false;
                    departureReady = false;
                }
                else if (args[0] == StringTable.Text94() && !engineRunning)
                {
                    cabinScreen.StartSession(false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
                }
                else if (args[0] == StringTable.GetString529())
                {
                    ushort stopIndex = Convert.ToUInt16(args[1]);
                    if (stopIndex != currentStopIndex)
                    {
                        if (stopIndex > currentStopIndex)
                        {
                            delayMinutes = (ushort)((stopIndex - currentStopIndex) * 4);
                            if (delayMinutes > maxDelay) delayMinutes = maxDelay;
                            hud.PlayNotice(2, 10, String.Format(resources.GameWorld.Translate(StringTable.DelayMessageKey()), delayMinutes));
                        }
                        currentStopIndex = stopIndex;
                        ResolveApproach(true);
                        for (int i = 0; i < ActorList.Count; i++)
                        {
                            CueState stop = ActorList[i];
                            if (i == currentStopIndex)
                            {
                                Level = stop.Count;
                                stop.IsActive = true;
                            }
                            else if (i != currentStopIndex && stop.IsActive)
                                stop.IsActive = false;

                            ActorList[i] = stop;
                        }
                        cabinScreen.ResetSelection();
                        isPlaying = gameScreen.IsZoneActive(Level);
                        stopHeading = gameScreen.GetZoneGroup(Level);
                        stopTimer = 0;
                        Refresh();

                        vehicleSounds.SetTarget(currentStopIndex, true);
                    }
                }
                else if (args[0] != StringTable.GetString530() && args[0] == StringTable.GetString531())
                {
                    string text = StringTable.Text48();
                    customTexts = true;
                    textureCount = 0;
                    textureIndex = 0;
                    for (ushort i = 1; i < 5; i++)
                    {
                        if (args[i] != StringTable.Text48())
                            text = File.ReadAllText(args[i]).Split('_')[3];
                        else
                            text = StringTable.Text48();

                        for (ushort j = 0; j < boneNodes.Count; j++)
                        {
                            BoneNode node = boneNodes[j];
                            if (node.MaterialId <= 32 && i == 4)
                            {
                                node.Label = transforms.FormatWithPadding(text, node.MaterialId, node.MeshId);
                                node.Priority = 0;
                                boneNodes[j] = node;
                            }
                            else if (node.MaterialId <= 90 && i == 3)
                            {
                                node.Label = transforms.FormatWithPadding(text, node.MaterialId, node.MeshId);
                                node.Priority = 0;
                                boneNodes[j] = node;
                            }
                            else if (node.MaterialId <= 120 && i == 2)
                            {
                                node.Label = transforms.FormatWithPadding(text, node.MaterialId, node.MeshId);
                                node.Priority = 0;
                                boneNodes[j] = node;
                            }
                            else if (node.MaterialId > 120 && i == 1)
                            {
                                node.Label = transforms.FormatWithPadding(text, node.MaterialId, node.MeshId);
                                node.Priority = 0;
                                boneNodes[j] = node;
                            }
                        }
                    }
                }
            }
        }

        private void DrawVehicleModel(Model model, Matrix world)
        {
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.View = resources.Camera.MaticeView();
                    effect.Projection = resources.Camera.MaticeProjection();
                    effect.World = boneTransforms[mesh.ParentBone.Index] * world;
                }
                mesh.Draw();
            }
        }

        public void Pause2()
        {
            cabinScreen.Draw();
        }

        public void PushHudState()
        {
            bool lowReading = false;
            hud.stage = ignitionStage;
            hud.brakeValue = brakeInput;
            hud.powerValue = throttleInput;
            hud.needleActive = engineRunning;
            hud.rpm = rpm;
            if (engineRunning) sceneData.TargetY = rpm;

            hud.displayedCount = passengerCount;
            hud.gear = (short)gear;
            hud.speedLabel = Convert.ToString(Math.Truncate(absSpeed / 11.1749F));
            hud.currentSpeed = absSpeed / 11.1749F;
            hud.gearSelector = (short)direction;
            if (isElectric)
            {
                hud.speed = scrollY;
                if (scrollY < 30) lowReading = true;
            }
            else
            {
                hud.speed = scrollX;
                if (scrollX < 35) lowReading = true;
            }
            hud.ApplySeatFlags(GetVehicleActiveFlags(), inputHandler.GetPartState(SlotKind.Slot6), inputHandler.GetPartState(SlotKind.Slot5), brakeTestActive, isVisible, handbrakeOn, stopBrakeOn, kneelRoll != 0f, inputHandler.GetState(false), inputHandler.GetPartState(SlotKind.Slot4), lowReading, false, heaterOn && !heaterHolding, emergencyBrake, false, false, doorsOpen);

            hud.SetRunning(resources.Light.jeTma);
        }

        public int GetIndex(bool useCurrent = false)
        {
            if (useCurrent) return (int)currentSlot;
            else return (int)axleOffsets[1];
        }

        public string GetLabel()
        {
            return StringTable.Text48();
        }

        public string GetName()
        {
            string name = scrollX.ToString() + StringTable.LogSeparator() + lapCount + StringTable.LogSeparator() + zoom + StringTable.LogSeparator() + (int)position.X + StringTable.LogSeparator() + (int)position.Z + StringTable.LogSeparator() + (int)rotation.Y + StringTable.LogSeparator() + host.GetClientTag() + StringTable.LogSeparator() + scrollY;
            return name;
        }

        public bool[] GetVehicleActiveFlags()
        {
            bool[] flags = new bool[ProjectileList.Count];
            for (int i = 0; i < ProjectileList.Count; i++)
            {
                if (ProjectileList[i].IsAnimating() || ProjectileList[i].IsOpen())
                    flags[i] = true;
                else
                    flags[i] = false;
            }
            return flags;
        }

        public string GetDescription()
        {
            return lineName + StringTable.Text249() + lineVariant + StringTable.PathSeparator() + basePath + StringTable.PathSeparator() + routeCode + StringTable.PathSeparator() + passengerCount + StringTable.PathSeparator() + Level;
        }

        public void Unload()
        {
            if (resources.Camera.pocetSnimkuGenerovaniZrcatka > 0)
            {
                for (int i = 0; i < sceneData.Sliders.Count; i++)
                {
                    if (i == 0)
                        sceneData.Sliders[i].Center = (Matrix.CreateTranslation(mirrorCenterLeft) * Transforms[0]).Translation;
                    else if (i == 1)
                        sceneData.Sliders[i].Center = (Matrix.CreateTranslation(mirrorCenterRight) * Transforms[0]).Translation;
                    else
                        sceneData.Sliders[i].Center = (Matrix.CreateTranslation(mirrorCenterRight) * Transforms[0]).Translation;

                    resources.Camera.NastavitPoziciKamery(sceneData.Sliders[i].Center, i + 1);
                    sceneData.Sliders[i].Offset = sceneData.GetSliderOffset(sceneData.Sliders[i].Center, sceneData.Sliders[i].Group, sceneData.Sliders[i].Scale, rotation.Y, sceneData.Sliders[i].Rotation);
                    resources.Camera.NastavitCilKamery(sceneData.Sliders[i].Offset, i + 1);
                }
            }

            resources.Camera.rotaceVozidla = rotation;
            resources.Camera.poziceVozidla = position;
            resources.Camera.rychlostVozidlaAbs = absSpeed;
            resources.Camera.rotaceVolantu = steering;
            if (resources.Camera.pohledLeveZrcatko)
                resources.Camera.poziceLeveZrcatko = (Matrix.CreateTranslation(mirrorCenterLeft) * Transforms[0]).Translation;
            else if (resources.Camera.pohledPraveZrcatko)
                resources.Camera.pozicePraveZrcatko = (Matrix.CreateTranslation(mirrorCenterRight) * Transforms[0]).Translation;

            if (resources.Camera.typ == JalnoNex.Kamera.CameraType.Kabina)
                resources.Camera.poziceRidice = (Matrix.CreateTranslation(driverOffset) * Transforms[0]).Translation;
        }

        public void Resume()
        {
            WorldMatrix = GeometryUtil.RotationXDegrees(rotation.X);
            ViewMatrix = GeometryUtil.RotationYDegrees(rotation.Y);
            ProjectionMatrix = GeometryUtil.RotationZDegrees(kneelRoll - rotation.Z - lean);
            Transforms[0] = Matrix.CreateTranslation(-Velocity) * ProjectionMatrix * WorldMatrix * ViewMatrix * Matrix.CreateTranslation(new Vector3(CameraTarget.X, CameraTarget.Y + Velocity.Y + liftOffset.Y, CameraTarget.Z));
        }

        public void UpdateSteeringRotation()
        {
            PreviousMatrix = Matrix.CreateRotationY(MathHelper.ToRadians(11.25f * steering));
        }

        public float SmoothValue(float input, float current, float rate, float step, float gain, int limit)
        {
            int range = limit - stepOffset;
            input += (gain * rpm) / range;
            if (input > 1) input = 1;
            else if (input < -1) input = -1;
            if (input >= current) current += step * rate;
            else if (input < current) current -= step * rate;
            current = MathHelper.Clamp(current, -1, 1);
            return current;
        }

        public void SetSpeed(float elapsed)
        {
            for (int i = 0; i < ProjectileList.Count; i++)
                if (ignitionStage > 0 || (ignitionStage == 0 && ProjectileList[i].StartMode == 1))
                {
                    if (ProjectileList[i].WasActive && !ProjectileList[i].IsOpen())
                    {
                        SoundCache[ProjectileList[i].MainLabel].Stop();
                        SoundCache[ProjectileList[i].SecondaryLabel].Play();
                    }
                    else if (!ProjectileList[i].WasActive && ProjectileList[i].IsOpen())
                    {
                        SoundCache[ProjectileList[i].SecondaryLabel].Stop();
                        SoundCache[ProjectileList[i].MainLabel].Play();
                    }
                    ProjectileList[i].Animate(elapsed);
                }
        }

        public bool CanAccept(ushort node)
        {
            if (node == zoneIndex && absSpeed < 250) return true;
            else return false;
        }

        public string FormatText(string lineId, bool randomizeStart, string variant = "A")
        {
            textureCount = 0;
            textureIndex = 0;
            string result = StringTable.Text48();
            if (lineId == StringTable.Text404())
            {
                if (variant == StringTable.ServiceVariant1())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader1());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText1()), resources.GameWorld.Translate(StringTable.ServiceText1()), StringTable.ServiceNumber1(), true, StringTable.Text48(), StringTable.Text183(), StringTable.Text48(), StringTable.Text48());
                    host.SendStatus(StringTable.ServiceLog1() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.ServiceVariant2())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader2());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText2()), resources.GameWorld.Translate(StringTable.ServiceText2()), StringTable.ServiceNumber2(), true, StringTable.Text48(), StringTable.Text181(), StringTable.Text48(), StringTable.Text183());
                    host.SendStatus(StringTable.ServiceLog2() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.ServiceVariant3())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader3());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText3()), resources.GameWorld.Translate(StringTable.ServiceText3()), StringTable.ServiceNumber3(), true, StringTable.Text48(), StringTable.Text181(), StringTable.Text48(), StringTable.SecondaryStyle());
                    host.SendStatus(StringTable.ServiceLog3() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.GetString466())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader4());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText4()), resources.GameWorld.Translate(StringTable.ServiceText4Alt()), StringTable.ServiceNumber4(), true, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
                    host.SendStatus(StringTable.ServiceLog4() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.ServiceVariant5())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader5());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText5()), resources.GameWorld.Translate(StringTable.ServiceText5()), StringTable.Text48(), true, StringTable.Text48(), StringTable.TertiaryStyle(), StringTable.Text48(), StringTable.TertiaryStyle());
                    host.SendStatus(StringTable.ServiceLog5() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.ServiceVariant6())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader6());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText6()), resources.GameWorld.Translate(StringTable.ServiceText6Alt()), StringTable.Text48(), false, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
                    host.SendStatus(StringTable.ServiceLog6() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.ServiceVariant7())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader7());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText7()), resources.GameWorld.Translate(StringTable.ServiceText7()), StringTable.Text48(), false, StringTable.Text48(), StringTable.SecondaryStyle(), StringTable.Text48(), StringTable.SecondaryStyle());
                    host.SendStatus(StringTable.ServiceLog7() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                else if (variant == StringTable.ServiceVariant8())
                {
                    hud.headerText = resources.GameWorld.Translate(StringTable.ServiceHeader8());
                    this.ApplyDisplayTexts(StringTable.Text48(), resources.GameWorld.Translate(StringTable.ServiceText8()), resources.GameWorld.Translate(StringTable.ServiceText8Alt()), StringTable.Text48(), true, StringTable.Text48(), StringTable.Text48(), StringTable.Text48(), StringTable.SecondaryStyle());
                    host.SendStatus(StringTable.ServiceLog8() + basePath.Replace(StringTable.GetString603(), StringTable.Text48()) + StringTable.LogSuffix() + host.GetClientTag());
                }
                cabinScreen.LoadStopList(hud.headerText + StringTable.HeaderSuffix(), new Vector3(1));
            }
            else
            {
                string terminus = StringTable.Text48();
                string via = StringTable.Text48();
                string extra = StringTable.Text48();
                string shownStops = StringTable.Text48();
                string shownIndices = StringTable.Text48();
                string[] stopTags = new string[] { };
                string[] stops = new string[30];
                string[] stopNames = new string[30];
                Vector3 firstStopPosition = new Vector3(0);
                string lineData = host.GetLineData(lineId, variant);
                string[] detour = new String[5];

                detour[0] = StringTable.GetString443();
                float speedFactor = 1;
                int detourIndex = 0;
                using (StringReader reader = new StringReader(lineData))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split('/');
                        if (parts[0] == StringTable.Text404())
                        {
                            terminus = parts[2].Replace(StringTable.NameToken1(), StringTable.Text342());
                            terminus = terminus.Replace(StringTable.NameToken2(), StringTable.Text138());
                            via = parts[4];
                            if (parts.Count() == 6) extra = parts[5];
                        }
                        if (parts[0] == StringTable.Text341())
                        {
                            detour = parts[1].Split(':');
                            int chance = Convert.ToInt16(detour[2]);
                            if (Rng.Next(0, chance) != 1) detour[0] = StringTable.GetString443();
                        }
                        if (parts[0] == StringTable.Text94())
                        {
                            stops = parts[1].Split(':');
                            if (detour[0] != StringTable.GetString443())
                            {
                                for (int i = 0; i < stops.Count(); i++)
                                {
                                    if (stops[i] == detour[0]) { detourIndex = i; break; }
                                }
                                detourIndex++;
                                stops = GeometryUtil.InsertStringAt(stops, detour[1], detourIndex);
                            }

                            stops = gameScreen.KeepNamedIds(stops, false);
                            stopNames = gameScreen.JoinNames(stops, false).Split('|');
                            if (stopNames.Count() > 3)
                            {
                                ushort counter = 0;
                                for (ushort i = 0; i < stopNames.Count() - 2; i++)
                                {
                                    if (counter == 3)
                                    {
                                        if (shownStops != StringTable.Text48())
                                        {
                                            shownStops += StringTable.Text342();
                                            shownIndices += StringTable.Text342();
                                        }
                                        shownStops += stopNames[i];
                                        shownIndices += i;
                                        counter = 0;
                                    }
                                    counter++;
                                }
                            }
                        }
                        if (parts[0] == StringTable.GetString530())
                        {
                            DateTime time = resources.Clock.cas;
                            firstStopPosition = gameScreen.GetStationPosition(Convert.ToInt16(stops[0]), 0, false);
                            if (randomizeStart)
                            {
                                if (host.UseFixedTime) time = host.FixedTime;
                                else
                                {
                                    float delay = Vector3.Distance(firstStopPosition, position) / 300;
                                    delay += GeometryUtil.SharedRandom.Next(120, 240);
                                    delay = MathHelper.Clamp(delay, 60, 900);
                                    time = time.AddSeconds(delay);
                                }
                            }
                            else
                                time = cabinScreen.currentTime;
                            time = time.AddSeconds(-time.Second);
                            int period = 2;
                            if (time.Hour < 6 || time.Hour > 19) period = 3;
                            else if ((time.Hour < 17 && time.Hour > 12) || time.Hour < 10 && time.Hour > 5) period = 1;
                            else period = 2;
                            int stopCount = stops.Count();
                            string[] intervals = new string[stopCount];
                            if (detour[0] != StringTable.GetString443())
                            {
                                string[] baseIntervals = parts[period].Split(':');
                                intervals = GeometryUtil.InsertStringAt(baseIntervals, detour[4], detourIndex);
                                intervals[detourIndex - 1] = detour[3];
                            }
                            else
                                intervals = parts[period].Split(':');
                            for (ushort i = 0; i < stops.Count(); i++)
                            {
                                CueState stop = new CueState();
                                if (i == 0) { stop.IsActive = true; Level = Convert.ToInt16(stops[i]); } else stop.IsActive = false;
                                stop.IsLoaded = false;
                                stop.Timestamp = time;
                                stop.Position = gameScreen.GetStationPosition(Convert.ToInt16(stops[i]), 0, false);
                                stop.Label = stopNames[i];
                                stop.Count = Convert.ToInt16(stops[i]);
                                ActorList.Add(stop);
                                if (i < intervals.Count()) time = time.AddMinutes(Convert.ToInt16(intervals[i]));
                            }

                            result = result + StringTable.Text138() + parts[1];
                        }
                        if (parts[0] == StringTable.GetString533())
                        {
                            parts[1] = parts[1].Replace(StringTable.Text342(), StringTable.Text48());
                            maxDelay = Convert.ToUInt16(parts[1]);
                        }
                        else if (parts[0] == StringTable.GetString534())
                        {
                            parts[1] = parts[1].Replace(StringTable.Text342(), StringTable.Text48());
                            speedFactor = Convert.ToInt16(parts[1]);
                            speedFactor = speedFactor / 10;
                        }
                        if (parts[0] == StringTable.StopsKey())
                        {
                            stopTags = parts[1].Split(';');
                        }
                    }
                }
                if (shownIndices != StringTable.Text48())
                {
                    string[] indices = shownIndices.Split('|');
                    Faces = new UInt16[indices.Count()];
                    for (ushort i = 0; i < Faces.Count(); i++) Faces[i] = Convert.ToUInt16(indices[i]);
                }
                pendingDisplayTexts = string.Format(StringTable.DisplayFormat(), lineId, terminus, via, extra, StringTable.Text404(), shownStops, StringTable.Text48(), StringTable.Text48(), StringTable.Text48());
                currentStopIndex = 0;
                this.SpawnVehicles(speedFactor);
                stopHeading = gameScreen.GetZoneGroup(Level);
                object[] entry = new object[14];
                entry[0] = StringTable.LineLogPrefix();
                entry[1] = lineId;
                entry[2] = StringTable.Text249();
                entry[3] = variant;
                entry[4] = StringTable.LogSeparator();
                entry[5] = basePath.Replace(StringTable.GetString603(), StringTable.Text48());
                entry[6] = StringTable.LogSeparator();
                entry[7] = ActorList[0].Timestamp.Hour;
                entry[8] = StringTable.Text405();
                entry[9] = ActorList[0].Timestamp.Minute;
                entry[10] = StringTable.LogSeparator();
                entry[11] = ActorList.Count();
                entry[12] = StringTable.LogSeparator();
                entry[13] = host.GetClientTag();
                host.SendStatus(string.Concat(entry));
                string schedule = StringTable.Text48();
                Vector3[] stopPositions = new Vector3[ActorList.Count];
                string[] stopLabels = new string[ActorList.Count];
                bool[] requestStops = new bool[ActorList.Count];
                for (int i = 0; i < ActorList.Count(); i++)
                {
                    CueState stop = ActorList[i];
                    stopPositions[i] = gameScreen.GetStationPosition(stop.Count, 0, true);
                    stopLabels[i] = gameScreen.GetStationName(stop.Count);
                    requestStops[i] = gameScreen.IsZoneActive(stop.Count);
                    if (schedule != StringTable.Text48()) schedule += StringTable.Text342();
                    schedule = schedule + stop.Label + StringTable.Text138() + stop.Timestamp.ToString(StringTable.TimeFormat()) + StringTable.Text138() + (gameScreen.IsZoneActive(stop.Count) ? StringTable.Text94() : StringTable.Text404());
                }
                cabinScreen.LoadStopList(schedule, gameScreen.GetStationPosition(Level, 0, false));
                vehicleSounds.Initialize(stopPositions, stopLabels, requestStops, stopTags);
            }
            return result;
        }

        public void ClearSchedule()
        {
            ActorList.Clear();
            EffectList.Clear();
            passengerCount = 0;
            boardedCount = 0;
            alightedCount = 0;
            penaltyCount = 0;
            bonusCount = 0;
            statusText = StringTable.Text48();
        }

        public void ApplyDisplayTexts(string lineId, string frontText, string sideText, string number, bool lit, string stopList, string frontStyle = "", string rearStyle = "", string sideStyle = "")
        {
            bool normalsBuilt = false;
            bool diffuseBuilt = false;
            for (ushort i = 0; i < boneNodes.Count; i++)
            {
                BoneNode node = boneNodes[i];
                if (!(displaysLit || node.ModelId < 2) || (node.ModelId <= 1 && !displaysInitialized))
                {
                    pendingDisplayTexts = string.Format(StringTable.DisplayFormat(), lineId, frontText, sideText, number, lit ? StringTable.Text94() : StringTable.Text404(), stopList, frontStyle, rearStyle, sideStyle);
                    return;
                }

                if (node.MaterialId > 120)
                {
                    node.Label = transforms.HyphenateText(lineId, frontText, node.MaterialId, lit, frontStyle, rearStyle);
                    node.Priority = 0;
                }

                else if (node.MaterialId >= 110)
                {
                    if (stopList != StringTable.Text48() && lineId != StringTable.Text404())
                    {
                        if (!diffuseBuilt)
                        {
                            bool fullRefresh = false;
                            if (lineName == StringTable.Text404() || customTexts) fullRefresh = true;
                            string[] parts = stopList.Split('|');
                            textureCount = (UInt16)(parts.Count() + 1);
                            textureIndex = 0;
                            DiffuseTextures = new Texture2D[textureCount];
                            for (ushort j = 0; j < parts.Count(); j++)
                            {
                                DiffuseTextures[j] = transforms.RenderGlyphRow(null, node.IsTinted, node.PrimaryTint, node.SecondaryTint, node.AccentTint, node.ModelId, 0, node.MaterialId, transforms.HyphenateText(lineId, sideText + StringTable.Text342() + parts[j], node.MaterialId, lit, sideStyle, StringTable.Text48()), fullRefresh);
                                DiffuseTextures[j] = transforms.CopyTargetToTexture(DiffuseTextures[j], node.MaterialId);
                            }
                            DiffuseTextures[textureCount - 1] = transforms.RenderGlyphRow(null, node.IsTinted, node.PrimaryTint, node.SecondaryTint, node.AccentTint, node.ModelId, 0, node.MaterialId, transforms.HyphenateText(lineId, sideText + StringTable.Text342(), node.MaterialId, lit, sideStyle, StringTable.Text48()), fullRefresh);
                            DiffuseTextures[textureCount - 1] = transforms.CopyTargetToTexture(DiffuseTextures[textureCount - 1], node.MaterialId);
                            diffuseBuilt = true;
                        }
                    }
                    else
                    {
                        node.Label = transforms.HyphenateText(lineId, sideText, node.MaterialId, lit, sideStyle, StringTable.Text48());
                        node.Priority = 0;
                    }
                }

                else if (node.MaterialId >= 80)
                {
                    if (stopList != StringTable.Text48() && lineId != StringTable.Text404())
                    {
                        if (!normalsBuilt)
                        {
                            string[] parts = stopList.Split('|');
                            textureCount = (UInt16)(parts.Count() + 1);
                            NormalTextures = new Texture2D[textureCount];
                            for (ushort j = 0; j < parts.Count(); j++)
                            {
                                NormalTextures[j] = transforms.RenderGlyphRow(null, node.IsTinted, node.PrimaryTint, node.SecondaryTint, node.AccentTint, node.ModelId, 0, node.MaterialId, transforms.HyphenateText(lineId, sideText + StringTable.Text342() + parts[j], node.MaterialId, lit, sideStyle, StringTable.Text48()), true);
                                NormalTextures[j] = transforms.CopyTargetToTexture(NormalTextures[j], node.MaterialId);
                            }
                            NormalTextures[textureCount - 1] = transforms.RenderGlyphRow(null, node.IsTinted, node.PrimaryTint, node.SecondaryTint, node.AccentTint, node.ModelId, 0, node.MaterialId, transforms.HyphenateText(lineId, sideText + StringTable.Text342(), node.MaterialId, lit, sideStyle, StringTable.Text48()), true);
                            NormalTextures[textureCount - 1] = transforms.CopyTargetToTexture(NormalTextures[textureCount - 1], node.MaterialId);
                            normalsBuilt = true;
                        }
                    }
                    else
                    {
                        node.Label = transforms.HyphenateText(lineId, sideText, node.MaterialId, lit, sideStyle, StringTable.Text48());
                        node.Priority = 0;
                    }
                }
                else
                {
                    node.Label = transforms.HyphenateText(lineId, number, node.MaterialId, lit, StringTable.Text48(), StringTable.Text48());
                    node.Priority = 0;
                }
                boneNodes[i] = node;
            }
        }

        public void AdvanceDisplayTimers(float elapsed, bool immediate = false)
        {
            if (displaysInitialized)
            {
                for (ushort i = 0; i < boneNodes.Count(); i++)
                {
                    BoneNode node = boneNodes[i];
                    if (node.Label != StringTable.Text48())
                    {
                        node.Scale -= 7f * elapsed;
                        if (node.Scale < 0)
                        {
                            if (node.ModelId <= 1)
                            {
                                node.SecondaryTexture = transforms.RenderGlyphRow(node.SecondaryTexture, node.IsTinted, node.PrimaryTint, node.SecondaryTint, node.AccentTint, node.ModelId, node.Priority, node.MaterialId, node.Label, true);
                                node.Label = StringTable.Text48();
                            }
                            else
                            {
                                bool fullRefresh = false;
                                if (lineName == StringTable.Text404() || customTexts) fullRefresh = true;
                                node.Scale = 1;
                                node.SecondaryTexture = transforms.RenderGlyphRow(node.SecondaryTexture, node.IsTinted, node.PrimaryTint, node.SecondaryTint, node.AccentTint, node.ModelId, node.Priority, node.MaterialId, node.Label, fullRefresh);
                                node.Label = StringTable.Text48();
                            }
                            Textures[i] = transforms.CopyTargetToTexture(node.SecondaryTexture, node.MaterialId);
                        }
                        boneNodes[i] = node;
                    }
                }
            }
        }

        public int CountPendingHazards()
        {
            int count = 0;
            for (int i = 0; i < EffectList.Count(); i++)
            {
                SimulationState state = EffectList[i];
                if (!state.WasLit) count++;
            }
            return count;
        }
    }
}
