// Stand-in for UnityEngine.UI.MaskableGraphic (Unity UI package).
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
