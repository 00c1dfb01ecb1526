/*
 * Fires when the level's weather changes to the configured type.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class WeatherEventTrigger : GameEventTrigger
    {
        public WeatherController.WeatherTypes WeatherType;

        public override void Init()
        {
            // The listener is an anonymous lambda, so it cannot be removed later.
            CLevelController.Instance.WeatherController.OnWeatherChange.AddListener((WeatherController.WeatherTypes weatherType) =>
            {
                if(weatherType == WeatherType)
                {
                    Trigger();
                }
            });
        }
    }
}
