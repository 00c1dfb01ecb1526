/*
 * Shows the award screen and grants level-based awards before drawing it. Awake collects the
 * profile, text lookup and hint widgets, then runs ApplyAllLevelAwards before Init, so awards
 * granted in that pass already show their unlocked sprite. Init hooks each award object's pointer
 * events to ShowHint and HideHint, which share _currentHintObject with Update. Update keeps the
 * hint on the hovered award, hides it past a height limit, and handles Escape.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Serializable map from an award's scene object to its AwardInfo, so the pairs can be assigned
    /// in the inspector.
    /// </summary>
    [System.Serializable]
    public class AwardObjectToInfoDict : SerializableDictionaryBase<GameObject, AwardInfo>
    {
    }

    public class AwardScene : MonoBehaviour
    {
        /// <summary>
        /// Its keys are the only objects that get hover hints; ShowHint indexes it directly with
        /// the hovered object.
        /// </summary>
        [SerializeField] private AwardObjectToInfoDict _awardObjectToInfoDict = new AwardObjectToInfoDict();
        [SerializeField] private Sprite _awardLockSprite;
        [SerializeField] private GameObject _awardHint;

        TextReplaceController _textReplaceController;
        private IPlayerProfile _profile;
        private Text _hintName;
        private Text _hintDesc;
        /// <summary>
        /// Threshold on the hint's anchoredPosition.y above which Update hides the hint.
        /// </summary>
        public float TopYHintLimit = 343;
        /// <summary>
        /// The award currently hovered, or null; Update only tracks the hint while this is set.
        /// </summary>
        private GameObject _currentHintObject;
        RectTransform _hintRect;

        /// <summary>
        /// Moves the shared hint onto the award and fills both texts from one translation key, so a
        /// key "k" gives the description from "k" and the title from "k_name".
        /// </summary>
        public void ShowHint(GameObject awardObject)
        {
            AwardInfo awardInfo = _awardObjectToInfoDict[awardObject];
            _awardHint.transform.position = awardObject.transform.position;
            _hintDesc.text = _textReplaceController.GetTextByKey(awardInfo.TranslationKey);
            _hintName.text = _textReplaceController.GetTextByKey(awardInfo.TranslationKey + "_name");
            _awardHint.SetActive(true);
            _currentHintObject = awardObject;
        }

        public void HideHint(GameObject obj)
        {
            _awardHint.SetActive(false);
            _currentHintObject = null;
        }

        /// <summary>
        /// ApplyAllLevelAwards must run before Init, because Init reads the completion flags it may
        /// set.
        /// </summary>
        private void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _profile = GameController.Instance.Profile;
            // The hint prefab needs child objects named "title" and "text" that carry Text
            // components.
            _hintName = _awardHint.transform.Find("title").GetComponent<Text>();
            _hintDesc = _awardHint.transform.Find("text").GetComponent<Text>();
            _hintRect = _awardHint.GetComponent<RectTransform>();
            ApplyAllLevelAwards();
            Init();
        }

        /// <summary>
        /// Each key object needs a PointerInterface component; its enter and exit events drive the
        /// hint.
        /// </summary>
        private void Init()
        {
            foreach (var keyPair in _awardObjectToInfoDict)
            {
                GameObject awardObject = keyPair.Key;
                AwardInfo info = keyPair.Value;

                PointerInterface pointer = awardObject.GetComponent<PointerInterface>();
                pointer.PointerEnter.AddListener(ShowHint);
                pointer.PointerExit.AddListener(HideHint);

                // Only completed awards get the sprite from their AwardInfo; the rest keep the
                // icon they already show.
                if (_profile.IsAwardCompleted(info.Name))
                {
                    awardObject.transform.Find("icon").GetComponent<Image>().sprite = info.AwardSprite;
                }
            }
        }
        
        /// <summary>
        /// Re-positioning every frame lets the hint follow an award that moves, for example inside
        /// a scrolling list.
        /// </summary>
        private void Update()
        {
            if(_currentHintObject != null)
            {
                _awardHint.transform.position = _currentHintObject.transform.position;
                // With the default limit of 343, an award whose hint lands at y 350 hides the
                // hint, and it shows again once y drops below 343.
                bool isHighlightedOffscreen = _hintRect.anchoredPosition.y >= TopYHintLimit;
                _awardHint.SetActive(!isHighlightedOffscreen);
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GameController.Instance.GetSceneManager().MoveToScene("MainMenuScene", true);
            }
        }

        /// <summary>
        /// Grants awards from stored level results. The card and tournament checks run first and do
        /// not depend on the final level; everything after the early return needs a medal on that
        /// level.
        /// </summary>
        private void ApplyAllLevelAwards()
        {
            // Collector mode counts 60 levels, otherwise 45.
            int lastLevelNumber = GameController.Instance.IsCollectorMode ? 60 : 45;
            LevelStatistics lastLevelStatistics = _profile.GetLevelStats(lastLevelNumber);
            CAwardsController awardsController = GameController.Instance.GetAwardsController();

            if (!_profile.IsAwardCompleted(AwardType.X_CARD_GAMES))
            {
                var cardLevels = new List<int> { 101, 102, 103, 104 };
                // Every one of levels 101 to 104 must have a medal above 0.
                if (cardLevels.All(lvlNum => _profile.GetLevelStats(lvlNum).Medal > 0))
                    awardsController.SetAwardCompleted(AwardType.X_CARD_GAMES);
            }

            if (!_profile.IsAwardCompleted(AwardType.X_TOURNAMENTS))
            {
                var tournamentLevels = new List<int> { 401, 402, 403, 404 };
                if (tournamentLevels.All(lvlNum => _profile.GetLevelStats(lvlNum).Medal > 0))
                    awardsController.SetAwardCompleted(AwardType.X_TOURNAMENTS);
            }

            // Without a medal on the last level, none of the all-levels awards apply.
            if (lastLevelStatistics.Medal == 0)
                return;

            awardsController.SetAwardCompleted(AwardType.ALL_LEVELS);

            List<LevelStatistics> allLevelStats = _profile.GetAllLevelStats();
            // Restricts the check to regular levels 1 through the last level, which leaves out
            // level 0 and the 101+ and 401+ ranges.
            allLevelStats = allLevelStats.FindAll(st => st.LevelNumber > 0 && st.LevelNumber <= lastLevelNumber);

            // Silver needs a medal of 2 or more on every remaining level, and gold needs exactly 3
            // on each; one level at 2 grants silver but not gold.
            if (allLevelStats.All(s => s.Medal >= 2))
                awardsController.SetAwardCompleted(AwardType.ALL_LEVELS_SILVER);
            if (allLevelStats.All(s => s.Medal == 3))
                awardsController.SetAwardCompleted(AwardType.ALL_LEVELS_GOLD);
        }
    }
}
