// Stand-in for UnityEngine.Cursor and CursorMode (Unity engine): there is no screen, so setting a cursor does nothing.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
