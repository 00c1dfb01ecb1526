/*
 * Deals 1000 damage to every enemy the unit controller lists, skipping null entries.
 */
using game;
using UnityEngine;

namespace game
{
    public class KillAllSpell : MonoBehaviour
    {
        public void Activate()
        {
            foreach (var enemy in CLevelController.Instance.GetUnitController().GetEnemies())
                enemy?.DealDamage(1000f);
        }
    }
}
