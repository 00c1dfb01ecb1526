/*
 * Casting looks up the objects tagged "Tree" again on each call and puts every one into its manual
 * time state.
 */
using System.Linq;
using game;
using UnityEngine;

namespace game
{
    public class GrowSpell : MonoBehaviour
    {
        public void Cast()
        {
            GameObject.FindGameObjectsWithTag("Tree")
                .Select(t => t.GetComponent<Interactable.InteractableObject>()).ToList().ForEach(obj => { obj.ActivateManualTimeState(); });
        }
    }
}
