/*
 * Describes one level's walkthrough and builds its localized text: the level name, then goals with
 * their integer parameters, then guide strings found by the prefix guide_<level>_. The guide
 * strings are laid out as advice, hint and numbered strategy steps, and the text is cached after
 * the first build.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "WalkthroughItem", menuName = "WalkthroughItem", order = 58)]
    public class WalkthroughItem : ScriptableObject
    {
        [SerializeField]
        public int LevelNumber;
        [SerializeField]
        public Sprite LevelScreenshot;
        [SerializeField]
        public ObjectivesDictionary LevelObjectives;

        private string _walkthroughText;
        private const string StepKey = "guide";

        public string GetWalkthroughText()
        {
            if (!string.IsNullOrEmpty(_walkthroughText))
            {
                return _walkthroughText;
            }

            _walkthroughText = PrepareWalkthroughText();
            return _walkthroughText;
        }

        private string PrepareWalkthroughText()
        {
            var controller = GameController.Instance.GetTextReplaceController();
            var sb = new StringBuilder();
            sb.AppendLine(controller.GetLevelNameText(LevelNumber));
            sb.AppendLine();
            if (LevelObjectives.Count > 0)
            {
                sb.AppendLine(controller.GetTextByKey("Goals"));
            }
            foreach (var o in LevelObjectives)
            {
                // Each objective line is " - " followed by the key's text with its count
                // substituted.
                sb.Append(" - ");
                sb.AppendLine(controller.GetTextWithParameter<int>(o.Key, o.Value));
            }
            sb.AppendLine();
            // For level 3 this looks for guide_3_. The trailing underscore keeps guide_30_ strings
            // out, since they do not contain that substring.
            List<string> guideStrings = controller.GetStringsContains(String.Format("{0}_{1}_", StepKey, LevelNumber));
            if (guideStrings.Count == 0)
            {
                return sb.ToString();
            }
            sb.AppendLine(controller.GetTextByKey("Manual_advice"));
            // The first guide string is the advice, the second the hint.
            sb.AppendLine(guideStrings[0]);
            sb.AppendLine();
            // With exactly one guide string, only the advice section is written.
            if (guideStrings.Count < 2)
            {
                return sb.ToString();
            }
            sb.AppendLine(controller.GetTextByKey("Manual_hint"));
            sb.AppendLine(guideStrings[1]);
            sb.AppendLine();
            sb.AppendLine(controller.GetTextByKey("Manual_strategy"));
            // Strings from index 2 on are numbered from 1, so guideStrings[2] becomes "1) ...".
            for (int i = 2; i < guideStrings.Count; i++)
            {
                sb.Append(i - 1);
                sb.Append(") ");
                sb.AppendLine(guideStrings[i]);
            }

            return sb.ToString();
        }
    }

    [Serializable]
    public class ObjectivesDictionary : SerializableDictionaryBase<string, int> { }

}
