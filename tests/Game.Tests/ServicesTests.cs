/*
 * Exercises the services around the game controller. This covers profiles created, selected,
 * deleted and found damaged through a main menu built in code, as well as settings, a full profile
 * save and load, award progress, the credits scroll, the cheat key and the main menu's extras
 * flag. Persistence is checked through RestartGame, which resets the host but keeps its data path,
 * so a new controller reads the files the previous one wrote. BuildMenu copies the scene's layout:
 * panels are made inactive with their private parent panel set by reflection, buttons are wired to
 * ProfilesPanel methods, and one frame lets the components start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CardGame;
using Example;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests sharing the "engine" collection run one at a time under xUnit, since they share the
    /// static host and scene state.
    /// </summary>
    [Collection("engine")]
    public class ServicesTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts in full screen; the
        /// settings test relies on this when it toggles full screen off.
        /// </summary>
        public ServicesTests()
        {
            Screen.fullScreen = true;
        }

        /// <summary>
        /// Counts the cheat calls that reach a component in the loaded scene.
        /// </summary>
        private class CheatListener : MonoBehaviour, ICheat
        {
            public int Calls;
            public void NumPadEnterCheat() => Calls++;
        }

        // The main menu as its scene holds it: profiles panel with six name slots, create dialog, message panel.
        private class Menu
        {
            public Panel Root, Profiles, Create, Message, GameMode;
            public ProfilesPanel ProfilesPanel;
            public readonly List<Button> Slots = new List<Button>();
            public Button CreateButton, DeleteButton, LoadButton, Ok, Cancel;
            public InputField Input;
            public Text MessageText, Welcome;
        }

        /// <summary>
        /// Sets a private instance field by name. A name that does not exist ends in a null
        /// reference, because GetField then returns null.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Creates a UI object with a RectTransform; a null parent leaves it at the scene root.
        /// </summary>
        private static GameObject Ui(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// Panels start inactive; "_parent" links each one to the panel it belongs under.
        /// </summary>
        private static Panel MakePanel(string name, Transform parent, Panel parentPanel)
        {
            var go = Ui(name, parent);
            go.SetActive(false);
            var panel = go.AddComponent<Panel>();
            SetField(panel, "_parent", parentPanel);
            return panel;
        }

        /// <summary>
        /// Each button has a Text child, which is where the welcome label is later found.
        /// </summary>
        private static Button MakeButton(string name, Transform parent)
        {
            var go = Ui(name, parent);
            Ui("Text", go.transform).AddComponent<Text>();
            return go.AddComponent<Button>();
        }

        /// <summary>
        /// The data path is read before Reset and restored after it, so the profile files survive
        /// the simulated restart.
        /// </summary>
        private static GameController RestartGame()
        {
            var dataPath = Host.DataPath;
            Host.Reset();
            Host.DataPath = dataPath;
            return LevelScene.CreateGameController();
        }

        private static Menu BuildMenu()
        {
            var m = new Menu();
            // The root menu panel has no parent, and it is the only panel made active here.
            m.Root = MakePanel("MainMenu", null, null);
            m.Root.gameObject.SetActive(true);
            m.GameMode = MakePanel("GameMode", m.Root.transform, m.Root);
            m.Profiles = MakePanel("Profiles", m.Root.transform, m.Root);
            var p = m.Profiles.transform;
            // Six name slots. The tests treat six as the profile limit and expect slot 0 to hold
            // the first profile.
            for (var i = 0; i < 6; i++)
            {
                var slot = MakeButton("Slot" + i, p);
                var selection = Ui("Selection", slot.transform).AddComponent<Image>();
                // Each slot gets a ProfilePlayerName whose private "_selection" image is set by
                // reflection.
                SetField(slot.gameObject.AddComponent<ProfilePlayerName>(), "_selection", selection);
                m.Slots.Add(slot);
            }

            m.CreateButton = MakeButton("Create", p);
            m.DeleteButton = MakeButton("Delete", p);
            m.LoadButton = MakeButton("Load", p);
            var close = MakeButton("Close", p);
            m.Create = MakePanel("CreateDialog", p, m.Profiles);
            m.Input = Ui("Name", m.Create.transform).AddComponent<InputField>();
            m.Ok = MakeButton("Ok", m.Create.transform);
            m.Cancel = MakeButton("Cancel", m.Create.transform);
            m.Message = MakePanel("Message", p, m.Profiles);
            m.MessageText = Ui("Text", m.Message.transform).AddComponent<Text>();

            var pp = m.ProfilesPanel = m.Profiles.gameObject.AddComponent<ProfilesPanel>();
            pp.CreateProfilePanel = m.Create;
            pp.GameModePanel = m.GameMode;
            pp.CreatePanelCancelButton = m.Cancel;
            pp.CreatePanelOkButton = m.Ok;
            pp.DeleteButton = m.DeleteButton;
            pp.CreateButton = m.CreateButton;
            pp.ClosePanelButton = close;
            pp.MessagePanel = m.Message;
            pp.InputField = m.Input;
            pp.MessageField = m.MessageText;
            // The button calls the scene wires.
            m.CreateButton.onClick.AddListener(() => pp.ActivateCreatePanel(true));
            m.Cancel.onClick.AddListener(() => pp.ActivateCreatePanel(false));
            m.Ok.onClick.AddListener(pp.CreateNewProfile);
            m.DeleteButton.onClick.AddListener(pp.DeleteSelectedProfile);
            m.LoadButton.onClick.AddListener(pp.ActivateSelectedProfile);
            close.onClick.AddListener(m.Profiles.Close);

            // The welcome button opens the profiles panel in its Awake.
            var welcome = MakeButton("Welcome", m.Root.transform);
            m.Welcome = welcome.GetComponentInChildren<Text>();
            // The button is deactivated before ProfileNameButton is added, so ProfilePanel is
            // already set when Awake runs on reactivation.
            welcome.gameObject.SetActive(false);
            welcome.gameObject.AddComponent<ProfileNameButton>().ProfilePanel = m.Profiles;
            welcome.gameObject.SetActive(true);
            // This frame lets the menu components start; the profiles panel may open here,
            // depending on the profile state.
            Host.Frame();
            return m;
        }

        /// <summary>
        /// Profiles are stored as DataPath/profiles/&lt;name&gt;.txt.
        /// </summary>
        private string ProfileFile(string name) => Path.Combine(Host.DataPath, "profiles", name + ".txt");

        [Fact]
        public void CreatingTheFirstProfileFiltersTheNameAndCannotBeLeft()
        {
            // With no profile yet, the menu opens directly on the create dialog, filled with
            // "Hero", and Cancel is disabled.
            var gc = LevelScene.CreateGameController();
            var menu = BuildMenu();

            Assert.True(menu.Create.gameObject.activeSelf);
            Assert.Equal("Hero", menu.Input.text);
            Assert.False(menu.Cancel.interactable);
            // Neither Escape nor Cancel leaves the dialog while no profile exists.
            PressKey(KeyCode.Escape);
            Host.Click(menu.Cancel.gameObject);
            Assert.True(menu.Create.gameObject.activeSelf);

            menu.Input.SendText("lance lot!");
            Assert.Equal("IanceIot", menu.Input.text);
            Host.Click(menu.Ok.gameObject);

            var pm = gc.GetProfileManager();
            Assert.Equal("IanceIot", pm.CurrentProfileName);
            Assert.Equal(new[] { "IanceIot" }, pm.CommonGameData.ProfileNames);
            Assert.True(File.Exists(ProfileFile("IanceIot")));
            // Once the profile is created, the profiles panel closes and the game mode panel
            // opens, greeting the new name.
            Assert.False(menu.Profiles.gameObject.activeSelf);
            Assert.True(menu.GameMode.gameObject.activeSelf);
            Assert.Equal("Welcome, IanceIot!", menu.Welcome.text);
        }

        [Fact]
        public void ANameTakenInAnyCaseOrASeventhProfileIsRefused()
        {
            var gc = LevelScene.CreateGameController();
            var pm = gc.GetProfileManager();
            // Five existing profiles, one short of the six slots.
            foreach (var name in new[] { "Anna", "Bert", "Cleo", "Dora", "Emil" })
            {
                pm.CreateProfile(name);
            }

            var menu = BuildMenu();
            // A profile is already loaded, so the menu does not open the profiles panel by itself.
            Assert.False(menu.Profiles.gameObject.activeSelf);
            menu.Profiles.Open();
            Host.Click(menu.CreateButton.gameObject);
            Assert.True(menu.Cancel.interactable);
            // The name differs from an existing one only in case, so Ok is disabled.
            menu.Input.SendText("aNNa");
            Assert.False(menu.Ok.interactable);
            // Calling CreateNewProfile directly still refuses the name and shows the duplicate
            // message.
            menu.ProfilesPanel.CreateNewProfile();
            Assert.Equal("A profile with this name already exists.", menu.MessageText.text);
            Assert.Equal(5, pm.CommonGameData.ProfileNames.Count);

            // The field is cleared so that it holds only the new name.
            menu.Input.text = "";
            menu.Input.SendText("Fred");
            Host.Click(menu.Ok.gameObject);
            Assert.Equal(6, pm.CommonGameData.ProfileNames.Count);

            menu.GameMode.Close();
            menu.Profiles.Open();
            // With six profiles, Create is disabled. Even when the name is set and creation is
            // called directly, no seventh profile or file appears.
            Assert.False(menu.CreateButton.interactable);
            menu.Input.text = "Gina";
            menu.ProfilesPanel.CreateNewProfile();
            Assert.Equal(6, pm.CommonGameData.ProfileNames.Count);
            Assert.False(File.Exists(ProfileFile("Gina")));
        }

        [Fact]
        public void ASelectedProfileLoadsAndIsLoadedAgainAtTheNextStart()
        {
            var gc = LevelScene.CreateGameController();
            // The profile created last becomes the current one, which is why the menu greets the
            // second name.
            gc.GetProfileManager().CreateProfile("Anna");
            gc.GetProfileManager().CreateProfile("Bert");
            var menu = BuildMenu();
            Assert.Equal("Welcome, Bert!", menu.Welcome.text);
            // The menu scene unloads and loads again; the profile manager lives on.
            var oldWelcome = menu.Welcome;
            // Destroying and rebuilding the menu imitates a scene reload, while the controller
            // stays.
            UnityEngine.Object.Destroy(menu.Root.gameObject);
            Host.Frame();
            menu = BuildMenu();

            menu.Profiles.Open();
            // Slot 0 holds the first profile; selecting it and pressing Load makes it current.
            Host.Click(menu.Slots[0].gameObject);
            Host.Click(menu.LoadButton.gameObject);

            Assert.Equal("Anna", gc.GetProfileManager().CurrentProfileName);
            Assert.Equal("Welcome, Anna!", menu.Welcome.text);
            // The old label keeps its text, so only the live menu is updated.
            Assert.Equal("Welcome, Bert!", oldWelcome.text);
            Assert.False(menu.Profiles.gameObject.activeSelf);

            // After a restart, the profile loaded last is loaded again.
            gc = RestartGame();
            Assert.True(gc.GetProfileManager().IsProfileLoaded);
            Assert.Equal("Anna", gc.GetProfileManager().CurrentProfileName);
        }

        [Fact]
        public void ASelectedProfileIsDeleted()
        {
            var gc = LevelScene.CreateGameController();
            var pm = gc.GetProfileManager();
            pm.CreateProfile("Anna");
            pm.CreateProfile("Bert");
            var menu = BuildMenu();
            menu.Profiles.Open();

            // Deleting the selected profile removes its file. The other profile moves up to slot
            // 0, slot 1 goes inactive, and the current profile is left unchanged.
            Host.Click(menu.Slots[0].gameObject);
            Host.Click(menu.DeleteButton.gameObject);

            Assert.Equal(new[] { "Bert" }, pm.CommonGameData.ProfileNames);
            Assert.False(File.Exists(ProfileFile("Anna")));
            Assert.Equal("Bert", menu.Slots[0].GetComponent<ProfilePlayerName>().ProfileName);
            Assert.False(menu.Slots[1].interactable);
            Assert.Equal("Bert", pm.CurrentProfileName);
        }

        [Fact]
        public void ADamagedProfileIsReportedAndRemoved()
        {
            var gc = LevelScene.CreateGameController();
            gc.GetProfileManager().CreateProfile("Anna");
            gc.GetProfileManager().CreateProfile("Bert");
            // Overwrites the current profile's file with contents that do not load as a profile.
            File.WriteAllText(ProfileFile("Bert"), "Sound\tloud\n");

            // The damaged profile was the current one, so after the restart no profile is loaded.
            gc = RestartGame();
            var pm = gc.GetProfileManager();
            Assert.False(pm.IsProfileLoaded);
            var menu = BuildMenu();

            // The menu opens the profiles panel and reports the removed name; the damaged
            // profile's file is deleted.
            Assert.True(menu.Profiles.gameObject.activeSelf);
            Assert.True(menu.Message.gameObject.activeSelf);
            Assert.Equal("These profiles are damaged and have been removed: Bert", menu.MessageText.text);
            Assert.Equal(new[] { "Anna" }, pm.CommonGameData.ProfileNames);
            Assert.False(File.Exists(ProfileFile("Bert")));

            // Without a loaded profile a failed creation keeps the panel open to pick or create one.
            menu.Message.Close();
            // A directory at the file's path makes the profile file impossible to write.
            Directory.CreateDirectory(ProfileFile("Dora"));
            Host.Click(menu.CreateButton.gameObject);
            menu.Input.SendText("Dora");
            Host.Click(menu.Ok.gameObject);
            // The failure is reported, and the profiles panel stays open, since no profile is
            // loaded.
            Assert.True(menu.Profiles.gameObject.activeSelf && menu.Message.gameObject.activeSelf);
            Assert.Equal("The profile could not be created.", menu.MessageText.text);
        }

        [Fact]
        public void SettingsChangeVolumesCursorHintsAndFullScreenAndAreKept()
        {
            var gc = LevelScene.CreateGameController();
            gc.GetProfileManager().CreateProfile("Anna");
            new GameObject("Screen").AddComponent<CScreenResolutionController>();
            var go = new GameObject("Settings");
            // Kept inactive until the controls and listeners are set.
            go.SetActive(false);
            var settings = go.AddComponent<SettingsPanelControl>();
            settings.SoundSlider = Ui("Sound", go.transform).AddComponent<Slider>();
            settings.MusicSlider = Ui("Music", go.transform).AddComponent<Slider>();
            settings.CursorButton = Ui("Cursor", go.transform).AddComponent<Toggle>();
            settings.FullScreenButton = Ui("FullScreen", go.transform).AddComponent<Toggle>();
            settings.HintsButton = Ui("Hints", go.transform).AddComponent<Toggle>();
            // Sliders, cursor and hints apply through ApplySettings, while the full screen toggle
            // goes through ChangeVideoMode.
            settings.SoundSlider.onValueChanged.AddListener(v => settings.ApplySettings());
            settings.MusicSlider.onValueChanged.AddListener(v => settings.ApplySettings());
            settings.CursorButton.onValueChanged.AddListener(v => settings.ApplySettings());
            settings.HintsButton.onValueChanged.AddListener(v => settings.ApplySettings());
            settings.FullScreenButton.onValueChanged.AddListener(v => settings.ChangeVideoMode());
            go.SetActive(true);
            // After 0.2 seconds, the controls show the profile's values: sound at 1, hints on, and
            // full screen on, as the constructor set it.
            Host.Run(0.2f);
            Assert.Equal(1f, settings.SoundSlider.value);
            Assert.True(settings.HintsButton.isOn);
            Assert.True(settings.FullScreenButton.isOn);

            settings.SoundSlider.value = 0.25f;
            settings.MusicSlider.value = 0.5f;
            Host.Click(settings.CursorButton.gameObject);
            Host.Click(settings.HintsButton.gameObject);
            Host.Click(settings.FullScreenButton.gameObject);
            Host.Frame();

            // An SFX source attached afterwards takes the new sound volume, 0.25.
            var sfx = gc.GetSoundManager().AttachSfxAudioSource(new GameObject("Sfx"));
            Assert.Equal(0.25f, sfx.volume);
            // Turning the toggle off leaves windowed mode, and the common game data records this.
            Assert.False(Screen.fullScreen);
            Assert.False(gc.Profile.CommonGameData.IsFullScreen);

            // After a restart, every setting reads back as it was changed.
            var profile = RestartGame().Profile;
            Assert.Equal(0.25f, profile.SoundVolume);
            Assert.Equal(0.5f, profile.MusicVolume);
            Assert.True(profile.IsSystemCursor);
            Assert.False(profile.IsHintsEnabled);
            Assert.False(profile.CommonGameData.IsFullScreen);
        }

        [Fact]
        public void EveryProfileValueIsKeptWhenSavedAndLoaded()
        {
            var gc = LevelScene.CreateGameController();
            gc.GetProfileManager().CreateProfile("Anna");
            var p = (PlayerProfile)gc.Profile;
            // One level stat with best score 35000 is the only score, so the loaded total is 35000
            // as well.
            p.SetLevelStats(3, new LevelStatistics(3) { Medal = 2, BestScore = 35000 });
            // After the restart, the activated bonus reads as active, with bonus level 1 and a
            // bonus pending.
            p.ActivateBonus(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN);
            p.SetAwardCompleted(AwardType.ALL_LEVELS);
            p.AddCollectable(AwardCollectableType.CATCH_X_SHEEP, 4);
            p.SetFlag("collector_tutor_disabled");
            p.SetIntParam("last_loaded_level", 7);
            p.SetCartoonShown("Cartoon_1");
            p.Difficulty = Difficulty.Easy;

            var loaded = RestartGame().Profile;
            Assert.Equal(2, loaded.GetLevelStats(3).Medal);
            Assert.Equal(35000, loaded.TotalScore);
            Assert.Equal(1, loaded.BonusLevel);
            Assert.True(loaded.HasPendingBonus());
            Assert.True(loaded.IsBonusActive(BonusTypes.NEGATIVE_EFFECTS_COOLDOWN_DOWN));
            Assert.True(loaded.IsAwardCompleted(AwardType.ALL_LEVELS));
            Assert.Equal(4, loaded.GetCollectable(AwardCollectableType.CATCH_X_SHEEP));
            Assert.True(loaded.HasFlag("collector_tutor_disabled"));
            Assert.Equal(7, loaded.GetIntParam("last_loaded_level"));
            Assert.True(loaded.IsCartoonShown("Cartoon_1"));
            Assert.Equal(Difficulty.Easy, loaded.Difficulty);
        }

        [Fact]
        public void CollectableProgressCompletesTheAwardAtItsAmount()
        {
            var award = ScriptableObject.CreateInstance<AwardInfo>();
            award.Name = AwardType.PUMPKIN_COACH;
            award.AwardCollectableType = AwardCollectableType.KILL_X_BOARS;
            award.CollectableAmount = 3;
            var gc = LevelScene.CreateGameController(new List<AwardInfo> { award });
            gc.GetProfileManager().CreateProfile("Anna");
            var awards = gc.GetAwardsController();

            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_BOARS);
            // Five wolf kills add nothing to the boar award.
            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_WOLFS, 5);
            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_BOARS);
            // Two boars fall short of the amount of three; the third completes the award.
            Assert.False(gc.Profile.IsAwardCompleted(AwardType.PUMPKIN_COACH));
            awards.AddAwardCollectableProgress(AwardCollectableType.KILL_X_BOARS);
            Assert.True(gc.Profile.IsAwardCompleted(AwardType.PUMPKIN_COACH));
        }

        [Fact]
        public void TheCreditsScrollAndStartOverAtTheEnd()
        {
            LevelScene.CreateGameController();
            var panel = Ui("Credits", null);
            var content = Ui("Content", panel.transform).GetComponent<RectTransform>();
            var header = Ui("Header", content).AddComponent<Text>();
            var body = Ui("Body", content).AddComponent<Text>();
            // Heights of 30 for the header and 20 for the body, with spacings of 10 and 5, set how
            // the content is laid out.
            header.rectTransform.sizeDelta = new Vector2(400, 30);
            body.rectTransform.sizeDelta = new Vector2(400, 20);
            var credits = panel.AddComponent<CreditsPanel>();
            credits.HeaderText = header;
            credits.BodyText = body;
            credits.HeaderSpacing = 10;
            credits.BodySpacing = 5;

            // The first 0.1 second frame fills the content with 12 texts, of which index 9 is a
            // team header, and starts it at y = -590.
            Host.Frame(0.1f);
            Assert.Equal("Credits", header.text);
            Assert.Equal(12, content.GetComponentsInChildren<Text>().Length);
            Assert.Equal("The Sound Team", content.GetComponentsInChildren<Text>()[9].text);
            Assert.Equal(-590f, content.anchoredPosition.y, 3);
            // Ten frames of 0.1 seconds move it from -590 to -490, so it scrolls 100 units per
            // second.
            Host.Run(1f, 0.1f);
            Assert.Equal(-490f, content.anchoredPosition.y, 3);

            // The loop follows the peak until the position drops, which marks the start over, or
            // until 200 frames pass.
            var highest = content.anchoredPosition.y;
            for (var i = 0; i < 200 && content.anchoredPosition.y >= highest; i++)
            {
                highest = content.anchoredPosition.y;
                Host.Frame(0.1f);
            }

            // The content has risen above 0 and then returned to below -580, near its start.
            Assert.True(highest > 0f);
            Assert.True(content.anchoredPosition.y < -580f);
        }

        [Fact]
        public void TheCheatKeyReachesTheLoadedScenesListener()
        {
            var gc = LevelScene.CreateGameController();
            CheatListener listener = null;
            // The listener is created only when Level_4 loads, so it sits in the level's own
            // scene.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Level_4")
                {
                    listener = new GameObject("Level").AddComponent<CheatListener>();
                }
            };
            gc.GetSceneManager().MoveToScene("Level_4", true);
            Host.Frame();
            // Moving to Level_4 sets the current level number to 4.
            Assert.Equal(4, gc.CurrentLevelNumber);

            PressKey(KeyCode.KeypadEnter);
            // Exactly one cheat call reaches the listener per key press.
            Assert.Equal(1, listener.Calls);
        }

        [Fact]
        public void TheMainMenuOpensTheExtrasWhenAskedToOnLoad()
        {
            LevelScene.CreateGameController();
            var root = MakePanel("MainMenu", null, null);
            root.gameObject.SetActive(true);
            var extras = MakePanel("Extras", root.transform, root);
            root.gameObject.AddComponent<CMainMenuScene>().ExtrasPanel = extras;
            // The static flag is set before the menu's first frames run.
            CMainMenuScene.OpenExtrasOnLoad = true;

            // Two frames pass, after which the extras panel is open and the flag is cleared so
            // that it acts only once.
            Host.Frame();
            Host.Frame();
            Assert.True(extras.gameObject.activeSelf);
            Assert.False(CMainMenuScene.OpenExtrasOnLoad);
        }
    }
}
