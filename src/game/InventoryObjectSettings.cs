using UnityEngine;

namespace game
{
    public class InventoryObjectSettings
    {
        public Sprite Image;
        public int Count;
        public InventoryObjectType Type;
        // CLevelController method called with the resource's sprite when the item is clicked.
        public string OnClickFunction;
    }
}
