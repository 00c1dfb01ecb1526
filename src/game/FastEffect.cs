/*
 * Speeds a worker up for a status effect's duration. Applying shows the FAST particles and adds
 * the percentage to SpeedPercentBuff, and clearing subtracts the same amount, so overlapping buffs
 * add up and unwind one by one.
 */
namespace game {
    public class FastEffect : StatusEffect
    {
        private float _speedUpPercent;

        public FastEffect(CWorker worker, float duration, float speedUpPercent) : base(worker, duration) {
            _speedUpPercent = speedUpPercent;
        }

        protected override void ApplyEffect()
        {
            Worker.SetEffectByName(CMovingCharacter.ParticleEffects.FAST, true);
            Worker.SpeedPercentBuff += _speedUpPercent;
        }

        protected override void ClearEffect()
        {
            Worker.SpeedPercentBuff -= _speedUpPercent;
            Worker.SetEffectByName(CMovingCharacter.ParticleEffects.FAST, false);
        }
    }
}
