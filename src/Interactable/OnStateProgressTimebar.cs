/*
 * Shows a UI progress bar on this Canvas only while a matching state transition runs. The bar
 * fills with the transition's progress from 0 to 1 and hides again when the transition finishes.
 * An empty TargetStateName matches every state.
 */
using System;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Interactable
{
    public class OnStateProgressTimebar : MonoBehaviour
    {
        public string TargetStateName;
        private InteractableObject _interactableObject;
        private Canvas _canvas;
        private Image _progressBarFillImage;

        void Awake()
        {
            _interactableObject = GetComponentInParent<InteractableObject>();
            _canvas = GetComponent<Canvas>();
            _canvas.enabled = false;

            // The fill image must sit on the first child of this object's first child.
            _progressBarFillImage = transform.GetChild(0).GetChild(0).GetComponent<Image>();

            _interactableObject.StatesApi.OnStateTransitionStarted.AddListener(OnStateTransitionStarted);
        }

        private void OnStateTransitionStarted(StateTransition transition)
        {
            if (!string.IsNullOrEmpty(TargetStateName) && transition.State.StateName != TargetStateName)
                return;

            _canvas.enabled = true;
            transition.OnTransitionProgress.AddListener(t => _progressBarFillImage.fillAmount = t.Progress);

            transition.OnTransitionFinished.AddListener(t => _canvas.enabled = false);

        }
    }
}
