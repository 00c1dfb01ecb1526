using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// The map scene's hint bubble: over a level button it moves with the map, over other controls
    /// it stays with the scene's owner object.
    /// </summary>
    public class MapBubble
    {
        private readonly GameObject _bubble;
        private readonly GameObject _map;
        private readonly GameObject _owner;
        private readonly Text _text;

        public MapBubble(GameObject bubble, GameObject map, GameObject owner)
        {
            _bubble = bubble;
            _map = map;
            _owner = owner;
            _text = bubble.GetComponentInChildren<Text>(true);
        }

        public void Show(string message, Component component)
        {
            Show(message, component, _owner);
        }

        /// <summary>
        /// Names the level, or the mini-game the button opens.
        /// </summary>
        public void Show(MapButton button)
        {
            var texts = GameController.Instance.GetTextReplaceController();
            var message = button.MiniGameType == MINIGAME_TYPE.NONE
                ? texts.GetLevelNameText(button.LevelNumber)
                : texts.GetTextByKey(MapButton.MiniGameTypeToTransKey[button.MiniGameType]);
            Show(message, button, _map);
        }

        public void hide()
        {
            _bubble.SetActive(false);
        }

        private void Show(string message, Component component, GameObject parent)
        {
            _bubble.transform.SetParent(parent.transform);
            _bubble.transform.position = component.transform.position;
            _text.text = message;
            _bubble.SetActive(true);
        }
    }
}
