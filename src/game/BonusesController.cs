using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    /// <summary>
    /// What the bonuses the player has chosen on the bonus screen change on a level.
    /// </summary>
    public class BonusesController : MonoBehaviour
    {
        [Serializable]
        public class BonusEffect
        {
            public BonusTypes Type;
            // Seconds added to a clock freeze.
            public float TimeFreeze;
            // Speed change in percent, e.g. 10 is 10 % faster and -10 10 % slower.
            public float WorkerSpeedPercent;
            public float EnemySpeedPercent;
            // Seconds added to a succubus' charm cast.
            public float SuccubusAnimationPause;
        }

        public List<BonusEffect> Bonuses = new List<BonusEffect>();

        private List<BonusEffect> _activeBonuses = new List<BonusEffect>();

        /// <summary>
        /// Takes the bonuses active in the player's profile.
        /// </summary>
        public void ApplyBonuses()
        {
            var profile = GameController.Instance.Profile;
            _activeBonuses = Bonuses.FindAll(bonus => profile.IsBonusActive(bonus.Type));
        }

        public float GetTimeFreezeBonus()
        {
            return _activeBonuses.Sum(bonus => bonus.TimeFreeze);
        }

        public float GetCharacterSpeedBonus(CMovingCharacter character)
        {
            if (character is CEnemy)
                return _activeBonuses.Sum(bonus => bonus.EnemySpeedPercent);
            if (character is CWorker)
                return _activeBonuses.Sum(bonus => bonus.WorkerSpeedPercent);
            return 0f;
        }

        public float GetSuccubusAnimationPause()
        {
            return _activeBonuses.Sum(bonus => bonus.SuccubusAnimationPause);
        }
    }
}
