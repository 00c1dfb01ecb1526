/*
 * Shows one character entry. In the editor it copies the item's sprite and name key into the image
 * and button text, and at runtime it supplies the translated description.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    [ExecuteAlways]
    public class CharacterItemHolder : MonoBehaviour
    {
        [SerializeField] 
        private Image _characterImage;

        [SerializeField] 
        private Text _buttonText;
        
        [SerializeField]
        private CharacterItem _characterItem;

        void OnValidate()
        {
            if (_characterItem != null)
            {
                _characterImage.sprite = _characterItem.CharacterSprite;
                // The name key is written between percent signs, not translated here.
                _buttonText.text = $"%{_characterItem.NameKey}%";
            }
        }

        public string GetDescription()
        {
            return GameController.Instance.GetTextReplaceController().GetTextByKey(_characterItem.DescKey);
        }
    }
}
