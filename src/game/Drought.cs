/*
 * Lengthens a parent Field's cooldown while drought weather lasts. Start finds the Field, records
 * its "cooldown" work time and subscribes to weather changes, then hides this object. Drought
 * weather shows it again and puts its own interactable into the "init" state. Any other weather,
 * while it is shown, restores the cooldown, cancels its interaction and hides it. Activate and
 * Deactivate switch the Field's cooldown between the recorded time and that time plus
 * CooldownIncreaseTime.
 */
namespace game
{
	using Interactable;
	using UnityEngine;

	public class Drought : MonoBehaviour
	{
		public float CooldownIncreaseTime = 10f;

		private InteractableObject _field;
		private InteractableObject _interactableObject;
		private float _initialCooldownTime;

		private bool _firstStart = true;

		private void Start()
		{
			// The search starts at the parent, so an InteractableObject on this object itself is
			// never taken as the field.
			_field = transform.parent.GetComponentInParent<InteractableObject>();

			if (_field == null || !_field.gameObject.CompareTag("Field"))
			{
				Debug.LogError("Drought component failed to find parent Field object.");
				return;
			}

			_interactableObject = GetComponent<InteractableObject>();

			// Recorded once, before any Activate, so Deactivate can restore the unmodified value.
			_initialCooldownTime = _field.StatesApi.GetStateByName("cooldown").WorkTime;
			CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);


			// Hiding comes after the weather listener is added, so the subscription stays alive
			// while hidden and drought weather can show the object again.
			if (_firstStart)
			{
				_firstStart = false;
				gameObject.SetActive(false);
			}
		}

		private void OnWeatherChange(WeatherController.WeatherTypes weatherType)
		{
			if (weatherType == WeatherController.WeatherTypes.DROUGHT)
			{
				gameObject.SetActive(true);
				_interactableObject.StatesApi.SetStateByName("init");
			}
			else
			{
				// Only a visible drought object is torn down, so non-drought changes while it is
				// hidden reset nothing.
				if (gameObject.activeSelf)
				{
					Deactivate();
					_interactableObject.CancelInteraction();
					gameObject.SetActive(false);
				}
			}
		}

		public void Activate()
		{
			// Built from the recorded value, so repeated calls don't stack; e.g. a recorded 30
			// with an increase of 10 always gives 40.
			_field.StatesApi.GetStateByName("cooldown").WorkTime  = _initialCooldownTime + CooldownIncreaseTime;
		}

		public void Deactivate()
		{
			_field.StatesApi.GetStateByName("cooldown").WorkTime = _initialCooldownTime;
		}
	}
}
