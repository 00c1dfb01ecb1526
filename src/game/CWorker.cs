/*
 * A controllable character whose behaviour lives in its state machine. Commands from outside check
 * WorkerType and the current state's Type, then either switch to a new state or do nothing. The
 * held target object or enemy, home and idle points, bag and buff flags are kept here for those
 * states to read. Start fills in missing home and idle points, picks the opening state and hooks
 * the level-finished event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class CWorker : CMovingCharacter
    {
        public enum enum1
        {
            TEST,
        }

        private static enum1 _myEnum;
        
        public static enum1 myEnum
        {
            get => _myEnum;
            set { _myEnum = value; }
        }
        
        public float RunSpeed = 4;

        public E_PEOPLE_TYPE WorkerType;
		
        public float IdleMoveSpeed = 0.5f; //Скорость навигации при ожидании
        public float IdleWaitTime = 5;
        public bool VisibleAtHomePoint = false;

        public AudioClip OrderReceivedSound;
        public AudioClip AttackOrderReceiveSound;

        [HideInInspector]
        public Interactable.InteractableObject TargetObject;
        [HideInInspector]
        public CEnemy TargetEnemy;
        
        public Point HomePoint { get; set; }
        public Point StayIdlePoint { get; set; }
        public bool IsInvisibilityOn { get; private set; }
        public bool IsShieldOn { get; private set; }
        public bool WasScaredRecently { get; set; }

        private static readonly int BoolIsBag = Animator.StringToHash("IsBag");
        
        private ResourceList _bag;

        /// <summary>
        /// Assigning a bag also sets the IsBag animator flag, which is true for any non-null list.
        /// </summary>
        public ResourceList Bag
        {
            get => _bag;
            set
            {
                _bag = value;
                Animator.SetBool(BoolIsBag, _bag != null);
            }
        }

        /// <summary>
        /// Free means idle at home or idle elsewhere; any other state counts as busy.
        /// </summary>
        public bool IsFree()
        {
            return StateMachine.CurrentState.Type == typeof(HomeIdleState) ||
                   StateMachine.CurrentState.Type == typeof(IdleState);
        }

        /// <summary>
        /// A route with a dangerous point makes the worker decline: the target's interaction is
        /// cancelled and the state is kept. TargetObject or TargetEnemy has already been assigned
        /// by then.
        /// </summary>
        public void AddTarget(WorkerTarget target)
        {
            if (target.Type == WorkerTarget.TargetType.OBJECT)
            {
                TargetObject = target.TargetObject;

                if (Waypoints.GetRoadDangerousPoint(CurrentRoadPoint, TargetObject.PlacePos, false) != null)
                {
                    TargetObject.CancelInteraction();
                    return;
                }
                StateMachine.SetState(new MovingToWorkState(this, TargetObject));
            }
            else
            {
                TargetEnemy = target.TargetEnemy;

                if (Waypoints.GetRoadDangerousPoint(CurrentRoadPoint, TargetEnemy.CurrentRoadPoint, false) != null)
                {
                    TargetEnemy.CancelInteraction();
                    return;
                }
                
                StateMachine.SetState(new FollowEnemyState(this, TargetEnemy));
            }
        }

        /// <summary>
        /// Clears the target only when it is the one held and the worker isn't already working on
        /// it. Only a worker still walking to it falls back to IdleState.
        /// </summary>
        public void RemoveTarget(Interactable.InteractableObject target)
        {
            if (TargetObject == null || TargetObject != target || 
                StateMachine.CurrentState.Type == typeof(WorkingState))
            {
                return;
            }

            TargetObject = null;

            if (StateMachine.CurrentState.Type == typeof(MovingToWorkState))
            {
                StateMachine.SetState(new IdleState(this));
            }
        }

        /// <summary>
        /// Same rule for enemies: an ongoing fight keeps the target, and a follow is cancelled to
        /// IdleState.
        /// </summary>
        public void RemoveTarget(CEnemy target)
        {
            if (TargetEnemy == null || TargetEnemy != target || 
                StateMachine.CurrentState.Type == typeof(FightingState))
            {
                return;
            }
            
            TargetEnemy = null;

            if (StateMachine.CurrentState.Type == typeof(FollowEnemyState))
            {
                StateMachine.SetState(new IdleState(this));
            }
        }

        /// <summary>
        /// Only pig workers get stunned, and not while at home, already stunned or busy on a
        /// building.
        /// </summary>
        public void StunMe()
        {
            if (WorkerType != E_PEOPLE_TYPE.E_PIG ||
                StateMachine.CurrentState.Type == typeof(HomeIdleState) ||
                StateMachine.CurrentState.Type == typeof(StunnedState) ||
                StateMachine.CurrentState.Type == typeof(BuildingWorkingState))
            {
                return;
            }

            StateMachine.SetState(new StunnedState(this, CLevelController.Instance.StunInteractablePrefab));
        }

        /// <summary>
        /// Returns whether the worker switched to ScaredState.
        /// </summary>
        public bool ScareMe()
        {
            if (!CanBeScared()) return false;
            
            StateMachine.SetState(new ScaredState(this));
            return true;
        }

        /// <summary>
        /// Requires a pig worker without invisibility or shield that is in none of the twelve
        /// listed states.
        /// </summary>
        public bool CanBeScared()
        {
            return WorkerType == E_PEOPLE_TYPE.E_PIG &&
                   !IsInvisibilityOn &&
                   !IsShieldOn &&
                   StateMachine.CurrentState.Type != typeof(HomeIdleState) &&
                   StateMachine.CurrentState.Type != typeof(BlockedState) &&
                   StateMachine.CurrentState.Type != typeof(ScaredState) &&
                   StateMachine.CurrentState.Type != typeof(StunnedState) &&
                   StateMachine.CurrentState.Type != typeof(WorkerStonedState) &&
                   StateMachine.CurrentState.Type != typeof(WorkerTrappedState) &&
                   StateMachine.CurrentState.Type != typeof(WorkerCharmedState) &&
                   StateMachine.CurrentState.Type != typeof(WorkerAnimationWaitState) &&
                   StateMachine.CurrentState.Type != typeof(CapturedByGoblinState) &&
                   StateMachine.CurrentState.Type != typeof(WorkerFreedFromCaveState) &&
                   StateMachine.CurrentState.Type != typeof(WorkerCarryPigState) &&
                   StateMachine.CurrentState.Type != typeof(BuildingWorkingState);
        }

        /// <summary>
        /// The alarm is ignored by non-pig workers and in the same twelve states that block
        /// scaring. Unlike CanBeScared, invisibility and shield don't stop it.
        /// </summary>
        public void AlarmBell(Point alarmPoint)
        {
            if (WorkerType != E_PEOPLE_TYPE.E_PIG ||
                StateMachine.CurrentState.Type == typeof(HomeIdleState) ||
                StateMachine.CurrentState.Type == typeof(BlockedState) ||
                StateMachine.CurrentState.Type == typeof(ScaredState) ||
                StateMachine.CurrentState.Type == typeof(BuildingWorkingState) ||
                StateMachine.CurrentState.Type == typeof(StunnedState) ||
                StateMachine.CurrentState.Type == typeof(WorkerTrappedState) ||
                StateMachine.CurrentState.Type == typeof(WorkerCharmedState) ||
                StateMachine.CurrentState.Type == typeof(WorkerCarryPigState) ||
                StateMachine.CurrentState.Type == typeof(WorkerStonedState) ||
                StateMachine.CurrentState.Type == typeof(WorkerAnimationWaitState) ||
                StateMachine.CurrentState.Type == typeof(CapturedByGoblinState) ||
                StateMachine.CurrentState.Type == typeof(WorkerFreedFromCaveState))
            {
                return;
            }
            
            StateMachine.SetState(new AlarmBellState(this, alarmPoint));
        }

        /// <summary>
        /// Checks the base layer for the named state and falls back to idle with a warning when it
        /// is absent.
        /// </summary>
        public void SetWorkAnimation(string animationName)
        {
            if (!Animator.HasState(0, Animator.StringToHash(animationName)))
            {
                UnityEngine.Debug.LogWarning($"Animation {animationName} does not exists for worker {gameObject.name}");
                Animator.Play(Idle);
                return;
            }
            
            Animator.Play(animationName);
        }

        /// <summary>
        /// A null or empty list leaves the current bag as it is. Otherwise the stored bag is the
        /// list returned after the level's resource bonuses.
        /// </summary>
        public void SetBag(ResourceList resList)
        {
            if (resList == null || resList.IsEmpty()) return;
            Bag = CLevelController.Instance.ApplyAllResourceBonuses(resList);
        }

        /// <summary>
        /// Fades the model to alpha 0.25 while invisible and back to 1 afterwards, across its main,
        /// tint and outline colours. Renderer.material gives this renderer its own material copy,
        /// so other workers keep their look.
        /// </summary>
        public void ToggleInvisibilityBuff(bool isOn)
        {
            IsInvisibilityOn = isOn;
            SetEffectByName(ParticleEffects.INVISIBLE, isOn);

            var skinnedModelRenderer = transform.Find($"image/worker").gameObject.GetComponent<SkinnedMeshRenderer>();

            var colorsNames = new List<string> { "_Color", "_TintColor", "_OutlineColor" };
            
            foreach (var colorName in colorsNames)
            {
                var color = skinnedModelRenderer.material.GetColor(colorName);
                color.a = isOn ? 0.25f : 1f;
                skinnedModelRenderer.material.SetColor(colorName, color);
            }
        }

        public void ToggleShieldBuff(bool isOn)
        {
            IsShieldOn = isOn;
            SetEffectByName(ParticleEffects.SHIELD, isOn);
        }

        /// <summary>
        /// Only a working worker changes state. A pig target that isn't an enchanted worker gets
        /// carried off; otherwise the worker goes idle. Both targets are cleared in every case.
        /// </summary>
        public void StopWorking()
        {
            if (StateMachine.CurrentState.Type == typeof(WorkingState) ||
                StateMachine.CurrentState.Type == typeof(BuildingWorkingState))
            {
                if (TargetObject?.GetComponent<Pig>() != null && !TargetObject.GetComponent<Pig>().IsEnchantedWorker)
                {
                    StateMachine.SetState(new WorkerCarryPigState(this, TargetObject.GetComponent<Pig>()));
                }
                else
                {
                    StateMachine.SetState(new IdleState(this));
                }
            }

            TargetObject = null;
            TargetEnemy = null;
        }

        /// <summary>
        /// Missing points are filled in. The idle point defaults to where the worker stands. The
        /// home point is that same spot for mercenaries, dogs and militia, and the unit
        /// controller's door point for the rest.
        /// </summary>
        private void SetHomeAndIdlePoints()
        {
            if (StayIdlePoint == null) StayIdlePoint = CurrentRoadPoint;

            switch (WorkerType)
            {
                case E_PEOPLE_TYPE.E_MERCENARY:
                case E_PEOPLE_TYPE.E_DOG:
                case E_PEOPLE_TYPE.E_MILITIA:
                    if (HomePoint == null) HomePoint = CurrentRoadPoint;
                    break;
                default:
                    if (HomePoint == null) HomePoint = UnitController.DoorPoint;
                    break;
            }

        }
        
        /// <summary>
        /// Home points are set before any state runs. A worker present at level load starts idle,
        /// while one spawned later plays its awake animation first. When the level ends, a pig
        /// worker not busy on a building switches to its happy animation.
        /// </summary>
        protected void Start()
        {
            SetHomeAndIdlePoints();
            UnitController = CLevelController.Instance.GetUnitController();

            if (Time.timeSinceLevelLoad == 0)
            {
                StateMachine.SetState(new IdleState(this));
            }
            else
            {
                StateMachine.SetState(new AwakeAnimationState(this));
            }
            
            CLevelController.Instance.OnLevelFinished.AddListener(() =>
            {
                if (WorkerType == E_PEOPLE_TYPE.E_PIG && StateMachine.CurrentState.Type != typeof(BuildingWorkingState))
                {
                    StateMachine.SetState(new HappyAnimationState(this));
                }
            });
        }
    }
}
