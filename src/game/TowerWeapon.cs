/*
 * A turret that repeatedly searches for a target within AttackRadius, flies its bullet child
 * toward the target's position, then hits it and waits ReloadTime. Player towers damage the first
 * non-immune enemy; towers with IsEnemyTower set scare the first scareable worker. OnEnable picks
 * one of the two loops and OnDisable stops it. A "radar_image" child, sized to the attack
 * diameter, shows on hover from either the parent's IMouseEvents or Unity pointer events. Upgrade
 * raises the damage and widens the radius by 10%.
 */
using System.Collections;
using game;
using Interactable;
using UnityEngine;
using UnityEngine.EventSystems;

namespace game
{
    public class TowerWeapon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public float BaseDmg = 5;
        public float ReloadTime = 3;
        public float SearchTimeout = 0.1f;
        public float AttackRadius = 2.5f;
        public bool IsEnemyTower = false;
        
        /// <summary>
        /// The current damage per shot; Awake sets it to BaseDmg and each Upgrade adds to it.
        /// </summary>
        private float _damage = default;
        /// <summary>
        /// The bullet's travel time in seconds, the same for every shot whatever the distance.
        /// </summary>
        private float _bulletFlyTime = 0.1f;
        
        private SpriteRenderer _radarImage = default;
        private Coroutine _towerWorkCoroutine = default;
        private ParticleSystem _attackParticles;
        private GameObject _bullet;
        /// <summary>
        /// The bullet's world position captured in Awake; each shot starts from this point and
        /// snaps back to it.
        /// </summary>
        private Vector3 _bulletInitialPos;
        
        private CUnitController _uc;

        private void OnValidate()
        {
            // OnValidate runs in the editor, so the radar is looked up here rather than relying on
            // Awake.
            _radarImage = transform.Find("radar_image").gameObject.GetComponent<SpriteRenderer>();
            if (_radarImage.sprite == null)
                return;
            _radarImage.transform.localScale = new Vector3(2 * AttackRadius / _radarImage.sprite.bounds.size.x, 2 * AttackRadius / _radarImage.sprite.bounds.size.y, 1);
        }

        public void Upgrade(float additionalDamage)
        {
            _damage += additionalDamage;
            // The radius grows 10% per upgrade: 2.5 becomes 2.75, then about 3.03.
            SetAttackRadius(AttackRadius * 1.1f);
        }
        
        public void SetAttackRadius(float r)
        {
            AttackRadius = r;
            // Before Awake or OnValidate has found the radar, only the radius value changes.
            if (_radarImage != null)
                _radarImage.transform.localScale = new Vector3(2 * AttackRadius / _radarImage.sprite.bounds.size.x, 2 * AttackRadius / _radarImage.sprite.bounds.size.y, 1);
        }
        
        void Awake()
        {
            _damage = BaseDmg;
            
            // Requires children named "radar_image" and "bullet" directly under this transform,
            // plus a ParticleSystem somewhere below it.
            _radarImage = transform.Find("radar_image").gameObject.GetComponent<SpriteRenderer>();
            _radarImage.transform.localScale = new Vector3(2 * AttackRadius / _radarImage.sprite.bounds.size.x, 2 * AttackRadius / _radarImage.sprite.bounds.size.y, 1);
            _radarImage.gameObject.SetActive(false);
            
            _bullet = transform.Find("bullet").gameObject;
            _bullet.SetActive(false);
            _bulletInitialPos = _bullet.transform.position;
            _attackParticles = transform.GetComponentInChildren<ParticleSystem>();

            var mouseEvents = GetComponentInParent<IMouseEvents>();

            // The same hover handlers are also reached through OnPointerEnter and OnPointerExit,
            // so either input path toggles the radar.
            mouseEvents.OnMouseEnterInteraction.AddListener(MouseEnter);
            mouseEvents.OnMouseExitInteraction.AddListener(MouseExit);

            _uc = CLevelController.Instance.GetUnitController();
        }

        void OnEnable()
        {
            // The choice is made on each enable, so changing IsEnemyTower takes effect the next
            // time the tower is enabled.
            if (IsEnemyTower)
            {
                _towerWorkCoroutine = StartCoroutine(EnemyTowerWorkCoroutine());
                return;
            }

            _towerWorkCoroutine = StartCoroutine(TowerWorkCoroutine());
        }

        private void OnDisable()
        {
            if (_towerWorkCoroutine != null)
                StopCoroutine(_towerWorkCoroutine);
        }

        private void MouseEnter()
        {
            _radarImage.gameObject.SetActive(true);
        }

        private void MouseExit()
        {
            _radarImage.gameObject.SetActive(false);
        }

        private CEnemy SearchForEnemyTarget()
        {
            // Find returns the first match in the order the controller lists them, or null if none
            // match.
            return _uc.GetEnemiesInAZone(_radarImage.transform.position, AttackRadius)
                .Find(e => e.Config.IsImmuneToDamage == false);
        }

        private CWorker SearchForWorkerTarget()
        {
            return _uc.GetWorkersInZone(_radarImage.transform.position, AttackRadius, true).Find(w => w.CanBeScared());
        }

        private IEnumerator TowerWorkCoroutine()
        {
            // One WaitForSeconds is created and reused for every idle poll instead of allocating a
            // new one on each miss.
            var searchTimeout = new WaitForSeconds(SearchTimeout);
                
            while (true)
            {
                var target = SearchForEnemyTarget();
                
                if (target == null)
                {
                    yield return searchTimeout;
                    continue;
                }

                // The target position is taken at launch, so the bullet flies to where the target
                // stood. Damage is dealt only after the flight ends.
                yield return AttackAnimationCoroutine(target.transform.position);
                
                target.DealDamage(_damage);
                
                // Reload starts after the hit, so the time between shots is about the fly time
                // plus ReloadTime.
                yield return new WaitForSeconds(ReloadTime);
            }
        }
        
        private IEnumerator EnemyTowerWorkCoroutine()
        {
            var searchTimeout = new WaitForSeconds(SearchTimeout);
                
            while (true)
            {
                var target = SearchForWorkerTarget();
                
                if (target == null)
                {
                    yield return searchTimeout;
                    continue;
                }

                yield return AttackAnimationCoroutine(target.transform.position);
                
                target.ScareMe();
                
                yield return new WaitForSeconds(ReloadTime);
            }
        }

        private IEnumerator AttackAnimationCoroutine(Vector3 targetPos)
        {
            _attackParticles.Play();
            _bullet.gameObject.SetActive(true);
            // Plays a sound only if an AudioSource sits on this object.
            GetComponent<AudioSource>()?.Play();

            float timePassed = 0.0f;
            while (timePassed < _bulletFlyTime)
            {
                // Linear travel: with _bulletFlyTime 0.1, after 0.05 seconds the bullet is halfway
                // to the target.
                _bullet.transform.position = Vector3.Lerp(_bulletInitialPos, targetPos, timePassed / _bulletFlyTime);
                timePassed += Time.deltaTime;
                yield return null;
            }
                
            _bullet.gameObject.SetActive(false);
            _bullet.transform.position = _bulletInitialPos;
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            MouseEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            MouseExit();
        }
    }
}
