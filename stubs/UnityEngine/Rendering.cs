// Stand-in for the Unity engine (not the engine itself): meshes, textures, materials and the
// renderer's components. Nothing is drawn: Camera.Render and ReadPixels leave the pixels as they
// are, and GL keeps the vertices given in the current frame so that they can be counted.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];
        private Vector3[] normalArray = new Vector3[0];
        private int[] triangleArray = new int[0];
        public Vector2[] uv = new Vector2[0];
        public int subMeshCount => 1;

        public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])normalArray.Clone(); set => normalArray = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])triangleArray.Clone(); set => triangleArray = (int[])value.Clone(); }
        /// <summary>
        /// The submesh index is ignored and subMeshCount is fixed at one, where Unity keeps a
        /// triangle list per submesh.
        /// </summary>
        public int[] GetTriangles(int submesh) => triangles;
        public void SetTriangles(int[] value, int submesh) => triangles = value;

        // Each vertex gets the normalised sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            normalArray = new Vector3[vertexArray.Length];
            for (int i = 0; i < triangleArray.Length; i += 3)
            {
                Vector3 a = vertexArray[triangleArray[i]];
                Vector3 n = Vector3.Cross(vertexArray[triangleArray[i + 1]] - a, vertexArray[triangleArray[i + 2]] - a).normalized;
                for (int k = 0; k < 3; k++) normalArray[triangleArray[i + k]] += n;
            }
            for (int i = 0; i < normalArray.Length; i++) normalArray[i] = normalArray[i].normalized;
        }

        // Appends the meshes into this one; the project passes only identity transforms.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                t.AddRange(c.mesh.triangleArray.Select(i => i + v.Count));
                v.AddRange(c.mesh.vertexArray);
                n.AddRange(c.mesh.normalArray);
                u.AddRange(c.mesh.uv);
            }
            vertexArray = v.ToArray(); normalArray = n.ToArray(); uv = u.ToArray(); triangleArray = t.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = -1;
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private HashSet<string> keywords = new HashSet<string>();

        public void SetFloat(string property, float value) => floats[property] = value;
        public void SetInt(string property, int value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0;
        public int GetInt(string property) => (int)GetFloat(property);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public bool SetPass(int pass) => true;

        internal override Object Clone(Transform parent)
        {
            Material copy = (Material)MemberwiseClone();
            copy.floats = new Dictionary<string, float>(floats);
            copy.keywords = new HashSet<string>(keywords);
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>
        /// Returns the shared material itself, where Unity hands each renderer its own copy on
        /// first read, so here a change reaches every renderer that shares it.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public RenderTexture activeTexture => targetTexture;
        public void Render() { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static readonly List<Vector3> vertices = new List<Vector3>();
        private static List<Vector3> drawing;
        public static void Begin(int mode) => drawing = new List<Vector3>();
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) => drawing.Add(v);
        public static void End() => vertices.AddRange(drawing);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed value, where Unity reports the device's graphics memory in megabytes.
        /// </summary>
        public static int graphicsMemorySize => 4096;
    }

    public class GUISkin : Object { }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
}
