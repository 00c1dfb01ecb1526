/*
 * Activate turns the shield buff on, and Deactivate turns it off, for every worker returned by
 * GetWorkers(true), queried again on each call.
 */
using game;
using UnityEngine;

namespace game
{
    public class ShieldSpell : MonoBehaviour
    {
        public void Activate()
        {
            CLevelController.Instance.GetUnitController().GetWorkers(true).ForEach(w => w.ToggleShieldBuff(true));
        }

        public void Deactivate()
        {
            CLevelController.Instance.GetUnitController().GetWorkers(true).ForEach(w => w.ToggleShieldBuff(false));
        }
    }
}
