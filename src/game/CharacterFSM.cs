/*
 * Runs one state at a time for each character. SetState calls the old state's OnStateExit, stops
 * its coroutine, enters the new state, then runs the new state's Tick as a coroutine. BaseState's
 * default Tick yields forever, so a state lasts until SetState replaces it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public abstract class BaseState
    {
        public abstract Type Type { get; }

        public virtual void OnStateEnter()
        {
            
        }

        public virtual void OnStateExit()
        {
        }
        
        public virtual IEnumerator Tick()
        {
            while (true)
            {
                yield return null;
            }
        }

        public virtual void Update()
        {
            
        }
    }
    
    public class CharacterStateMachine : MonoBehaviour
    {
        public BaseState CurrentState { get; private set; }
        private Coroutine _currentStateCoroutine;
        
        public UnityEvent OnStateChanged = new UnityEvent();
        
        public void SetState(BaseState state)
        {
            if (state == null)
            {
                UnityEngine.Debug.LogError(gameObject.name + ": CharacterStateMachine::SetState - null received.");
                return;
            }
            UnityEngine.Debug.Log($"{gameObject.name}: Switching state from {CurrentState?.Type} to {state.Type}. (Frame: {Time.frameCount})");
            // Exit runs before the old coroutine stops and before CurrentState changes, so the old
            // state can still read itself.
            CurrentState?.OnStateExit();
            if (_currentStateCoroutine != null)
            {
                StopCoroutine(_currentStateCoroutine);
                _currentStateCoroutine = null;
            }

            CurrentState = state;
            CurrentState.OnStateEnter();
            // If OnStateEnter calls SetState, CurrentState has already been replaced. This check
            // then skips a second coroutine and a second OnStateChanged for the outdated state.
            if (CurrentState == state)
            {
                _currentStateCoroutine = StartCoroutine(StateTick());
                OnStateChanged.Invoke();
            }
        }

        private IEnumerator StateTick()
        {
            // Waiting one frame means Tick begins on the frame after OnStateEnter.
            yield return null;
            
            // We assume that CurrentState always won't be null, because when state exits then next state's method should be called.
            yield return CurrentState.Tick();
        }
    }
}
