/*
 * Drives the whole viewer through Program.Act commands (press, type, row, check, slide, mouse,
 * key, click, wait) and checks loading, warnings, visibility, transparency, camera, wire modes,
 * settings, the file browser, file watching and quitting. RuleTests then checks triangulation
 * areas, reading, error paths, part colours, zoom limits and the floor texture. SceneTest gives
 * each test a fresh scene and a temporary working directory, and it writes GeoJSON through small
 * string helpers. Tests run one at a time because they share static scene state and the
 * process-wide working directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Poly2Tri.Tests
{
    // Each test starts the scene as the player builds it, in a fresh working directory.
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder gives each test its own folder for the files it
        /// writes.
        /// </summary>
        protected readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The field initializer runs before the constructor body, so this holds the directory from
        /// before the change, and Dispose puts it back.
        /// </summary>
        private readonly string cwd = Environment.CurrentDirectory;

        protected SceneTest()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            // Host and MainManager.objects are static, so whatever the previous test left is
            // cleared before the scene is built.
            Host.Clear();
            MainManager.objects.Clear();
            // The label size starts at 110, well above the 55 from which U7 sees part labels
            // shown.
            UIManager.labelSize = 110;
            Application.quitRequested = false;
            // The scene is built and one frame is run before any test step acts on it.
            Program.Build();
            Host.Frame();
        }

        public void Dispose()
        {
            // The old directory is restored before the delete because the folder being removed is
            // still the working directory.
            Environment.CurrentDirectory = cwd;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Appending index 0 closes the ring as GeoJSON does: Ring(0,0,1,0,1,1) gives
        /// [[0,0],[1,0],[1,1],[0,0]].
        /// </summary>
        protected static string Ring(params int[] xy) =>
            "[" + string.Join(",", Enumerable.Range(0, xy.Length / 2).Concat(new[] { 0 }).Select(i => $"[{xy[2 * i]},{xy[2 * i + 1]}]")) + "]";
        protected static string Polygon(params string[] rings) => "{\"type\":\"Polygon\",\"coordinates\":[" + string.Join(",", rings) + "]}";
        /// <summary>
        /// The height argument adds visinaEtaze 3 by default; an empty string leaves the key out,
        /// so the reader falls back to its default height.
        /// </summary>
        protected static string Floor(int n, int elevation, string geometry, string height = ",\"visinaEtaze\":3") =>
            $"{{\"type\":\"Feature\",\"properties\":{{\"stevilkaEtaze\":{n},\"nadmorskaVisinaEtaze\":{elevation}{height}}},\"geometry\":{geometry}}}";
        /// <summary>
        /// delStavbeID is always n + 100, so part 3 has ID 103, which is what the reader test and
        /// the part warning expect.
        /// </summary>
        protected static string Part(int n, int floor, int tip, string geometry) =>
            $"{{\"type\":\"Feature\",\"properties\":{{\"stevilkaEtaze\":{floor},\"delStavbeID\":{n + 100},\"stevilkaDelaStavbe\":{n},\"tipPoligona\":{tip},\"izmerjenaPovrsina\":12.5,\"sprememba\":\"N\"}},\"geometry\":{geometry}}}";

        /// <summary>
        /// Wraps the features in a FeatureCollection inside the test folder and returns the full
        /// path.
        /// </summary>
        protected string Write(string name, params string[] features)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "{\"type\":\"FeatureCollection\",\"features\":[" + string.Join(",", features) + "]}");
            return path;
        }

        // Two floors, the first with a hole and a concave part, the second with a shaft.
        protected string[] Building() => new[]
        {
            Write("e.geojson", Floor(2, 103, Polygon(Ring(0, 0, 10, 0, 10, 6, 0, 6))),
                Floor(1, 100, Polygon(Ring(0, 0, 10, 0, 10, 6, 0, 6), Ring(4, 2, 4, 4, 6, 4, 6, 2)))),
            Write("d.geojson", Part(1, 1, 1, Polygon(Ring(0, 0, 4, 0, 4, 2, 2, 2, 2, 6, 0, 6))),
                Part(2, 2, 2, Polygon(Ring(6, 0, 10, 0, 10, 6, 6, 6)))),
        };

        protected static ObjectController Controller => MainManager.objects[0].GetComponent<ObjectController>();
        protected static List<Etaza> Floors => Controller.etaze;
        /// <summary>
        /// Reads a non-public instance field by reflection; a wrong name gives a null FieldInfo and
        /// so a NullReferenceException.
        /// </summary>
        protected static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        /// <summary>
        /// Rows are in display order, top floor first, each floor followed by its parts, as U1
        /// checks.
        /// </summary>
        protected static List<Toggle> Rows => Enumerable.Range(0, Program.floorToggles.childCount).Select(i => Program.floorToggles.GetChild(i).GetComponent<Toggle>()).ToList();
        protected static IEnumerable<string> RowTexts => Rows.Select(r => r.transform.Find("Label").GetComponent<Text>().text);

        protected static string Warning
        {
            get
            {
                Transform modal = Field<Transform>(Program.ui, "modalPanel");
                // This is null while the modal panel is hidden, so a closed warning reads as null.
                return modal.gameObject.activeSelf ? modal.Find("Text").GetComponent<Text>().text : null;
            }
        }

        /// <summary>
        /// Two vectors count as equal when they are less than 0.001 apart.
        /// </summary>
        protected static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3, $"expected {expected}, got {actual}");
    }

    public class JobTests : SceneTest
    {
        [Fact]
        public void U1_Load_FromFileListTextFieldAndRefresh()
        {
            Program.main.Generate(Building());
            Host.Frame();
            Assert.Equal(new[] { 1, 2 }, Floors.Select(e => e.stevilkaEtaze));
            // The bottom floor is the 10 by 6 rectangle with a square hole: 8 points and one hole
            // give 8 + 2·1 − 2 = 8 triangles.
            Assert.Equal(8, Floors[0].meshData.mesh.triangles.Length / 3);
            Assert.Equal(3f, Floors[1].meshData.obj.transform.position.y, 4);
            DelStavbe part = Floors[0].deliStavbe.Single();
            // The L-shaped part has 6 points, so it gives 6 − 2 = 4 triangles.
            Assert.Equal(4, part.meshData.mesh.triangles.Length / 3);
            Assert.Equal(Color.blue, part.color);
            Assert.Equal("1", part.buildingPartNumber.GetComponent<TextMesh>().text);
            // The tip 2 part on the top floor is listed as Jašek in the rows and gets no number
            // label.
            Assert.Null(Floors[1].deliStavbe.Single().buildingPartNumber);
            Assert.Equal(new[] { "Etaža 2", "Jašek", "Etaža 1", "Del stavbe 1" }, RowTexts);

            // Loading only the floors file replaces the building instead of adding a second
            // object, and it leaves no part rows.
            Program.Act("type " + Path.Combine(dir, "e.geojson"));
            Program.Act("press Generate");
            Assert.Single(MainManager.objects);
            Assert.Equal(new[] { "Etaža 2", "Etaža 1" }, RowTexts);

            // Refresh brings back all four rows of the full building.
            Program.Act("press Refresh");
            Assert.Equal(4, Rows.Count);
        }

        [Fact]
        public void U2_Warnings_ShownAndClosed()
        {
            string missing = Path.Combine(dir, "missing.geojson");
            Program.Act("type " + missing);
            // A missing file shows the reader's warning and loads nothing.
            Program.Act("press Generate");
            Assert.Equal("Napaka pri branju datoteke " + missing, Warning);
            Assert.Empty(MainManager.objects);
            Program.Act("press CloseWarning");
            Assert.Null(Warning);

            // The full building is loaded first so the next asserts can show that a failed load
            // also removes its rows.
            Building();
            Program.Act("press Refresh");
            // Polygon("[]") holds one empty ring, so the floor's outline has no points.
            Program.Act("type " + Write("empty.geojson", Floor(1, 0, Polygon("[]"))));
            Program.Act("press Generate");
            Assert.Equal("Prazni poligon v etazi 1", Warning);
            // No unbuilt floor is kept for the frames to draw, and the old building's rows go.
            Assert.Empty(Floors);
            Assert.Empty(Rows);

            // Three collinear points enclose no area, so triangulation fails.
            Program.Act("type " + Write("line.geojson", Floor(1, 0, Polygon(Ring(0, 0, 1, 0, 2, 0)))));
            Program.Act("press Generate");
            Assert.Equal("Napaka pri triangulaciji poligona prve etaze", Warning);
            Assert.Empty(Floors);

            // Part 9 names floor 7, which no file gives.
            Program.main.Generate(new[] { Write("f.geojson", Floor(1, 0, Polygon(Ring(0, 0, 4, 0, 4, 4)))), Write("p.geojson", Part(9, 7, 1, Polygon(Ring(0, 0, 1, 0, 1, 1)))) });
            Assert.Equal("Etaza 7 za del stavbe 9 ni bila najdena", Warning);
        }

        [Fact]
        public void U3_Visibility_RowsAllPartsAllFloorsAndTheList()
        {
            Building();
            Program.Act("press Refresh");
            DelStavbe part = Floors[0].deliStavbe.Single();
            // Row 2 is the bottom floor and row 3 is its part, following the row order checked in
            // U1.
            Program.Act("row 2");
            Assert.False(Floors[0].meshData.obj.activeSelf);
            Program.Act("row 3");
            Assert.False(part.meshData.show);
            Assert.False(part.buildingPartNumber.activeSelf);
            Program.Act("row 3");
            Assert.True(part.meshData.show);

            // Hiding all parts hides every part and its label but leaves the part's row checked;
            // "check Rows on" then turns that row off.
            Program.Act("check Parts off");
            Assert.All(Floors.SelectMany(e => e.deliStavbe), d => Assert.False(d.meshData.show));
            Assert.False(part.buildingPartNumber.activeSelf);
            Assert.True(Rows[3].isOn);
            Program.Act("check Rows on");
            Assert.False(Rows[3].isOn);
            Program.Act("check Parts on");
            Assert.True(part.buildingPartNumber.activeSelf);

            // Hiding all floors also unchecks the floor rows; HideList shows and hides the panel
            // that holds the rows.
            Program.Act("check Floors off");
            Assert.All(Floors, e => Assert.False(e.meshData.obj.activeSelf));
            Assert.False(Rows[0].isOn);
            Program.Act("check HideList on");
            Assert.False(Program.floorToggles.parent.gameObject.activeSelf);
            Program.Act("check HideList off");
            Assert.True(Program.floorToggles.parent.gameObject.activeSelf);
        }

        [Fact]
        public void U4_Transparency_FadesBelowTheThreshold()
        {
            Building();
            Program.Act("press Refresh");
            // Alpha 0.5 puts the material into the Standard shader's transparent setup: render
            // queue 3000, _Mode 2, the alpha-blend keyword and a OneMinusSrcAlpha destination
            // blend.
            Program.Act("slide Alpha 0.5");
            Material m = Floors[0].meshData.obj.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.All(Floors, e => Assert.Equal(0.5f, e.meshData.obj.GetComponent<MeshRenderer>().sharedMaterial.color.a));
            Assert.Equal(3000, m.renderQueue);
            Assert.Equal(2, m.GetFloat("_Mode"));
            Assert.True(m.IsKeywordEnabled("_ALPHABLEND_ON"));
            Assert.Equal((int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, m.GetInt("_DstBlend"));

            // At 0.97 the material is back to opaque: queue -1 means the shader's own queue, _Mode
            // is 0 and the keyword is off.
            Program.Act("slide Alpha 0.97");
            Assert.Equal(-1, m.renderQueue);
            Assert.Equal(0, m.GetFloat("_Mode"));
            Assert.False(m.IsKeywordEnabled("_ALPHABLEND_ON"));

            // A new load takes the slider's value.
            Program.Act("slide Alpha 0.2");
            Program.Act("press Refresh");
            Assert.Equal(0.2f, Floors[1].meshData.obj.GetComponent<MeshRenderer>().sharedMaterial.color.a);
        }

        [Fact]
        public void U5_Camera_ZoomPanRotateAndViews()
        {
            Building();
            Program.Act("press Refresh");
            Transform cam = Field<Movement>(Program.ui, "cameraMovement").transform;
            // The camera starts 10 back on z. Scroll 0.1 brings it to 9.25, a drag of 1 with
            // button 1 moves x to -2.664, and a drag of 1 with button 2 or with LeftAlt each turns
            // it a further 14.4 degrees.
            Near(new Vector3(0, 0, -10), cam.position);
            Program.Act("scroll 0.1");
            Near(new Vector3(0, 0, -9.25f), cam.position);
            Program.Act("mouse 1 2 0");
            Near(new Vector3(-2.664f, 0, -9.25f), cam.position);
            Program.Act("mouse 2 1 0");
            Assert.Equal(14.4f, cam.rotation.eulerAngles.y, 3);
            Program.Act("mouse LeftAlt 1 0");
            Assert.Equal(28.8f, cam.rotation.eulerAngles.y, 3);
            // The views keep the distance 9.25 and centre on height 1.5: Top sits above that point
            // looking down at 90 degrees, Left sits on -x and Back on +z.
            Program.Act("press Top");
            Near(new Vector3(0, 1.5f + 9.25f, 0), cam.position);
            Near(new Vector3(90, 0, 0), cam.rotation.eulerAngles);
            Program.Act("press Left");
            Near(new Vector3(-9.25f, 1.5f, 0), cam.position);
            Program.Act("press Back");
            Near(new Vector3(0, 1.5f, 9.25f), cam.position);
        }

        [Fact]
        public void U6_WireModes_KeyFCycles()
        {
            Building();
            Program.Act("press Refresh");
            wireframe bottom = Floors[0].meshData.obj.GetComponent<wireframe>();
            MeshRenderer top = Floors[1].meshData.obj.GetComponent<MeshRenderer>();
            Assert.True(top.enabled);
            // Key F cycles three modes: first the top floor is hidden while the bottom floor still
            // shows, then the bottom floor is drawn only as wires, then everything is solid again.
            Program.Act("key F");
            Assert.False(top.enabled);
            Assert.True(bottom.GetComponent<MeshRenderer>().enabled);
            Program.Act("key F");
            Assert.False(bottom.GetComponent<MeshRenderer>().enabled);
            Assert.True(bottom.render_wiresframe);
            // Outlines (36 lines) and the bottom floor's 8 triangles drawn as wires (24 edges).
            Assert.Equal(2 * (36 + 24), GL.vertices.Count);
            Program.Act("key F");
            Assert.True(top.enabled);
            Assert.False(bottom.render_wiresframe);
        }

        [Fact]
        public void U7_Settings_OpenCloseAndLabelSize()
        {
            Building();
            Program.Act("press Refresh");
            GameObject settings = Field<GameObject>(Program.ui, "settingsWindow");
            // Settings toggles its window. Labels show only from size 55 upward and take that size
            // as their font size.
            Program.Act("press Settings");
            Assert.True(settings.activeSelf);
            Program.Act("press Settings");
            Assert.False(settings.activeSelf);
            GameObject label = Floors[0].deliStavbe.Single().buildingPartNumber;
            Program.Act("slide LabelSize 54.9");
            Assert.False(label.activeSelf);
            Program.Act("slide LabelSize 55");
            Assert.True(label.activeSelf);
            Assert.Equal(55, label.GetComponent<TextMesh>().fontSize);
        }

        [Fact]
        public void U8_FileBrowser_WalkChooseTwoAndCancel()
        {
            // The files go into subfolder b next to a non-GeoJSON file, so the browser must walk
            // into b and list only .geojson names.
            Directory.CreateDirectory(Path.Combine(dir, "b"));
            string[] files = Building();
            foreach (string f in files) File.Move(f, Path.Combine(dir, "b", Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(dir, "b", "x.txt"), "");
            Program.Act("press SelectFile");
            Program.Act("click b");
            Program.Act("wait 1");
            Assert.Contains("e.geojson", GUI.drawn);
            Assert.DoesNotContain("x.txt", GUI.drawn);
            Program.Act("click e.geojson");
            Program.Act("click d.geojson");
            Program.Act("click d.geojson");
            Program.Act("click d.geojson");
            // Three clicks on d.geojson must leave it chosen, since four rows need both files; the
            // text field shows the first chosen file.
            Program.Act("click Select");
            Assert.False(Program.main.showFileSelect);
            Assert.Equal(Path.Combine(dir, "b", "e.geojson"), Program.main.inputfile.text);
            Assert.Equal(4, Rows.Count);

            Program.Act("press SelectFile");
            Program.Act("click e.geojson");
            // Cancel closes the browser and keeps the building that is already loaded.
            Program.Act("click Cancel");
            Assert.False(Program.main.showFileSelect);
            Assert.Equal(4, Rows.Count);
        }

        [Fact]
        public void U9_Listen_LoadsTheFilesTheWatchedFileNames()
        {
            string[] files = Building();
            string watched = Path.Combine(dir, "watch.txt");
            File.WriteAllText(watched, "");
            Program.main.ListenToApplication(watched);
            // Writing the two paths into the watched file triggers a load. The loop polls up to
            // 200 times 50 ms, about 10 seconds, running a frame each time.
            File.WriteAllText(watched, files[0] + "\n" + files[1] + "\n");
            for (int i = 0; i < 200 && (MainManager.objects.Count == 0 || Rows.Count < 4); i++)
            {
                Thread.Sleep(50);
                Program.Act("wait 1");
            }
            Assert.Equal(4, Rows.Count);
        }

        [Fact]
        public void U10_Outlines_DrawnForShownFloors()
        {
            Building();
            Program.Act("press Refresh");
            // Three lines a point: the bottom floor has 8 points, the top floor 4.
            Assert.Equal(2 * 3 * (8 + 4), GL.vertices.Count);
            Program.Act("row 0");
            Assert.Equal(2 * 3 * 8, GL.vertices.Count);
            Assert.Contains(new Vector3(-5, 3, -3), GL.vertices);
        }

        [Fact]
        public void U11_Quit_EndsThePlayer()
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter shown = new StringWriter();
            // Main reads commands from standard input and echoes each one as "> command"; the
            // missing echo for Refresh shows that reading stopped after Quit.
            Console.SetIn(new StringReader("press Quit\npress Refresh\n"));
            Console.SetOut(shown);
            try
            {
                Program.Main(new string[0]);
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            Assert.True(Application.quitRequested);
            Assert.Contains("> press Quit", shown.ToString());
            Assert.DoesNotContain("> press Refresh", shown.ToString());
        }
    }

    public class RuleTests : SceneTest
    {
        /// <summary>
        /// Sums each triangle's area as half the length of its cross product, so a covered hole
        /// would show up as extra area.
        /// </summary>
        private static float Area(Mesh mesh)
        {
            Vector3[] v = mesh.vertices;
            int[] t = mesh.triangles;
            float area = 0;
            for (int i = 0; i < t.Length; i += 3)
            {
                area += Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).magnitude / 2;
            }
            return area;
        }

        private static Poly2Mesh.Polygon Shape(int[] outside, params int[][] holes)
        {
            // Pairs map to x and z with y set to 0, as in FileReader, and the rings are left open;
            // the empty UV lists are what CreateMesh copies its uv from.
            Func<int[], List<Vector3>> ring = xy => Enumerable.Range(0, xy.Length / 2).Select(i => new Vector3(xy[2 * i], 0, xy[2 * i + 1])).ToList();
            return new Poly2Mesh.Polygon
            {
                outside = ring(outside),
                holes = holes.Select(ring).ToList(),
                outsideUVs = new List<Vector2>(),
                holesUVs = new List<List<Vector2>>(),
            };
        }

        [Fact]
        public void Triangulation_CoversConcaveOutlinesLessTheirHoles()
        {
            // A comb with collinear points on its base, clockwise.
            Mesh comb = Poly2Mesh.CreateMesh(Shape(new[] { 0, 0, 0, 4, 1, 4, 1, 1, 3, 1, 3, 4, 4, 4, 4, 0, 2, 0 }));
            // The 4 by 4 square less the 2 by 3 notch leaves 10. All 9 points stay vertices,
            // including (2, 0), which lies on the base.
            Assert.Equal(10, Area(comb), 4);
            Assert.Equal(9, comb.vertices.Length);
            Mesh holes = Poly2Mesh.CreateMesh(Shape(new[] { 0, 0, 10, 0, 10, 10, 0, 10 }, new[] { 1, 1, 3, 1, 3, 3, 1, 3 }, new[] { 6, 5, 6, 8, 9, 8, 9, 5 }));
            // The area is 100 less the holes' 4 and 9. Twelve points and two holes give 12 + 2·2 −
            // 2 = 14 triangles.
            Assert.Equal(100 - 4 - 9, Area(holes), 4);
            Assert.Equal(12 + 2 * 2 - 2, holes.triangles.Length / 3);
            // Three collinear points leave no triangle to cut, so CreateMesh throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Poly2Mesh.CreateMesh(Shape(new[] { 0, 0, 1, 1, 2, 2 })));
        }

        [Fact]
        public void FileReader_PolygonsMultiPolygonsHeightsOrderAndFailures()
        {
            // A MultiPolygon of two triangles, given with an empty height string so floor 2 takes
            // the default height.
            string multi = "{\"type\":\"MultiPolygon\",\"coordinates\":[[" + Ring(0, 0, 4, 0, 4, 4) + "],[" + Ring(5, 5, 6, 5, 6, 6) + "]]}";
            FileReader reader = new FileReader();
            FileReader.ReturnType result = reader.Read(new[]
            {
                Write("e.geojson", Floor(2, 103, multi, ""), Floor(1, 100, Polygon(Ring(0, 0, 4, 0, 4, 4, 0, 4), Ring(1, 1, 2, 1, 2, 2)))),
                Write("d.geojson", Part(3, 1, 2, Polygon(Ring(0, 0, 1, 0, 1, 1)))),
            });
            Assert.Equal(FileReader.ReturnType.EtazeDelistavb, result);
            // Floor 2 is written first, yet the floors come out as 1, 2. The 4-point outline keeps
            // 4 points and the 3-point hole keeps 3 once the closing points are dropped.
            Assert.Equal(new[] { 1, 2 }, reader.Etaze.Select(e => e.stevilkaEtaze));
            Assert.Equal(3f, reader.Etaze[0].visinaEtaze);
            Assert.Equal(MainManager.inst.defaultHeight, reader.Etaze[1].visinaEtaze);
            Assert.Equal(2, reader.Etaze[1].polygons.Count);
            Assert.Equal("MultiPolygon", reader.Etaze[1].geometryType);
            Poly2Mesh.Polygon floor = reader.Etaze[0].polygons.Single();
            Assert.Equal(new Vector3(4, 0, 4), floor.outside[2]);
            Assert.Equal(4, floor.outside.Count);
            Assert.Equal(3, floor.holes.Single().Count);
            DelStavbe part = reader.DeliStavb.Single();
            Assert.Equal(new object[] { 3, 1, 103, 2, 12.5, 'N' }, new object[] { part.stevilkaDelaStavbe, part.stevilkaEtaze, part.delStavbeID, part.tipPoligona, part.izmerjenaPovrsina, part.sprememba });

            // d.geojson holds only a part, so it reads without error yet gives Napaka because no
            // floor was found.
            Assert.Equal(FileReader.ReturnType.Napaka, new FileReader().Read(new[] { Path.Combine(dir, "d.geojson") }));
            File.WriteAllText(Path.Combine(dir, "x.geojson"), "{\"type\":\"Feature\"}");
            // A top-level Feature is not a FeatureCollection, so the result is Napaka and the
            // reader's warning names that file.
            Assert.Equal(FileReader.ReturnType.Napaka, new FileReader().Read(new[] { Path.Combine(dir, "e.geojson"), Path.Combine(dir, "x.geojson") }));
            Assert.Equal("Napaka pri branju datoteke " + Path.Combine(dir, "x.geojson"), Warning);
        }

        [Fact]
        public void Create_ErrorPathsDropFailedFloorsAndParts()
        {
            // Floor 2 and part 3 are both three collinear points; both are dropped, part 4 stays,
            // and the last warning names part 3 by its ID 103.
            Program.main.Generate(new[]
            {
                Write("e.geojson", Floor(1, 0, Polygon(Ring(0, 0, 4, 0, 4, 4))), Floor(2, 3, Polygon(Ring(0, 0, 1, 0, 2, 0)))),
                Write("d.geojson", Part(3, 1, 1, Polygon(Ring(0, 0, 1, 1, 2, 2))), Part(4, 1, 1, Polygon(Ring(0, 0, 1, 0, 1, 1)))),
            });
            Host.Frame();
            Assert.Equal(new[] { 1 }, Floors.Select(e => e.stevilkaEtaze));
            Assert.Equal(new[] { 4 }, Floors[0].deliStavbe.Select(d => d.stevilkaDelaStavbe));
            Assert.Equal("Napaka pri ustvarjanju dela stavbe ID 103 stevilka 3", Warning);

            // Creating from nulls clears the floors and hides the row list.
            Controller.Create(null, null);
            Assert.Empty(Floors);
            Assert.False(Program.floorToggles.parent.gameObject.activeSelf);
        }

        [Fact]
        public void PartColours_WrapIntoTheSixteen()
        {
            string square = Polygon(Ring(0, 0, 1, 0, 1, 1, 0, 1));
            // Parts 17, 16, 0 and -3: part 17 gets blue like part 1 in U1, parts 16 and 0 share a
            // colour, and -3 gets a third, which fits part numbers wrapping into sixteen colours.
            Program.main.Generate(new[] { Write("e.geojson", Floor(1, 0, square)), Write("d.geojson", Part(17, 1, 1, square), Part(16, 1, 1, square), Part(0, 1, 1, square), Part(-3, 1, 1, square)) });
            Assert.Equal(new[] { Color.blue, new Color(0.7f, 0.5f, 0.9f, 1f), new Color(0.7f, 0.5f, 0.9f, 1f), new Color(0.6f, 0.3f, 0.9f, 1f) }, Floors[0].deliStavbe.Select(d => d.color));
        }

        [Fact]
        public void Zoom_StaysWithinItsBoundsAndWaitsForTheFileBrowser()
        {
            Transform cam = Field<Movement>(Program.ui, "cameraMovement").transform;
            // Zoom is clamped, at 1500 when scrolling out and at 1 when scrolling in; while the
            // file browser is open, scrolling does nothing.
            Program.Act("scroll -1000");
            Near(new Vector3(0, 0, -1500), cam.position);
            Program.Act("scroll 1.3");
            Program.Act("scroll 1.3");
            Near(new Vector3(0, 0, -1), cam.position);
            Program.Act("press SelectFile");
            Program.Act("scroll -1");
            Near(new Vector3(0, 0, -1), cam.position);
        }

        [Fact]
        public void HidingAllParts_FillsTheWholeFloorTextureWhite()
        {
            Building();
            Program.Act("press Refresh");
            Texture2D texture = (Texture2D)Floors[0].meshData.obj.GetComponent<MeshRenderer>().material.mainTexture;
            // The texture starts with some fully transparent pixels. After all parts are hidden, r
            // & g & b & a equals 255 only when all four channels are 255, meaning opaque white.
            Assert.Contains(texture.GetPixels32(), p => p.a == 0);
            Program.Act("check Parts off");
            Assert.All(texture.GetPixels32(), p => Assert.Equal(255, p.r & p.g & p.b & p.a));
        }
    }
}
