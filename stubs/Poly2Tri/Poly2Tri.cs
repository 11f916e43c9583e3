// Replaces the Poly2Tri triangulation library (not the library itself): only the members that
// Poly2Mesh calls. It triangulates by ear clipping, each hole first joined to the outline by a
// bridge to a vertex it can see; the triangles cover the outline less its holes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Poly2Tri
{
    public class TriangulationPoint
    {
        public double X, Y;
        public TriangulationPoint(double x, double y) { X = x; Y = y; }
    }

    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y) : base(x, y) { }
    }

    public class DelaunayTriangle
    {
        public readonly TriangulationPoint[] Points;
        public DelaunayTriangle(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c) { Points = new[] { a, b, c }; }
    }

    public class Polygon
    {
        internal readonly List<PolygonPoint> points;
        internal readonly List<Polygon> holes = new List<Polygon>();
        public IList<DelaunayTriangle> Triangles { get; } = new List<DelaunayTriangle>();
        /// <summary>
        /// This stub only copies the points. Poly2Tri's own constructor rejects fewer than three
        /// points and drops a last point that repeats the first; here a short list fails only
        /// later, in Triangulate.
        /// </summary>
        public Polygon(IList<PolygonPoint> points) { this.points = points.ToList(); }
        public void AddHole(Polygon hole) => holes.Add(hole);
    }

    public static class P2T
    {
        private const double Epsilon = 1e-12;

        public static Orientation Orient2d(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
        {
            double val = (a.X - c.X) * (b.Y - c.Y) - (a.Y - c.Y) * (b.X - c.X);
            if (val > -Epsilon && val < Epsilon) return Orientation.Collinear;
            return val > 0 ? Orientation.CCW : Orientation.CW;
        }

        private static double Area(List<PolygonPoint> ring)
        {
            double a = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                PolygonPoint p = ring[i], q = ring[(i + 1) % ring.Count];
                a += p.X * q.Y - q.X * p.Y;
            }
            return a / 2;
        }

        /// <summary>
        /// Poly2Tri builds a constrained Delaunay triangulation with a sweep; this stub clips ears
        /// instead, so its triangles need not be Delaunay.
        /// </summary>
        public static void Triangulate(Polygon polygon)
        {
            if (polygon.points.Count < 3) throw new ArgumentException("A polygon needs at least three points");
            List<PolygonPoint> ring = polygon.points.ToList();
            if (Area(ring) < 0) ring.Reverse();
            foreach (Polygon hole in polygon.holes.OrderByDescending(h => h.points.Max(p => p.X)))
            {
                List<PolygonPoint> h = hole.points.ToList();
                if (Area(h) > 0) h.Reverse();
                ring = Bridge(ring, h);
            }
            polygon.Triangles.Clear();
            ClipEars(ring, polygon.Triangles);
        }

        // Joins a hole (clockwise) to the outline (counter-clockwise) at a pair of mutually visible
        // vertices, walking the hole round and back along the same bridge.
        private static List<PolygonPoint> Bridge(List<PolygonPoint> ring, List<PolygonPoint> hole)
        {
            int m = hole.IndexOf(hole.OrderByDescending(p => p.X).First());
            PolygonPoint M = hole[m];
            double bestX = double.MaxValue;
            int best = -1;
            for (int i = 0; i < ring.Count; i++)
            {
                PolygonPoint a = ring[i], b = ring[(i + 1) % ring.Count];
                if ((a.Y > M.Y) == (b.Y > M.Y) || a.Y == b.Y) continue;
                double x = a.X + (M.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y);
                if (x < M.X || x >= bestX) continue;
                bestX = x;
                best = a.X > b.X ? i : (i + 1) % ring.Count;
            }
            if (best < 0) throw new InvalidOperationException("A hole lies outside the polygon");
            TriangulationPoint I = new TriangulationPoint(bestX, M.Y);
            PolygonPoint P = ring[best];
            // A reflex vertex inside the triangle M, I, P hides P: take the one nearest the ray.
            double bestAngle = double.MaxValue;
            for (int i = 0; i < ring.Count; i++)
            {
                PolygonPoint r = ring[i];
                if (r == P || Convex(ring[(i + ring.Count - 1) % ring.Count], r, ring[(i + 1) % ring.Count])) continue;
                if (!Inside(r, M, I, P) && !Inside(r, M, P, I)) continue;
                double angle = Math.Abs(Math.Atan2(r.Y - M.Y, r.X - M.X));
                if (angle < bestAngle) { bestAngle = angle; best = i; }
            }
            List<PolygonPoint> joined = ring.Take(best + 1).ToList();
            for (int k = 0; k <= hole.Count; k++) joined.Add(hole[(m + k) % hole.Count]);
            joined.Add(ring[best]);
            joined.AddRange(ring.Skip(best + 1));
            return joined;
        }

        private static bool Convex(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c) => Orient2d(a, b, c) == Orientation.CCW;

        // Inside or on the edges of the counter-clockwise triangle a, b, c.
        private static bool Inside(TriangulationPoint p, TriangulationPoint a, TriangulationPoint b, TriangulationPoint c) =>
            Orient2d(a, b, p) != Orientation.CW && Orient2d(b, c, p) != Orientation.CW && Orient2d(c, a, p) != Orientation.CW;

        private static bool Same(TriangulationPoint p, TriangulationPoint q) => p.X == q.X && p.Y == q.Y;

        private static void ClipEars(List<PolygonPoint> ring, IList<DelaunayTriangle> triangles)
        {
            int i = 0, tries = 0;
            while (ring.Count > 3)
            {
                if (tries++ > ring.Count) throw new InvalidOperationException("The polygon can't be triangulated");
                int n = ring.Count;
                PolygonPoint a = ring[(i + n - 1) % n], b = ring[i % n], c = ring[(i + 1) % n];
                Orientation turn = Orient2d(a, b, c);
                if (turn == Orientation.Collinear)
                {
                    // A point on a straight edge, or a spike of no area, adds no triangle.
                    ring.RemoveAt(i % n);
                    tries = 0;
                    continue;
                }
                bool ear = turn == Orientation.CCW && !ring.Any(p => !Same(p, a) && !Same(p, b) && !Same(p, c) && Inside(p, a, b, c));
                if (ear)
                {
                    triangles.Add(new DelaunayTriangle(a, b, c));
                    ring.RemoveAt(i % n);
                    tries = 0;
                }
                else i = (i % n) + 1;
            }
            if (Orient2d(ring[0], ring[1], ring[2]) == Orientation.CCW) triangles.Add(new DelaunayTriangle(ring[0], ring[1], ring[2]));
            else if (triangles.Count == 0) throw new InvalidOperationException("The polygon can't be triangulated");
        }
    }
}
