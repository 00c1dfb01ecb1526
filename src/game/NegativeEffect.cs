/*
 * Halves this object's "cooldown" work time once at start if the profile has the
 * NEGATIVE_EFFECTS_COOLDOWN_DOWN bonus; e.g. 30 becomes 15. Objects without that state are left
 * unchanged.
 */
using Interactable;
using UnityEngine;

namespace game
{
    public class NegativeEffect : MonoBehaviour
    {
        void Start()
        {
            IPlayerProfile profile = GameController.Instance.Profile;
            StateData cooldownState = GetComponent<InteractableObject>()?.StatesApi.GetStateByName("cooldown");
            if (profile.IsBonusActive(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN) && cooldownState != null)
            {
                cooldownState.WorkTime /= 2;
            }
        }
    }
}
