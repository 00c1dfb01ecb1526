/*
 * Holds the walkable waypoint graph as a scene singleton and answers path and reachability
 * questions on it. Awake copies the points of the Graph component into world space and links every
 * edge both ways. Two searches share each Point's Weight and SearchParent fields as scratch space.
 * MarkAllReachablePointFrom writes hop counts, while ReadWay, run by GetPath, writes
 * danger-weighted costs and parent links. Each search overwrites the other's weights, so they must
 * be read right after the search that wrote them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game{

    public class CWaypoints : MonoBehaviour{
        public List<Point> Points = new List<Point>();
        private bool _isRoadDangerShown;

        public static CWaypoints Instance { get; private set; }

        private Graph _graph;

        private class PointComparer : IComparer<Point>{
            public int Compare(Point x, Point y) {
                return x.Weight - y.Weight;
            }
        }

        public List<Point> GetClosestFreePointsTo(Point point, int count) {
            MarkAllReachablePointFrom(point);
            // Excludes the start point (0) and unreachable points (-1); fewer than count when fewer
            // are reachable.
            var list = Points.FindAll(p => p.Weight>0);
            list.Sort(new PointComparer());
            return list.GetRange(0, Mathf.Min(count, list.Count));
        }

        public List<Point> GetPath(Vector3 startOffset, Point to){
            var from = GetNearPoint(startOffset);
            return GetPath(from, to);
        }

        public List<Point> GetPath(Vector3 startOffset, Vector3 endOffset){
            var from = GetNearPoint(startOffset);
            var to = GetNearPoint(endOffset);
            return GetPath(from, to);
        }

        /// <summary>
        /// ReadWay starts at `to`, so SearchParent links lead from `from` back to it and the path
        /// needs no reversal. Parent links are not cleared between searches, so the walk gives an
        /// empty list on a missing link or once it passes Points.Count entries. When from equals
        /// to, the result is just that point.
        /// </summary>
        public List<Point> GetPath(Point from, Point to){
            var path = new List<Point>();
            ReadWay(to, from);
            Point current = from;
            for (; current != to; current = current.SearchParent){
                if (!(current != null && path.Count <= Points.Count))
                    return new List<Point>();
                path.Add(current);
            }
            path.Add(to);
            return path;
        }

        /// <summary>
        /// Draws candidates without replacement, so each point is tried at most once. Returns null
        /// when none qualifies or the current point is the only one.
        /// </summary>
        public Point GetRandomFreePoint(Point current, bool isEnemy = false){
            var candidates = new List<Point>(Points);
            candidates.Remove(current);
            while (candidates.Count > 0){
                var candidate = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                // Endpoints are ignored by the road check, so the candidate itself is tested separately.
                if (!candidate.IsDangerous && GetRoadDangerousPoint(current, candidate, isEnemy) == null) return candidate;
                candidates.Remove(candidate);
            }
            return null;
        }

        public Point GetRoadDangerousPoint(Point from, Point to, bool isEnemy = false) {
            var list = GetPath(from, to);
            var index = GetRoadDangerousPointIndex(list, isEnemy);
            return index >= 0 ? list[index] : null;
        }

        /// <summary>
        /// Distance is measured in x and y only, since a point's z comes from the depth rule. On
        /// equal distance the earlier point is kept.
        /// </summary>
        public Point GetNearPoint(Vector3 vec){
            if (Points.Count == 0)
                return null;
            Point target = null;
            float distance = float.MaxValue;
            foreach (var point in Points){
                float sqrMagnitude = ((Vector2)(point.Position - vec)).SqrMagnitude();
                if (distance > sqrMagnitude){
                    target = point;
                    distance = sqrMagnitude;
                }
            }
            return target;
        }

        /// <summary>
        /// Breadth-first hop count from the start. Dangerous points get a count but are not
        /// expanded, so anything reachable only through them ends as -1. For example, in a line
        /// A-B-C with B dangerous, marking from A gives B 1 and C -1. The start is expanded even
        /// when dangerous.
        /// </summary>
        public void MarkAllReachablePointFrom(Point startPoint) {
            if (startPoint == null) return;
            var queue = new List<Point>(Points.Count);
            Points.ForEach(point => point.Weight = int.MaxValue);
            startPoint.Weight = 0;
            foreach (var neighbour in startPoint.Neighbours)
            {
                neighbour.Weight = 1;
                queue.Add(neighbour);
            }
            while(queue.Count > 0)
            {
                var currentPoint = queue[0];
                queue.RemoveAt(0);
                if (currentPoint.IsDangerous) continue;
                foreach (var neighbour in currentPoint.Neighbours.Where(point => point.Weight > currentPoint.Weight + 1))
                {
                    neighbour.Weight = currentPoint.Weight + 1;
                    queue.Add(neighbour);
                }
            }
            // Unreached points turn from int.MaxValue to -1, which callers treat as unreachable.
            Points.ForEach(point => point.Weight = point.Weight == int.MaxValue ? - 1 : point.Weight);
        }

        private void Awake() {
            // A second instance logs and leaves the first in place without building its own
            // points.
            if (Instance != null)
            {
                Debug.LogError("Cwaypoints Instance was already created!");
                return;
            }
            Instance = this;
            _graph = GetComponent<Graph>();
            // Without a Graph, the instance stays registered with an empty point list.
            if (!_graph)
            {
                Debug.LogError("Cwaypoints missing Graph Component!");
                return;
            }
            InitWaypointsList();
        }

        private void InitWaypointsList() {
            Points.Clear();
            for (var index = 0; index < _graph.Points.Count; index++) {
                // Each point's number equals its index in Points, which CalcNeighbours relies on
                // to resolve edge indices.
                var point = new Point(_graph.transform.TransformPoint(_graph.Points[index].Point), index,
                    _graph.Points[index].Property);
                Points.Add(point);
            }
            CalcNeighbours();
        }

        private void CalcNeighbours() {
            for (var i = 0; i < _graph.Edges.Count; i++) {
                var start = _graph.Edges[i].Start;
                var end = _graph.Edges[i].End;
                // Edges are added in both directions, so a repeated edge gives repeated
                // neighbours.
                Points[start].Neighbours.Add(Points[end]);
                Points[end].Neighbours.Add(Points[start]);
            }
        }

        private int GetRoadDangerousPointIndex(List<Point> road, bool isEnemy) {
            // The first and last points of the road never count, and for enemies a point whose
            // Property is "portal_point" blocks like danger. An empty road gives -1.
            return road.FindIndex(point => 
                point != road[0] && point != road[road.Count-1] &&
                (point.IsDangerous || (isEnemy && point.Property=="portal_point")));
        }

        private Point AddLeaf(Point a, Vector3 newPointPlace){
            var point = new Point(newPointPlace, Points.Count, "");
            Points.Add(point);
            point.Neighbours.Add(a);
            a.Neighbours.Add(point);
            return point;
        }

        /// <summary>
        /// Weighted search from `from` where each step costs 1 plus 1000 per unit of danger, e.g.
        /// danger 2 costs 2001, so danger is avoided unless there is no other way; a negative danger
        /// costs as none. It stops as soon as `to` is relaxed, which can be before its best cost is
        /// final.
        /// </summary>
        private void ReadWay(Point from, Point to) {
            var list = new List<Point>();
            foreach (var point in Points) point.Weight = int.MaxValue;
            from.Weight = 0;
            list.Add(from);
            while (list.Count>0){
                // AddToList keeps the list sorted by weight, so the head has the lowest cost so
                // far.
                var node = list[0];
                list.RemoveAt(0);
                foreach (var n in node.Neighbours){
                    var stepCost = Mathf.Max(n.Danger, 0)*1000 + 1;
                    if (n.Weight > node.Weight + stepCost){
                        n.Weight = node.Weight + stepCost;
                        n.SearchParent = node;
                        AddToList(list, n);
                    }
                    // Checked for every neighbour, relaxed or not, so seeing `to` from any
                    // expanded node ends the search.
                    if (n == to) return;
                }
            }
        }

        private void AddToList(List<Point> list, Point item){
            // A point relaxed again is removed first so it is never queued twice, then inserted at
            // its sorted place; on an equal weight it goes before the match found.
            list.Remove(item);
            var index = list.BinarySearch(item, new PointComparer());
            if (index < 0) 
                list.Insert(~index, item);
            else
                list.Insert(index, item);
        }

        /// <summary>
        /// Sets a flag for one second; a call made during that second ends at once.
        /// </summary>
        private IEnumerator ShowRoadDanger(List<Point> road) {
            if (_isRoadDangerShown)
                yield break;
            _isRoadDangerShown = true;
            yield return new WaitForSeconds(1f);
            _isRoadDangerShown = false;
        }
    }

    public class Point
    {
        public List<Point> Neighbours;
        public Vector3 Position;
        public int PointNumber;
        /// <summary>
        /// Scratch value written by the searches in CWaypoints: a hop count, -1 for unreachable, or
        /// a path cost.
        /// </summary>
        public int Weight;
        public Point SearchParent;
        public string Property;

        public Point(Vector3 pos, int number, string prop) {
            // The given z is replaced with y * PlaneAngle, the depth rule every point shares.
            pos.z = pos.y * CommonIncludes.PlaneAngle;
            Position = pos;
            PointNumber = number;
            Weight = 0;
            SearchParent = null;
            Neighbours = new List<Point>();
            Property = prop;
            Objects = new HashSet<Interactable.InteractableObject>();
        }

        public override string ToString() {
            return PointNumber.ToString();
        }

        public HashSet<Interactable.InteractableObject> Objects { get; private set; }
        /// <summary>
        /// IsDangerous needs one positive DangerWeight, while Danger sums them all, so weights 3
        /// and -3 make a point dangerous with Danger 0.
        /// </summary>
        public bool IsDangerous => Objects.ToList()
            .Find(interactable => interactable.DangerWeight > 0)!= null;
        public int Danger => Objects.Sum(interactable => interactable.DangerWeight);

        public Point AddObject(Interactable.InteractableObject obj) {
            Objects.Add(obj);
            return this;
        }

        public Point RemoveObject(Interactable.InteractableObject obj) {
            Objects.Remove(obj);
            return this;
        }


        public void ShowStep(Vector2 to, int i)
        {
        }
    }
}
