/*
 * Keeps workers captured by the goblin base and lets the player free them by interacting with it.
 * Start saves a copy of the current state's price as the normal freeing price and disables
 * interaction. AddCapturedWorker shows the icon, raises OnWorkerCaptured and enables interaction.
 * It also makes freeing cost nothing when the unit controller's worker query returns none.
 * FreeWorkers puts every captured worker into the freed state, restores the saved price, and hides
 * the icon and interaction again.
 */
namespace game
{
	using System.Collections.Generic;
	using Interactable;
	using UnityEngine;
	using UnityEngine.Events;

	public class GoblinBase : MonoBehaviour
	{
		public UnityEngine.GameObject WorkerIcon;

		public UnityEvent OnWorkerCaptured = new UnityEvent();
		
		private IMouseEvents _mouseEvents;
		private InteractableObject _interactableObject;
		private ResourceList _freeWorkersPrice;
		private readonly List<CWorker> _capturedWorkers = new List<CWorker>();
		
		private void Start()
		{
			_mouseEvents = GetComponent<IMouseEvents>();
			_interactableObject = GetComponent<InteractableObject>();
			// Copied so later changes to the state's price list don't alter the saved value.
			_freeWorkersPrice = _interactableObject.StatesApi.CurrentStateData.Price.Resources.Copy();
			_mouseEvents.IsInteractionDisabled = true;
		}

		public void FreeWorkers()
		{
			WorkerIcon.SetActive(false);
			_mouseEvents.IsInteractionDisabled = true;
			_capturedWorkers.ForEach(w => w.StateMachine.SetState(new WorkerFreedFromCaveState(w)));
			_interactableObject.StatesApi.CurrentStateData.Price.Resources = _freeWorkersPrice;
			_capturedWorkers.Clear();
		}

		public void AddCapturedWorker(CWorker worker)
		{
			WorkerIcon.SetActive(true);
			OnWorkerCaptured.Invoke();
			_capturedWorkers.Add(worker);
			_mouseEvents.IsInteractionDisabled = false;

			// When the query returns no workers, the price becomes an empty resource list;
			// FreeWorkers puts the saved price back.
			if (CLevelController.Instance.GetUnitController().GetWorkers(true).Count == 0)
			{
				_interactableObject.StatesApi.CurrentStateData.Price.Resources = new ResourceList();
			}
		}
	}
}
