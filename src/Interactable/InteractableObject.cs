/*
 * Core component of a clickable map object. At Awake it finds its state controller, worker
 * controller and mouse events, and exposes delegate lists that other components fill to vote on,
 * handle, fail or cancel an interaction and to add bubble info. A left click hides the bubble and
 * runs HandleInteraction. Hovering shows the bubble and, while a state is current, a hit circle
 * coloured by affordability, which is refreshed on resource and road-danger changes until the
 * pointer leaves. While its danger weight is non-zero, the object is registered at its nearest
 * waypoint.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static game.CLevelController;

namespace Interactable
{
    public class InteractableObject : MonoBehaviour
    {
        public delegate bool BoolDelegate();


        public delegate void VoidDelegate();

        public delegate void BubbleInfoDelegate(BubbleInfo info);

        public delegate void WorkerDelegate(CWorker worker);
        
        [SerializeField] 
        private string _tag;

        [SerializeField] 
        private string _nameTitle;

        /// <summary>
        /// Zero means the object is not registered at its waypoint.
        /// </summary>
        [SerializeField] 
        private int _dangerWeight = 1;
        public bool ZControl = true;
        
        [SerializeField] 
        private Transform _offsetTransform;
        
        [SerializeField] 
        private Transform _bubbleTransform;
        
        /// <summary>
        /// When true, a finished object keeps hover and bubble but loses its click listeners. When
        /// false, all interaction is disabled.
        /// </summary>
        [SerializeField] 
        private bool _keepTooltipAfterStatesFinished;
        
        private IWorkerController _workerController;
        private StateController _stateController;
        private CLevelController _levelController;
        private Transform _offsetPoint;
        private HitCircle _hitCircle;

        [HideInInspector]
        public HitImage MainImage;

        /// <summary>
        /// Every check must return true. An empty list passes, because All on an empty list is
        /// true.
        /// </summary>
        public readonly List<BoolDelegate> InteractionAllowedChecks = new List<BoolDelegate>();
        public readonly List<BoolDelegate> BubbleAllowedChecks = new List<BoolDelegate>();
        public readonly List<VoidDelegate> HandleInteractionDelegates = new List<VoidDelegate>();
        public readonly List<VoidDelegate> FailedInteractionDelegates = new List<VoidDelegate>();
        public readonly List<VoidDelegate> CancelInteractionDelegates = new List<VoidDelegate>();
        public readonly List<WorkerDelegate> WorkerArrivedDelegates = new List<WorkerDelegate>();
        public readonly List<BubbleInfoDelegate> CollectBubbleInfoDelegates = new List<BubbleInfoDelegate>();

        [HideInInspector]
        public UnityEvent OnResetObject = new UnityEvent();


        /// <summary>
        /// Recomputed on each access, so moving the object or its offset changes which waypoint it
        /// uses.
        /// </summary>
        public Point PlacePos =>
            CWaypoints.Instance.GetNearPoint(_offsetTransform != null
                ? _offsetTransform.position
                : transform.position);

        /// <summary>
        /// Null when no StateController was found at Awake.
        /// </summary>
        public StateData CurrentStateData => _stateController?.CurrentStateData;

        /// <summary>
        /// Falls back to a fresh GetComponent lookup while the cached controller is null, such as
        /// before Awake has run.
        /// </summary>
        public IStateController StatesApi => _stateController ?? GetComponent<StateController>();

        public IMouseEvents MouseEvents { get; private set; }

        public string Tag => _tag;

        public int DangerWeight
        {
            get
            {
                // Objects without a current state contribute no danger, whatever the stored
                // weight.
                if (CurrentStateData != null) return _dangerWeight;

                return 0;
            }
            set
            {
                _dangerWeight = value;
                // Zero unregisters from the waypoint and any other value registers. The level is
                // told to recompute danger in both cases.
                if (_dangerWeight == 0)
                    PlacePos.RemoveObject(this);
                else
                    PlacePos.AddObject(this);

                CLevelController.Instance.ChangeDanger();
            }
        }

        public void HandleInteraction()
        {
            // All stops at the first failing check, so later checks are not run.
            if (InteractionAllowedChecks.All(check => check())) // do all checks before interaction
                HandleInteractionDelegates.ForEach(d => d());
            else
                FailedInteractionDelegates.ForEach(d => d());
        }

        public void DisableInteracation()
        {
            MouseEvents.IsInteractionDisabled = true;
        }

        public void EnableInteracation()
        {
            // Ignored when there is no current state, so a finished object stays disabled.
            if (CurrentStateData == null)
            {
                return;
            }

            MouseEvents.IsInteractionDisabled = false;
        }

        public void ResetMe()
        {
            // States reset first, so OnResetObject listeners see the fresh state before
            // interaction is re-enabled.
            StatesApi.ResetMe();
            OnResetObject.Invoke();
            MouseEvents.IsInteractionDisabled = false;
        }


        public void ActivateManualTimeState()
        {
            // Only time states start the worker controller's work; any other state does nothing
            // here.
            if (CurrentStateData.IsTimeState())
                _workerController.StartWorking();
        }

        public CUnitController GetGameWorkersInterface()
        {
            return CLevelController.Instance.GetUnitController();
        }

        public IPlayerResourcesInterface GetPlayerResourcesInterface()
        {
            return CLevelController.Instance;
        }

        public void StartAlarm()
        {
            MainImage.Highlight(Color.white);
            MainImage.JumpEffect();
        }

        public void CancelInteraction()
        {
            CancelInteractionDelegates.ForEach(d => d());
        }

        public void OnWorkerArrived(CWorker worker)
        {
            WorkerArrivedDelegates.ForEach(d => d(worker));
        }

        private void ShowBubble()
        {
            // A fresh info is passed through every collector in registration order, so later
            // collectors can overwrite fields set earlier.
            BubbleInfo info = new BubbleInfo();

            CollectBubbleInfoDelegates.ForEach(exec => exec(info));
            
            _levelController.Bubble.ShowBubble(info);
        }

        private void Awake()
        {
            _levelController = CLevelController.Instance;
            MainImage = this.GetComponentInChildren<HitImage>();
            _stateController = this.GetComponent<StateController>();
            _workerController = this.GetComponent<IWorkerController>();
            MouseEvents = this.GetComponent<IMouseEvents>();
            _hitCircle = this.GetComponentInChildren<HitCircle>();

            // Mirrors OnDisable, which sets the weight back to zero.
            if (_dangerWeight != 0)
                PlacePos.AddObject(this);

            StatesApi.OnAllStatesFinished.AddListener(OnAllStatesFinished);

            CollectBubbleInfoDelegates.Add(AddBubbleInfo);

            MouseEvents.OnMouseEnterInteraction.AddListener(OnMouseEnterHandler);
            MouseEvents.OnMouseExitInteraction.AddListener(OnMouseExitHandler);
            MouseEvents.OnMouseLeftDownInteraction.AddListener(() =>
            {
                // The bubble is hidden before the interaction runs, so handlers start with no
                // tooltip shown.
                _levelController.Bubble.HideBubble();
                HandleInteraction();
            });
        }

        private void OnAllStatesFinished()
        {
            if (!_keepTooltipAfterStatesFinished)
            {
                MouseEvents.IsInteractionDisabled = true;
            }
            else
            {
                // This also removes the Awake listener, so clicks no longer reach
                // HandleInteraction.
                MouseEvents.OnMouseLeftDownInteraction.RemoveAllListeners();
                MouseEvents.OnMouseRightDownInteraction.RemoveAllListeners();
            }     
        }

        private void AddBubbleInfo(BubbleInfo info)
        {
            info.Title = _nameTitle;
            // Falls back to the main image's position when no bubble anchor is set.
            info.Position = _bubbleTransform != null ? _bubbleTransform.position : MainImage.transform.position;

            if (CurrentStateData != null)
            {
                info.NeedRes = CurrentStateData.Price.Resources;
                info.IncomeRes = CurrentStateData.Income.Resources;
                info.RequiredRes = CurrentStateData.RequiredResSprites;
                info.BigSprite = CurrentStateData.Price.SpecialRequirementsSprite;
                info.Heroes = CurrentStateData.RequiredWorkers.Select(rw => rw.WorkerType).ToList();
            }
        }

        private void OnMouseEnterHandler()
        {
            // Equivalent to all checks passing; an empty list shows the bubble.
            if (!BubbleAllowedChecks.Any(check => !check()))
            {
                ShowBubble();
            }

            if (CurrentStateData != null)
            {
                ShowHitCircle();

                // These refresh the circle while hovered; OnMouseExitHandler removes them.
                _levelController.OnResourceCountChange.AddListener(ShowHitCircle);
                _levelController.OnRoadDangerChange.AddListener(ShowHitCircle);
            }
        }

        private void OnMouseExitHandler()
        {
            _levelController.Bubble.HideBubble();

            _levelController.OnResourceCountChange.RemoveListener(ShowHitCircle);
            _levelController.OnRoadDangerChange.RemoveListener(ShowHitCircle);

            _hitCircle?.Hide();
        }

        private bool IsHitCircleGreen()
        {
            if (CurrentStateData == null)
            {
                return false;
            }
        
            if (CurrentStateData.PricePayed)
            {
                return true;
            }

            bool hasCurResources;
            // Exact type match, so quest controllers are priced per single worker. Any subclass of
            // QuestWorkerController uses the full state price.
            if (_workerController.GetType() == typeof(QuestWorkerController))
            {
                hasCurResources = _levelController.EnoughResources((_workerController as QuestWorkerController).GetSingleWorkerCost());
            }
            else
            {
                hasCurResources = _levelController.EnoughResources(CurrentStateData.Price.Resources);
            }
            
            // Only the first required worker type is checked against PlacePos.
            bool workerCanCome = CurrentStateData.RequiredWorkers.Count == 0 ||
                                 _levelController.GetUnitController().WorkerCanCame(CurrentStateData.RequiredWorkers.First().WorkerType, PlacePos, false);
            // Every required resource sprite must be a key in the level's Resources.
            bool hasReqRes = CurrentStateData.RequiredResSprites.All(s =>
                _levelController.Resources.ContainsKey(s));

            return hasCurResources && workerCanCome && hasReqRes;
        }

        private void ShowHitCircle()
        {
            _hitCircle?.Show(IsHitCircleGreen());
        }

        private void OnDisable()
        {
            // Unregisters from the waypoint and triggers a danger recompute.
            DangerWeight = 0;
        }
    }
}
