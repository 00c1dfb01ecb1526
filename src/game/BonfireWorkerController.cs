/*
 * Runs a bonfire that one worker tends. A left click queues the bonfire as a work target, and
 * OnWorkerArrived puts the arriving worker into WorkingState. While a worker is present, Update
 * charges the current state's price every PayTimeout seconds and damages a spirit inside
 * AttackRadius. A failed payment, a left click on a tended bonfire, or a right click while queued
 * all go through CancelInteraction, which frees the worker and resets the timer. IsWorkTarget
 * marks the queued phase and _worker the working phase, and OnWorkerArrived clears the first as it
 * sets the second.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.Events;


namespace game
{
    public class BonfireWorkerController : WorkerController
    {
        public float AttackRadius;
        public SpriteRenderer BorderRenderer;
        public UnityEvent OnWorkStarted = new UnityEvent();
        public UnityEvent OnWorkStopped = new UnityEvent();
        public MouseEvents BonfireHotzone;
        public HitCircle HitCircle;
        public float PayTimeout;
        private CWorker _worker;
        private float _timePassed;
        private CUnitController _uc;
        private BuildingIcon _buildingIcon;

        private CLevelController _levelController;

        /// <summary>
        /// Works in either phase. The null-conditional covers a queued bonfire with no worker yet,
        /// and RemoveWorkerTarget undoes the AddWorkerTarget made by the click handler.
        /// </summary>
        protected override void CancelInteraction()
        {
            IsWorkTarget = false;
            _worker?.StopWorking();
            _worker = null;
            _timePassed = 0;
            _buildingIcon.Darken();
            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
            OnWorkStopped.Invoke();
        }

        protected override void OnWorkerArrived(CWorker worker)
        {
            _worker = worker;
            _worker.StateMachine.SetState(new WorkingState(worker, Self));
            _buildingIcon.Lighten();
            IsWorkTarget = false;
            OnWorkStarted.Invoke();
        }

        protected override bool IsInteractionAllowed()
        {
            // Allowed only when the bonfire is not already queued, has no worker, and
            // WorkerCanCame returns true.
            return !IsWorkTarget && WorkerCanCame() && _worker == null;
        }

        protected override bool IsBubbleAllowed() {
            return !IsWorkTarget;
        }

        protected override void InitListeners()
        {
            _uc = CLevelController.Instance.GetUnitController();
            _buildingIcon = GetComponentInChildren<BuildingIcon>();
            // The sprite is sized to the diameter, so an AttackRadius of 3 gives a 6 by 6 border.
            BorderRenderer.size = new Vector2(AttackRadius * 2, AttackRadius * 2);
            BorderRenderer.enabled = false;
            BonfireHotzone.OnMouseEnterInteraction.AddListener(() =>
            {
                BorderRenderer.enabled = true;
                HitCircle.Show();
                // The range display still shows for a tended bonfire, but the cost bubble does
                // not.
                if (_worker != null)
                {
                    return;
                }

                var info = new BubbleInfo
                {
                    Title = "bonfire",
                    Position = BonfireHotzone.transform.position,
                    NeedRes = Self.CurrentStateData.Price.Resources,
                    PostfixText = GameController.Instance.GetTextReplaceController().GetTextByKey("Per_second")
                };
                _levelController.Bubble.ShowBubble(info);
            });
            BonfireHotzone.OnMouseExitInteraction.AddListener(() =>
            {
                HitCircle.Hide();
                BorderRenderer.enabled = false;
                _levelController.Bubble.HideBubble();
            });
            Self.MouseEvents.OnMouseLeftDownInteraction.AddListener(() =>
            {
                // A click on a tended bonfire stops the work instead of queuing another worker.
                if (_worker != null)
                {
                    CancelInteraction();
                    return;
                }

                if (IsInteractionAllowed())
                {
                    Self.GetGameWorkersInterface().AddWorkerTarget(Self,
                        new List<E_PEOPLE_TYPE> {E_PEOPLE_TYPE.E_WORKER});
                    IsWorkTarget = true;
                }
                else
                {
                    // The alarm fires only when the refusal is not simply because a worker is
                    // already on the way.
                    if(!IsWorkTarget)
                        Self.StartAlarm();
                }
            });
            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(() =>
            {
                if (IsWorkTarget)
                {
                    CancelInteraction();
                }
            });

            InitCheckMarker();
        }

        protected override void AddBubbleInfo(BubbleInfo info)
        {
            // The cost is cleared, and the title depends on whether a worker is already tending
            // the fire.
            info.NeedRes = new ResourceList();
            info.Title = _worker != null ? "stop_working" : "add_worker";
        }

        private void Start()
        {
            _levelController = CLevelController.Instance;
            _levelController.WeatherController.OnWeatherChange.AddListener(weather =>
            {
                // The halo animator's Night parameter is 1 only for NIGHT weather and 0 for every
                // other type.
                transform.parent.Find("fire_halo").GetComponent<Animator>()
                    .SetFloat("Night", weather == WeatherController.WeatherTypes.NIGHT ? 1 : 0);
            });
        }

        private void Update()
        {
            if (_worker == null)
            {
                return;
            }
            _timePassed += Time.deltaTime;

            // The timer resets to 0 instead of subtracting PayTimeout, so any time beyond the
            // timeout is dropped.
            if (_timePassed > PayTimeout)
            {
                _timePassed = 0;
                var res = Self.StatesApi.CurrentStateData.Price.Resources;
                if (!Self.GetPlayerResourcesInterface().PayPrice(res))
                {
                    CancelInteraction();
                    return;
                }
                // The floating text shows only the first resource in the price, negated as a cost.
                CLevelController.Instance.ShowIncomeText(res.Keys.First(), -res.Values.First(), transform.position);
            }

            // Find returns only the first SPIRIT-type enemy in the zone, so one spirit takes 1000
            // damage per frame. The check runs on every frame a worker is present, not only on
            // payment frames.
            var enemyInRadius =_uc.GetEnemiesInAZone(BorderRenderer.transform.position, AttackRadius).Find(e => e.Config.Type == EnemyType.SPIRIT);
            if (enemyInRadius != null)
            {
                enemyInRadius.DealDamage(1000);
            }
        }
    }
}
