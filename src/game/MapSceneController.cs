/*
 * Drives the level map. It gathers every MapButton under ContentSE and ContentCE, sorts them by
 * level number, initialises and hides them, then shows one of the two views. Showing a view
 * reveals completed levels and draws the road from the latest completed level toward the first
 * unfinished one. It then points the finger at that level, centres the map on it and plays a
 * one-time reveal. Map buttons call back through the static Instance for PlayLevel and the hover
 * bubble, and PlayLevel saves the "last_loaded_level" value that Start and SwitchToView read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MapSceneController : MonoBehaviour
    {
        public static MapSceneController Instance;

        public RectTransform MoveRect;
        public GameObject Map;
        public GameObject Bubble;

        public Text CompleteSeText;
        public Text CompleteCeText;
        
        public GameObject CollectLevelsTutor;
        public GameObject Finger;

        public Sprite FingerSE;
        public Sprite FingerCE;

        public List<GameObject> SwitchViewButtons;

        public GameObject ContentSE;
        public GameObject ContentCE;

        [Space] public MapButton LastSeLevelButton;

        public bool IsStandardView
        {
            get { return _standardLevelsVisible; }
        }

        private bool _standardLevelsVisible = true;

        /// <summary>
        /// CollectLevelButtons fills these lists in level-number order. A standard button with a
        /// mini-game goes only to _miniLevels, while a collector button with a mini-game goes to
        /// both _collectLevels and _miniLevels.
        /// </summary>
        private List<MapButton> _standardLevels = new List<MapButton>();
        private List<MapButton> _collectLevels = new List<MapButton>();
        private List<MapButton> _miniLevels = new List<MapButton>();

        private MapRoad _roadSe;
        private MapRoad _roadCe;

        private MapButton _selectedLevel;

        private MapButton _standardCurrentLevel;
        private MapButton _collectCurrentLevel;

        private Text _bubbleText;
        private bool _dragEnabled;

        private MapBubble _mapBubble;
        private IPlayerProfile _profile;
        private GameController _gc;

        private void Awake()
        {
            // Instance must be set here because MapButton.Init, run from Start through
            // CollectLevelButtons, reads it.
            Instance = this;
            _gc = GameController.Instance;
            _profile = _gc.Profile;
            _gc.GetSceneManager().LastMapScene = _gc.GetSceneManager().GetActiveSceneName();
            _mapBubble = new MapBubble(Bubble, Map, gameObject);

            // Passing true also finds a road under an inactive content root.
            _roadSe = ContentSE.GetComponentInChildren<MapRoad>(true);
            _roadCe = ContentCE.GetComponentInChildren<MapRoad>(true);
        }

        private void Start()
        {
            // Buttons are collected first because Init, called here on each button under both
            // content roots, sets the Stats read below.
            CollectLevelButtons();

            if (_gc.IsMapCheats)
            {
                _standardLevels.ForEach(b => b.Enable());
                _collectLevels.ForEach(b => b.Enable());
                _miniLevels.ForEach(b => b.Enable());
                SwitchViewButtons.ForEach(b => b.gameObject.SetActive(true));
            }
            else
            {
                // The collector view is offered only in collector mode once LastSeLevelButton has
                // a medal. Otherwise the switch buttons are hidden and the standard view is
                // forced.
                if (!_gc.IsCollectorMode || LastSeLevelButton.Stats.Medal == 0)
                {
                    SwitchViewButtons.ForEach(b => b.gameObject.SetActive(false));
                    SwitchToView(true);
                }
                else
                {
                    SwitchViewButtons.ForEach(b => b.gameObject.SetActive(true));
                    if (!_profile.HasFlag("collector_tutor_disabled"))
                    {
                        // Until DisableCollectorTutor sets the flag, the tutor is shown and the
                        // finger is placed on it before the collector view opens.
                        CollectLevelsTutor.SetActive(true);
                        Finger.transform.position = CollectLevelsTutor.transform.position;
                        SwitchToView(false);
                    }
                    else
                    {
                        var lastLoaded = _gc.Profile.GetIntParam("last_loaded_level");
                        // A last loaded level number from 46 to 60 inclusive opens the collector
                        // view, and any other value opens the standard one. For example, 50 gives
                        // false (collector) and 61 gives true (standard).
                        SwitchToView(lastLoaded < 46 || lastLoaded > 60);
                    }
                }
            }
        }

        /// <summary>
        /// Counts leave out mini-game buttons. With 12 standard buttons, 5 of them with a medal,
        /// CompleteSeText reads "5/12". Only the text for the visible view stays active.
        /// </summary>
        private void SetCompleteCount()
        {
            CompleteSeText.text = string.Format("{0}/{1}",
                _standardLevels.Count(b => b.Stats.Medal > 0 && b.MiniGameType == MINIGAME_TYPE.NONE),
                _standardLevels.Count(b => b.MiniGameType == MINIGAME_TYPE.NONE));

            CompleteCeText.text = string.Format("{0}/{1}",
                _collectLevels.Count(b => b.Stats.Medal > 0 && b.MiniGameType == MINIGAME_TYPE.NONE),
                _collectLevels.Count(b => b.MiniGameType == MINIGAME_TYPE.NONE));

            CompleteSeText.gameObject.SetActive(_standardLevelsVisible);
            CompleteCeText.gameObject.SetActive(!_standardLevelsVisible);
        }

        private void SwitchToView(bool isStandard)
        {
            _standardLevelsVisible = isStandard;
            ContentSE.SetActive(_standardLevelsVisible);
            ContentCE.SetActive(!_standardLevelsVisible);
            var switchText = SwitchViewButtons.Find(b => b.name == "SwitchLevelsButton")
                ?.GetComponentInChildren<Text>();

            if (switchText != null)
            {
                switchText.text = _gc.GetTextReplaceController().GetTextByKey(isStandard ? "ce_levels" : "se_levels");
            }

            HideBubble();
            SetCompleteCount();

            var levels = isStandard ? _standardLevels : _collectLevels;
            var road = isStandard ? _roadSe : _roadCe;

            road.ClearRoadPoints();

            MapButton nextNotDoneLevel = null;
            MapButton lastDoneLevel = null;

            // Walks the list in level order. Each level with a medal is enabled and the last one
            // is remembered, and the first medal-less level becomes the next target. Other
            // medal-less levels are not enabled here, though Enable on a completed level also
            // enables its DependantLevels.
            foreach (var level in levels)
            {
                if (level.Stats.Medal > 0)
                {
                    level.Enable();
                    lastDoneLevel = level;
                }
                else if (level.Stats.Medal == 0 && (nextNotDoneLevel == null))
                {
                    nextNotDoneLevel = level;
                }
            }

            // With some levels done and one pending, the road is drawn to the last completed level
            // and then animated to the next one, with 2f passed to ShowFromPointToPoint. With all
            // done, it is drawn to the final level. With none done, no road is drawn.
            if (nextNotDoneLevel != null && lastDoneLevel != null)
            {
                road.ShowToPoint(lastDoneLevel.transform.position);
                StartCoroutine(road.ShowFromPointToPoint(lastDoneLevel.transform.position,
                    nextNotDoneLevel.transform.position, 2f));
            }
            else if(nextNotDoneLevel == null && levels.Count > 0)
            {
                road.ShowToPoint(levels.Last().transform.position);
            }

            if (nextNotDoneLevel != null)
            {
                SetSelectionPointer(nextNotDoneLevel);
                nextNotDoneLevel.Enable();
                ShowFirstTimeLevel(nextNotDoneLevel);
            }
            else
            {
                // With nothing pending, focus goes to the level last played if it belongs to this
                // view, else to the last completed level. An empty list leaves both null, so the
                // finger is hidden.
                var lastLoadedLevel = _gc.Profile.GetIntParam("last_loaded_level");

                var levelFinded = levels.Find(b => b.LevelNumber == lastLoadedLevel);
                if (levelFinded != null)
                {
                    MoveCameraToLevel(levelFinded);
                    SetSelectionPointer(levelFinded);
                }
                else
                {
                    if (lastDoneLevel != null)
                    {
                        MoveCameraToLevel(lastDoneLevel);
                        SetSelectionPointer(lastDoneLevel);
                    }
                    else
                    {
                        Finger.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void SetSelectionPointer(MapButton mapButton)
        {
            Finger.transform.position = mapButton.transform.position;
            Finger.GetComponentInChildren<Image>().sprite = mapButton.SelectionSprite;
            Finger.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each button runs Init before Disable, so Stats is ready for SwitchToView. Sorting by
        /// LevelNumber makes list order match level order whichever root a button came from.
        /// </summary>
        private void CollectLevelButtons()
        {
            var levelButtons = ContentSE.GetComponentsInChildren<MapButton>(true).ToList();
            levelButtons.AddRange(ContentCE.GetComponentsInChildren<MapButton>(true).ToList());

            levelButtons.OrderBy(b => b.LevelNumber).ToList().ForEach(
                b =>
                {
                    b.Init();
                    if (b.IsStandardEdition && b.MiniGameType == MINIGAME_TYPE.NONE)
                    {
                        _standardLevels.Add(b);
                    }

                    if (!b.IsStandardEdition)
                    {
                        _collectLevels.Add(b);
                    }

                    if (b.MiniGameType != MINIGAME_TYPE.NONE)
                    {
                        _miniLevels.Add(b);
                    }

                    b.Disable();
                }
            );
        }

        /// <summary>
        /// Negates the button's anchored position to bring it to MoveRect's anchored origin. For
        /// example, a button at (300, -120) moves MoveRect to (-300, 120).
        /// </summary>
        private void MoveCameraToLevel(MapButton mapButton)
        {
            var ownPose = mapButton.GetComponent<RectTransform>().anchoredPosition;
            var movePose = MoveRect.anchoredPosition;

            movePose.x = -ownPose.x;
            movePose.y = -ownPose.y;

            MoveRect.anchoredPosition = movePose;
        }

        private void ShowFirstTimeLevel(MapButton button)
        {
            MoveCameraToLevel(button);

            // The flag key carries the level number, so level 7 uses "level7_first_time". Setting
            // it after starting the animation limits the reveal to once per profile.
            if (!_profile.HasFlag(string.Format("level{0}_first_time", button.LevelNumber)))
            {
                AnimateFirstTimeLevel(button.GetComponent<RectTransform>());
                _profile.SetFlag(string.Format("level{0}_first_time", button.LevelNumber));
            }
        }

        /// <summary>
        /// Hides the button (scale 0) and the finger image (alpha 0) at once. After a 0.5 delay, it
        /// lerps both from 0 to 1 over 1 and plays this object's AudioSource, which must be
        /// present.
        /// </summary>
        private void AnimateFirstTimeLevel(RectTransform buttonRect)
        {
            var fingerImage = Finger.GetComponentInChildren<Image>(true);

            buttonRect.localScale = Vector3.zero;
            fingerImage.color = new Color(1, 1, 1, 0);

            this.ExecAfterDelay(() =>
            {
                StartCoroutine(
                    CommonIncludes.UniversalTimeLerp(0,
                        1,
                        1f,
                        v => { buttonRect.localScale = new Vector3(v, v, v); }));
                StartCoroutine(
                    CommonIncludes.UniversalTimeLerp(0,
                        1,
                        1f,
                        v => { fingerImage.color = new Color(1, 1, 1, v); }));

                GetComponent<AudioSource>().Play();
            }, .5f);
        }

        #region ButtonsMethods

        public void DisableCollectorTutor()
        {
            _gc.Profile.SetFlag("collector_tutor_disabled");
            CollectLevelsTutor.gameObject.SetActive(false);
        }

        public void SwitchLevels()
        {
            SwitchToView(!_standardLevelsVisible);
        }

        /// <summary>
        /// Plays the first medal-less level of the visible list or, if all have medals, its last
        /// one. An empty list makes Last throw InvalidOperationException.
        /// </summary>
        public void PlayLastAvailableLevel()
        {
            var levels = _standardLevelsVisible ? _standardLevels : _collectLevels;

            PlayLevel(levels.Find(b => b.Stats.Medal == 0) ?? levels.Last());
        }

        public void PlayLevel(MapButton clickedLevel)
        {            
            // Saved first, because Start and SwitchToView read this value to choose the view and
            // the focused level.
            _gc.Profile.SetIntParam("last_loaded_level", clickedLevel.LevelNumber);

            if (!string.IsNullOrEmpty(clickedLevel.AfterLevelCartoonName))
            {
                _gc.GetSceneManager().AfterLevelCartoonScene = clickedLevel.AfterLevelCartoonName;
            }

            // A level with an intro cartoon stores its number as LevelAfterCartoon and opens the
            // cartoon scene. Otherwise the level loads directly.
            if (!string.IsNullOrEmpty(clickedLevel.CartoonName))
            {
                _gc.GetSceneManager().LevelAfterCartoon = clickedLevel.LevelNumber;
                _gc.GetSceneManager().MoveToScene(clickedLevel.CartoonName, false);
            }
            else
            {
                _gc.GetSceneManager().LoadLevel(clickedLevel.LevelNumber);
            }
        }

        #endregion

        #region eventsystein

        /// <summary>
        /// Both ShowBubble overloads delegate to the MapBubble built in Awake, so they work only
        /// after Awake has run.
        /// </summary>
        public void ShowBubble(string message, Component component)
        {
            _mapBubble.Show(message, component);
        }

        public void ShowBubble(MapButton button)
        {
            _mapBubble.Show(button);
        }

        public void HideBubble()
        {
            _mapBubble.hide();
        }

        #endregion
    }
}
