/*
 * Walks a shroom once along its patrol waypoints, in order and without wrapping around. It then
 * stops and activates the PoisonCloudSpell child found on entry. Exit stops the shroom and
 * deactivates the cloud.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class ShroomBehaviorState : BaseState
    {
        private Shroom _shroom;
        private List<Point> _path;
        private int _currentPathIndex;
        private PoisonCloudSpell _poisonCloud;
        
        public override Type Type => typeof(ShroomBehaviorState);

        public ShroomBehaviorState(Shroom shroom)
        {
            _shroom = shroom;
            // Holds the shroom's own list, read at construction.
            _path = _shroom.PatrolWaypoints;
        }

        public override IEnumerator Tick()
        {
            _currentPathIndex = 0;

            // With an empty path the cloud is released immediately.
            while (_currentPathIndex < _path.Count)
            {
                yield return _shroom.MoveToPoint(_path[_currentPathIndex], false);
                _currentPathIndex++;
            }
            
            _shroom.StopMoving();
            _poisonCloud.gameObject.SetActive(true);
        }

        public override void OnStateEnter()
        {
            // Passing true finds the cloud even while its object is inactive, which it must be
            // before the end of the walk turns it on.
            _poisonCloud = _shroom.GetComponentInChildren<PoisonCloudSpell>(true);
        }

        public override void OnStateExit()
        {
            _shroom.StopMoving();
            _poisonCloud.gameObject.SetActive(false);
        }
    }
}
