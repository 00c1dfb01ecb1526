using Interactable;
using UnityEngine;

namespace game
{
    public class NegativeEffect : MonoBehaviour
    {
        /// <summary>
        /// With the bonus active the cooldown is halved once, e.g. 10 s becomes 5 s.
        /// </summary>
        void Start()
        {
            IPlayerProfile pp = GameController.Instance.Profile;
            StateData sd = GetComponent<InteractableObject>()?.StatesApi.GetStateByName("cooldown");
            if (pp.IsBonusActive(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN) && sd != null)
            {
                sd.WorkTime /= 2;
            }
        }
    }
}
