using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Resources;
using Scenery;
using Simulation;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    [CollectionDefinition("shares StringTable.Cache", DisableParallelization = true)]
    public class SharesStringTableCache
    {
    }

    [Collection("shares StringTable.Cache")]
    public class VehicleTests
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static T BuiltUpToItsFirstDeviceUse<T>(params object[] constructorArguments)
        {
            var built = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            try
            {
                typeof(T).GetConstructors(Members)[0].Invoke(built, constructorArguments);
            }
            catch (TargetInvocationException)
            {
            }
            return built;
        }

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Members).GetValue(owner);
        }

        static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, Members).SetValue(owner, value);
        }

        static readonly Type SoundPlayingNowhere = SoundInstanceWithPlayAsNoOp();

        static Type SoundInstanceWithPlayAsNoOp()
        {
            var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("SoundPlayingNowhere"), AssemblyBuilderAccess.Run).DefineDynamicModule("SoundPlayingNowhere");
            var type = module.DefineType("SoundPlayingNowhere", TypeAttributes.Public, typeof(SoundEffectInstance));
            var play = type.DefineMethod("Play", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(void), Type.EmptyTypes);
            play.GetILGenerator().Emit(OpCodes.Ret);
            return type.CreateType();
        }

        static SoundEffectInstance SoundWithoutAudioDevice()
        {
            return (SoundEffectInstance)RuntimeHelpers.GetUninitializedObject(SoundPlayingNowhere);
        }

        static void AddSounds(Dictionary<string, SoundEffectInstance> sounds, params string[] keys)
        {
            foreach (string key in keys)
                sounds[key] = SoundWithoutAudioDevice();
        }

        sealed class Surroundings
        {
            public readonly SimulationContext Context = new SimulationContext(1.6f, 2000f);
            public readonly JoystickInput Joystick;
            public readonly GameHost Host;
            public readonly HudRenderer Hud;
            public readonly CabinScreen Cabin;
            public readonly TerrainMap Terrain;
            public readonly GameScreen Screen;
            public readonly SceneRenderer Scene;

            public Surroundings(int doors)
            {
                Joystick = new JoystickInput(Context);
                Host = new GameHost(null, null, new CryptoHelper(), Context, Joystick);
                Host.ControlMode = 1;
                Hud = BuiltUpToItsFirstDeviceUse<HudRenderer>(null, null, Context, Vector2.Zero);
                SetField(Hud, "context", Context);
                SetField(Hud, "soundError", SoundWithoutAudioDevice());
                SetField(Hud, "soundInfo", SoundWithoutAudioDevice());
                Hud.layerCodes = new ushort[doors];
                Cabin = BuiltUpToItsFirstDeviceUse<CabinScreen>(null, null, Context, Host);
                Terrain = new TerrainMap(null, null, Context);
                Screen = new GameScreen(null, null, Host, Context, null);
                Scene = new SceneRenderer(null, null, Context, Host, Hud, Cabin);
            }
        }

        static DrivingScreen RunningBus(params AnimatedProp[] doors)
        {
            var around = new Surroundings(doors.Length);
            var bus = BuiltUpToItsFirstDeviceUse<DrivingScreen>(new object[8]);
            SetField(bus, "gameScreen", around.Screen);
            SetField(bus, "host", around.Host);
            SetField(bus, "resources", around.Context);
            SetField(bus, "hud", around.Hud);
            SetField(bus, "joystick", around.Joystick);
            SetField(bus, "terrain", around.Terrain);
            SetField(bus, "cabinScreen", around.Cabin);
            SetField(bus, "sceneData", around.Scene);
            SetField(bus, "inputHandler", LightsFrom(""));
            SetField(bus, "vehicleSounds", BuiltUpToItsFirstDeviceUse<VehicleSoundPlayer>('a', "", 0, 0));
            SetField(bus, "reverseBeepSound", SoundWithoutAudioDevice());
            SetField(bus, "idleSound", SoundWithoutAudioDevice());
            var sounds = Field<Dictionary<string, SoundEffectInstance>>(bus, "SoundCache");
            AddSounds(sounds, StringTable.aIA(), StringTable.aHM(), StringTable.aIC(), StringTable.ahC(), StringTable.ahr(), StringTable.aIB(), StringTable.ahA(), StringTable.aha(), StringTable.ahB(), StringTable.ahb());
            Field<List<AnimatedProp>>(bus, "ProjectileList").AddRange(doors);
            foreach (AnimatedProp door in doors)
                AddSounds(sounds, door.MainLabel, door.SecondaryLabel, door.TertiaryLabel);
            SetField(bus, "BoundingVolume", new BoundingSphere(Vector3.Zero, 50f));
            SetField(bus, "displaysInitialized", true);
            SetField(bus, "Effects", new SceneState[0]);
            SetField(bus, "Counters", new[] { 200, 400, 800 });
            SetField(bus, "gearCount", 3);
            SetField(bus, "IsPaused2", true);
            SetField(bus, "powerFactor", 1400f);
            SetField(bus, "brakeFactor", 1.5f);
            SetField(bus, "hasStopBrake", true);
            SetField(bus, "Timer", 100f);
            SetField(bus, "Remaining", 100f);
            SetField(bus, "tankCapacity", (short)200);
            SetField(bus, "scrollX", 100f);
            SetField(bus, "engineRunning", true);
            SetField(bus, "handbrakeOn", false);
            SetField(bus, "ignitionStage", 1);
            SetField(bus, "direction", 1);
            SetField(bus, "gear", 1);
            return bus;
        }

        static AnimatedProp FrontDoor()
        {
            AnimatedProp door = BuiltUpToItsFirstDeviceUse<AnimatedProp>(null, new string[1], "");
            door.StartMode = 1;
            door.MainLabel = StringTable.agS() + 1;
            door.SecondaryLabel = StringTable.agT() + 1;
            door.TertiaryLabel = StringTable.agR() + 1;
            return door;
        }

        double clock;

        float Drive(IGameScreen vehicle, int steps, params Keys[] keys)
        {
            for (int i = 0; i < steps; i++)
            {
                clock += 0.1;
                vehicle.HandleInput(new GameTime(TimeSpan.FromSeconds(clock), TimeSpan.FromSeconds(0.1)), new KeyboardState(keys), new MouseState(), 0.1f);
            }
            return Field<float>(vehicle, vehicle is DrivingScreen2 ? "delayTime" : vehicle is GameScene ? "nearestDistance" : "speed");
        }

        void Press(IGameScreen vehicle, Keys key)
        {
            Drive(vehicle, 1, key);
            Drive(vehicle, 1);
        }

        int FineForAFiftyLimitOver200Metres(IGameScreen vehicle, string screenField, string contextField, string positionField, string scoreField, int seconds)
        {
            var sectionEnd = new Vector3(0f, 0f, -200f * 39.36f);
            var section = Field<List<ColliderShape>>(Field<GameScreen>(vehicle, screenField), "decals");
            section.Add(new ColliderShape { Id = 2, Kind = 200, Bounds = new BoundingSphere(Vector3.Zero, 100f) });
            section.Add(new ColliderShape { Id = 1, Kind = 50, Bounds = new BoundingSphere(sectionEnd, 100f) });
            var gameClock = Field<SimulationContext>(vehicle, contextField).Clock;
            gameClock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, 0 });
            Drive(vehicle, 10);
            SetField(vehicle, positionField, sectionEnd);
            gameClock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, seconds });
            int scoreBefore = Field<int>(vehicle, scoreField);
            Drive(vehicle, 10);
            return scoreBefore - Field<int>(vehicle, scoreField);
        }

        static Signal2 LightsFrom(string vehicleFile)
        {
            return new Signal2(new SimulationContext(1.6f, 2000f), null, new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(vehicleFile))), "", false);
        }

        [Fact]
        public void BusSpeedRisesOnThrottleThenBrakesToAStandstillAndStaysThere()
        {
            DrivingScreen bus = RunningBus();
            float first = Drive(bus, 2, Keys.Up);
            float later = Drive(bus, 1, Keys.Up);
            Assert.True(first > 0f && later > first, first + " then " + later);
            Assert.Equal(0f, Drive(bus, 40, Keys.Down));
            Assert.Equal(0f, Drive(bus, 1, Keys.Down));
            Assert.Equal(0f, Drive(bus, 20));
        }

        [Fact]
        public void BusAutomaticGearboxShiftsUpThroughItsGearsAndHoldsTheTopGearsSpeed()
        {
            DrivingScreen bus = RunningBus();
            var gears = new List<int> { Field<int>(bus, "gear") };
            for (int step = 0; step < 120; step++)
            {
                Drive(bus, 1, Keys.Up);
                if (Field<int>(bus, "gear") != gears[gears.Count - 1])
                    gears.Add(Field<int>(bus, "gear"));
            }
            Assert.Equal(new[] { 1, 2, 3 }, gears);
            Assert.Equal(800f + 150f, Field<float>(bus, "speed"));
        }

        [Theory]
        [InlineData(16, 0)]
        [InlineData(13, 600)]
        [InlineData(12, 1000)]
        [InlineData(10, 2500)]
        [InlineData(5, 10000)]
        public void BusPassingATimedSectionIsFinedByItsExcessOverTheLimit(int secondsFor200Metres, int fine)
        {
            Assert.Equal(fine, FineForAFiftyLimitOver200Metres(RunningBus(), "gameScreen", "resources", "position", "lapCount", secondsFor200Metres));
        }

        [Fact]
        public void BusFrontDoorOpensOnlyAtAStandstillAndWhileOpenHoldsTheBusOnTheStopBrake()
        {
            AnimatedProp door = FrontDoor();
            DrivingScreen bus = RunningBus(door);
            Drive(bus, 3, Keys.Up);
            Press(bus, Keys.N);
            Assert.False(door.IsOpen());
            Drive(bus, 40, Keys.Down);
            Press(bus, Keys.N);
            Assert.True(door.IsOpen());
            Press(bus, Keys.Space);
            Assert.True(Field<bool>(bus, "stopBrakeOn"));
            Assert.Equal(0f, Drive(bus, 20, Keys.Up));
        }

        [Fact]
        public void BusOpeningItsDoorAtTheFinalStopEarnsTheLinesPointsLessItsPenalty()
        {
            DrivingScreen bus = RunningBus(FrontDoor());
            Field<List<ActorState>>(Field<GameScreen>(bus, "gameScreen"), "Stations").Add(new ActorState { Health = 12, Name = "Sídliště", Heading = new Vector3(-100, 0, 100), Target = new Vector3(100, 0, -100) });
            SetField(bus, "lineName", "2");
            SetField(bus, "lineVariant", "A");
            SetField(bus, "Level", 12);
            SetField(bus, "delayMinutes", (ushort)4);
            SetField(bus, "Scores", new int[6]);
            Field<SimulationContext>(bus, "resources").IsDirty = true;
            SetField(Field<CabinScreen>(bus, "cabinScreen"), "alarmSound", SoundWithoutAudioDevice());
            SetField(Field<CabinScreen>(bus, "cabinScreen"), "stopCount", (ushort)1);
            SetField(Field<HudRenderer>(bus, "hud"), "soundInfo", SoundWithoutAudioDevice());
            Press(bus, Keys.N);
            Assert.Equal(16, Field<ushort>(bus, "maxDelay"));
            Assert.Equal(16, Field<int>(bus, "frameIndex"));
        }

        [Fact]
        public void BusStopBrakeCatchesAHardStopAndThrottleReleasesItUnlessTheDriverSetIt()
        {
            DrivingScreen bus = RunningBus();
            Drive(bus, 3, Keys.Up);
            Drive(bus, 40, Keys.Down);
            Assert.True(Field<bool>(bus, "stopBrakeOn"));
            Assert.True(Drive(bus, 3, Keys.Up) > 0f);
            Assert.False(Field<bool>(bus, "stopBrakeOn"));
            Drive(bus, 40, Keys.Down);
            Press(bus, Keys.Space);
            Assert.False(Field<bool>(bus, "stopBrakeOn"));
            Press(bus, Keys.Space);
            Drive(bus, 3, Keys.Up);
            Assert.True(Field<bool>(bus, "stopBrakeOn"));
        }

        [Fact]
        public async System.Threading.Tasks.Task BusSeekingAPlaceForANewPassengerAtAStopWhoseStripIsFullGivesUp()
        {
            DrivingScreen bus = RunningBus();
            foreach (float across in new[] { 20f, 60f })
                Field<List<SimulationState>>(bus, "EffectList").Add(new SimulationState { IsVisible = true, LastPosition = new Vector3(-across, 6f, -40f) });
            var search = System.Threading.Tasks.Task.Run(() => bus.FindSpawnPosition(0f, 0f, 41, 0f));
            Assert.Same(search, await System.Threading.Tasks.Task.WhenAny(search, System.Threading.Tasks.Task.Delay(5000)));
        }

        [Fact]
        public void ArticulatedBusWithoutAMiddleJointDrivesWithItsRearSection()
        {
            DrivingScreen bus = RunningBus();
            SetField(bus, "Effects", new[] { new SceneState { IsBlocked = true }, new SceneState { LaneIndex = 1, IsBlocked = true }, new SceneState { LaneIndex = 3 } });
            SetField(bus, "isArticulated", true);
            SetField(bus, "Weights", new float[] { 0f, 1f, 50f, -150f });
            SetField(bus, "Heights", new float[2]);
            SetField(bus, "BindPoses", new Matrix[2]);
            Drive(bus, 1);
            Assert.NotEqual(Vector3.Zero, Field<Vector3>(bus, "trailerPosition"));
        }

        static DrivingScreen2 RunningTrolleybus(params AnimatedProp[] doors)
        {
            var around = new Surroundings(doors.Length);
            var trolleybus = BuiltUpToItsFirstDeviceUse<DrivingScreen2>(new object[9]);
            SetField(trolleybus, "meshRenderer", around.Screen);
            SetField(trolleybus, "inputState", around.Host);
            SetField(trolleybus, "context", around.Context);
            SetField(trolleybus, "inputHandler", around.Terrain);
            SetField(trolleybus, "interaction", around.Cabin);
            SetField(trolleybus, "messages", around.Hud);
            SetField(trolleybus, "controlSettings", around.Joystick);
            SetField(trolleybus, "distanceGauge", BuiltUpToItsFirstDeviceUse<DistanceGauge>(null, null, around.Context, null, around.Terrain));
            SetField(trolleybus, "actorController", LightsFrom(""));
            SetField(trolleybus, "cameraRig", around.Scene);
            SetField(trolleybus, "audioManager", BuiltUpToItsFirstDeviceUse<VehicleSoundPlayer>('a', "", 0, 0));
            var polesOnTheWire = Field<List<MirrorSetup>>(trolleybus, "actorDefinitions");
            polesOnTheWire.Add(new MirrorSetup { IsVisible = true });
            polesOnTheWire.Add(new MirrorSetup { IsVisible = true });
            SetField(trolleybus, "isDrifting", true);
            var sounds = Field<Dictionary<string, SoundEffectInstance>>(trolleybus, "soundInstances2");
            AddSounds(sounds, StringTable.aIA(), StringTable.aHM(), StringTable.aIC(), StringTable.aiB(), StringTable.ahC(), StringTable.ahr(), StringTable.aIB(), StringTable.ahA(), StringTable.aha(), StringTable.ahB(), StringTable.ahb());
            AddSounds(sounds, StringTable.aIY(), StringTable.aJs(), StringTable.aIw());
            Field<List<AnimatedProp>>(trolleybus, "gauges").AddRange(doors);
            foreach (AnimatedProp door in doors)
                AddSounds(sounds, door.MainLabel, door.SecondaryLabel, door.TertiaryLabel);
            SetField(trolleybus, "boundingVolume", new BoundingSphere(Vector3.Zero, 50f));
            SetField(trolleybus, "lightParts", new SceneState[0]);
            SetField(trolleybus, "ranking", new[] { 600 });
            SetField(trolleybus, "countdown", 1);
            SetField(trolleybus, "accelerationRate", 1400f);
            SetField(trolleybus, "speedMultiplier", 1.5f);
            SetField(trolleybus, "coolantLevel", 100f);
            SetField(trolleybus, "brakeApplied", false);
            SetField(trolleybus, "isHeadlampAuto", true);
            SetField(trolleybus, "isReversing", true);
            SetField(trolleybus, "crashCount", 1);
            return trolleybus;
        }

        [Fact]
        public void TrolleybusSpeedRisesOnThrottleThenBrakesToAStandstillAndStaysThere()
        {
            DrivingScreen2 trolleybus = RunningTrolleybus();
            float first = Drive(trolleybus, 2, Keys.Up);
            float later = Drive(trolleybus, 1, Keys.Up);
            Assert.True(first > 0f && later > first, first + " then " + later);
            Assert.Equal(0f, Drive(trolleybus, 60, Keys.Down));
            Assert.Equal(0f, Drive(trolleybus, 1, Keys.Down));
            Assert.Equal(0f, Drive(trolleybus, 20));
        }

        [Fact]
        public void TrolleybusFrontDoorOpensOnlyAtAStandstillAndKeepsTheStopBrakeOnWhileOpen()
        {
            AnimatedProp door = FrontDoor();
            DrivingScreen2 trolleybus = RunningTrolleybus(door);
            Drive(trolleybus, 3, Keys.Up);
            Press(trolleybus, Keys.N);
            Assert.False(door.IsOpen());
            Drive(trolleybus, 60, Keys.Down);
            Press(trolleybus, Keys.N);
            Assert.True(door.IsOpen());
            Press(trolleybus, Keys.Space);
            Drive(trolleybus, 3, Keys.Up);
            Assert.True(Field<bool>(trolleybus, "bellStarted"));
        }

        [Fact]
        public void TrolleybusPassingATimedSectionIsFinedByItsExcessOverTheLimit()
        {
            Assert.Equal(1000, FineForAFiftyLimitOver200Metres(RunningTrolleybus(), "meshRenderer", "context", "cabPosition", "difficulty", 12));
        }

        [Fact]
        public void TrolleybusStopBrakeCatchesAHardStopAndThrottleReleasesItUnlessTheDriverSetIt()
        {
            DrivingScreen2 trolleybus = RunningTrolleybus();
            Drive(trolleybus, 3, Keys.Up);
            Drive(trolleybus, 60, Keys.Down);
            Assert.True(Field<bool>(trolleybus, "bellStarted"));
            Assert.True(Drive(trolleybus, 3, Keys.Up) > 0f);
            Assert.False(Field<bool>(trolleybus, "bellStarted"));
            Drive(trolleybus, 60, Keys.Down);
            Press(trolleybus, Keys.Space);
            Assert.False(Field<bool>(trolleybus, "bellStarted"));
            Press(trolleybus, Keys.Space);
            Drive(trolleybus, 3, Keys.Up);
            Assert.True(Field<bool>(trolleybus, "bellStarted"));
        }

        [Fact]
        public void TrolleybusWhosePolesLeftTheWireDrivesAgainOnceTheyAreBackOnIt()
        {
            DrivingScreen2 trolleybus = RunningTrolleybus();
            AddSounds(Field<Dictionary<string, SoundEffectInstance>>(trolleybus, "soundInstances2"), StringTable.aIT(), StringTable.aIU());
            SetField(trolleybus, "bestLap", 2);
            Field<List<PlacedModel>>(trolleybus, "boneBindings").Add(new PlacedModel { Label = "" });
            var poles = Field<List<MirrorSetup>>(trolleybus, "actorDefinitions");
            poles[0] = new MirrorSetup { IsVisible = false };
            Drive(trolleybus, 3);
            Assert.Equal(0f, Drive(trolleybus, 5, Keys.Up));
            poles[0] = new MirrorSetup { IsVisible = true };
            Assert.True(Drive(trolleybus, 5, Keys.Up) > 0f);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, false)]
        [InlineData(2, true)]
        public void TrolleybusPolesEachOnItsOwnWireTakeTheWayTheSampleSwitchIsSetTo(int setting, bool branch)
        {
            var wire = BuiltUpToItsFirstDeviceUse<DistanceGauge>(null, null, new SimulationContext(1.6f, 2000f), null, new TerrainMap(null, null, null) { HeightLookupDisabled = true });
            wire.Load(File.ReadAllText(StringTableTests.RepoFile("Data/Routes/ukazka/rt.txt")).Split('|')[3]);
            wire.SetSwitch(setting, new Vector3(13697f, 0f, -400f));
            foreach (bool positive in new[] { true, false })
            {
                var poleBase = new Vector3(positive ? 13685.192f : 13708.808f, 121f, 150f);
                int span = -1;
                Vector3 contact = Vector3.Zero;
                for (; poleBase.Z < 600f; poleBase.Z += 0.25f)
                {
                    Vector3 found = wire.FindContact(out int onSpan, out float along, positive, poleBase, span, 236f, 180f, false, Vector3.Zero, 0f);
                    if (onSpan == -1)
                        found = wire.FindContact(out onSpan, out along, positive, poleBase, -1, 236f, 180f, true, contact, 0f);
                    span = onSpan;
                    contact = found;
                }
                Assert.InRange(poleBase.X - contact.X, branch ? 15f : -0.01f, branch ? 25f : 0.01f);
            }
        }

        static EntityQueries StraightTrack(EntityQueries world)
        {
            Type nodeType = typeof(EntityQueries).GetNestedType("LaneNode", BindingFlags.NonPublic);
            Array nodes = Array.CreateInstance(nodeType, 1);
            object node = Activator.CreateInstance(nodeType, true);
            SetField(node, "Length", 1000000f);
            SetField(node, "End", new Vector3(0f, 0f, -1000000f));
            SetField(node, "Direction", new Vector3(0f, 0f, -1f));
            SetField(node, "Start", new Vector3(0f, 0f, -999999f));
            nodes.SetValue(node, 0);
            SetField(world, "heights", nodes);
            return world;
        }

        static GameScene RunningTram(params ObjectSettings[] doors)
        {
            var around = new Surroundings(doors.Length);
            var tram = BuiltUpToItsFirstDeviceUse<GameScene>(new object[10]);
            SetField(tram, "cameraController", around.Cabin);
            SetField(tram, "actorManager", around.Scene);
            SetField(tram, "hud", around.Terrain);
            SetField(tram, "scoreKeeper", around.Joystick);
            SetField(tram, "indexer", around.Screen);
            SetField(tram, "feed", around.Host);
            SetField(tram, "config", around.Hud);
            SetField(tram, "environment", around.Context);
            SetField(tram, "distanceScaler", StraightTrack(BuiltUpToItsFirstDeviceUse<EntityQueries>(null, around.Context, null, around.Screen, around.Host, around.Terrain, null)));
            Field<List<ParticleEmitter>>(tram, "landmarks").Add(new ParticleEmitter { Size = new Vector2(100f, 40f), Sequence = new int[4] });
            Field<List<ModelDefinition>>(tram, "carriages").Add(new ModelDefinition());
            var sounds = Field<Dictionary<string, SoundEffectInstance>>(tram, "soundsByName");
            for (char soundLoadLevelAddsForEveryTrain = 'a'; soundLoadLevelAddsForEveryTrain <= 'x'; soundLoadLevelAddsForEveryTrain++)
                AddSounds(sounds, (string)typeof(StringTable).GetMethod("aK" + soundLoadLevelAddsForEveryTrain).Invoke(null, null));
            Field<List<ObjectSettings>>(tram, "doors").AddRange(doors);
            SetField(tram, "soundInstances", Array.ConvertAll(doors, door => SoundWithoutAudioDevice()));
            SetField(tram, "musicInstances", Array.ConvertAll(doors, door => SoundWithoutAudioDevice()));
            SetField(tram, "timerA", 3.5f);
            SetField(tram, "phaseA", 30000);
            SetField(tram, "mainSwitchPosition", (ushort)2);
            SetField(tram, "reverserPosition", (ushort)1);
            return tram;
        }

        [Fact]
        public void TramSpeedRisesOnThrottleThenBrakesToAStandstillAndStaysThere()
        {
            GameScene tram = RunningTram();
            float first = Drive(tram, 2, Keys.Up);
            float later = Drive(tram, 1, Keys.Up);
            Assert.True(first > 0f && later > first, first + " then " + later);
            Assert.Equal(0f, Drive(tram, 30, Keys.Down));
            Assert.Equal(0f, Drive(tram, 1, Keys.Down));
            Assert.Equal(0f, Drive(tram, 20));
        }

        [Fact]
        public void TramFrontDoorsOpenOnlyAtAStandstillAndBlockTractionWhileOpen()
        {
            var door = new ObjectSettings { MeshIndex = 1, Acceleration = 1f, Scale = 2f };
            GameScene tram = RunningTram(door);
            Drive(tram, 15, Keys.Up);
            Press(tram, Keys.N);
            Assert.False(door.IsVisible);
            Drive(tram, 60, Keys.Down);
            Press(tram, Keys.N);
            Assert.True(door.IsVisible);
            Press(tram, Keys.Space);
            Assert.True(Field<bool>(tram, "stopBrakeOn"));
            Assert.Equal(0f, Drive(tram, 20, Keys.Up));
        }

        [Fact]
        public void TramPassingATimedSectionIsFinedByItsExcessOverTheLimit()
        {
            Assert.Equal(1000, FineForAFiftyLimitOver200Metres(RunningTram(), "indexer", "environment", "positionF", "score", 12));
        }

        [Fact]
        public void TramStopBrakeCatchesAHardStopAndThrottleReleasesIt()
        {
            GameScene tram = RunningTram();
            Drive(tram, 15, Keys.Up);
            Drive(tram, 60, Keys.Down);
            Assert.True(Field<bool>(tram, "stopBrakeOn"));
            Assert.True(Drive(tram, 3, Keys.Up) > 0f);
            Assert.False(Field<bool>(tram, "stopBrakeOn"));
        }

        [Fact]
        public void TramWhoseOnlyDoorIsNotOnTheSideDoorSideNamesServesAStop()
        {
            GameScene tram = RunningTram(new ObjectSettings { MeshIndex = 0 });
            typeof(GameHost).GetMethod("SetSetting", Members).Invoke(Field<GameHost>(tram, "feed"), new object[] { StringTable.SettingDoorSide(), "1" });
            tram.AssignRoutes(true);
            Assert.Equal(0, tram.FindNearestVehicle(Vector3.Zero));
        }

        [Fact]
        public void EachVehiclesLineRunsOnlyToTheStopsTheRouteStillHolds()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jn_route_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Lines"));
            try
            {
                File.WriteAllText(Path.Combine(folder, "Lines", "1-A.txt"), "0/1/Konečná/-/Náměstí\n1/1:2:3\n3/3:4/3:4/3:4");
                File.WriteAllText(Path.Combine(folder, "Lines", "2-X.txt"), "0/2/Sídliště/-/U Trati\n1/11:12:13\n3/3:3/3:3/3:3");
                GameScene tram = RunningTram();
                DrivingScreen bus = RunningBus();
                DrivingScreen2 trolleybus = RunningTrolleybus();
                foreach (var (vehicle, host, screen) in new (object, string, string)[] { (tram, "feed", "indexer"), (bus, "host", "gameScreen"), (trolleybus, "inputState", "meshRenderer") })
                {
                    Field<GameHost>(vehicle, host).LoadRouteInfo(Path.GetRelativePath(Field<GameHost>(vehicle, host).ResolvePath("Routes"), folder));
                    Field<List<ParticleData>>(Field<GameScreen>(vehicle, screen), "Timetable").AddRange(new[] { new ParticleData { Lifetime = 1, TextureName = "Západní" }, new ParticleData { Lifetime = 3, TextureName = "Konečná" } });
                    Field<List<ActorState>>(Field<GameScreen>(vehicle, screen), "Stations").AddRange(new[] { new ActorState { Health = 11, Name = "U Trati" }, new ActorState { Health = 13, Name = "Sídliště" } });
                }
                foreach (Action load in new Action[] { () => tram.FormatText("1", true, "A"), () => bus.FormatText("2", true, "X"), () => trolleybus.FormatText("2", true, "X") })
                {
                    try
                    {
                        load();
                    }
                    catch (Exception loadPastTheStops) when (loadPastTheStops is NullReferenceException || loadPastTheStops is NoAudioHardwareException)
                    {
                    }
                }
                Assert.Equal(new[] { "Západní", "Konečná" }, Field<List<FileTimestamp>>(tram, "arrivals").ConvertAll(arrival => arrival.FileName));
                foreach (var (vehicle, stops) in new (object, string)[] { (bus, "ActorList"), (trolleybus, "landmarks") })
                    Assert.Equal(new[] { "U Trati", "Sídliště" }, System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<object>(Field<System.Collections.IList>(vehicle, stops)), stop => stop.GetType().GetField("Label").GetValue(stop)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TramStandingInABlockHoldsItAndItsNextTrackPieceLetsTheTrainsItStoppedGoOn()
        {
            GameScene tram = RunningTram();
            EntityQueries world = Field<EntityQueries>(tram, "distanceScaler");
            Field<List<EntityQueries.EntityRecord>>(world, "trains").Add(new EntityQueries.EntityRecord { Kind = -1 });
            Type blockType = typeof(EntityQueries).GetNestedType("Beacon", BindingFlags.NonPublic);
            object block = Activator.CreateInstance(blockType, true);
            SetField(block, "Indices", new[] { 0 });
            SetField(block, "Count", -2);
            SetField(block, "Level", -1);
            Array blocks = Array.CreateInstance(blockType, 1);
            blocks.SetValue(block, 0);
            SetField(world, "segments", blocks);
            Drive(tram, 2);
            Assert.Equal(-1, Field<int>(block, "Count"));

            var stopped = new EntityQueries.EntityRecord { Kind = 0, Slot = 5, Team = 5 };
            Field<List<EntityQueries.EntityRecord>>(world, "trains").Add(stopped);
            SetField(block, "Hidden", false);
            Array track = Field<Array>(world, "heights");
            Array twoPieces = Array.CreateInstance(track.GetType().GetElementType(), 2);
            twoPieces.SetValue(track.GetValue(0), 1);
            twoPieces.SetValue(Activator.CreateInstance(track.GetType().GetElementType(), true), 0);
            SetField(twoPieces.GetValue(0), "Id", 1);
            SetField(twoPieces.GetValue(0), "Length", 1f);
            SetField(world, "heights", twoPieces);
            Drive(tram, 3, Keys.Up);
            Assert.True(stopped.IsLoaded && Field<bool>(block, "Hidden"));
        }

        [Fact]
        public void TramAtACabChangeTurnsRoundOntoTheLinkedTrackOnEnter()
        {
            GameScene tram = RunningTram();
            EntityQueries world = Field<EntityQueries>(tram, "distanceScaler");
            Array track = Field<Array>(world, "heights");
            Array linked = Array.CreateInstance(track.GetType().GetElementType(), 2);
            linked.SetValue(track.GetValue(0), 0);
            linked.SetValue(Activator.CreateInstance(track.GetType().GetElementType(), true), 1);
            SetField(linked.GetValue(1), "Position", new Vector3(0f, 0f, -1000f));
            SetField(linked.GetValue(1), "End", new Vector3(0f, 0f, 1000f));
            SetField(linked.GetValue(1), "Length", 2000f);
            SetField(world, "heights", linked);
            typeof(EntityQueries).GetMethod("LoadTrackRecord", Members).Invoke(world, new object[] { new[] { "x", "10", "1", "0", "0" } });
            SetField(Field<HudRenderer>(tram, "config"), "popupTitle", "shown");
            Drive(tram, 12);
            Press(tram, Keys.Enter);
            Assert.Equal(1, Field<List<ParticleEmitter>>(tram, "landmarks")[0].Capacity);
        }

        static string Entry(string kind, params string[] keysAndValues)
        {
            var entry = new System.Text.StringBuilder(kind);
            for (int i = 0; i < keysAndValues.Length; i += 2)
                entry.Append(" @ ").Append(keysAndValues[i]).Append(" = ").Append(keysAndValues[i + 1]).Append(StringTable.Text102());
            return entry.ToString();
        }

        [Fact]
        public void BusDestinationBoardEntryOfTheVehicleFileBecomesItsDisplay()
        {
            DrivingScreen bus = RunningBus();
            bus.ParseEntry(Entry(StringTable.Text2155(), StringTable.Text112(), "2", StringTable.Text103(), StringTable.Text2158(), StringTable.Text2161(), "5", StringTable.Text105(), "1", StringTable.Text106(), "2", StringTable.Text107(), "-3", StringTable.Text108(), "90", StringTable.Text2164(), "255,128,0", StringTable.Text2167(), "1,2,3"), "");
            object board = Field<System.Collections.IList>(bus, "boneNodes")[0];
            Assert.Equal((ushort)2, Field<object>(board, "Group"));
            Assert.Equal((ushort)2, Field<object>(board, "ModelId"));
            Assert.Equal((ushort)5, Field<object>(board, "MaterialId"));
            Assert.Equal(new Vector3(1f, 2f, -3f) * 39.36f, Field<object>(board, "Position"));
            Assert.Equal(new Vector3(0f, 90f, 0f), Field<object>(board, "Rotation"));
            Assert.Equal(new Color(255, 128, 0, 0), Field<object>(board, "PrimaryTint"));
            Assert.Equal(new Color(1, 2, 3, 0), Field<object>(board, "AccentTint"));
            Assert.True(Field<bool>(board, "IsTinted"));
            Assert.Equal(5f, Field<object>(board, "Scale"));
        }

        [Fact]
        public void TrolleybusPoleEntryOfTheVehicleFileBecomesItsTrolleyPole()
        {
            GeometryUtil.InitializeRandom();
            DrivingScreen2 trolleybus = BuiltUpToItsFirstDeviceUse<DrivingScreen2>(new object[9]);
            trolleybus.LoadDefinition(Entry(StringTable.Text3717(), StringTable.Text112(), "1", StringTable.Text3721(), "1", StringTable.Text3722(), "3", StringTable.Text3723(), "-2", StringTable.Text3724(), "0", StringTable.Text3725(), "4", StringTable.Text3726(), "6", StringTable.Text3727(), "-1", StringTable.Text3728(), "5", StringTable.Text3729(), "7", StringTable.Text3718(), "20", StringTable.Text3718(), "5"), "");
            MirrorSetup pole = Field<List<MirrorSetup>>(trolleybus, "actorDefinitions")[0];
            Assert.Equal((ushort)1, pole.Index);
            Assert.Equal(new Vector3(1f, 3f, -2f) * 39.36f, pole.Position);
            Assert.Equal(new Vector3(0f, 4f, 6f) * 39.36f, pole.Eye);
            Assert.Equal(new Vector3(1f, 5f, 7f) * 39.36f, pole.Up);
            Assert.Equal(25f, pole.Fov);
            Assert.True(pole.IsVisible);
        }

        [Fact]
        public void TramDisplayEntryOfTheVehicleFileBecomesItsDisplayOnItsUnit()
        {
            GameScene tram = BuiltUpToItsFirstDeviceUse<GameScene>(new object[10]);
            tram.ParseEntry(Entry(StringTable.MaterialEntryKey(), StringTable.Text112(), "2", StringTable.Text103(), StringTable.FrameType0(), StringTable.ColumnsKey(), "5", StringTable.Text105(), "1", StringTable.Text106(), "2", StringTable.Text107(), "-3", StringTable.Text108(), "90", StringTable.AmbientColorKey(), "255,128,0", StringTable.SpecularColorKey(), "1,2,3"), 1);
            MaterialData display = Field<List<MaterialData>>(tram, "signDisplays")[0];
            Assert.Equal((ushort)3, display.MipLevels);
            Assert.Equal((ushort)0, display.Frames);
            Assert.Equal((ushort)5, display.Columns);
            Assert.Equal(new Vector3(1f, 2f, -3f) * 39.36f, display.Diffuse);
            Assert.Equal(new Vector3(0f, 90f, 0f), display.Ambient);
            Assert.Equal(new Color(255, 128, 0, 0), display.AmbientColor);
            Assert.Equal(new Color(1, 2, 3, 0), display.SpecularColor);
            Assert.True(display.IsTwoSided);
            Assert.Equal(0.04f, display.Shininess);
        }

        [Fact]
        public void DoorEntryOfTheVehicleFileBecomesItsDoor()
        {
            string[] entry = Entry(StringTable.Text2126(), StringTable.Text212(), "1", StringTable.Text215(), "70", StringTable.Text221(), "1", StringTable.Text226(), "-2", StringTable.Text227(), "9", StringTable.Text228(), "door_open", StringTable.Text229(), "door_close", StringTable.Text231(), StringTable.Text140(), StringTable.Text233(), "2", StringTable.Text234(), "20").Split('@');
            AnimatedProp door = BuiltUpToItsFirstDeviceUse<AnimatedProp>(null, entry, "");
            Assert.Equal(1, door.AnimationMode);
            Assert.Equal(70f, Field<object>(door, "mainSlideRange"));
            Assert.Equal(new Vector3(39.36f, 0f, 0f), door.MainStartPos);
            Assert.Equal(new Vector3(0f, 0f, -78.72f), door.SecondaryStartPos);
            Assert.Equal(4f, Field<object>(door, "holdDelay"));
            Assert.Equal("door_open", door.MainLabel);
            Assert.Equal("door_close", door.SecondaryLabel);
            Assert.True(door.HasVariant);
            Assert.Equal(2, door.VariantIndex);
            Assert.Equal(20f, door.ActivationRange);
        }

        [Fact]
        public void LightSwitchReachesEachStepAfterItsDelayAndStaysWithinOffAndFull()
        {
            Signal2 lights = LightsFrom("");
            lights.ChangeState(false);
            lights.Update(0.4f, true);
            Assert.Equal(0, lights.GetState());
            lights.Update(0.2f, true);
            Assert.Equal(1, lights.GetState());
            lights.ChangeState(false);
            lights.ChangeState(false);
            Assert.Equal(2, lights.GetState(true));
            lights.Update(0.3f, true);
            Assert.Equal(2, lights.GetState());
            lights.ChangeState(true);
            lights.ChangeState(true);
            lights.ChangeState(true);
            Assert.Equal(0, lights.GetState(true));
            lights.Update(0.1f, true);
            Assert.Equal(0, lights.GetState());
        }
    }
}
