/*
 * Groups numeric and text fields with a list of DelStavbe parts, polygons and a MeshData whose
 * visibility ToggleVisibility switches.
 */
using System.Collections.Generic;
using UnityEngine;
using static Poly2Mesh;

public class Etaza
{
    [HideInInspector]
    public int stavbaID;
    public int stevilkaEtaze;
    public float nadmorskaVisinaEtaze;
    public float visinaEtaze;
    public char sprememba;
    public string geometryType;

    public List<DelStavbe> deliStavbe = new List<DelStavbe>();
    public List<Polygon> polygons;
    public MeshData meshData;

    public Etaza()
    {
        
    }

    public void ToggleVisibility(bool show)
    {
        // The flag and the GameObject's active state change together; meshData and its obj must be
        // assigned before this call.
        meshData.show = show;
        meshData.obj.SetActive(show);
    }
}
