using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Scenery;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    [CollectionDefinition("cwd", DisableParallelization = true)]
    public class CwdCollection
    {
    }

    [Collection("cwd")]
    public class GameHostTests
    {
        static readonly string Data = Path.Combine(AppContext.BaseDirectory, "Data");
        static readonly string SettingsFile = Path.Combine(Data, "settings.ini");
        static readonly string Shipped = StringTableTests.RepoFile("Data/settings.ini");

        static void InGameFolder(Action test)
        {
            string cwd = Directory.GetCurrentDirectory();
            string routes = Path.Combine(Data, "Routes");
            bool hadRoutes = Directory.Exists(routes);
            File.Copy(Shipped, SettingsFile, true);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            try
            {
                test();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                File.Copy(Shipped, SettingsFile, true);
                foreach (string route in Directory.Exists(routes) ? Directory.GetDirectories(routes, "gh-test-*") : new string[0])
                    Directory.Delete(route, true);
                if (!hadRoutes && Directory.Exists(routes) && !Directory.EnumerateFileSystemEntries(routes).Any())
                    Directory.Delete(routes);
            }
        }

        static string Route(string name, string drives)
        {
            string route = "gh-test-" + name;
            Directory.CreateDirectory(Path.Combine(Data, "Routes", route));
            File.WriteAllText(Path.Combine(Data, "Routes", route, "drives.txt"), drives);
            return route;
        }

        static void EditSettings(string shipped, string edited)
        {
            File.WriteAllText(SettingsFile, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(Shipped), shipped, edited));
        }

        static GameHost NewHost(SimulationContext context = null)
        {
            context = context ?? new SimulationContext(1.6f, 2000f);
            return new GameHost(null, null, new CryptoHelper(), context, new JoystickInput(context));
        }

        static void Press(GameHost host, Keys key)
        {
            host.UpdateMenu(new KeyboardState(key), new MouseState(), 0.1f);
            host.UpdateMenu(new KeyboardState(), new MouseState(), 0.1f);
        }

        static void LoadLikeHra(GameHost host, SimulationContext context)
        {
            host.LoadSettings();
            string[] time = host.GetTimeSettings().Split('_');
            context.Clock.AktualizovatCas(Array.ConvertAll(time, int.Parse));
            host.ApplyTimeSettings();
        }

        [Fact]
        public void MenuChoicesGiveTheStatesHraHandlesAndTheChosenDrive()
        {
            InGameFolder(() =>
            {
                string route = Route("Brno", "Ranní/1/A/0/t3/p/0/0\nNoční/9/B/0/kt8/p/0/2\n");
                GameHost host = NewHost();

                Press(host, Keys.Down);
                Press(host, Keys.Down);
                Press(host, Keys.Enter);
                Assert.Equal(5, host.GetState());
                host.HandleInfoRequest();
                Press(host, Keys.Enter);
                Assert.Equal(1, host.GetState());
                host.HandleBackRequest();
                Press(host, Keys.Down);
                Press(host, Keys.Enter);
                Press(host, Keys.Enter);
                Assert.Equal("1", host.GetSetting("weather"));
                Press(host, Keys.Escape);
                host.HandleBackRequest();
                Assert.Equal("0", host.GetSetting("weather"));

                Press(host, Keys.Enter);
                Assert.Equal(6, host.GetState());
                host.HandleGameListRequest();
                Assert.True(host.HasGameList);
                Press(host, Keys.Enter);
                Press(host, Keys.Escape);
                Assert.Equal(1, host.GetState());
                host.HandleBackRequest();
                Press(host, Keys.Enter);
                Press(host, Keys.Down);
                Press(host, Keys.Enter);
                Assert.Equal(3, host.GetState());
                string[] record = host.GetSelectedRoute().Split('/');
                Assert.Equal(new[] { "Noční", "9", "B", "0", "kt8", route, "p", "0", "2" }, record);
                Assert.Equal(string.Join("/", record), NewHost().GetSelectedRoute());
                Assert.Contains("weather=0", File.ReadAllLines(SettingsFile));
                host.SetBusy(false);
                host.SetState(0);

                host.ResetMenu(0);
                Press(host, Keys.Up);
                Press(host, Keys.Enter);
                Press(host, Keys.Escape);
                Assert.Equal(21, host.GetState());
                host.SetState(0);
                host.CancelAction();
                Assert.Equal(0, host.GetMenuSelection());
                Press(host, Keys.Enter);
                Press(host, Keys.Enter);
                Assert.Equal(20, host.GetState());
                host.SetState(0);
                host.ConfirmAction();
                Assert.Equal(11, host.GetMenuSelection());
                host.ReportModifiedVehicle();
                Assert.Equal(2000, host.GetState());
            });
        }

        [Fact]
        public void ShippedSettingsGiveTheValuesHraStartsWith()
        {
            InGameFolder(() =>
            {
                var context = new SimulationContext(1.6f, 2000f);
                GameHost host = NewHost(context);
                LoadLikeHra(host, context);
                Assert.False(host.SettingsError);
                Assert.Equal(new DateTime(2022, 3, 14, 8, 20, 0), context.Clock.cas);
                Assert.Equal(new Vector2(1280, 720), host.GetResolution());
                Assert.True(host.BloomEnabled);
                Assert.Equal(0, host.GetMultiSampleCount());
                Assert.Equal("0", host.GetSetting("weather"));
                Assert.False(host.IsOnlineSession);
            });
        }

        [Fact]
        public void EditedSettingsAreReadAndKeptInRange()
        {
            InGameFolder(() =>
            {
                File.WriteAllText(SettingsFile, File.ReadAllText(Shipped)
                    .Replace("time=14_3_2022_8_20_0_0", "time=1_1_2020_0_0_0_1").Replace("view_distance=2000", "view_distance=3500")
                    .Replace("draw_distance=1500", "draw_distance=800").Replace("detail=2", "detail=7")
                    .Replace("antialiasing=0", "antialiasing=2").Replace("traffic_density=0.5", "traffic_density=1.5")
                    .Replace("control_mode=0", "control_mode=1"));
                var context = new SimulationContext(1.6f, 2000f);
                GameHost host = NewHost(context);
                LoadLikeHra(host, context);
                Assert.False(host.SettingsError);
                Assert.InRange(context.Clock.cas, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.Equal(3500f, host.GetViewDistance());
                Assert.Equal(800, host.GetDrawDistance());
                Assert.Equal(3, host.DetailLevel);
                Assert.Equal(4, host.GetMultiSampleCount());
                Assert.Equal(1f, host.TrafficDensity);
                Assert.Equal(1, host.DefaultControlMode);
            });
        }

        [Theory]
        [InlineData(null)]
        [InlineData("time=14_3_2022_8_20_0")]
        [InlineData("time=14_3_2022_8_2O_0_0")]
        [InlineData("time=31_2_2022_8_20_0_0")]
        public void SettingsHraCannotStartFromAreAnError(string time)
        {
            InGameFolder(() =>
            {
                GameHost host = NewHost();
                if (time == null)
                    File.Delete(SettingsFile);
                else
                    EditSettings("time=14_3_2022_8_20_0_0", time);
                host.LoadSettings();
                Assert.True(host.SettingsError);
            });
        }

        [Fact]
        public void RouteFolderGivesTheComponentsHraBuildsTheWorldFrom()
        {
            InGameFolder(() =>
            {
                string route = Route("Ostrava", "Ranní/1/A/0/t3/p/0/1\n");
                string folder = Path.Combine(Data, "Routes", route);
                File.WriteAllText(Path.Combine(folder, "rt.txt"), "0|1|teren|draty");
                File.WriteAllText(Path.Combine(folder, "signals.txt"), "vyhybka/1");
                File.WriteAllText(Path.Combine(folder, "zvuky.txt"), "zvuk/1");
                File.WriteAllText(Path.Combine(folder, "surfaces.txt"), "s/1");
                File.WriteAllText(Path.Combine(folder, "krizovatky.txt"), "k/1");
                File.WriteAllText(Path.Combine(folder, "deko.txt"), "#d1/1");
                File.WriteAllText(Path.Combine(folder, "info.txt"), "style=2\r\nday_start=4\r\n");
                EditSettings("\nroute=[^\n]*\n", "\nroute=" + route + "\n");
                GameHost host = NewHost();

                host.LoadRouteInfo(host.GetSelectedRoute().Split('/')[5]);
                Assert.NotEqual(host.RequestedRoute, host.LoadedRoute);
                host.SetText("popis_objektu", "dum/1/2\r\nstrom/3/4", "");
                host.WriteFile("e/1", "Routes/" + host.GetRouteName(), "ents.txt");
                string[] parts = host.LoadRouteInfo(host.GetSelectedRoute().Split('/')[5]);

                Assert.Equal(host.RequestedRoute, host.LoadedRoute);
                Assert.Equal(new[] { "dum/1/2\nstrom/3/4", "draty", "vyhybka/1", "zvuk/1", "e/1", "s/1", "k/1", "teren", "#d1/1", "0" }, parts);
                Assert.Equal(2, host.RouteStyle);
                Assert.Equal(4, host.DayStartHour);
            });
        }

        [Fact]
        public void TheCabComputerListsTheSampleLines()
        {
            var host = (GameHost)RuntimeHelpers.GetUninitializedObject(typeof(GameHost));
            host.LoadRouteInfo("ukazka");
            var cab = (CabinScreen)RuntimeHelpers.GetUninitializedObject(typeof(CabinScreen));
            FieldInfo trains = typeof(CabinScreen).GetField("trains", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo stations = typeof(CabinScreen).GetField("stations", BindingFlags.NonPublic | BindingFlags.Instance);
            trains.SetValue(cab, Activator.CreateInstance(trains.FieldType));
            stations.SetValue(cab, Activator.CreateInstance(stations.FieldType));
            typeof(CabinScreen).GetMethod("LoadTrains", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cab, new object[] { host.GetServiceList() });
            Assert.Equal(new[] { "1 Konečná <> Náměstí", "2 Sídliště <> U Trati" },
                ((System.Collections.IEnumerable)stations.GetValue(cab)).Cast<object>().Select(s => s.GetType().GetField("Code").GetValue(s) + " " + s.GetType().GetField("Name").GetValue(s)));
        }

        [Fact]
        public void SavingASettingKeepsTheJoystickBindingsWrittenSinceTheGameReadTheFile()
        {
            InGameFolder(() =>
            {
                var context = new SimulationContext(1.6f, 2000f);
                var joystick = new JoystickInput(context);
                var host = new GameHost(null, null, new CryptoHelper(), context, joystick);
                joystick.OpenControlPanel();
                for (int button = 0; button < JoystickInput.ActionCount; button++)
                {
                    joystick.ApplyState(new int[3], Enumerable.Range(0, JoystickInput.ActionCount).Select(b => b == button).ToArray(), false);
                    joystick.SavePreviousState();
                }
                foreach (int[] axes in new[] { new int[3], new[] { 32767, 0, 0 }, new[] { 32767, -32768, 0 }, new[] { 32767, -32768, 32767 } })
                    joystick.ApplyState(axes, new bool[JoystickInput.ActionCount], false);

                host.SetSettings(new ushort[] { 2 }, new[] { "7" });

                string[] saved = File.ReadAllLines(SettingsFile);
                Assert.Contains("joystick_buttons=0,1,2,3,4,5,6,7,8,9,10,11,12,13,14", saved);
                Assert.Contains("joystick_axes=0,1,2", saved);
                Assert.Contains("cab2=7", saved);
                Assert.Equal(new[] { "cab2=5" }, File.ReadAllLines(Shipped).Except(saved));
            });
        }

        [Fact]
        public void EndedDrivesAddUpInTheCareerTotalsOfTheirVehicleKind()
        {
            InGameFolder(() =>
            {
                NewHost().ApplyValues(new[] { 2f, 1.5f });
                Assert.Equal("", NewHost().GetSetting("career_totals"));
                EditSettings("career=0(?s:(.*))career_totals=", "career=1$1career_totals=0_abc_1");
                NewHost().ApplyValues(new[] { 2f, 1.5f, 5000f });
                NewHost().ApplyValues(new[] { 2f, 1.5f, 5000f });
                NewHost().ApplyValues(new[] { 0f, 150f, 0f, 5000f });
                Assert.Equal("2_3_10000|0_150_1_5000", NewHost().GetSetting("career_totals"));
            });
        }
    }
}
