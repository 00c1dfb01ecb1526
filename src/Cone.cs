/*
 * Builds a procedural cone mesh at start and assigns it to the MeshFilter's shared mesh. It has an
 * apex, a ring of n base vertices, and a second ring twice as wide set slightly lower, forming a
 * flared skirt.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class Cone : MonoBehaviour
{
    public int subdivisions = 10;
    public float radius = 1f;
    public float height = 2f;

    void Start()
    {
        GetComponent<MeshFilter>().sharedMesh = Create(subdivisions, radius, height);
    }

    void Update()
    {
    }

    private Mesh Create(int n, float radius, float height)
    {
        Mesh mesh = new Mesh();

        // Layout: index 0 is the apex, 1..n the inner ring, n+1..2n the outer ring. Each segment
        // uses 9 indices, which is three triangles.
        Vector3[] vertices = new Vector3[n * 2 + 1];
        Vector2[] uv = new Vector2[vertices.Length];
        int[] triangles = new int[n * 9];

        vertices[0] = new Vector3(0f, height, 0f);
        uv[0] = new Vector2(0f, 0f);

        for (int i = 1; i <= n; i++)
        {
            // i runs 1..n, so i = n gives 2π, the same point as angle 0, and the ring closes
            // without a duplicate vertex. With n = 10 the steps are 36°.
            float angle = (float)i / n * Mathf.PI * 2f;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);

            vertices[i] = new Vector3(cos, 0f, sin) * radius;
            uv[i] = new Vector2(cos, sin) * 0.35f + Vector2.one * 0.5f;

            // The outer ring's y is also scaled by radius * 2, so it sits 0.2 * height * radius
            // below the base.
            vertices[i + n] = new Vector3(cos, -height * 0.1f, sin) * radius * 2f;
            uv[i + n] = new Vector2(cos + 1f, sin + 1f) * 0.5f;
        }

        // Starting prev at n makes the first segment join the last ring vertex n with vertex 1.
        int prev = n;
        for (int i = 0; i < n; i++)
        {
            int t = i * 9;

            // One side triangle reaches up to the apex; the next two fill the quad between the
            // inner and outer rings.
            triangles[t] = prev;
            triangles[t + 1] = i + 1;
            triangles[t + 2] = 0;

            triangles[t + 3] = i + 1;
            triangles[t + 4] = prev;
            triangles[t + 5] = prev + n;

            triangles[t + 6] = i + 1 + n;
            triangles[t + 7] = i + 1;
            triangles[t + 8] = prev + n;

            prev = i + 1;
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        return mesh;
    }
}
