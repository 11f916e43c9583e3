using System.Collections.Generic;
using UnityEngine;
using static Poly2Mesh;

public class DelStavbe
{
    [HideInInspector]
    public int stavbaID;
    public int stevilkaEtaze;
    public int delStavbeID;
    public int stevilkaDelaStavbe;
    //Tip 1: Osnova stavbe
    //Tip 2: Pri tem poligonu vrednost StDelaStavbe dobimo tako, da iz vrednosti StDelaStavbe celotne stavbe izločimo posamezne številke za katere velja, da so podatki zajeti v drugem DelStav
    //Tip 3: Del zgradbe, nadstrešnica, lopa, balkon, ...
    //Tip 4: Prepustna polkrita lopa (dvignjen del objekta skozi katerega je mogoče prehajati)
    public int tipPoligona; 
    public double izmerjenaPovrsina;
    public char sprememba;
    public string geometryType; 

    public List<Polygon> polygons;
    public MeshData meshData;
    public ObjectController controller;
    public Color color;
    public static bool ignoreToggle = false;

    public Etaza etaza;
     
    public GameObject buildingPartNumber; 

    public DelStavbe()
    {
        
    }
    // Skrije ali prikaže objek
    public  void ToggleVisibility(bool show)
    {
        // While the static flag is set, every part ignores toggles, including the label.
        if (ignoreToggle) return;

        controller.ToggleVisibility(this, show);

        if (buildingPartNumber != null) buildingPartNumber.SetActive(show);
    }

    // Ustvari oznako s številko del stavbe nad trikotnikom, ki je najbližje središču vertexov
    internal void CreateBuildingPartNumber(int number,GameObject numberPrefab, Transform parent)
    {
        // Type 2 polygons never get a number label, so buildingPartNumber stays null for them and
        // ToggleVisibility skips it.
        if(tipPoligona == 2)
        {
            return;
        }

        Vector3 centerOfVertices = Vector3.zero;
        foreach (Vector3 vertex in meshData.mesh.vertices)
        {
            centerOfVertices += vertex;
        }
        // Plain average of mesh vertices; an empty vertex array divides by zero and gives NaN
        // components.
        centerOfVertices /= meshData.mesh.vertices.Length; // Center of mass

       
        Vector3 bestPoint = Vector3.zero;
        float minDistanceSquared = float.MaxValue;


        int[] triangles = meshData.mesh.triangles;
        Vector3[] vertices = meshData.mesh.vertices;

        // Triangles are read in index triples; the label goes on the triangle whose barycentre is
        // nearest the vertex average, so it sits on the mesh even for concave outlines.
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector3 v1 = vertices[triangles[i]];
            Vector3 v2 = vertices[triangles[i + 1]];
            Vector3 v3 = vertices[triangles[i + 2]];
            Vector3 triangleCenter = (v1 + v2 + v3) / 3.0f; // baricenter trikongla
            float distanceSquared = (triangleCenter - centerOfVertices).sqrMagnitude; // Kvadrat od razdalje, da ni nepotrebno racunanje kvadratnega korena

            if (distanceSquared < minDistanceSquared)
            {
                bestPoint = triangleCenter;
                minDistanceSquared = distanceSquared;
            }
        }

        // The parent's height is added on top of the mesh point, plus 0.25 so the text is not
        // hidden inside the surface.
        bestPoint.y += parent.position.y + 0.25f; // levitira za par centimetrov nad stavbo

        buildingPartNumber = GameObject.Instantiate(numberPrefab, bestPoint, Quaternion.identity, parent);
        TextMesh id = buildingPartNumber.GetComponent<TextMesh>();
        id.text = number.ToString();
        // Font size is read once when the label is created, so later changes to labelSize do not
        // reach existing labels.
        id.fontSize = UIManager.labelSize;



    }
}
