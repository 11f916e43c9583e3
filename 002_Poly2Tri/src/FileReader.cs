/*
 * Collects floors and building parts from GeoJSON files into the two public lists. Read parses
 * each file and passes every feature to ReadFeature, which decides from the properties whether the
 * feature is a part or a floor. ReadFeature builds the feature's outlines through ReadPolygons and
 * ReadRing. Read sorts the floors only after all files are done, and it does not clear the lists
 * first, so a second Read on the same reader adds to what the first one found.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Reads GeoJSON FeatureCollections: a feature with stevilkaDelaStavbe is a building part
/// (DelStavbe), any other one a floor (Etaza). Floors come out in ascending stevilkaEtaze order.
/// </summary>
public class FileReader
{
    public enum ReturnType
    {
        EtazeDelistavb,
        Napaka,
    }

    public List<Etaza> Etaze = new List<Etaza>();
    public List<DelStavbe> DeliStavb = new List<DelStavbe>();

    /// <summary>
    /// EtazeDelistavb when every file was read and at least one floor found; a file that is
    /// missing or isn't GeoJSON is reported and gives Napaka.
    /// </summary>
    public ReturnType Read(string[] filelist)
    {
        // This stays true only while no file has thrown; a failing file does not stop the
        // remaining files from being read.
        bool allRead = true;
        foreach (string file in filelist)
        {
            try
            {
                JSONNode root = JSON.Parse(File.ReadAllText(file));
                if (root["type"].Value != "FeatureCollection")
                {
                    throw new InvalidDataException("ni GeoJSON FeatureCollection");
                }
                JSONNode features = root["features"];
                for (int i = 0; i < features.Count; i++)
                {
                    ReadFeature(features[i]);
                }
            }
            catch (System.Exception e)
            {
                // Features this file gave before the failure stay in the lists, because
                // ReadFeature adds each one as soon as it is read.
                Debug.LogError("Napaka pri branju datoteke " + file + ": " + e.Message);
                UIManager.inst.ShowWarning("Napaka pri branju datoteke " + file);
                allRead = false;
            }
        }
        // OrderBy is stable, so floors with equal numbers keep their read order; files giving
        // floor 2 and then floor 1 come out as 1, 2.
        Etaze = Etaze.OrderBy(e => e.stevilkaEtaze).ToList();

        // A file holding only building parts reads without error, yet this still gives Napaka
        // because no floor was found.
        if (allRead && Etaze.Count > 0)
        {
            return ReturnType.EtazeDelistavb;
        }
        return ReturnType.Napaka;
    }

    private void ReadFeature(JSONNode feature)
    {
        JSONNode p = feature["properties"];
        JSONNode geometry = feature["geometry"];
        // A missing key has Tag None in SimpleJSON, so any stevilkaDelaStavbe value, even 0, marks
        // a part; its absence marks a floor.
        if (p["stevilkaDelaStavbe"].Tag != JSONNodeType.None)
        {
            DeliStavb.Add(new DelStavbe()
            {
                stavbaID = p["stavbaID"].AsInt,
                stevilkaEtaze = p["stevilkaEtaze"].AsInt,
                delStavbeID = p["delStavbeID"].AsInt,
                stevilkaDelaStavbe = p["stevilkaDelaStavbe"].AsInt,
                tipPoligona = p["tipPoligona"].AsInt,
                izmerjenaPovrsina = p["izmerjenaPovrsina"].AsDouble,
                sprememba = FirstChar(p["sprememba"].Value),
                geometryType = geometry["type"].Value,
                polygons = ReadPolygons(geometry),
            });
        }
        else
        {
            // Without visinaEtaze the floor takes MainManager's default height instead of the 0
            // that AsFloat would give.
            JSONNode visina = p["visinaEtaze"];
            Etaze.Add(new Etaza()
            {
                stavbaID = p["stavbaID"].AsInt,
                stevilkaEtaze = p["stevilkaEtaze"].AsInt,
                nadmorskaVisinaEtaze = p["nadmorskaVisinaEtaze"].AsFloat,
                visinaEtaze = visina.Tag == JSONNodeType.None ? MainManager.inst.defaultHeight : visina.AsFloat,
                sprememba = FirstChar(p["sprememba"].Value),
                geometryType = geometry["type"].Value,
                polygons = ReadPolygons(geometry),
            });
        }
    }

    private static char FirstChar(string s)
    {
        // An empty value gives '\0' instead of an index error.
        return s.Length > 0 ? s[0] : '\0';
    }

    // A Polygon gives one polygon, a MultiPolygon one for each of its parts.
    private static List<Poly2Mesh.Polygon> ReadPolygons(JSONNode geometry)
    {
        // Any geometry type other than Polygon or MultiPolygon leaves parts empty, so the feature
        // gets an empty polygon list.
        List<JSONNode> parts = new List<JSONNode>();
        JSONNode coordinates = geometry["coordinates"];
        if (geometry["type"].Value == "Polygon")
        {
            parts.Add(coordinates);
        }
        else if (geometry["type"].Value == "MultiPolygon")
        {
            for (int i = 0; i < coordinates.Count; i++)
            {
                parts.Add(coordinates[i]);
            }
        }

        List<Poly2Mesh.Polygon> polygons = new List<Poly2Mesh.Polygon>();
        foreach (JSONNode rings in parts)
        {
            Poly2Mesh.Polygon polygon = new Poly2Mesh.Polygon();
            // As in GeoJSON, ring 0 is the outline and every later ring is a hole.
            polygon.outside = ReadRing(rings[0]);
            for (int r = 1; r < rings.Count; r++)
            {
                polygon.holes.Add(ReadRing(rings[r]));
            }
            polygons.Add(polygon);
        }
        return polygons;
    }

    // A position [x, y] becomes (x, 0, y); the closing point, which repeats the first, is dropped.
    private static List<Vector3> ReadRing(JSONNode ring)
    {
        List<Vector3> points = new List<Vector3>();
        for (int i = 0; i < ring.Count; i++)
        {
            points.Add(new Vector3(ring[i][0].AsFloat, 0, ring[i][1].AsFloat));
        }
        // For example, [[0,0],[4,0],[4,4],[0,0]] gives three points. Unity's Vector3 == compares
        // within a small tolerance, so an almost equal last point is dropped as well.
        if (points.Count > 1 && points[0] == points[points.Count - 1])
        {
            points.RemoveAt(points.Count - 1);
        }
        return points;
    }
}
