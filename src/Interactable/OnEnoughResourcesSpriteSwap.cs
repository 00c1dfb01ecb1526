/*
 * Shows one of two sprites, and sets the Animator bool "Active", depending on whether the player
 * can afford the price of the parent object's current state. It re-checks on every resource count
 * change and every new state. Once all states are finished, it stops listening to resource changes
 * and deactivates its own GameObject.
 */
using System;
using game;
using PathCreation;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Interactable
{
    public class OnEnoughResourcesSpriteSwap : MonoBehaviour
    {
        public Sprite EnoughResourcesSprite;
        public Sprite LackResourcesSprite;

        private SpriteRenderer _spriteRenderer;
        private InteractableObject _interactableObject;
        private CLevelController _levelController;
        private Animator _animator;

        private const string AnimatorParam = "Active";

        private void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _interactableObject = GetComponentInParent<InteractableObject>();
            _animator = GetComponent<Animator>();
            _levelController = CLevelController.Instance;

            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
            _interactableObject.StatesApi.OnNewCurrentState.AddListener(state => OnResourceCountChange());
            _interactableObject.StatesApi.OnAllStatesFinished.AddListener(() =>
            {
                _levelController.OnResourceCountChange.RemoveListener(OnResourceCountChange);
                gameObject.SetActive(false);
            });

            // Checks once at start, so the sprite is right before the first resource change
            // arrives.
            OnResourceCountChange();
        }

        private void OnResourceCountChange()
        {
            // Without a current state there is no price to compare, so the previous sprite stays.
            if (_interactableObject.CurrentStateData == null)
                return;

            var enoughResources = _levelController.EnoughResources(_interactableObject.CurrentStateData.Price.Resources);
            _spriteRenderer.sprite = enoughResources ? EnoughResourcesSprite : LackResourcesSprite;

            _animator.SetBool(AnimatorParam, enoughResources);
        }
    }
}
