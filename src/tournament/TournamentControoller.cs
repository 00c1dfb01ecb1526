/*
 * Runs a three-round jousting minigame against generated opponents. Start begins the music and
 * TournamentStart, which builds shuffled name and sprite tables and then runs TournamentSequence.
 * Each round yields into the next until fightCount rounds are played, and ShowGameResults then
 * fills the final panel. A round goes through a reset, an intro panel, a countdown, click-driven
 * acceleration, automatic closing, slow-motion targeting, and scoring from LastHit. Speeds,
 * distances, win flags and the timescale are shared fields that the per-round helpers read and
 * write in this order.
 */
namespace tournament
{
    using game;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using CardGame;
    using System;
    using System.Collections;
    using System.Text;

    public class TournamentControoller : MonoBehaviour, ICheat
    {
		private enum SoundIndex
		{
            NONE = -1,
			HORSES = 0,
			CLICK_ON_TAGRET = 1,
			FALLEN_FROM_HORSE = 2,
			HIT_ON_SHILD = 3,
			LOSE = 4,
			SPEAR_TO_ARMOR_HIT = 5,
			START_BATTLE = 6,
			VICTORY = 7,
			TICK = 8
		}
        
        // SPRITEANIMATION
        private int speedId = Animator.StringToHash("speed");
        private int stopId = Animator.StringToHash("stop");
        private int runId = Animator.StringToHash("run");
        private string textureName = "_MainTex";

        // MUSIC
        [Header("MUSIC")]
        public string MusicClipName = "random";

        // GAMEPLAY
        private float normalSpeed = 6f;
        private float hightSpeed = 9f;
        public float SpeedLeft;
        public float SpeedRight;
        public float StartDistance;
        public float AccelerationTime;
        private float last_time_scale = 1f;

        // OBJECT
        public RectTransform powermeter;
        public Animator knightLeft;
        public Animator knightRight;
        public Animator horseLeft;
        public Animator horseRight;
        public HitMenuState LastHit;
        public HitPanelControl HitPanel;
        public Animation Bubble;

        // Сприты
        public string GGName;
        public Sprite[] HorseHeads;
        public Sprite[] HorseLeg;
        public Sprite[] HorseReins;
        public Sprite[] HorseTail;
        public Sprite[] Blanket;
        public Sprite[] KnightHeads;
        public Sprite[] KnightShild;
        public Sprite[] KnightSpears;

        // Звуки
        public AudioClip[] AudioClips;
        

        private string[] knightNames;
        private string[] knightSecondNames;
        /// <summary>
        /// Shuffled horse indices; one entry picks the same index in both HorseHeads and HorseLeg,
        /// so a horse's head and legs match.
        /// </summary>
        private int[] horseRemap;

        public float[] multiplierLayerSpeed;     // скоросты отображения слоёв на фоне
        private Material[] RightLayers;
        private Material[] LeftLayers;
        /// <summary>
        /// Each rider's remaining distance to the meeting point; MoveStep lowers both by speed
        /// times frame time, and SpritePositionSet turns them into background scroll.
        /// </summary>
        private float leftCurentDistance;
        private float rightCurentDistance;
        /// <summary>
        /// Extra offset applied only to background layer 0; resetParams sets it to (0, 10), and the
        /// closing phase replaces it with the computed meeting point.
        /// </summary>
        private Vector2 ZeroOffset;
        private int layerCount;
        private int fightCount;
        private int fightNumber;    // Текущий раунд
        private int lastLose;       // Номер боя, в котором игрок проиграл; 0-не проигрывал
        private int winCount;
        private bool[] wins;        // Массив выигранных раундов
        private int totalPoints;    // Набранные очки за игру
        private float difficultyTimeScale;

        GameController _gc;
        private TextReplaceController _textReplaceController;


        void Awake()
        {
            // Cached in Awake so Start and later steps can use the sound manager and the text
            // controller.
            _gc = GameController.Instance;
            _textReplaceController = _gc.GetTextReplaceController();
        }

        // Use this for initialization
        void Start()
        {
            _gc.GetSoundManager().StartMusicClip(MusicClipName);

            StartCoroutine(TournamentStart());
        }

        public IEnumerator TournamentStart()
        {
            // Resets the timescale so the tournament starts at normal speed.
            Time.timeScale = 1;

            // GGName starts as a text key and is replaced with its resolved text.
            this.GGName = _textReplaceController.GetTextByKey(this.GGName);

            // Makes 45 keys per name part (sir_1 to sir_45 and sec_1 to sec_45); they are shuffled
            // below and resolved through the text controller only when displayed.
            knightNames = new string[45];
            knightSecondNames = new string[45];
            for (int i = 0; i < this.knightNames.Length; i++)
            {
                knightNames[i] = "sir_" + (i + 1).ToString();
                knightSecondNames[i] = "sec_" + (i + 1).ToString();
            }


            this.layerCount = this.multiplierLayerSpeed.Length;
            this.RightLayers = new Material[this.layerCount];
            this.LeftLayers = new Material[this.layerCount];

            Transform leftLayer = transform.Find("left");
            Transform rightLayer = transform.Find("right");


            // Layer i of each side is the i-th child of the left or right object, so both need at
            // least multiplierLayerSpeed.Length children.
            for (int i = 0; i < this.layerCount; i++)
            {
                this.LeftLayers[i] = leftLayer.GetChild(i).GetComponent<Renderer>().material;
                this.RightLayers[i] = rightLayer.GetChild(i).GetComponent<Renderer>().material;
            }
            this.ZeroOffset = new Vector2(0, 10);

            horseRemap = new int[HorseHeads.Length];
            for (int i = 0; i < horseRemap.Length; i++) { horseRemap[i] = i; }  
            
            // int.MaxValue makes MixFirstN shuffle each whole array in place, giving a new
            // opponent order and look for each tournament.
            horseRemap = this.MixFirstN(horseRemap, int.MaxValue);
            this.knightNames = this.MixFirstN(this.knightNames, int.MaxValue);
            this.knightSecondNames = this.MixFirstN(this.knightSecondNames, int.MaxValue);
            this.Blanket = this.MixFirstN(this.Blanket, int.MaxValue);
            this.KnightHeads = this.MixFirstN(this.KnightHeads, int.MaxValue);
            this.KnightShild = this.MixFirstN(this.KnightShild, int.MaxValue);
            this.KnightSpears = this.MixFirstN(this.KnightSpears, int.MaxValue);

            this.fightCount = 3;
            this.lastLose = 0;
            this.winCount = 0;
            this.totalPoints = 0;
            this.fightNumber = 1; // Текущий раунд
            // fightNumber is 1-based, so round n's flag is wins[n - 1].
            this.wins = new bool[this.fightCount];


            GetComponent<InGameDialog>().StartInGameDialog();

            yield return new WaitForSeconds(0.2f);

            // Runs every round: TournamentSequence yields into itself for the next one, so this
            // returns only after the last round.
            yield return this.TournamentSequence();

            ShowGameResults();


        }


        /// <summary>
        /// Start Round
        /// </summary>
        /// <returns></returns>
        private IEnumerator TournamentSequence()
        {
            this.resetParams();

            knightLeft.Play("stop");
            horseLeft.Play("stop");
            knightRight.Play("stop");
            horseRight.Play("stop");

            // The Center element is shown during the run-up and hidden once the riders meet.
            transform.Find("Canvas").Find("Center").gameObject.SetActive(true);

            SetEnemyColors();


            yield return ShowStartPanel();

            yield return CountDown();


            this.StartSound(SoundIndex.START_BATTLE);

            this.ShowHint("Click!", MouseClick.both);

            // Waits for a release of either mouse button to start the run-up; the extra yield null
            // moves past that frame, so AccelerationStep does not count the same release.
            while (!Input.GetMouseButtonUp(1) && !Input.GetMouseButtonUp(0))
            {
                yield return new WaitForSeconds(0);
            }
            yield return null;


            knightLeft.Play("run");
            horseLeft.Play("run");
            knightRight.Play("run");
            horseRight.Play("run");

            this.StartSound(SoundIndex.HORSES);
            // The run-up lasts AccelerationTime seconds (3 from resetParams); AccelerationStep
            // counts it down.
            while (this.AccelerationTime > 0)
            {
                this.AccelerationStep();
                this.MoveStep();
                this.SpritePositionSet();

                yield return new WaitForSeconds(0);
            }
            // ИСПЫТАНИЕ

            // Преходит к финальной стадии: 
            // правого всадника как бы притягивает к левому;
            // оба всадника выезжают за экран автоматически
            this.ShowHint("NotClick");

            // Time until the riders meet at current speeds; dist is where the left rider will be
            // then, used as layer 0's offset. Distances 10 and 10 at speeds 0.5 and 0.5 give time
            // 20 and dist 0.
            float time = (this.leftCurentDistance + this.rightCurentDistance) / (this.SpeedLeft + this.SpeedRight);
            float dist = this.leftCurentDistance - time * this.SpeedLeft;
            this.ZeroOffset = new Vector2(dist, 0f);
            // Same as leftCurentDistance + rightCurentDistance > 0: keeps moving until the two
            // remaining distances add up to zero.
            while (-this.leftCurentDistance < this.rightCurentDistance)
            {
                this.MoveStep();
                this.SpritePositionSet();

                yield return new WaitForSeconds(0);
            }
            // Re-centres the distances symmetrically around the meeting point before the
            // background freezes.
            float realDistance = (-this.leftCurentDistance + this.rightCurentDistance) / 2; // Реальное расстояние между всадниками
            this.leftCurentDistance = -realDistance;
            this.rightCurentDistance = realDistance;
            transform.Find("Canvas").Find("Center").gameObject.SetActive(false);
            this.SpritePositionSet();
            yield return new WaitForSeconds(0);

            // Switches from background scrolling to moving the rider objects across the screen at
            // a much higher pace; the boosted SpeedLeft is also what the normalSpeed and
            // hightSpeed checks compare against.
            this.SpeedLeft *= 12f;
            this.SpeedRight *= 12f;

            // Screen gap still to close; the first 4.1 units play at normal time.
            float distance = 8.1f;
            while (distance > 4)
            {

                distance -= this.MoveOverScreenStep(FightResult.NONE);
                yield return new WaitForSeconds(0);
            }
            // Slow motion for aiming, slower as SpeedLeft rises: SpeedLeft 5.5 gives 1 / (5 * 5) =
            // 0.04.
            Time.timeScale = 1 / ((this.SpeedLeft - 0.5f) * 5);

            this.LastHit = HitMenuState.TARGETING;

            this.HitPanel.gameObject.SetActive(true);
            this.ShowHint("Targeting", MouseClick.both);

            // Ends when the gap is closed or LastHit leaves TARGETING; nothing inside this loop
            // changes LastHit.
            while (distance > 0 && this.LastHit == HitMenuState.TARGETING)
            {
                distance -= this.MoveOverScreenStep(FightResult.NONE);
                yield return new WaitForSeconds(0);
            }

            this.StartSound(SoundIndex.CLICK_ON_TAGRET);
            Time.timeScale = 1;

            this.HideHint();

            // Finishes the approach at normal time, so contact happens at full speed.
            while (distance > 0)
            {
                distance -= this.MoveOverScreenStep(FightResult.NONE);
                yield return new WaitForSeconds(0);
            }
            // If no target was chosen during aiming, HitPanel.SetLastHit is called before the
            // result is derived.
            if (this.LastHit == HitMenuState.TARGETING)
            {
                this.HitPanel.SetLastHit();
            }

            FightResult result = this.FightResultByLastHit(this.LastHit);
            this.SoundByLastHit(this.LastHit);
            this.AnimateResult(result);

            this.pointsFromResult(result);
            // Treats FightResult values before LEFT_FALL as player wins. Reordering that enum changes
            // who wins a round.
            this.wins[this.fightNumber - 1] = result < FightResult.LEFT_FALL;
            if (this.wins[this.fightNumber - 1])
            {
                this.winCount++;
            }
            else
            {
                this.lastLose = this.fightNumber;
            }

            // moveAway keeps carrying the riders apart while the bubble and the panels show; it is
            // stopped before the next round and left running after the last one.
            Coroutine animation = this.StartCoroutine(this.moveAway(result));
            this.ShowBubble(this.LastHit, this.SpeedLeft);

            float timeToKnightFall = 0.5f;
            yield return new WaitForSeconds(timeToKnightFall);

            if (result == FightResult.LEFT_FALL || result == FightResult.RIGHT_FALL)
            {
                StartSound(SoundIndex.FALLEN_FROM_HORSE);
            }

            // The two waits add up to 2 seconds, with the fall sound at 0.5 s.
            yield return new WaitForSeconds(2 - timeToKnightFall);
            Time.timeScale = 1;

            yield return ShowRoundEndPanel(result);

            this.fightNumber++;
            // Points are added only after the round-end panel has been shown.
            this.totalPoints += this.pointsFromResult(result);
            // Starts the next round through a nested yield; fightCount 3 means rounds 1 to 3.
            if (this.fightNumber <= this.fightCount)
            {
                this.StopCoroutine(animation);
                yield return this.TournamentSequence();
            }
        }

        private void ShowGameResults()
        {
            this.knightLeft.transform.parent.gameObject.SetActive(false);
            this.knightRight.transform.parent.gameObject.SetActive(false);
            // Окончание стадии. Вывод результатов 

            bool playerWins = this.winCount > this.fightCount / 2;
            // Uses integer division: with 3 fights, 3 / 2 is 1, so the player needs at least 2
            // wins.
            StartSound(playerWins ? SoundIndex.VICTORY : SoundIndex.LOSE);

            MinigameGameData gameData = new MinigameGameData
            {
                Score = this.totalPoints,
                LevelTime = 0f,
                Medal = 1,
                Win = playerWins,
                Counter1 = winCount,
                Type = MINIGAME_TYPE.MG_TOURNAMENT
            };
            MinigameResult result = this.transform.Find("Canvas").Find("Final").GetComponent<MinigameResult>();
            result.Show(gameData);

            // On a loss, the opponent of the last lost round is named the winner.
            string winer = playerWins ? this.GGName : GetEnemyName(this.lastLose);
            result.transform.Find("panel_background/panel_body/Final/Winer").GetComponent<Text>().text = winer;
            // Shows the winner's count: the player's wins, or the number of rounds the player
            // lost.
            result.transform.Find("panel_background/panel_body/Final/WinCountContainer/WinCount").GetComponent<Text>().text = (playerWins ? this.winCount : this.fightCount - this.winCount).ToString();
            
            // Финальный текст
            StringBuilder finalText = new StringBuilder();
            // Lists the opponents of won rounds, numbered by win rather than by round: wins {true,
            // false, true} gives "1. " with round 1's opponent and "2. " with round 3's.
            int rightWinCounter = 0;
            for (int i = 1; i <= this.fightCount; i++)
            {
                if (this.wins[i - 1])
                {
                    rightWinCounter += 1;
                    finalText.Append(rightWinCounter);
                    finalText.Append(". ");
                    finalText.Append(i == this.lastLose && !playerWins ? this.GGName : this.GetEnemyName(i));
                    finalText.Append("\r\n");

                }
            }
            result.transform.Find("panel_background/panel_body/Final/Losers").GetComponent<Text>().text = finalText.ToString();
            result.transform.Find("panel_background/panel_body/Final/TotalPoints").GetComponent<Text>().text =
                playerWins ? _textReplaceController.GetTextWithParameter<int>("TotalPoints", totalPoints) : "";
        }

        void SetEnemyColors()
        {
            // getSincPair with the 0-based round picks matching entries: round 2 uses
            // horseRemap[1] with Blanket[1], and KnightHeads[1] with KnightShild[1].
            Pair<int, Sprite> horsePair = this.getSincPair(this.horseRemap, this.Blanket, this.fightNumber - 1);
            Pair<Sprite, Sprite> knightPair = this.getSincPair(this.KnightHeads, this.KnightShild, this.fightNumber - 1);
            // The spear is picked at random each round, independent of the pairs above.
            Sprite spear = this.KnightSpears[UnityEngine.Random.Range(0, this.KnightSpears.Length)];

            SpriteRenderer[] spriteRenderers = this.horseRight.GetComponentsInChildren<SpriteRenderer>();

            // Sprites are assigned by child name: hoof and head substrings and the exact name
            // horse on the horse; exactly spear, exactly head and the shield substring on the
            // knight.
            for (int j = 0; j < spriteRenderers.Length; j++)
            {
                if (spriteRenderers[j].name.Contains("hoof"))
                {
                    spriteRenderers[j].sprite = this.HorseLeg[horsePair.First];
                }
                else if (spriteRenderers[j].name == "horse")
                {
                    spriteRenderers[j].sprite = horsePair.Second;
                }
                else if (spriteRenderers[j].name.Contains("head"))
                {
                    spriteRenderers[j].sprite = this.HorseHeads[horsePair.First];
                }
            }


            spriteRenderers = this.knightRight.GetComponentsInChildren<SpriteRenderer>();

            for (int j = 0; j < spriteRenderers.Length; j++)
            {
                if (spriteRenderers[j].name == "spear")
                {
                    spriteRenderers[j].sprite = spear;
                }
                else if (spriteRenderers[j].name == "head")
                {
                    spriteRenderers[j].sprite = knightPair.First;
                }
                else if (spriteRenderers[j].name.Contains("shield"))
                {
                    spriteRenderers[j].sprite = knightPair.Second;
                }
            }
        }

        private IEnumerator ShowRoundEndPanel(FightResult result)
        {
            Transform roundEndPanel = this.transform.Find("Canvas").Find("End");
            roundEndPanel.gameObject.SetActive(true);
            // lastLose equals fightNumber only when this round was just lost; otherwise the player
            // is named the winner.
            string name = this.lastLose != this.fightNumber ? this.GGName : this.GetEnemyName(this.fightNumber);

            roundEndPanel.Find("panel_background/panel_body/message/Winer").GetComponent<Text>().text = name;
            int points = pointsFromResult(result);
            roundEndPanel.Find("panel_background/panel_body/message/Body").GetComponent<Text>().text =
                points <= 0 ? "" : _textReplaceController.GetTextWithParameter<int>("Points", points);

            yield return new WaitForSeconds(3);
            roundEndPanel.gameObject.SetActive(false);
        }

        private IEnumerator CountDown()
        {
            GameObject count = this.transform.Find("Canvas").Find("Counter").gameObject;
            count.SetActive(true);
            Text countText = count.GetComponentInChildren<Text>();
            // Each number shows for one second with a tick, so the countdown takes 3 seconds.
            foreach (string i in new string[] { "3", "2", "1" })
            {
                countText.text = i;
                StartSound(SoundIndex.TICK);
                yield return new WaitForSeconds(1);
            }
            count.SetActive(false);
        }

        private IEnumerator ShowStartPanel()
        {
            Transform startPanel = this.transform.Find("Canvas").Find("Start");
            startPanel.gameObject.SetActive(true);
            // Gives, for example, "2/3" in the second round.
            string current = this.fightNumber.ToString() + "/" + this.fightCount.ToString();
            Transform head = startPanel.transform.Find("panel_background/panel_body/message/Head");
            head.GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<string>("RoyalTournament", current);
            
            string name = this.GetEnemyName(this.fightNumber);
            head.Find("Body").GetComponent<Text>().text = _textReplaceController.GetTextWithParameter<string>("JohnVS", name);

            yield return new WaitForSeconds(3);
            startPanel.gameObject.SetActive(false);
        }

        private void ShowBubble(HitMenuState lastHit, float speed)
        {
            this.Bubble.Play();
            string text = "";
            // Speed prefix: below 6 reads as weak, above 9 as strong, and in between there is
            // none.
            if (speed < this.normalSpeed)
            {
                text = _textReplaceController.GetText("%Weak_hit%") + " ";
            }
            else if (speed > this.hightSpeed)
            {
                text = _textReplaceController.GetText("%Strong_hit%") + " ";
            }
            switch (lastHit)
            {
                // MISS and HIT_SHILD replace the prefix; body and head hits append to it.
                case HitMenuState.MISS:
                    text = _textReplaceController.GetText("%Miss_hit%");
                    break;
                case HitMenuState.HIT_SHILD:
                    text = _textReplaceController.GetText("%Shild_hit%");
                    break;
                case HitMenuState.HIT_BODY:
                    text += _textReplaceController.GetText("%Body_hit%");
                    break;
                case HitMenuState.HIT_HEAD:
                    text += _textReplaceController.GetText("%Head_hit%");
                    break;
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    // Above hightSpeed the shield break text replaces the prefix; otherwise the
                    // shield text is appended to it.
                    if (speed > this.hightSpeed)
                    {
                        text = _textReplaceController.GetText("%Shild_break%");
                    }
                    else
                    {
                        text += _textReplaceController.GetText("%Shild_hit%");
                    }
                    break;
                case HitMenuState.TARGETING:
                    break;
            }
            this.Bubble.GetComponentInChildren<Text>().text = text;
        }

        /// <summary>
        /// Сбросить все переменные
        /// </summary>
        private void resetParams()
        {
            // Restores the 3-second run-up and zero speeds, which undoes the twelvefold boost from
            // the previous round.
            this.AccelerationTime = 3;
            this.ZeroOffset = new Vector2(0, 10);

            this.leftCurentDistance = this.StartDistance;
            this.rightCurentDistance = this.StartDistance;
            this.SpritePositionSet();

            // Puts the riders back at fixed start spots, because MoveOverScreenStep and moveAway
            // shifted them during the last round.
            this.knightRight.transform.parent.localPosition = new Vector3(6.65f, -2.67f, -0.86f);
            this.knightLeft.transform.parent.localPosition = new Vector3(-4.86f, -3.27f, -1.74f);

            this.horseRight.transform.localPosition = Vector3.zero;
            this.horseLeft.transform.localPosition = Vector3.zero;

            this.knightRight.transform.localPosition = new Vector3(0.24f, 0, -0.01f);
            this.knightLeft.transform.localPosition = new Vector3(0.24f, 0f, 0.01f);

            this.SpeedLeft = 0f;
            this.SpeedRight = 0f;
            // 90 degrees is the powermeter's zero-speed position; AccelerationStep subtracts 180
            // degrees per unit of SpeedLeft.
            this.powermeter.rotation = Quaternion.Euler(0, 0, 90);

        }

        /// <summary>
        /// Выезд всадников за пределы
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private IEnumerator moveAway(FightResult result)
        {
            // Keeps running until 200 units have been covered in total, yielding every frame.
            float distance = 0;
            while (distance > -200)
            {
                distance -= MoveOverScreenStep(result);
                yield return null;
            }

        }

        /// <summary>
        /// Only RIGHT_ results score; every other result, including NONE, is worth 0.
        /// </summary>
        private int pointsFromResult(FightResult result)
        {
            switch (result)
            {
                case FightResult.RIGHT_FALL:
                    return 7500;
                case FightResult.RIGHT_SHILD:
                    return 6000;
                case FightResult.RIGHT_SPEAR:
                    return 5000;
            }
            return 0;
        }

        private void ShowHint(string key, MouseClick mouseHint = MouseClick.none)
        {
            Transform hintPanel = this.transform.Find("Canvas").Find("Hint");
            hintPanel.gameObject.SetActive(true);
            hintPanel.GetComponentInChildren<Text>().text = _textReplaceController.GetTextByKey(key);
            Transform MouseIndicator = hintPanel.Find("Mouse");
            // Shows the mouse picture only when a button hint is requested, then shows only the
            // requested buttons.
            MouseIndicator.gameObject.SetActive(!(mouseHint == MouseClick.none));

            if (mouseHint != MouseClick.none)
            {
                MouseIndicator.Find("Left").gameObject.SetActive(mouseHint == MouseClick.left || mouseHint == MouseClick.both);
                MouseIndicator.Find("Right").gameObject.SetActive(mouseHint == MouseClick.right || mouseHint == MouseClick.both);
            }

        }

        private void HideHint()
        {
            this.transform.Find("Canvas").Find("Hint").gameObject.SetActive(false);
        }

        /// <summary>
        /// Увеличивает скорости горизонта в зависимости от нажатий. Устанавливает параметры Animator'а
        /// </summary>
        private void AccelerationStep()
        {
            this.AccelerationTime -= Time.deltaTime;
            // Each frame with a mouse release adds 0.016, plus a steady 0.155 per second; over the
            // 3-second run-up the steady part alone adds about 0.465.
            this.SpeedLeft += (Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(0) ? 0.016f : 0f) + Time.deltaTime * 0.62f / 4;
            // The opponent gains a random amount from 0 to 0.35 per second, about 0.175 per second
            // on average.
            this.SpeedRight += UnityEngine.Random.Range(0f, Time.deltaTime * 0.7f) / 2;

            this.knightLeft.SetFloat(this.speedId, this.SpeedLeft);
            this.horseLeft.SetFloat(this.speedId, this.SpeedLeft);
            this.knightRight.SetFloat(this.speedId, this.SpeedRight);
            this.horseRight.SetFloat(this.speedId, this.SpeedRight);

            // SpeedLeft 0.5 turns the needle from 90 to 0 degrees.
            this.powermeter.rotation = Quaternion.Euler(0, 0, 90 - this.SpeedLeft * 180);
        }

        private void MoveStep()
        {
            this.leftCurentDistance -= this.SpeedLeft * Time.deltaTime;
            this.rightCurentDistance -= this.SpeedRight * Time.deltaTime;
        }

        private void SpritePositionSet()
        {
            // Layer 0 also carries ZeroOffset; the right side starts one texture width over and
            // scrolls the opposite way as its distance falls.
            float width = RightLayers[0].GetTextureScale(textureName).x;
            this.LeftLayers[0].SetTextureOffset(textureName, ZeroOffset + new Vector2(-this.leftCurentDistance * this.multiplierLayerSpeed[0], 0));
            this.RightLayers[0].SetTextureOffset(textureName, ZeroOffset + new Vector2(width + this.rightCurentDistance * this.multiplierLayerSpeed[0], 0));

            // Layers from 1 upward use their own multipliers without ZeroOffset, so they scroll at
            // different rates.
            for (int i = 1; i < this.layerCount; i++)
            {
                width = RightLayers[i].GetTextureScale(textureName).x;
                this.LeftLayers[i].SetTextureOffset(textureName, new Vector2(-this.leftCurentDistance * this.multiplierLayerSpeed[i], 0));
                this.RightLayers[i].SetTextureOffset(textureName, new Vector2(width + this.rightCurentDistance * this.multiplierLayerSpeed[i], 0));
            }

        }

        private float MoveOverScreenStep(FightResult result)
        {
            float distanceLeft = this.SpeedLeft * Time.deltaTime;
            float distanceRight = this.SpeedRight * Time.deltaTime;

            // A side that fell moves only its horse and leaves the knight in place; otherwise the
            // knight's parent moves. The left side moves in +x and the right side in -x.
            if (result != FightResult.LEFT_FALL)
            {
                this.knightLeft.transform.parent.position += new Vector3(distanceLeft, 0, 0);
            }
            else
            {
                this.horseLeft.transform.position += new Vector3(distanceLeft, 0, 0);
            }

            if (result != FightResult.RIGHT_FALL)
            {
                this.knightRight.transform.parent.position -= new Vector3(distanceRight, 0, 0);
            }
            else
            {
                this.horseRight.transform.position -= new Vector3(distanceRight, 0, 0);
            }

            // Returns the combined gap closed this frame, which callers subtract from their
            // remaining distance.
            return distanceLeft + distanceRight;
        }

        private FightResult FightResultByLastHit(HitMenuState hit)
        {
            switch (hit)
            {
                case HitMenuState.MISS:
                    return FightResult.LEFT_FALL;
                case HitMenuState.HIT_SHILD:
                    return FightResult.LEFT_SPEAR;
                case HitMenuState.HIT_BODY:
                    // The thresholds compare against the boosted SpeedLeft: HIT_BODY at 7 is not
                    // below 6, so it gives RIGHT_SPEAR; HIT_HEAD at 10 gives RIGHT_FALL.
                    return (this.normalSpeed > this.SpeedLeft) ? FightResult.LEFT_SHILD : FightResult.RIGHT_SPEAR;
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    return (this.hightSpeed > this.SpeedLeft) ? FightResult.LEFT_SPEAR : FightResult.RIGHT_SHILD;
                case HitMenuState.HIT_HEAD:
                    return (this.normalSpeed > this.SpeedLeft) ? FightResult.RIGHT_SPEAR : FightResult.RIGHT_FALL;
                // TARGETING and any other unlisted state count as RIGHT_FALL.
                default:
                    return FightResult.RIGHT_FALL;
            }
        }

        private void SoundByLastHit(HitMenuState hit)
        {
            // MISS and TARGETING play no hit sound.
            switch (hit)
            {
                case HitMenuState.HIT_SHILD:
                case HitMenuState.HIT_HEAD_THROUGH_SHILD:
                    this.StartSound(SoundIndex.HIT_ON_SHILD);
                    break;
                case HitMenuState.HIT_BODY:
                case HitMenuState.HIT_HEAD:
                    this.StartSound(SoundIndex.SPEAR_TO_ARMOR_HIT);
                    break;
            }
        }

        private void AnimateResult(FightResult result)
        {
            switch (result)
            {
                case FightResult.RIGHT_FALL:
                    this.knightRight.Play("fall");
                    break;
                case FightResult.RIGHT_SHILD:
                    this.knightRight.Play("shild");
                    break;
                case FightResult.RIGHT_SPEAR:
                    this.knightRight.Play("spear");
                    break;
                case FightResult.LEFT_FALL:
                    this.knightLeft.Play("fall");
                    break;
                case FightResult.LEFT_SHILD:
                    this.knightLeft.Play("shild");
                    break;
                case FightResult.LEFT_SPEAR:
                    this.knightLeft.Play("spear");
                    break;
            }
        }

        /// <summary>
        /// Перемешивает первые N элементов массива `array`. Если `N` больше или равно размеру массива, то перемешиваются все
        /// </summary>
        /// <typeparam name="T">Любой тип элемента в массиве</typeparam>
        /// <param name="array"></param>
        /// <param name="N"></param>
        /// <returns></returns>
        private T[] MixFirstN<T>(T[] array, int N = int.MaxValue)
        {
            // Clamping to Length - 1 makes the loop cover every index when N is too large; for an
            // empty array N becomes -1 and the loop does nothing.
            if (N >= array.Length)
            {
                N = array.Length - 1;
            }

            for (int i = 0; i <= N; i++)
            {
                // Random.Range with ints excludes its upper bound, so j runs from i to N; each
                // slot swaps with itself or a later slot, shuffling the first N + 1 elements of
                // the same array in place.
                int j = UnityEngine.Random.Range(i, N + 1);
                T _buf = array[i];
                array[i] = array[j];
                array[j] = _buf;
            }

            return array;
        }

        private Pair<T, U> getSincPair<T, U>(T[] a, U[] b, int index)
        {
            int minLength = Math.Min(a.Length, b.Length);
            // index * (m + 1) equals index * m + index, so for index below m both the remainder
            // and the quotient give index: m 4 and index 2 give 10, then 10 % 4 = 2 and 10 / 4 % 4
            // = 2.
            index *= minLength + 1;
            int index1 = (index) % minLength;
            int index2 = (index) / minLength % minLength;
            return new Pair<T, U>(a[index1], b[index2]);
        }

        /// <summary>
        /// Callers pass round numbers 1 to 3; each name part is a key resolved through the text
        /// controller.
        /// </summary>
        private string GetEnemyName(int index)
        {
            return _textReplaceController.GetTextByKey(this.knightNames[index]) + " " +
                   _textReplaceController.GetTextByKey(this.knightSecondNames[index]);
        }


        private void StartSound(SoundIndex i)
        {
            // SoundIndex values are positions in AudioClips, so the clips must be stored in that
            // order.
            _gc.GetSoundManager().PlayOneShotSound(this.AudioClips[(int) i]);
        }


        /*
         * ICheat Listener
         */
        public void NumPadEnterCheat()
        {
            // Stops every coroutine on this component, including any running moveAway, before a
            // three-win result is shown.
            StopAllCoroutines();
            // The aiming slow motion may have been cut short.
            Time.timeScale = 1;
            winCount = 3;
            // Replaces the per-round flags so the results list shows all three opponents.
            this.wins = new bool[] { true, true, true };
            ShowGameResults();
        }
    }
}
