using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using JalnoNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Scenery;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    [CollectionDefinition("LevelEditor", DisableParallelization = true)]
    public class LevelEditorCollection
    {
    }

    [Collection("LevelEditor")]
    public class LevelEditorTests : IDisposable
    {
        private readonly string route = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly SimulationContext context = new SimulationContext(16f / 9f, 2000f);
        private readonly GameHost host;
        private readonly LevelEditor editor;
        private readonly GameScreen screen;

        public LevelEditorTests()
        {
            Directory.CreateDirectory(route);
            host = new GameHost(null, null, null, context, null);
            host.LoadRouteInfo(Path.GetRelativePath(host.ResolvePath("Routes"), route));
            var terrain = new TerrainMap(null, null, context);
            screen = new GameScreen(null, null, host, context, terrain);
            var device = (GraphicsDevice)RuntimeHelpers.GetUninitializedObject(typeof(GraphicsDevice));
            editor = new LevelEditor(null, device, context, screen, host, null, null, null, terrain, null, null, null);
        }

        public void Dispose()
        {
            Directory.Delete(route, true);
        }

        private string RouteFile(string name)
        {
            return File.ReadAllText(Path.Combine(route, name));
        }

        private void WriteRouteFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(route, name), text);
        }

        [Fact]
        public void PointMarkersSaveIsWhatTheEditorLoadsBackAndWhatItsClicksPlaceMoveAndDelete()
        {
            const string markers = "3:100:200:45:2/4:-50:60:90:1:1";
            WriteRouteFile("znacky.txt", markers);
            editor.ProcessCommand("0=LoadZones");
            editor.SavePointMarkers();
            Assert.Equal(markers, RouteFile("znacky.txt"));
            editor.ProcessCommand("0=Redo");
            editor.ProcessCommand("0=LoadZones");
            ClickAt(1000f, 2000f);
            ClickAt(1000f, 2400f);
            ClickAt(100f, 200f);
            Call("HandleCommand", "ic_movexz", -1, "");
            ClickAt(500f, 600f);
            ClickAt(-50f, 60f);
            Call("HandleCommand", "ic_delete", -1, "");
            editor.SavePointMarkers();
            Assert.Equal("3:500:600:45:2/5:1000:2000:180:10", RouteFile("znacky.txt"));
        }

        private void ClickAt(float x, float z)
        {
            context.Camera.editor_poziceKurzoru = new Vector3(x, 0f, z);
            for (int frame = 0; frame < 21; frame++)
                MouseAt(ButtonState.Released);
            MouseAt(ButtonState.Pressed);
        }

        [Fact]
        public void WiresSaveIsWhatTheEditorLoadsBack()
        {
            const string wires = "5/6/100/0/200/90.5/50/0:7:2/2:30/3:4:1/4:9/5:3/6/9:abc|6/-1/300/0/400/180/40/1/7/10:1|7/-1/0/0/0/0/30/3:2/8|";
            WriteRouteFile("silnice.txt", wires);
            editor.ProcessCommand("0=LoadTrack");
            editor.SaveWires();
            Assert.Equal(wires, RouteFile("silnice.txt"));
        }

        [Fact]
        public void SoundZonesSaveIsWhatTheEditorLoadsBack()
        {
            const string zones = "Namesti/100/200/300/400/50/ambient01/110/210/310/410/7/1/120/2/poznamka\n12/300/0/40/80/Tunel/wind/10/20/30/40/15/1/x";
            WriteRouteFile("zvuky.txt", zones);
            editor.ProcessCommand("0=LoadObjects");
            editor.ExportPanels();
            Assert.Equal(zones, RouteFile("zvuky.txt"));
            editor.ProcessCommand("8=60=1");
        }

        private static readonly string Intersections = string.Join("\n",
            "k/1/2/5/22/0/Hlavni/1/-1/3/-1/4",
            "k/3/0/0/24/0/Vedlejsi/0/1/-1/-1/-1",
            "s/1/2/4/100.5/12.5/200.5/1.5/90/3",
            "g/2/1/ABBA/Skupina",
            "c/1/4/2/-1/3/a/b/c/d/150/250/30",
            "c/3/1/5/6/0/e/f/g/h", "");

        [Fact]
        public void PlacedSoundZonesAreNumberedPerKindAndLoadBackAsPlaced()
        {
            editor.AddNode(new Vector3(0f, 0f, 9000f), Vector3.Zero, 0, editor.AddNode(new Vector3(9000f, 0f, 9000f), Vector3.Zero, 0));
            ushort node = editor.AddNode(new Vector3(1100f, 0f, 2100f), Vector3.Zero, 0, editor.AddNode(new Vector3(3000f, 0f, 2100f), Vector3.Zero, 0));
            context.Camera.editor_poziceKurzoru = new Vector3(1000f, 0f, 2000f);
            editor.ProcessCommand("8=58=0");
            editor.ProcessCommand("8=58=2");
            editor.ProcessCommand("8=58=2");
            editor.ExportPanels();
            string placed = RouteFile("zvuky.txt");
            Assert.Equal(new[] { "Nová oblast/1000/2000/2000/1880/10/ambient01/2000/1860/1000/1860/0/0/10/1/-",
                "0/" + node + "/0/10/10/Nová oblast/ambient01/2000/1860/1000/1860/0/1/-",
                "1/" + node + "/0/10/10/Nová oblast/ambient01/2000/1860/1000/1860/0/1/-" }, placed.Split('\n'));
            editor.ProcessCommand("0=LoadObjects");
            editor.ExportPanels();
            Assert.Equal(placed, RouteFile("zvuky.txt"));
        }

        [Fact]
        public void TheZoneListShowsEveryZoneAgainAfterANewZone()
        {
            WriteRouteFile("zvuky.txt", "12/300/0/40/80/Tunel/wind/10/20/30/40/15/1/x");
            editor.ProcessCommand("0=LoadObjects");
            var panels = (System.Collections.IList)typeof(LevelEditor).GetField("panels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            Func<string> list = () => (string)panels[panels.Count - 1].GetType().GetField("Layout").GetValue(panels[panels.Count - 1]);
            editor.ProcessCommand("8=58=0");
            Assert.DoesNotContain("Tunel", list());
            editor.ProcessCommand("8=66");
            Assert.Contains("Tunel", list());
            editor.ProcessCommand("8=58=2");
            editor.ProcessCommand("8=63");
            Assert.Contains("Tunel", list());
        }

        [Fact]
        public void IntersectionsSaveIsWhatTheEditorLoadsBack()
        {
            WriteRouteFile("krizovatky.txt", Intersections);
            editor.ProcessCommand("0=LoadLinks");
            editor.SaveAndReset(true);
            Assert.Equal(Intersections, RouteFile("krizovatky.txt"));
        }

        [Fact]
        public void NewIntersectionIsUnlinkedAndARemovedOneTakesItsPartsAlong()
        {
            WriteRouteFile("krizovatky.txt", Intersections);
            editor.ProcessCommand("0=LoadLinks");
            context.Camera.editor_poziceKurzoru = new Vector3(5000f, 0f, 5000f);
            editor.ProcessCommand("8=25");
            context.Camera.editor_poziceKurzoru = new Vector3(300f, 0f, 200f);
            editor.ProcessCommand("8=24");
            editor.ProcessCommand("8=26");
            editor.SaveAndReset(true);
            Assert.Equal("k/3/0/0/24/0/Vedlejsi/0/1/-1/-1/-1\nk/4/1/6/22/0/Křižovatka 4/0/-1/-1/-1/-1\nc/3/1/5/6/0/e/f/g/h\n", RouteFile("krizovatky.txt"));
        }

        [Fact]
        public void FindingASignalOfTheChosenIntersectionLetsItBeDeleted()
        {
            WriteRouteFile("krizovatky.txt", Intersections);
            editor.ProcessCommand("0=LoadLinks");
            context.Camera.editor_poziceKurzoru = new Vector3(300f, 0f, 200f);
            foreach (string command in new[] { "8=24", "8=27", "8=29" })
                editor.ProcessCommand(command);
            editor.SaveAndReset(true);
            Assert.Equal(Intersections.Replace("s/1/2/4/100.5/12.5/200.5/1.5/90/3\n", ""), RouteFile("krizovatky.txt"));
        }

        [Fact]
        public void AGroupPatternTypedAsOnlyADashIsSavedEmptyOnEnter()
        {
            WriteRouteFile("krizovatky.txt", "k/1/2/5/22/0/Hlavni/1/-1/3/-1/4\n");
            editor.ProcessCommand("0=LoadLinks");
            context.Camera.editor_poziceKurzoru = new Vector3(300f, 0f, 200f);
            editor.ProcessCommand("8=24");
            typeof(LevelEditor).GetField("font", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, new SpriteFont(null, new List<Rectangle> { Rectangle.Empty }, new List<Rectangle> { Rectangle.Empty }, new List<char> { ' ' }, 10, 0f, new List<Vector3> { Vector3.Zero }, ' '));
            editor.ProcessCommand("8=30");
            editor.ProcessCommand("8=42=1");
            editor.ReceiveCharacter('-');
            Press(Keys.Enter);
            editor.SaveAndReset(true);
            Assert.Contains("\ng/1/1//", RouteFile("krizovatky.txt"));
        }

        [Fact]
        public void TheGameLoadsTheOverheadLinesZonesAndIntersectionsTheEditorSaved()
        {
            WriteRouteFile("zvuky.txt", "Namesti/100/200/300/400/50/ambient01/110/210/310/410/7/1/120/2/poznamka");
            WriteRouteFile("krizovatky.txt", "k/1/2/5/22/0/Hlavni/1/-1/3/-1/4\n");
            editor.ProcessCommand("0=LoadObjects");
            editor.ProcessCommand("0=LoadLinks");
            editor.SaveScene();
            editor.ExportPanels();
            editor.SaveAndReset(true);
            string[] parts = host.LoadRouteInfo(host.GetRouteName());
            Assert.Equal(RouteFile("rt.txt").Split('|')[3], parts[1]);
            Assert.Equal(RouteFile("zvuky.txt"), parts[3]);
            Assert.Equal(RouteFile("krizovatky.txt"), parts[6]);
        }

        private void AddDecal(ushort template, Vector3 origin, Vector3 rotation, ushort scale)
        {
            var attachments = (System.Collections.IList)typeof(LevelEditor).GetField("attachments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            object decal = Activator.CreateInstance(attachments.GetType().GetGenericArguments()[0]);
            decal.GetType().GetField("VertexCount").SetValue(decal, template);
            decal.GetType().GetField("Origin").SetValue(decal, origin);
            decal.GetType().GetField("Size").SetValue(decal, rotation);
            decal.GetType().GetField("IndexCount").SetValue(decal, scale);
            attachments.Add(decal);
        }

        [Fact]
        public void DecalsAreSavedGroupedByTemplateWhereTheGameLoadsThem()
        {
            AddDecal(7, new Vector3(100f, 0f, 200f), new Vector3(0f, 90f, 0f), 10);
            AddDecal(7, new Vector3(300f, 5.5f, 400f), new Vector3(0f, 45f, 0f), 1);
            AddDecal(8, new Vector3(10f, 0f, 20f), new Vector3(0f, 0f, 12f), 10);
            AddDecal(8, new Vector3(30f, 0f, 40f), new Vector3(3f, 180f, 0f), 20);
            editor.SaveSpans();
            Assert.Equal("#d7/100/200/90\n#d7/300/400/45/1/5.5|#d8/10/20/0/1/0/0/12\n#d8/30/40/180/20/0/3", RouteFile("deko.txt"));
            Assert.Equal(RouteFile("deko.txt"), host.LoadRouteInfo(host.GetRouteName())[8]);
        }

        [Fact]
        public void AClickWithAChosenDecalPlacesItAtTheCursor()
        {
            AddItem("brushSettings", ("Id", (ushort)7), ("Category", (ushort)1), ("Vertices", new VertexPositionNormalTexture[0]), ("Indices", new int[0]));
            editor.ProcessCommand("16=1");
            context.Camera.editor_poziceKurzoru = new Vector3(1000f, 0f, 2000f);
            MouseAt(ButtonState.Pressed);
            editor.SaveSpans();
            Assert.Equal("#d7/1000/2000/0", RouteFile("deko.txt"));
        }

        [Fact]
        public void ProfileSaveKeepsEveryValueInItsPlace()
        {
            var groups = (System.Collections.IList)typeof(LevelEditor).GetField("arrowGroups", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            object group = Activator.CreateInstance(groups.GetType().GetGenericArguments()[0]);
            group.GetType().GetField("Id").SetValue(group, (ushort)4);
            group.GetType().GetField("Points").SetValue(group, new[] { new Vector3(100f, 0f, 200f), new Vector3(300f, 5f, 400f), new Vector3(500f, 0f, 600f), new Vector3(700f, 0f, 800f) });
            group.GetType().GetField("Rotations").SetValue(group, new[] { new Vector3(0f, 90f, 0f), new Vector3(0f, 45f, 3f), new Vector3(2f, 0f, 0f), new Vector3(0f, 0f, 1f) });
            groups.Add(group);
            editor.SaveHeightmap();
            Assert.Equal("4/100;200;90/300;400;45;5;0;3/500;600;0;0;2/700;800;0;0;0;1", RouteFile("rt.txt").Split('|')[1]);
        }

        [Fact]
        public void AChosenProfileRunsFromTheCursorToWhereTheSceneIsClicked()
        {
            AddItem("doors", ("Id", (ushort)4), ("Group", (ushort)1));
            context.Camera.editor_poziceKurzoru = new Vector3(100f, 0f, 200f);
            editor.ProcessCommand("13=1");
            context.Camera.editor_poziceKurzoru = new Vector3(300f, 0f, 400f);
            MouseAt(ButtonState.Pressed);
            Assert.Equal(Vector3.Zero, typeof(LevelEditor).GetField("gravityDirection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
            editor.SaveHeightmap();
            Assert.Equal("4/100;200;0/300;400;0", RouteFile("rt.txt").Split('|')[1]);
        }

        [Fact]
        public void EachRouteFileSaveReplacesOnlyItsOwnSection()
        {
            WriteRouteFile("rt.txt", "objects|heights|terrain|wires");
            editor.SaveScene();
            Assert.Equal(new[] { "objects", "heights", "terrain", "k/\n" }, RouteFile("rt.txt").Split('|'));
            editor.SaveHeightmap();
            Assert.Equal(new[] { "objects", "", "terrain", "k/\n" }, RouteFile("rt.txt").Split('|'));
        }

        [Fact]
        public void PlacedObjectsAreSavedUnlinkedToOtherPieces()
        {
            ushort first = editor.AddNode(new Vector3(100f, 0f, 200f), new Vector3(0f, 90f, 0f), 3);
            ushort second = editor.AddNode(new Vector3(300f, 0f, 400f), Vector3.Zero, 2, first, 12.5f);
            context.Camera.editor_poziceKurzoru = new Vector3(500f, 0f, 600f);
            editor.AddTrackPoint(false);
            editor.SaveObjectLayers();
            string[] lines = RouteFile("rt.txt").Split('|')[0].Split('\n');
            Assert.Equal(first + "/-1/100/0/200/0/90/0/3", lines[0]);
            Assert.Equal(second + "/" + first + "/300/12.5/400/0/0/0/2", lines[1]);
            Assert.Equal(5, lines.Length);
            Assert.All(lines[2..4], line => Assert.Equal(9, line.Split('/').Length));
        }

        [Fact]
        public void DeletingAnObjectLeavesTheTrackAsItWas()
        {
            editor.ProcessCommand("0=popisky");
            typeof(LevelEditor).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 0);
            Call("HandleCommand", "ic_delete", -1, "");
            editor.SaveObjectLayers();
            Assert.Equal("", RouteFile("rt.txt"));
        }

        private ushort LinkedTrackFromOriginTo1000()
        {
            typeof(LevelEditor).GetField("gameTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, RuntimeHelpers.GetUninitializedObject(typeof(EntityQueries)));
            ushort end = editor.AddNode(new Vector3(1000f, 0f, 0f), Vector3.Zero, 0);
            ushort start = editor.AddNode(Vector3.Zero, new Vector3(0f, 270f, 0f), 0, end);
            Call("RefreshNode", 1, false);
            return start;
        }

        [Fact]
        public void AClickOnALoadedTrackInChodciLinksItThereIntoTheTrackSave()
        {
            ushort start = LinkedTrackFromOriginTo1000();
            editor.ProcessCommand("0=000016");
            context.Camera.editor_poziceKurzoru = new Vector3(512f, 0f, 0f);
            MouseAt(ButtonState.Pressed);
            editor.SaveObjectLayers();
            Assert.EndsWith("x/0/0/" + start + "/" + 0.8 + "/\n", RouteFile("rt.txt"));
        }

        [Fact]
        public void AClickInKontrolniZnackyOffersAMarkerAtTheCursorAndPicksAPlacedOneForDeleting()
        {
            editor.ProcessCommand("10=6");
            context.Camera.editor_poziceKurzoru = new Vector3(1000f, 0f, 2000f);
            MouseAt(ButtonState.Pressed);
            Call("HandleCommand", "btn_place", -1, "");
            Press(Keys.Enter);
            editor.SaveObjectLayers();
            Assert.EndsWith("k/1000/2000/0\n", RouteFile("rt.txt"));
            MouseAt(ButtonState.Pressed);
            Call("HandleCommand", "ic_delete", -1, "");
            editor.SaveObjectLayers();
            Assert.Equal("", RouteFile("rt.txt"));
        }

        [Fact]
        public void ALinkAddedInNapojeniNaKolejeTakesTheWheelsKindAndValueAndAClickPicksItForDeleting()
        {
            ushort start = LinkedTrackFromOriginTo1000();
            editor.ProcessCommand("10=4");
            ClickAt(512f, 0f);
            Call("HandleCommand", "btn_place", -1, "");
            foreach (int notches in new[] { 10, 3 })
            {
                Wheel(notches);
                Press(Keys.Enter);
            }
            editor.SaveObjectLayers();
            Assert.EndsWith("x/10/3/" + start + "/" + 0.8 + "/\n", RouteFile("rt.txt"));
            Press(Keys.Escape);
            ClickAt(512f, 0f);
            Call("HandleCommand", "ic_delete", -1, "");
            editor.SaveObjectLayers();
            Assert.DoesNotContain("x/", RouteFile("rt.txt"));
        }

        [Fact]
        public void AClickInChodciAtTheJointOfTwoTrackPiecesAddsOneLinkAndTheNextClickMovesItThere()
        {
            ushort start = LinkedTrackFromOriginTo1000();
            editor.AddNode(new Vector3(-1000f, 0f, 0f), new Vector3(0f, 270f, 0f), 0, start);
            Call("RefreshNode", 2, false);
            editor.ProcessCommand("0=000016");
            ClickAt(-15f, 0f);
            ClickAt(-15f, 0f);
            editor.SaveObjectLayers();
            Assert.Single(RouteFile("rt.txt").Split('\n'), line => line.StartsWith("x/"));
        }

        [Fact]
        public void TextTypedIntoALinksDescriptionKeepsOnlyAllowedCharactersAndIsSavedOnEnter()
        {
            ushort start = LinkedTrackFromOriginTo1000();
            editor.ProcessCommand("10=4");
            ClickAt(512f, 0f);
            Call("HandleCommand", "btn_place", -1, "");
            Wheel(6);
            Press(Keys.Enter);
            Press();
            Press(Keys.Enter);
            Call("HandleCommand", "ic_settings", -1, "");
            Wheel(3);
            Press(Keys.Enter);
            foreach (char character in "vrata/:0:0:01")
                editor.ReceiveCharacter(character);
            Press(Keys.Back);
            Press(Keys.Enter);
            editor.SaveObjectLayers();
            Assert.EndsWith("x/6/0/" + start + "/" + 0.8 + "//vrata:0:0:0\n", RouteFile("rt.txt"));
        }

        private void Wheel(int notches)
        {
            for (int i = 0; i < notches; i++)
                editor.Update(new GameTime(), new KeyboardState(), new MouseState(0, 0, -120, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), 0.05f);
        }

        private void Press(params Keys[] keys)
        {
            editor.Update(new GameTime(), new KeyboardState(keys), new MouseState(), 0.05f);
        }

        [Theory]
        [InlineData("3=1", 0, 1)]
        [InlineData("3=8", 0, 8)]
        [InlineData("3=15", 0, 15)]
        [InlineData("3=17", 0, 17)]
        [InlineData("3=13", 0, 13)]
        [InlineData("3=2", -200, -200)]
        public void SaveCommandsStartTheirSaveOnlyWhenNoneRuns(string command, int before, int after)
        {
            editor.activeIndex = before;
            editor.ProcessCommand(command);
            Assert.Equal(after, editor.activeIndex);
        }

        [Theory]
        [InlineData("0=Bounds", "Bounds")]
        [InlineData("0=napajeciSit", "Select")]
        [InlineData("0=zvuky", "LoadObjects")]
        [InlineData("0=kolejiste", "Cancel")]
        public void ModeCommandsPickTheirMode(string command, string mode)
        {
            editor.ProcessCommand(command);
            Assert.Equal(mode, editor.currentMode.ToString());
        }

        [Fact]
        public void SnapPutsTheCursorBesideTheNearestPointAndStaysWithoutOne()
        {
            context.Camera.editor_poziceKurzoru = new Vector3(1100f, 0f, 0f);
            editor.ProcessCommand("8=22");
            Assert.Equal(new Vector3(1100f, 0f, 0f), context.Camera.editor_poziceKurzoru);
            editor.AddNode(new Vector3(1000f, 0f, 0f), Vector3.Zero);
            editor.ProcessCommand("8=22");
            Assert.Equal(1157.44f, context.Camera.editor_poziceKurzoru.X, 2);
            Assert.Equal(0f, context.Camera.editor_poziceKurzoru.Z, 2);
        }

        [Fact]
        public void SearchNamesLoseTheirDiacritics()
        {
            Assert.Equal("namesti na usti u skoly, cerny kruzky", editor.StripDiacritics("náměstí na ústí u školy, černý kružký"));
        }

        private object Call(string method, params object[] args)
        {
            return typeof(LevelEditor).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, args);
        }

        private object Cell(int index)
        {
            var cells = (System.Collections.IList)typeof(LevelEditor).GetField("cells", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            return cells[index];
        }

        private static Vector3[,] Heights(object cell)
        {
            return (Vector3[,])cell.GetType().GetField("Positions").GetValue(cell);
        }

        [Fact]
        public void ResampledCellKeepsItsSlopeAndANewNeighbourMeetsItsEdge()
        {
            context.Camera.editor_poziceKurzoru = Vector3.Zero;
            Call("AddCell", 50f);
            Vector3[,] coarse = Heights(Cell(0));
            for (int row = 0; row < 3; row++)
                coarse[2, row].Y = 100f;
            typeof(LevelEditor).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 0);
            Call("CreateCell", 10f);
            Vector3[,] fine = Heights(Cell(0));
            Assert.Equal(11, fine.GetLength(0));
            Assert.Equal(0f, fine[5, 3].Y, 1);
            Assert.Equal(40f, fine[7, 3].Y, 1);
            Assert.Equal(100f, fine[10, 3].Y, 1);
            context.Camera.editor_poziceKurzoru = new Vector3(3936f, 0f, 0f);
            Call("AddCell", 10f);
            Vector3[,] east = Heights(Cell(1));
            Assert.Equal(100f, east[0, 6].Y, 1);
            Assert.Equal(0f, east[5, 6].Y, 1);
        }

        [Theory]
        [InlineData("ic_len", "DragPoint")]
        [InlineData("ic_sampling", "RaiseLower")]
        [InlineData("ic_flat", "Flatten")]
        [InlineData("ic_smooth_height", "Smooth")]
        [InlineData("ic_bbox", "Slope")]
        [InlineData("ic_cancel", "Navigate")]
        public void HeightToolsStartTheBrushTheTerrainIsEditedWith(string tool, string brush)
        {
            editor.ProcessCommand("15=1");
            Call("HandleCommand", tool, -1, "");
            Assert.Equal(brush, typeof(LevelEditor).GetField("currentStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor).ToString());
        }

        private void AddItem(string list, params (string Field, object Value)[] fields)
        {
            var items = (System.Collections.IList)typeof(LevelEditor).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            object item = Activator.CreateInstance(items.GetType().GetGenericArguments()[0]);
            foreach (var field in fields)
                item.GetType().GetField(field.Field).SetValue(item, field.Value);
            items.Add(item);
        }

        [Fact]
        public void ObjectLayersSaveIsTheMapTheGameBuildsTracksStopsAndRailingsFrom()
        {
            ushort node = editor.AddNode(new Vector3(100f, 0f, 200f), new Vector3(0f, 90f, 0f), 3);
            AddItem("links2", ("Id", 6), ("TargetId", 2), ("NodeIndex", 1), ("Offset", 0.25f), ("Name", "Zastavka"), ("Extra", ""));
            AddItem("landmarks", ("Id", 5), ("NextId", 6), ("Kind", (ushort)2), ("Position", new Vector3(300f, 0f, 400f)), ("Height", 12f));
            editor.SaveObjectLayers();
            string map = host.LoadRouteInfo(host.GetRouteName())[9];
            Assert.Equal(RouteFile("rt.txt").Split('|')[0], map);
            Assert.Equal(new[] { node + "/-1/100/0/200/0/90/0/3", Resources.StringTable.mQ() + "/6/2/1/0.25/Zastavka", Resources.StringTable.Text341() + "/5/6/2/300/12/400", "" }, map.Split('\n'));
        }

        [Fact]
        public void AddedRoadPointsStandAtTheCursorEachAfterTheLast()
        {
            WriteRouteFile("silnice.txt", "");
            editor.ProcessCommand("0=LoadTrack");
            context.Camera.editor_poziceKurzoru = new Vector3(100f, 0f, 200f);
            editor.ProcessCommand("9=1");
            context.Camera.editor_poziceKurzoru = new Vector3(300f, 0f, 400f);
            editor.ProcessCommand("9=1");
            editor.SaveWires();
            Assert.Equal("0/1/100/0/200/0/40/2:5|1/-1/300/0/400/0/40|", RouteFile("silnice.txt"));
        }

        [Fact]
        public void CollidersSaveIsReadByTheGameAsShieldsAndZones()
        {
            AddItem("dialogs", ("Sphere", new BoundingSphere(new Vector3(100f, 0f, 200f), 30f)));
            AddItem("boxRegions", ("Box", new BoundingBox(new Vector3(10f, 0f, 20f), new Vector3(50f, 0f, 60f))));
            host.WriteFile(editor.SerializeColliders(), "Routes/" + host.GetRouteName(), "ents.txt");
            Assert.Equal(new[] { Resources.StringTable.ShieldTag() + "/100/200/30", Resources.StringTable.ZoneTag() + "/10/20/50/60" }, host.LoadRouteInfo(host.GetRouteName())[4].Split('\n'));
        }

        [Fact]
        public void TheCollisionMenuEntriesPlaceSpheresAndBoxesWhereTheSceneIsClicked()
        {
            foreach (string entry in new[] { Resources.StringTable.LookupString942(), Resources.StringTable.LookupString940() })
            {
                editor.ProcessCommand(entry);
                Assert.Equal("Volumes", editor.currentMode.ToString());
                context.Camera.editor_poziceKurzoru = new Vector3(1000f, 0f, 2000f);
                MouseAt(ButtonState.Pressed);
                Call("HandleCommand", "btn_place", -1, "");
                for (int frame = 0; frame < 20; frame++)
                    MouseAt(ButtonState.Released);
            }
            Assert.Equal(Resources.StringTable.ShieldTag() + "/1000/2000/39\n" + Resources.StringTable.ZoneTag() + "/1000/2000/1040/2040", editor.SerializeColliders());
        }

        [Theory]
        [InlineData("0=00000008", null, "3=4")]
        [InlineData("0=povrchPrvky", "ic_delete", "3=17")]
        public void SignAndDecorationEditsPutTheirSaveInThePreview(string mode, string edit, string save)
        {
            editor.AddLabel(32, 28, save, 0, -30, 150, 25, "", "", 0, false);
            AddDecal(7, new Vector3(100f, 0f, 200f), Vector3.Zero, 10);
            editor.ProcessCommand(mode);
            typeof(LevelEditor).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 0);
            if (edit != null)
                Call("HandleCommand", edit, -1, "");
            var buttons = (System.Collections.IList)typeof(LevelEditor).GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            object button = buttons[buttons.Count - 1];
            Assert.True(((Vector2)button.GetType().GetField("Position").GetValue(button)).Y >= 0f);
        }

        [Theory]
        [InlineData("8=1", "5/-1/0/0/0/0/50|", "5/-1/0/0/0/0/55|")]
        [InlineData("8=1", "5/-1/0/0/0/0/160|", "5/-1/0/0/0/0/160|")]
        [InlineData("8=0", "5/-1/0/0/0/0/10|", "5/-1/0/0/0/0/10|")]
        [InlineData("8=5", "5/-1/0/0/0/0/50/6|", "5/-1/0/0/0/0/50/7|")]
        [InlineData("8=5", "5/-1/0/0/0/0/50/8|", "5/-1/0/0/0/0/50/8|")]
        [InlineData("8=7", "5/-1/0/0/0/0/50/2:20|", "5/-1/0/0/0/0/50/2:20|")]
        [InlineData("8=8", "5/-1/0/0/0/0/50/2:4|", "5/-1/0/0/0/0/50/1|")]
        [InlineData("8=9", "5/-1/0/0/0/0/50/1|", "5/-1/0/0/0/0/50|")]
        public void WireCommandsEditTheSelectedNodeWithinTheirLimits(string command, string before, string after)
        {
            WriteRouteFile("silnice.txt", before);
            editor.ProcessCommand("0=LoadTrack");
            context.Camera.editor_poziceKurzoru = new Vector3(40f, 0f, 0f);
            MouseAt(ButtonState.Pressed);
            editor.ProcessCommand(command);
            editor.SaveWires();
            Assert.Equal(after, RouteFile("silnice.txt"));
        }

        [Fact]
        public void AMeasurementRunsFromTheClickedPointToTheCursor()
        {
            var anchors = new Vector3[5];
            typeof(LevelEditor).GetField("anchors", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, anchors);
            editor.ProcessCommand("8=56");
            context.Camera.editor_poziceKurzoru = new Vector3(1000f, 0f, 2000f);
            MouseAt(ButtonState.Pressed);
            MouseAt(ButtonState.Released);
            context.Camera.editor_poziceKurzoru = new Vector3(1000f, 0f, 2393.6f);
            MouseAt(ButtonState.Released);
            Assert.Equal(new[] { new Vector3(1000f, 0f, 2000f), new Vector3(1000f, 0f, 2393.6f) }, anchors[..2]);
            Assert.Equal(anchors[0], typeof(LevelEditor).GetField("velocity", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
        }
        [Fact]
        public void EditorKeysMoveTheCursorWhereTheViewLooksAndTheRightMouseButtonTurnsTheView()
        {
            Kamera camera = context.Camera;
            camera.typ = Kamera.CameraType.Editor;
            camera.Update(new KeyboardState(), new MouseState(), 0.05f, 0f);
            var looks = new Vector2[2];
            for (int turn = 0; turn < 2; turn++)
            {
                Vector3 start = camera.editor_poziceKurzoru;
                Vector3 look = start - camera.PoziceKamery();
                looks[turn] = Vector2.Normalize(new Vector2(look.X, look.Z));
                camera.Update(new KeyboardState(Keys.Up), new MouseState(), 0.05f, 0f);
                Vector2 moved = Vector2.Normalize(new Vector2(camera.editor_poziceKurzoru.X - start.X, camera.editor_poziceKurzoru.Z - start.Z));
                Assert.Equal(1f, Vector2.Dot(moved, looks[turn]), 3);
                camera.Update(new KeyboardState(), new MouseState(200, 0, 0, ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released), 0.05f, 0f);
            }
            Assert.Equal(0.5f, Vector2.Dot(looks[0], looks[1]), 3);
        }

        private void MouseAt(ButtonState left, float seconds = 0.05f)
        {
            editor.Update(new GameTime(), new KeyboardState(), new MouseState(400, 300, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), seconds);
        }

        private void SetUpOverheadLine()
        {
            var gauge = (DistanceGauge)RuntimeHelpers.GetUninitializedObject(typeof(DistanceGauge));
            FieldInfo pieces = typeof(DistanceGauge).GetField("pieces", BindingFlags.NonPublic | BindingFlags.Instance);
            pieces.SetValue(gauge, Activator.CreateInstance(pieces.FieldType));
            typeof(LevelEditor).GetField("meshBuilder2", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, gauge);
            object device = typeof(LevelEditor).GetField("graphicsDevice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            typeof(GraphicsDevice).GetField("_viewport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, new Viewport(0, 0, 800, 600));
            context.Camera.typ = Kamera.CameraType.Editor;
            context.Camera.Update(new KeyboardState(), new MouseState(), 0.05f, 0f);
        }

        [Fact]
        public void ClicksInTheOverheadLinePlacePolesEachSpannedToTheLastDeletingOneLeavesTheOtherLinesAMovedPoleFollowsTheCursorAndClicksLayAFeederCableFromPoleToPole()
        {
            SetUpOverheadLine();
            foreach (float z in new[] { 2000f, 6000f })
            {
                Call("HandleCommand", "ic_cancel", -1, "");
                editor.ProcessCommand("17=1");
                foreach (float x in new[] { 1000f, 3000f })
                {
                    context.Camera.editor_poziceKurzoru = new Vector3(x, 0f, z);
                    for (int frame = 0; frame < 20; frame++)
                        MouseAt(ButtonState.Released);
                    MouseAt(ButtonState.Pressed);
                }
            }
            Call("HandleCommand", "ic_delete", -1, "");
            typeof(LevelEditor).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 1);
            Call("HandleCommand", "ic_movexz", -1, "");
            context.Camera.editor_poziceKurzoru = new Vector3(3000f, 0f, 2500f);
            for (int frame = 0; frame < 20; frame++)
                MouseAt(ButtonState.Released);
            MouseAt(ButtonState.Pressed);
            context.Camera.editor_poziceKurzoru = new Vector3(3000f, 0f, 4000f);
            MouseAt(ButtonState.Released);
            editor.ProcessCommand("17=3");
            foreach (float x in new[] { 1010f, 2990f })
            {
                context.Camera.editor_poziceKurzoru = new Vector3(x, 0f, x < 2000f ? 2000f : 2500f);
                for (int frame = 0; frame < 20; frame++)
                    MouseAt(ButtonState.Released);
                MouseAt(ButtonState.Pressed);
            }
            editor.SaveScene();
            Assert.Equal("k/\nc/1000_216_2000/3000_216_2500\n0/1/0/1000/0/2000/0\n1/-1/0/3000/0/2500/0\n", RouteFile("rt.txt").Split('|')[3]);
        }

        [Fact]
        public void ThePoleBeforeADeletedLastPoleMovesAndSaves()
        {
            SetUpOverheadLine();
            editor.ProcessCommand("17=1");
            foreach (float x in new[] { 1000f, 2000f, 3000f })
                ClickAt(x, 2000f);
            Call("HandleCommand", "ic_delete", -1, "");
            typeof(LevelEditor).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 1);
            Call("HandleCommand", "ic_movexz", -1, "");
            context.Camera.editor_poziceKurzoru = new Vector3(2000f, 0f, 2500f);
            MouseAt(ButtonState.Released);
            editor.SaveScene();
            Assert.Equal("k/\n0/1/0/1000/0/2000/0\n1/-1/0/2000/0/2500/0\n", RouteFile("rt.txt").Split('|')[3]);
        }

        [Fact]
        public void AClickOnAButtonInTheFeederCablesBeginsNoCable()
        {
            editor.ProcessCommand("17=3");
            MouseAt(ButtonState.Released);
            editor.IsHit(new Vector2(390f, 290f), 20, 20);
            MouseAt(ButtonState.Pressed);
            Assert.Empty((System.Collections.IList)typeof(LevelEditor).GetField("cables", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
        }

        [Theory]
        [InlineData("0=zvuky")]
        [InlineData("0=000016")]
        public void AfterAButtonAClickSetsAMeasuringPointInRuchUlicAndChodci(string mode)
        {
            var anchors = new Vector3[5];
            typeof(LevelEditor).GetField("anchors", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, anchors);
            editor.ProcessCommand(mode);
            editor.ProcessCommand("8=56");
            MouseAt(ButtonState.Released);
            editor.IsHit(new Vector2(390f, 290f), 20, 20);
            ClickAt(1000f, 2000f);
            Assert.Equal(new Vector3(1000f, 0f, 2000f), anchors[0]);
        }

        [Fact]
        public void AClickOnAFeederCableSelectsItForItsActionButtons()
        {
            object device = typeof(LevelEditor).GetField("graphicsDevice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            typeof(GraphicsDevice).GetField("_viewport", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, new Viewport(0, 0, 800, 600));
            context.Camera.typ = Kamera.CameraType.Editor;
            context.Camera.Update(new KeyboardState(), new MouseState(), 0.05f, 0f);
            AddItem("cables", ("Points", new[] { new Vector3(-200f, 0f, 0f), new Vector3(200f, 0f, 0f) }), ("AdditionalHeights", new float[2]), ("Bounds", new BoundingBox(new Vector3(-200f, -20f, -20f), new Vector3(200f, 20f, 20f))));
            editor.ProcessCommand("17=3");
            MouseAt(ButtonState.Pressed);
            Assert.Equal("CableSelected", typeof(LevelEditor).GetField("currentLayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor).ToString());
        }

        [Fact]
        public void AClickPlacesTheChosenObjectAtTheCursorAndAMovedObjectFollowsTheCursorThroughABackupIntoTheSaveWithoutTheGamesStopSigns()
        {
            object assets = typeof(GameScreen).GetField("Assets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
            var models = (System.Collections.IList)assets.GetType().GetField("objekty", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(assets);
            foreach (string name in new[] { "stanek", "pristresek", Resources.StringTable.StationSignName() })
            {
                object model = RuntimeHelpers.GetUninitializedObject(models.GetType().GetGenericArguments()[0]);
                model.GetType().GetField("Key").SetValue(model, name);
                models.Add(model);
                AddItem("portals", ("Name", name));
            }
            FieldInfo line = typeof(LevelEditor).GetField("currentLineIndex", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int place = 0; place < 2; place++)
            {
                line.SetValue(editor, place);
                context.Camera.editor_poziceKurzoru = new Vector3(1000f + 12000f * place, 0f, 2000f);
                MouseAt(ButtonState.Pressed);
                for (int frame = 0; frame < 20; frame++)
                    MouseAt(ButtonState.Released);
            }
            screen.AddSign(new Vector3(500f, 0f, 500f), Vector3.Zero, Resources.StringTable.StationSignName(), 0f);
            Assert.Equal("pristresek/13000/2000\nstanek/1000/2000\n", screen.BuildDescription());
            editor.ProcessCommand("0=popisky");
            typeof(LevelEditor).GetField("selectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 1);
            Call("HandleCommand", "ic_movexz", -1, "");
            screen.BuildDescription();
            context.Camera.editor_poziceKurzoru = new Vector3(1500f, 0f, 2500f);
            MouseAt(ButtonState.Released);
            screen.BuildDescription();
            Assert.Equal("pristresek/1500/2500\nstanek/1000/2000\n", RouteFile("popis_objektu"));
        }

        [Fact]
        public void ASelectionsActionButtonsOpenToFullSizeWithinHalfASecond()
        {
            FieldInfo alpha = typeof(LevelEditor).GetField("alpha", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int selection = 0; selection < 3; selection++)
            {
                MouseAt(ButtonState.Released);
                Call("ClampPanelPosition", true);
                Assert.Equal(0f, 0.2f * (5 - (float)alpha.GetValue(editor)));
                MouseAt(ButtonState.Released, 0.25f);
                Assert.Equal(1f, 0.2f * (5 - (float)alpha.GetValue(editor)));
            }
        }

        [Fact]
        public void LinkingALabelToARoadOrTrackLeavesTheRoadsBeingEditedToTheirSave()
        {
            const string roads = "5/6/100/0/200/90/50/2:4|6/-1/300/0/400/180/40|7/-1/90000/0/0/0/30|";
            WriteRouteFile("silnice.txt", roads);
            WriteRouteFile("krizovatky.txt", "k/1/2/5/22/0/Hlavni/1/-1/3/-1/4\nc/1/0/-1/-1/3/a/b/c/d\nc/1/1/-1/-1/4/a/b/c/d\n");
            editor.ProcessCommand("0=LoadTrack");
            editor.ProcessCommand("0=LoadLinks");
            editor.ProcessCommand("8=50=0");
            editor.ProcessCommand("8=50=1");
            editor.SaveWires();
            Assert.Equal(roads, RouteFile("silnice.txt"));
        }
    }
}
