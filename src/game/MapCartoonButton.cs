/*
 * Map button that replays a cartoon scene named after its own GameObject. In Awake it stays
 * visible, and gets a click listener, only if the profile marks that cartoon as shown. A click
 * moves the scene manager to that scene, and hovering shows the translated "map_cartoon" text in
 * the shared MapSceneBubble at the button's position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class MapCartoonButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private string _cartoonName;
        private Button _button;
        private CSceneManager _sceneManager;

        private void Awake()
        {
            _cartoonName = gameObject.name;
            _button = GetComponent<Button>();
            _sceneManager = GameController.Instance.GetSceneManager();
            var isShown = GameController.Instance.Profile.IsCartoonShown(_cartoonName);
            gameObject.SetActive(isShown);
            if (isShown)
            {
                _button.onClick.AddListener(ShowCartoon);
            }
        }

        private void ShowCartoon()
        {
            _sceneManager.MoveToScene(_cartoonName, true);
        }

        #region EventSystem

        public void OnPointerEnter(PointerEventData eventData)
        {
            MapSceneBubble.Instance.Show(GameController.Instance.GetTextReplaceController().GetTextByKey("map_cartoon"), transform.position);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            MapSceneBubble.Instance.Hide();
        }

        #endregion
    }
}
