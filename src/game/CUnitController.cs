/*
 * Keeps the scene-wide registry of workers, active enemies and pending worker targets, reached
 * through the static Instance set in Awake. Awake reads CWaypoints.Instance and takes the graph
 * point nearest the child named "waypoint" (or this object) as the door, so the waypoint graph
 * must exist by then. Each frame Update tries to staff pending targets with one free worker per
 * required type, choosing the closest by road hops. Other members answer queries about workers,
 * enemies and drop points near a place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class CUnitController : MonoBehaviour
    {
        /// <summary>
        /// Being a set, adding an enemy twice keeps one entry, and Remove reports whether it was
        /// present.
        /// </summary>
        private readonly HashSet<CEnemy> _activeEnemies = new HashSet<CEnemy>();
        private readonly List<CWorker> _workers = new List<CWorker>();
        private readonly List<WorkerTarget> _workerTargets = new List<WorkerTarget>();

        public CWorker WorkerPrefab;
        public UnityEvent OnWorkersCountChange { get; } = new UnityEvent();

        public static CUnitController Instance { get; private set; }

        public Point DoorPoint { get; private set; }
        public Vector3 DoorPosition { get; private set; }

        private CWaypoints _waypoints;
        private CLevelController _levelController;

        private ResourcesDropPoint _resourcesDropPoint;
        public ResourcesDropPoint BaseResourceDropPoint => _resourcesDropPoint;

        /// <summary>
        /// Without the filter this returns the internal list itself, so changes by the caller alter
        /// the registry.
        /// </summary>
        public List<CWorker> GetWorkers(bool onlyWorkers = false) {
            return onlyWorkers ? _workers.FindAll(w => w.WorkerType == E_PEOPLE_TYPE.E_WORKER) : _workers;
        }

        public CWorker GetFreeWorkerByType(E_PEOPLE_TYPE type) {
            return _workers.Find(w => w.WorkerType == type && w.IsFree());
        }

        public void AddActiveEnemy(CEnemy enemy) {
            _activeEnemies.Add(enemy);
        }

        public void RemoveActiveEnemy(CEnemy enemy) {
            // Raised once, when the enemy leaves the active set.
            if (_activeEnemies.Remove(enemy))
                CLevelController.Instance.OnEnemyDefeated.Invoke(enemy);
        }

        public List<CEnemy> GetEnemiesInAZone(Vector3 center, float radius)
        {
            return _activeEnemies.ToList().FindAll(e =>
            {
                // Gives the center the depth the waypoints use (z = y * PlaneAngle), so the 3D
                // distance compares like points. Redoing it per enemy changes nothing because y
                // stays the same.
                center = new Vector3(center.x, center.y, center.y * CommonIncludes.PlaneAngle);
                // Inclusive: an enemy exactly at the radius counts, unlike the worker search,
                // which uses a strict bound.
                return (e.transform.position - center).sqrMagnitude <= Mathf.Pow(radius, 2);
            });
        }

        public List<CEnemy> GetActiveEnemies() {
            return _activeEnemies.ToList();
        }

        public ResourcesDropPoint GetResourceDropPoint(ResourceList resourceList)
        {
            var correctBuild = FindObjectsOfType<YankeeBuilding>().ToList()
                .Find(b => b.CanTakeResources(resourceList));
            // The first building that accepts the list wins; with none, resources go to the base
            // drop point at the door.
            return correctBuild?.ResourcesDropPoint ?? _resourcesDropPoint;
        }

        public void RegisterWorker(CWorker worker)
        {
            // A repeat registration returns early and raises no change event.
            if (_workers.Contains(worker)) return;
            _workers.Add(worker);
            OnWorkersCountChange.Invoke();
        }

        public void UnregisterWorker(CWorker worker)
        {
            // The event fires even if the worker was not registered.
            _workers.Remove(worker);
            OnWorkersCountChange.Invoke();
        }

        public void AddWorkerTarget(Interactable.InteractableObject target, List<E_PEOPLE_TYPE> requiredWorkers)
        {
            _workerTargets.Add(new WorkerTarget(target, requiredWorkers));
        }

        public void AddWorkerTarget(CEnemy enemy, List<E_PEOPLE_TYPE> requiredWorkers)
        {
            _workerTargets.Add(new WorkerTarget(enemy, requiredWorkers));
        }

        /// <summary>
        /// Drops the target from the pending queue and from every worker, covering targets already
        /// handed out.
        /// </summary>
        public void RemoveWorkerTarget(Interactable.InteractableObject target) {
            _workerTargets.RemoveAll(el => el.TargetObject == target);
            _workers.ForEach(worker => worker.RemoveTarget(target));
        }

        public void RemoveWorkerTarget(CEnemy target) {
            _workerTargets.RemoveAll(el => el.TargetEnemy == target);
            _workers.ForEach(worker => worker.RemoveTarget(target));
        }

        /// <summary>
        /// Fails when the road from the door passes a dangerous point other than its ends, showing
        /// that point when isAlarm is set. Otherwise it only checks that some worker of the type
        /// exists, free or busy.
        /// </summary>
        public bool WorkerCanCame(E_PEOPLE_TYPE type, Point to, bool isAlarm = false)
        {
            var dangerPoint = _waypoints.GetRoadDangerousPoint(DoorPoint, to);
            if (dangerPoint != null) {
                if (isAlarm) {
                    _levelController.ShowDanger(dangerPoint);
                }
                return false;
            }
            return _workers.FindAll(w => w.WorkerType == type).Count > 0;
        }

        public List<CWorker> GetWorkersInZone(Bounds zone, bool onlyWorkers = true) {
            // Any overlap with the worker's collider bounds counts, and hidden workers are
            // skipped.
            return _workers.FindAll(worker => (!onlyWorkers || worker.WorkerType==E_PEOPLE_TYPE.E_WORKER) 
                                              && zone.Intersects(worker.Collider.bounds) && worker.IsVisible);
        }

        public List<CWorker> GetWorkersInZone(Vector3 center, float radius, bool onlyWorkers = true) {
            return _workers.FindAll(worker => {
                if (!worker.IsVisible || onlyWorkers && worker.WorkerType!=E_PEOPLE_TYPE.E_WORKER) return false;
                // Plain 3D distance with a strict bound, without the depth adjustment used for
                // enemies.
                return (worker.transform.position - center).magnitude < radius;
            });
        }

        private void Awake()
        {
            Instance = this;
            _waypoints = CWaypoints.Instance;
            DoorPosition = transform.Find("waypoint")?.position ?? transform.position;
            DoorPoint = _waypoints.GetNearPoint(DoorPosition);
            _resourcesDropPoint = new ResourcesDropPoint(DoorPoint);
        }

        private void Start()
        {
            _levelController = CLevelController.Instance;
        }

        private void Update()
        {
            // Each target is staffed all or nothing. If any required type finds no free worker,
            // none are assigned and the target is tried again next frame.
            for(var i=0; i< _workerTargets.Count; i++)
            {
                var target = _workerTargets[i];
                var workersList = new List<CWorker>();
                target.RequiredWorkerTypes
                    .ForEach(type =>
                    {
                        // Chosen per type; a worker already picked for this target is passed over,
                        // since AddTarget happens only after the loop.
                        var targetPoint = target.Type==WorkerTarget.TargetType.OBJECT ? target.TargetObject.PlacePos : target.TargetEnemy.CurrentRoadPoint;
                        var worker = GetFreeHero(type, targetPoint, workersList);
                        if (worker!=null) workersList.Add(worker);
                    });
                if (workersList.Count == target.RequiredWorkerTypes.Count)
                {
                    workersList.ForEach(worker =>
                    {
                        worker.AddTarget(target);
                    });
                    _workerTargets.Remove(target);
                }
            }

        }

        /// <summary>
        /// With zero or one candidate no search runs, and that candidate or null is returned.
        /// Otherwise hop counts are marked from the target point into the shared Point.Weight
        /// fields. The worker whose current road point (or home point, when it has none) has the
        /// lowest count wins, the first on ties. Unreachable workers (-1) are skipped, so if all
        /// are unreachable the result is null. For example, weights 3, -1 and 2 choose the third.
        /// </summary>
        private CWorker GetFreeHero(E_PEOPLE_TYPE type, Point targetPoint, List<CWorker> picked){
            var list = _workers
                .FindAll(worker => worker.IsFree() && !picked.Contains(worker) && CommonIncludes.IsPeopleTypesEqual(type, worker.WorkerType));
            if (list.Count < 2) return list.ElementAtOrDefault(0);
            
            CWaypoints.Instance.MarkAllReachablePointFrom(targetPoint);
            
            CWorker result = null;
            var minWeight = int.MaxValue;
            foreach (var worker in list) {
                var weight = worker.CurrentRoadPoint?.Weight ?? worker.HomePoint.Weight;
                if (weight < 0 || weight >= minWeight) continue;
                minWeight = weight;
                result = worker;
            }
            return result;
        }

        public void CreateInitialWorkers()
        {
            var workersCount = _levelController.GetLevelConfig().InitialWorkersCount;
            // Takes count points sorted by hop distance; with fewer reachable points than workers,
            // the points are taken again from the first.
            var points = _waypoints.GetClosestFreePointsTo(DoorPoint, workersCount);
            // The count runs down, so positions are taken from the last index back; for example, 5
            // workers over 3 points use indices 1, 0, 2, 1, 0.
            while (workersCount > 0) {
                workersCount--;
                var newWorker = Instantiate(WorkerPrefab);
                newWorker.SetCurrentPosition(points[workersCount % points.Count].Position);
            }
        }

        public List<CEnemy> GetEnemies() {
            return _activeEnemies.ToList();
        }

    }

    /// <summary>
    /// One pending job, for either an object or an enemy; Type tells which field is set and the
    /// other stays null. RequiredWorkerTypes holds one entry per worker needed, and a type may
    /// repeat.
    /// </summary>
    public class WorkerTarget
    {
        public Interactable.InteractableObject TargetObject;
        public CEnemy TargetEnemy;
        public List<E_PEOPLE_TYPE> RequiredWorkerTypes;
        public TargetType Type;

        public WorkerTarget(Interactable.InteractableObject targetObject, List<E_PEOPLE_TYPE> workerTypes)
        {
            TargetObject = targetObject;
            RequiredWorkerTypes = workerTypes;
            Type = TargetType.OBJECT;
        }

        public WorkerTarget(CEnemy enemy, List<E_PEOPLE_TYPE> workerTypes)
        {
            TargetEnemy = enemy;
            RequiredWorkerTypes = workerTypes;
            Type = TargetType.ENEMY;
        }

        public enum TargetType{
            OBJECT,
            ENEMY
        }
    }
}
