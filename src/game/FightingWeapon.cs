/*
 * Holds a weapon's damage and cooldown. GetDamage scales Damage by a static modifier shared by
 * every weapon; for example, 5 × 1.5 gives 7.5.
 */
using UnityEngine;

namespace game
{
    public class FightingWeapon : MonoBehaviour
    {
        public float Damage = 5f;
        public float AttackCooldown = 1f;
        
        public static float DamageModifier { get; set; } = 1f;

        public static int BossDamageModifier { get; set; } = 1;

        public float GetDamage()
        {
            return Damage * DamageModifier;
        }
    }
}
