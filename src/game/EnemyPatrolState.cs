using System;
using System.Collections;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Loops through the enemy's patrol waypoints; the index reached is stored on the enemy at exit
    /// so patrol can resume there.
    /// </summary>
    public class EnemyPatrolState : BaseState
    {
        private CEnemy _enemy;
        private int _patrolIndex;

        private CWaypoints _waypoints;

        public override Type Type => typeof(EnemyPatrolState);

        public EnemyPatrolState(CEnemy enemy, int patrolIndex = 0)
        {
            _enemy = enemy;
            _waypoints = CWaypoints.Instance;
            _patrolIndex = patrolIndex;
        }

        public override IEnumerator Tick()
        {
            while (true)
            {
                // if index is rolled over start again from the first waypoint
                if (_patrolIndex >= _enemy.PatrolWaypoints.Count)
                {
                    _patrolIndex = 0;
                }

                // Spirits ignore dangerous points on the road.
                if (_enemy.Config.Type != EnemyType.SPIRIT)
                {
                    // search for dangerous point
                    var dangerousPoint = _waypoints.GetRoadDangerousPoint(_enemy.CurrentRoadPoint, _enemy.PatrolWaypoints[_patrolIndex], true);
                
                    // if dangerous point is found, then return to start index
                    if (dangerousPoint != null)
                    {
                        _patrolIndex = 0;
                        // Waits a frame, so a road blocked towards waypoint 0 as well is checked
                        // again next frame.
                        yield return null;
                        continue;
                    }
                }

                // An empty PatrolWaypoints list makes this index out of range.
                yield return _enemy.MoveToPoint(_enemy.PatrolWaypoints[_patrolIndex], false);
                _patrolIndex++;
            }
        }

        public override void OnStateExit()
        {
            _enemy.PatrolIndex = _patrolIndex;
            _enemy.StopMoving();
        }
    }
}
