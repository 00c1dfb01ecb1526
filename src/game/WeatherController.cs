/*
 * Drives a level's day and weather cycle. If the level config names a weather, a coroutine started
 * when the level begins alternates between day and that weather, filling a timebar over each
 * phase. Otherwise the weather is set to DAY once and the bar is shown full. Each change fires the
 * old weather's OnDisable, then the new one's OnEnable, then OnWeatherChange, then a level-config
 * event chosen by whether the new weather is DAY.
 */
using Interactable;
using RotaryHeart.Lib.SerializableDictionary;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    public class WeatherChangeEvent : UnityEvent<WeatherController.WeatherTypes> { }

    [Serializable]
    public class WeatherData
    {
        public UnityEvent OnEnable = new UnityEvent();
        public UnityEvent OnDisable = new UnityEvent();
    }

    [Serializable]
    public class WeathersDictionary : SerializableDictionaryBase<WeatherController.WeatherTypes, WeatherData> { }

    public class WeatherController : MonoBehaviour
    {
        public enum WeatherTypes
        {
            NONE = 0,
            DAY = 1,
            NIGHT = 2,
            DUST = 3,
            DROUGHT = 4,
            SNOW = 5,
            BREAK = 6
        }

        public static WeatherController Instance;
        public WeatherTypes ActiveWeather { get; private set; }

        public Image WeatherTimebar;
        public WeathersDictionary WeatherData;

        public WeatherChangeEvent OnWeatherChange = new WeatherChangeEvent();

        private CLevelConfig _levelConfig;
        private Coroutine _weatherCoroutine;

        /// <summary>
        /// Public int overload, cast straight to the enum; for example, 3 becomes DUST.
        /// </summary>
        public void SetWeather(int weatherType)
        {
            SetWeather((WeatherTypes)weatherType);
        }

        private void SetWeather(WeatherTypes weather)
        {
            // Repeating the active weather fires nothing. ActiveWeather starts as NONE, so the
            // first call goes through unless it asks for NONE.
            if (weather == ActiveWeather)
            {
                return;
            }

            if (WeatherData.ContainsKey(ActiveWeather))
            {
                WeatherData[ActiveWeather].OnDisable.Invoke();
            }

            ActiveWeather = weather;

            if (WeatherData.ContainsKey(ActiveWeather))
            {
                WeatherData[ActiveWeather].OnEnable.Invoke();
            }

            OnWeatherChange.Invoke(ActiveWeather);

            if (ActiveWeather == WeatherTypes.DAY)
            {
                _levelConfig.OnDayWeather.Invoke();
            }
            else
            {
                _levelConfig.OnWeather.Invoke();
            }
        }

        private void Awake()
        {
            // The level config is read here, so CLevelController.Instance must exist before this
            // Awake runs. Start and SetWeather both rely on it.
            Instance = this;
            _levelConfig = CLevelController.Instance.GetLevelConfig();
        }

        private void Start()
        {
            if (_levelConfig.Weather != WeatherTypes.NONE)
            {
                WeatherTimebar.fillAmount = 0;
                CLevelController.Instance.OnLevelStarted.AddListener(() => {
                    _weatherCoroutine = StartCoroutine(WeatherCoroutine());
                });
            }
            else
            {
                SetWeather(WeatherTypes.DAY);
                WeatherTimebar.fillAmount = 1f;
            }

        }

        private IEnumerator WeatherCoroutine()
        {
            while (true)
            {
                // NightOnStart swaps the phase order: the configured weather plays first for
                // DayTime seconds, then DAY for WeatherTime seconds.
                SetWeather(_levelConfig.NightOnStart ? _levelConfig.Weather : WeatherTypes.DAY);
                var timePassed = 0f;
                WeatherTimebar.fillAmount = 0;
                while (timePassed < _levelConfig.DayTime)
                {
                    timePassed += Time.deltaTime;
                    // The fill goes from 0 to 1 over a phase; for example, 15 s into a 60 s phase
                    // gives 0.25. A DayTime of zero or less skips this loop.
                    WeatherTimebar.fillAmount = timePassed / _levelConfig.DayTime;
                    yield return null;
                }
                SetWeather(_levelConfig.NightOnStart ? WeatherTypes.DAY : _levelConfig.Weather);
                timePassed = 0;
                WeatherTimebar.fillAmount = 0;
                while (timePassed < _levelConfig.WeatherTime)
                {
                    timePassed += Time.deltaTime;
                    WeatherTimebar.fillAmount = timePassed / _levelConfig.WeatherTime;
                    yield return null;
                }
            }
        }
    }
}
