using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// The game's texts by key, read from the strings file of the build language (StreamingAssets), one
    /// "key=text" a line; "\n" in a text is a line break. A key that is missing shows as itself.
    /// </summary>
    public class TextReplaceController
    {
        private static readonly Regex KeyInText = new Regex("%([^%\\s]+)%");
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        // Keys in file order, which GetStringsContains keeps.
        private readonly List<string> _keys = new List<string>();

        public TextReplaceController(BuildLang language)
        {
            var path = Path.Combine(Application.streamingAssetsPath, GameControllerConfig.LangToDictionaryFileMap[language]);
            foreach (var line in File.ReadAllLines(path))
            {
                var separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }

                var key = line.Substring(0, separator).Trim();
                if (!_texts.ContainsKey(key))
                {
                    _keys.Add(key);
                }

                _texts[key] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
        }

        public string GetTextByKey(string key)
        {
            return _texts.TryGetValue(key, out var text) ? text : key;
        }

        /// <summary>
        /// Replaces each %key% in the text by that key's text.
        /// </summary>
        public string GetText(string text)
        {
            return KeyInText.Replace(text, match => GetTextByKey(match.Groups[1].Value));
        }

        /// <summary>
        /// The key's text with {0} replaced by the parameter.
        /// </summary>
        public string GetTextWithParameter<T>(string key, T param)
        {
            return GetTextByKey(key).Replace("{0}", param.ToString());
        }

        /// <summary>
        /// The texts whose keys contain the part, in file order.
        /// </summary>
        public List<string> GetStringsContains(string part)
        {
            return _keys.Where(key => key.Contains(part)).Select(key => _texts[key]).ToList();
        }

        public string GetLevelNameText(int levelNumber)
        {
            return GetTextByKey("Level_" + levelNumber + "_name");
        }

        public string GetCurrentLevelNameText()
        {
            return GetLevelNameText(GameController.Instance.CurrentLevelNumber);
        }

        public string GetCurrentLevelDescriptionText()
        {
            return GetTextByKey("Level_" + GameController.Instance.CurrentLevelNumber + "_text");
        }

        /// <summary>
        /// Fills the %key% texts of a panel made from a prefab.
        /// </summary>
        public void SetPanelParameter(GameObject panel)
        {
            foreach (var text in panel.GetComponentsInChildren<Text>(true))
            {
                text.text = GetText(text.text);
            }
        }
    }
}
