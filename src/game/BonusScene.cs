/*
 * Runs the bonus screen: a progress bar toward the next bonus, a picker for pending bonuses, and
 * screenshots. Awake gathers every BonusItem into groups and opens BonusSelectPanel when a bonus
 * is pending. Confirming a choice activates the bonus, animates the item in, and reopens the panel
 * while more bonuses are pending. Screenshots hide the UI for one frame, save a PNG and show a
 * timed message.
 */
using CardGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BonusScene : MonoBehaviour, ICheat
    {
        public BonusSelectPanel BonusSelectPanel;
        public GameObject BonusActivationEffect;
        public GameObject BonusHint;
        public Image ProgressBar;
        public Text ProgressBatText;
        public Text ScreenshotText;
        public Button ScreenshotButton;
        public Button BackButton;
        public GameObject ProgressBarGameObject;

        /// <summary>
        /// Maps a zero-based bonus level to the items offered at that level.
        /// </summary>
        private readonly Dictionary<int, List<BonusItem>> _bonusGroups = new Dictionary<int, List<BonusItem>>();
        private AudioSource _audioSource;
        /// <summary>
        /// The running screenshot message, kept so a new screenshot can stop it.
        /// </summary>
        private Coroutine _messageCoroutine;

        public void ShowHint(BonusItem forItem, Vector3 hintPos)
        {
            BonusHint.transform.position = hintPos;
            var text = GameController.Instance.GetTextReplaceController().GetTextByKey(forItem.DescriptionKey);
            BonusHint.GetComponentInChildren<Text>(true).text = text;
            BonusHint.SetActive(true);
        }

        public void HideHint()
        {
            BonusHint.SetActive(false);
        }

        public void MakeScreenshot()
        {
            StartCoroutine(MakeScreenshotCoroutine());
        }

        private void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
            BonusSelectPanel.OnSelectionConfirmed += OnBonusSelected;

            InitBonusGroups();
            RefreshProgressBar();
            // Only the group for the profile's current BonusLevel is offered.
            if (GameController.Instance.Profile.HasPendingBonus())
            {
                var bonusGroup = _bonusGroups[GameController.Instance.Profile.BonusLevel];
                BonusSelectPanel.Open(bonusGroup);
            }
        }

        /// <summary>
        /// When BonusLevel is past the last threshold, shows a full bar with a "maximum reached"
        /// text. Otherwise it fills by score over the current threshold; 1500 of 3000 gives 0.5 and
        /// "1500/3000".
        /// </summary>
        private void RefreshProgressBar()
        {
            IPlayerProfile profile = GameController.Instance.Profile;
            if (profile.BonusLevel >= CProfileManager.ScorePointsLevels.Count)
            {
                ProgressBar.fillAmount = 1;
                ProgressBatText.text = GameController.Instance.GetTextReplaceController().GetTextByKey("maximum_reached");
            }
            else
            {
                int currentScoreLimit = CProfileManager.ScorePointsLevels[profile.BonusLevel];
                // The float cast keeps 1500/3000 from truncating to 0 in integer division.
                ProgressBar.fillAmount = (float)profile.TotalScore / currentScoreLimit;
                ProgressBatText.text = String.Format("{0}/{1}", profile.TotalScore, currentScoreLimit);
            }
        }

        /// <summary>
        /// Activates first so the progress bar and the pending check in the coroutine see the new
        /// bonus level.
        /// </summary>
        private void OnBonusSelected(BonusItem bonusItem)
        {
            GameController.Instance.Profile.ActivateBonus(bonusItem.Type);
            RefreshProgressBar();
            StartCoroutine(ActivateBonusCoroutine(bonusItem));
        }

        IEnumerator ActivateBonusCoroutine(BonusItem bonusItem)
        {
            BonusActivationEffect.transform.position = bonusItem.transform.position;
            BonusActivationEffect.gameObject.SetActive(true);
            // Reactivates the item, which BonusItem.Awake had hidden while its bonus was inactive.
            bonusItem.gameObject.SetActive(true);
		
            Image itemImage = bonusItem.transform.Find("image").GetComponent<Image>();
            _audioSource.Play();
            // Drives the item image's alpha from 0 to 1, so it fades in while the sound plays.
            yield return CommonIncludes.UniversalTimeLerp(0f, 1f, 2f, (v) => itemImage.color = new Color(1f, 1f, 1f, v));
    
            BonusActivationEffect.gameObject.SetActive(false);
            // Chains any further pending bonus, offering them one after another.
            if(GameController.Instance.Profile.HasPendingBonus()){
                var bonusGroup = _bonusGroups[GameController.Instance.Profile.BonusLevel];
                BonusSelectPanel.Open(bonusGroup);
            }
        }
        
        IEnumerator MakeScreenshotCoroutine()
        {
            // The UI is hidden so it does not appear in the capture.
            ScreenshotButton.gameObject.SetActive(false);
            BackButton.gameObject.SetActive(false);
            ProgressBarGameObject.SetActive(false);
            ScreenshotText.gameObject.SetActive(false);

            if(_messageCoroutine != null)
            {
                StopCoroutine(_messageCoroutine);
            }

            //Wait 1 frame 
            yield return null;

            Texture2D screenshotTexture = null;
            try
            {
                string screenshotName = "NewYankee_Screenshot" + DateTime.Now.ToString("__dd_MM_yy__hh_mm_ss") + ".png";
                string savePath = Path.Combine(GameController.Instance.ImagesSavePath, screenshotName);

                screenshotTexture = ScreenCapture.CaptureScreenshotAsTexture();
                // An existing file with the same name is not overwritten, and the message still
                // reports its path.
                if (!File.Exists(savePath))
                {
                    File.WriteAllBytes(savePath, screenshotTexture.EncodeToPNG());
                }
                // Frees the captured texture, which is not released automatically.
                Destroy(screenshotTexture);

                string saveInfo = GameController.Instance.GetTextReplaceController().GetTextWithParameter("saveScreenshot", savePath);
                _messageCoroutine = StartCoroutine(MessageCoroutine(saveInfo));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                if (screenshotTexture != null)
                {
                    Destroy(screenshotTexture);
                }

                string saveInfo = GameController.Instance.GetTextReplaceController().GetTextByKey("ErrorScreenshotMessage");
                // Stored as well, so a later screenshot stops it.
                _messageCoroutine = StartCoroutine(MessageCoroutine(saveInfo));
            }

            // ScreenshotText is not re-enabled here; MessageCoroutine shows it and then hides it
            // itself.
            yield return null;

            ScreenshotButton.gameObject.SetActive(true);
            BackButton.gameObject.SetActive(true);
            ProgressBarGameObject.SetActive(true);
        }

        /// <summary>
        /// Fades the text in, holds it for 5 seconds, fades it out, then deactivates it.
        /// </summary>
        IEnumerator MessageCoroutine(string text)
        {
            ScreenshotText.text = text;
            ScreenshotText.gameObject.SetActive(true);

            yield return CommonIncludes.UniversalTimeLerp(0, 1, 1f, (alpha) =>
            {
                Color c = ScreenshotText.color;
                c.a = alpha;
                ScreenshotText.color = c;
            });

            yield return new WaitForSeconds(5f);

            yield return CommonIncludes.UniversalTimeLerp(1, 0, 1f, (alpha) =>
            {
                Color c = ScreenshotText.color;
                c.a = alpha;
                ScreenshotText.color = c;
            });

            ScreenshotText.gameObject.SetActive(false);
        }

        /// <summary>
        /// includeInactive is true, so items that hid themselves in their own Awake are grouped
        /// too.
        /// </summary>
        private void InitBonusGroups()
        {
            foreach (BonusItem bonusItem in GetComponentsInChildren<BonusItem>(true))
            {
                int groupNum = bonusItem.BonusGroup - 1;
                if(!_bonusGroups.ContainsKey(groupNum))
                {
                    _bonusGroups[groupNum] = new List<BonusItem>();
                }
                _bonusGroups[groupNum].Add(bonusItem);
            }
        }

        /// <summary>
        /// Cheat hook: stores stats for level number 0 with a best score of 10000000, then reloads
        /// the scene so the progress bar and pending bonuses are recomputed.
        /// </summary>
        public void NumPadEnterCheat()
        {
            LevelStatistics levelStatistics = new LevelStatistics(0);
            levelStatistics.BestScore = 10000000;
            GameController.Instance.Profile.SetLevelStats(levelStatistics.LevelNumber, levelStatistics);

            GameController.Instance.GetSceneManager().ReloadCurrentScene();
        }
    }
}
