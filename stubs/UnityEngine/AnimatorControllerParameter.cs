// Stand-in for UnityEngine.AnimatorControllerParameter (Unity engine).
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }
}
