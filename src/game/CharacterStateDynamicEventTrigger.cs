/*
 * After Init, polls every CheckTimeout seconds across all CWorker objects in the scene for one of
 * the given type whose current state's type name equals StateClassName. The first match becomes
 * the trigger's dynamic object, the event fires once, and polling stops.
 */
using System;
using System.Linq;
using UnityEngine;

namespace game
{
    public class CharacterStateDynamicEventTrigger : GameEventTrigger
    {
        public E_PEOPLE_TYPE Type;
        public string StateClassName;
        public float CheckTimeout = 1;

        private bool _isActive;
        private float _timePassed;
        private CUnitController _uc;

        public override void Init()
        {
            _uc = CLevelController.Instance.GetUnitController();
            _isActive = true;
        }

        /// <summary>
        /// Update does nothing until Init has run, because _isActive starts false.
        /// </summary>
        private void Update()
        {
            if (!_isActive)
            {
                return;
            }

            _timePassed += Time.deltaTime;

            if (_timePassed >= CheckTimeout)
            {
                _timePassed = 0;
                Check();
            }
        }

        private void Check()
        {
           var workers = FindObjectsOfType<CWorker>().ToList();
            var worker = workers.Find(w => w.WorkerType == Type && w.StateMachine.CurrentState?.Type.ToString() == StateClassName);
            if (worker == null)
                return;
            DynamicObject = worker.gameObject;
            Trigger();
            _isActive = false;
        }
    }
}
