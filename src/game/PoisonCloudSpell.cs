/*
 * Every CycleLength seconds of active play, plays a particle burst and a sound and applies a slow
 * effect to each worker within AttackRadius of this object. Update advances the timer and the
 * progress bar every frame. OnDisable zeroes the timer, so a re-enabled cloud starts a fresh
 * cycle. A radar sprite sized to the attack diameter is hidden at start and shown only while the
 * parent's mouse events report hover.
 */
using game;
using UnityEngine;

namespace game
{
    public class PoisonCloudSpell : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _poisonParticles;
        [SerializeField] private CProgressBar _progressBar;
        [SerializeField] private SpriteRenderer _radarImage;

        public float CycleLength = 25.0f;
        public float SlowDuration = 15.0f;
        public float AttackRadius = 1.5f;

        private float _timePassed = 0.0f;

        private void OnValidate()
        {
            if (_radarImage.sprite == null)
                return;
            // Scales the sprite so its world size equals the attack diameter: with AttackRadius
            // 1.5 and a sprite 1 unit wide, the x scale is 3.
            _radarImage.transform.localScale = new Vector3(2 * AttackRadius / _radarImage.sprite.bounds.size.x, 2 * AttackRadius / _radarImage.sprite.bounds.size.y, 1);
        }

        private void Start()
        {
            _radarImage.transform.localScale = new Vector3(2 * AttackRadius / _radarImage.sprite.bounds.size.x, 2 * AttackRadius / _radarImage.sprite.bounds.size.y, 1);
            _radarImage.gameObject.SetActive(false);

            // Start needs an IMouseEvents on this object or a parent; its hover events switch the
            // radar image on and off.
            var mouseEvents = GetComponentInParent<Interactable.IMouseEvents>();

            mouseEvents.OnMouseEnterInteraction.AddListener(() => { _radarImage.gameObject.SetActive(true); });
            mouseEvents.OnMouseExitInteraction.AddListener(() => { _radarImage.gameObject.SetActive(false); });
        }

        private void OnDisable()
        {
            _timePassed = 0;
        }

        private void Update()
        {
            _timePassed += Time.deltaTime;
            _progressBar.FillPercentAmount(_timePassed / CycleLength);

            if (_timePassed < CycleLength)
                return;

            // The timer restarts from zero rather than keeping the overshoot, so each cycle lasts
            // at least CycleLength.
            _timePassed = 0;
            PoisonCloud();
        }

        private void PoisonCloud()
        {
            _poisonParticles.Play();
            var levelController = CLevelController.Instance;
            
            GameController.Instance.GetSoundManager().PlayOneShotSound("poison_cloud");
            
            levelController.GetUnitController().GetWorkersInZone(transform.position, AttackRadius, true)
                .ForEach(w => w.ApplyEffect(new SlowEffect(w, SlowDuration, 50)));
        }
    }
}
