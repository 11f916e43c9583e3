/*
 * Holds one record's ID, numeric attributes, two heights, a count, a center and polygon, Etaza and
 * DelStavbe lists, which the constructor leaves null.
 */
using System.Collections.Generic;
using UnityEngine;
using static Poly2Mesh;

public class Stavba
{

    public int stavbaID;
    public int SIF_KO;
    public int STST;
    public float visina1;
    public float visina2;
    public int steviloEtaz;
    public List<Poly2Mesh.Polygon> polygons;
    public List<Etaza> etaze;
    public List<DelStavbe> deliStavb;
    public Vector2 center;

    public Stavba()
    {
        
    }

}
