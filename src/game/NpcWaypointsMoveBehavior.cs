/*
 * Moves a character around a list of road points for as long as this state is current. After each
 * arrival, the character stops, pauses for PauseTimer seconds and may play one idle animation.
 * NpcMoveSettings picks the pattern: IDLE hands the character straight to standing idle, PING_PONG
 * walks to one end and back, and CYCLIC returns to the first point after the last. The index and
 * direction live in the state, so a new state instance starts again from the first point, moving
 * forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace game
{
    [Serializable]
    public class StringToFloatDict : RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase<string, float>{ };
    
    [Serializable]
    public class NpcMoveSettings
    {
        public NpcMoveType MoveType;
        public float PauseTimer = 3f;
        public StringToFloatDict PossibleIdleAnim = new StringToFloatDict();
    }
    
    public class NpcWaypointsMoveBehavior : BaseState
    {
        public override System.Type Type => typeof(NpcWaypointsMoveBehavior);

        private readonly CMovingCharacter _character;
        private readonly List<Point> _movePoints;
        private readonly NpcMoveSettings _moveSettings;
        private int _currentMoveIndex;
        private bool _inverseMoveDirection;
        
        public NpcWaypointsMoveBehavior(CMovingCharacter character, List<Point> waypoints, NpcMoveSettings moveSettings)
        {
            _character = character;
            _movePoints = waypoints;
            _moveSettings = moveSettings;
        }
        
        public override IEnumerator Tick()
        {
            if (_moveSettings.MoveType == NpcMoveType.IDLE)
            {
                _character.StateMachine.SetState(new StandIdleState(_character));
            }
            else
            {
                // The loop never ends on its own; it stops only when the state machine replaces
                // this state.
                while (true)
                {
                    yield return _character.MoveToPoint(_movePoints[_currentMoveIndex], true);
                    
                    if (_inverseMoveDirection)
                    {
                        _currentMoveIndex--;
                    }
                    else
                    {
                        _currentMoveIndex++;
                    }
                    
                    if (_moveSettings.MoveType == NpcMoveType.PING_PONG)
                    {
                        // With points 0, 1 and 2, the targets go 0, 1, 2. Then the index reaches
                        // 3, so it drops back to 2 and flips direction, making point 2 the target
                        // twice in a row. After that the targets go 1, then 0, where the direction
                        // flips again, and then 1.
                        if (_currentMoveIndex <= 0)
                        {
                            _inverseMoveDirection = !_inverseMoveDirection;
                            _currentMoveIndex = 0;
                        }
                
                        if (_currentMoveIndex >= _movePoints.Count)
                        {
                            _inverseMoveDirection = !_inverseMoveDirection;
                            _currentMoveIndex--;
                        }
                    } 
                    else if (_moveSettings.MoveType == NpcMoveType.CYCLIC && _currentMoveIndex >= _movePoints.Count)
                    {
                        _currentMoveIndex = 0;
                    }

                    _character.StopMoving();
                    yield return new WaitForSeconds(_moveSettings.PauseTimer);
                    
                    if (_moveSettings.PossibleIdleAnim.Count > 0)
                    {
                        // Entries are tried in the dictionary's enumeration order, and the first
                        // one whose roll succeeds is the only one played. A value of 1 always
                        // plays when reached, so later entries are never tried.
                        foreach (var tuple in _moveSettings.PossibleIdleAnim)
                        {
                            //probability roll
                            if (UnityEngine.Random.Range(0.0f, 1f) <= tuple.Value)
                            {
                                //play animation
                                _character.Animator.Play(tuple.Key);
                                // One frame lets the Animator enter the played state before its
                                // progress is read.
                                yield return null;
                                while (_character.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
                                {
                                    yield return null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        public override void OnStateEnter()
        {
            _character.StopMoving();
        }
    }
}
