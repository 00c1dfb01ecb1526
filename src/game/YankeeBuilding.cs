/*
 * Runs a building that yields a bonus resource while its workplace is working. Update runs two
 * timers. The bonus timer adds BonusResourcesCount of the bonus resource every BonusCycleLength
 * seconds. The processing timer takes dropped resource lists from a queue, one per
 * WorkCycleLength, scales their bonus entry by building level and hands them to the level
 * controller. Capturing the building cancels and disables interaction on it and its workplace, and
 * pauses both timers.
 */
using Interactable;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class YankeeBuilding : MonoBehaviour
    {
        public Sprite BonusResourceSprite;
        public float WorkCycleLength = 5;
        public float BonusCycleLength;
        public int BonusResourcesCount;

        [SerializeField]
        private BuildingWorkerController _workplace;

        [SerializeField]
        private InteractableObject _buildingIO;

        private readonly Queue<ResourceList> _bonusResourcesQueue = new Queue<ResourceList>();
        private float _workCyclePassedTime;
        private int _buildingLevel = 1;
        private CProgressBar _timebar;
        private InteractableObject _workplaceIO;
        private float _bonusCycleTimePassed;

        public bool IsWorking { get; set; }
        public bool IsCaptured { get; set; }
        public ResourcesDropPoint ResourcesDropPoint { get; private set; }
        public int BuildingLevel => _buildingLevel;

        /// <summary>
        /// Level 1 gives 1.5 and level 2 gives 2.0; the level starts at 1 and only LevelUp raises
        /// it.
        /// </summary>
        private float BonusResCoeff => 1 + 0.5f*_buildingLevel;

        public void CaptureBuilding()
        {
            _workplaceIO.CancelInteraction();
            _buildingIO.CancelInteraction();

            _buildingIO.DisableInteracation();
            _workplaceIO.DisableInteracation();
            IsCaptured = true;
        }

        public void FreeBuilding()
        {
            _buildingIO.EnableInteracation();
            _workplaceIO.EnableInteracation();
            IsCaptured = false;
        }

        public void LevelUp()
        {
            _buildingLevel++;
        }

        /// <summary>
        /// Accepts a list only while working, and only if it contains the bonus sprite.
        /// </summary>
        public bool CanTakeResources(ResourceList resourceList)
        {
            if (IsWorking)
                return resourceList.ContainsKey(BonusResourceSprite);

            return false;
        }

        
        private void Awake()
        {
            _workplaceIO = _workplace.gameObject.GetComponent<InteractableObject>();
            // The drop point sits at the parent InteractableObject's PlacePos. Dropped resources
            // are not added to stock directly; they are queued for processing instead.
            var point = gameObject.transform.parent.gameObject.GetComponent<InteractableObject>().PlacePos;
            ResourcesDropPoint = new ResourcesDropPoint(point) { AddResourcesOnDrop = false };
            ResourcesDropPoint.OnResourcesDropped.AddListener(OnResourcesDropped);

            _timebar = GetComponentInChildren<CProgressBar>();
            _timebar.gameObject.SetActive(false);

            _workplace.OnBuildingWorkStarted.AddListener(() => IsWorking = true);
            _workplace.OnBuildingWorkStopped.AddListener(() => IsWorking = false);


        }

        private void Update()
        {
            if (IsCaptured)
            {
                // While captured, neither timer advances, but both keep their elapsed time.
                return;
            }

            if (IsWorking && _bonusResourcesQueue.Count > 0 )
            {
                _workCyclePassedTime += Time.deltaTime;
                _timebar.gameObject.SetActive(true);
                
                _timebar.FillPercentAmount(_workCyclePassedTime/WorkCycleLength);

                // Each full cycle returns one queued list. Any time past WorkCycleLength is
                // dropped when the timer resets to 0.
                if (_workCyclePassedTime >= WorkCycleLength)
                {
                    ResourceProcessingFinished(_bonusResourcesQueue.Dequeue());
                    _workCyclePassedTime = 0;
                    _timebar.gameObject.SetActive(false);
                }
            }

            if (IsWorking)
            {
                _bonusCycleTimePassed += Time.deltaTime;

                if (_bonusCycleTimePassed >= BonusCycleLength)
                {
                    _bonusCycleTimePassed = 0;
                    var resList = new ResourceList();
                    resList.AddResource(BonusResourceSprite, BonusResourcesCount);
                    CLevelController.Instance.AddResources(resList, ResourcesDropPoint.Point.Position);
                }
            }
            else
            {
                // The bonus timer restarts from zero whenever work stops, so a partial cycle is
                // lost.
                _bonusCycleTimePassed = 0;
            }

            
        }

        private void OnResourcesDropped(ResourceList resList)
        {
            _bonusResourcesQueue.Enqueue(resList);
        }

        private void ResourceProcessingFinished(ResourceList resList)
        {
            // Only the bonus sprite's count is scaled and rounded; for example, 3 at level 2
            // becomes 6. Other entries pass through unchanged. The indexer is read directly, so
            // the list is expected to hold the bonus sprite.
            resList[BonusResourceSprite] = Mathf.RoundToInt(resList[BonusResourceSprite]*BonusResCoeff);
            CLevelController.Instance.AddResources(resList, ResourcesDropPoint.Point.Position);
        }
    }
}
