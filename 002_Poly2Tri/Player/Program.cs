/*
 * Drives the viewer's scripts from plain text. Build creates the scene objects and fills the
 * scripts' serialized fields, private ones included, by reflection. Main runs one frame,
 * optionally hands a file from the first argument to MainManager, then prints the scene. It then
 * reads one action a line until input ends or the application asks to quit. Act turns each action
 * into script calls or pressed input and then runs frames. Input is cleared after every frame, so
 * a key or mouse move counts for one frame only.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the viewer's scripts: builds the scene as they expect it, runs the
/// frames through the engine stand-in and takes the user's actions from standard input, one a
/// line, printing what the scene shows after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Handles saved by Build so that Act and Show can reach the same objects.
    /// </summary>
    public static MainManager main;
    public static UIManager ui;
    public static Transform floorToggles;
    public static Slider alphaSlider;

    public static void Main(string[] args)
    {
        // Invariant culture means float.Parse in Act and the numbers printed by Show always use
        // '.'.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Build();
        // One frame runs before any file is handed over, as in a scene that has already started.
        Host.Frame();
        if (args.Length > 0)
        {
            // Made absolute so the path no longer depends on the current directory the scripts may
            // use.
            main.ListenToApplication(Path.GetFullPath(args[0]));
        }
        Console.Write(Show());
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // The action is echoed so the transcript pairs each action with the scene printed
            // after it.
            Console.WriteLine("> " + line);
            Act(line);
            Console.Write(Show());
        }
    }

    // The scene: a camera with Movement, the manager with its prefabs and resources, and the UI.
    public static void Build()
    {
        Material material = new Material();
        GameObject prefabs = new GameObject("Prefabs");
        // An inactive parent keeps the template objects under it out of the shown scene.
        prefabs.SetActive(false);

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        Movement movement = camera.AddComponent<Movement>();

        GameObject manager = new GameObject("MainManager");
        // The manager stays inactive until every field below is filled and is switched on at the
        // end.
        manager.SetActive(false);
        main = manager.AddComponent<MainManager>();
        main.floorPrefab = Prefab(prefabs, "Floor", material);
        main.floorPrefab.AddComponent<wireframe>();
        main.BuildingPartNumberPrefab = new GameObject("Number");
        main.BuildingPartNumberPrefab.AddComponent<TextMesh>();
        main.BuildingPartNumberPrefab.transform.SetParent(prefabs.transform);
        main.colorizationCamera = new GameObject("Colorization Camera").AddComponent<Camera>();
        main.colorizationCamera.targetTexture = new RenderTexture(1024, 1024, 24);
        main.LowResolutionRenderTexture = new RenderTexture(256, 256, 24);
        main.colorizationBackgroundObject = Prefab(null, "Background", material);
        main.colorizationForegroundObjectPrefab = Prefab(prefabs, "Foreground", material);
        main.colorizationForegroundObject = Prefab(null, "Foreground", material);
        main.lineMaterial = new Material();
        main.skin = new GUISkin();
        main.fileBrowserImages = Enumerable.Range(0, 4).Select(i => new Texture2D(1, 1)).ToArray();
        // _pointobj is filled through Set because the public fields can be assigned directly but
        // this one is not.
        Set(main, "_pointobj", Prefab(prefabs, "Point", material));
        main.inputfile = new GameObject("InputFile").AddComponent<InputField>();
        manager.SetActive(true);

        GameObject canvas = new GameObject("Canvas");
        ui = canvas.AddComponent<UIManager>();
        ScrollRect scrollRect = new GameObject("Floors").AddComponent<ScrollRect>();
        floorToggles = new GameObject("Content").transform;
        floorToggles.SetParent(scrollRect.transform);
        GameObject floorToggle = Row(prefabs, "FloorToggle");
        GameObject floorPartToggle = Row(prefabs, "FloorPartToggle");
        new GameObject("Color").AddComponent<Image>().transform.SetParent(floorPartToggle.transform);
        alphaSlider = new GameObject("Alpha").AddComponent<Slider>();
        // Set before the listener is added, so setting it does not call SetAlpha.
        alphaSlider.value = 1;
        alphaSlider.onValueChanged.AddListener(main.SetAlpha);
        GameObject modalPanel = new GameObject("Modal");
        new GameObject("Text").AddComponent<Text>().transform.SetParent(modalPanel.transform);
        Set(ui, "scrollRect", scrollRect);
        Set(ui, "floorToggles", floorToggles);
        Set(ui, "floorTogglePrefab", floorToggle);
        Set(ui, "floorPartTogglePrefab", floorPartToggle);
        Set(ui, "alphaSlider", alphaSlider);
        Set(ui, "modalPanel", modalPanel.transform);
        Set(ui, "cameraMovement", movement);
        Set(ui, "settingsWindow", new GameObject("Settings"));
        // Under the canvas, Show can find "Modal" through ui.transform, and the list's visibility
        // is read from floorToggles.parent, the scroll rect.
        foreach (GameObject o in new[] { scrollRect.gameObject, modalPanel }) o.transform.SetParent(canvas.transform);
    }

    private static GameObject Prefab(GameObject prefabs, string name, Material material)
    {
        GameObject o = new GameObject(name);
        o.AddComponent<MeshFilter>();
        o.AddComponent<MeshRenderer>().sharedMaterial = material;
        // With no parent the object stays a top-level, active scene object, as the colourization
        // background and foreground are.
        if (prefabs != null) o.transform.SetParent(prefabs.transform);
        return o;
    }

    private static GameObject Row(GameObject prefabs, string name)
    {
        GameObject row = new GameObject(name);
        row.AddComponent<Toggle>();
        new GameObject("Label").AddComponent<Text>().transform.SetParent(row.transform);
        row.transform.SetParent(prefabs.transform);
        return row;
    }

    // The engine sets a script's serialized fields, private ones too.
    private static void Set(object target, string field, object value)
    {
        // Matches public and private instance fields. A wrong name makes GetField return null and
        // Build fail with a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Carries out one action of the user and runs the frames it takes.
    /// </summary>
    public static void Act(string line)
    {
        // The verb is split off once, and the rest is kept whole for "type", "press" and "click".
        // It is split again for actions with several words: "mouse 1 0.5 -2" gives a = ["1",
        // "0.5", "-2"].
        string[] w = line.Split(new[] { ' ' }, 2);
        string rest = w.Length > 1 ? w[1] : "";
        string[] a = rest.Split(' ');
        // One frame runs after each action. "wait N" runs N frames instead.
        int frames = 1;
        // As in the engine, an exception in a script is logged and the scene goes on.
        try
        {
            switch (w[0])
            {
                case "type": main.inputfile.text = rest; break;
                case "press": Press(rest); break;
                case "click": GUI.click = rest; break;
                case "row":
                    // Flips the toggle of the Nth list row, so whatever listens to that toggle
                    // reacts within the action.
                    Toggle row = floorToggles.GetChild(int.Parse(rest)).GetComponent<Toggle>();
                    row.isOn = !row.isOn;
                    break;
                case "check": Check(a[0], a[1] == "on"); break;
                case "slide":
                    if (a[0] == "Alpha") alphaSlider.value = float.Parse(a[1]);
                    else ui.SetLabelFontSize(float.Parse(a[1]));
                    break;
                case "key":
                    Input.keys.Add(Key(rest));
                    Input.keysDown.Add(Key(rest));
                    break;
                case "mouse":
                    // The first word is either a mouse button number or a key name held while the
                    // mouse moves by the given X and Y.
                    if (int.TryParse(a[0], out int button)) Input.mouseButtons.Add(button);
                    else Input.keys.Add(Key(a[0]));
                    Input.axes["Mouse X"] = float.Parse(a[1]);
                    Input.axes["Mouse Y"] = float.Parse(a[2]);
                    break;
                case "scroll": Input.axes["Mouse ScrollWheel"] = float.Parse(rest); break;
                case "wait": frames = int.Parse(rest); break;
                // An unknown action returns before the frame loop, so no frame runs for it.
                default: Console.WriteLine("unknown action: " + line); return;
            }
        }
        catch (Exception e)
        {
            // Bad arguments or script errors are logged, and the frames still run.
            Debug.LogError(e);
        }
        for (int i = 0; i < frames; i++)
        {
            // Input set by the action is seen by the first frame only, because it is cleared after
            // that frame. "key" adds both held and pressed-down states for it.
            Host.Frame();
            Input.axes.Clear();
            Input.mouseButtons.Clear();
            Input.keys.Clear();
            Input.keysDown.Clear();
            // Only multi-frame waits sleep one frame time per frame, so time-based motion sees
            // real time pass.
            if (frames > 1) Thread.Sleep((int)(Time.deltaTime * 1000));
        }
    }

    /// <summary>
    /// An unknown key name makes Enum.Parse throw, which Act's catch logs.
    /// </summary>
    private static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name);

    private static void Press(string button)
    {
        switch (button)
        {
            case "Generate": main.Generate(); break;
            case "Refresh": main.Refresh(); break;
            case "SelectFile": main.FileSelect(); break;
            case "Quit": main.Quit(); break;
            case "Top": ui.ViewFromTop(); break;
            case "Left": ui.ViewFromLeft(); break;
            case "Right": ui.ViewFromRight(); break;
            case "Front": ui.ViewFromFront(); break;
            case "Back": ui.ViewFromBack(); break;
            case "Settings": ui.ToggleSettings(); break;
            case "CloseWarning": ui.HideModal(); break;
            default: Console.WriteLine("unknown button: " + button); break;
        }
    }

    private static void Check(string box, bool on)
    {
        switch (box)
        {
            case "Parts": main.ToggleBuildingParts(on); break;
            case "Floors": ui.SetShowFloors(on); break;
            case "Rows": ui.SetShowBuildingParts(on); break;
            case "HideList": ui.SetShowList(on); break;
            default: Console.WriteLine("unknown check box: " + box); break;
        }
    }

    /// <summary>
    /// What the scene shows: floors, parts, the list, the warning, the settings window, the camera
    /// and, while it is open, the file browser's buttons.
    /// </summary>
    public static string Show()
    {
        var s = new System.Text.StringBuilder();
        foreach (GameObject o in MainManager.objects)
        {
            foreach (Etaza e in o.GetComponent<ObjectController>().etaze)
            {
                // A floor without mesh data or without its object is printed as not built.
                GameObject f = e.meshData?.obj;
                if (f == null)
                {
                    s.AppendLine($"floor {e.stevilkaEtaze}: not built");
                    continue;
                }
                // Three indices per triangle, so the triangle count is the index length divided by
                // 3.
                s.AppendLine($"floor {e.stevilkaEtaze}: height {f.transform.position.y:0.##} triangles {e.meshData.mesh.triangles.Length / 3} shown {f.activeSelf} mesh {f.GetComponent<MeshRenderer>().enabled} wires {f.GetComponent<wireframe>().render_wiresframe} alpha {f.GetComponent<MeshRenderer>().sharedMaterial.color.a:0.##}");
                foreach (DelStavbe d in e.deliStavbe)
                {
                    TextMesh label = d.buildingPartNumber?.GetComponent<TextMesh>();
                    s.AppendLine($"  part {d.stevilkaDelaStavbe}: colour {d.color} shown {d.meshData.show}" + (label == null ? " no label" : $" label '{label.text}' size {label.fontSize} shown {label.gameObject.activeSelf}"));
                }
            }
        }
        // GL vertices come in pairs, one pair per line.
        s.AppendLine($"lines drawn: {GL.vertices.Count / 2}");
        s.AppendLine("list " + (floorToggles.parent.gameObject.activeSelf ? "shown" : "hidden") + ":");
        for (int i = 0; i < floorToggles.childCount; i++)
        {
            Transform row = floorToggles.GetChild(i);
            s.AppendLine($"  row {i}: [{(row.GetComponent<Toggle>().isOn ? "x" : " ")}] {row.Find("Label").GetComponent<Text>().text}");
        }
        Transform modal = ui.transform.Find("Modal");
        if (modal.gameObject.activeSelf) s.AppendLine("warning: " + modal.Find("Text").GetComponent<Text>().text);
        // settingsWindow and cameraMovement are private in UIManager, so they are read by
        // reflection.
        s.AppendLine("settings " + (((GameObject)typeof(UIManager).GetField("settingsWindow", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui)).activeSelf ? "open" : "closed"));
        Transform camera = ((Movement)typeof(UIManager).GetField("cameraMovement", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui)).transform;
        s.AppendLine($"camera: position {camera.position} rotation {camera.rotation.eulerAngles}");
        // GUI.drawn lists the file browser's buttons only while it is open.
        if (main.showFileSelect) s.AppendLine("browser: " + string.Join(" | ", GUI.drawn));
        return s.ToString();
    }
}
