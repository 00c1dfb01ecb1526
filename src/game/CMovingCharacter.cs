/*
 * Base behaviour for characters that walk along waypoint paths. Movement coroutines ask CWaypoints
 * for a list of Points and store it in Road, and MoveTo walks it segment by segment at Speed,
 * updating CurrentRoadPoint as each point is left. Speed combines a base value with percentage
 * buffs and debuffs and is mirrored into the Animator's Speed parameter whenever it changes.
 * Facing is set by SetDirection on top of the rotation captured in Awake, and visibility, particle
 * children and stacked status effects are tracked alongside. Awake must run before any movement,
 * since it resolves the model, Animator, collider, state machine and waypoints every method relies
 * on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// This script represents Character on the level.
    /// </summary>
    public abstract class CMovingCharacter : MonoBehaviour
    {
        public bool PrintDebug;
        public bool SetZOnAwake = true;

        /// <summary>
        /// Animator parameter and state hashes are computed once, so later calls skip hashing
        /// strings.
        /// </summary>
        public static readonly int FloatSpeed = Animator.StringToHash("Speed");
        public static readonly int StartMoving = Animator.StringToHash("StartMoving");
        public static readonly int Idle = Animator.StringToHash("idle");
        public static readonly int ResetTrigger = Animator.StringToHash("Reset");

        [HideInInspector] public SphereCollider Collider;

        /// <summary>
        /// Maps each effect to the name of the direct child object that SetParticleEffect toggles;
        /// every ParticleEffects value has an entry, so lookups by enum never miss.
        /// </summary>
        public static Dictionary<ParticleEffects, string> EffectToGameObjectName =
            new Dictionary<ParticleEffects, string>
            {
                {ParticleEffects.INVISIBLE, "invisible_particle"},
                {ParticleEffects.SHIELD, "shield"},
                {ParticleEffects.SCARED, "scary_particle"},
                {ParticleEffects.IN_LOVE, "inlove_particle"},
                {ParticleEffects.SLOW, "slow_particle"},
                {ParticleEffects.FAST, "fast_particle"},
                {ParticleEffects.TELEPORT, "teleport_particle"},
            };

        /// <summary>
        /// Base speed in world units per second before percentage modifiers; the Speed setter
        /// overwrites it.
        /// </summary>
        [SerializeField] private float _speed = 4f;

        /// <summary>
        /// Base speed captured in Awake before bonus percentages are added; ResetSpeed restores it.
        /// </summary>
        private float _initialSpeed;

        protected CWaypoints Waypoints;
        protected CUnitController UnitController;

        public CharacterStateMachine StateMachine { get; protected set; }

        protected Transform ModelTransform;
        /// <summary>
        /// The waypoints currently being walked; MoveTo advances CurrentRoadIndex through it, and
        /// the follow methods trim it to its first two points.
        /// </summary>
        protected List<Point> Road = new();
        protected int CurrentRoadIndex;
        /// <summary>
        /// Model rotation captured in Awake; every facing is composed on top of it.
        /// </summary>
        protected Quaternion StartRotation;

        private bool _isVisible = true;
        /// <summary>
        /// Remembers which particle effects are switched on, so SetVisible can turn them back on
        /// after the character was hidden.
        /// </summary>
        private Dictionary<ParticleEffects, bool> _particleEffectsStatuses = new Dictionary<ParticleEffects, bool>
        {
            { ParticleEffects.INVISIBLE, false },
            { ParticleEffects.SHIELD, false },
            { ParticleEffects.SCARED, false },
            { ParticleEffects.IN_LOVE, false },
            { ParticleEffects.SLOW, false },
            { ParticleEffects.FAST, false },
            { ParticleEffects.TELEPORT, false },
        };
        private readonly List<Renderer> _allRenderers = new();
        /// <summary>
        /// Active status effects, kept by ApplyEffect at one per concrete effect type.
        /// </summary>
        private readonly List<StatusEffect> _effects = new(); 
        
        /// <summary>
        /// The waypoint the character last left or was placed on; set in Awake, SetCurrentPosition
        /// and GetNextTarget.
        /// </summary>
        public Point CurrentRoadPoint { get; private set; }

        /// <summary>
        /// Assigning either percentage re-runs the Speed setter with the unchanged base, so the
        /// Animator's Speed parameter picks up the new modifier.
        /// </summary>
        public float SpeedPercentBuff
        {
            get => _speedPercentBuff;
            set
            {
                _speedPercentBuff = value;
                Speed = _speed;
            }
        }

        public float SpeedPercentDebuff
        {
            get => _speedPercentDebuff;
            set
            {
                _speedPercentDebuff = value;
                Speed = _speed;
            }
        }

        /// <summary>
        /// Effective speed is the base scaled by the net percentage: a base of 4 with a 25 buff and
        /// a 10 debuff gives 4 × 1.15 = 4.6. The setter stores a new base, not an effective value,
        /// then pushes the effective speed to the Animator.
        /// </summary>
        public float Speed
        {
            get => _speed * (1 + (SpeedPercentBuff - SpeedPercentDebuff) / 100);
            set
            {
                _speed = value;
                Animator.SetFloat(FloatSpeed, Speed);
            }
        }

        private float _speedPercentBuff;
        private float _speedPercentDebuff;

        public Animator Animator { get; protected set; }

        /// <summary>
        /// Setting this shows or hides every renderer collected in Awake.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                SetVisible(_isVisible);
            }
        }

        /// <summary>
        /// Effects are matched by exact runtime type. A still-running effect of the same type
        /// absorbs the new one through SumEffect, and the new one is never applied. A finished one
        /// is removed, and the new effect is added and applied.
        /// </summary>
        public void ApplyEffect(StatusEffect effect)
        {
            var existing = _effects.Find(e => e.GetType() == effect.GetType());
            if (existing != null && !existing.IsOver)
            {
                existing.SumEffect(effect);
                return;
            }

            if (existing != null)
            {
                _effects.Remove(existing);
            }
            
            _effects.Add(effect);
            effect.Apply();
        }

        /// <summary>
        /// Snaps the given transform's position to its nearest waypoint and hands control to a
        /// MoveToPointState aimed there.
        /// </summary>
        public void SetMoveToPointState(Transform transform)
        {
            var targetPoint = CWaypoints.Instance.GetNearPoint(transform.position);
            StateMachine.SetState(new MoveToPointState(this, targetPoint));
        }

        /// <summary>
        /// Derives depth from height, so a character higher on the plane sits deeper: with y = 2
        /// the z becomes twice CommonIncludes.PlaneAngle.
        /// </summary>
        public void SetZPos()
        {
            var pos = transform.position;
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            transform.position = pos;
        }

        /// <summary>
        /// Unlike SetZPos this also refreshes CurrentRoadPoint, so later path searches start from
        /// the new location.
        /// </summary>
        public void SetCurrentPosition(Vector3 pos)
        {
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            transform.position = pos;
            CurrentRoadPoint = Waypoints.GetNearPoint(transform.position);
        }

        /// <summary>
        /// Restores the base speed from Awake; percentage buffs and debuffs stay in effect.
        /// </summary>
        public void ResetSpeed()
        {
            Speed = _initialSpeed;
        }

        /// <summary>
        /// Ends at once with an error unless both characters have a SphereCollider, since Follow
        /// measures contact by their radii.
        /// </summary>
        public IEnumerator FollowTarget(CMovingCharacter target)
        {
            if (!Collider || !target.Collider)
            {
                UnityEngine.Debug.LogError(
                    $"{nameof(CMovingCharacter)}::{nameof(FollowTarget)} - one of moving characters missing collider component.");
                yield break;
            }

            yield return Follow(target);
        }

        /// <summary>
        /// Never ends on its own, so the caller has to stop the coroutine. Each pass recomputes the
        /// path to the target and walks only its first segment, and it waits a frame when the path
        /// has no second point. The move animation is started here unless the caller drives its
        /// own.
        /// </summary>
        public IEnumerator FollowTargetAtDistance(CMovingCharacter target, bool customMoveAnimation = false)
        {
            if(!customMoveAnimation) PrepareMovement();
            while (true)
            {
                Road = Waypoints.GetPath(transform.position, target.ModelTransform.position);
                if (Road.Count > 1)
                {
                    Road = Road.GetRange(0, 2);
                    yield return MoveTo();
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// With considerDanger the final point is dropped, so the walk stops one waypoint short: a
        /// path A, B, C ends at B. A one-point path then leaves nothing to walk, although the move
        /// animation still starts. An empty path returns before any animation change.
        /// </summary>
        public IEnumerator MoveToPoint(Point to, bool considerDanger = true)
        {
            Road = Waypoints.GetPath(transform.position, to);
            if (Road.Count == 0) yield break;
            
            if (considerDanger)
            {
                Road.RemoveAt(Road.Count - 1);
            }

            PrepareMovement();
            yield return MoveTo();
        }

        public IEnumerator MoveStraightToPoint(Point to)
        {
            yield return MoveStraightToPoint(to.Position);
        }

        /// <summary>
        /// Walks a straight line, ignoring waypoints. The duration is the planar distance over the
        /// Speed read once at the start, so a distance of 6 at speed 4 takes 1.5 seconds and later
        /// speed changes don't affect this walk. Depth is recomputed every frame, and the end
        /// position is snapped to exactly.
        /// </summary>
        public IEnumerator MoveStraightToPoint(Vector3 to)
        {
            yield return null;
            var timeSpent = 0f;

            SetDirection(to);
            
            var diff = to - transform.position;
            var distance = ((Vector2)diff).magnitude;
            
            // A target on the same x,y spot ends the walk after turning but without moving.
            if (distance <= float.Epsilon) yield break;

            var theoreticalMoveTime = distance / Speed;
            var startPos = transform.position;
            
            while (timeSpent < theoreticalMoveTime)
            {
                transform.position = Vector3.Lerp(startPos, to, timeSpent / theoreticalMoveTime);
                timeSpent += Time.deltaTime;
                SetZPos();
                yield return null;
            }

            transform.position = to;
            SetZPos();
        }

        public void RotateFace()
        {
            // Turns the model immediately toward a point one PlaneForwardDirection behind the
            // character's position.
            SetDirection(transform.position - CommonIncludes.PlaneForwardDirection, true);
        }

        /// <summary>
        /// Facing uses only the x,y difference from the model to the given position, and a NaN
        /// difference leaves the rotation untouched. Without immediately, the rotation is eased
        /// over 0.2 seconds by a separate coroutine.
        /// </summary>
        public void SetDirection(Vector3 pNextPosition, bool immediately = false)
        {
            var diff = (Vector2)(pNextPosition - ModelTransform.position);
            if (float.IsNaN(diff.x) || float.IsNaN(diff.y))
                return;

            if (immediately)
            {
                ModelTransform.rotation = StartRotation * CommonIncludes.DirectionByVector2(diff);
            }
            else
            {
                StartCoroutine(SmoothRotation(ModelTransform.rotation,
                    StartRotation * CommonIncludes.DirectionByVector2(diff)));
            }
        }

        /// <summary>
        /// The recorded status is what SetVisible restores when the character is shown again.
        /// </summary>
        public void SetEffectByName(ParticleEffects type, bool isOn)
        {
            _particleEffectsStatuses[type] = isOn;
            SetParticleEffect(type, isOn);
        }

        /// <summary>
        /// Clearing StartMoving keeps a trigger set earlier from firing after idle is forced.
        /// </summary>
        public virtual void StopMoving()
        {
            Debug("StopMoving called");
            Animator.ResetTrigger(StartMoving);
            Animator.Play(Idle);
        }

        /// <summary>
        /// Lerps from the rotation at call time; the last frame can overshoot t = 1, which
        /// Quaternion.Lerp clamps.
        /// </summary>
        private IEnumerator SmoothRotation(Quaternion fromRot, Quaternion toRot)
        {
            var timer = 0f;
            const float rotDelay = 0.2f;
            while (timer < rotDelay)
            {
                timer += Time.deltaTime;
                ModelTransform.rotation = Quaternion.Lerp(fromRot, toRot, timer / rotDelay);
                yield return null;
            }
        }

        /// <summary>
        /// Hiding disables every renderer. Showing re-enables them all and then reactivates the
        /// particle children whose status is on.
        /// </summary>
        private void SetVisible(bool isVisible)
        {
            _allRenderers.ForEach(r => r.enabled = isVisible);
            if (!isVisible) return;
            
            foreach (var kvp in _particleEffectsStatuses)
            {
                if (kvp.Value)
                {
                    SetParticleEffect(kvp.Key, true);
                } 
            }
        }

        private void SetParticleEffect(ParticleEffects type, bool isOn)
        {
            // A missing child is skipped silently through the null-conditional.
            transform.Find(EffectToGameObjectName[type])?.gameObject.SetActive(isOn);
        }

        /// <summary>
        /// Repeats until the two colliders touch in the x,y plane: radii 0.5 and 0.3 count as
        /// touching at a distance of 0.8 or less. Each pass replans toward the target's model and
        /// walks at most one segment, and the same contact test also cancels the walk mid-segment.
        /// </summary>
        private IEnumerator Follow(CMovingCharacter target)
        {
            Debug("Follow Coroutine Started");
            PrepareMovement();
            
            Func<bool> targetReachedCheck = () =>
            {
                var distanceSqr = ((Vector2)target.transform.position - (Vector2)transform.position).sqrMagnitude;
                var colliderDistance = Mathf.Pow(Collider.radius + target.Collider.radius, 2);
                return distanceSqr <= colliderDistance;
            };
            
            while(true)
            {
                if (targetReachedCheck()) break;

                Road = Waypoints.GetPath(transform.position, target.ModelTransform.position);
                
                // A path of zero or one point is left as is; MoveTo then walks nothing but still
                // yields a frame, so the loop does not spin within one frame.
                if (Road.Count > 1)
                {
                    Road = Road.GetRange(0, 2);
                }

                yield return MoveTo(targetReachedCheck);
            }
        }

        /// <summary>
        /// Walks Road from its first point to its last. Time past a segment's end is carried into
        /// the next one, so a 1-second segment reached at 1.02 seconds starts the next segment 0.02
        /// seconds in. cancelFunction is checked every frame and stops the walk where the character
        /// stands.
        /// </summary>
        private IEnumerator MoveTo(Func<bool> cancelFunction = null)
        {
            Debug("MoveTo Coroutine Started");
            yield return null;
            
            CurrentRoadIndex = 0;
            var timeSpent = 0f;

            while (CurrentRoadIndex < Road.Count - 1)
            {
                var nextPoint = GetNextTarget();

                // Two consecutive portal points mean a teleport rather than a walk. The character
                // stops, faces front and shows the teleport particle for one second. It jumps at
                // the midpoint of a one-second pause and then restarts the move animation.
                if (nextPoint.Property == "portal_point" && CurrentRoadPoint.Property == "portal_point")
                {
                    StopMoving();
                    RotateFace();
                    SetParticleEffect(ParticleEffects.TELEPORT, true);
                    GameController.Instance.GetSoundManager().PlayOneShotSound("teleport");
                    this.ExecAfterDelay(() => SetParticleEffect(ParticleEffects.TELEPORT, false), 1f);
                    yield return new WaitForSeconds(0.5f);
                    
                    transform.position = nextPoint.Position;
                    
                    yield return new WaitForSeconds(0.5f);
                    PrepareMovement();
                    continue;
                }
                
                var nextTarget = nextPoint.Position;
                SetDirection(nextTarget);
                
                var diff = nextTarget - transform.position;
                var distance = diff.magnitude;
                
                // Zero-length segments are skipped; the index has already advanced past them.
                if (distance <= float.Epsilon) continue;
                
                var theoreticalMoveTime = distance / Speed;
                var startPos = transform.position;

                while (timeSpent < theoreticalMoveTime)
                {
                    transform.position = Vector3.Lerp(startPos, nextTarget, timeSpent / theoreticalMoveTime);
                    timeSpent += Time.deltaTime;
                    
                    if (cancelFunction != null && cancelFunction())
                    {
                        yield break;
                    }

                    yield return null;
                }

                transform.position = nextTarget;
                timeSpent -= theoreticalMoveTime;
            }
            Debug("MoveTo Coroutine Finished");
        }

        /// <summary>
        /// Order matters here: the model must be found before StartRotation is read, and the
        /// Animator before Speed is assigned, since the setter writes to it. A positive level bonus
        /// is added to the buff and a negative one to the debuff, so −20 gives a 20 percent debuff
        /// and a base of 4 moves at 3.2.
        /// </summary>
        protected void Awake()
        {
            ModelTransform = transform.Find("image");
            Animator = GetComponentInChildren<Animator>();
            Collider = GetComponent<SphereCollider>();
            StateMachine = GetComponent<CharacterStateMachine>();
            Waypoints = CWaypoints.Instance;
            UnitController = CLevelController.Instance.GetUnitController();
            StartRotation = ModelTransform.rotation;
            _allRenderers.AddRange(GetComponentsInChildren<Renderer>(true));
            CurrentRoadPoint = Waypoints.GetNearPoint(transform.position);
            Speed = _speed;
            _initialSpeed = _speed;
            var bonus = CLevelController.Instance.BonusesController.GetCharacterSpeedBonus(this);
            if (bonus > 0)
            {
                SpeedPercentBuff += bonus;
            }
            else if (bonus < 0)
            {
                SpeedPercentDebuff += -bonus;
            }
            if (SetZOnAwake)
            {
                SetZPos();
            }
        }

        /// <summary>
        /// Logs with the frame number, and only when PrintDebug is set.
        /// </summary>
        protected void Debug(string info)
        {
            if (!PrintDebug) return;
            UnityEngine.Debug.Log($"{Time.frameCount} : {info}", gameObject);
        }

        /// <summary>
        /// The move triggers fire only when the base layer isn't already in a state tagged "Move",
        /// so an ongoing walk animation isn't restarted.
        /// </summary>
        private void PrepareMovement()
        {
            if (!Animator.GetCurrentAnimatorStateInfo(0).IsTag("Move"))
            {
                Animator.SetTrigger(ResetTrigger);
                Animator.SetTrigger(StartMoving);
            }
        }

        /// <summary>
        /// Records the point being left as CurrentRoadPoint and returns the next one; the caller
        /// must keep CurrentRoadIndex below Road.Count - 1.
        /// </summary>
        private Point GetNextTarget()
        {
            CurrentRoadPoint = Road[CurrentRoadIndex];
            CurrentRoadIndex++;
            return Road[CurrentRoadIndex];
        }

        public enum ParticleEffects
        {
            INVISIBLE,
            SHIELD,
            SCARED,
            IN_LOVE,
            SLOW,
            FAST,
            TELEPORT
        }
    }
}
