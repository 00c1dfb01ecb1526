/*
 * An enemy that chooses a building to raid. All mummies share a static claim table, so no two of
 * them pick the same building. SetBuildingTarget claims the nearest building that is enabled, not
 * captured, unclaimed and reachable without danger. ReleaseBuildingTarget and OnDestroy give the
 * claim back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    public class Mummy : CEnemy
    {
        /// <summary>
        /// Static and shared by every Mummy instance. Each entry stays until it is released or its
        /// owner is destroyed.
        /// </summary>
        private static readonly Dictionary<YankeeBuilding, CEnemy> BuildingTargetToEnemyDict =
            new Dictionary<YankeeBuilding, CEnemy>();

        public string IntercatableObjectName = "mummy_interface";

        public override void GoToMainState()
        {
            StateMachine.SetState(new MummyBehaviorState(this));
        }
        
        public YankeeBuilding SetBuildingTarget()
        {
            var waypoints = CWaypoints.Instance;
            YankeeBuilding target = null;
            // Buildings are ordered by the number of path points from the mummy's road point to
            // the building's drop point. A building 3 points away is tried before one 7 away;
            // OrderBy is stable, so ties keep the order in which they were found.
            var buildings = FindObjectsOfType<YankeeBuilding>()
                .ToList()
                .OrderBy(building => waypoints.GetPath(CurrentRoadPoint, building.ResourcesDropPoint.Point).Count)
                .ToList();
                
            foreach (var building in buildings)
            {
                // Buildings claimed by any mummy, including this one, are skipped, and so is any
                // building whose road has a dangerous point.
                if (building.enabled && !building.IsCaptured && !BuildingTargetToEnemyDict.ContainsKey(building) && CWaypoints.Instance.GetRoadDangerousPoint(CurrentRoadPoint, building.ResourcesDropPoint.Point, true) == null)
                {
                    target = building;
                    break;
                }
            }

            if (target != null)
            {
                BuildingTargetToEnemyDict[target] = this;
            }

            // Returns null when no building qualifies, and nothing is claimed in that case.
            return target;
        }

        public void ReleaseBuildingTarget(YankeeBuilding target)
        {
            if (target == null)
            {
                return;
            }

            // Only the owner of a claim can release it; a call from another mummy leaves the entry
            // alone.
            if (BuildingTargetToEnemyDict.ContainsKey(target) && BuildingTargetToEnemyDict[target] == this)
            {
                BuildingTargetToEnemyDict.Remove(target);
            }
        }

        private void OnDestroy()
        {
            if (BuildingTargetToEnemyDict.ContainsValue(this))
            {
                // Removes the first entry whose value is this mummy.
                BuildingTargetToEnemyDict.Remove(BuildingTargetToEnemyDict.FirstOrDefault(pair => pair.Value == this).Key);
            }
        }
    }
}
