/*
 * Holds the player's settings and progress in memory and rewrites the whole profile file after
 * each change. The file has one tab-separated line per value, key first: settings, then level
 * results, bonuses, awards, collectables, flags, integer parameters and cartoons, closed by an end
 * line. Load clears the profile, reads the file back through ReadLine and binds the profile to the
 * path only if every line parsed. Until a profile is bound, changes stay in memory and nothing is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace game
{
    /// <summary>
    /// The player's progress and settings. Every change is written at once to the profile's file, one value a line.
    /// </summary>
    public class PlayerProfile : IPlayerProfile
    {
        /// <summary>
        /// Written last by Save; Load takes a file whose last line differs as cut short.
        /// </summary>
        private const string EndLine = "End";
        /// <summary>
        /// Callers pass stats whose LevelNumber equals the key: Save writes only LevelNumber, and
        /// ReadLine keys the dictionary by it.
        /// </summary>
        private readonly Dictionary<int, LevelStatistics> _levelStats = new Dictionary<int, LevelStatistics>();
        /// <summary>
        /// A list, so a type may appear twice; each entry counts towards BonusLevel and is saved in
        /// order.
        /// </summary>
        private readonly List<BonusTypes> _activeBonuses = new List<BonusTypes>();
        /// <summary>
        /// Sets: adding a value that is already present changes nothing, though the file is still
        /// rewritten.
        /// </summary>
        private readonly HashSet<AwardType> _completedAwards = new HashSet<AwardType>();
        private readonly Dictionary<AwardCollectableType, int> _collectables = new Dictionary<AwardCollectableType, int>();
        private readonly HashSet<string> _flags = new HashSet<string>();
        private readonly Dictionary<string, int> _intParams = new Dictionary<string, int>();
        private readonly HashSet<string> _cartoonsShown = new HashSet<string>();
        private float _soundVolume;
        private float _musicVolume;
        private bool _isSystemCursor;
        private bool _isHintsEnabled;
        private Difficulty _difficulty;

        public PlayerProfile(CommonGameData commonGameData)
        {
            CommonGameData = commonGameData;
            // Starts cleared and unbound, so setters change values without saving until a file is
            // loaded or FilePath is set.
            Clear();
        }

        /// <summary>
        /// The file changes are saved to; null while no profile is loaded, and then nothing is saved.
        /// </summary>
        public string FilePath { get; set; }
        public CommonGameData CommonGameData { get; }

        public Difficulty Difficulty
        {
            get => _difficulty;
            // Saves on every assignment, including one that repeats the current value.
            set { _difficulty = value; Save(); }
        }

        public float SoundVolume
        {
            get => _soundVolume;
            set { _soundVolume = value; Save(); }
        }

        public float MusicVolume
        {
            get => _musicVolume;
            set { _musicVolume = value; Save(); }
        }

        public bool IsSystemCursor
        {
            get => _isSystemCursor;
            set { _isSystemCursor = value; Save(); }
        }

        public bool IsHintsEnabled
        {
            get => _isHintsEnabled;
            set { _isHintsEnabled = value; Save(); }
        }

        /// <summary>
        /// Sums best scores over stored levels only; an empty profile gives zero.
        /// </summary>
        public int TotalScore => _levelStats.Values.Sum(s => s.BestScore);

        /// <summary>
        /// One bonus is chosen per score level reached, so the bonuses taken count the levels passed.
        /// </summary>
        public int BonusLevel => _activeBonuses.Count;

        public LevelStatistics GetLevelStats(int levelNumber)
        {
            // An unknown level gets a new, unstored object; changes to it are lost unless passed
            // to SetLevelStats.
            return _levelStats.TryGetValue(levelNumber, out var stats) ? stats : new LevelStatistics(levelNumber);
        }

        public List<LevelStatistics> GetAllLevelStats()
        {
            // A sorted copy: adding or removing entries does not change the profile.
            return _levelStats.Values.OrderBy(s => s.LevelNumber).ToList();
        }

        public void SetLevelStats(int levelNumber, LevelStatistics stats)
        {
            _levelStats[levelNumber] = stats;
            Save();
        }

        public bool HasPendingBonus()
        {
            // For example, with thresholds 1000 and 3000 and one bonus taken, BonusLevel is 1, so
            // a total of 3200 meets 3000 and gives true; once a second bonus is taken, BonusLevel
            // equals the count and the answer is false.
            return BonusLevel < CProfileManager.ScorePointsLevels.Count &&
                   TotalScore >= CProfileManager.ScorePointsLevels[BonusLevel];
        }

        public void ActivateBonus(BonusTypes type)
        {
            // No duplicate check: each call raises BonusLevel by one.
            _activeBonuses.Add(type);
            Save();
        }

        public bool IsBonusActive(BonusTypes type)
        {
            return _activeBonuses.Contains(type);
        }

        public bool IsAwardCompleted(AwardType type)
        {
            return _completedAwards.Contains(type);
        }

        public void SetAwardCompleted(AwardType type)
        {
            _completedAwards.Add(type);
            Save();
        }

        public void AddCollectable(AwardCollectableType type, int amount)
        {
            // A type not yet stored starts from zero, so adding 5 stores 5; a negative amount
            // lowers the count.
            _collectables[type] = GetCollectable(type) + amount;
            Save();
        }

        public int GetCollectable(AwardCollectableType type)
        {
            return _collectables.TryGetValue(type, out var amount) ? amount : 0;
        }

        public bool HasFlag(string flag)
        {
            return _flags.Contains(flag);
        }

        public void SetFlag(string flag)
        {
            _flags.Add(flag);
            Save();
        }

        public int GetIntParam(string name)
        {
            // A stored zero and a missing name read alike.
            return _intParams.TryGetValue(name, out var value) ? value : 0;
        }

        public void SetIntParam(string name, int value)
        {
            _intParams[name] = value;
            Save();
        }

        public bool IsCartoonShown(string cartoonName)
        {
            return _cartoonsShown.Contains(cartoonName);
        }

        public void SetCartoonShown(string cartoonName)
        {
            _cartoonsShown.Add(cartoonName);
            Save();
        }

        /// <summary>
        /// Back to a new profile's values, not bound to any file.
        /// </summary>
        public void Clear()
        {
            // Unbinding first means later changes cannot overwrite the file this profile was
            // loaded from.
            FilePath = null;
            _levelStats.Clear();
            _activeBonuses.Clear();
            _completedAwards.Clear();
            _collectables.Clear();
            _flags.Clear();
            _intParams.Clear();
            _cartoonsShown.Clear();
            // Fields are set directly, not through the setters, so clearing never saves.
            _soundVolume = 1f;
            _musicVolume = 1f;
            _isSystemCursor = false;
            _isHintsEnabled = true;
            _difficulty = Difficulty.Normal;
        }

        public void Save()
        {
            // No bound file: the change stays in memory only.
            if (FilePath == null)
            {
                return;
            }

            // Floats use the invariant culture, so the file reads back the same on any system
            // locale; ReadLine parses them the same way.
            var lines = new List<string>
            {
                Line("Sound", _soundVolume.ToString(CultureInfo.InvariantCulture)),
                Line("Music", _musicVolume.ToString(CultureInfo.InvariantCulture)),
                Line("SystemCursor", _isSystemCursor),
                Line("Hints", _isHintsEnabled),
                Line("Difficulty", _difficulty)
            };
            // Fields are in the order ReadLine expects: number, medal, best score.
            lines.AddRange(_levelStats.Values.Select(s => Line("Level", s.LevelNumber, s.Medal, s.BestScore)));
            lines.AddRange(_activeBonuses.Select(b => Line("Bonus", b)));
            lines.AddRange(_completedAwards.Select(a => Line("Award", a)));
            lines.AddRange(_collectables.Select(c => Line("Collectable", c.Key, c.Value)));
            lines.AddRange(_flags.Select(f => Line("Flag", f)));
            lines.AddRange(_intParams.Select(p => Line("IntParam", p.Key, p.Value)));
            lines.AddRange(_cartoonsShown.Select(c => Line("Cartoon", c)));
            lines.Add(EndLine);
            // Replaces the whole file on each change.
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// Reads the profile from its file and binds it to that file. A file that does not read to its end line is
        /// damaged: the profile is cleared and false returned.
        /// </summary>
        public bool Load(string filePath)
        {
            // Starting from defaults means a value absent from the file keeps its default.
            Clear();
            try
            {
                var lines = File.ReadAllLines(filePath);
                // An empty or truncated file fails here, with the profile already cleared and
                // unbound.
                if (lines.Length == 0 || lines[lines.Length - 1] != EndLine)
                {
                    return false;
                }

                // The end line is left out, because ReadLine would reject it as an unknown key.
                foreach (var line in lines.Take(lines.Length - 1))
                {
                    ReadLine(line.Split('\t'));
                }
            }
            catch (Exception)
            {
                // Cleared again because lines before the failing one have already set values; a
                // bad number, a missing field or an unknown key all end here.
                Clear();
                return false;
            }

            // Bound only after every line has been read, so a failed load never leaves a path to
            // save to.
            FilePath = filePath;
            return true;
        }

        private void ReadLine(string[] parts)
        {
            // A key that appears twice keeps its last value, except Bonus, which appends each
            // time.
            switch (parts[0])
            {
                case "Sound":
                    _soundVolume = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    break;
                case "Music":
                    _musicVolume = float.Parse(parts[1], CultureInfo.InvariantCulture);
                    break;
                case "SystemCursor":
                    _isSystemCursor = bool.Parse(parts[1]);
                    break;
                case "Hints":
                    _isHintsEnabled = bool.Parse(parts[1]);
                    break;
                case "Difficulty":
                    // Parsed by enum name, matching how Save writes it; an unknown name throws,
                    // and Load catches it.
                    _difficulty = Enum.Parse<Difficulty>(parts[1]);
                    break;
                case "Level":
                    // For example, the line "Level 3 2 1500" (tab-separated) gives level 3, medal
                    // 2, best score 1500.
                    var stats = new LevelStatistics(int.Parse(parts[1]))
                    {
                        Medal = int.Parse(parts[2]),
                        BestScore = int.Parse(parts[3])
                    };
                    _levelStats[stats.LevelNumber] = stats;
                    break;
                case "Bonus":
                    _activeBonuses.Add(Enum.Parse<BonusTypes>(parts[1]));
                    break;
                case "Award":
                    _completedAwards.Add(Enum.Parse<AwardType>(parts[1]));
                    break;
                case "Collectable":
                    _collectables[Enum.Parse<AwardCollectableType>(parts[1])] = int.Parse(parts[2]);
                    break;
                case "Flag":
                    _flags.Add(parts[1]);
                    break;
                case "IntParam":
                    _intParams[parts[1]] = int.Parse(parts[2]);
                    break;
                case "Cartoon":
                    _cartoonsShown.Add(parts[1]);
                    break;
                default:
                    // An unknown key marks the file as damaged, so Load clears the profile.
                    throw new FormatException(string.Join("\t", parts));
            }
        }

        private static string Line(params object[] values)
        {
            // Each value is written with its ToString, so bools appear as True or False and enums
            // by name, which is what the parsers in ReadLine read back.
            return string.Join("\t", values);
        }
    }
}
