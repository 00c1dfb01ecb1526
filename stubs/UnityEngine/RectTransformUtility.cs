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

        // The rectangle as the screen shows it with no camera (screen-space overlay), not rotated.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return screenPoint.x >= corners[0].x && screenPoint.x <= corners[2].x
                && screenPoint.y >= corners[0].y && screenPoint.y <= corners[2].y;
        }
    }
}
