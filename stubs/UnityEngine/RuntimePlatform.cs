// Stand-in for UnityEngine.RuntimePlatform (Unity engine): the platforms the code and the host name.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer
    }
}
