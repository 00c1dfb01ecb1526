// Stand-in for UnityEngine.CanvasGroup (Unity engine).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}
