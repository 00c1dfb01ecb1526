/*
 * Level marker on the map. Init reads the level's saved stats from the player profile, picks the
 * button sprite by medal and wires the click to MapSceneController.PlayLevel. Enable and Disable
 * show or hide the marker together with each button in DependantLevels. Pointer enter and exit ask
 * the shared controller to show or hide the level bubble.
 */
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    [System.Serializable]
    public class LvlMedalToBtnSprite : SerializableDictionaryBase<int, Sprite>
    {
    }

    public class MapButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public int LevelNumber;
        public string CartoonName;
        public string AfterLevelCartoonName;
        public bool IsStandardEdition = true;
        public bool HasPuzzlePart;

        /// <summary>
        /// Enable and Disable recurse through this list, so a chain of dependants must not lead
        /// back to this button, or the recursion never ends.
        /// </summary>
        public List<MapButton> DependantLevels = new List<MapButton>();
        public LvlMedalToBtnSprite MedalToSprite = new LvlMedalToBtnSprite();
        public MINIGAME_TYPE MiniGameType;
        public Sprite SelectionSprite;

        /// <summary>
        /// Static, so the first Init fills it and every button shares it afterwards.
        /// </summary>
        private static MapSceneController _mapScript;
        private IPlayerProfile _profile;
        private GameController _gc;
        private Image _image;
        private Button _button;
        
        private bool _initialized;

        public static Dictionary<MINIGAME_TYPE, string> MiniGameTypeToTransKey =
            new Dictionary<MINIGAME_TYPE, string>
            {
                {MINIGAME_TYPE.MG_BATTLESHIPS, "MiniGame_Seabattle"},
                {MINIGAME_TYPE.MG_CARDS, "MiniGame_Icons"},
                {MINIGAME_TYPE.MG_SHOOTING, "MiniGame_Shooting"},
                {MINIGAME_TYPE.MG_TOURNAMENT, "MiniGame_Tournament"},
                {MINIGAME_TYPE.MG_RACE, "MiniGame_FlyingShip"},
            };

        public LevelStatistics Stats { get; private set; }

        public void Enable()
        {
            gameObject.SetActive(true);
            DependantLevels.ForEach(b => b.Enable());
        }

        public void Disable()
        {
            gameObject.SetActive(false);
            DependantLevels.ForEach(b => b.Disable());
        }


        public void Init()
        {
            // The guard makes repeat calls return early, so the click listener below is added only
            // once.
            if(_initialized) return;
            _initialized = true;

            if(_mapScript == null) _mapScript = MapSceneController.Instance;
            _gc = GameController.Instance;
            _profile = _gc.Profile;
            _image = GetComponent<Image>();
            _button = GetComponent<Button>();

            Stats = _profile.GetLevelStats(LevelNumber);

            // Each medal value a level can hold needs an entry in MedalToSprite.
            _image.sprite = MedalToSprite[Stats.Medal];

            // The listener passes this button, so PlayLevel gets its LevelNumber and cartoon
            // names.
            _button.onClick.AddListener(() => _mapScript.PlayLevel(this));
        }

        #region eventsystein

        public void OnPointerEnter(PointerEventData eventData)
        {
            _mapScript.ShowBubble(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _mapScript.HideBubble();
        }

        #endregion
    }
}
