/*
 * Asset holding game-wide settings: edition flag, cursor, build language, title, logo paths and a
 * Steam API switch. It also provides static helpers that map a build language to its string
 * dictionary file and to a logo file name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "GameControllerConfig", menuName = "GameController Config", order = 52)]
    public class GameControllerConfig : ScriptableObject
    {
        [SerializeField]
        public bool IsCollection;
        [SerializeField]
        public Texture2D GameCursor;
        [SerializeField]
        public BuildLang BuildLanguage = BuildLang.ENG;
        [SerializeField]
        public string GameTitle = "New_Yankee_9";

        public List<string> LogosPath = new List<string> { "logos/logo2.png", "logos/logo3.png" };
        public bool IsSteamApiEnabled;

        /// <summary>
        /// Static, so one map is shared by the whole game and not serialized into the asset. KOR is
        /// listed here but has no case of its own in the logo helper.
        /// </summary>
        public static Dictionary<BuildLang, string> LangToDictionaryFileMap = new Dictionary<BuildLang, string>
        {
            {BuildLang.ENG, "strings_en"},
            {BuildLang.RUS, "strings_ru"},
            {BuildLang.GER, "strings_de"},
            {BuildLang.KOR, "strings_kr"}
        };


        /// <summary>
        /// Builds the name as "logo", an optional "_CE", a language suffix and ".png". For example,
        /// collectors with GER gives logo_CE_GER.png, and KOR or any other unlisted language falls
        /// back to _ENG.
        /// </summary>
        public static string GetLogoFileNameByLang(BuildLang lang, bool isCollectors)
        {
            string prefix = "logo";
            if (isCollectors)
            {
                prefix += "_CE";
            }

            switch (lang)
            {
                case BuildLang.ENG:
                    prefix += "_ENG";
                    break;
                case BuildLang.RUS:
                    prefix += "_RUS";
                    break;
                case BuildLang.GER:
                    prefix += "_GER";
                    break;
                default:
                    prefix += "_ENG";
                    break;
            }

            prefix += ".png";
            return prefix;
        }
    }
}
