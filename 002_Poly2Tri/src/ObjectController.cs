/*
 * Builds a layered building view in Unity from floor and building-part polygons. Create computes
 * one shared bounding box and turns each polygon list into a mesh through CreateMeshFromPolygon.
 * It stacks the floor objects by altitude and attaches each part to its floor. Parts are shown by
 * painting each floor's own texture: overlay quads are placed over a background plane, a dedicated
 * camera renders them, and the floor texture reads the result back. The F key cycles how floors
 * and wires are drawn, and OnRenderObject draws each visible floor's outlines as GL line prisms.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectController : MonoBehaviour
{
    /// <summary>
    /// The F key cycles through the members in declaration order by their integer values, so None
    /// must stay after FullWireframe.
    /// </summary>
    public enum LineMode
    {
        AllFloorsWithWires,
        BottomFloorOnly,
        FullWireframe,
        None,
    }
    private Vector3 actualOrigin;
    /// <summary>
    /// Create sets this to the first floor's object, and SetMode's wireframe settings apply to it
    /// alone.
    /// </summary>
    public GameObject floor;
    /// <summary>
    /// Sixteen colours, picked by building-part number through GetBuildingPartColor so equal
    /// numbers on different floors share a colour.
    /// </summary>
    private static Color[] partColors = new[]
    {
        Color.blue,
        Color.red,
        Color.green,
        Color.gray,
        Color.magenta,
        Color.cyan,
        Color.yellow,

        new Color(0.5f,0.9f,0.4f,1f),
        new Color(0.3f,0.9f,0.6f,1f),
        new Color(0.9f,0.4f,0.5f,1f),
        new Color(0.9f,0.6f,0.3f,1f),
        new Color(0.4f,0.5f,0.9f,1f),
        new Color(0.6f,0.3f,0.9f,1f),
        new Color(0.9f,0.7f,0.5f,1f),
        new Color(0.5f,0.9f,0.7f,1f),
        new Color(0.7f,0.5f,0.9f,1f),
    };

    private const string ErrorCreatingPolygon = "Napaka pri ustvarjanju poligona ";
    private const string ErrorCreatingBuildingPart = "Napaka pri ustvarjanju dela stavbe ";
    /// <summary>
    /// Create replaces this with the caller's list, so later changes here also change that list.
    /// </summary>
    public List<Etaza> etaze = new List<Etaza>();
    /// <summary>
    /// Starts as None, so the first Create switches to AllFloorsWithWires.
    /// </summary>
    private LineMode mode = LineMode.None;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F))
        {
            // Only the first three values are cycled, since it takes the remainder by
            // FullWireframe + 1 = 3. From None (3), (3 + 1) % 3 = 1 gives BottomFloorOnly, and
            // after that None is never reached by key.
            mode = (LineMode)(((int)mode + 1) % ((int)LineMode.FullWireframe + 1));
            SetMode(mode);
        }
        
    }

    public void ToggleVisibility(DelStavbe target, bool show)
    {
        // Showing matches by part number across every floor and paints each match in its own
        // colour. Hiding affects only the given target and paints its area white over the floor
        // texture.
        if (show)
        {
            foreach (var etaza in etaze)
            {
                foreach (DelStavbe buildingPart in etaza.deliStavbe)
                {
                    if (buildingPart.stevilkaDelaStavbe == target.stevilkaDelaStavbe)
                    {
                        buildingPart.meshData.show = show;
                        if(buildingPart.buildingPartNumber != null)
                        {
                            buildingPart.buildingPartNumber.SetActive(show);
                        }
                        ColorizeBuildingPart(etaza.meshData, buildingPart.meshData, buildingPart.color);
                    }
                }
            }
            // Refreshes the floor views only after all matching parts have been repainted.
            UIManager.inst.UpdateFloorViews(this);
        }
        else
        {
            target.meshData.show = show;
            ColorizeBuildingPart(target.etaza.meshData, target.meshData, Color.white);
        }
    }

    public void SetMode(LineMode mode)
    {
        this.mode = mode;
        // None falls to default and leaves every wireframe component as it was. The floor loops
        // set render_mesh only, and render_wiresframe is set on the first floor alone.
        switch (mode)
        {
            case LineMode.AllFloorsWithWires:
                foreach (var etaza in etaze)
                {
                    etaza.meshData.obj.GetComponent<wireframe>().render_mesh = true;
                }
                floor.GetComponent<wireframe>().render_mesh = true;
                floor.GetComponent<wireframe>().render_wiresframe = false;
                break;
            case LineMode.BottomFloorOnly:
                foreach (var etaza in etaze)
                {
                    etaza.meshData.obj.GetComponent<wireframe>().render_mesh = false;
                }
                floor.GetComponent<wireframe>().render_mesh = true;
                floor.GetComponent<wireframe>().render_wiresframe = false;
                break;
            case LineMode.FullWireframe:
                foreach (var etaza in etaze)
                {
                    etaza.meshData.obj.GetComponent<wireframe>().render_mesh = false;
                }
                floor.GetComponent<wireframe>().render_mesh = false;
                floor.GetComponent<wireframe>().render_wiresframe = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shifts each polygon into the centre-relative frame and gives each vertex UVs normalised to
    /// md's min/max. It then triangulates the polygons and merges their meshes into md.mesh.
    /// Vertices are changed in place, so a second call on the same polygons would shift them again.
    /// For example, with min.x = -5 and max.x = 5, a vertex at x = 0 gets u = 0.5.
    /// </summary>
    public MeshData CreateMeshFromPolygon(MeshData md, List<Poly2Mesh.Polygon> polygons)
    {
        for (int i = 0; i < polygons.Count; i++)
        {
            Poly2Mesh.Polygon p = polygons[i];
            p.outsideUVs = new List<Vector2>();
            for (int j = 0; j < p.outside.Count; j++)
            {
                // The centre is stored as a Vector2 whose y holds the world z, so it is subtracted
                // from x and z while height y is left alone.
                p.outside[j] -= new Vector3(md.center.x, 0, md.center.y);
                p.outsideUVs.Add( new Vector2(
                    (p.outside[j].x - md.min.x) / (md.max.x - md.min.x),
                    (p.outside[j].z - md.min.y) / (md.max.y - md.min.y)
                    ));
            }
            p.holesUVs = new List<List<Vector2>>();
            foreach (List<Vector3> hole in p.holes)
            {
                List<Vector2> holeUV = new List<Vector2>();
                for (int j = 0; j < hole.Count; j++)
                {
                    hole[j] -= new Vector3(md.center.x, 0, md.center.y);
                    holeUV.Add(new Vector2(
                        (hole[j].x - md.min.x) / (md.max.x - md.min.x),
                        (hole[j].z - md.min.y) / (md.max.y - md.min.y)
                        ));
                }
                p.holesUVs.Add(holeUV);
            }

            try
            {
                Mesh m = Poly2Mesh.CreateMesh(p);
                md.poly.Add(p);
                // The first mesh is taken as is. Each later one is merged with the running result
                // into a new mesh, with no transform, so polygon i's mesh holds polygons 0 to i.
                if (i == 0)
                {
                    md.mesh = m;
                }
                else
                {
                    CombineInstance cn0;
                    CombineInstance cn1;
                    cn1 = new CombineInstance();
                    cn0 = new CombineInstance();

                    cn0.mesh = md.mesh;
                    cn0.transform = Matrix4x4.identity;

                    cn1.mesh = m;
                    cn1.transform = Matrix4x4.identity;
                    md.mesh = new Mesh();
                    md.mesh.CombineMeshes(new CombineInstance[] { cn0, cn1 });
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception " + e.Message + "\r\nInner exception: (" + e.InnerException + ")\r\nStack trace: \r\n" + e.StackTrace);
                UIManager.inst.ShowWarning(ErrorCreatingPolygon + e);
                // Any failed polygon discards the whole result. Callers detect this through
                // md.mesh being null, and md.poly still holds the polygons added before the
                // failure.
                md.mesh = null;
                return null;
            }
        }
        
        return md;
    }

    /// <summary>
    /// Averages the world positions of the floor objects. With no floors, the division is 0/0 and
    /// gives NaN components.
    /// </summary>
    internal Vector3 GetCenter()
    {
        Vector3 pos = Vector3.zero;
        foreach(Etaza e in etaze)
        {
            pos += e.meshData.obj.transform.position;
        }
        pos /= etaze.Count;
        return pos;
    }

    public GameObject InstantiateGameObject(MeshData mdata, GameObject prefab)
    {
        // Puts the object at the origin under this controller, so the centre-relative vertices
        // stay in this object's local frame.
        mdata.obj = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
        MeshFilter filter = mdata.obj.GetComponent<MeshFilter>();
        filter.mesh = mdata.mesh;
        MeshRenderer renderer = mdata.obj.GetComponent<MeshRenderer>();
        // Each floor gets its own copy of the material, so painting one floor's texture or
        // changing its alpha leaves the others alone.
        renderer.material = Instantiate(renderer.sharedMaterial);

        // This texture is the paint target for ApplyColorization and FillTextureWithSingleColor.
        renderer.material.mainTexture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
        return mdata.obj;
    }

    internal void ToggleBuildingParts(bool show)
    {
        foreach (var etaza in etaze)
        {
            // Showing prepares one overlay per part, each cached on that part's meshData, and
            // keeps them all active at once. One camera render per floor then paints every part.
            // The overlays are switched off afterwards so they do not appear in the next floor's
            // render.
            if (show)
            {
                List<GameObject> gobjs = new List<GameObject>(etaza.deliStavbe.Count);
                foreach (DelStavbe buildingPart in etaza.deliStavbe)
                {
                    buildingPart.meshData.show = true;
                    if(buildingPart.buildingPartNumber != null)
                    {
                        buildingPart.buildingPartNumber.SetActive(true);
                    }
                    // The ternary always gives the part's colour here, because this branch runs
                    // only when show is true.
                    gobjs.Add(PrepareColoringGameObject(etaza.meshData, buildingPart.meshData, show ? buildingPart.color : Color.white, true));
                }
                ApplyColorization(etaza.meshData.obj.GetComponent<MeshRenderer>());
                foreach(var gobj in gobjs)
                {
                    gobj.SetActive(false);
                }
            }
            else
            {
                foreach (DelStavbe buildingPart in etaza.deliStavbe)
                {
                    buildingPart.meshData.show = false;
                    if (buildingPart.buildingPartNumber != null)
                    {
                        buildingPart.buildingPartNumber.SetActive(false);
                    }
                }
                MeshRenderer floorRenderer = etaza.meshData.obj.GetComponent<MeshRenderer>();
                Texture2D floorTexture = (Texture2D)floorRenderer.material.mainTexture;
                // Hiding skips the camera and resets the whole floor texture to plain white.
                FillTextureWithSingleColor(floorTexture, Color.white);
            }
        }
    }

    /// <summary>
    /// Fills the pixels by doubling: it seeds pixel 0, then copies the filled prefix onto the next
    /// block of equal size. For 16 pixels, the copies at i = 1, 2 and 4 fill 2, 4 and 8 pixels, and
    /// the final copy repeats the first 8 over the last 8.
    /// </summary>
    private void FillTextureWithSingleColor(Texture2D texture, Color color)
    {
        Color32[] colors = texture.GetPixels32();
        colors[0] = color;
        int length = colors.Length / 2;
        int i=1;
        for (; i < length; i<<=1)
        {
            System.Array.Copy(colors, 0, colors, i, i);
        }
        System.Array.Copy(colors, 0, colors, i, colors.Length - i);
        texture.SetPixels32(colors);
        texture.Apply();
    }

    /// <summary>
    /// Places an overlay quad with the part's mesh over the colorization background plane, scaled
    /// from floor units to plane units. With instance set, it creates or reuses a copy cached on
    /// holeMesh.coloringObject. Otherwise it uses the one shared foreground object and reassigns
    /// its mesh on each call.
    /// </summary>
    private GameObject PrepareColoringGameObject(MeshData floorMesh, MeshData holeMesh, Color color, bool instance)
    {
        GameObject goverlay;

        if(holeMesh.coloringObject != null)
        {
            goverlay = holeMesh.coloringObject;
        }
        else
        {
            if (instance)
            {
                goverlay = holeMesh.coloringObject = Instantiate(MainManager.inst.colorizationForegroundObjectPrefab);
            }
            else
            {
                goverlay = MainManager.inst.colorizationForegroundObject;
            }
            goverlay.GetComponent<MeshFilter>().mesh = holeMesh.mesh;
        }
        MeshRenderer overlayRenderer = goverlay.GetComponent<MeshRenderer>();

        overlayRenderer.material.color = color;

        var floorSize = new Vector2(floorMesh.max.x - floorMesh.min.x, floorMesh.max.y - floorMesh.min.y);
        // The background is treated as a plane 10 units square, so ratio maps the floor's extent
        // onto it.
        var planeSize = new Vector2(10, 10);
        var ratio = new Vector2(planeSize.x / floorSize.x, planeSize.y / floorSize.y);
        GameObject backgroundObject = MainManager.inst.colorizationBackgroundObject;
        // Min and max are centre-relative and symmetric after Create, so max * ratio equals half
        // the plane and center comes out zero. For example, a floor 20 wide has max.x = 10 and
        // ratio 0.5, giving 10 * 0.5 - 5 = 0.
        Vector3 center = new Vector3(floorMesh.max.x * ratio.x - planeSize.x / 2, 0, floorMesh.max.y * ratio.y - planeSize.y / 2);
        // Lifting by 0.1 puts the overlay just above the background plane, so the camera sees it
        // on top.
        goverlay.transform.position = backgroundObject.transform.position + new Vector3(0, 0.1f, 0) - center;
        goverlay.transform.localScale = new Vector3(ratio.x, 1, ratio.y);
        goverlay.SetActive(true);
        return goverlay;
    }

    /// <summary>
    /// The background shows the floor's current texture, the camera renders it with any active
    /// overlays, and the result is read back into the same texture. Colours therefore build up over
    /// successive calls instead of replacing earlier paint.
    /// </summary>
    private void ApplyColorization(MeshRenderer floorMeshRenderer)
    {
        GameObject backgroundObject = MainManager.inst.colorizationBackgroundObject;

        Camera cam = MainManager.inst.colorizationCamera;

        var floorRenderer = floorMeshRenderer;
        
        backgroundObject.GetComponent<MeshRenderer>().material.mainTexture = floorRenderer.material.mainTexture;
        var texture = (Texture2D)floorRenderer.material.mainTexture;

        // A texture whose size differs from the camera target is replaced with a white one of
        // matching size. Any earlier paint on the floor is lost, and ReadPixels can then copy the
        // full target.
        if (texture.width != cam.activeTexture.width || texture.height != cam.activeTexture.height)
        {
            texture = new Texture2D(cam.activeTexture.width, cam.activeTexture.height, TextureFormat.ARGB32, false);
            FillTextureWithSingleColor(texture, Color.white);
            floorRenderer.material.mainTexture = texture;
        }
        // ReadPixels reads from RenderTexture.active, so the camera target has to be made active
        // after rendering and reset afterwards.
        cam.Render();
        RenderTexture.active = cam.activeTexture;
        texture.ReadPixels(new Rect(0, 0, cam.activeTexture.width, cam.activeTexture.height), 0, 0);
        texture.Apply();

        RenderTexture.active = null;
    }

    /// <summary>
    /// Paints a single part through the shared overlay object and hides the overlay afterwards so
    /// later renders do not include it.
    /// </summary>
    private void ColorizeBuildingPart(MeshData floorMesh, MeshData holeMesh, Color color)
    {
        GameObject goverlay = PrepareColoringGameObject(floorMesh, holeMesh, color, false);

        ApplyColorization(floorMesh.obj.GetComponent<MeshRenderer>());
        goverlay.SetActive(false);
    }

    /// <summary>
    /// Part numbers are treated as 1-based. Zero and negative numbers first wrap up by the palette
    /// length. With 16 colours, n = 17 gives index 0, n = 0 becomes 16 and gives index 15, and n =
    /// -3 becomes 13 and gives index 12.
    /// </summary>
    private Color GetBuildingPartColor(int n)
    {
        while (n <= 0)
        {
            n += partColors.Length;
        }

        return partColors[(n-1)% partColors.Length];
    }

    /// <summary>
    /// Passing null clears the floors and rebuilds the views. This is also how every failure path
    /// here resets the scene, and Clear then empties the list stored earlier from the caller.
    /// </summary>
    public void Create(List<Etaza> etaze, List<DelStavbe> deliStavb)
    {
        if (etaze == null)
        {
            this.etaze.Clear();
            UIManager.inst.CreateFloorViews(this);
            return;
        }
        this.etaze = etaze;
        
        // The bounding box covers the outer rings of every floor, so all floors and parts share
        // one centre and one UV frame. Its y component holds world z.
        var md = new MeshData();
        md.min = new Vector2(float.MaxValue, float.MaxValue);
        md.max = new Vector2(float.MinValue, float.MinValue);
        foreach (var e in etaze)
        {
            foreach (Poly2Mesh.Polygon p in e.polygons)
            {
                if (p.outside.Count == 0)
                {
                    UIManager.inst.ShowWarning("Prazni poligon v etazi " + e.stevilkaEtaze);
                    // No meshes are built, so no floor is kept, as with no input.
                    Create(null, null);
                    return;
                }
                for (int i = 0; i < p.outside.Count; i++)
                {
                    if(p.outside[i].x < md.min.x)
                    {
                        md.min.x = p.outside[i].x;
                    }
                    if (p.outside[i].z < md.min.y)
                    {
                        md.min.y = p.outside[i].z;
                    }
                    if (p.outside[i].x > md.max.x)
                    {
                        md.max.x = p.outside[i].x;
                    }
                    if (p.outside[i].z > md.max.y)
                    {
                        md.max.y = p.outside[i].z;
                    }
                }
            }
            
        }
        // After this, min and max are centre-relative and min equals -max.
        // PrepareColoringGameObject relies on this to place overlays.
        md.center = (md.min + md.max) / 2;
        md.min -= md.center;
        md.max -= md.center;

        //create floors
        for (int i = 0; i < etaze.Count; i++)
        {
            var e = etaze[i];
            if (i == 0)
            {
                // The first floor shares md itself, so md.obj becomes that floor's object and is
                // checked below as floor.
                e.meshData = md;
            }
            else
            {
                e.meshData = new MeshData()
                {
                    min = md.min,
                    max = md.max,
                    center = md.center,
                };
            }
            CreateMeshFromPolygon(e.meshData, e.polygons);
            if(e.meshData.mesh == null)
            {
                UIManager.inst.ShowWarning("Napaka v vhodni datoteki, etaza " + e.stevilkaEtaze);
                // A floor whose mesh failed is skipped here and removed from the list near the
                // end.
                continue;
            }
            e.meshData.height = new Vector3(0, etaze[i].visinaEtaze, 0);
            FlipMeshNormalsUp(e.meshData.mesh);
            var gfloor = InstantiateGameObject(e.meshData, MainManager.inst.floorPrefab);
            // Floors are raised by their altitude above floor 0, so the first floor sits at y = 0.
            float yValue = (e.nadmorskaVisinaEtaze - etaze[0].nadmorskaVisinaEtaze);

            gfloor.transform.Translate(new Vector3(0, yValue, 0));
        }

        floor = md.obj;
        if (floor == null)
        {
            // Without a first-floor object, nothing else is kept, because SetMode and the overlay
            // mapping depend on it.
            UIManager.inst.ShowWarning("Napaka pri triangulaciji poligona prve etaze");
            Create(null, null);
            return;
        }

        if(deliStavb != null)
        {
            for (int i = 0; i < deliStavb.Count; i++)
            {
                DelStavbe buildingPart = deliStavb[i];
                buildingPart.controller = this;
                // A part goes to the first floor whose number matches its own.
                var etaza = etaze.FirstOrDefault(m => m.stevilkaEtaze == buildingPart.stevilkaEtaze);
                if (etaza == null)
                {
                    UIManager.inst.ShowWarning("Etaza " + buildingPart.stevilkaEtaze + " za del stavbe " + buildingPart.stevilkaDelaStavbe + " ni bila najdena");
                    Debug.LogError("Etaza " + buildingPart.stevilkaEtaze + " ni bila najdena");
                    continue;
                }

                // Parts on floors whose mesh failed are skipped without a warning, since that
                // floor already warned.
                if (etaza.meshData == null || etaza.meshData.mesh == null)
                {
                    continue;
                }

                buildingPart.etaza = etaza;

                // Parts use their floor's centre and bounds, so their shifted vertices and UVs
                // line up with the floor texture.
                buildingPart.meshData = new MeshData()
                {
                    center = etaza.meshData.center,
                    min = etaza.meshData.min,
                    max = etaza.meshData.max
                };
                CreateMeshFromPolygon(buildingPart.meshData, buildingPart.polygons);
                
                if (buildingPart.meshData.mesh == null)
                {
                    UIManager.inst.ShowWarning(ErrorCreatingBuildingPart + $"ID {buildingPart.delStavbeID} stevilka {buildingPart.stevilkaDelaStavbe}");
                    continue;
                }
                
                FlipMeshNormalsUp(buildingPart.meshData.mesh);
                buildingPart.color = GetBuildingPartColor(buildingPart.stevilkaDelaStavbe);
                etaza.deliStavbe.Add(buildingPart);

                buildingPart.CreateBuildingPartNumber(buildingPart.stevilkaDelaStavbe, MainManager.inst.BuildingPartNumberPrefab, etaza.meshData.obj.transform);
            }
        }

        // Removal runs from the end so that earlier indices stay valid while items are removed.
        for (int i = etaze.Count-1; i >=0; i--)
        {
            if (etaze[i].meshData == null || etaze[i].meshData.mesh == null)
            {
                etaze.RemoveAt(i);
            }
        }
        if (deliStavb != null)
        {
            // Paints all parts onto the floor textures once, after failed floors are removed, so
            // each remaining floor has a renderer.
            ToggleBuildingParts(true);
        }

        UIManager.inst.CreateFloorViews(this);
       

        if (mode == LineMode.None)
        {
            SetMode(LineMode.AllFloorsWithWires);
        }
        else
        {
            SetMode(mode);
        }
    }

    /// <summary>
    /// Obrne smeri face, ki so narobe zvite v prostor 
    /// </summary>
    private void FlipMeshNormalsUp(Mesh mesh)
    {
        // Only the first normal is tested, and only against straight down. A mesh facing down is
        // then turned up by negating its normals and reversing the winding of each triangle.
        if (mesh.normals[0] == Vector3.down)
        {
            // Mesh.normals returns a copy, so the array must be assigned back.
            Vector3[] normals = mesh.normals;
            for (int id = 0; id < normals.Length; id++)
                normals[id] = -normals[id];
             
                
            mesh.normals = normals;

            for (int m = 0; m < mesh.subMeshCount; m++)
            {
                int[] triangles = mesh.GetTriangles(m);
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    // Swapping the first two indices reverses the triangle's winding, so its front
                    // face matches the flipped normals.
                    int temp = triangles[i + 0];
                    triangles[i + 0] = triangles[i + 1];
                    triangles[i + 1] = temp;
                }
                mesh.SetTriangles(triangles, m);
            }
        }
    }

    internal void SetAlpha(float alpha)
    {
        foreach (var etaza in etaze)
        {
            // sharedMaterial here is each floor's own copy set in InstantiateGameObject, so no
            // other object is affected.
            ApplyAlphaToMaterial(etaza.meshData.obj.GetComponent<MeshRenderer>().sharedMaterial, alpha);
        }
    }

    private void ApplyAlphaToMaterial(Material material, float alpha)
    {
        var color = material.color;
        // An equal alpha returns early, so repeated calls with the same value do not reapply the
        // blend settings.
        if(color.a == alpha)
        {
            return;
        }
        color.a = alpha;
        material.color = color;

        // Values from 0.97 up switch the Standard shader to opaque settings. Below that, the
        // material fades by blending with source alpha, turns off depth writes and moves to the
        // transparent queue.
        if (alpha >= 0.97)
        {
            alpha = 1;
            
            // Fully opaque, no alpha
            material.SetFloat("_Mode", 0);
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            material.SetInt("_ZWrite", 1);
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // A render queue of -1 makes the material use its shader's own queue.
            material.renderQueue = -1;
        }
        else
        {
            // Fade to alpha channel
            material.SetFloat("_Mode", 2);
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            material.SetInt("_ZWrite", 0);
            material.DisableKeyword("_ALPHATEST_ON");
            material.EnableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.renderQueue = 3000;
        }
    }


    void OnRenderObject()
    {
        // Runs in Unity's render callback and draws every visible floor's outer rings and holes as
        // black line prisms from the object's height up to the floor's height.
        MainManager.inst.lineMaterial.SetPass(0);
        
        GL.Begin(GL.LINES);
        GL.Color(Color.black);

        for (int i = 0; i < etaze.Count; i++)
        {
            var md = etaze[i].meshData;
            if (!md.show)
            {
                continue;
            }
            // Only the object's y is used, since the vertices already lie in the centred frame and
            // the floors are not moved in x or z.
            Vector3 baseHeight = new Vector3(0, md.obj.transform.position.y, 0);
            Vector3 topHeight = baseHeight + md.height;
            foreach (var polygon in md.poly)
            {
                RenderPolygonWire(md, baseHeight, topHeight, polygon.outside);

                for (int m = 0; m < polygon.holes.Count; m++)
                {
                    RenderPolygonWire(md, baseHeight, topHeight, polygon.holes[m]);
                }
            }
        }
        GL.End();
    }

    /// <summary>
    /// For each edge, this adds a bottom segment, a top segment and a vertical line at its end
    /// vertex. The closing edge from the last vertex back to the first is added after the loop,
    /// with the vertical at vertex 0. A triangle thus gets edges 0-1, 1-2 and 2-0 plus three
    /// verticals.
    /// </summary>
    private void RenderPolygonWire(MeshData md, Vector3 baseHeight, Vector3 topHeight, List<Vector3> vertices)
    {
        var count = vertices.Count;
        
        for (int i = 1; i < count; i++)
        {
            GL.Vertex(vertices[i - 1] + baseHeight);
            GL.Vertex(vertices[i] + baseHeight);
            GL.Vertex(vertices[i - 1] + topHeight);
            GL.Vertex(vertices[i] + topHeight);
            GL.Vertex(vertices[i] + baseHeight);
            GL.Vertex(vertices[i] + topHeight);
        }
        GL.Vertex(vertices[count - 1] + baseHeight);
        GL.Vertex(vertices[0] + baseHeight);
        GL.Vertex(vertices[count - 1] + topHeight);
        GL.Vertex(vertices[0] + topHeight);
        GL.Vertex(vertices[0] + baseHeight);
        GL.Vertex(vertices[0] + topHeight);
    }
}
