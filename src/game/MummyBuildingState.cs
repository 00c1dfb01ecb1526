/*
 * Keeps a mummy inside a building it has captured. On entry the mummy is hidden and cannot be
 * interacted with, the building is captured, and a child interactable named by
 * IntercatableObjectName under the building's parent is shown, reset and started in its manual
 * time state. When all of that interactable's states finish, the mummy dies. Exit undoes each
 * entry step.
 */
using System;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class MummyBuildingState : BaseState
    {
        private readonly Mummy _mummy;
        private YankeeBuilding _targetBuilding;
        private InteractableObject _buildingCapturedInterface;
        
        public override Type Type => typeof(MummyBuildingState);

        public MummyBuildingState(Mummy mummy, YankeeBuilding building)
        {
            _mummy = mummy;
            _targetBuilding = building;
        }

        public override void OnStateEnter()
        {
            _mummy.IsVisible = false;
            _mummy.MouseEvents.IsInteractionDisabled = true;
            _mummy.CancelInteraction();
            _targetBuilding.CaptureBuilding();
            
            _buildingCapturedInterface = _targetBuilding.transform.parent.Find(_mummy.IntercatableObjectName).GetComponent<InteractableObject>();
            _buildingCapturedInterface.gameObject.SetActive(true);
            _buildingCapturedInterface.ResetMe();
            // Registered here and removed on exit, so a later use of the same interactable cannot
            // call back into this ended state.
            _buildingCapturedInterface.StatesApi.OnAllStatesFinished.AddListener(OnAllStatesFinished);
            _buildingCapturedInterface.ActivateManualTimeState();
        }

        public override void OnStateExit()
        {
            _buildingCapturedInterface.StatesApi.OnAllStatesFinished.RemoveListener(OnAllStatesFinished);
            _mummy.IsVisible = true;
            _targetBuilding.FreeBuilding();
            _buildingCapturedInterface.gameObject.SetActive(false);
            _mummy.MouseEvents.IsInteractionDisabled = false;
        }

        private void OnAllStatesFinished()
        {
            // Death ends this state; the interactable is hidden here as well as in OnStateExit.
            _mummy.StateMachine.SetState(new EnemyDieState(_mummy));
            _buildingCapturedInterface.gameObject.SetActive(false);
        }
    }
}
