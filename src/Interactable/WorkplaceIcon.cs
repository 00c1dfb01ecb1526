using game;
using UnityEngine;

namespace Interactable
{
    /// <summary>
    /// A workplace slot's icon: bright while a worker works there, dimmed otherwise.
    /// </summary>
    public class WorkplaceIcon : MonoBehaviour
    {
        public Color DarkenColor = CommonIncludes.ConvertColor(160, 160, 160, 170);
        public Color LightenColor = CommonIncludes.ConvertColor(255, 255, 255, 255);

        public void Darken()
        {
            GetComponent<SpriteRenderer>().color = DarkenColor;
        }

        public void Lighten()
        {
            GetComponent<SpriteRenderer>().color = LightenColor;
        }
    }
}
