using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// One holder on the resources panel: a resource, an item or a hero type, with its count.
    /// </summary>
    public class InventoryObject : MonoBehaviour, IPointerClickHandler
    {
        public Image Icon;
        public Text CountText;

        [HideInInspector] public InventoryObjectSettings Settings;

        public void Init(InventoryObjectSettings settings)
        {
            Settings = settings;
            Icon.sprite = settings.Image;
            UpdateCount(settings.Count);
        }

        public void UpdateCount(int count)
        {
            Settings.Count = count;
            CountText.text = count.ToString();
        }

        /// <summary>
        /// A usable item (e.g. the clock) asks the level to apply it; the level pays for it.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(Settings.OnClickFunction))
            {
                CLevelController.Instance.SendMessage(Settings.OnClickFunction, Settings.Image);
            }
        }
    }
}
