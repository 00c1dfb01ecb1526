/*
 * Keeps a single controller alive across scene loads and builds the game's services on it in
 * Awake: texts, profiles, scenes, sound and awards. The current profile's volumes and cursor are
 * applied once at start and again whenever the profile manager reports a profile change. Other
 * code reaches the services through Instance and the getters. A numpad Enter press is passed to
 * every loaded behaviour that implements ICheat.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CardGame;
using UnityEngine;

namespace game
{
    /// <summary>
    /// The object that lives across scenes and holds the game's services: scenes, sound, texts, profiles and awards.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        public GameControllerConfig GameConfig;
        public SoundManagerConfig SoundConfig;
        public AwardsConfig AwardsAsset;
        public bool IsMapCheats;

        private CSceneManager _sceneManager;
        private CSoundManager _soundManager;
        private TextReplaceController _textReplaceController;
        private CProfileManager _profileManager;
        private CAwardsController _awardsController;

        /// <summary>
        /// Set by the first controller to wake; later copies destroy themselves before reaching
        /// this assignment.
        /// </summary>
        public static GameController Instance { get; private set; }

        /// <summary>
        /// Reads through to the profile manager on each call, so it follows a profile switch.
        /// </summary>
        public IPlayerProfile Profile => _profileManager.Profile;
        public int CurrentLevelNumber => _sceneManager.GetActiveLevelNumber();
        public bool IsCollectorMode => GameConfig.IsCollection;
        public List<AwardInfo> AwardsConfig => AwardsAsset.Awards;

        public string ImagesSavePath
        {
            get
            {
                // Creates the folder on every read if it is missing; CreateDirectory does nothing
                // when it already exists.
                var path = Path.Combine(Application.persistentDataPath, "Screenshots");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public CSceneManager GetSceneManager() => _sceneManager;
        public CSoundManager GetSoundManager() => _soundManager;
        public TextReplaceController GetTextReplaceController() => _textReplaceController;
        public CProfileManager GetProfileManager() => _profileManager;
        public CAwardsController GetAwardsController() => _awardsController;

        public void SetDefaultCursor()
        {
            // A null texture restores the system cursor; otherwise the configured cursor is used
            // with its hotspot at the texture's top-left corner.
            Cursor.SetCursor(Profile.IsSystemCursor ? null : GameConfig.GameCursor, Vector2.zero, CursorMode.Auto);
        }

        private void Awake()
        {
            // The main menu scene brings a controller each time it loads; the first one stays.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            _textReplaceController = new TextReplaceController(GameConfig.BuildLanguage);
            _profileManager = new CProfileManager();
            _sceneManager = gameObject.AddComponent<CSceneManager>();
            _soundManager = gameObject.AddComponent<CSoundManager>();
            // Set right after AddComponent: the sound manager's Awake only creates its sources,
            // and the config is read later, when music or a named sound is played.
            _soundManager.Config = SoundConfig;
            // Added after the profile manager: the awards controller takes the profile in its Awake.
            _awardsController = gameObject.AddComponent<CAwardsController>();
            _profileManager.OnUserProfileChanged.AddListener(ApplyProfileSettings);
            ApplyProfileSettings();
        }

        private void ApplyProfileSettings()
        {
            _soundManager.SetMusicVolume(Profile.MusicVolume);
            _soundManager.SetSoundVolume(Profile.SoundVolume);
            SetDefaultCursor();
        }

        private void Update()
        {
            // The cheat key goes to the loaded scene's cheat listener (level, bonus scene, tournament).
            if (Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // Searched only on the key press; FindObjectsOfType skips inactive objects, so
                // only active cheat listeners are called.
                foreach (var cheat in FindObjectsOfType<MonoBehaviour>().OfType<ICheat>())
                {
                    cheat.NumPadEnterCheat();
                }
            }
        }
    }
}
