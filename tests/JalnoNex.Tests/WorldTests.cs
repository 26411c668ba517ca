using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Scenery;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    public class WorldTests
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        private static TerrainMap Terrain(float cellSize, Func<int, int, float> height)
        {
            var terrain = new TerrainMap(null, null, null);
            Type tileType = typeof(TerrainMap).GetNestedType("TerrainTile", BindingFlags.NonPublic);
            object tile = Activator.CreateInstance(tileType, true);
            int side = (int)(100 / cellSize) + 1;
            var heights = new float[side, side];
            for (int x = 0; x < side; x++)
                for (int z = 0; z < side; z++)
                    heights[x, z] = height(x, z);
            tileType.GetField("Cell").SetValue(tile, Vector2.Zero);
            tileType.GetField("CellSize").SetValue(tile, cellSize);
            tileType.GetField("Heights").SetValue(tile, heights);
            tileType.GetField("HasMesh").SetValue(tile, true);
            Array tiles = Array.CreateInstance(tileType, 1);
            tiles.SetValue(tile, 0);
            typeof(TerrainMap).GetField("tiles", Hidden).SetValue(terrain, tiles);
            typeof(TerrainMap).GetField("tileCount", Hidden).SetValue(terrain, (ushort)1);
            return terrain;
        }

        [Fact]
        public void TerrainHeightIsTheGridPointsAndInterpolatesBetweenThemUpToTheFarEdges()
        {
            TerrainMap terrain = Terrain(25f, (x, z) => 10 * x + 100 * z);
            Assert.Equal(210f, terrain.GetHeightAt(new Vector3(-984, 0, 0)));
            Assert.Equal(265f, terrain.GetHeightAt(new Vector3(-492, 0, 492)));
            Assert.Equal(200f, terrain.GetHeightAt(new Vector3(-1968, 0, 0)));
            Assert.Equal(240f, terrain.GetHeightAt(new Vector3(1968, 0, 0)));
            Assert.Equal(420f, terrain.GetHeightAt(new Vector3(0, 0, 1968)));
            Assert.Equal(0f, terrain.GetHeightAt(new Vector3(3936 * 3, 0, 0)));
        }

        [Fact]
        public void CoarseTileSlopingAlongXIsNotTakenForFlat()
        {
            TerrainMap terrain = Terrain(100f, (x, z) => 40 * x);
            Assert.Equal(20f, terrain.GetHeightAt(new Vector3(0, 0, 0)));
            Assert.Equal(30f, terrain.GetHeightAt(new Vector3(984, 0, -984)));
            Assert.Equal(7f, Terrain(100f, (x, z) => 7).GetHeightAt(new Vector3(500, 0, 500)));
        }

        [Theory]
        [InlineData(300f, 0f, -1f, 500f, 500f)]
        [InlineData(300f, 0f, 5000f, 500f, 500f)]
        [InlineData(300f, 0f, 3000f, 500f, 350f)]
        [InlineData(300f, 0f, 1500f, 500f, 275f)]
        [InlineData(100f, 0f, 10f, 500f, 0f)]
        [InlineData(300f, 200f, 150f, 500f, 90f)]
        [InlineData(300f, 200f, 400f, 500f, 200f)]
        [InlineData(0f, 200f, 100f, 500f, 0f)]
        public void TrafficTargetSpeedFollowsTheGapToWhatIsAhead(float speed, float leaderSpeed, float gap, float desired, float expected)
        {
            var traffic = new TrafficRenderer(null, null, null, null, null, null, null);
            object target = typeof(TrafficRenderer).GetMethod("ComputeTargetSpeed", Hidden).Invoke(traffic, new object[] { speed, leaderSpeed, gap, desired });
            Assert.Equal(expected, (float)target);
        }

        [Theory]
        [InlineData(0f, 0f, -20f)]
        [InlineData(0f, -30f, -20f)]
        [InlineData(300f, 20f, 0f)]
        [InlineData(300f, -250f, -250f)]
        [InlineData(300f, -400f, -400f)]
        [InlineData(300f, 80f, 50f)]
        [InlineData(300f, 150f, 100f)]
        public void TrafficAccelerationFollowsTheTargetAndAStoppedCarToldToStayStays(float target, float difference, float expected)
        {
            var traffic = new TrafficRenderer(null, null, null, null, null, null, null);
            Assert.Equal(expected, (float)typeof(TrafficRenderer).GetMethod("ComputeAcceleration", Hidden).Invoke(traffic, new object[] { target, difference }));
        }

        [Fact]
        public void TrafficCarTakingAJunctionsBranchIntoADeadEndLeavesTheRoad()
        {
            var traffic = new TrafficRenderer(null, null, new SimulationContext(1f, 1000f), null, null, null, null);
            Type nodeType = typeof(TrafficRenderer).GetNestedType("RoadNode", BindingFlags.NonPublic);
            Array nodes = Array.CreateInstance(nodeType, 4);
            short[] next = { 1, 3, -1, -1 }, branch = { -1, 2, -1, -1 };
            for (int i = 0; i < nodes.Length; i++)
            {
                object node = Activator.CreateInstance(nodeType, true);
                nodeType.GetField("NextNode").SetValue(node, next[i]);
                nodeType.GetField("AltNode").SetValue(node, branch[i]);
                nodes.SetValue(node, i);
            }
            typeof(TrafficRenderer).GetField("nodes", Hidden).SetValue(traffic, nodes);
            typeof(TrafficRenderer).GetField("parkedCars", Hidden).SetValue(traffic, Array.CreateInstance(typeof(TrafficRenderer).GetNestedType("SceneObject", BindingFlags.NonPublic), 0));
            typeof(TrafficRenderer).GetField("trafficDensity", Hidden).SetValue(traffic, 1f);
            typeof(TrafficRenderer).GetField("collisionTimer", Hidden).SetValue(traffic, 100f);
            var cars = (System.Collections.IList)typeof(TrafficRenderer).GetField("cars", Hidden).GetValue(traffic);
            Type carType = typeof(TrafficRenderer).GetNestedType("TrafficCar", BindingFlags.NonPublic);
            cars.Add(Activator.CreateInstance(carType, true));
            object car = Activator.CreateInstance(carType, true);
            foreach (var (field, value) in new (string, object)[] { ("NextNodeIndex", 1), ("TakeAlternate", true), ("Progress", 0.99f), ("Speed", 500f), ("SegmentLength", 1000f), ("GapToLeader", -1f), ("WasVisible", true) })
                carType.GetField(field).SetValue(car, value);
            cars.Add(car);
            traffic.UpdateTraffic(1f, 1);
            Assert.Single(cars);
        }

        [Fact]
        public void RoadCurveRunsFromStartToEndAndMeasuresItsLength()
        {
            Vector3 start = new Vector3(0, 0, 0), end = new Vector3(3000, 0, 0);
            Vector3 handle1 = new Vector3(1000, 0, 0), handle2 = new Vector3(2000, 0, 0);
            Assert.Equal(start, GeometryUtil.EvaluateBezier(0f, start, handle1, handle2, end));
            Assert.Equal(end, GeometryUtil.EvaluateBezier(1f, start, handle1, handle2, end));
            Assert.Equal(new Vector3(1500, 0, 0), GeometryUtil.EvaluateBezier(0.5f, start, handle1, handle2, end));
            var traffic = new TrafficRenderer(null, null, null, null, null, null, null);
            MethodInfo measure = typeof(TrafficRenderer).GetMethod("MeasureCurveLength", Hidden);
            Assert.InRange((float)measure.Invoke(traffic, new object[] { start, handle1, handle2, end }), 2999f, 3001f);
            float arc = (float)measure.Invoke(traffic, new object[] { new Vector3(0, 0, 0), new Vector3(552, 0, 0), new Vector3(1000, 0, 448), new Vector3(1000, 0, 1000) });
            Assert.InRange(arc, 1000f * MathHelper.PiOver2 - 5f, 1000f * MathHelper.PiOver2 + 5f);
        }

        [Fact]
        public void JunctionSignalLightsItsAspectAndGuardsItsTwoNodes()
        {
            GeometryUtil.InitializeRandom();
            var signal = new Signal(new SimulationContext(1f, 1000f), new TerrainMap(null, null, null), "nav/12/3/-/100/0/200/90/500/14/0".Split('/'));
            var lamps = (float[])typeof(Signal).GetField("lastRGB", Hidden).GetValue(signal);
            Assert.Equal(new Vector3(100, 0, 200), signal.GetPosition());
            Assert.Equal(-1, signal.Variant);
            Assert.True(signal.IsInRange(12, new Vector3(100, 0, 600)));
            Assert.True(signal.IsInRange(14, new Vector3(100, 0, 600)));
            Assert.False(signal.IsInRange(13, new Vector3(100, 0, 600)));
            Assert.False(signal.IsInRange(12, new Vector3(100, 0, 800)));

            signal.SetMode(0);
            signal.SetState(Alignment.AlignLeft);
            signal.Animate(0.5f);
            Assert.Equal(new[] { 0f, 0f, 1f }, lamps);
            signal.SetMode(2);
            signal.SetState(Alignment.AlignRight);
            signal.Animate(0.35f);
            Assert.Equal(new[] { 0f, 0f, 0f }, lamps);
            signal.Animate(0.35f);
            signal.Animate(0.35f);
            Assert.Equal(new[] { 1f, 0f, 0f }, lamps);
            Assert.Equal(Alignment.AlignRight, signal.GetState());
        }

        [Fact]
        public void SampleRouteSignalReachesTheTramItsBlockSensorHoldsBeforeTheBlock()
        {
            GeometryUtil.InitializeRandom();
            string[] map = System.IO.File.ReadAllText(StringTableTests.RepoFile("Data/Routes/ukazka/rt.txt")).Split('|')[0].Split('\n');
            string[] nav = Array.Find(map, line => line.StartsWith("nav/")).Split('/');
            var signal = new Signal(new SimulationContext(1f, 1000f), new TerrainMap(null, null, null), nav);
            string[] node = Array.Find(map, line => line.StartsWith(nav[1] + "/")).Split('/');
            string[] next = Array.Find(map, line => line.StartsWith(node[1] + "/")).Split('/');
            Vector3 held = Vector3.Lerp(new Vector3(float.Parse(node[2]), 0, float.Parse(node[4])), new Vector3(float.Parse(next[2]), 0, float.Parse(next[4])), 0.97f);
            Assert.True(signal.IsInRange(signal.KindA, held));
        }

        [Theory]
        [InlineData(0f, 0f, 1)]
        [InlineData(3f, 0f, 1)]
        [InlineData(357f, 0f, 1)]
        [InlineData(90f, 0f, 0)]
        [InlineData(180f, 0f, 0)]
        [InlineData(0f, 5f, 0)]
        public void ServicePointAnswersOnlyAStoppedVehicleFacingItsWay(float heading, float speed, int expected)
        {
            var screen = new GameScreen(null, null, null, null, null);
            screen.AddMeshBlock(Vector3.Zero, 0, 0, 1, 90, 10, 0, 4, false, true, 0);
            Assert.Equal(expected, screen.FindBlockedSignal(new Vector3(0, 0, -300), heading, speed, 0f));
            Assert.Equal(expected == 1 || speed > 0 && heading == 0f, screen.IsPathBlocked(new Vector3(0, 0, -300), heading, 1));
        }

        [Theory]
        [InlineData(3, 1, 1)]
        [InlineData(6, 1, 2)]
        [InlineData(3, 3, 3)]
        [InlineData(6, 3, 0)]
        [InlineData(8, 0, 0)]
        [InlineData(8, 3, 2)]
        [InlineData(6, 5, 5)]
        [InlineData(6, 4, 4)]
        public void SignalStateLightsTheAspectAndItsLamps(int lampKind, int state, int lamp)
        {
            var screen = new GameScreen(null, null, null, null, null);
            var aspect = new ResourceRecord { Version = 12 };
            var signal = new Entity { Offset = 12, Count = (ushort)lampKind };
            var other = new Entity { Offset = 13, Count = (ushort)lampKind, Slot = 9 };
            ((List<ResourceRecord>)typeof(GameScreen).GetField("Aspects", Hidden).GetValue(screen)).Add(aspect);
            var limits = (List<Entity>)typeof(GameScreen).GetField("SpeedLimits", Hidden).GetValue(screen);
            limits.Add(signal);
            limits.Add(other);
            screen.SetEntityState(12, (ushort)state);
            Assert.Equal(state, screen.GetAspect(12));
            Assert.Equal(lamp, signal.Slot);
            Assert.Equal(9, other.Slot);
            Assert.Equal(2, screen.GetAspect(99));
        }

        [Fact]
        public void KeySixFromTheRearBogieViewGivesTheOutsideViewAndStaysThere()
        {
            var camera = new Kamera(16f / 9f, 2000f);
            camera.ResetDefault(false, 16f / 9f, 2);
            void Press(Keys key)
            {
                camera.Update(new KeyboardState(key), new MouseState(), 0.1f, 2000f);
                for (int frame = 0; frame < 5; frame++)
                    camera.Update(new KeyboardState(), new MouseState(), 0.1f, 2000f);
            }

            Press(Keys.D5);
            Assert.Equal(Kamera.CameraType.Kabina, camera.typ);
            Press(Keys.D8);
            Press(Keys.D6);
            Assert.Equal(Kamera.CameraType.Venkovni, camera.typ);
        }

        [Fact]
        public void SceneryOfARouteWithoutDecalsBuildsItsBatchesWithoutThem()
        {
            new SceneryRenderer(null, null, null, null).BuildBatches(Vector3.Zero);
        }

        [Fact]
        public void BoardTextOneRowShortOfTheBoardIsPaddedToItsNineteenRows()
        {
            var text = (TextRenderer)RuntimeHelpers.GetUninitializedObject(typeof(TextRenderer));
            Assert.Equal("0010101010101010101.0101010101010101010", text.FormatWithPadding("010101010101010101.101010101010101010", 2, 19));
        }
    }
}
