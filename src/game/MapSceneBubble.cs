/*
 * Singleton tooltip bubble on the map. Show moves it to a world position, sets its text and
 * activates it, and Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MapSceneBubble : MonoBehaviour
    {
        public static MapSceneBubble Instance;

        private Text _text;
        private Image _image;

        public void Show(string text, Vector3 pos)
        {
            transform.position = pos;
            _text.text = text;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject?.SetActive(false);
        }

        private void Awake()
        {
            // A second bubble logs an error and returns without initialising its fields, leaving
            // Instance on the first one.
            if (Instance != null)
            {
                Debug.LogError("MapSceneBubble already instantiated");
                return;
            }

            Instance = this;
            _text = GetComponentInChildren<Text>();
            _image = GetComponentInChildren<Image>();
        }
    }
}
