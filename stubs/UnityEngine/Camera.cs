// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera looking along +z.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float _orthographicSize = 5f;

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * _orthographicSize * aspect,
                p.y + (position.y - 0.5f) * 2f * _orthographicSize, p.z + position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }
}
