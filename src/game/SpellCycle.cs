/*
 * Fires OnRestore every CycleLength seconds, and its default listener puts each target into its
 * manual time state. The targets are the inspector list plus, when TargetTag is set, every object
 * with that tag found in Awake. OnRestore can carry extra listeners set in the inspector.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class SpellCycle : MonoBehaviour
    {
        public float CycleLength = 0.0f;
        public List<InteractableObject> TargetObjects;
        public string TargetTag;
        public UnityEvent OnRestore = new UnityEvent();

        private CProgressBar _progressBar;
        private Coroutine _coroutine;
        private float _timePassed = 0.0f;

        void Awake()
        {
            _progressBar = GetComponentInChildren<CProgressBar>();

            OnRestore.AddListener(Restore);
            
            // Objects added here are only the ones carrying the tag at Awake; objects tagged later
            // are not picked up.
            if (!string.IsNullOrEmpty(TargetTag))
                TargetObjects.AddRange(GameObject.FindGameObjectsWithTag(TargetTag)
                    .Select(obj => obj.GetComponent<InteractableObject>()));
        }

        private void Restore()
        {
            TargetObjects.ForEach(o => { o.ActivateManualTimeState(); });
        }


        private void Update()
        {
            _timePassed += Time.deltaTime;

            if (_timePassed >= CycleLength)
            {
                _timePassed = 0;
                OnRestore.Invoke();
            }
            
            // The bar is updated after the wrap, so it drops to zero on the frame the cycle fires.
            _progressBar.FillPercentAmount(_timePassed / CycleLength);
        }
    }
}
