/*
 * Runs one level scene: it holds the player's resource pool, raises level events and drives the
 * level from its opening sequence to the results panel. Awake caches the shared managers, scans
 * every root object of the active scene for InteractableObject components and creates the empty
 * resource lists. Start applies bonuses and then starts the opening coroutine. The coroutine plays
 * music, recomputes road danger, may lock the UI, shows a dialog, plays an optional cutscene,
 * creates workers, grants starting resources and waits for a click. SetLevelComplete stops the
 * timer, checks award conditions against the final resources and scene objects, and after a delay
 * fills LevelData for the results panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Interactable;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace game
{
    public class CLevelController : MonoBehaviour, ISerializationCallbackReceiver, IPlayerResourcesInterface, CardGame.ICheat
    {
        /// <summary>
        /// Set in Awake, so it points at the most recently awakened level controller.
        /// </summary>
        public static CLevelController Instance { get; private set; }

        /// <summary>
        /// The award checks read this array by index: 0 for food, 1 for wood, 2 for gold and 3 for
        /// mana.
        /// </summary>
        public UnityEngine.Sprite[] BaseResources;

        public UnityEngine.AudioClip EndLevelClip;

        public CIncomeText IncomeTextPrefab;
        public UnityEngine.Transform IncomeParent;
        public GameObject DefaultCheckMark;

        public InteractableObject StunInteractablePrefab;
        public InteractableObject StonedInteractablePrefab;
        public InteractableObject FrozenInteractablePrefab;
        public InteractableObject SandInteractablePrefab;
        public GameObject WorkerTeleportPrefab;
        public GameObject SkipCutsceneButton;

        [HideInInspector] public EnemyEvent OnEnemyDefeated = new EnemyEvent();

        [HideInInspector] public UnityEvent OnResourceCountChange;
        [HideInInspector] public UnityEvent OnRoadDangerChange;
        [HideInInspector] public UnityEvent OnLevelFinished;
        [HideInInspector] public UnityEvent OnLevelStarted;

        [HideInInspector] public CBubble Bubble;

        public WeatherController WeatherController { get; private set; }
        public BonusesController BonusesController { get; private set; }

        /// <summary>
        /// Flat bonus per resource, added to each positive income amount in ApplyAllResourceBonuses
        /// after the percentage bonus.
        /// </summary>
        private ResourceList _bonusIncomeResource;
        /// <summary>
        /// Percentage bonus per resource; a value of 50 turns an income of 10 into 15.
        /// </summary>
        private ResourceList _bonusIncomeResourcePercent;
        /// <summary>
        /// Filled once in Awake from the whole scene, inactive objects included; tag queries,
        /// built-building counts and tree awards all read this list.
        /// </summary>
        private readonly List<InteractableObject> _levelObjects = new List<InteractableObject>();
        /// <summary>
        /// ResourcesCollected accumulates in AddResources; ShowLevelResultPanel fills in the other
        /// fields and then replaces this total.
        /// </summary>
        private readonly LevelData _levelData = new LevelData();

        private UnityEngine.AudioSource _audioSource;
        private CLevelResult _levelResultPanel;

        /// <summary>
        /// Guards SetLevelComplete so that later calls, such as the cheat, do nothing.
        /// </summary>
        private bool _isLevelComplete;
        /// <summary>
        /// Set by the skip button; it ends the cutscene wait loop in LevelStartCoroutine.
        /// </summary>
        private bool _isCutsceneSkipped;

        /// <summary>
        /// Seconds between the end of the level's end animations and dialog and the display of the
        /// results panel.
        /// </summary>
        private const float LevelResultWaitTime = 3f;

        public ResourceList Resources { get; private set; }

        private GameObject _dangerousObjectArrow;
        private Coroutine _dangerArrowCoroutine;
        private CSceneManager _sceneManager;
        private CSoundManager _soundManager;
        private CDialog _dialogPanel;
        private CLevelConfig _levelConfig;
        private CObjectivesController _objectivesController;
        private CUnitController _unitController;
        private GameController _gameController;

        /// <summary>
        /// Spends one unit of the given resource to freeze the level timer for 10 seconds plus the
        /// bonus from BonusesController.
        /// </summary>
        public void ApplyTimeFreeze(Sprite res)
        {
            float time = 10f + BonusesController.GetTimeFreezeBonus();
            var levelTiming = CLevelTiming.Instance;
            var price = new ResourceList();
            price.AddResource(res, 1);
            // The award progress and the freeze only happen when the payment succeeds; with no
            // unit held, nothing changes.
            if (PayPrice(price))
            {
                _gameController.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.CLOCK_X_USAGES, 1);
                levelTiming.FreezeTimer(time);
            }
        }

        /// <summary>
        /// Acts on the first worker of type E_WIFE, if one exists: it hides the child
        /// "image/palka_02" and shows "image/palka_01"; the sprite argument is not read.
        /// </summary>
        public void OnIceSphereReceived(Sprite sprite)
        {
            var wifeWorker = _unitController.GetWorkers().Find(w => w.WorkerType == E_PEOPLE_TYPE.E_WIFE);
            wifeWorker?.transform.Find("image/palka_02").gameObject.SetActive(false);
            if (wifeWorker == null)
                return;
            wifeWorker.transform.Find("image/palka_01").gameObject.SetActive(true);
        }

        /// <summary>
        /// With exactMatch false, the tag only has to contain tagName, so "tree" would also match
        /// any longer tag that includes it.
        /// </summary>
        public List<InteractableObject> QueryInteractableObjectsByTag(string tagName, bool exactMatch = true)
        {
            return _levelObjects.FindAll(o => exactMatch ? o.Tag == tagName : o.Tag.Contains(tagName));
        }

        public CDialog GetDialogPanel()
        {
            return _dialogPanel;
        }

        public void ShowIncomeText(Sprite resSprite, int count, Vector3 pos)
        {
            // Zero amounts produce no floating text, but negative amounts still do.
            if (count == 0)
                return;
            var incomeTextObj = Instantiate(IncomeTextPrefab);
            incomeTextObj.transform.SetParent(IncomeParent);
            StartCoroutine(incomeTextObj.Show(count, resSprite, pos, IsFloatingObject: true));

        }

        public CLevelConfig GetLevelConfig()
        {
            return _levelConfig;
        }

        public CObjectivesController GetObjectivesController()
        {
            return _objectivesController;
        }

        public CUnitController GetUnitController()
        {
            return _unitController;
        }

        /// <summary>
        /// Adds every entry to the pool and to the collected total, raises OnResourceCountChange
        /// once for the whole batch, and then shows floating income text only for resources that
        /// ResourceList.IsNeedShow accepts.
        /// </summary>
        public void AddResources(ResourceList res, Vector3 incomeTextPos)
        {
            foreach (var resPair in res)
            {
                _levelData.ResourcesCollected += resPair.Value;
                Resources.AddResource(resPair.Key, resPair.Value);
            }
            OnResourceCountChange.Invoke();

            var resourcesToShow = res.Where(r => ResourceList.IsNeedShow(r.Key));
            foreach (var resPair in resourcesToShow)
            {
                ShowIncomeText(resPair.Key, resPair.Value, incomeTextPos);
            }
        }

        /// <summary>
        /// Floating text for this overload appears at the unit controller's door position.
        /// </summary>
        public void AddResources(ResourceList res)
        {
            AddResources(res, _unitController.DoorPosition);
        }

        /// <summary>
        /// Recomputes which waypoints can be reached from the door point and then tells listeners
        /// that the road danger has changed.
        /// </summary>
        public void ChangeDanger()
        {
            CWaypoints.Instance.MarkAllReachablePointFrom(_unitController.DoorPoint);
            OnRoadDangerChange.Invoke();
        }

        public void SetLevelComplete()
        {
            // Only the first call runs the end sequence: timer stop, end sound, EndLevelEvent,
            // awards and the results coroutine.
            if (_isLevelComplete)
                return;
            _isLevelComplete = true;
            CLevelTiming.Instance.StopTimer();
            var tutorialControl = FindObjectOfType<CTutorialControl>();
            if (tutorialControl)
            {
                tutorialControl.gameObject.SetActive(false);
            }
            _soundManager.StartSound(this, _audioSource, EndLevelClip);
            _levelConfig.EndLevelEvent.Invoke();
            Bubble.HideBubble();
            ApplyAwards();
            StartCoroutine(ShowLevelResultPanel(LevelResultWaitTime));
        }

        /// <summary>
        /// Checks each award type that GetAwardInfo returns against the resources held at level
        /// end. The "on level" variants also require CurrentLevelNumber to equal the award's
        /// IntParam. Example: with GOLD_X needing 100 and BaseResources[2] holding 120, GOLD_X is
        /// completed.
        /// </summary>
        private void ApplyAwards()
        {
            var awardsController = _gameController.GetAwardsController();
            var foodAward = awardsController.GetAwardInfo(AwardType.FOOD_X);
            var foodOnLevelAward = awardsController.GetAwardInfo(AwardType.FOOD_X_ON_LEVEL_Y);
            if (foodAward != null && Resources[BaseResources[0]] >= foodAward.CollectableAmount)
            {
                awardsController.SetAwardCompleted(AwardType.FOOD_X);
            }
            if (foodOnLevelAward != null && Resources[BaseResources[0]] >= foodOnLevelAward.CollectableAmount &&
                _gameController.CurrentLevelNumber == foodOnLevelAward.IntParam)
            {
                awardsController.SetAwardCompleted(AwardType.FOOD_X_ON_LEVEL_Y);
            }
            
            var goldAward = awardsController.GetAwardInfo(AwardType.GOLD_X);
            var goldOnLevelAward = awardsController.GetAwardInfo(AwardType.GOLD_X_ON_LEVEL_Y);
            if (goldAward != null && Resources[BaseResources[2]] >= goldAward.CollectableAmount)
            {
                awardsController.SetAwardCompleted(AwardType.GOLD_X);
            }
            if (goldOnLevelAward != null && Resources[BaseResources[2]] >= goldOnLevelAward.CollectableAmount &&
                _gameController.CurrentLevelNumber == goldOnLevelAward.IntParam)
            {
                awardsController.SetAwardCompleted(AwardType.GOLD_X_ON_LEVEL_Y);
            }
            
            var manaAward = awardsController.GetAwardInfo(AwardType.MANA_X);
            var manaOnLevelAward = awardsController.GetAwardInfo(AwardType.MANA_X_ON_LEVEL_Y);
            if (manaAward != null && Resources[BaseResources[3]] >= manaAward.CollectableAmount)
            {
                awardsController.SetAwardCompleted(AwardType.MANA_X);
            }
            if (manaOnLevelAward != null && Resources[BaseResources[3]] >= manaOnLevelAward.CollectableAmount &&
                _gameController.CurrentLevelNumber == manaOnLevelAward.IntParam)
            {
                awardsController.SetAwardCompleted(AwardType.MANA_X_ON_LEVEL_Y);
            }
            
            var woodAward = awardsController.GetAwardInfo(AwardType.WOOD_X);
            if (woodAward != null && Resources[BaseResources[1]] >= woodAward.CollectableAmount)
            {
                awardsController.SetAwardCompleted(AwardType.WOOD_X);
            }
            
            var cutXLevelYAward = awardsController.GetAwardInfo(AwardType.CUT_X_WOOD_LEVEL_Y);
            // The tree award counts trees whose current state is named "grow" and compares that
            // count with CollectableAmount.
            if (cutXLevelYAward != null && _gameController.CurrentLevelNumber == cutXLevelYAward.IntParam)
            {
                if (QueryInteractableObjectsByTag("tree").Count(t => t.StatesApi.CurrentStateData.StateName == "grow") >= 
                    cutXLevelYAward.CollectableAmount)
                {
                    awardsController.SetAwardCompleted(AwardType.CUT_X_WOOD_LEVEL_Y);
                }
            }
            
            var workersAwards = awardsController.GetAwardInfo(AwardType.WORKERS_X);
            // WORKERS_X counts only E_WORKER and E_MERCENARY units from GetWorkers(false);
            // WORKERS_X_LEVEL_Y below counts every entry of GetWorkers(true).
            var workers = _unitController.GetWorkers(false);
            int workersCount = workers.Count(w => w.WorkerType == E_PEOPLE_TYPE.E_WORKER);
            int mercenariesCount = workers.Count(w => w.WorkerType == E_PEOPLE_TYPE.E_MERCENARY);
            if (workersAwards != null && workersCount + mercenariesCount >= workersAwards.CollectableAmount)
            {
                awardsController.SetAwardCompleted(AwardType.WORKERS_X);
            }
            
            var workersXLevelY = awardsController.GetAwardInfo(AwardType.WORKERS_X_LEVEL_Y);
            if (workersXLevelY != null && _gameController.CurrentLevelNumber == workersXLevelY.IntParam &&
                _unitController.GetWorkers(true).Count >= workersXLevelY.CollectableAmount)
            {
                awardsController.SetAwardCompleted(AwardType.WORKERS_X_LEVEL_Y);
            }
        }

        /// <summary>
        /// A resource the player has never held counts as 0, so a price of 3 wood with no wood
        /// entry fails; an empty price always succeeds.
        /// </summary>
        public bool EnoughResources(ResourceList price)
        {
            if (price.IsEmpty())
                return true;
            foreach (var res in price.Keys)
            {
                var hasAmount = Resources.ContainsKey(res) ? Resources[res] : 0;
                if (hasAmount < price[res])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike EnoughResources, a resource with no entry returns false even when count is 0.
        /// </summary>
        public bool EnoughResource(Sprite sprite, int count)
        {
            if (!Resources.ContainsKey(sprite))
                return false;
            return Resources[sprite] >= count;
        }

        /// <summary>
        /// Returns only the shortfall for each resource; holding 3 against a price of 5 gives 2,
        /// and resources already covered are left out.
        /// </summary>
        public ResourceList LackingResources(ResourceList price)
        {
            var res = new ResourceList();
            foreach (var resource in price.Keys)
            {
                var resAmount = Resources.ContainsKey(resource) ? Resources[resource] : 0;
                if (resAmount < price[resource])
                {
                    res.Add(resource, price[resource] - resAmount);
                }
            }
            return res;
        }

        public int GetResourceCount(Sprite sprite)
        {
            if (!Resources.ContainsKey(sprite))
                return 0;
            return Resources[sprite];
        }

        /// <summary>
        /// All or nothing: if any resource falls short, nothing is deducted and no event fires.
        /// </summary>
        public bool PayPrice(ResourceList price)
        {
            if (!EnoughResources(price))
            {
                return false;
            }

            Resources.RemResourceList(price);
            OnResourceCountChange.Invoke();
            return true;
        }

        /// <summary>
        /// Works on a copy, so the caller's income list is not changed; a null income gives an
        /// empty list.
        /// </summary>
        public ResourceList ApplyAllResourceBonuses(ResourceList income)
        {
            if (income == null)
                return new ResourceList();
            ResourceList res = income.Copy();

            foreach (Sprite k in _bonusIncomeResourcePercent.Keys.Where(key => res.ContainsKey(key)))
            {
                // Integer arithmetic truncates: an income of 7 with a 50 percent bonus gives 7 *
                // 150 / 100 = 10.
                res[k] = res[k] * (_bonusIncomeResourcePercent[k] + 100) / 100;
            }

            // The flat bonus is added only where the amount is still above zero after the
            // percentage step, so zero or negative income gets no flat bonus.
            foreach (Sprite k in _bonusIncomeResource.Keys.Where(key => res.ContainsKey(key) && res[key] > 0))
            {
                res[k] += _bonusIncomeResource[k];
            }

            return res;
        }

        public void NumPadEnterCheat()
        {
            SetLevelComplete();
        }

        /// <summary>
        /// Alarms only the first object at the point with a positive DangerWeight; if there is
        /// none, nothing happens.
        /// </summary>
        public void ShowDanger(Point dangerPoint)
        {
           dangerPoint.Objects.ToList().Find(obj => obj.DangerWeight > 0)?.StartAlarm();
        }

        [UsedImplicitly]
        public void SkipCutscene()
        {
            _isCutsceneSkipped = true;
        }

        /// <summary>
        /// Runs before Start; it needs GameController.Instance, CLevelConfig.Instance and
        /// CUnitController.Instance to be set already.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            _gameController = GameController.Instance;
            _sceneManager = _gameController.GetSceneManager();
            _soundManager = _gameController.GetSoundManager();
            _dialogPanel = GetComponentInChildren<CDialog>(true);
            // Takes the first CLevelResult among the children, inactive ones included; with none
            // present the indexing throws.
            _levelResultPanel = GetComponentsInChildren<CLevelResult>(true)[0];
          
            _levelConfig = CLevelConfig.Instance;
            _unitController = CUnitController.Instance;
            BonusesController = GetComponent<BonusesController>();
            _objectivesController = GetComponentInChildren<CObjectivesController>();
            GetComponent<Canvas>().worldCamera = Camera.main;
           
            // Uses the scene manager cached just above, so it has to come after that assignment.
            StoreAllInteractableObjectsOnScene();

            Resources = new ResourceList(new int[0]);
            _bonusIncomeResource = new ResourceList();
            _bonusIncomeResourcePercent = new ResourceList();

            _audioSource = _soundManager.AttachSfxAudioSource(gameObject);
            Bubble = GetComponentInChildren<CBubble>();
        }

        /// <summary>
        /// Toggles a child named "ui_lock"; if that child is missing, nothing happens.
        /// </summary>
        private void LockInterface(bool isLocked)
        {
            transform.Find("ui_lock")?.gameObject.SetActive(isLocked);
        }

        /// <summary>
        /// WeatherController is read here rather than in Awake, and bonuses are applied before the
        /// opening coroutine starts.
        /// </summary>
        private void Start()
        {
            WeatherController = WeatherController.Instance;
            BonusesController.ApplyBonuses();
            StartCoroutine(LevelStartCoroutine());
        }

        /// <summary>
        /// The order matters: danger is marked before anything is shown, workers are created only
        /// after the cutscene, and starting resources are added after the workers exist.
        /// OnLevelStarted fires only after the first left mouse click following StartLevelEvent.
        /// </summary>
        private IEnumerator LevelStartCoroutine()
        {
            _soundManager.StartMusicClip(_levelConfig.MusicClipName);
            ChangeDanger();
            // A timeout of 0 or less skips the lock and the wait.
            if (_levelConfig.LevelStartAnimationTimeout > 0f)
            {
                LockInterface(true);
                yield return new WaitForSeconds(_levelConfig.LevelStartAnimationTimeout);
                LockInterface(false);
            }

            // The dialog key is built from the level number; for level 4 it starts with
            // "D4_Start_".
            _dialogPanel?.MainStart(
                _levelConfig.StartDialogSprites,
                $"D{_gameController.CurrentLevelNumber}_Start_",
                _levelConfig.dialog_left_first);

            // Waits a tenth of a second after starting the dialog and before the cutscene check.
            yield return new WaitForSeconds(0.1f);

            if (_levelConfig.CutsceneDirector != null)
            {
                LockInterface(true);
                SkipCutsceneButton.SetActive(true);
                _levelConfig.CutsceneDirector.Play();
                var cutsceneDuration = _levelConfig.CutsceneDirector.duration;
                var timePassed = 0f;
                // Frame time is accumulated until the director's duration is reached or
                // SkipCutscene is called, whichever comes first.
                while (timePassed < cutsceneDuration && !_isCutsceneSkipped)
                {
                    timePassed += Time.deltaTime;
                    yield return null;
                }

                // Moves the director to its end and evaluates it before stopping, so a skipped
                // cutscene still leaves the scene in its final state.
                _levelConfig.CutsceneDirector.time = cutsceneDuration;
                _levelConfig.CutsceneDirector.Evaluate();
                _levelConfig.CutsceneDirector.Stop();
                SkipCutsceneButton.SetActive(false);
                LockInterface(false);
            }

            _unitController.CreateInitialWorkers();

            AddResources(_levelConfig.start_resorce);

            _levelConfig.StartLevelEvent.Invoke();

            // Polls once per frame, so OnLevelStarted fires in the same frame as the click.
            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }

            OnLevelStarted.Invoke();
        }

        /// <summary>
        /// OnLevelFinished fires at once. Then come the optional locked end animation, an end
        /// dialog when sprites exist, the fireworks, and the delay, after which the level
        /// statistics are gathered and shown.
        /// </summary>
        private IEnumerator ShowLevelResultPanel(float time)
        {
            OnLevelFinished.Invoke();
            if (_levelConfig.LevelEndAnimationTimeout > 0f)
            {
                LockInterface(true);
                yield return new WaitForSeconds(_levelConfig.LevelEndAnimationTimeout);
                LockInterface(false);
            }

            if (_levelConfig.EndDialogSprites.Length != 0)
            {
                _dialogPanel?.MainStart(
                    _levelConfig.EndDialogSprites,
                    $"D{_gameController.CurrentLevelNumber}_End_",
                    _levelConfig.dialog_left_first);
            }

            transform.Find("fireworks")?.gameObject.SetActive(true);

            if (time > 0f)
            {
                yield return new WaitForSeconds(time);
            }

            // The reported time is the main timer plus the externally changed time, truncated to a
            // whole number.
            _levelData.LevelTime =
                (int) (CLevelTiming.Instance.GameMainTimer + CLevelTiming.Instance.ExternalChangedTime);
            _levelData.Medal = CLevelTiming.Instance.CurrentMedal;
            _levelData.BuildingsBuild = CalcBuiltBuildings();
            // Replaces the running collected total with the sum of the resources held at the end,
            // which spending has already reduced.
            _levelData.ResourcesCollected = Resources.Sum(r => r.Value);
            _levelResultPanel.Show(_levelData);
        }

        /// <summary>
        /// Counts scene objects whose tag is in the list and whose current state is not "build"; an
        /// object with no current state data counts as built.
        /// </summary>
        private int CalcBuiltBuildings()
        {
            var targetsObjectsTags = new List<string>
            {
                "mill",
                "house",
                "tower",
                "dog_house",
                "barrack",
                "factory",
                "druid_temple",
                "lumbercamp",
            };


            return _levelObjects.Count(o => targetsObjectsTags.Contains(o.Tag)
                                            && o.StatesApi.CurrentStateData?.StateName != "build");
        }

        /// <summary>
        /// Copies the inspector array into the static ResourceList.BaseResources every time Unity
        /// deserializes this component.
        /// </summary>
        public void OnAfterDeserialize()
        {
            ResourceList.BaseResources = BaseResources;
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Uses the scene manager's active scene, so only objects in that scene end up in
        /// _levelObjects.
        /// </summary>
        private void StoreAllInteractableObjectsOnScene()
        {
            var activeScene = _sceneManager.ActiveScene;
            var allObjects = activeScene.GetRootGameObjects();
            foreach (var rootObject in allObjects)
            {
                _levelObjects.AddRange(rootObject.GetComponentsInChildren<InteractableObject>(true));
            }
        }
    }
}
