/*
 * Builds scene objects from GeoJSON files chosen in an in-game file browser, typed into a text
 * field, or listed in a watched file, and applies alpha and building-part visibility to what it
 * built. Every path ends in Generate, which destroys the previous objects, runs FileReader over
 * the file list and adds one ObjectController child when the reader returns EtazeDelistavb. A
 * FileSystemWatcher thread and the Unity main thread share the floors and building-parts paths
 * under filesLock, and Update runs the build. Static pointobj, objects and inst let other classes
 * reach this state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Expects a single instance in the scene, since Awake overwrites the static inst and pointobj.
/// </summary>
public class MainManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _pointobj;
    public static GameObject pointobj;
    public bool showVertices = false;
    public InputField inputfile;
    public float defaultHeight = 3f;
    public GameObject floorPrefab;
    public Camera colorizationCamera;
    public GameObject colorizationBackgroundObject;
    public GameObject colorizationForegroundObjectPrefab;
    public GameObject colorizationForegroundObject;
    public Material lineMaterial;
    public GameObject BuildingPartNumberPrefab;
    public RenderTexture LowResolutionRenderTexture;

    private FileBrowserExtended fileBrowser = new FileBrowserExtended();
    public GUISkin skin;
    public Texture2D[] fileBrowserImages;
    private string floorsFile;
    private string buildingPartsFile;
    private bool hasChange;
    private bool changedFiles;
    private readonly object filesLock = new object();
    internal bool showFileSelect = false;
    /// <summary>
    /// Holds only objects created by Generate, each carrying an ObjectController, which SetAlpha
    /// and ToggleBuildingParts rely on.
    /// </summary>
    public static List<GameObject> objects = new List<GameObject>();
    public static MainManager inst;

    IEnumerator coroutine;

    void Awake()
    {
        // Copied in Awake so the static is set before any object's Start can read it.
        pointobj = _pointobj;
        inst = this;
    }

    // Use this for initialization
    void Start ()
    {
        fileBrowser.guiSkin = skin;
        // fileBrowserImages needs at least four textures: back, drive, file and directory at
        // indices 0 to 3.
        fileBrowser.fileTexture = fileBrowserImages[2];
        fileBrowser.directoryTexture = fileBrowserImages[3];
        fileBrowser.backTexture = fileBrowserImages[0];
        fileBrowser.driveTexture = fileBrowserImages[1];
        fileBrowser.extensionCheck = (f => (f.Extension == ".geojson") );
        fileBrowser.allowMultipleFiles = true;
        
        // SystemInfo.graphicsMemorySize is in megabytes, so cards below about 1 GB render to the
        // low-resolution texture; whichever texture goes unused is released.
        if (SystemInfo.graphicsMemorySize < 1000)
        {
            colorizationCamera.targetTexture.Release();
            this.colorizationCamera.targetTexture = this.LowResolutionRenderTexture;
        }
        else
        {
            LowResolutionRenderTexture.Release();
        }
    }

    public void ListenToApplication(string file)
    {
        Debug.Log("Listening for changed to file " + file);
        // The watcher is set to the file's own directory and name filter, so only that one file
        // raises events.
        FileSystemWatcher watcher = new FileSystemWatcher();
        watcher.Path = Path.GetDirectoryName(file);
        watcher.Filter = Path.GetFileName(file);
        watcher.NotifyFilter = NotifyFilters.CreationTime | NotifyFilters.LastAccess | NotifyFilters.LastWrite;
        watcher.Changed += Watcher_Changed;
        // Created shares the handler so a file written by delete-and-recreate is still picked up.
        watcher.Created += Watcher_Changed;
        watcher.EnableRaisingEvents = true;
    }

    /// <summary>
    /// FileSystemWatcher raises this on a worker thread, so it only stores the paths and sets a
    /// flag, and Update builds the objects on the main thread. Both hold filesLock, so a change
    /// during a build waits and is built on the next frame. The watched file gives the floors
    /// path on its first line and the building-parts path on its second.
    /// </summary>
    private void Watcher_Changed(object sender, FileSystemEventArgs e)
    {
        lock (filesLock)
        {
            StreamReader reader = new StreamReader(e.FullPath);
            floorsFile = reader.ReadLine();
            buildingPartsFile = reader.ReadLine();
            reader.Close();

            changedFiles = true;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        lock (filesLock)
        {
            // Generate runs inside the lock, so the watcher thread blocks until the build
            // finishes.
            if( changedFiles)
            {
                Generate(new string[] { floorsFile, buildingPartsFile });
                changedFiles = false;
            }
        }
    }

    public void FileSelect()
    {
        showFileSelect = true;
    }

    private void OnGUI()
    {
        // fileBrowser.draw returns true once the user has finished with the dialog, and a null
        // outputFile then means it was cancelled.
        if( showFileSelect)
            if( fileBrowser.draw())
            {
                if( fileBrowser.outputFile == null)
                {
                    showFileSelect = false;
                }
                else if( fileBrowser.outputFile.Extension == ".geojson")
                {
                    inputfile.text = fileBrowser.outputFile.FullName;
                    string[] output = new string[fileBrowser.outputFiles.Length];
                    for ( int i =0; i< fileBrowser.outputFiles.Length; ++i)
                    {
                        output[i] = fileBrowser.outputFiles[i].FullName;
                    }
                    showFileSelect = false;
                    Generate(output);
                }
                else
                {
                    // Only the first selected file's extension is checked, and on a mismatch the
                    // browser stays open.
                    Debug.Log("Invalid file = \"" + fileBrowser.outputFile.ToString() + "\"");
                }
            }
    }

    /// <summary>
    /// Averages each object's center, e.g. centers (0,0,0) and (2,4,0) give (1,2,0).
    /// </summary>
    internal Vector3 GetCenterOfObjects()
    {
        Vector3 c = Vector3.zero;
        foreach (GameObject o in objects)
        {
            c += o.GetComponent<ObjectController>().GetCenter();
        }
        c /= objects.Count;
        return c;
    }

    public void Generate(string[] filelist)
    {
        if( objects.Count != 0)
        {
            foreach(GameObject o in objects)
            {
                // Destroy removes objects at the end of the frame, but the list is cleared at once
                // so the new build starts from an empty list.
                Destroy(o);
            }
            objects.Clear();
        }
        FileReader fr = new FileReader();
        FileReader.ReturnType retVal = fr.Read(filelist);

        // etaze + delistavb

        if ( retVal == FileReader.ReturnType.EtazeDelistavb)
        {
            // A new object is created only for this result, so any other return value leaves the
            // scene with no objects.
            GameObject o = new GameObject();
            o.transform.SetParent(transform);
            ObjectController sc = o.AddComponent<ObjectController>();
            objects.Add(o);
            sc.Create(fr.Etaze, fr.DeliStavb);
        }
            
        // Called after every build, whether or not an object was created.
        UIManager.inst.UpdateAlpha();
        
    }

    public void Generate()
    {
        //generate from text field
        Generate(new string[] { inputfile.text });
    }

    public void Refresh()
    {
        // Relative names resolve against the process working directory.
        Generate(new string[] { "e.geojson", "d.geojson" });
    }

    public void SetAlpha(float alpha)
    {
        foreach(GameObject o in objects)
        {
            o.GetComponent<ObjectController>().SetAlpha(alpha);
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ToggleBuildingParts(bool show)
    {
        foreach (GameObject o in objects)
        {
            ObjectController sc = o.GetComponent<ObjectController>();
            // The show flag is passed to every built object.
            sc.ToggleBuildingParts(show);
        }

    }
}
