/*
 * Drives a pegasus that scares workers away until it is fed and fights enemies afterwards. Start
 * snaps its Graph points to road waypoints, starts PegasusEatState whenever the feeder reaches its
 * "full" state, and begins patrolling. While patrolling, Update scares nearby workers if the
 * pegasus is unfed. Once it is fed, Update switches to fighting the first suitable active enemy.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;

namespace game
{
    public class Pegasus : CMovingCharacter
    {
        public readonly List<Point> MoveWaypoints = new List<Point>();

        public InteractableObject Feeder = null;
        public int CurrentMoveIndex { get; set; }
        public bool InverseMoveDirection { get; set; }
        public int TimesToFeed = 3;
        public float FeedTime = 30f;
        public float PatrolSpeed = 2f;
        public float RunSpeed = 4f;
        public bool IsFeeded { get; set; }
        /// <summary>
        /// The reward is granted from the setter, on the first assignment that reaches TimesToFeed.
        /// For example, with TimesToFeed 3, setting 3 grants it, and later values do nothing
        /// because IsFeeded is already true.
        /// </summary>
        public int FeededTimes
        {
            get { return _feededTimes; }
            set
            {
                _feededTimes = value;
                if (_feededTimes >= TimesToFeed && !IsFeeded)
                {
                    IsFeeded = true;
                    var levelController = CLevelController.Instance;
                    var resources = new ResourceList();
                    resources.Add(ResSprite, 1);
                    levelController.AddResources(resources);
                    Feeder.DisableInteracation();
                }
            }
        }

        public Sprite ResSprite;
        public Transform QuestPoint;
        private int _feededTimes = 0;
        private CUnitController _uc;
        public Transform QuestRotateTo;

        public void MoveToQuestPoint()
        {
            if (QuestPoint != null)
            {
                // Walks to the road waypoint nearest QuestPoint and then turns toward
                // QuestRotateTo. Does nothing without a QuestPoint.
                StateMachine.SetState(new UnicornCoachState(this, CWaypoints.Instance.GetNearPoint(QuestPoint.position), QuestRotateTo));
            }
        }

        private void Start()
        {
            _uc = CLevelController.Instance.GetUnitController();
            MoveWaypoints.AddRange(GetComponent<Graph>().Points
                .Select(p => CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)))
                .ToList());

            Feeder.StatesApi.OnNewCurrentState.AddListener((state) =>
            {
                if (state.State.StateName == "full" && !IsFeeded)
                {
                    StateMachine.SetState(new PegasusEatState(this));
                }
            });
            // The feeder's "full" state lasts FeedTime seconds. This expects the feeder to have a
            // state with that name.
            Feeder.StatesApi.GetStateByName("full").WorkTime = FeedTime;
            StateMachine.SetState(new PegasusPatrolState(this));
        }

        private void Update()
        {
            if (StateMachine.CurrentState.Type == typeof(PegasusPatrolState) && !IsFeeded)
            {
                UnitController.GetWorkersInZone(transform.position, Collider.radius)
                .ForEach(worker =>
                {
                    // Workers whose target is the feeder are not scared.
                    if (worker.TargetObject == Feeder)
                    {
                        return;
                    }
                    worker.ScareMe();
                });
            }
            else if (StateMachine.CurrentState.Type == typeof(PegasusPatrolState) && IsFeeded)
            {
                // Picks the first active enemy that can be targeted and is not immune to damage.
                // If there is none, the pegasus keeps patrolling.
                var enemy = _uc.GetActiveEnemies().Find((e) => e.CanBeTarget() && !e.Config.IsImmuneToDamage);
                if (enemy != null)
                {
                    StateMachine.SetState(new PegasusFightState(this, enemy));
                }
            }
        }
    }
}
