// Stand-in for UnityEngine.RectTransformUtility (Unity engine): the rectangle lies in a plane facing the camera.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // With no camera (screen-space overlay) screen and world coordinates coincide.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            float z = rect.position.z;
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            worldPoint.z = z;
            return true;
        }
    }
}
