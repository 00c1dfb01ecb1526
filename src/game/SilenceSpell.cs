/*
 * Locks or unlocks interaction on every interactable tagged "altar" and blocks or unblocks its
 * AltarIndicator child. Enable and Disable each query the altars again, so the altars Disable
 * finds need not match the ones Enable locked.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class SilenceSpell : MonoBehaviour
    {

        private List<Interactable.InteractableObject> _altars;

        public void Enable()
        {
            _altars = CLevelController.Instance.QueryInteractableObjectsByTag("altar", true);
            foreach (var altar in _altars)
            {
                altar.MouseEvents.IsInteractionDisabled = true;
                altar.MouseEvents.InteractionLock = true;
                // Each altar must have an AltarIndicator among its children for this call to
                // succeed.
                altar.GetComponentInChildren<AltarIndicator>().Block();
            }
        }

        public void Disable()
        {
            _altars = CLevelController.Instance.QueryInteractableObjectsByTag("altar", true);
            foreach (var altar in _altars)
            {
                altar.MouseEvents.InteractionLock = false;
                altar.MouseEvents.IsInteractionDisabled = false;
                altar.GetComponentInChildren<AltarIndicator>().Unblock();
            }
        }
    }
}
