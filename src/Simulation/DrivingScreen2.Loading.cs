using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Resources;
using Scenery;
using Simulation2;

namespace Simulation
{
    internal partial class DrivingScreen2 : IGameScreen
    {
        public void LoadLevel(string music, string effect, string[] placement, string levelFolder, float[] parameters, string icon, string reserved, string statValues, string lapValues, string expectedSizeKb, short hour)
        {
            this.audioManager = new VehicleSoundPlayer(this.inputState.GongVariant, this.inputState.VoiceFolder, this.inputState.NextStopAnnouncement, this.inputState.CurrentStopAnnouncement);
            this.carName = StringTable.Text48();
            this.checkpoints = new ModelInstance[50];
            for (ushort index = 0; index < Enumerable.Count<ModelInstance>(this.checkpoints); index += 1)
            {
                this.checkpoints[(int)index] = default(ModelInstance);
            }
            this.indices = new ushort[0];
            this.models = new Microsoft.Xna.Framework.Graphics.Model[0];
            this.modelOffsets = new Matrix[0];
            string block = StringTable.Text48();
            this.carModel = this.contentManager.Load<Microsoft.Xna.Framework.Graphics.Model>(StringTable.UF());
            this.messages.lapCount = hour;
            this.messages.timeValue = GeometryUtil.AdjustByRange((float)this.context.Clock.cas.Hour, (float)hour);
            this.interaction.LoadScreen((ushort)1);
            this.sceneLoader.LoadTextures();
            string[] lapParts = lapValues.Split(new char[]
            {
                '_'
            });
            this.lapTimes = new int[Enumerable.Count<string>(lapParts)];
            for (int i = 0; i < Enumerable.Count<string>(lapParts); i++)
            {
                this.lapTimes[i] = Convert.ToInt16(lapParts[i]);
            }
            this.basicEffect = new BasicEffect(this.graphicsManager.GraphicsDevice)
            {
                VertexColorEnabled = true
            };
            this.clearColor = new Microsoft.Xna.Framework.Color(45, 45, 45);
            this.iconName = icon;
            this.musicName = music;
            this.effectName = effect;
            this.lastCheckpoint = this.inputState.ResolveRoute(this.musicName, this.effectName);
            this.cabPosition.X = Convert.ToInt32(placement[0]);
            this.cabPosition.Z = Convert.ToInt32(placement[2]);
            this.cabRotation.Y = Convert.ToInt16(placement[1]);
            if (Enumerable.Count<string>(placement) == 4)
            {
                this.couplerOffset.Y = (float)Convert.ToInt16(placement[3]);
                this.ambientLevel = this.couplerOffset.Y;
                this.panPosition = this.couplerOffset.Y * -0.8f;
                this.diffuseLevel = this.panPosition;
            }
            float[] referenceDepths = new float[2];
            this.defaultFolder = StringTable.GetString603() + levelFolder;
            this.boundingVolume = new BoundingSphere(this.cabPosition, 50f);
            this.nearPlane = parameters[1];
            this.alphaValue = parameters[3];
            this.gearIndex = (int)parameters[4];
            this.difficulty = (int)parameters[5];
            this.brakeLevel = (int)parameters[6];
            string[] stats = statValues.Split(new char[]
            {
                '|'
            });
            for (ushort index = 0; index < Enumerable.Count<string>(stats); index += 1)
            {
                if (Enumerable.Contains<char>(stats[(int)index], 'E'))
                {
                    stats[(int)index] = StringTable.Text404();
                }
            }
            this.dayCounter = Convert.ToInt16(stats[0]);
            this.coolantLevel = Convert.ToSingle(stats[1]);
            this.brakeForce = Convert.ToSingle(stats[2]);
            this.airPressure = Convert.ToSingle(stats[3]);
            this.fuelLevel2 = Convert.ToSingle(stats[4]);
            this.moodLevel = Convert.ToSingle(stats[5]);
            this.cameraDistance = Convert.ToSingle(stats[6]);
            this.boilerHeat = Convert.ToSingle(stats[7]);
            this.boilerPressure = Convert.ToSingle(stats[8]);
            this.headingAngle = Convert.ToSingle(stats[9]);
            this.hitCount = Convert.ToInt16(stats[10]);
            this.frameCounter = Convert.ToInt16(stats[11]);
            this.inputState.SetProgress((ushort)1);
            this.isEndOfRace = false;
            string line = StringTable.Text48();
            bool keepActivationRange = false;
            Stream stream = TitleContainer.OpenStream(StringTable.Uf() + this.defaultFolder + StringTable.Text239());
            StreamReader reader = new StreamReader(stream);
            int depth = 0;
            string[] parts;
            while (reader.Peek() > -1)
            {
                line = reader.ReadLine();
                parts = line.Split(new char[]
                {
                    ' '
                });

                if (line.Trim() != StringTable.Text100())
                {
                    parts[1] = parts[1].Replace(StringTable.Text141(), StringTable.Text48());
                    parts[1] = parts[1].Replace(StringTable.Text142(), StringTable.Text48());
                    if (parts[1] == StringTable.UG())
                    {
                        if (depth > 0)
                        {
                            block = block + StringTable.Ri() + line.Trim();
                        }
                        else
                        {
                            block = parts[0];
                        }
                        depth++;
                    }
                    else
                    {
                        block = block + StringTable.Ri() + line.Trim();
                    }
                }
                else
                {
                    if (depth > 1)
                    {
                        depth--;
                        block = block + StringTable.Ri() + line.Trim();
                    }
                    else
                    {
                        this.LoadDefinition(block, this.defaultFolder);
                        depth--;
                        block = StringTable.Text48();
                    }
                }
                if (depth == 0)
                {
                    string key = parts[0];
                    if (key == StringTable.Ug())
                    {
                        this.isEndOfRace = true;
                    }
                    else if (key == StringTable.UH())
                    {
                        this.startFrame = Convert.ToInt16(parts[1]);
                    }
                    else if (key == StringTable.Uh())
                    {
                        this.carVelocity = new Vector3(GeometryUtil.ParseMetersToInches(parts[1]), 0f, 0f);
                    }
                    else if (key == StringTable.UI())
                    {
                        this.carPosition = new Vector3(0f, GeometryUtil.ParseMetersToInches(parts[1]), 0f);
                    }
                    else if (key == StringTable.Ui())
                    {
                        this.couplingAttached = (parts[1] != StringTable.Text404());
                    }
                    else if (key == StringTable.UJ())
                    {
                        this.raceStage = Convert.ToInt16(parts[1]);
                    }
                    else if (key == StringTable.Uj())
                    {
                        this.totalDistance = Convert.ToSingle(parts[1]);
                    }
                    else if (key == StringTable.UK())
                    {
                        this.speedMultiplier = Convert.ToSingle(parts[1]);
                    }
                    else if (key == StringTable.Uk())
                    {
                        this.accelerationRate = Convert.ToSingle(parts[1]);
                    }
                    else if (key == StringTable.aGt())
                    {
                        this.finishedCount = Convert.ToInt16(parts[1]);
                        this.messages.fuelCapacity = this.finishedCount;
                    }
                    else if (key == StringTable.UL())
                    {
                        this.timeScale = Convert.ToSingle(parts[1]);
                    }
                    else if (key == StringTable.Ul())
                    {
                        this.laneWidths[1] = GeometryUtil.ParseMetersToInches(parts[1]);
                    }
                    else if (key == StringTable.UM())
                    {
                        this.laneWidths[2] = GeometryUtil.ParseMetersToInches(parts[1]);
                    }
                    else if (key == StringTable.Um())
                    {
                        this.idleTicks = Convert.ToInt16(parts[1]);
                    }
                    else if (key == StringTable.aGU())
                    {
                        this.messages.LoadSkin(parts[1]);
                    }
                    else if (key == StringTable.UN())
                    {
                        this.isGameActive = (parts[1] == StringTable.Text94());
                    }
                    else if (key == StringTable.aJN())
                    {
                        this.hornReady = (parts[1] == StringTable.Text94());
                        this.messages.showRearDial = this.hornReady;
                    }
                    else if (key == StringTable.aJn())
                    {
                        this.isScoreShown = (parts[1] == StringTable.Text94());
                        this.messages.showSideBar = this.isScoreShown;
                    }
                    else if (key == StringTable.aJO())
                    {
                        this.sceneHeight = 100f / Convert.ToSingle(parts[1]) * 12f;
                    }
                    else if (key == StringTable.aGu())
                    {
                        this.isPaused = (parts[1] == StringTable.Text94());
                        this.messages.showAidLeft = this.isPaused;
                    }
                    else if (key == StringTable.aGV())
                    {
                        this.carName = parts[1];
                    }
                    else if (key == StringTable.Un())
                    {
                        keepActivationRange = true;
                    }
                    else if (key == StringTable.aIS())
                    {
                        this.isIntro = (parts[1] != StringTable.Text404());
                    }
                    else if (key == StringTable.afA())
                    {
                        this.modelScale = Convert.ToSingle(parts[1]);
                    }
                    else if (key == StringTable.afa())
                    {
                        this.modelScale2 = Convert.ToSingle(parts[1]);
                    }
                    else if (key == StringTable.aGv())
                    {
                        this.ignitionOn = (parts[1] == StringTable.Text94());
                        this.messages.showExtra = this.ignitionOn;
                    }
                    else if (key == StringTable.aJo())
                    {
                        this.highlightMeshName = parts[1];
                    }

                    if (parts[0] == StringTable.aJP())
                    {
                        if (parts[1] == StringTable.aJp())
                        {
                            parts[1] = StringTable.aJQ();
                        }
                        this.volume = Convert.ToSingle(parts[1]);
                    }
                    if (parts[0] == StringTable.Text114())
                    {
                        Stream levelStream = TitleContainer.OpenStream(StringTable.Uf() + this.defaultFolder + StringTable.Text138() + parts[1] + StringTable.Text337());
                        long sizeKb = levelStream.Length;
                        sizeKb /= 1024L;
                        long expectedKb = Convert.ToInt16(expectedSizeKb);
                        if (!(sizeKb <= expectedKb - 2L || sizeKb >= expectedKb + 2L) || this.inputState.AllowModifiedVehicles)
                        {
                            this.LoadModel(StringTable.aGW(), StringTable.Text139() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        }
                        else
                        {
                            this.inputState.ReportModifiedVehicle();
                        }
                    }
                    else if (parts[0] == StringTable.aGw())
                    {
                        this.LoadModel(StringTable.aGX(), StringTable.Text139() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        this.isStarted = true;
                    }
                    else if (parts[0] == StringTable.aGx())
                    {
                        this.LoadModel(StringTable.aGY(), StringTable.Text139() + this.defaultFolder + StringTable.Text138() + parts[1]);
                    }
                    else if (parts[0] == StringTable.UP())
                    {
                        this.cabModel = this.contentManager.Load<Microsoft.Xna.Framework.Graphics.Model>(StringTable.Text139() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        this.cabVisible = true;
                    }
                    else if (parts[0] == StringTable.Up())
                    {
                        this.leftMirrorModel = this.contentManager.Load<Microsoft.Xna.Framework.Graphics.Model>(StringTable.Text139() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        this.isWinnerShown = true;
                    }
                    else if (parts[0] == StringTable.UQ())
                    {
                        this.rightMirrorModel = this.contentManager.Load<Microsoft.Xna.Framework.Graphics.Model>(StringTable.Text139() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        this.isWinnerShown = true;
                    }
                    else if (parts[0] == StringTable.Uq() || parts[0] == StringTable.aGy())
                    {
                        string[] markerParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        string markerPath = StringTable.Text139() + this.defaultFolder + StringTable.Text138() + markerParts[0];
                        if (parts[0] == StringTable.aGy())
                        {
                            markerPath = StringTable.aGZ() + markerParts[0] + StringTable.aGz();
                        }
                        this.checkpoints[8] = new ModelInstance(this.contentManager, markerPath, true);
                        float tilt = 23f;
                        Vector3 markerPosition = GeometryUtil.ParseVector3Scaled(markerParts[1], markerParts[2], markerParts[3], true);
                        markerPosition.Z *= -1f;
                        if (Enumerable.Count<string>(markerParts) == 5)
                        {
                            tilt = Convert.ToSingle(markerParts[4]);
                        }
                        this.carTransform = Matrix.CreateRotationX(MathHelper.ToRadians(tilt)) * Matrix.CreateTranslation(markerPosition);
                    }
                    if (parts[0] == StringTable.UR())
                    {
                        this.checkpoints[0] = new ModelInstance(this.contentManager, StringTable.Ur() + parts[1] + StringTable.US(), true);
                        this.checkpoints[1] = new ModelInstance(this.contentManager, StringTable.Ur() + parts[1] + StringTable.Us(), true);
                    }
                    if (parts[0] == StringTable.UT())
                    {
                        string[] moduleNames = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        int slot = 0;
                        foreach (string moduleName in moduleNames)
                        {
                            this.checkpoints[slot] = new ModelInstance(this.contentManager, StringTable.Text139() + this.defaultFolder + StringTable.Text138() + moduleName, true);
                            slot++;
                            if (slot > 1)
                            {
                                slot = 1;
                            }
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    if (parts[0] == StringTable.Ut())
                    {
                        string[] timeParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        this.checkpointTimes[0] = (int)GeometryUtil.ParseMetersToInches(timeParts[0]);
                        this.checkpointTimes[1] = (int)GeometryUtil.ParseMetersToInches(timeParts[1]);
                        this.maxHealth = this.checkpointTimes[0] + this.checkpointTimes[1];
                    }
                    if (parts[0] == StringTable.UU())
                    {
                        string[] trackParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        string[] sideModels = trackParts[1].Split(new char[]
                        {
                            ':'
                        });
                        this.LoadModel(StringTable.agA(), StringTable.Text139() + this.defaultFolder + StringTable.Text138() + trackParts[2]);
                        this.checkpoints[5] = new ModelInstance(this.contentManager, StringTable.Text139() + this.defaultFolder + StringTable.Text138() + sideModels[0], true);
                        this.checkpoints[6] = new ModelInstance(this.contentManager, StringTable.Text139() + this.defaultFolder + StringTable.Text138() + sideModels[1], true);
                        for (int k = 0; k < Enumerable.Count<int>(this.sectorTimes); k++)
                        {
                            this.sectorTimes[k] = this.random.Next(5, 7);
                        }
                        this.laneWidths[0] = GeometryUtil.ParseMetersToInches(trackParts[3]);
                        this.laneWidths[1] = Convert.ToSingle(trackParts[4]);
                        this.laneWidths[2] = GeometryUtil.ParseMetersToInches(trackParts[5]);
                        this.laneWidths[3] = GeometryUtil.ParseMetersToInches(trackParts[6]);
                        this.boneTransforms = new Matrix[(int)this.laneWidths[1] + 1];
                        this.hasCenterMarker = false;
                        if (Enumerable.Count<string>(trackParts) == 8)
                        {
                            this.hasCenterMarker = (trackParts[7] == StringTable.Text94());
                        }
                        if (this.hasCenterMarker)
                        {
                            this.wallHeights = new float[(int)(this.laneWidths[1] / 2f) + 1];
                        }
                        else
                        {
                            this.wallHeights = new float[(int)(this.laneWidths[1] + 1f)];
                        }
                        ushort wallIndex = 0;
                        while ((int)wallIndex < Enumerable.Count<float>(this.wallHeights))
                        {
                            this.wallHeights[(int)wallIndex] = 0f;
                            wallIndex += 1;
                        }
                    }
                    if (parts[0] == StringTable.qg())
                    {
                        string[] rankParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        this.countdown = Enumerable.Count<string>(rankParts);
                        this.ranking = new int[this.countdown];
                        int rankIndex = 0;
                        while (rankIndex < this.countdown)
                        {
                            this.ranking[rankIndex] = (int)GeometryUtil.ParseSpeedConverted(rankParts[rankIndex]);
                            rankIndex++;
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    if (parts[0] == StringTable.UV())
                    {
                        string[] forceParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        this.downforce.Z = GeometryUtil.ParseMetersToInches(forceParts[0]) * -1f;
                        this.downforce.Y = GeometryUtil.ParseMetersToInches(forceParts[1]);
                        this.downforce.X = GeometryUtil.ParseMetersToInches(forceParts[2]) * -1f;
                    }
                    if (parts[0] == StringTable.Uv())
                    {
                        string[] motionParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        this.angularVelocity.Z = GeometryUtil.ParseMetersToInches(motionParts[0]) * -1f;
                        this.angularVelocity.Y = GeometryUtil.ParseMetersToInches(motionParts[1]);
                        this.angularVelocity.X = GeometryUtil.ParseMetersToInches(motionParts[2]) * -1f;
                        if (Enumerable.Count<string>(motionParts) > 3)
                        {
                            this.contactNormal.Z = GeometryUtil.ParseMetersToInches(motionParts[3]) * -1f;
                            this.contactNormal.Y = GeometryUtil.ParseMetersToInches(motionParts[4]);
                            this.contactNormal.X = GeometryUtil.ParseMetersToInches(motionParts[5]);
                        }
                        else
                        {
                            this.contactNormal = this.angularVelocity;
                            this.contactNormal.X *= -1f;
                        }
                    }
                    else if (parts[0] == StringTable.UW())
                    {
                        string[] lightDefinitions = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        this.lightParts = new SceneState[Enumerable.Count<string>(lightDefinitions)];
                        for (ushort lightIndex = 0; lightIndex < Enumerable.Count<string>(lightDefinitions); lightIndex += 1)
                        {
                            string[] lightFields = lightDefinitions[(int)lightIndex].Split(new char[]
                            {
                                ':'
                            });
                            SceneState light = new SceneState();
                            light.Size = Vector3.Zero;
                            light.SizeOffset = Vector3.Zero;
                            light.Scale = Vector3.Zero;
                            light.ThresholdScale = 0f;
                            light.LaneIndex = Convert.ToUInt16(lightFields[0]);
                            light.Origin = new Vector3(0f, 0f, Convert.ToSingle(lightFields[3]));
                            light.OriginOffset = this.carVelocity;
                            light.Heading = 0f;
                            light.Elevation = 0f;
                            light.Distance = 0f;
                            light.Duration = 0f;
                            light.IsBlocked = true;
                            light.SegmentIndex = 1;
                            if (light.LaneIndex == 1 || light.LaneIndex == 2)
                            {
                                light.SegmentIndex = 0;
                            }
                            this.lightParts[(int)lightIndex] = light;
                            if (lightFields[0] == StringTable.Text94())
                            {
                                referenceDepths[0] = Convert.ToSingle(lightFields[3]);
                            }
                            else if (lightFields[0] == StringTable.GetString529())
                            {
                                referenceDepths[1] = Convert.ToSingle(lightFields[3]);
                            }
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.Uw())
                    {
                        string[] laneParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        this.junctionLanes[0] = Convert.ToInt16(laneParts[0]);
                        this.junctionLanes[1] = Convert.ToInt16(laneParts[1]);
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0].IndexOf(StringTable.UX()) != -1 && parts[0] != StringTable.UX())
                    {
                        string[] propParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        if (parts.Length == 3)
                        {
                            this.gauges.Add(new AnimatedProp(this.contentManager, propParts, this.defaultFolder, true, Convert.ToInt16(parts[2])));
                        }
                        else
                        {
                            this.gauges.Add(new AnimatedProp(this.contentManager, propParts, this.defaultFolder, true, -1));
                        }
                    }
                    else if (parts[0] == StringTable.aJq())
                    {
                        string[] labelParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        int gaugeIndex = (int)Convert.ToInt16(labelParts[0]);
                        this.gauges[gaugeIndex].MainLabel = labelParts[1];
                        this.gauges[gaugeIndex].SecondaryLabel = labelParts[2];
                        this.gauges[gaugeIndex].TertiaryLabel = labelParts[3];
                    }

                    if (parts[0] == StringTable.aga())
                    {
                        this.PlaySound(StringTable.aIW(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agB())
                    {
                        this.PlaySound(StringTable.aIR(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agC())
                    {
                        this.PlaySound(StringTable.aIr(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agD())
                    {
                        this.PlaySound(StringTable.aIq(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJR())
                    {
                        this.PlaySound(StringTable.aJr(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJS())
                    {
                        this.PlaySound(StringTable.aJs(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agF())
                    {
                        this.PlaySound(StringTable.aiA(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agf() && this.isGameActive)
                    {
                        this.PlaySound(StringTable.aIw(), parts[1], StringTable.Text48(), 0f, 0f, true, false);
                    }
                    else if (parts[0] == StringTable.agQ())
                    {
                        this.PlaySound(StringTable.aJT(), parts[1], StringTable.Text48(), 0f, 0f, true, false);
                        this.endingSoundPlayed = true;
                    }
                    else if (parts[0] == StringTable.aJt())
                    {
                        this.PlaySound(StringTable.aJU(), parts[1], StringTable.Text48(), 0f, 0f, true, false);
                        this.alternateEndingPlayed = true;
                    }
                    else if (parts[0] == StringTable.agG())
                    {
                        this.soundStream = TitleContainer.OpenStream(StringTable.Uf() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        this.engineSound = SoundEffect.FromStream(this.soundStream);
                        this.brakeLoop = this.engineSound.CreateInstance();
                        this.brakeLoop.Volume = 0f;
                        this.brakeLoop.IsLooped = true;
                    }
                    else if (parts[0] == StringTable.aJu())
                    {
                        this.PlaySound(StringTable.aIu(), parts[1], StringTable.Text48(), this.defaultVolume, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJV())
                    {
                        this.PlaySound(StringTable.aIV(), parts[1], StringTable.Text48(), this.defaultVolume, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agg())
                    {
                        this.PlaySound(StringTable.aIT(), parts[1], StringTable.Text48(), this.defaultVolume, 0f, false, false);
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.agH())
                    {
                        this.PlaySound(StringTable.aIt(), parts[1], StringTable.Text48(), this.defaultVolume, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agh())
                    {
                        this.PlaySound(StringTable.aIZ(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agI())
                    {
                        this.PlaySound(StringTable.aIy(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agi())
                    {
                        this.PlaySound(StringTable.aIz(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agJ())
                    {
                        this.PlaySound(StringTable.ahS(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agj())
                    {
                        this.PlaySound(StringTable.agK(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.agk())
                    {
                        this.PlaySound(StringTable.agL(), parts[1], StringTable.Text48(), 0.6f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agl())
                    {
                        this.PlaySound(StringTable.agM(), parts[1], StringTable.Text48(), 0.6f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agm())
                    {
                        this.PlaySound(StringTable.aIX(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                        parts[1] = parts[1].Replace(StringTable.Text87(), StringTable.agN());
                        this.PlaySound(StringTable.aIx(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.agn())
                    {
                        this.soundStream = TitleContainer.OpenStream(StringTable.Uf() + this.defaultFolder + StringTable.Text138() + parts[1]);
                        this.engineSound = SoundEffect.FromStream(this.soundStream);
                        this.soundInstances2.Add(StringTable.agO(), this.engineSound.CreateInstance());
                        this.soundInstances2[StringTable.agO()].Volume = 0.7f;
                        if (Enumerable.Count<string>(parts) == 3)
                        {
                            this.soundStream = TitleContainer.OpenStream(StringTable.Uf() + this.defaultFolder + StringTable.Text138() + parts[2]);
                            this.engineSound = SoundEffect.FromStream(this.soundStream);
                            this.soundInstances2.Add(StringTable.ago(), this.engineSound.CreateInstance());
                            this.soundInstances2[StringTable.ago()].Volume = 0.7f;
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.agP())
                    {
                        this.PlaySound(StringTable.aIY(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agp())
                    {
                        this.PlaySound(StringTable.aIU(), parts[1], StringTable.Text48(), this.defaultVolume, 0f, true, false);
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.agf())
                    {
                        this.PlaySound(StringTable.aIw(), parts[1], StringTable.Text48(), 0f, 0f, true, false);
                    }
                    else if (parts[0] == StringTable.aJv())
                    {
                        this.PlaySound(StringTable.aIv(), parts[1], StringTable.Text48(), this.defaultVolume, 0f, true, false);
                    }
                    else if (parts[0] == StringTable.agq())
                    {
                        for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                        {
                            this.PlaySound(StringTable.agR() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1), parts[1], StringTable.Text48(), 0.25f, (float)GeometryUtil.SharedRandom.Next(-10, 10) / 100f, false, false);
                            this.gauges[gaugeIndex].TertiaryLabel = StringTable.agR() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1);
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.agr())
                    {
                        for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                        {
                            this.PlaySound(StringTable.agS() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1), parts[1], StringTable.Text48(), 1f, (float)GeometryUtil.SharedRandom.Next(-20, 20) / 100f, false, false);
                            this.gauges[gaugeIndex].MainLabel = StringTable.agS() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1);
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.ags())
                    {
                        for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                        {
                            this.PlaySound(StringTable.agT() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1), parts[1], StringTable.Text48(), 1f, (float)GeometryUtil.SharedRandom.Next(-10, 10) / 100f, false, false);
                            this.gauges[gaugeIndex].SecondaryLabel = StringTable.agT() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1);
                        }
                        this.inputState.SetProgress((ushort)1);
                    }
                    else if (parts[0] == StringTable.aJW())
                    {
                        this.PlaySound(StringTable.aJw(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJX())
                    {
                        this.PlaySound(StringTable.aJx(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJY())
                    {
                        this.PlaySound(StringTable.Text179(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJy())
                    {
                        this.PlaySound(StringTable.aJZ(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.aJz())
                    {
                        this.PlaySound(StringTable.ajA(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }
                    else if (parts[0] == StringTable.agt())
                    {
                        this.PlaySound(StringTable.agU(), parts[1], StringTable.Text48(), 1f, 0f, false, false);
                    }

                    if (parts[0] == StringTable.agu())
                    {
                        string[] viewParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        string viewName = this.cameraRig.LoadScene(viewParts[0], (parts.Length <= 2) ? StringTable.Text48() : parts[2]);
                        if (viewName != StringTable.Text48())
                        {
                            this.messages.LoadLayout(viewName, 1, this.checkpointTimes[0] + this.checkpointTimes[1], this.hornReady, this.isScoreShown, (parts.Length <= 2) ? StringTable.Text48() : parts[2]);
                        }
                    }
                    else if (parts[0] == StringTable.Uy())
                    {
                        string[] signParts = parts[1].Split(new char[]
                        {
                            '/'
                        });
                        if (signParts[0] == StringTable.UZ())
                        {
                            this.checkpoints[2] = new ModelInstance(this.contentManager, StringTable.Ur() + signParts[0] + StringTable.Uz(), true);
                            this.markerTransform = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(signParts[1], signParts[2], signParts[3], true));
                        }
                        else if (signParts[0] == StringTable.uA())
                        {
                            this.checkpoints[2] = new ModelInstance(this.contentManager, StringTable.Ur() + signParts[0] + StringTable.ua(), true);
                            this.markerTransform = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(signParts[1], signParts[2], signParts[3], true));
                            this.checkpoints[3] = new ModelInstance(this.contentManager, StringTable.Ur() + signParts[0] + StringTable.uB(), true);
                            this.cameraView = Matrix.CreateTranslation(GeometryUtil.ParseVector3Scaled(signParts[4], signParts[5], signParts[6], true));
                        }
                    }
                }
            }
            if (this.gauges.Count > 0)
            {
                this.messages.stage = this.gauges[0].VariantIndex;
            }

            if (this.actorController == null)
            {
                reader.DiscardBufferedData();
                reader.BaseStream.Seek(0L, SeekOrigin.Begin);
                this.actorController = new Signal2(this.context, this.contentManager, reader, this.defaultFolder, this.couplingAttached);
            }
            else reader.Close();

            if (this.totalDistance > 0f)
            {
                this.messages.showAidRight = true;
                this.soundInstances2.Add(StringTable.agV(), GeometryUtil.LoadSoundInstance(StringTable.agv(), 1f));
            }
            else
            {
                this.messages.showAidRight = false;
            }

            if (this.carName != StringTable.Text48())
            {
                stream = TitleContainer.OpenStream(StringTable.Uf() + this.carName + StringTable.Text239());
                reader = new StreamReader(stream);
                depth = 0;
                block = StringTable.Text48();
                while (reader.Peek() > -1)
                {
                    line = reader.ReadLine();
                    parts = line.Split(new char[]
                    {
                        ' '
                    });
                    if (line.Trim() != StringTable.Text100())
                    {
                        parts[1] = parts[1].Replace(StringTable.Text141(), StringTable.Text48());
                        parts[1] = parts[1].Replace(StringTable.Text142(), StringTable.Text48());
                        if (parts[1] == StringTable.UG())
                        {
                            if (parts[0] == StringTable.UN())
                            {
                                if (depth > 0)
                                {
                                    block = block + StringTable.Ri() + line.Trim();
                                }
                                else
                                {
                                    block = parts[0];
                                }
                            }
                            depth++;
                        }
                        else
                        {
                            block = block + StringTable.Ri() + line.Trim();
                        }
                    }
                    else
                    {
                        if (depth > 1)
                        {
                            depth--;
                            block = block + StringTable.Ri() + line.Trim();
                        }
                        else
                        {
                            this.LoadDefinition(block, this.carName);
                            depth--;
                            block = StringTable.Text48();
                        }
                    }
                    if (depth == 0)
                    {
                        if (parts[0] == StringTable.UN())
                        {
                            this.isGameActive = (parts[1] == StringTable.Text94());
                        }
                        if (parts[0] == StringTable.aga())
                        {
                            this.PlaySound(StringTable.aIW(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agB() && !this.soundInstances2.ContainsKey(StringTable.agb()))
                        {
                            this.PlaySound(StringTable.aIR(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agC() && !this.soundInstances2.ContainsKey(StringTable.agc()))
                        {
                            this.PlaySound(StringTable.aIr(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agD() && !this.soundInstances2.ContainsKey(StringTable.agd()))
                        {
                            this.PlaySound(StringTable.aIq(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJR() && !this.soundInstances2.ContainsKey(StringTable.age()))
                        {
                            this.PlaySound(StringTable.aJr(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJS() && !this.soundInstances2.ContainsKey(StringTable.aJs()))
                        {
                            this.PlaySound(StringTable.aJs(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agF())
                        {
                            this.PlaySound(StringTable.aiA(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agf() && this.isGameActive)
                        {
                            this.PlaySound(StringTable.aIw(), parts[1], this.carName, 0f, 0f, true, false);
                        }
                        else if (parts[0] == StringTable.agQ())
                        {
                            this.PlaySound(StringTable.aJT(), parts[1], this.carName, 0f, 0f, true, false);
                            this.endingSoundPlayed = true;
                        }
                        else if (parts[0] == StringTable.aJt())
                        {
                            this.PlaySound(StringTable.aJU(), parts[1], this.carName, 0f, 0f, true, false);
                            this.alternateEndingPlayed = true;
                        }
                        else if (parts[0] == StringTable.agG())
                        {
                            this.soundStream = TitleContainer.OpenStream(StringTable.Uf() + this.carName + StringTable.Text138() + parts[1]);
                            this.engineSound = SoundEffect.FromStream(this.soundStream);
                            this.brakeLoop = this.engineSound.CreateInstance();
                            this.brakeLoop.Volume = 0f;
                            this.brakeLoop.IsLooped = true;
                        }
                        else if (parts[0] == StringTable.aJu())
                        {
                            this.PlaySound(StringTable.aIu(), parts[1], this.carName, this.defaultVolume, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJV())
                        {
                            this.PlaySound(StringTable.aIV(), parts[1], this.carName, this.defaultVolume, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agg())
                        {
                            this.PlaySound(StringTable.aIT(), parts[1], this.carName, this.defaultVolume, 0f, false, false);
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.agH())
                        {
                            this.PlaySound(StringTable.aIt(), parts[1], this.carName, this.defaultVolume, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agh())
                        {
                            this.PlaySound(StringTable.aIZ(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agI())
                        {
                            this.PlaySound(StringTable.aIy(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agi())
                        {
                            this.PlaySound(StringTable.aIz(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agJ())
                        {
                            this.PlaySound(StringTable.ahS(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agj())
                        {
                            this.PlaySound(StringTable.agK(), parts[1], this.carName, 1f, 0f, false, false);
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.agk())
                        {
                            this.PlaySound(StringTable.agL(), parts[1], this.carName, 0.6f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agl())
                        {
                            this.PlaySound(StringTable.agM(), parts[1], this.carName, 0.6f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agm())
                        {
                            this.PlaySound(StringTable.aIX(), parts[1], this.carName, 1f, 0f, false, false);
                            parts[1] = parts[1].Replace(StringTable.Text87(), StringTable.agN());
                            this.PlaySound(StringTable.aIx(), parts[1], this.carName, 1f, 0f, false, false);
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.agn() && !this.soundInstances2.ContainsKey(StringTable.agO()))
                        {
                            this.soundStream = TitleContainer.OpenStream(StringTable.Uf() + this.carName + StringTable.Text138() + parts[1]);
                            this.engineSound = SoundEffect.FromStream(this.soundStream);
                            this.soundInstances2.Add(StringTable.agO(), this.engineSound.CreateInstance());
                            this.soundInstances2[StringTable.agO()].Volume = 0.7f;
                            if (Enumerable.Count<string>(parts) == 3)
                            {
                                this.soundStream = TitleContainer.OpenStream(StringTable.Uf() + this.carName + StringTable.Text138() + parts[2]);
                                this.engineSound = SoundEffect.FromStream(this.soundStream);
                                this.soundInstances2.Add(StringTable.ago(), this.engineSound.CreateInstance());
                                this.soundInstances2[StringTable.ago()].Volume = 0.7f;
                            }
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.agP())
                        {
                            this.PlaySound(StringTable.aIY(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agp())
                        {
                            this.PlaySound(StringTable.aIU(), parts[1], this.carName, this.defaultVolume, 0f, true, false);
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.agf())
                        {
                            this.PlaySound(StringTable.aIw(), parts[1], this.carName, 0f, 0f, true, false);
                            this.endingSoundPlayed = true;
                        }
                        else if (parts[0] == StringTable.aJv())
                        {
                            this.PlaySound(StringTable.aIv(), parts[1], this.carName, this.defaultVolume, 0f, true, false);
                        }
                        else if (parts[0] == StringTable.agq())
                        {
                            for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                            {
                                if (this.gauges[gaugeIndex].TertiaryLabel == StringTable.Text48())
                                {
                                    this.PlaySound(StringTable.agR() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1), parts[1], this.carName, 0.25f, (float)GeometryUtil.SharedRandom.Next(-10, 10) / 100f, false, false);
                                    this.gauges[gaugeIndex].TertiaryLabel = StringTable.agR() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1);
                                }
                            }
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.agr())
                        {
                            for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                            {
                                if (this.gauges[gaugeIndex].MainLabel == StringTable.Text48())
                                {
                                    this.PlaySound(StringTable.agS() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1), parts[1], this.carName, 1f, (float)GeometryUtil.SharedRandom.Next(-20, 20) / 100f, false, false);
                                    this.gauges[gaugeIndex].MainLabel = StringTable.agS() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1);
                                }
                            }
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.ags())
                        {
                            for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                            {
                                if (this.gauges[gaugeIndex].SecondaryLabel == StringTable.Text48())
                                {
                                    this.PlaySound(StringTable.agT() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1), parts[1], this.carName, 1f, (float)GeometryUtil.SharedRandom.Next(-10, 10) / 100f, false, false);
                                    this.gauges[gaugeIndex].SecondaryLabel = StringTable.agT() + ((this.gauges[gaugeIndex].StartMode != 1) ? 0 : 1);
                                }
                            }
                            this.inputState.SetProgress((ushort)1);
                        }
                        else if (parts[0] == StringTable.aJW())
                        {
                            this.PlaySound(StringTable.aJw(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJX())
                        {
                            this.PlaySound(StringTable.aJx(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJY())
                        {
                            this.PlaySound(StringTable.Text179(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJy())
                        {
                            this.PlaySound(StringTable.aJZ(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.aJz())
                        {
                            this.PlaySound(StringTable.ajA(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                        else if (parts[0] == StringTable.agt())
                        {
                            this.PlaySound(StringTable.agU(), parts[1], this.carName, 1f, 0f, false, false);
                        }
                    }
                }
                reader.Close();
            }
            SceneState[] unorderedLights = this.lightParts;
            this.lightParts = new SceneState[Enumerable.Count<SceneState>(unorderedLights)];
            for (ushort target = 0; target < Enumerable.Count<SceneState>(unorderedLights); target += 1)
            {
                for (ushort source = 0; source < Enumerable.Count<SceneState>(unorderedLights); source += 1)
                {
                    if ((target == 0 && unorderedLights[(int)source].LaneIndex == 1) || (target == 1 && unorderedLights[(int)source].LaneIndex == 0) || (target == 2 && unorderedLights[(int)source].LaneIndex == 2) || (target == 2 && unorderedLights[(int)source].LaneIndex == 3))
                    {
                        this.lightParts[(int)target] = unorderedLights[(int)source];
                    }
                }
            }
            for (ushort lightIndex = 0; lightIndex < Enumerable.Count<SceneState>(this.lightParts); lightIndex += 1)
            {
                if (this.lightParts[(int)lightIndex].LaneIndex == 2)
                {
                    this.selectedCar = 2;
                    this.lightParts[1].IsBlocked = false;
                }
            }
            this.modelScale = MathHelper.Clamp(this.modelScale, 0f, 1f);
            this.modelScale2 = MathHelper.Clamp(this.modelScale2, 0f, 1f);
            this.carTextures = new Texture2D[Enumerable.Count<PlacedModel>(this.boneBindings)];
            this.inputState.SetProgress((ushort)3);
            this.fovScale = referenceDepths[0] / referenceDepths[1];
            this.soundStream = TitleContainer.OpenStream(StringTable.agW());
            this.brakeSound = SoundEffect.FromStream(this.soundStream);
            this.speedMultiplier = MathHelper.Clamp(this.speedMultiplier, 0f, 3.5f);
            this.accelerationRate = MathHelper.Clamp(this.accelerationRate, 0f, 20000f);
            this.throttleInput = 2f * this.carPosition.Y * SimConstants.Pi;
            this.LoadModel(StringTable.agw(), StringTable.agX());
            this.LoadModel(StringTable.agx(), StringTable.agY());
            this.highlightTextures = new Texture2D[7];
            this.highlightTextures[0] = this.contentManager.Load<Texture2D>(StringTable.agy());
            this.highlightTextures[1] = this.contentManager.Load<Texture2D>(StringTable.agZ());
            this.highlightTextures[2] = this.contentManager.Load<Texture2D>(StringTable.agz());
            this.highlightTextures[3] = this.contentManager.Load<Texture2D>(StringTable.aHA());
            this.highlightTextures[4] = this.contentManager.Load<Texture2D>(StringTable.aHa());
            this.highlightTextures[5] = this.contentManager.Load<Texture2D>(StringTable.aHB());
            this.highlightTextures[6] = this.contentManager.Load<Texture2D>(StringTable.aHb());
            this.lightPositionsA = new Vector3[2];
            this.lightPositionsA[0] = new Vector3(0f, 54.83f, 3.62f);
            this.lightPositionsA[1] = new Vector3(0f, 54.15f, 0f);
            this.lightPositionsB = new Vector3[2];
            this.lightPositionsB[0] = new Vector3(0f, 30.34f, 1.34f);
            this.lightPositionsB[1] = new Vector3(0f, 28.89f, -1.18f);
            this.lightPositionsC = new Vector3[2];
            this.lightPositionsC[0] = new Vector3(0f, -13.5f, 1.89f);
            this.lightPositionsC[1] = new Vector3(0f, -8.89f, 1.18f);
            this.inputState.SetProgress((ushort)2);
            this.LoadModel(StringTable.aja(), StringTable.ajB());
            this.PlaySound(StringTable.aHC(), StringTable.aHc(), StringTable.Text48(), 0f, 0f, true, true);
            this.PlaySound(StringTable.aHD(), StringTable.aHd(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHE(), StringTable.aHe(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aIS(), StringTable.ajb(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHF(), StringTable.aHf(), StringTable.Text48(), 0f, -0.5f, true, true);
            this.PlaySound(StringTable.aHG(), StringTable.aHg(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHH(), StringTable.aHh(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHI(), StringTable.aHi(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHJ(), StringTable.aHj(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHK(), StringTable.aHk(), StringTable.Text48(), 1f, 0f, false, true);
            this.PlaySound(StringTable.aHL(), StringTable.aHl(), StringTable.Text48(), 1f, 0f, false, true);
            this.soundInstances = new SoundEffectInstance[]
            {
                GeometryUtil.LoadSoundInstance(StringTable.ajC(), 1f),
                GeometryUtil.LoadSoundInstance(StringTable.ajc(), 1f)
            };
            this.soundInstances[0].Volume = 0.35f;
            this.soundInstances[1].Volume = 0.35f;
            this.redTint = (this.occupiedSlots * 75 + this.raceStage) / 1000;
            this.inputState.SetProgress((ushort)1);
            this.UpdateRotation();
            this.inputState.SetProgress((ushort)1);
            if (!this.couplingAttached)
            {
                this.couplerOffset.Y = 0f;
                this.ambientLevel = 0f;
            }
            this.context.Camera.maxPosunVenkovniKamery = this.checkpointTimes[0];

            if (!keepActivationRange)
            {
                for (int gaugeIndex = 0; gaugeIndex < this.gauges.Count; gaugeIndex++)
                {
                    this.gauges[gaugeIndex].ActivationRange = -1f;
                }
            }
            this.messages.layerCodes = new ushort[Enumerable.Count<AnimatedProp>(this.gauges)];

            this.UpdateGauges(false);

            this.textureOffset = this.inputState.GetResolution() / 2f;
            this.textureOffset.X /= 40f;
            this.textureOffset.Y /= 50f;
        }

        private void ArrangeCarriages(bool arrange, int cost, bool mandatory, int count, string text, ushort item)
        {
            if (arrange)
            {
                ushort row = 0;
                for (int pass = 0; pass < 2; pass++)
                {
                    for (int i = 0; i < this.carriages.Count; i++)
                    {
                        MeshTag tag = this.carriages[i];
                        if (tag.IsLocked == (pass == 0))
                        {
                            tag.Group = row;
                            row += 1;
                            this.carriages[i] = tag;
                        }
                    }
                }
                return;
            }
            MeshTag entry = new MeshTag();
            entry.Id = item;
            entry.Kind = (ushort)MathHelper.Clamp(cost, 0, ushort.MaxValue);
            entry.IsLocked = mandatory;
            entry.IsHidden = mandatory;
            entry.Level = (byte)MathHelper.Clamp(count, 0, byte.MaxValue);
            entry.Name = text;
            entry.Group = (ushort)this.carriages.Count;
            this.carriages.Add(entry);
        }

        private void BuildCarriageString()
        {
            string marks = StringTable.Text48();
            int total = 0;
            for (int i = 0; i < this.carriages.Count; i++)
            {
                MeshTag tag = this.carriages[i];
                if (tag.IsHidden)
                {
                    marks = marks + tag.Group + '|';
                    total += tag.Kind;
                }
            }
            this.messages.pendingText = marks + total;
        }

        private void StartEngine()
        {
            this.engineRpm = 3f;
            this.tiltAngle = this.engineRpm;
            if (this.soundInstances2.ContainsKey(StringTable.agO()))
            {
                this.soundInstances2[StringTable.agO()].Play();
            }
            if (this.isNetworkGame)
            {
                this.actorController.SetPartState(SlotKind.Slot6, true, false);
            }
            if (this.isTrackLoaded)
            {
                this.actorController.SetPartState(SlotKind.Slot5, true, false);
            }
        }

        private void ApplyImpact(float impulse)
        {
            float impactSpeed = Math.Abs(this.delayTime);
            this.lastImpact = impulse;
            this.delayTime = 0f;
            if (this.brakeSound != null)
            {
                this.brakeSound.Play(MathHelper.Clamp(impactSpeed / 200f, 0.2f, 1f), 0f, 0f);
            }
            if (this.inputState.IsCareerMode() && this.hitCount > 0)
            {
                this.hitCount--;
            }
        }

        private void StopTrain(bool powerLost)
        {
            bool wasRunning = this.isHeadlampAuto || this.isInitialized;
            this.isHeadlampAuto = false;
            this.isInitialized = powerLost;
            this.actorController.SetPartState(SlotKind.Slot0, false, false);
            if (this.soundInstances2.ContainsKey(StringTable.aIU()))
            {
                this.soundInstances2[StringTable.aIU()].Stop();
            }
            if (this.soundInstances2.ContainsKey(StringTable.aIT()))
            {
                this.soundInstances2[StringTable.aIT()].Stop();
            }
            if ((wasRunning || powerLost) && this.soundInstances2.ContainsKey(StringTable.ago()))
            {
                this.soundInstances2[StringTable.ago()].Play();
            }
        }

        private void AssignVehicleTargets()
        {
            for (int i = 0; i < this.pickups.Count; i++)
            {
                SimulationState state = this.pickups[i];
                if (state.StartIndex == this.currentRoute && !state.WasVisible && !state.WasLit)
                {
                    state.LayerIndex = this.FindNearestIndex(state.LastPosition);
                    this.pickups[i] = state;
                }
            }
        }

        public void Draw()
        {
            this.sceneLoader.ReleaseResources();
            foreach (SoundEffectInstance sound in this.soundInstances2.Values)
            {
                if (sound.State == SoundState.Playing)
                {
                    sound.Stop();
                }
            }
            if (this.soundInstances != null)
            {
                foreach (SoundEffectInstance sound in this.soundInstances)
                {
                    sound.Stop();
                }
            }
            this.soundInstances2.Clear();
            this.landmarks.Clear();
            this.pickups.Clear();
            this.gauges.Clear();
            this.carriages.Clear();
            this.modelCache.Clear();
            this.textureCache.Clear();
            this.boneCache.Clear();
            this.cameraRig.ClearAll();
            this.interaction.isRunning = true;
            this.audioManager = null;
            this.occupiedSlots = 0;
            this.deathCount = 0;
            this.queuedAhead = 0;
        }

        public void Refresh()
        {
            Vector3[] bounds = this.meshRenderer.GetTimetableBounds(this.currentRoute);
            float heading = GeometryUtil.ComputeBearing(bounds[1], bounds[0]);
            this.deathCount = 0;
            this.queuedAhead = 0;
            for (int i = 0; i < this.pickups.Count; i++)
            {
                SimulationState state = this.pickups[i];
                if (state.StartIndex == this.currentRoute && !state.WasVisible)
                {
                    Vector3 spot = Vector3.Lerp(bounds[0], bounds[1], (float)this.random.NextDouble());
                    spot = GeometryUtil.MoveAlongHeading(spot, heading + 90f, this.random.Next(-20, 20));
                    spot.Y = this.inputHandler.GetHeightAt(spot, true);
                    state.LastPosition = spot;
                    state.OffsetZ = heading - this.random.Next(70, 90);
                    state.OffsetY = state.OffsetZ;
                    state.IsVisible = true;
                    state.WasLit = false;
                    state.FrameCount = 0;
                    state.ColorIndex = this.random.Next(30, 45);
                    this.pickups[i] = state;
                    this.deathCount++;
                }
                else if (state.EndIndex == this.currentRoute && state.WasVisible)
                {
                    this.queuedAhead++;
                }
            }
        }

        public void SetVolume(float elapsed)
        {
            if (this.gauges.Count == 0)
            {
                return;
            }
            bool stopped = Math.Abs(this.brightness) < 1f;
            for (int i = 0; i < this.pickups.Count; i++)
            {
                SimulationState state = this.pickups[i];
                int door = MathHelper.Clamp(state.LayerIndex, 0, this.gauges.Count - 1);
                bool doorOpen = stopped && this.gauges[door].IsOpen();
                if (state.StartIndex == this.currentRoute && state.IsVisible && !state.WasVisible && !state.WasLit)
                {
                    Vector3 entrance = this.gauges[door].PivotOffset;
                    entrance.Y = state.LastPosition.Y;
                    state.Pitch = Vector3.Distance(state.LastPosition, entrance);
                    state.OffsetZ = GeometryUtil.ComputeBearing(state.LastPosition, entrance);
                    if (state.Pitch < 20f)
                    {
                        state.FrameCount = 1;
                        if (doorOpen)
                        {
                            state.WasVisible = true;
                            state.IsVisible = false;
                            this.occupiedSlots++;
                            this.deathCount--;
                        }
                    }
                    else if (stopped)
                    {
                        state.Walk(state.ColorIndex, elapsed, this.inputHandler, 0f);
                    }
                }
                else if (state.EndIndex == this.currentRoute && state.WasVisible && doorOpen)
                {
                    state.WasVisible = false;
                    state.WasLit = true;
                    state.IsVisible = true;
                    state.LastPosition = this.gauges[door].PivotOffset;
                    state.OffsetZ = this.cabRotation.Y + (this.gauges[door].StartMode == 1 ? 90f : -90f);
                    state.OffsetY = state.OffsetZ;
                    state.Pitch = 80f;
                    this.queuedAhead--;
                    this.occupiedSlots--;
                }
                else if (state.WasLit && state.IsVisible && !state.WasVisible)
                {
                    if (state.Pitch > 0f)
                    {
                        state.Walk(state.ColorIndex, elapsed, this.inputHandler, 0f);
                    }
                    else
                    {
                        state.IsVisible = false;
                    }
                }
                this.pickups[i] = state;
            }
        }

        public void SetEnabled(bool skip)
        {
            bool outside = this.context.Camera.typ != JalnoNex.Kamera.CameraType.Kabina || this.context.Camera.pohledLeveZrcatko || this.context.Camera.pohledPraveZrcatko;
            if (skip || !outside)
            {
                return;
            }
            for (int i = 0; i < this.gauges.Count; i++)
            {
                AnimatedProp leafSet = this.gauges[i];
                Matrix mainLeaf;
                Matrix secondaryLeaf;
                if (leafSet.AnimationMode == 1 || leafSet.AnimationMode == 3)
                {
                    Vector3 mainPosition = leafSet.AnimationMode == 3 ? leafSet.MainPivot : leafSet.MainStartPos + leafSet.MainPivot;
                    Vector3 secondaryPosition = leafSet.AnimationMode == 3 ? leafSet.SecondaryPivot : leafSet.SecondaryStartPos + leafSet.SecondaryPivot;
                    mainLeaf = GeometryUtil.RotationYDegrees(leafSet.MainAngle + 90f) * Matrix.CreateTranslation(mainPosition);
                    secondaryLeaf = GeometryUtil.RotationYDegrees(leafSet.SecondaryAngle - 270f) * Matrix.CreateTranslation(secondaryPosition);
                }
                else
                {
                    mainLeaf = Matrix.CreateTranslation(leafSet.MainStartPos + new Vector3(-leafSet.MainSlide, 0f, leafSet.MainPivot.Z));
                    secondaryLeaf = Matrix.CreateTranslation(leafSet.SecondaryStartPos + new Vector3(leafSet.SecondarySlide, 0f, leafSet.SecondaryPivot.Z));
                }
                if (leafSet.MainModel != null)
                {
                    this.DrawModel(leafSet.MainModel, mainLeaf * this.bones[0]);
                }
                if (leafSet.SecondaryModel != null)
                {
                    this.DrawModel(leafSet.SecondaryModel, secondaryLeaf * this.bones[0]);
                }
            }
        }

        public void Unload()
        {
            this.context.Camera.rotaceVozidla = this.cabRotation;
            this.context.Camera.poziceVozidla = this.cabPosition;
            if (this.context.Camera.pocetSnimkuGenerovaniZrcatka > 0)
            {
                for (int i = 0; i < this.cameraRig.Sliders.Count; i++)
                {
                    PartData mirror = this.cameraRig.Sliders[i];
                    if (mirror.Layer == 0)
                    {
                        Vector3 offset = mirror.Group == 1 ? this.contactNormal : this.angularVelocity;
                        mirror.Position = (Matrix.CreateTranslation(offset) * this.bones[0]).Translation;
                        this.context.Camera.NastavitPoziciKamery(mirror.Position, i + 1);
                        mirror.Target = this.cameraRig.GetSliderOffset(mirror.Position, mirror.Group, mirror.Scale, this.cabRotation.Y, mirror.Rotation);
                        this.context.Camera.NastavitCilKamery(mirror.Target, i + 1);
                    }
                }
            }
            if (this.context.Camera.pohledLeveZrcatko || this.context.Camera.pohledSberace)
            {
                this.context.Camera.poziceLeveZrcatko = (Matrix.CreateTranslation(this.angularVelocity) * this.bones[0]).Translation;
            }
            if (this.context.Camera.pohledPraveZrcatko)
            {
                this.context.Camera.pozicePraveZrcatko = (Matrix.CreateTranslation(this.contactNormal) * this.bones[0]).Translation;
            }
            if (this.context.Camera.typ == JalnoNex.Kamera.CameraType.Kabina)
            {
                this.context.Camera.poziceRidice = (Matrix.CreateTranslation(this.cameraRig.StartPosition) * this.bones[0]).Translation;
            }
        }

        public bool IsRunning()
        {
            return this.interaction.isRunning;
        }

        public void SetActive(bool running)
        {
            this.interaction.isRunning = running;
        }

        public string GetTitle()
        {
            return string.Format(StringTable.StatusFormat(), new object[]
            {
                this.dayCounter,
                Math.Max(this.coolantLevel, 0f),
                Math.Max(this.brakeForce, 0f),
                Math.Max(this.airPressure, 0f),
                Math.Max(this.fuelLevel2, 0f),
                Math.Max(this.moodLevel, 0f),
                Math.Max(this.cameraDistance, 0f),
                Math.Max(this.boilerHeat, 0f),
                Math.Max(this.boilerPressure, 0f),
                Math.Max(this.headingAngle, 0f),
                this.hitCount,
                this.frameCounter
            });
        }
    }
}
