/*
 * Collects every object tagged FrozenLake at Awake. On Activate, it gives each lake's current
 * state the altar's "cast_duration" WorkTime and starts or restarts its timed state.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using Interactable;
using UnityEngine;

public class FreezeWaterSpell : MonoBehaviour
{
    private const string ObjectsToFreezeTag = "FrozenLake";
    
    private readonly List<InteractableObject> _lakesToFreeze = new List<InteractableObject>();
    private InteractableObject _altar;

    private void Awake()
    {
        // Runs once, so lakes that are inactive at Awake or spawned later are never frozen.
        _lakesToFreeze.AddRange(GameObject.FindGameObjectsWithTag(ObjectsToFreezeTag).Select((GameObject o) => o.GetComponent<InteractableObject>()));
        _altar = GetComponent<InteractableObject>();
    }

    public void Activate()
    {
        float duration = _altar.StatesApi.GetStateByName("cast_duration").WorkTime;

        _lakesToFreeze.ForEach(lake =>
        {
            lake.CurrentStateData.WorkTime = duration;
            // A lake already mid-transition has its progress reset, so the freeze restarts at full
            // length instead of starting again.
            if (lake.CurrentStateData.Transition.InProgress)
            {
                lake.CurrentStateData.Transition.ResetProgress();
                return;
            }
            
            lake.ActivateManualTimeState();
        });
    }
}
