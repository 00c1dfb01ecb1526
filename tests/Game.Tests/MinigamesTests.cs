/*
 * Plays the tournament and card minigames end to end. Each test loads a level scene with a fresh
 * game controller and profile, and builds that scene's objects inside the sceneLoaded callback. It
 * then drives mouse, key and frame input through Host and checks the panel texts, the stored level
 * stats and the scene that Continue moves to. BuildTournament wires a TournamentControoller to its
 * riders, layers, sprite sets, hit zones and opening dialog. ReadDialog has to come before the
 * first Round, because the start panel stays hidden while the dialog is up. Round plays one round
 * from the start panel to the end panel and returns the opponent's name, which the tests compare
 * with the winner and the final loser list.
 */
using System;
using System.Linq;
using CardGame;
using game;
using tournament;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Example.LevelScene;

namespace Game.Tests
{
    // The two minigames, each scene built as its scene file holds it and loaded as a map button loads a level.
    [Collection("engine")]
    public class MinigamesTests : EngineTest
    {
        /// <summary>
        /// Screen points that Round moves the mouse to before the aiming click. With the default
        /// centred pivot, the zones set below span head x 450–550, y 550–650; shield x 370–470, y
        /// 400–600; body x 425–575, y 300–500. So HeadAim (500,620) falls only in the head,
        /// ShieldAim (400,450) only in the shield, BodyAim (520,400) only in the body, and the
        /// origin is in no zone.
        /// </summary>
        private static readonly Vector3 HeadAim = new Vector3(500, 620), ShieldAim = new Vector3(400, 450),
            BodyAim = new Vector3(520, 400), MissAim = Vector3.zero;

        /// <summary>
        /// Handles kept from BuildTournament for the tests to read and click.
        /// </summary>
        private class Tournament
        {
            public TournamentControoller Controller;
            public Transform Canvas;
            public CDialog Dialog;
            public Button DialogNext, Continue;
            /// <summary>
            /// Looks up a Text component by its path below the canvas. A path that does not exist
            /// ends in a null reference, because Find returns null.
            /// </summary>
            public string Text(string path) => Canvas.Find(path).GetComponent<Text>().text;
        }

        /// <summary>
        /// One full click: the button is held down for one frame and released on the next, so the
        /// press and the release land in separate frames.
        /// </summary>
        private static void MouseClick()
        {
            Host.SetMouseButton(0, true);
            Host.Frame();
            Host.SetMouseButton(0, false);
            Host.Frame();
        }

        // The scene Level_{level} loaded with the player's profile; build makes its objects in sceneLoaded.
        private static void Load(int level, Action build)
        {
            // Each load starts from a new controller with one profile created, so stats written by
            // a level go to that profile.
            var game = CreateGameController();
            game.GetProfileManager().CreateProfile("Player");
            // The delegate is kept in a variable so that the same instance can be removed below.
            // Otherwise, later scene loads in the same run would call build again.
            UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => build();
            SceneManager.sceneLoaded += onLoaded;
            // Level 7 loads the scene "Level_7".
            SceneManager.LoadScene("Level_" + level);
            // LoadScene finishes on the next frame, so the handler must stay subscribed until this
            // frame has run.
            Host.Frame();
            SceneManager.sceneLoaded -= onLoaded;
        }

        /// <summary>
        /// Creates the last segment of a slash-separated path with the given components, under any
        /// earlier segments. Earlier segments are reused when a child of that name exists and
        /// created when missing. For example, "Start/.../Head" and then "Start/.../Head/Body" share
        /// every object down to Head, and the second call adds only Body. The last segment is
        /// always newly created, so the same path given twice yields two siblings.
        /// </summary>
        private static GameObject Path(Transform parent, string path, params Type[] components)
        {
            var names = path.Split('/');
            foreach (var name in names.Take(names.Length - 1))
                parent = (parent.Find(name) ?? Child(name, parent).transform);
            return Child(names.Last(), parent, components);
        }

        /// <summary>
        /// Returns count distinct Sprite instances; only the array length and identity matter here.
        /// </summary>
        private static Sprite[] Sprites(int count) => Enumerable.Range(0, count).Select(i => new Sprite()).ToArray();

        // The dialog read to its end, and the start panel of the first round up.
        private static void ReadDialog(Tournament t)
        {
            // The dialog's first child is the "panel" object that BuildTournament places under it.
            var panel = t.Dialog.transform.GetChild(0).gameObject;
            Until(() => panel.activeSelf);
            // Next is clicked until the dialog hides its panel; the loop has no limit of its own.
            while (panel.activeSelf)
                Click(t.DialogNext.gameObject);
            // Once the dialog is done, the first round's start panel must come up.
            Until(() => t.Canvas.Find("Start").gameObject.activeSelf);
        }

        // A round as the player rides it: the start click, spurs while the horses speed up, and a click aimed at the
        // opponent in the slow motion (none: the riders meet with the mouse resting there). Gives the opponent's name.
        private static string Round(Tournament t, Vector3 aim, bool click = true)
        {
            // Waits for the start panel of the coming round, which is also the state that
            // ReadDialog leaves behind.
            Until(() => t.Canvas.Find("Start").gameObject.activeSelf);
            // The start message reads as the player's name followed by " versus " and the
            // opponent, so the remainder after that prefix is the opponent's name.
            var opponent = t.Text("Start/panel_background/panel_body/message/Head/Body").Substring("John versus ".Length);
            // The hint showing "Click!" is the cue that spurring may begin.
            Until(() => t.Canvas.Find("Hint").gameObject.activeSelf && t.Text("Hint/text") == "Click!");
            // Ten clicks are the spurs. The tests below show that this count gives a speed that
            // wins on the head or the body, but not on the head through the shield.
            for (var i = 0; i < 10; i++)
                MouseClick();
            // The mouse is placed before the hit panel opens. An unclicked round is therefore
            // decided with the mouse resting on this point.
            Host.SetMousePosition(aim);
            Until(() => t.Controller.HitPanel.gameObject.activeSelf);
            if (click)
                MouseClick();
            Until(() => t.Canvas.Find("End").gameObject.activeSelf);
            // By the time the end panel shows, the aiming panel must be closed again.
            Assert.False(t.Controller.HitPanel.gameObject.activeSelf);
            return opponent;
        }

        private static Tournament BuildTournament()
        {
            var root = new GameObject("Tournament");
            // The root stays inactive while its fields are filled, so the controller's Awake and
            // OnEnable run only when the root is activated at the end, with everything already in
            // place.
            root.SetActive(false);
            var t = new Tournament { Controller = root.AddComponent<TournamentControoller>() };
            var c = t.Controller;
            c.GGName = "John";
            c.StartDistance = 1f;
            // Two layer speeds; the loop below makes one sprite layer per speed on each side, so
            // their counts match.
            c.multiplierLayerSpeed = new[] { 1f, 0.5f };
            foreach (var side in new[] { "left", "right" })
            {
                var layers = Child(side, root.transform).transform;
                foreach (var speed in c.multiplierLayerSpeed)
                    Child("layer", layers, typeof(SpriteRenderer));
            }
            // Makes a rider object holding a horse and a knight, each with an Animator. It returns
            // the knight and hands out the horse through the out parameter.
            Animator Rider(string name, out Animator horse)
            {
                var rider = Child(name, root.transform).transform;
                horse = Child("horse", rider, typeof(Animator)).GetComponent<Animator>();
                return Child("knight", rider, typeof(Animator)).GetComponent<Animator>();
            }
            c.knightLeft = Rider("Player", out c.horseLeft);
            c.knightRight = Rider("Opponent", out c.horseRight);
            c.powermeter = Child("powermeter", root.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            // Sprite sets of fixed sizes: two per horse part, three per knight head and shield,
            // and one spear.
            c.HorseHeads = Sprites(2);
            c.HorseLeg = Sprites(2);
            c.Blanket = Sprites(2);
            c.KnightHeads = Sprites(3);
            c.KnightShild = Sprites(3);
            c.KnightSpears = Sprites(1);
            // Nine empty audio clip slots.
            c.AudioClips = new AudioClip[9];
            c.Bubble = Child("Bubble", root.transform, typeof(Animation)).GetComponent<Animation>();
            Child("text", c.Bubble.transform, typeof(Text));

            t.Canvas = Child("Canvas", root.transform, typeof(Canvas)).transform;
            Child("Center", t.Canvas);
            // The hint object is the parent of its "text" child; its two mouse icons go under it.
            var hint = Path(t.Canvas, "Hint/text", typeof(Text)).transform.parent;
            Path(hint, "Mouse/Left");
            Path(hint, "Mouse/Right");
            Path(t.Canvas, "Counter/text", typeof(Text));
            Path(t.Canvas, "Start/panel_background/panel_body/message/Head", typeof(Text));
            Path(t.Canvas, "Start/panel_background/panel_body/message/Head/Body", typeof(Text));
            foreach (var text in new[] { "Winer", "Body" })
                Path(t.Canvas, "End/panel_background/panel_body/message/" + text, typeof(Text));
            foreach (var text in new[] { "Winer", "WinCountContainer/WinCount", "Losers", "TotalPoints" })
                Path(t.Canvas, "Final/panel_background/panel_body/Final/" + text, typeof(Text));
            // The final panel gets a MinigameResult, and its Continue button calls that result's
            // Continue. The first test follows this path to the loading scene.
            var result = t.Canvas.Find("Final").gameObject.AddComponent<MinigameResult>();
            t.Continue = Path(t.Canvas, "Final/panel_background/panel_body/Continue", typeof(Button)).GetComponent<Button>();
            t.Continue.onClick.AddListener(result.Continue);
            // All six canvas panels start hidden; the tests wait for the controller to show each
            // one.
            foreach (var panel in new[] { "Center", "Hint", "Counter", "Start", "End", "Final" })
                t.Canvas.Find(panel).gameObject.SetActive(false);

            // The opponent as the aiming panel shows him: the head half behind the top of the shield, the body below.
            var hitPanel = Child("HitPanel", t.Canvas);
            c.HitPanel = hitPanel.AddComponent<HitPanelControl>();
            // Places a named zone under the hit panel at a screen position, with the given size.
            RectTransform Zone(string name, float x, float y, float width, float height)
            {
                var zone = Child(name, hitPanel.transform, typeof(RectTransform)).GetComponent<RectTransform>();
                zone.position = new Vector3(x, y);
                zone.sizeDelta = new Vector2(width, height);
                return zone;
            }
            c.HitPanel.Head = Zone("Head", 500, 600, 100, 100);
            c.HitPanel.Shild = Zone("Shild", 420, 500, 100, 200);
            c.HitPanel.Body = Zone("Body", 500, 400, 150, 200);
            // The hit panel starts hidden; Round waits for it to appear before aiming.
            hitPanel.SetActive(false);

            // The dialog the tournament opens with, as a level's.
            var dialog = Child("Dialog", t.Canvas);
            var dialogPanel = Child("panel", dialog.transform);
            t.Dialog = dialog.AddComponent<CDialog>();
            // Sets the dialog's private fields by name for each side. "Left" becomes "_leftPanel",
            // "_persLeft" and "_textLeft", so these strings must match CDialog's fields.
            foreach (var side in new[] { "Left", "Right" })
            {
                var sidePanel = Child(side, dialogPanel.transform, typeof(RectTransform));
                Set(t.Dialog, "_" + side.ToLower() + "Panel", sidePanel);
                Set(t.Dialog, "_pers" + side, Child("pers", sidePanel.transform, typeof(Image)).GetComponent<Image>());
                Set(t.Dialog, "_text" + side, Child("text", sidePanel.transform, typeof(Text)).GetComponent<Text>());
            }
            t.DialogNext = Child("next", dialogPanel.transform, typeof(Button)).GetComponent<Button>();
            // The Next button advances the dialog, and ReadDialog clicks it.
            t.DialogNext.onClick.AddListener(t.Dialog.Next);
            // Two dialog sprites on the root, for the opening dialog.
            root.AddComponent<InGameDialog>().DialogSprites = Sprites(2);
            // Activating the root is what starts the controller and the dialog.
            root.SetActive(true);
            return t;
        }

        [Fact]
        public void TournamentOfThreeRoundsEndsWithTheWinnerTheRoundsWonAndThePointsKept()
        {
            Tournament t = null;
            // The builder is assigned inside the load callback, so it stays null until Load has
            // run its frame.
            Load(7, () => t = BuildTournament());
            // The dialog comes first and holds the tournament until it is read.
            Host.Run(2f);
            // Single fails unless exactly one of the dialog's texts is active.
            Assert.Equal("D7_Start_1", t.Dialog.GetComponentsInChildren<Text>().Single(x => x.gameObject.activeInHierarchy).text);
            Assert.False(t.Canvas.Find("Start").gameObject.activeSelf);
            ReadDialog(t);

            // The head hit after ten spurs wins, with 7500 points.
            var first = Round(t, HeadAim);
            Assert.Equal("John", t.Text("End/panel_background/panel_body/message/Winer"));
            Assert.Equal("Points: 7500", t.Text("End/panel_background/panel_body/message/Body"));
            // A click on nothing loses the round: the opponent is the winner and the points line
            // is empty.
            var second = Round(t, MissAim);
            Assert.Equal(second, t.Text("End/panel_background/panel_body/message/Winer"));
            Assert.Equal("", t.Text("End/panel_background/panel_body/message/Body"));
            var third = Round(t, HeadAim);
            Until(() => t.Canvas.Find("Final").gameObject.activeSelf);

            const string final = "Final/panel_background/panel_body/Final/";
            Assert.Equal("John", t.Text(final + "Winer"));
            Assert.Equal("2", t.Text(final + "WinCountContainer/WinCount"));
            // The final panel lists only the opponents beaten, in round order, each line ending in
            // a carriage return and line feed. The second opponent is missing because that round
            // was lost.
            Assert.Equal($"1. {first}\r\n2. {third}\r\n", t.Text(final + "Losers"));
            // The total is the sum of the two won rounds: 7500 + 7500 = 15000.
            Assert.Equal("Total points: 15000", t.Text(final + "TotalPoints"));
            // Kept as the level's stats: the map's button of level 7 shows it done.
            var stats = GameController.Instance.Profile.GetLevelStats(7);
            // The tournament result is kept as level 7's stats: medal 1 with best score 15000.
            Assert.Equal((1, 15000), (stats.Medal, stats.BestScore));
            Sprite open = new Sprite(), done = new Sprite();
            var button = new GameObject("Level_7", typeof(Image), typeof(Button)).AddComponent<MapButton>();
            button.LevelNumber = 7;
            button.MiniGameType = MINIGAME_TYPE.MG_TOURNAMENT;
            // Medal 0 maps to the open sprite and medal 1 to the done one. After Init, the button
            // must show the done sprite, since level 7 now has medal 1.
            button.MedalToSprite = new LvlMedalToBtnSprite { { 0, open }, { 1, done } };
            button.Init();
            Assert.Same(done, button.GetComponent<Image>().sprite);
            // Its Continue leaves for the map, through the loading scene.
            Click(t.Continue.gameObject);
            Host.Frame();
            // Continue goes first to the loading scene and names the map as the scene that
            // follows.
            Assert.Equal(("LoadingScene", "MapScene"), (SceneManager.GetActiveScene().name, GameController.Instance.GetSceneManager().NextScene));
        }

        [Fact]
        public void RoundIsDecidedByWhereTheSpearHitsAndHowFastThePlayerRides()
        {
            Tournament t = null;
            Load(7, () => t = BuildTournament());
            ReadDialog(t);
            // Never aimed: the riders meet with the mouse on the body, a win at a good speed.
            Round(t, BodyAim, click: false);
            Assert.Equal("John", t.Text("End/panel_background/panel_body/message/Winer"));
            Assert.Equal("Points: 5000", t.Text("End/panel_background/panel_body/message/Body"));
            // The head through the shield wins only at a great speed.
            var opponent = Round(t, new Vector3(460, 575));
            Assert.Equal(opponent, t.Text("End/panel_background/panel_body/message/Winer"));
            // The shield alone loses.
            opponent = Round(t, ShieldAim);
            Assert.Equal(opponent, t.Text("End/panel_background/panel_body/message/Winer"));
            Until(() => t.Canvas.Find("Final").gameObject.activeSelf);
            // After one round won and two lost, the count shown is 2 and the total points line is
            // empty.
            Assert.Equal("2", t.Text("Final/panel_background/panel_body/Final/WinCountContainer/WinCount"));
            Assert.Equal("", t.Text("Final/panel_background/panel_body/Final/TotalPoints"));
        }

        [Fact]
        public void CheatKeyEndsTheTournamentWonInThreeRounds()
        {
            Tournament t = null;
            Load(7, () => t = BuildTournament());
            ReadDialog(t);
            // The opponent is read from the first start panel, before the cheat ends the
            // tournament.
            var opponent = t.Text("Start/panel_background/panel_body/message/Head/Body").Substring("John versus ".Length);
            // Keypad Enter finishes the tournament at once, as three rounds won.
            PressKey(KeyCode.KeypadEnter);

            const string final = "Final/panel_background/panel_body/Final/";
            Assert.True(t.Canvas.Find("Final").gameObject.activeSelf);
            Assert.Equal("John", t.Text(final + "Winer"));
            Assert.Equal("3", t.Text(final + "WinCountContainer/WinCount"));
            // Only the first loser line is checked exactly; the rest of the list is not compared.
            Assert.StartsWith($"1. {opponent}\r\n2. ", t.Text(final + "Losers"));
            // The cheat awards no points, yet level 7 is still marked with medal 1.
            Assert.Equal("Total points: 0", t.Text(final + "TotalPoints"));
            Assert.Equal(1, GameController.Instance.Profile.GetLevelStats(7).Medal);
            // No round goes on.
            Host.Run(5f);
            Assert.False(t.Canvas.Find("Counter").gameObject.activeSelf);
        }

        [Fact]
        public void CardGameIsWonByPairsOfTheSameSpriteAfterAWrongPair()
        {
            CardGameController game = null;
            Load(9, () =>
            {
                var root = new GameObject("Cards");
                // The root is kept inactive until the sprites, cards and result panel are set,
                // then activated at the end.
                root.SetActive(false);
                game = root.AddComponent<CardGameController>();
                // Two pictures that look alike but are not the same sprite.
                game.Sprites = new[] { new Sprite { name = "sun" }, new Sprite { name = "sun" } };
                // Four cards make two pairs; the assertion below expects two cards for each
                // sprite.
                for (var i = 0; i < 4; i++)
                {
                    var card = Child("card", root.transform, typeof(Image)).AddComponent<Card>();
                    card.RotationSpeed = 2f;
                    card.ClickEffect = new UnityEvent();
                    Child("Photo", card.transform, typeof(Image));
                }
                var result = Child("Result", root.transform);
                game.ResultPanel = result.AddComponent<MinigameResult>();
                Child("Continue", result.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(game.ResultPanel.Continue);
                result.SetActive(false);
                root.SetActive(true);
            });
            // One more frame lets the controller deal the sprites to the cards.
            Host.Frame();
            var cards = game.GetComponentsInChildren<Card>();
            Image Photo(Card card) => card.transform.Find("Photo").GetComponent<Image>();
            // Comparison on UnityEngine.Object is by instance, so a card with one "sun" never
            // counts as a match for the other.
            var a = cards.Where(c => Photo(c).sprite == game.Sprites[0]).ToArray();
            var b = cards.Where(c => Photo(c).sprite == game.Sprites[1]).ToArray();
            Assert.Equal((2, 2), (a.Length, b.Length));
            // Every photo starts hidden, so each card is face down.
            Assert.All(cards, c => Assert.False(Photo(c).enabled));

            // A wrong pair is shown for its flip, then turned back and can be opened again.
            Host.SendMouse(a[0].gameObject, "OnMouseUp");
            Host.SendMouse(b[0].gameObject, "OnMouseUp");
            // After 0.4 seconds, both photos are showing.
            Host.Run(0.4f);
            Assert.True(Photo(a[0]).enabled && Photo(b[0]).enabled);
            // A second later, the two cards are still present but face down again.
            Host.Run(1f);
            Assert.True(a[0].gameObject.activeSelf && b[0].gameObject.activeSelf);
            Assert.False(Photo(a[0]).enabled || Photo(b[0]).enabled);

            // Each true pair is opened; after 0.6 seconds, both of its cards are gone.
            foreach (var pair in new[] { a, b })
            {
                Host.SendMouse(pair[0].gameObject, "OnMouseUp");
                Host.SendMouse(pair[1].gameObject, "OnMouseUp");
                Host.Run(0.6f);
                Assert.False(pair[0].gameObject.activeSelf || pair[1].gameObject.activeSelf);
            }
            // With all cards removed, the result panel is shown and level 9 gets medal 1.
            Assert.True(game.ResultPanel.gameObject.activeSelf);
            Assert.Equal(1, GameController.Instance.Profile.GetLevelStats(9).Medal);
            // Its Continue leaves for the cartoon the map set for after this level.
            var scenes = GameController.Instance.GetSceneManager();
            // The cartoon set to play after the level decides where Continue leads.
            scenes.AfterLevelCartoonScene = "Cartoon_5";
            Click(game.ResultPanel.transform.Find("Continue").gameObject);
            Host.Frame();
            // As on the map route, the loading scene comes first, with the cartoon named as the
            // next scene.
            Assert.Equal(("LoadingScene", "Cartoon_5"), (scenes.GetActiveSceneName(), scenes.NextScene));
        }
    }
}
