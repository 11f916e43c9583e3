/*
 * Carries a mesh's 2D bounds and center, its polygons, a height vector, the Mesh and its display
 * objects; show starts true.
 */
using System.Collections.Generic;
using UnityEngine;
using static Poly2Mesh;


public class MeshData
{
    public Vector2 min;
    public Vector2 max;
    public Vector2 center;
    public bool show = true;
    public List<Polygon> poly = new List<Polygon>();
    public GameObject obj;
    public GameObject coloringObject;
    public Vector3 height;
    public Mesh mesh;

    public MeshData()
    {

    }
    
}
