/*
 * Steps through SpritesToShow as a matching state transition progresses, so the sprites act as
 * frames from start to finish. An empty RelatedStateName matches every state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class OnStateProgressSpriteSwap : MonoBehaviour
    {
        public string RelatedStateName;

        public List<Sprite> SpritesToShow;

        private SpriteRenderer _spriteRenderer;
        private InteractableObject _interactableObject;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _interactableObject = GetComponentInParent<InteractableObject>();

            _interactableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            if (!string.IsNullOrEmpty(RelatedStateName) && transition.State.StateName != RelatedStateName)
                return;

            transition.OnTransitionProgress.AddListener(OnTransitionProgress);
        }

        private void OnTransitionProgress(StateTransition transition)
        {
            // Maps progress to a list index. With 4 sprites, progress 0.6 gives round(2.4) - 1 = 1
            // and progress 1 gives 3. Progress near 0 gives -1, which is clamped to 0. With an
            // empty list the bound check skips the assignment.
            var index = (int)Mathf.Round(SpritesToShow.Count * transition.Progress) - 1;
            index = Math.Max(0, index);
            if (index <= SpritesToShow.Count - 1)
                _spriteRenderer.sprite = SpritesToShow[index];
        }
    }
}
