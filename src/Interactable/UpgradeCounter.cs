/*
 * Shows upgrade level pips, one per child of this object. Setting DisplayLevel to n activates
 * exactly the children with a sibling index below n. Each new state sets the level to its 0-based
 * index, and finishing all states adds one more.
 */
using Interactable;
using UnityEngine;

namespace Interactable
{
    public class UpgradeCounter : MonoBehaviour
    {
        private InteractableObject _interactableObject;
        private int _displayLevel;

        private int DisplayLevel
        {
            get => _displayLevel;
            set
            {
                _displayLevel = value;

                foreach (UnityEngine.Transform item in transform)
                {
                    // With DisplayLevel 2, children 0 and 1 are active and the rest are inactive.
                    item.gameObject.SetActive(_displayLevel - 1 >= item.GetSiblingIndex());
                }
            }
        }

        void Start()
        {
            _interactableObject = GetComponentInParent<InteractableObject>();

            _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnStateChange);
            _interactableObject.StatesApi.OnAllStatesFinished.AddListener(() => { DisplayLevel++; });

            foreach (UnityEngine.Transform item in transform)
            {
                item.gameObject.SetActive(false);
            }
        }

        private void OnStateChange(StateInfo stateInfo)
        {
            DisplayLevel = stateInfo.StateIndex;
        }
    }
}
