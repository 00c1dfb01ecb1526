// Stand-in for UnityEngine.SphereCollider (Unity engine).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// This stub computes bounds even for a disabled collider or an inactive object, where
        /// Unity gives empty bounds.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float d = 2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
            }
        }
    }
}
