using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Scenery;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    public class EntityQueriesTests
    {
        private static SimulationContext Context(int hour, int minute)
        {
            var context = new SimulationContext(1f, 1000f);
            context.Clock.AktualizovatCas(new[] { 16, 3, 2022, hour, minute, 0 });
            return context;
        }

        private static EntityQueries Queries(SimulationContext context)
        {
            var queries = (EntityQueries)RuntimeHelpers.GetUninitializedObject(typeof(EntityQueries));
            ConstructorInfo build = typeof(EntityQueries).GetConstructors()[0];
            try
            {
                build.Invoke(queries, new object[] { null, context, null, null, null, null, null });
            }
            catch (TargetInvocationException)
            {
            }
            return queries;
        }

        private static string[] Hourly(params (int hour, string value)[] set)
        {
            var values = Enumerable.Repeat("", 24).ToArray();
            foreach (var (hour, value) in set)
                values[hour] = value;
            return values;
        }

        private static DialogLine Line(string variant, string tag, string[] intervals, string[] firstMinutes)
        {
            return new DialogLine("12", variant, "Body")
            {
                Tag = tag,
                Counts = new[] { 1, 2 },
                Widths = new[] { 4, 6 },
                Labels = intervals,
                Options = firstMinutes,
                Category = "12-" + variant,
                Rewards = new int[24],
                Footer = "",
                Sound = "1:2/2:3"
            };
        }

        private static object Call(EntityQueries queries, string method, params object[] args)
        {
            return typeof(EntityQueries).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(queries, args);
        }

        private static T Field<T>(EntityQueries queries, string name)
        {
            return (T)typeof(EntityQueries).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
        }

        [Fact]
        public void NextDepartureFollowsTheHoursIntervalAndFirstMinute()
        {
            var context = Context(7, 50);
            EntityQueries queries = Queries(context);
            queries.LoadTimetable(new List<DialogLine>
            {
                Line("A", "", Hourly((7, "10"), (8, "10")), Hourly((7, "3"), (8, "5"))),
                Line("B", "", Hourly((7, "10"), (8, "10")), Hourly((7, "3")))
            });
            DateTime today = context.Clock.cas.Date;
            Assert.Equal(today.AddHours(7).AddMinutes(53), queries.GetNextDeparture("12", "A", today.AddHours(7).AddMinutes(50)));
            Assert.Equal(today.AddHours(8).AddMinutes(5), queries.GetNextDeparture("12", "A", today.AddHours(7).AddMinutes(55)));
            Assert.Equal(today.AddHours(8), queries.GetNextDeparture("12", "B", today.AddHours(7).AddMinutes(55)));
            Assert.Equal(Tuple.Create(today.AddHours(7).AddMinutes(53), "12-A"), queries.FindNextDeparture("12", "A", today.AddHours(7).AddMinutes(50)));
            var trains = (List<EntityQueries.EntityRecord>)typeof(EntityQueries).GetField("trains", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            trains.Add(new EntityQueries.EntityRecord { Owner = "12", Name = "A", LastSeen = today.AddHours(7).AddMinutes(53) });
            trains.Add(new EntityQueries.EntityRecord { Owner = "12", Name = "A", LastSeen = today.AddHours(7).AddMinutes(43) });
            Assert.Equal(today.AddHours(8).AddMinutes(5), queries.GetNextDeparture("12", "A", default(DateTime)));
        }

        [Fact]
        public void RouteTimetableFileDrivesTheDeparturesAndStartStops()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jn_route_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string perHour = string.Join(",", Enumerable.Repeat("0", 24));
                string intervals = string.Join(",", Hourly((7, "15"), (8, "15")));
                string firstMinutes = string.Join(",", Hourly((7, "2"), (8, "4")));
                File.WriteAllText(Path.Combine(folder, "timetable.txt"),
                    "12/A/Body/Sub/1,2/4,6/120:0.5,130:0.25/12-A/" + perHour + "/20/12//foot/" + intervals + "/" + firstMinutes + "/1:0/2:0\n" +
                    "12/B/Body/Sub/1,2/4,6//12-B/" + perHour + "/20/12//foot/" + intervals + "/" + firstMinutes + "\n" +
                    "12/C/Body/Sub/1,2/4,6//12-C/" + perHour + "/20/12//foot/" + intervals + "/" + firstMinutes + "/1/2\n");
                var host = (GameHost)RuntimeHelpers.GetUninitializedObject(typeof(GameHost));
                host.LoadRouteInfo(Path.GetRelativePath(host.ResolvePath("Routes"), folder));
                var context = Context(7, 40);
                EntityQueries queries = Queries(context);
                queries.LoadTimetable(host.GetTimetable());
                DateTime today = context.Clock.cas.Date;
                Assert.Equal(today.AddHours(7).AddMinutes(47), queries.GetNextDeparture("12", "A", today.AddHours(7).AddMinutes(40)));
                Assert.Equal(today.AddHours(8).AddMinutes(4), queries.GetNextDeparture("12", "A", today.AddHours(7).AddMinutes(50)));
                Assert.Equal(new[] { 130f, 0.25f }, host.GetStopPoint(5, "12", "A", 1));
                Assert.Equal("1:0/2:0", host.GetRoutePoints("12", "A"));
                Assert.Equal(today.AddHours(7).AddMinutes(47), queries.GetNextDeparture("12", "C", today.AddHours(7).AddMinutes(40)));
                Assert.Equal(new[] { 5f, 0f }, host.GetStopPoint(5, "12", "B", 0));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TrainSetsTheSwitchAheadReservesItAndTheRouteFollowsIt()
        {
            EntityQueries queries = Queries(Context(7, 0));
            Type nodeType = typeof(EntityQueries).GetNestedType("LaneNode", BindingFlags.NonPublic);
            int[] next = { 1, 2, 3, 4, -1, 6, -1 };
            Array track = Array.CreateInstance(nodeType, next.Length);
            for (int i = 0; i < next.Length; i++)
            {
                object node = Activator.CreateInstance(nodeType, true);
                nodeType.GetField("Id").SetValue(node, next[i]);
                nodeType.GetField("Position").SetValue(node, new Vector3(i < 5 ? i * 500 : (i - 3) * 500, 0, i < 5 ? 0 : 300));
                track.SetValue(node, i);
            }
            typeof(EntityQueries).GetField("heights", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queries, track);
            var platforms = (List<ModelInstance2>)typeof(EntityQueries).GetField("platforms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            var turnout = new ModelInstance2 { StartIndex = 2, Id = 5, Parent = ToggleState.On, PrimitiveCount = -2 };
            platforms.Add(turnout);

            Assert.Equal(3, queries.TrySetSwitch(0, 7, Vector3.Zero, 1));
            Assert.Equal(6, queries.GetNextNode(2));
            Assert.Equal(new[] { 5f, 0f, 0f, -1f }, queries.GetNodeInfo(1, false));
            Assert.Equal(4, queries.TrySetSwitch(0, 8, Vector3.Zero, 0));
            Assert.Equal(6, queries.GetNextNode(2));
            Assert.Equal(3, queries.TrySetSwitch(1, 7, new Vector3(500, 0, 0), 0));
            Assert.Equal(3, queries.GetNextNode(2));
            Assert.Equal(new[] { 2f, 0f, 0f, 3f }, queries.GetNodeInfo(1, false));
            Assert.Equal(1, queries.TrySetSwitch(0, 7, new Vector3(0, 0, 9000), 1));
            Assert.Equal(2, queries.TrySetSwitch(3, 7, new Vector3(1500, 0, 0), 1));
            turnout.IsEnabled = true;
            Assert.Equal(4, queries.TrySetSwitch(0, 8, Vector3.Zero, 1));
            Assert.Equal(3, queries.GetNextNode(2));

            var trains = (List<EntityQueries.EntityRecord>)typeof(EntityQueries).GetField("trains", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            trains.Add(new EntityQueries.EntityRecord { Kind = 7 });
            trains.Add(new EntityQueries.EntityRecord { Kind = 8 });
            typeof(EntityQueries).GetField("segments", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queries, Array.CreateInstance(typeof(EntityQueries).GetNestedType("Beacon", BindingFlags.NonPublic), 0));
            queries.RemoveObjectsById(7);
            Assert.Equal(new[] { 8 }, trains.Select(t => t.Kind));
            Assert.Equal(5, queries.TrySetSwitch(0, 8, Vector3.Zero, 1));
        }

        [Fact]
        public void SampleTramLineRunsPastItsEndRoundALoopBackToItsStart()
        {
            EntityQueries queries = Queries(Context(7, 0));
            string[][] map = File.ReadAllText(StringTableTests.RepoFile("Data/Routes/ukazka/rt.txt")).Split('|')[0].Split('\n').Select(line => line.Split('/')).ToArray();
            string[][] nodes = map.Where(f => f[0] != "" && char.IsDigit(f[0][0])).ToArray();
            Type nodeType = typeof(EntityQueries).GetNestedType("LaneNode", BindingFlags.NonPublic);
            Array track = Array.CreateInstance(nodeType, nodes.Length);
            for (int i = 0; i < nodes.Length; i++)
            {
                object node = Activator.CreateInstance(nodeType, true);
                nodeType.GetField("Id").SetValue(node, int.Parse(nodes[i][1]));
                track.SetValue(node, i);
            }
            typeof(EntityQueries).GetField("heights", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queries, track);
            var platforms = (List<ModelInstance2>)typeof(EntityQueries).GetField("platforms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            foreach (string[] f in map.Where(f => f[0] == "v"))
                platforms.Add(new ModelInstance2 { StartIndex = int.Parse(f[1]), Id = int.Parse(f[2]), Parent = f[10] == "0" ? ToggleState.On : ToggleState.Off, PrimitiveCount = -2 });

            var driven = new List<int> { 0 };
            while (driven.Count <= nodes.Length && (driven.Count == 1 || driven[^1] != 0))
                driven.Add((int)queries.GetNodeInfo(driven[^1], false)[0]);
            Assert.Equal(0, driven[^1]);
            Assert.Contains(4, driven);
            var scanned = new List<int> { 0 };
            while (scanned.Count <= nodes.Length && scanned[^1] >= 0 && (scanned.Count == 1 || scanned[^1] != 0))
                scanned.Add(queries.GetNextNode(scanned[^1]));
            Assert.Equal(0, scanned[^1]);
        }

        [Fact]
        public void SampleRunsTurnIntoReturnRunsTheTimetableHolds()
        {
            var host = (GameHost)RuntimeHelpers.GetUninitializedObject(typeof(GameHost));
            host.LoadRouteInfo("ukazka");
            EntityQueries queries = Queries(Context(7, 0));
            queries.LoadTimetable(host.GetTimetable());
            MethodInfo normalize = typeof(EntityQueries).GetMethod("NormalizeCode", BindingFlags.NonPublic | BindingFlags.Static);
            var returns = new List<string>();
            foreach (DialogLine line in host.GetTimetable().Where(l => (int)Call(queries, "GetDefaultStopTime", l.Speaker, l.Title) > 0))
            {
                string next = queries.FindNextDeparture(line.Speaker, (string)normalize.Invoke(null, new object[] { line.Title })).Item2;
                Assert.True((double)Call(queries, "GetRouteWaitTime", line.Speaker, next.Split('-')[1]) > 0);
                Assert.Equal(line.Counts.Length, host.GetLineInfo(line.Speaker, next.Split('-')[1]).Counts.Length);
                returns.Add(next);
            }
            Assert.Equal(new[] { "1-XZ", "1-X" }, returns);
        }

        [Fact]
        public void TrackCurveLengthRunsToTheEndPoint()
        {
            EntityQueries queries = Queries(Context(7, 0));
            Assert.InRange(queries.MeasureCurveLength(Vector3.Zero, new Vector3(50, 0, 0), new Vector3(100, 0, 0), new Vector3(150, 0, 0)), 149.9f, 150.1f);
            Assert.InRange(queries.MeasureCurveLength(Vector3.Zero, new Vector3(1000, 0, 0), new Vector3(2000, 0, 0), new Vector3(3000, 0, 0)), 2999f, 3001f);
        }

        [Fact]
        public void HourlyAliasesNameTheVariantsServedAndJakoBorrowsThem()
        {
            EntityQueries queries = Queries(Context(7, 0));
            string aliases = string.Join(":", Hourly((7, "A,C")));
            DialogLine other = Line("A", string.Join(":", Hourly((7, "A,D"))), Hourly((7, "10")), Hourly((7, "0")));
            other.Speaker = "13";
            queries.LoadTimetable(new List<DialogLine>
            {
                other,
                Line("A", aliases, Hourly((7, "10")), Hourly((7, "0"))),
                Line("B", "jako A", Hourly((7, "10")), Hourly((7, "0"))),
                Line("C", "jako C", Hourly((7, "10")), Hourly((7, "0"))),
                Line("D", "", Hourly((7, "10")), Hourly((7, "0")))
            });
            Assert.Equal(new[] { "A", "C" }, queries.GetStopsForHour("12", "A", 7));
            Assert.Equal(new[] { "A" }, queries.GetStopsForHour("12", "A", 8));
            Assert.Equal(new[] { "A", "C" }, queries.GetStopsForHour("12", "B", 7));
            Assert.Equal(new[] { "D" }, queries.GetStopsForHour("12", "D", 7));
            Assert.Equal(new[] { "C" }, queries.GetStopsForHour("12", "C", 7));
            Assert.Equal(new[] { "X" }, queries.GetStopsForHour("12", "X", 7));
        }

        private static object Make(string type, params (string field, object value)[] set)
        {
            Type nested = typeof(EntityQueries).GetNestedType(type, BindingFlags.NonPublic);
            object made = Activator.CreateInstance(nested, true);
            foreach (var (field, value) in set)
                nested.GetField(field).SetValue(made, value);
            return made;
        }

        private static int FindSign(System.Collections.IList signs, object filter, string rule)
        {
            MethodInfo match = filter.GetType().GetMethod(rule);
            for (int i = 0; i < signs.Count; i++)
                if ((bool)match.Invoke(filter, new[] { signs[i] }))
                    return i;
            return -1;
        }

        [Fact]
        public void VehicleSpeedAndStopFindTheTrainOfTheIdEvenOnItsDepotRun()
        {
            EntityQueries queries = Queries(Context(7, 0));
            var trains = Field<List<EntityQueries.EntityRecord>>(queries, "trains");
            trains.Add(new EntityQueries.EntityRecord { Kind = 3, Owner = "0", Name = "X", IsDeleted = true, Weight = 9f, IsVisible = true });
            trains.Add(new EntityQueries.EntityRecord { Kind = 5, Weight = 7f });
            Assert.Equal(9f, Call(queries, "GetVehicleSpeed", 3));
            Assert.Equal(true, Call(queries, "IsVehicleStopped", 3));
            Assert.Equal(7f, Call(queries, "GetVehicleSpeed", 5));
            Assert.Equal(false, Call(queries, "IsVehicleStopped", 5));
            Assert.Equal(0f, Call(queries, "GetVehicleSpeed", 6));
            Assert.Equal(false, Call(queries, "IsVehicleStopped", 6));
        }

        [Fact]
        public void RouteRecordsAreChosenByLineAndVariant()
        {
            var context = Context(7, 50);
            EntityQueries queries = Queries(context);
            DialogLine other = Line("A", "", Hourly((7, "10")), Hourly((7, "7")));
            other.Speaker = "13";
            other.Rewards[7] = 2;
            queries.LoadTimetable(new List<DialogLine>
            {
                Line("A", "", Hourly((7, "10")), Hourly((7, "3"))),
                other,
                Line("B", "", Hourly((7, "10")), Hourly((7, "6"))),
                Line("D", "", Hourly(), Hourly())
            });
            DateTime now = context.Clock.cas;
            Assert.Equal(now.AddMinutes(3), queries.GetNextDeparture("12", "A", now));
            Assert.Equal(now.AddMinutes(7), queries.GetNextDeparture("13", "A", now));
            Assert.Equal(now.AddMinutes(6), queries.GetNextDeparture("12", "B", now));
            Assert.Equal((short)3, Call(queries, "GetTotalRouteTime", "12"));
            Assert.Equal((short)4, Call(queries, "GetTotalRouteTime", "13"));
        }

        [Fact]
        public void DispatchAndBestRouteCountOnlyTheTrainsOfTheirLineAndVariant()
        {
            var context = Context(7, 40);
            EntityQueries queries = Queries(context);
            DialogLine served = Line("A", "", Hourly((7, "10")), Hourly((7, "3")));
            served.Rewards[7] = 1;
            DialogLine other = Line("A", "", Hourly((7, "10")), Hourly((7, "3")));
            other.Speaker = "13";
            queries.LoadTimetable(new List<DialogLine> { other, served, Line("B", "", Hourly((7, "10")), Hourly((7, "3"))) });
            DateTime now = context.Clock.cas;
            var trains = Field<List<EntityQueries.EntityRecord>>(queries, "trains");
            var earlier = new EntityQueries.EntityRecord { Owner = "12", Name = "A", LastSeen = now.AddMinutes(-50) };
            trains.Add(new EntityQueries.EntityRecord { Owner = "12", Name = "A", LastSeen = now.AddMinutes(-10) });
            trains.Add(earlier);
            trains.Add(new EntityQueries.EntityRecord { Owner = "12", Name = "A", LastSeen = now.AddDays(-1) });
            trains.Add(new EntityQueries.EntityRecord { Owner = "12", Name = "B", LastSeen = now.AddMinutes(-5) });
            trains.Add(new EntityQueries.EntityRecord { Owner = "13", Name = "A", LastSeen = now.AddMinutes(-5) });
            for (int i = 0; i < 3; i++)
                trains.Add(new EntityQueries.EntityRecord { Owner = "13", Name = "B", LastSeen = now.AddMinutes(-5) });

            Assert.Equal("B", Call(queries, "ChooseBestRoute", "12"));
            Assert.Equal(false, Call(queries, "TryDispatchRoute", "12", "A", now));
            earlier.LastSeen = now.AddMinutes(-30);
            Assert.Equal(true, Call(queries, "TryDispatchRoute", "12", "A", now));
        }

        [Fact]
        public void RouteIsOccupiedByTheRearOfAnotherTrainOnAListedNode()
        {
            EntityQueries queries = Queries(Context(7, 0));
            Type zoneType = typeof(EntityQueries).GetNestedType("Zone", BindingFlags.NonPublic);
            var zones = (System.Collections.IList)typeof(EntityQueries).GetField("zones", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            foreach (var (train, node, closed) in new[] { (9, 4, true), (2, 4, false), (2, 5, true), (3, 6, true) })
            {
                object zone = Activator.CreateInstance(zoneType, true);
                zoneType.GetField("Parent").SetValue(zone, train);
                zoneType.GetField("Steps").SetValue(zone, node);
                zoneType.GetField("Closed").SetValue(zone, closed);
                zones.Add(zone);
            }
            Assert.False(queries.IsRouteOccupied(new[] { 4, 9, 3 }, 9));
            Assert.True(queries.IsRouteOccupied(new[] { 4, 6 }, 9));
            Assert.False(queries.IsRouteOccupied(new[] { 6 }, 3));
        }

        [Fact]
        public void AfterTheWashTheCarWashCountsUpEachSecondAndIsIdleAgainAfterItsHold()
        {
            EntityQueries queries = Queries(Context(7, 0));
            FieldInfo junctions = typeof(EntityQueries).GetField("junctionNodes", BindingFlags.NonPublic | BindingFlags.Instance);
            junctions.SetValue(queries, Array.CreateInstance(junctions.FieldType.GetElementType(), 0));
            typeof(EntityQueries).GetField("spawnTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queries, 1000f);
            queries.SetPhase(9);
            for (int second = 1; second <= 15; second++)
            {
                queries.Update(new GameTime(TimeSpan.FromSeconds(second), TimeSpan.FromSeconds(0.01)), default, default, 0.01f);
                Assert.Equal(second < 15 ? 9 + second : 0, queries.phase);
            }
        }

        [Fact]
        public void SignalStateReadsTheLivePlatformOfTheId()
        {
            EntityQueries queries = Queries(Context(7, 0));
            var platforms = Field<List<ModelInstance2>>(queries, "platforms");
            platforms.Add(new ModelInstance2 { LodIndex = 3, IsVisible = true });
            platforms.Add(new ModelInstance2 { LodIndex = 5, IsVisible = true, PrimitiveCount = -2 });
            Assert.True(queries.HasSignalState(3, true));
            Assert.False(queries.HasSignalState(3, false));
            Assert.False(queries.HasSignalState(5, true));
            Assert.False(queries.HasSignalState(7, false));
        }

        [Fact]
        public void BellowsAndDoorsAttachToTheBodyPartsOfTheirTrain()
        {
            EntityQueries queries = Queries(Context(7, 0));
            var signs = (System.Collections.IList)typeof(EntityQueries).GetField("bogies", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            signs.Add(Make("Sign", ("Order", 8), ("Hash", 2u), ("IsActive", true)));
            signs.Add(Make("Sign", ("Order", 7), ("Hash", 1u), ("IsActive", true)));
            signs.Add(Make("Sign", ("Order", 7), ("Hash", 2u)));
            object bellows = Make("SlotFilter", ("RangeKey", Make("Stop2", ("Id", 7), ("Phase", 1), ("Delay", 2), ("Road", ""), ("Lane", "mech"))));
            Assert.Equal(1, FindSign(signs, bellows, "MatchesPrimary"));
            Assert.Equal(2, FindSign(signs, bellows, "MatchesSecondary"));
            object door = Make("Vehicle", ("Number", 7), ("LaneOffset", (short)2));
            Assert.Equal(2, FindSign(signs, Make("PrimaryFilter", ("Vehicle", door)), "MatchesPath"));
            var vehicles = (System.Collections.IList)typeof(EntityQueries).GetField("vehicles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
            vehicles.Add(Make("Vehicle", ("Number", 7), ("LaneOffset", (short)3)));
            vehicles.Add(door);
            object train = Make("EntityContext", ("Queries", queries));
            Assert.Equal(-1, FindSign(signs, Make("PathFilter", ("Context", train), ("Slot", (ushort)0)), "MatchesContextEntry"));
            Assert.Equal(2, FindSign(signs, Make("PathFilter", ("Context", train), ("Slot", (ushort)1)), "MatchesContextEntry"));
        }

        [Fact]
        public void RemovingATrainTakesEveryPartCarryingItsId()
        {
            EntityQueries queries = Queries(Context(7, 0));
            typeof(EntityQueries).GetField("segments", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(queries, Array.CreateInstance(typeof(EntityQueries).GetNestedType("Beacon", BindingFlags.NonPublic), 0));
            var parts = new[] { ("labels", "Variant"), ("zones", "Parent"), ("bogies", "Order"), ("boundaryMarkers", "Id"), ("overheadWires", "Id"), ("animatedMeshes", "Key"),
                ("lights", "Tag"), ("vehicles", "Number"), ("paths", "Source"), ("decals", "Stage"), ("decals2", "Stage"), ("trains", "Kind") };
            foreach (var (list, id) in parts)
            {
                var items = (System.Collections.IList)typeof(EntityQueries).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
                Type type = items.GetType().GetGenericArguments()[0];
                foreach (int train in new[] { 7, 8 })
                {
                    object item = Activator.CreateInstance(type, true);
                    type.GetField(id).SetValue(item, Convert.ChangeType(train, type.GetField(id).FieldType));
                    items.Add(item);
                }
            }
            queries.RemoveObjectsById(7);
            foreach (var (list, id) in parts)
            {
                var items = (System.Collections.IList)typeof(EntityQueries).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queries);
                Assert.Equal(8, Convert.ToInt32(items.GetType().GetGenericArguments()[0].GetField(id).GetValue(Assert.Single(items))));
            }
        }
    }
}
