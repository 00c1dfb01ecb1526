/*
 * Base for timed effects on a worker. Apply starts a coroutine on the worker that calls
 * ApplyEffect, counts PassedTime up to DurationTime frame by frame, then calls ClearEffect and
 * sets IsOver.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public abstract class StatusEffect
    {
        public bool IsOver = false;

        protected CWorker Worker;

        protected float DurationTime;

        protected float PassedTime = 0;

        private Coroutine _effectCoroutine;

        protected abstract void ApplyEffect();

        protected abstract void ClearEffect();

        protected StatusEffect(CWorker worker, float duration)
        {
            Worker = worker;
            DurationTime = duration;
        }

        public void Apply()
        {
            if (_effectCoroutine != null)
            {
                Worker.StopCoroutine(_effectCoroutine);
            }
            _effectCoroutine = Worker.StartCoroutine(Tick());
        }

        protected IEnumerator Tick()
        {
            ApplyEffect();
            while (PassedTime < DurationTime)
            {
                PassedTime += Time.deltaTime;
                yield return null;
            }
            ClearEffect();
            IsOver = true;
        }

        /// <summary>
        /// Merging another effect takes on its duration and restarts the count from zero without
        /// applying the modifier again. For example, 3 s into a 5 s effect, summing a 4 s one makes
        /// it end 4 s later.
        /// </summary>
        public virtual void SumEffect(StatusEffect effect)
        {
            DurationTime = effect.DurationTime;
            PassedTime = 0;
        }
    }
}
