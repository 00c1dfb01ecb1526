// Stand-in for UnityEngine.Mesh (Unity engine): keeps its arrays, draws nothing.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }

        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }
}
