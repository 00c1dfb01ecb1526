using System.Collections;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;

namespace Interactable
{
    /// <summary>
    /// Brings workers to the object's current stage and runs its work. A click pays the price and
    /// asks for workers of the required types; once all have arrived they work for WorkTime, the
    /// first one carries the income home and the next stage becomes current. E_TIME stages work by
    /// themselves. Subclasses replace parts of this flow.
    /// </summary>
    public class WorkerController : MonoBehaviour, IWorkerController
    {
        protected InteractableObject Self;
        protected GameObject CheckMarker;
        protected readonly List<CWorker> Workers = new List<CWorker>();
        protected bool IsWorkInProgress;
        protected Coroutine WorkCoroutine;

        private bool _isWorkTarget;

        /// <summary>
        /// Set while workers are asked for; the check marker shows it.
        /// </summary>
        protected virtual bool IsWorkTarget
        {
            get => _isWorkTarget;
            set
            {
                _isWorkTarget = value;
                if (CheckMarker != null)
                    CheckMarker.SetActive(value);
            }
        }

        public void StartWorking()
        {
            if (IsWorkInProgress)
                return;

            WorkCoroutine = StartCoroutine(WorkInProgress());
        }

        /// <summary>
        /// Runs the current stage's transition for WorkTime. It stops without income when the stage
        /// is changed or restarted from outside.
        /// </summary>
        protected IEnumerator WorkInProgress()
        {
            var state = Self.CurrentStateData;
            var transition = state.Transition;
            IsWorkInProgress = true;

            while (!transition.Finished)
            {
                yield return null;

                if (Self.CurrentStateData?.Transition != transition)
                    break;

                transition.AddProgress(Time.deltaTime);
            }

            IsWorkInProgress = false;
            WorkCoroutine = null;

            if (transition.Finished)
                TakeIncome(state.Income.Resources);

            ResetArrivedWorkers();
        }

        /// <summary>
        /// The first worker carries the income to a drop point; without workers it is added here.
        /// Level bonuses apply either way.
        /// </summary>
        private void TakeIncome(ResourceList income)
        {
            if (Workers.Count > 0)
            {
                Workers[0].SetBag(income);
                return;
            }

            if (!income.IsEmpty())
                CLevelController.Instance.AddResources(CLevelController.Instance.ApplyAllResourceBonuses(income), transform.position);
        }

        protected void ResetArrivedWorkers()
        {
            Workers.ForEach(w => w.StopWorking());
            Workers.Clear();
        }

        /// <summary>
        /// Every required worker type must have a worker and a road without danger to the object;
        /// a danger on the road raises its alarm.
        /// </summary>
        protected bool WorkerCanCame()
        {
            var unitController = Self.GetGameWorkersInterface();
            return GetRequiredWorkerTypes().All(type => unitController.WorkerCanCame(type, Self.PlacePos, true));
        }

        protected void InitCheckMarker()
        {
            CheckMarker = Instantiate(CLevelController.Instance.DefaultCheckMark, Self.transform);
            CheckMarker.SetActive(false);
        }

        protected virtual bool IsInteractionAllowed()
        {
            var state = Self.CurrentStateData;

            // Time stages run by themselves, and a stage takes one order at a time.
            if (state == null || state.IsTimeState() || IsWorkTarget || IsWorkInProgress || Workers.Count > 0)
                return false;

            // A price already paid (by an order that was cancelled) is not asked again.
            return (state.PricePayed || Self.GetPlayerResourcesInterface().EnoughResources(state.Price.Resources))
                   && state.RequiredResSprites.All(s => CLevelController.Instance.Resources.ContainsKey(s))
                   && WorkerCanCame();
        }

        protected virtual bool IsBubbleAllowed()
        {
            return !IsWorkTarget;
        }

        protected virtual void InitListeners()
        {
            Self.HandleInteractionDelegates.Add(OnHandleInteraction);

            // Right click takes back an order whose workers have not all arrived yet.
            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(() =>
            {
                if (IsWorkTarget)
                    CancelInteraction();
            });

            InitCheckMarker();
        }

        protected virtual void AddBubbleInfo(BubbleInfo info)
        {
        }

        protected virtual void CancelInteraction()
        {
            if (WorkCoroutine != null)
                StopCoroutine(WorkCoroutine);

            WorkCoroutine = null;
            IsWorkInProgress = false;
            IsWorkTarget = false;
            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
            ResetArrivedWorkers();
        }

        /// <summary>
        /// The work starts when the last of the required workers has arrived.
        /// </summary>
        protected virtual void OnWorkerArrived(CWorker worker)
        {
            Workers.Add(worker);
            worker.StateMachine.SetState(new WorkingState(worker, Self));

            if (Workers.Count < GetRequiredWorkerTypes().Count)
                return;

            IsWorkTarget = false;
            WorkCoroutine = StartCoroutine(WorkInProgress());
        }

        private void OnHandleInteraction()
        {
            var state = Self.CurrentStateData;

            if (!state.PricePayed)
            {
                state.PricePayed = Self.GetPlayerResourcesInterface().PayPrice(state.Price.Resources);
                if (!state.PricePayed)
                    return;
            }

            var workerTypes = GetRequiredWorkerTypes();
            if (workerTypes.Count == 0)
            {
                StartWorking();
                return;
            }

            Self.GetGameWorkersInterface().AddWorkerTarget(Self, workerTypes);
            IsWorkTarget = true;
        }

        private List<E_PEOPLE_TYPE> GetRequiredWorkerTypes()
        {
            return Self.CurrentStateData.RequiredWorkers.Select(rw => rw.WorkerType).ToList();
        }

        /// <summary>
        /// Needs the InteractableObject's Awake to have run before, for its MouseEvents.
        /// </summary>
        private void Awake()
        {
            Self = GetComponent<InteractableObject>();

            Self.InteractionAllowedChecks.Add(IsInteractionAllowed);
            Self.BubbleAllowedChecks.Add(IsBubbleAllowed);
            Self.CancelInteractionDelegates.Add(CancelInteraction);
            Self.WorkerArrivedDelegates.Add(OnWorkerArrived);
            Self.CollectBubbleInfoDelegates.Add(AddBubbleInfo);

            InitListeners();
        }

        private void Update()
        {
            // E_TIME stages start by themselves; subclasses with their own Update handle this there.
            var state = Self.CurrentStateData;
            if (!IsWorkInProgress && state != null && state.IsAutostart())
                StartWorking();
        }
    }
}
