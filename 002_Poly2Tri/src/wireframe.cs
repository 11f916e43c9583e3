using UnityEngine;

/// <summary>
/// Shows its object's mesh as render_mesh says, and while render_wiresframe is set draws the
/// mesh's edges as lines at the object's position.
/// </summary>
public class wireframe : MonoBehaviour
{
    public bool render_mesh = true;
    public bool render_wiresframe = false;

    void Update()
    {
        GetComponent<MeshRenderer>().enabled = render_mesh;
    }

    void OnRenderObject()
    {
        if (!render_wiresframe)
        {
            return;
        }
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;

        MainManager.inst.lineMaterial.SetPass(0);
        GL.Begin(GL.LINES);
        GL.Color(Color.black);
        for (int i = 0; i < triangles.Length; i += 3)
        {
            for (int k = 0; k < 3; k++)
            {
                GL.Vertex(vertices[triangles[i + k]] + transform.position);
                GL.Vertex(vertices[triangles[i + (k + 1) % 3]] + transform.position);
            }
        }
        GL.End();
    }
}
