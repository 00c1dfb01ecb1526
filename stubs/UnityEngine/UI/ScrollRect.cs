// Stand-in for UnityEngine.UI.ScrollRect (Unity UI package).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public float scrollSensitivity { get; set; } = 1f;
    }
}
