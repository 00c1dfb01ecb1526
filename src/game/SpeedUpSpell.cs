/*
 * Activate gives every worker from GetWorkers(false) a FastEffect of SpeedUpPercent that lasts as
 * long as the work time of this altar's "cast_duration" state.
 */
using game;
using Interactable;
using UnityEngine;

namespace game
{
    public class SpeedUpSpell : MonoBehaviour
    {
        public float SpeedUpPercent;
        private InteractableObject _altar;

        private void Awake()
        {
            // Requires an InteractableObject on this same object, cached here once.
            _altar = GetComponent<InteractableObject>();
        }

        public void Activate()
        {
            var prayTime = _altar.StatesApi.GetStateByName("cast_duration").WorkTime;
            CLevelController.Instance.GetUnitController().GetWorkers(false).ForEach(w => w.ApplyEffect(new FastEffect(w, prayTime, SpeedUpPercent)));
        }
    }
}
