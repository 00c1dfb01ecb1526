/*
 * A goblin that raids a list of interactable targets. It cycles through wait, move-to-target, work
 * and return states, each trip starting and ending at StartPoint. Its main state is
 * GoblinThiefWaitState, and a hero who reaches it detains it. It scares workers every frame except
 * while waiting, detained or panicking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class GoblinThief : CEnemy
    {
        /// <summary>
        /// GoblinThiefWaitState searches these in list order and takes the first whose current
        /// state exists and is not a time state.
        /// </summary>
        public List<Interactable.InteractableObject> Targets;

        public float DetentionTime = 10f;
        /// <summary>
        /// Seconds waited before each raid attempt.
        /// </summary>
        public float CycleCooldown;
        /// <summary>
        /// Extra seconds waited once, before the very first cooldown.
        /// </summary>
        public float InitialDelay;
        
        [HideInInspector]
        public Point StartPoint;
        
        /// <summary>
        /// GoblinThiefWaitState sets this so that InitialDelay is applied only once.
        /// </summary>
        public bool FirstDelayPassed { get; set; }

        void Start()
        {
            // The road point nearest the spawn position, used as home by every return trip.
            StartPoint = CWaypoints.Instance.GetNearPoint(transform.position);
        }

        protected override void Update()
        {
            if (StateMachine.CurrentState.Type == typeof(GoblinThiefWaitState) ||
                StateMachine.CurrentState.Type == typeof(GoblinDetainedState) ||
                StateMachine.CurrentState.Type == typeof(GoblinThiefPanicState))
            {
                return;
            }

            ScareWorkers();
        }

        public override void GoToMainState()
        {
            StateMachine.SetState(new GoblinThiefWaitState(this));
        }

        public override void ReachedByHero(CWorker hero)
        {
            CheckMarker.SetActive(false);
            StateMachine.SetState(new GoblinDetainedState(this, hero));
        }
    }
}
