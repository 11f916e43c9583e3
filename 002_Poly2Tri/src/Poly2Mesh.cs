using System.Collections.Generic;
using UnityEngine;
using Poly2Tri;

/// <summary>
/// Turns a polygon in the x/z plane, with its holes, into a mesh through Poly2Tri.
/// </summary>
public static class Poly2Mesh
{
    public class Polygon
    {
        public List<Vector3> outside = new List<Vector3>();
        public List<List<Vector3>> holes = new List<List<Vector3>>();
        public List<Vector2> outsideUVs;
        public List<List<Vector2>> holesUVs;
    }

    /// <summary>
    /// Vertices are the outside points, then each hole's, in order; uv follow the same order.
    /// Throws when the polygon can't be triangulated.
    /// </summary>
    public static Mesh CreateMesh(Polygon polygon)
    {
        List<Vector3> vertices = new List<Vector3>();
        Dictionary<TriangulationPoint, int> index = new Dictionary<TriangulationPoint, int>();
        Poly2Tri.Polygon poly = new Poly2Tri.Polygon(ToPoints(polygon.outside, vertices, index));
        foreach (List<Vector3> hole in polygon.holes)
        {
            poly.AddHole(new Poly2Tri.Polygon(ToPoints(hole, vertices, index)));
        }
        P2T.Triangulate(poly);

        List<int> triangles = new List<int>();
        foreach (DelaunayTriangle t in poly.Triangles)
        {
            for (int k = 0; k < 3; k++)
            {
                triangles.Add(index[t.Points[k]]);
            }
        }
        List<Vector2> uv = new List<Vector2>(polygon.outsideUVs);
        foreach (List<Vector2> holeUV in polygon.holesUVs)
        {
            uv.AddRange(holeUV);
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateNormals();
        return mesh;
    }

    // A point's x and z are the plane's coordinates; each point remembers its vertex index.
    private static List<PolygonPoint> ToPoints(List<Vector3> ring, List<Vector3> vertices, Dictionary<TriangulationPoint, int> index)
    {
        List<PolygonPoint> points = new List<PolygonPoint>();
        foreach (Vector3 v in ring)
        {
            PolygonPoint p = new PolygonPoint(v.x, v.z);
            index[p] = vertices.Count;
            vertices.Add(v);
            points.Add(p);
        }
        return points;
    }
}
