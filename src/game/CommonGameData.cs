using System;
using System.Collections.Generic;
using System.IO;

namespace game
{
    /// <summary>
    /// Data shared by all profiles: the profile names, the one played last and the screen settings, kept in one file.
    /// </summary>
    public class CommonGameData
    {
        public List<string> ProfileNames = new List<string>();
        public string LastProfileName;
        public bool IsWindowModeAllowed = true;
        private bool _isFullScreen = true;
        private string _filePath;

        /// <summary>
        /// Saved at once when changed, since the screen mode changes outside any profile setting.
        /// </summary>
        public bool IsFullScreen
        {
            get => _isFullScreen;
            set
            {
                if (_isFullScreen == value)
                {
                    return;
                }

                _isFullScreen = value;
                Save();
            }
        }

        public void Save()
        {
            var lines = new List<string>
            {
                "FullScreen\t" + _isFullScreen,
                "WindowMode\t" + IsWindowModeAllowed,
                "Last\t" + LastProfileName
            };
            ProfileNames.ForEach(profileName => lines.Add("Profile\t" + profileName));
            File.WriteAllLines(_filePath, lines);
        }

        /// <summary>
        /// A missing or damaged file gives fresh data, saved to the same path.
        /// </summary>
        public static CommonGameData Load(string filePath)
        {
            var data = new CommonGameData { _filePath = filePath };
            if (!File.Exists(filePath))
            {
                return data;
            }

            try
            {
                foreach (var line in File.ReadAllLines(filePath))
                {
                    var parts = line.Split('\t');
                    switch (parts[0])
                    {
                        case "FullScreen":
                            data._isFullScreen = bool.Parse(parts[1]);
                            break;
                        case "WindowMode":
                            data.IsWindowModeAllowed = bool.Parse(parts[1]);
                            break;
                        case "Last":
                            data.LastProfileName = parts[1] == "" ? null : parts[1];
                            break;
                        case "Profile":
                            data.ProfileNames.Add(parts[1]);
                            break;
                        default:
                            throw new FormatException(line);
                    }
                }
            }
            catch (Exception)
            {
                data = new CommonGameData { _filePath = filePath };
            }

            return data;
        }
    }
}
