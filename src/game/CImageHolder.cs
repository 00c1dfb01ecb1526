/*
 * Keeps a sprite from a list shown on either a SpriteRenderer or a UI Image on the same object,
 * and tracks which list index is displayed. OnEnable finds the renderer or image and syncs the
 * stored index to the sprite already shown. Every public changer goes through SetSpriteByIndex,
 * which rejects out-of-range indices and the index already shown. AutoUpdate starts a coroutine
 * that steps forward through the rest of the list over a given time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CImageHolder : MonoBehaviour
    {
        public List<Sprite> Sprites = new List<Sprite>();

        private SpriteRenderer _spriteRenderer;
        private Image _image;

        /// <summary>
        /// Index into Sprites of the displayed sprite, or -1 when the shown sprite is not in the
        /// list.
        /// </summary>
        private int _currentIndex;
        
        private void OnEnable()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            _image = gameObject.GetComponent<Image>();
            
            // With neither component there is nothing to drive, so the holder removes itself.
            if (!_spriteRenderer && !_image)
            {
                Destroy(this);
                return;
            }
            
            SetIndex();
        }
        
        private void SetIndex()
        {
            // The SpriteRenderer wins when both components exist, matching the write order in
            // SetSpriteByIndex.
            var currentSprite = _spriteRenderer ? _spriteRenderer.sprite : _image.sprite;
            _currentIndex = Sprites.FindIndex(s => s == currentSprite);
            
            // A sprite missing from the list is replaced by the first entry. With an empty list
            // the call returns false and the index stays -1.
            if (_currentIndex < 0)
            {
                SetSpriteByIndex(0);
            }
        }

        public void SetSpriteBy(int index)
        {
            SetSpriteByIndex(index);
        }

        public bool SetSpriteByIndex(int index)
        {
            // Returning false for the current index makes NextSprite and PrivSprite report false
            // at the list ends, as well as whenever nothing changes.
            if (index < 0 || index >= Sprites.Count || index == _currentIndex)
            {
                return false;
            }
            
            if (_spriteRenderer)
            {
                _spriteRenderer.sprite = Sprites[index];
            }
            else
            {
                _image.sprite = Sprites[index];
            }
        
            _currentIndex = index;
            return true;
        }
        
        public  bool NextSprite()
        {
            return SetSpriteByIndex(_currentIndex + 1);
        }
        
        public bool PrivSprite()
        {
            return SetSpriteByIndex(_currentIndex - 1);
        }
        
        public void NextSpriteV()
        {
            SetSpriteByIndex(_currentIndex + 1);
        }
        
        public void NextSpriteC()
        {
            // Wraps past the last entry, e.g. with 3 sprites index 2 goes to 0.
            SetSpriteByIndex((_currentIndex + 1) % Sprites.Count);
        }

        public int GetCount()
        {
            return Sprites.Count;
        }

        public void RandomSprite()
        {
            // The int overload excludes the upper bound, so any index can be picked. Picking the
            // current one leaves the sprite unchanged.
            var newIndex = Random.Range(0, Sprites.Count);
            SetSpriteByIndex(newIndex);
        }
        
        public void AutoUpdate(float time)
        {
            // Only the stored index is reset here, so the timed steps start at index 1.
            _currentIndex = 0;

            StartCoroutine(SwitchImageByTimer(time));
        }

        System.Collections.IEnumerator SwitchImageByTimer(float time)
        {
            if (Sprites.Count <= 1 || _currentIndex >= Sprites.Count)
            {
                yield break;
            }
            // Example: 4 sprites and time 3 give count 3, with a 1 second wait before each of
            // indices 1, 2 and 3.
            var count = Sprites.Count - _currentIndex - 1;
            var wait_timer = time / count;
            
            for (var i = 0; i < count; i++)
            {
                yield return new WaitForSeconds(wait_timer);
                NextSprite();
            }
        }
    }
}
