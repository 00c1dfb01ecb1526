/*
 * Runs a work site with one workplace slot per required worker of the current state. Each slot
 * moves FREE → WAITING → OCCUPIED → FREE. A click requests one worker and reserves a slot, the
 * worker's arrival occupies it, and a right-click or a finished transition frees the most recently
 * listed non-free slot. Update advances the current transition: time states by elapsed time,
 * UseWorkTime states by elapsed time times occupied slots, and other states by paying the first
 * price resource once per second per occupied slot. Slots are rebuilt whenever a new state starts.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using PathCreation;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Interactable
{
    public class QuestWorkerController : WorkerController
    {
        public WorkplaceIcon WorkplaceIconPrefab;
        public UnityEngine.Transform CheckmarkersTransform;
        public UnityEngine.Transform WorkplacesTransform;
        public int ResourcesPerSecond = 1;
        [Header("Use state work time instead of resource cost. (Free interaction)")]
        public bool UseWorkTime;
        public UnityEvent OnWorkStarted = new UnityEvent();
        public UnityEvent OnWorkStopped = new UnityEvent();

        private readonly List<Workplace> _workplaces = new List<Workplace>();

        private const float WorkStepTime = 1f;
        private float _timePassed;
        private float _workplacesYPos;

        public ResourceList GetSingleWorkerCost()
        {
            // Precondition: the current price has at least one resource, otherwise First throws.
            // Only its type is used; the amount is ResourcesPerSecond.
            var pair = Self.CurrentStateData.Price.Resources.First();

            var resList = new ResourceList();

            resList.AddResource(pair.Key, ResourcesPerSecond);
            return resList;
        }

        protected override bool IsWorkTarget
        {
            // Always reports false and ignores writes.
            get => false;
            set { }
        }

        public void SetResPerSecond(int res)
        {
            ResourcesPerSecond = res;
        }

        protected override bool IsInteractionAllowed()
        {
            var workerType = Self.CurrentStateData.RequiredWorkers[0].WorkerType;
            var workersCount = Self.GetGameWorkersInterface().GetWorkers().Count(w => w.WorkerType == workerType);
            var allworkingWorkplaces = _workplaces.Count(w => w.CurrentState != Workplace.State.FREE);
            var isResourceAvailable = Self.GetPlayerResourcesInterface().EnoughResources(GetSingleWorkerCost());
            // A worker may be sent only if a slot is FREE, one step's cost is affordable, fewer
            // slots are in use than there are workers of the first required type, and
            // WorkerCanCame agrees.
            var isWorkspaceAvailable = _workplaces.Any(w => w.CurrentState == Workplace.State.FREE) && isResourceAvailable && allworkingWorkplaces < workersCount && WorkerCanCame();

            Self.MainImage.OnClickAnimation(isWorkspaceAvailable);
            return isWorkspaceAvailable;
        }

        protected override bool IsBubbleAllowed()
        {
            return true;
        }

        protected override void OnWorkerArrived(CWorker worker)
        {
            worker.StateMachine.SetState(new WorkingState(worker, Self));
            OccupyWorkplace(worker);
        }

        private void OccupyWorkplace(CWorker worker)
        {
            // Takes the earliest WAITING slot, as reserved by OnHandleInteraction.
            var workplace = _workplaces.Find(w => w.CurrentState == Workplace.State.WAITING);
            workplace.Worker = worker;
            workplace.CurrentState = Workplace.State.OCCUPIED;

            // Only x and y move to the slot's offset point. SetZPos then sets the depth.
            var workerPosition = worker.transform.position;
            workerPosition.x = workplace.OffsetPoint.x;
            workerPosition.y = workplace.OffsetPoint.y;
            worker.transform.position = workerPosition;
            worker.SetZPos();
            worker.SetDirection(transform.position);

            // Fires only when the first slot becomes occupied, not when later workers join.
            if (_workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED) == 1)
                OnWorkStarted.Invoke();
        }

        protected override void CancelInteraction()
        {
            // Slots are released from the end of the list. The slot chosen may still be WAITING
            // and have no worker.
            var occupiedWorkspace = _workplaces.FindLast(w => w.CurrentState != Workplace.State.FREE);

            if (occupiedWorkspace == null)
                return;

            if (occupiedWorkspace.Worker != null)
            {
                occupiedWorkspace.Worker.StopWorking();
                occupiedWorkspace.Worker = null;
            }

            Self.GetGameWorkersInterface().RemoveWorkerTarget(Self);
            occupiedWorkspace.CurrentState = Workplace.State.FREE;

            // Also fires when only a WAITING slot was cancelled and none is occupied.
            if (_workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED) == 0)
                OnWorkStopped.Invoke();
        }

        public void CancelAllInteractions()
        {
            // Stops as soon as no slot is OCCUPIED, so a WAITING slot listed before the last
            // occupied one stays WAITING.
            while (_workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED) != 0)
            {
                CancelInteraction();
            }
        }

        private void OnHandleInteraction()
        {
            // One click fills one slot, so one worker of the slots' type is sent.
            var workers = Self.CurrentStateData.RequiredWorkers.Select(rw => rw.WorkerType).Take(1).ToList();

            Self.GetGameWorkersInterface().AddWorkerTarget(Self, workers);
            // Precondition: at least one slot is FREE.
            _workplaces.Find(w => w.CurrentState == Workplace.State.FREE).CurrentState = Workplace.State.WAITING;
        }

        protected override void InitListeners()
        {
            Self.MouseEvents.OnMouseRightDownInteraction.AddListener(CancelInteraction);
            // Builds slots for the current state now. OnNewCurrentState rebuilds them for each
            // later state.
            InitWorkplaces(null);

            Self.StatesApi.OnAllStatesFinished.AddListener(() => { _workplaces.ForEach(w => w.Icon.gameObject.SetActive(false)); });
            Self.StatesApi.OnNewCurrentState.AddListener(InitWorkplaces);
            Self.HandleInteractionDelegates.Add(OnHandleInteraction);
        }

        protected override void AddBubbleInfo(BubbleInfo bubbleInfo)
        {
            bubbleInfo.RedTextDisabled = true;

            // While work is under way, the bubble shows only what remains. For example, 20 needed
            // at progress 0.25 becomes RoundToInt(15) = 15.
            if (Self.CurrentStateData.Transition.Progress > 0 && bubbleInfo.NeedRes.Count > 0)
            {
                ResourceList nRes = bubbleInfo.NeedRes.Copy();
                foreach (var key in nRes.Keys.ToList())
                {
                    nRes[key] = Mathf.RoundToInt(nRes[key] * (1 - Self.CurrentStateData.Transition.Progress));
                }
                bubbleInfo.NeedRes = nRes;
            }

            if (Self.StatesApi.StatesCount > 1)
            {
                // Index is 0-based, so the first state shows as stage 1.
                var stageIndex = Self.CurrentStateData.Index + 1;
                bubbleInfo.AdditionalText = GameController.Instance.GetTextReplaceController().GetTextWithParameter("stageX", stageIndex);
            }
        }

        private void InitWorkplaces(StateInfo stateInfo)
        {
            var workersCount = Self.CurrentStateData.RequiredWorkers.Count;

            _workplaces.ForEach(w =>
            {
                Destroy(w.CheckMarker.gameObject);
                Destroy(w.Icon.gameObject);
                w.Worker?.StopWorking();
            });

            _workplaces.Clear();

            // Centres the icons on x. With 3 workers startPosition is -1, so the icons sit at
            // -0.4, 0 and 0.4.
            var startPosition = -(workersCount - 1) / 2;

            for (int i = 0; i < workersCount; i++)
            {
                var icon = Instantiate(WorkplaceIconPrefab, WorkplacesTransform ?? transform);
                icon.transform.localPosition = new Vector3((startPosition + i) / 2.5f, 0, 0);
                var workplace = new Workplace
                {
                    Icon = icon,
                };

                CheckMarker = Instantiate(CLevelController.Instance.DefaultCheckMark, CheckmarkersTransform ?? Self.transform);

                CheckMarker.transform.localPosition = new Vector3(i * 0.3f, 0, 0);

                // Multiplies the x scale by the sign of the world x scale. Under a mirrored parent
                // the marker is flipped back and keeps a positive world x scale.
                CheckMarker.transform.localScale = Vector3.Scale(CheckMarker.transform.localScale, new Vector3(Mathf.Sign(CheckMarker.transform.lossyScale.x), 1f, 1f));

                CheckMarker.SetActive(false);

                workplace.CheckMarker = CheckMarker;

                // Needs child transforms named offset1 to offsetN, one per worker. The stored
                // point is a world position.
                workplace.OffsetPoint = transform.Find($"offset{i + 1}").position;

                _workplaces.Add(workplace);
            }

            // A single slot shows no icon unless its worker type is mercenary.
            if (_workplaces.Count == 1 && Self.CurrentStateData.RequiredWorkers[0].WorkerType != E_PEOPLE_TYPE.E_MERCENARY)
                _workplaces[0].Hide();
        }

        void Update()
        {
            if (Self.CurrentStateData == null)
                return;

            if (Self.CurrentStateData.IsTimeState())
            {
                Self.CurrentStateData.Transition.AddProgress(Time.deltaTime);
                return;
            }

            var occupiedWorkspaces = _workplaces.Count(w => w.CurrentState == Workplace.State.OCCUPIED);

            if (occupiedWorkspaces == 0)
                return;

            var transition = Self.CurrentStateData.Transition;

            if (UseWorkTime)
            {
                // Two occupied slots advance the transition twice as fast as one.
                transition.AddProgress(occupiedWorkspaces * Time.deltaTime);
                if (transition.Finished)
                    _workplaces.FindAll(w => w.CurrentState != Workplace.State.FREE).ForEach(w => CancelInteraction());
                return;
            }

            // Works in whole steps: time accumulates until WorkStepTime, then resets to 0,
            // dropping any excess.
            _timePassed += Time.deltaTime;

            if (_timePassed < WorkStepTime)
                return;

            _timePassed = 0;                
            AddTransitionProgress(transition);

            if (transition.Finished)
            {
                _workplaces.FindAll(w => w.CurrentState != Workplace.State.FREE).ForEach(w => CancelInteraction());

                if (!transition.State.Income.Resources.IsEmpty())
                    Self.GetPlayerResourcesInterface().AddResources(transition.State.Income.Resources, transform.position);
            }
        }

        private void AddTransitionProgress(StateTransition transition)
        {
            var pair = Self.CurrentStateData.Price.Resources.First();

            var resList = new ResourceList();
            var resCount = ResourcesPerSecond;

            // For mercenary work, the step amount is scaled by FightingWeapon.BossDamageModifier
            // and rounded.
            if (Self.CurrentStateData.RequiredWorkers.Count > 0 && Self.CurrentStateData.RequiredWorkers[0].WorkerType == E_PEOPLE_TYPE.E_MERCENARY)
                resCount = Mathf.RoundToInt(resCount * FightingWeapon.BossDamageModifier);

            resList.AddResource(pair.Key, resCount);

            var occupiedWorkspaces = _workplaces.FindAll(w => w.CurrentState == Workplace.State.OCCUPIED);

            // One payment and one progress step per occupied slot. For example, with price 20,
            // ResourcesPerSecond 1 and two workers, each second pays 2 and adds 0.1, so the work
            // finishes after 10 seconds.
            for (var i = 0; i < occupiedWorkspaces.Count; i++)
            {
                if (!Self.GetPlayerResourcesInterface().PayPrice(resList))
                {
                    // If any payment fails, releases one slot per occupied slot counted before the
                    // step, and adds no more progress this step.
                    occupiedWorkspaces.ForEach(w => CancelInteraction());
                    return;
                }

                transition.AddNormalizedProgress((float)resCount / pair.Value);
                CLevelController.Instance.ShowIncomeText(resList.Keys.First(), -resList.Values.First(), transform.position);

                // Stops once the transition finishes, so later slots are not charged in this step.
                if (transition.Finished)
                    break;
            }
        }
    }

    class Workplace
    {
        public WorkplaceIcon Icon;
        public GameObject CheckMarker;

        private State _currentState;
        private bool _isHidden;

        public CWorker Worker;
        public Vector3 OffsetPoint;

        public State CurrentState
        {
            get => _currentState;
            set
            {
                _currentState = value;
                // The check marker shows for WAITING and OCCUPIED slots. The icon is lit only for
                // OCCUPIED ones.
                CheckMarker.SetActive(_currentState != State.FREE);

                if (_currentState == State.OCCUPIED)
                    Icon.Lighten();
                else
                    Icon.Darken();
            }
        }

        public void Hide()
        {
            // Hides only the icon. The slot's state and check marker keep working.
            Icon.gameObject.SetActive(false);
        }

        public enum State
        {
            FREE,
            WAITING,
            OCCUPIED,
        }
    }
}
