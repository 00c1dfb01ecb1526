using System;
using System.Collections.Generic;
using System.IO;
using game;
using Interactable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("engine")]
    public class LevelCoreTests : IDisposable
    {
        public LevelCoreTests()
        {
            Host.Reset();
            Host.DataPath = Path.Combine(Path.GetTempPath(), "LevelCoreTests_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Host.Reset();
            if (Directory.Exists(Host.DataPath))
                Directory.Delete(Host.DataPath, true);
        }

        // Road points 0-1-2 in a line, and a longer way round 0-3-4-2.
        private static CWaypoints MakeWaypoints()
        {
            var go = new GameObject("waypoints");
            var graph = go.AddComponent<Graph>();
            foreach (var p in new[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(0, 2), new Vector3(2, 2) })
                graph.Points.Add(new Graph.GraphPoint { Point = p });
            foreach (var (a, b) in new[] { (0, 1), (1, 2), (0, 3), (3, 4), (4, 2) })
                graph.Edges.Add(new Graph.GraphEdge { Start = a, End = b });
            return go.AddComponent<CWaypoints>();
        }

        // A level object with one state; with its default danger weight it makes its road point dangerous.
        private static InteractableObject MakeObjectAt(Vector3 position)
        {
            var go = new GameObject("rock");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            go.AddComponent<MouseEvents>();
            go.AddComponent<StateController>().States.Add(new StateData
            {
                StateName = "block", Price = new StatePrice(), Income = new StateIncome(),
                RequiredWorkers = new List<RequiredWorker>()
            });
            var obj = go.AddComponent<InteractableObject>();
            go.SetActive(true);
            return obj;
        }

        [Fact]
        public void ResourceListNeverGoesBelowZero()
        {
            var wood = new Sprite();
            var stock = new ResourceList();
            stock.AddResource(wood, 3);
            var price = new ResourceList();
            price.AddResource(wood, 5);

            stock.RemResourceList(price);
            Assert.Equal(0, stock[wood]);
            stock.AddResource(wood, -2);
            Assert.Equal(0, stock[wood]);
        }

        [Fact]
        public void WaypointsFindPathAroundDangerousPoint()
        {
            var waypoints = MakeWaypoints();
            var points = waypoints.Points;
            Assert.Equal(new[] { points[0], points[1], points[2] }, waypoints.GetPath(points[0], points[2]));

            MakeObjectAt(new Vector3(1, 0));

            Assert.True(points[1].IsDangerous);
            Assert.Equal(new[] { points[0], points[3], points[4], points[2] }, waypoints.GetPath(points[0], points[2]));
            Assert.Null(waypoints.GetRoadDangerousPoint(points[0], points[2]));
        }
    }
}
