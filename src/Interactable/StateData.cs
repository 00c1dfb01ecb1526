/*
 * Serializable data for one interactable state: name, price, income, required workers and work
 * time, plus runtime-only fields. OnAfterDeserialize records the deserialized WorkTime, so
 * ResetWorkTime can restore it after WorkTime is changed at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interactable
{
    [Serializable]
    public class StateData : ISerializationCallbackReceiver
    {
        /// <summary>
        /// A property, so Unity's serializer skips it.
        /// </summary>
        public StateTransition Transition { get; set; }

        public string StateName;
        public StatePrice Price;
        public StateIncome Income;
        [Header("Price & Income & Requirements")]
        public List<Sprite> RequiredResSprites = new List<Sprite>();
        [Header("Workers")]
        public List<RequiredWorker> RequiredWorkers;
        public float WorkTime;
        [Header("Interaction")]
        public Interaction Interaction;

        [NonSerialized]
        public int Index;

        [NonSerialized]
        public bool PricePayed;

        private float _initialDuration;

        public string GetAnimationByWorkerType(game.E_PEOPLE_TYPE type)
        {
            var index = RequiredWorkers.FindIndex(w => w.WorkerType == type);

            // Throws when no required worker has the type, so callers may ask only for types
            // listed in RequiredWorkers.
            if (index == -1)
                throw new Exception($"GetAnimationByWorkerType - no worker of type {type} was found in StateData.");

            return RequiredWorkers[index].Animation;
        }

        public bool IsAutostart()
        {
            // Only E_TIME marks autostart, while IsTimeState also accepts E_TIME_MANUAL.
            return RequiredWorkers.Select(rw => rw.WorkerType).Contains(game.E_PEOPLE_TYPE.E_TIME);
        }

        public bool IsTimeState()
        {
            return RequiredWorkers.Select(rw => rw.WorkerType).Any(el => el == game.E_PEOPLE_TYPE.E_TIME || el == game.E_PEOPLE_TYPE.E_TIME_MANUAL);
        }

        public void ResetWorkTime()
        {
            WorkTime = _initialDuration;
        }

        public void OnBeforeSerialize()
        {
            
        }

        public void OnAfterDeserialize()
        {
            _initialDuration = WorkTime;
        }
    }
}
