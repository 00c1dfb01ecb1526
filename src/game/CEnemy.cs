/*
 * Defines the base enemy: its config data, its hit points, and the click-to-target flow that lets
 * the player send a worker of a given people type against it. Behaviour runs through states set on
 * StateMachine (spawn, patrol, scare, fight, frozen, move back, die), and most methods read
 * CurrentState.Type to decide whether an action is allowed. A left click pays SetTargetPrice and
 * registers the enemy as a work target, shown by CheckMarker. A right click refunds the price and
 * unregisters the enemy, and FightWith or ReachedByHero clears the marker when combat starts. Each
 * frame, a visible enemy checks its threat zone and scares workers inside it.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Gives OnDefeated listeners the enemy as their argument.
    /// </summary>
    public class EnemyEvent : UnityEvent<CEnemy>
    {
        
    }
    
    [System.Serializable]
    public class EnemyConfig
    {
        public EnemyType Type;
        public bool IsImmuneToDamage;
        /// <summary>
        /// The people type that may be sent against this enemy. E_TIME makes CanBeTarget always
        /// false.
        /// </summary>
        public E_PEOPLE_TYPE CanBeTargetedBy;
        public float BaseHp;
        /// <summary>
        /// Charged when the player marks the enemy and refunded on cancel. An empty list makes
        /// targeting free and skips both steps.
        /// </summary>
        public ResourceList SetTargetPrice;
        public SphereCollider ThreatZoneCollider;
        public SphereCollider VisionZoneCollider;
        public AudioClip SummonSound;
        public AudioClip DefeatSound;
        public UnityEvent OnSpawnAnimationStarted = new UnityEvent();
        public UnityEvent OnSpawnAnimationFinished = new UnityEvent();
        public UnityEvent OnDeathAnimationStarted = new UnityEvent();
        public UnityEvent OnDeathAnimationFinished = new UnityEvent();
    }
    
    public class CEnemy : CMovingCharacter
    {
        public EnemySpawnPoint SpawnPoint { get; private set; }
        public bool IsSummoned { get; set; } = false;
        [HideInInspector]
        public EnemyEvent OnDefeated = new EnemyEvent();
        public EnemyConfig Config;
        public int PatrolIndex { get; set; }

        [HideInInspector] public List<Point> PatrolWaypoints;
        private float _currentHp;

        protected GameObject CheckMarker;
        protected CProgressBar HpBar;
        protected HitCircle HitCircle;
        
        /// <summary>
        /// Work-target status is the marker's active flag, so every CheckMarker.SetActive call also
        /// changes IsWorkTarget.
        /// </summary>
        public bool IsWorkTarget => CheckMarker.activeSelf;
        public float CurrentHp {
            get => _currentHp;
            private set {
                _currentHp = value;
                // Each write refreshes the bar with the hit-point fraction, so 30 of 120 hit
                // points fills it to 0.25.
                HpBar?.FillPercentAmount(_currentHp / Config.BaseHp);
            }
        } 

        public IMouseEvents MouseEvents { get; private set; }

        public void DealDamage(float damage)
        {
            CurrentHp -= damage;
            // The state is read after the hit points drop, so a dying enemy still loses hit points
            // but never re-enters the die state.
            var isDying = StateMachine.CurrentState.Type == typeof(EnemyDieState);
            // A dying enemy keeps its bar hidden.
            HpBar?.gameObject.SetActive(!isDying);

            // Only the first hit that takes hit points to zero or below switches to EnemyDieState.
            if (CurrentHp <= 0 && !isDying)
            {
                HpBar?.gameObject.SetActive(false);
                StateMachine.SetState(new EnemyDieState(this));
            }
        }

        public virtual void GoToMainState()
        {
            StateMachine.SetState(new EnemyPatrolState(this, PatrolIndex));
        }

        public List<CWorker> GetVisibleWorkers()
        {
            var visionZone = Config.VisionZoneCollider;
            return UnitController.GetWorkersInZone(visionZone.transform.position, visionZone.radius);
        }
        
        public void FightWith(CMovingCharacter character)
        {
            StateMachine.SetState(new EnemyFightState(this, character));
            CheckMarker.SetActive(false);
            UnitController.RemoveWorkerTarget(this);
        }

        public void Freeze(float freezeTime)
        {
            // Freezing is ignored mid-fight or when the enemy has no child named "iceblock".
            if (StateMachine.CurrentState.Type == typeof(EnemyFightState) ||
                transform.Find("iceblock") == null)
            {
                return;
            }
            StateMachine.SetState(new EnemyFrozenState(this, freezeTime));
        }

        // Drop data //
        public virtual void Reset()
        {
            // Listeners are removed so a reused enemy does not notify earlier subscribers, and the
            // patrol restarts from index 0.
            CurrentHp = Config.BaseHp;
            OnDefeated.RemoveAllListeners();
            gameObject.SetActive(true);
            CheckMarker.SetActive(false);
            Speed = Speed;
            PatrolIndex = 0;
        }
        
        public void Spawn(EnemySpawnPoint spawn)
        {
            SpawnPoint = spawn;
            // These waypoints replace any that Awake built from a Graph component.
            PatrolWaypoints = SpawnPoint.MovingGraphWaypoints;
            SetCurrentPosition(SpawnPoint.SpawnPoint);
            StateMachine.SetState(new EnemySpawnState(this));
        }

        public void MoveBackToSpawnPoint()
        {
            // Moving back is refused without a spawn point, during a fight, or while the enemy is
            // marked as a work target.
            if (SpawnPoint == null ||
                StateMachine.CurrentState.Type == typeof(EnemyFightState) ||
                IsWorkTarget)
            {
                return;
            }
            
            StateMachine.SetState(new EnemyMoveBackState(this));
        }

        protected void Awake()
        {
            base.Awake();
            MouseEvents = GetComponent<IMouseEvents>();
            HitCircle = GetComponentInChildren<HitCircle>();
            MouseEvents.OnMouseLeftDownInteraction.AddListener(HandleInteraction);
            MouseEvents.OnMouseRightDownInteraction.AddListener(CancelInteraction);
            MouseEvents.OnMouseEnterInteraction.AddListener(OnMouseEnterHandler);
            MouseEvents.OnMouseExitInteraction.AddListener(OnMouseExitHandler);

            InitCheckMarker();
            InitHpBar();
            CurrentHp = Config.BaseHp;

            // Each local graph point is turned into world space and snapped to the nearest road
            // point.
            var graph = GetComponent<Graph>();
            if (graph != null)
            {
                PatrolWaypoints = new List<Point>();
                graph.Points.ForEach(point =>
                    PatrolWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(point.Point))));
            }

            StateMachine.SetState(new EnemySpawnState(this));
        }

        public virtual bool CanBeTarget()
        {
            // Enemies moving back, fighting or dying can't be targeted, nor can any whose targeter
            // type is E_TIME.
            return Config.CanBeTargetedBy != E_PEOPLE_TYPE.E_TIME &&
                   StateMachine.CurrentState.Type != typeof(EnemyMoveBackState) && 
                   StateMachine.CurrentState.Type != typeof(EnemyFightState) &&
                   StateMachine.CurrentState.Type != typeof(EnemyDieState);
        }
        
        public virtual void ReachedByHero(CWorker hero)
        {
            CheckMarker.SetActive(false);
            hero.StateMachine.SetState(new FightingState(hero, this));
        }
        
        protected void OnMouseExitHandler()
        {
            HitCircle.Hide();
            CLevelController.Instance.Bubble.HideBubble();
        }

        protected virtual void OnMouseEnterHandler()
        {
            if (!CanBeTarget() || CheckMarker.activeSelf)
            {
                return;
            }

            // The bubble is skipped only for a free enemy targeted by heroes, which shows just the
            // hit circle.
            if (!Config.SetTargetPrice.IsEmpty() || Config.CanBeTargetedBy != E_PEOPLE_TYPE.E_HERO)
            {
                var info =new BubbleInfo("attack_enemy", transform.position, Config.SetTargetPrice, null, new List<E_PEOPLE_TYPE> {Config.CanBeTargetedBy}, null);
                info.FollowGameObject = gameObject;
                CLevelController.Instance.Bubble.ShowBubble(info);
            }

            HitCircle.Show();
        }

        protected virtual void HandleInteraction()
        {
            if (!CanBeTarget() || CheckMarker.activeSelf)
            {
                return;
            }

            // The free-worker check comes before payment, so the player is not charged when nobody
            // can go.
            if (UnitController.GetFreeWorkerByType(Config.CanBeTargetedBy) == null)
            {
                return;
            }
            
            // A failed payment leaves the enemy unmarked and unregistered.
            if (!Config.SetTargetPrice.IsEmpty() && !CLevelController.Instance.PayPrice(Config.SetTargetPrice))
            {
                return;
            }
            
            UnitController.AddWorkerTarget(this, new List<E_PEOPLE_TYPE> {Config.CanBeTargetedBy});
            CheckMarker.SetActive(true);
        }

        public void CancelInteraction()
        {
            // Returning mid-fight or when unmarked means a refund only undoes a charge still
            // pending.
            if (StateMachine.CurrentState.Type == typeof(EnemyFightState) || !IsWorkTarget)
            {
                return;
            }
            
            if (!Config.SetTargetPrice.IsEmpty())
            {
                CLevelController.Instance.AddResources(Config.SetTargetPrice);
            }

            CheckMarker.SetActive(false);
            UnitController.RemoveWorkerTarget(this);
        }

        protected virtual void Update()
        {
            // Only visible enemies scare workers.
            if (IsVisible)
            {
                ScareWorkersAnimated();
            }
        }

        /// <summary>
        /// Scares every worker in the threat zone at once, without the animated scare state.
        /// </summary>
        protected void ScareWorkers()
        {
            // The gate is skipped for a missing threat zone and during fight, spawn, death and
            // frozen states.
            if (Config.ThreatZoneCollider != null 
                && StateMachine.CurrentState.Type != typeof(EnemyFightState) 
                && StateMachine.CurrentState.Type != typeof(EnemySpawnState) 
                && StateMachine.CurrentState.Type != typeof(EnemyDieState) 
                && StateMachine.CurrentState.Type != typeof(EnemyFrozenState))
            {
                var threatZone = Config.ThreatZoneCollider;
                var workersInZone =
                    UnitController.GetWorkersInZone(threatZone.transform.TransformPoint(threatZone.center),
                        threatZone.radius);
                workersInZone.ForEach(worker => worker.ScareMe());
            }
        }

        protected void ScareWorkersAnimated()
        {
            if (Config.ThreatZoneCollider != null 
                && StateMachine.CurrentState.Type != typeof(EnemyFightState) 
                && StateMachine.CurrentState.Type != typeof(EnemySpawnState) 
                && StateMachine.CurrentState.Type != typeof(EnemyDieState) 
                && StateMachine.CurrentState.Type != typeof(EnemyFrozenState))
            {
                var threatZone = Config.ThreatZoneCollider;
                var workersInZone =
                    UnitController.GetWorkersInZone(threatZone.transform.TransformPoint(threatZone.center),
                        threatZone.radius);
                workersInZone.ForEach(worker =>
                {
                    if(worker.CanBeScared())
                    {
                        // The first scareable worker moves the enemy into EnemyAnimatedScareState.
                        // That state is not excluded by the gate above, so later scareable
                        // workers, in this pass or later frames, are scared directly.
                        if (StateMachine.CurrentState.Type != typeof(EnemyAnimatedScareState))
                        {
                            StateMachine.SetState(new EnemyAnimatedScareState(this, worker));
                        }
                        else
                        {
                            worker.ScareMe();
                        }
                    }
                });
            }
        }
        
        private void InitHpBar()
        {
            // The bar is optional. It starts full and hidden, and DealDamage shows it.
            HpBar = GetComponentInChildren<CProgressBar>();
            if (HpBar != null)
            {
                HpBar.FillPercentAmount(1f);
                HpBar.gameObject.SetActive(false);
            }
        }

        private void InitCheckMarker()
        {
            // A child named "CheckMarker" is reused. Otherwise the default mark is created and
            // placed one unit along negative z.
            CheckMarker = transform.Find("CheckMarker")?.gameObject;
            if (CheckMarker == null)
            {
                CheckMarker = Object.Instantiate(CLevelController.Instance.DefaultCheckMark, transform);
                CheckMarker.transform.position = transform.position + Vector3.back;
            }
            var markerScale = CheckMarker.transform.localScale;
            // Multiplying local x by the sign of the world x-scale cancels a mirrored parent. A
            // world x of -2 gives sign -1, so local x 1 becomes -1.
            markerScale.Scale(new Vector3(Mathf.Sign(CheckMarker.transform.lossyScale.x), 1f, 1f));
            CheckMarker.transform.localScale = markerScale;
            CheckMarker.SetActive(false);
        }
    }
}
