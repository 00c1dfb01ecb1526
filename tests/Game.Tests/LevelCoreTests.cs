/*
 * Checks two level rules: a resource list clamps at zero on removal or negative adds, and waypoint
 * paths detour around a dangerous road point while negative danger weights never make a way
 * cheaper than having no danger.
 */
using System;
using System.IO;
using game;
using UnityEngine;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    [Collection("engine")]
    public class LevelCoreTests : EngineTest
    {
        [Fact]
        public void ResourceListNeverGoesBelowZero()
        {
            var wood = new Sprite();
            // Three wood minus five leaves 0, not -2, and adding -2 to that 0 still leaves 0.
            var stock = Res((wood, 3));
            stock.RemResourceList(Res((wood, 5)));
            Assert.Equal(0, stock[wood]);
            stock.AddResource(wood, -2);
            Assert.Equal(0, stock[wood]);
        }

        [Fact]
        public void WaypointsFindPathAroundDangerousPoint()
        {
            // A longer way from the door to the fork: 0 - 5 - 6 (new, at 2,2) - 2, beside 0 - 1 - 2.
            var l = Build(c =>
            {
                // The added point becomes index 6, so the two edges join it between 5 and 2.
                c.Graph.Points.Add(new Graph.GraphPoint { Point = new Vector3(2, 2) });
                c.Graph.Edges.Add(new Graph.GraphEdge { Start = 5, End = 6 });
                c.Graph.Edges.Add(new Graph.GraphEdge { Start = 6, End = 2 });
            });
            var waypoints = l.Waypoints;
            var points = waypoints.Points;
            // With nothing dangerous yet, the short way 0 - 1 - 2 wins.
            Assert.Equal(new[] { points[0], points[1], points[2] }, waypoints.GetPath(points[0], points[2]));

            // The rock makes point 1 dangerous, so the path switches to 0 - 5 - 6 - 2.
            AddObject(l, "Rock", "stone", new Vector3(2, 0), State("block", 1f, Res(), Res()));

            Assert.True(points[1].IsDangerous);
            Assert.Equal(new[] { points[0], points[5], points[6], points[2] }, waypoints.GetPath(points[0], points[2]));
            Assert.Null(waypoints.GetRoadDangerousPoint(points[0], points[2]));

            // Negative danger on the long way (5 and 6) costs as none: the way through it to the house is found.
            var flowers = AddObject(l, "Flowers", "flowers", new Vector3(0, 2), State("bloom", 1f, Res(), Res()));
            // The flowers' weight goes below zero before they join point 6.
            flowers.DangerWeight = -1;
            points[6].AddObject(flowers);
            Assert.Equal(new[] { points[0], points[5], points[6], points[2], points[4] },
                waypoints.GetPath(points[0], points[4]));
        }
    }
}
