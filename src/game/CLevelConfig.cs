/*
 * Holds per-level settings placed in the scene: medal time limits, building ground look, day and
 * weather setup, upgrade caps, starting workers and resources, music, dialog sprites and start/end
 * events. Awake publishes the component as a static Instance for other code to read. In the
 * editor, OnValidate pushes the ground type to every BuildingGround and derives the silver and
 * bronze times from the gold time. LevelTimings reads the player's difficulty from GameController,
 * so that profile must exist when it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace game
{
    [System.Serializable]
    public class UpgradesTypeDictionary : SerializableDictionaryBase<E_UPGRADE_TYPE, int>
    {
        
    }

    /// <summary>
    /// Time thresholds per medal. Only goldTime is kept as entered, because OnValidate overwrites
    /// the other two.
    /// </summary>
    [Serializable]
    public class LevelTimingData
    {
        public float goldTime = 200;
        public float silverTime = 80;
        public float bronzeTime = 50;
    }
    
    public class CLevelConfig : MonoBehaviour
    {
        public static CLevelConfig Instance { get; private set; }

        [Header("Timing")] 
        public LevelTimingData timing;
        
        public float[] LevelTimings
        {
            get
            {
                // Easy difficulty allows 10% more time. The order is bronze, silver, gold:
                // goldTime 200 after validation gives 290, 230, 200, or 319, 253, 220 on Easy.
                float timeMod = GameController.Instance.Profile.Difficulty == Difficulty.Easy ? 1.1f : 1f;
                return new[]
                {
                    timing.bronzeTime * timeMod,
                    timing.silverTime * timeMod,
                    timing.goldTime * timeMod
                };
            }
        }
        
        [Header("Building Ground Type")]
        public BuildingGround.GroundTypes GroundType;
        
        [Header("Day/Weather")]
        public float DayTime;
        public float WeatherTime;
        public bool NightOnStart = false;
        public WeatherController.WeatherTypes Weather;
        public UnityEvent OnDayWeather = new UnityEvent();
        public UnityEvent OnWeather = new UnityEvent();
        
        /// <summary>
        /// Default cap of 3 for each upgrade type. Types absent from the dictionary read as 0
        /// through GetUpgradeCountByType.
        /// </summary>
        [Header("Upgrade")] 
        public UpgradesTypeDictionary UpgradesLimits = new UpgradesTypeDictionary
        {
            { E_UPGRADE_TYPE.E_FOOD_UPGRADE, 3 },
            { E_UPGRADE_TYPE.E_WOOD_UPGRADE, 3 },
            { E_UPGRADE_TYPE.E_GOLD_UPGRADE, 3 },
            { E_UPGRADE_TYPE.E_MANA_UPGRADE, 3 },
            { E_UPGRADE_TYPE.E_WORKER_UPGRADE, 3 },
            { E_UPGRADE_TYPE.E_TOWER_UPGRADE, 3 },
            { E_UPGRADE_TYPE.E_BARRACK_UPGRADE, 3 },
        };
        
        [Header("Initial Workers")] 
        public int InitialWorkersCount = 1;
        [Header("Resource")]
        public ResourceList start_resorce;
        
        [Header("MUSIC")]
        public string MusicClipName = "random";
        
        [Header("Dialog")]
        public Sprite[] StartDialogSprites;
        public Sprite[] EndDialogSprites;
        public bool dialog_left_first = true;
        
        [Header("Start Level")]
        public PlayableDirector CutsceneDirector;
        public UnityEvent StartLevelEvent;
        
        [Header("End Level")]
        public UnityEvent EndLevelEvent;
        
        public float LevelStartAnimationTimeout;
        public float LevelEndAnimationTimeout;

        private void Awake()
        {
            // Each Awake overwrites Instance, so the last config to wake is the one used.
            Instance = this;
        }
        
        /// <summary>
        /// Rebuilt from the child hierarchy on every access, so each read allocates a new list.
        /// </summary>
        public List<CObjective> Objectives => GetComponentsInChildren<CObjective>().ToList();

        
        private void OnValidate()
        {
            foreach (var buildingGround in FindObjectsOfType<BuildingGround>())
            {
                buildingGround.SetGroundSprite(GroundType);
            }

            // Silver is gold plus 30 and bronze is silver plus 60, e.g. gold 200 gives silver 230
            // and bronze 290.
            timing.silverTime = timing.goldTime + 30f;
            timing.bronzeTime = timing.silverTime + 60f;
        }

        public int GetUpgradeCountByType(E_UPGRADE_TYPE type)
        {
            if (!UpgradesLimits.ContainsKey(type)) return 0;
            return UpgradesLimits[type];
        }
        
        public void SetUpgradeCountByType(E_UPGRADE_TYPE type, int value)
        {
            // The indexer adds a missing key or overwrites an existing one.
            UpgradesLimits[type] = value;
        }

    }
}
