// Stand-in for UnityEngine.ScreenCapture (Unity engine): nothing is drawn, so captures are blank.
namespace UnityEngine
{
    public sealed class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }
}
