using System;
using System.IO;
using System.Reflection;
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

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, Members).GetValue(owner);
        }

        static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, Members).SetValue(owner, value);
        }

        static readonly Type SoundPlayingNowhere = SoundInstanceWithPlayAsNoOp();

        static Type SoundInstanceWithPlayAsNoOp()
        {
            var module = System.Reflection.Emit.AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("SoundPlayingNowhere"), System.Reflection.Emit.AssemblyBuilderAccess.Run).DefineDynamicModule("SoundPlayingNowhere");
            var type = module.DefineType("SoundPlayingNowhere", TypeAttributes.Public, typeof(SoundEffectInstance));
            var play = type.DefineMethod("Play", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(void), Type.EmptyTypes);
            play.GetILGenerator().Emit(System.Reflection.Emit.OpCodes.Ret);
            return type.CreateType();
        }

        static SoundEffectInstance SoundWithoutAudioDevice()
        {
            return (SoundEffectInstance)RuntimeHelpers.GetUninitializedObject(SoundPlayingNowhere);
        }

        static void AddSounds(System.Collections.Generic.Dictionary<string, SoundEffectInstance> sounds, params string[] keys)
        {
            foreach (string key in keys)
                sounds[key] = SoundWithoutAudioDevice();
        }

        static DrivingScreen RunningBus(params AnimatedProp[] doors)
        {
            var context = new SimulationContext(1.6f, 2000f);
            var joystick = new JoystickInput(context);
            var host = new GameHost(null, null, new CryptoHelper(), context, joystick);
            host.ControlMode = 1;
            var hud = BuiltUpToItsFirstDeviceUse<HudRenderer>(null, null, context, Vector2.Zero);
            SetField(hud, "context", context);
            SetField(hud, "soundError", SoundWithoutAudioDevice());
            hud.layerCodes = new ushort[doors.Length];
            var cabin = BuiltUpToItsFirstDeviceUse<CabinScreen>(null, null, context, host);
            var bus = BuiltUpToItsFirstDeviceUse<DrivingScreen>(new object[8]);
            SetField(bus, "gameScreen", new GameScreen(null, null, host, context, null));
            SetField(bus, "host", host);
            SetField(bus, "resources", context);
            SetField(bus, "hud", hud);
            SetField(bus, "joystick", joystick);
            SetField(bus, "terrain", new TerrainMap(null, null, context));
            SetField(bus, "cabinScreen", cabin);
            SetField(bus, "sceneData", new SceneRenderer(null, null, context, host, hud, cabin));
            SetField(bus, "inputHandler", LightsFrom(""));
            SetField(bus, "vehicleSounds", BuiltUpToItsFirstDeviceUse<VehicleSoundPlayer>('a', "", 0, 0));
            SetField(bus, "reverseBeepSound", SoundWithoutAudioDevice());
            SetField(bus, "idleSound", SoundWithoutAudioDevice());
            var sounds = (System.Collections.Generic.Dictionary<string, SoundEffectInstance>)Field(bus, "SoundCache");
            AddSounds(sounds, StringTable.aIA(), StringTable.aHM(), StringTable.aIC(), StringTable.ahC(), StringTable.ahr(), StringTable.aIB(), StringTable.ahA(), StringTable.aha(), StringTable.ahB(), StringTable.ahb());
            ((System.Collections.Generic.List<AnimatedProp>)Field(bus, "ProjectileList")).AddRange(doors);
            foreach (AnimatedProp door in doors)
                AddSounds(sounds, door.MainLabel, door.SecondaryLabel, door.TertiaryLabel);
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
            return (float)Field(vehicle, vehicle is DrivingScreen2 ? "delayTime" : vehicle is GameScene ? "nearestDistance" : "speed");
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

        void Press(IGameScreen vehicle, Keys key)
        {
            Drive(vehicle, 1, key);
            Drive(vehicle, 1);
        }

        [Theory]
        [InlineData(16, 0)]
        [InlineData(13, 600)]
        [InlineData(12, 1000)]
        [InlineData(10, 2500)]
        [InlineData(5, 10000)]
        public void BusPassingATimedSectionIsFinedByItsExcessOverTheLimit(int secondsFor200Metres, int fine)
        {
            DrivingScreen bus = RunningBus();
            var context = (SimulationContext)Field(bus, "resources");
            var screen = (GameScreen)Field(bus, "gameScreen");
            var section = (System.Collections.Generic.List<ColliderShape>)Field(screen, "decals");
            section.Add(new ColliderShape { Id = 2, Kind = 200, Bounds = new BoundingSphere(Vector3.Zero, 100f) });
            section.Add(new ColliderShape { Id = 1, Kind = 50, Bounds = new BoundingSphere(new Vector3(0f, 0f, -7872f), 100f) });
            SetField(bus, "BoundingVolume", new BoundingSphere(Vector3.Zero, 50f));
            context.Clock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, 0 });
            Drive(bus, 10);
            SetField(bus, "position", new Vector3(0f, 0f, -7872f));
            context.Clock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, secondsFor200Metres });
            int before = (int)Field(bus, "lapCount");
            Drive(bus, 10);
            Assert.Equal(fine, before - (int)Field(bus, "lapCount"));
        }

        [Fact]
        public void FrontDoorOpensOnlyAtAStandstillAndWhileOpenHoldsTheBusOnTheStopBrake()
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
            Assert.True((bool)Field(bus, "stopBrakeOn"));
            Assert.Equal(0f, Drive(bus, 20, Keys.Up));
        }

        [Fact]
        public void StopBrakeCatchesAHardStopAndThrottleReleasesItUnlessTheDriverSetIt()
        {
            DrivingScreen bus = RunningBus();
            Drive(bus, 3, Keys.Up);
            Drive(bus, 40, Keys.Down);
            Assert.True((bool)Field(bus, "stopBrakeOn"));
            Assert.True(Drive(bus, 3, Keys.Up) > 0f);
            Assert.False((bool)Field(bus, "stopBrakeOn"));
            Drive(bus, 40, Keys.Down);
            Press(bus, Keys.Space);
            Assert.False((bool)Field(bus, "stopBrakeOn"));
            Press(bus, Keys.Space);
            Drive(bus, 3, Keys.Up);
            Assert.True((bool)Field(bus, "stopBrakeOn"));
        }

        static DrivingScreen2 RunningTram(params AnimatedProp[] doors)
        {
            var context = new SimulationContext(1.6f, 2000f);
            var joystick = new JoystickInput(context);
            var host = new GameHost(null, null, new CryptoHelper(), context, joystick);
            host.ControlMode = 1;
            var hud = BuiltUpToItsFirstDeviceUse<HudRenderer>(null, null, context, Vector2.Zero);
            SetField(hud, "context", context);
            SetField(hud, "soundError", SoundWithoutAudioDevice());
            hud.layerCodes = new ushort[doors.Length];
            var cabin = BuiltUpToItsFirstDeviceUse<CabinScreen>(null, null, context, host);
            var terrain = new TerrainMap(null, null, context);
            var tram = BuiltUpToItsFirstDeviceUse<DrivingScreen2>(new object[9]);
            SetField(tram, "meshRenderer", new GameScreen(null, null, host, context, null));
            SetField(tram, "inputState", host);
            SetField(tram, "context", context);
            SetField(tram, "inputHandler", terrain);
            SetField(tram, "interaction", cabin);
            SetField(tram, "messages", hud);
            SetField(tram, "controlSettings", joystick);
            SetField(tram, "distanceGauge", BuiltUpToItsFirstDeviceUse<DistanceGauge>(null, null, context, null, terrain));
            SetField(tram, "actorController", LightsFrom(""));
            SetField(tram, "cameraRig", new SceneRenderer(null, null, context, host, hud, cabin));
            var poles = (System.Collections.Generic.List<MirrorSetup>)Field(tram, "actorDefinitions");
            poles.Add(new MirrorSetup { IsVisible = true });
            poles.Add(new MirrorSetup { IsVisible = true });
            var sounds = (System.Collections.Generic.Dictionary<string, SoundEffectInstance>)Field(tram, "soundInstances2");
            AddSounds(sounds, StringTable.aIA(), StringTable.aHM(), StringTable.aIC(), StringTable.aiB(), StringTable.ahC(), StringTable.ahr(), StringTable.aIB(), StringTable.ahA(), StringTable.aha(), StringTable.ahB(), StringTable.ahb());
            AddSounds(sounds, StringTable.aIY(), StringTable.aJs(), StringTable.aIw());
            SetField(tram, "audioManager", BuiltUpToItsFirstDeviceUse<VehicleSoundPlayer>('a', "", 0, 0));
            SetField(tram, "lightParts", new SceneState[0]);
            ((System.Collections.Generic.List<AnimatedProp>)Field(tram, "gauges")).AddRange(doors);
            foreach (AnimatedProp door in doors)
                AddSounds(sounds, door.MainLabel, door.SecondaryLabel, door.TertiaryLabel);
            SetField(tram, "ranking", new[] { 600 });
            SetField(tram, "countdown", 1);
            SetField(tram, "accelerationRate", 1400f);
            SetField(tram, "speedMultiplier", 1.5f);
            SetField(tram, "coolantLevel", 100f);
            SetField(tram, "brakeApplied", false);
            SetField(tram, "isHeadlampAuto", true);
            SetField(tram, "isDrifting", true);
            SetField(tram, "isReversing", true);
            SetField(tram, "crashCount", 1);
            return tram;
        }

        [Fact]
        public void TramSpeedRisesOnThrottleThenBrakesToAStandstillAndStaysThere()
        {
            DrivingScreen2 tram = RunningTram();
            float first = Drive(tram, 2, Keys.Up);
            float later = Drive(tram, 1, Keys.Up);
            Assert.True(first > 0f && later > first, first + " then " + later);
            Assert.Equal(0f, Drive(tram, 60, Keys.Down));
            Assert.Equal(0f, Drive(tram, 1, Keys.Down));
            Assert.Equal(0f, Drive(tram, 20));
        }

        [Fact]
        public void TramFrontDoorOpensOnlyAtAStandstillAndKeepsTheStopBrakeOnWhileOpen()
        {
            AnimatedProp door = FrontDoor();
            DrivingScreen2 tram = RunningTram(door);
            Drive(tram, 3, Keys.Up);
            Press(tram, Keys.N);
            Assert.False(door.IsOpen());
            Drive(tram, 60, Keys.Down);
            Press(tram, Keys.N);
            Assert.True(door.IsOpen());
            Press(tram, Keys.Space);
            Drive(tram, 3, Keys.Up);
            Assert.True((bool)Field(tram, "bellStarted"));
        }

        [Fact]
        public void TramPassingATimedSectionIsFinedByItsExcessOverTheLimit()
        {
            DrivingScreen2 tram = RunningTram();
            var context = (SimulationContext)Field(tram, "context");
            var section = (System.Collections.Generic.List<ColliderShape>)Field(Field(tram, "meshRenderer"), "decals");
            section.Add(new ColliderShape { Id = 2, Kind = 200, Bounds = new BoundingSphere(Vector3.Zero, 100f) });
            section.Add(new ColliderShape { Id = 1, Kind = 50, Bounds = new BoundingSphere(new Vector3(0f, 0f, -7872f), 100f) });
            SetField(tram, "boundingVolume", new BoundingSphere(Vector3.Zero, 50f));
            context.Clock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, 0 });
            Drive(tram, 10);
            SetField(tram, "cabPosition", new Vector3(0f, 0f, -7872f));
            context.Clock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, 12 });
            int before = (int)Field(tram, "difficulty");
            Drive(tram, 10);
            Assert.Equal(1000, before - (int)Field(tram, "difficulty"));
        }

        [Fact]
        public void TramStopBrakeCatchesAHardStopAndThrottleReleasesItUnlessTheDriverSetIt()
        {
            DrivingScreen2 tram = RunningTram();
            Drive(tram, 3, Keys.Up);
            Drive(tram, 60, Keys.Down);
            Assert.True((bool)Field(tram, "bellStarted"));
            Assert.True(Drive(tram, 3, Keys.Up) > 0f);
            Assert.False((bool)Field(tram, "bellStarted"));
            Drive(tram, 60, Keys.Down);
            Press(tram, Keys.Space);
            Assert.False((bool)Field(tram, "bellStarted"));
            Press(tram, Keys.Space);
            Drive(tram, 3, Keys.Up);
            Assert.True((bool)Field(tram, "bellStarted"));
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

        static GameScene RunningTrain(params ObjectSettings[] doors)
        {
            var context = new SimulationContext(1.6f, 2000f);
            var joystick = new JoystickInput(context);
            var host = new GameHost(null, null, new CryptoHelper(), context, joystick);
            host.ControlMode = 1;
            var hud = BuiltUpToItsFirstDeviceUse<HudRenderer>(null, null, context, Vector2.Zero);
            SetField(hud, "context", context);
            SetField(hud, "soundError", SoundWithoutAudioDevice());
            hud.layerCodes = new ushort[doors.Length];
            var cabin = BuiltUpToItsFirstDeviceUse<CabinScreen>(null, null, context, host);
            var terrain = new TerrainMap(null, null, context);
            var screen = new GameScreen(null, null, host, context, null);
            var train = BuiltUpToItsFirstDeviceUse<GameScene>(new object[10]);
            SetField(train, "cameraController", cabin);
            SetField(train, "actorManager", new SceneRenderer(null, null, context, host, hud, cabin));
            SetField(train, "hud", terrain);
            SetField(train, "scoreKeeper", joystick);
            SetField(train, "indexer", screen);
            SetField(train, "feed", host);
            SetField(train, "config", hud);
            SetField(train, "distanceScaler", StraightTrack(BuiltUpToItsFirstDeviceUse<EntityQueries>(null, context, null, screen, host, terrain, null)));
            ((System.Collections.Generic.List<ParticleEmitter>)Field(train, "landmarks")).Add(new ParticleEmitter { Size = new Vector2(100f, 40f), Sequence = new int[4] });
            ((System.Collections.Generic.List<ModelDefinition>)Field(train, "carriages")).Add(new ModelDefinition());
            var sounds = (System.Collections.Generic.Dictionary<string, SoundEffectInstance>)Field(train, "soundsByName");
            for (char soundLoadLevelAddsForEveryTrain = 'a'; soundLoadLevelAddsForEveryTrain <= 'x'; soundLoadLevelAddsForEveryTrain++)
                AddSounds(sounds, (string)typeof(StringTable).GetMethod("aK" + soundLoadLevelAddsForEveryTrain).Invoke(null, null));
            SetField(train, "environment", context);
            ((System.Collections.Generic.List<ObjectSettings>)Field(train, "doors")).AddRange(doors);
            SetField(train, "soundInstances", Array.ConvertAll(doors, door => SoundWithoutAudioDevice()));
            SetField(train, "musicInstances", Array.ConvertAll(doors, door => SoundWithoutAudioDevice()));
            SetField(train, "timerA", 3.5f);
            SetField(train, "phaseA", 30000);
            SetField(train, "indexK", (ushort)2);
            SetField(train, "indexJ", (ushort)1);
            return train;
        }

        [Fact]
        public void TrainSpeedRisesOnThrottleThenBrakesToAStandstillAndStaysThere()
        {
            GameScene train = RunningTrain();
            float first = Drive(train, 2, Keys.Up);
            float later = Drive(train, 1, Keys.Up);
            Assert.True(first > 0f && later > first, first + " then " + later);
            Assert.Equal(0f, Drive(train, 30, Keys.Down));
            Assert.Equal(0f, Drive(train, 1, Keys.Down));
            Assert.Equal(0f, Drive(train, 20));
        }

        [Fact]
        public void TrainFrontDoorsOpenOnlyAtAStandstillAndBlockTractionWhileOpen()
        {
            var door = new ObjectSettings { MeshIndex = 1, Acceleration = 1f, Scale = 2f };
            GameScene train = RunningTrain(door);
            Drive(train, 15, Keys.Up);
            Press(train, Keys.N);
            Assert.False(door.IsVisible);
            Drive(train, 60, Keys.Down);
            Press(train, Keys.N);
            Assert.True(door.IsVisible);
            Press(train, Keys.Space);
            Assert.True((bool)Field(train, "flagAf"));
            Assert.Equal(0f, Drive(train, 20, Keys.Up));
        }

        [Fact]
        public void TrainPassingATimedSectionIsFinedByItsExcessOverTheLimit()
        {
            GameScene train = RunningTrain();
            var context = (SimulationContext)Field(train, "environment");
            var section = (System.Collections.Generic.List<ColliderShape>)Field(Field(train, "indexer"), "decals");
            section.Add(new ColliderShape { Id = 2, Kind = 200, Bounds = new BoundingSphere(Vector3.Zero, 100f) });
            section.Add(new ColliderShape { Id = 1, Kind = 50, Bounds = new BoundingSphere(new Vector3(0f, 0f, -7872f), 100f) });
            context.Clock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, 0 });
            Drive(train, 10);
            SetField(train, "positionF", new Vector3(0f, 0f, -7872f));
            context.Clock.AktualizovatCas(new[] { 19, 3, 2022, 7, 0, 12 });
            int before = (int)Field(train, "countK");
            Drive(train, 10);
            Assert.Equal(1000, before - (int)Field(train, "countK"));
        }

        [Fact]
        public void TrainStopBrakeCatchesAHardStopAndThrottleReleasesIt()
        {
            GameScene train = RunningTrain();
            Drive(train, 15, Keys.Up);
            Drive(train, 60, Keys.Down);
            Assert.True((bool)Field(train, "flagAf"));
            Assert.True(Drive(train, 3, Keys.Up) > 0f);
            Assert.False((bool)Field(train, "flagAf"));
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
            object board = ((System.Collections.IList)Field(bus, "boneNodes"))[0];
            Assert.Equal((ushort)2, Field(board, "Group"));
            Assert.Equal((ushort)2, Field(board, "ModelId"));
            Assert.Equal((ushort)5, Field(board, "MaterialId"));
            Assert.Equal(new Vector3(1f, 2f, -3f) * 39.36f, Field(board, "Position"));
            Assert.Equal(new Vector3(0f, 90f, 0f), Field(board, "Rotation"));
            Assert.Equal(new Color(255, 128, 0, 0), Field(board, "PrimaryTint"));
            Assert.Equal(new Color(1, 2, 3, 0), Field(board, "AccentTint"));
            Assert.True((bool)Field(board, "IsTinted"));
            Assert.Equal(5f, Field(board, "Scale"));
        }

        [Fact]
        public void TramPoleEntryOfTheVehicleFileBecomesItsTrolleyPole()
        {
            GeometryUtil.InitializeRandom();
            DrivingScreen2 tram = BuiltUpToItsFirstDeviceUse<DrivingScreen2>(new object[9]);
            tram.LoadDefinition(Entry(StringTable.Text3717(), StringTable.Text112(), "1", StringTable.Text3721(), "1", StringTable.Text3722(), "3", StringTable.Text3723(), "-2", StringTable.Text3724(), "0", StringTable.Text3725(), "4", StringTable.Text3726(), "6", StringTable.Text3727(), "-1", StringTable.Text3728(), "5", StringTable.Text3729(), "7", StringTable.Text3718(), "20", StringTable.Text3718(), "5"), "");
            MirrorSetup pole = ((System.Collections.Generic.List<MirrorSetup>)Field(tram, "actorDefinitions"))[0];
            Assert.Equal((ushort)1, pole.Index);
            Assert.Equal(new Vector3(1f, 3f, -2f) * 39.36f, pole.Position);
            Assert.Equal(new Vector3(0f, 4f, 6f) * 39.36f, pole.Eye);
            Assert.Equal(new Vector3(1f, 5f, 7f) * 39.36f, pole.Up);
            Assert.Equal(25f, pole.Fov);
            Assert.True(pole.IsVisible);
        }

        [Fact]
        public void DoorEntryOfTheVehicleFileBecomesItsDoor()
        {
            string[] entry = Entry(StringTable.Text2126(), StringTable.Text212(), "1", StringTable.Text215(), "70", StringTable.Text221(), "1", StringTable.Text226(), "-2", StringTable.Text227(), "9", StringTable.Text228(), "door_open", StringTable.Text229(), "door_close", StringTable.Text231(), StringTable.Text140(), StringTable.Text233(), "2", StringTable.Text234(), "20").Split('@');
            AnimatedProp door = BuiltUpToItsFirstDeviceUse<AnimatedProp>(null, entry, "");
            Assert.Equal(1, door.AnimationMode);
            Assert.Equal(70f, Field(door, "mainSlideRange"));
            Assert.Equal(new Vector3(39.36f, 0f, 0f), door.MainStartPos);
            Assert.Equal(new Vector3(0f, 0f, -78.72f), door.SecondaryStartPos);
            Assert.Equal(4f, Field(door, "holdDelay"));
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
