/*
 * Casting finds every object tagged "GrowGold". For each one whose current state is not
 * mid-transition, it forwards the object to its "grow" state and starts its manual time state.
 */
using System.Linq;
using game;
using UnityEngine;

namespace game
{
    public class GrowGoldSpell : MonoBehaviour
    {
        public void Cast()
        {
            GameObject.FindGameObjectsWithTag("GrowGold")
                .Select(obj => obj.GetComponent<Interactable.InteractableObject>())
                .ToList().ForEach(obj =>
                {
                    if (!obj.CurrentStateData.Transition.InProgress)
                    {
                        obj.StatesApi.ForwardToState("grow");
                        obj.ActivateManualTimeState();
                    }
                });
        }
    }
}
