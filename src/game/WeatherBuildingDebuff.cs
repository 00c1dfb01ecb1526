/*
 * Shows a weather obstacle on a building while the matching weather is active. Start records the
 * building's base cycle length and subscribes to weather changes. On the first run it also hides
 * the renderers and deactivates the object. When the configured weather arrives, the object
 * reappears in its init state. Activate and Deactivate are public; they either multiply the cycle
 * length and turn the progress bar red, or, for BREAK, capture and free the building.
 */
using Interactable;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Debuff component for predefined weather cycletime on building.
    /// </summary>
    public class WeatherBuildingDebuff : MonoBehaviour
    {
        public float WorkTimeMultiplier = 2;
        public YankeeBuilding TargetBuilding;
        [SerializeField]
        private WeatherController.WeatherTypes _weatherType;

        private InteractableObject _interactableObject;
        private float _buildingInitialCycleLength;

        private bool _firstStart = true;

        private void Start()
        {
            if (TargetBuilding == null)
            {
                Debug.LogError("WeatherBuildingDebuff component TargetBuilding is null.");
                return;
            }

            // Recorded before any debuff, so Deactivate restores the true base. Repeated Activate
            // calls multiply from this base rather than compounding.
            _buildingInitialCycleLength = TargetBuilding.WorkCycleLength;
            _interactableObject = GetComponent<InteractableObject>();
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener(OnWeatherChange);

            if (_firstStart)
            {
                _firstStart = false;
                _interactableObject.MainImage.DisableRenderers(false);
                gameObject.SetActive(false);
            }
        }

        private void OnWeatherChange(WeatherController.WeatherTypes weatherType)
        {
            // Any other weather change hides a visible obstacle and restores the building. The
            // exception is a BREAK obstacle, which this handler never hides.
            if (!gameObject.activeSelf && TargetBuilding.enabled && weatherType == _weatherType)
            {
                gameObject.SetActive(true);
                _interactableObject.StatesApi.SetStateByName("init");
            }
            else if (gameObject.activeSelf && _weatherType != WeatherController.WeatherTypes.BREAK)
            {
                Deactivate();
                _interactableObject.CancelInteraction();
                gameObject.SetActive(false);
            }
        }

        public void Activate()
        {
            if (_weatherType != WeatherController.WeatherTypes.BREAK)
            {
                TargetBuilding.WorkCycleLength = _buildingInitialCycleLength*WorkTimeMultiplier;
                TargetBuilding.GetComponentInChildren<CProgressBar>(true).SetBarColor(Color.red);
            }
            else
            {
                TargetBuilding.CaptureBuilding();
            }


        }

        public void Deactivate()
        {
            if (_weatherType != WeatherController.WeatherTypes.BREAK)
            {
                TargetBuilding.WorkCycleLength = _buildingInitialCycleLength;
                TargetBuilding.GetComponentInChildren<CProgressBar>(true).SetDefaultBarColor();
            }
            else
            {
                TargetBuilding.FreeBuilding();
            }

        }


    }
}
