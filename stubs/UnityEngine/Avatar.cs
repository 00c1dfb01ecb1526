// Stand-in for UnityEngine.Avatar (Unity engine).
namespace UnityEngine
{
    public sealed class Avatar : Object
    {
    }
}
