using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Creates, checks, loads and deletes the player profiles, each one a file under persistentDataPath/profiles.
    /// The loaded profile is one object for the whole game; loading another profile refills it.
    /// </summary>
    public class CProfileManager
    {
        /// <summary>
        /// Total score needed for each bonus level, in order.
        /// </summary>
        public static List<int> ScorePointsLevels = new List<int> { 10000, 30000, 60000, 100000, 150000 };

        private readonly string _profilesPath;
        private readonly PlayerProfile _profile;

        public CommonGameData CommonGameData { get; }
        public IPlayerProfile Profile => _profile;
        public string CurrentProfileName { get; private set; }
        public bool IsProfileLoaded => CurrentProfileName != null;
        public UnityEvent OnUserProfileChanged { get; } = new UnityEvent();

        public CProfileManager()
        {
            _profilesPath = Path.Combine(Application.persistentDataPath, "profiles");
            Directory.CreateDirectory(_profilesPath);
            CommonGameData = CommonGameData.Load(Path.Combine(Application.persistentDataPath, "common"));
            _profile = new PlayerProfile(CommonGameData);
            // The profile played last is loaded again, so the menu opens without asking for one.
            if (CommonGameData.LastProfileName != null)
            {
                LoadProfile(CommonGameData.LastProfileName);
            }
        }

        public bool CheckProfile(string profileName)
        {
            return new PlayerProfile(CommonGameData).Load(GetProfilePath(profileName));
        }

        /// <summary>
        /// Writes a new profile and loads it; false when its file cannot be written.
        /// </summary>
        public bool CreateProfile(string profileName)
        {
            try
            {
                new PlayerProfile(CommonGameData) { FilePath = GetProfilePath(profileName) }.Save();
            }
            catch (Exception)
            {
                return false;
            }

            CommonGameData.ProfileNames.Add(profileName);
            return LoadProfile(profileName) == READ_PROFILE_RESULT.READ_SUCCESS;
        }

        /// <summary>
        /// The file is checked before the loaded profile is refilled, so a bad file leaves the current profile as it
        /// was.
        /// </summary>
        public READ_PROFILE_RESULT LoadProfile(string profileName)
        {
            var path = GetProfilePath(profileName);
            if (!File.Exists(path))
            {
                return READ_PROFILE_RESULT.READ_NOT_FOUND;
            }

            if (!CheckProfile(profileName))
            {
                return READ_PROFILE_RESULT.READ_DAMAGED;
            }

            _profile.Load(path);
            CurrentProfileName = profileName;
            CommonGameData.LastProfileName = profileName;
            CommonGameData.Save();
            OnUserProfileChanged.Invoke();
            return READ_PROFILE_RESULT.READ_SUCCESS;
        }

        public void DeleteProfile(string profileName)
        {
            CommonGameData.ProfileNames.Remove(profileName);
            var path = GetProfilePath(profileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            if (profileName == CommonGameData.LastProfileName)
            {
                CommonGameData.LastProfileName = null;
            }

            if (profileName == CurrentProfileName)
            {
                CurrentProfileName = null;
                _profile.Clear();
            }

            CommonGameData.Save();
        }

        private string GetProfilePath(string profileName)
        {
            return Path.Combine(_profilesPath, profileName + ".txt");
        }
    }
}
