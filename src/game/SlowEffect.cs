/*
 * Slows a worker for a status effect's duration. Applying shows the SLOW particles and adds the
 * percentage, 50 by default, to SpeedPercentDebuff, and clearing removes it again, so overlapping
 * slows add up.
 */
namespace game {
    public class SlowEffect : StatusEffect
    {
        private float _slowDownPercent;

        public SlowEffect(CWorker worker, float duration, float slowDownPercent = 50) : base(worker, duration) {
            _slowDownPercent = slowDownPercent;
        }

        protected override void ApplyEffect()
        {
            Worker.SetEffectByName(CMovingCharacter.ParticleEffects.SLOW, true);
            Worker.SpeedPercentDebuff += _slowDownPercent;
        }

        protected override void ClearEffect()
        {
            Worker.SetEffectByName(CMovingCharacter.ParticleEffects.SLOW, false);
            Worker.SpeedPercentDebuff -= _slowDownPercent;
        }
    }
}
