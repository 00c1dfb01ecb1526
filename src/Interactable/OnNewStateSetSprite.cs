/*
 * Sets a fixed sprite when the parent object enters the state named StateName. Entering any other
 * state leaves the sprite as it is.
 */
using UnityEngine;

namespace Interactable
{
    public class OnNewStateSetSprite : MonoBehaviour
    {
        public string StateName;

        public Sprite StateSprite;

        private SpriteRenderer _spriteRenderer;
        private InteractableObject _interactableObject;

        void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _interactableObject = GetComponentInParent<InteractableObject>();

            _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnNewState);
        }

        private void OnNewState(StateInfo stateInfo)
        {
            // The name must match exactly, including case.
            if (stateInfo.State.StateName != StateName)
                return;

            _spriteRenderer.sprite = StateSprite;
        }
    }
}
