// Stand-in for UnityEngine.Shader (Unity engine).
namespace UnityEngine
{
    public class Shader : Object
    {
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }
}
