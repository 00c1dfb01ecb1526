/*
 * Swaps in LastSprite once the parent object reports that all its states are finished. Single
 * state changes do nothing.
 */
using UnityEngine;

namespace Interactable
{
    public class OnStatesCompleteSetSprite : MonoBehaviour
    {
        public Sprite LastSprite;

        private SpriteRenderer _spriteRenderer;
        private InteractableObject _interactableObject;

        void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _interactableObject = GetComponentInParent<InteractableObject>();

            _interactableObject.StatesApi.OnAllStatesFinished.AddListener(OnStatesComplete);
        }

        private void OnStatesComplete()
        {
            _spriteRenderer.sprite = LastSprite;
        }
    }
}
