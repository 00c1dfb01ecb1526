/*
 * Each time the parent object changes state, uses the new state's index to pick the sprite from
 * StateSprites, so the list order must follow the state order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class OnStateChangeSpriteSwap : MonoBehaviour
    {
        public List<Sprite> StateSprites;

        private SpriteRenderer _spriteRenderer;
        private InteractableObject _interactableObject;

        void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _interactableObject = GetComponentInParent<InteractableObject>();

            _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnStateChange);
        }

        private void OnStateChange(StateInfo stateInfo)
        {
            // States past the end of the list keep the last sprite set. For example, with 3
            // sprites, state index 3 changes nothing.
            if (StateSprites.Count <= stateInfo.StateIndex)
                return;

            _spriteRenderer.sprite = StateSprites[stateInfo.StateIndex];
        }
    }
}
