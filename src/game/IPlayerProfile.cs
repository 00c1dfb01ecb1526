/*
 * What the rest of the game reads and changes in a player's profile: settings with setters, and
 * progress read through getters and changed only through the Set, Add and Activate methods.
 * PlayerProfile implements it, saving each change to the profile's file.
 */
using System.Collections.Generic;

namespace game
{
    public interface IPlayerProfile
    {
        CommonGameData CommonGameData { get; }
        Difficulty Difficulty { get; }
        float SoundVolume { get; set; }
        float MusicVolume { get; set; }
        bool IsSystemCursor { get; set; }
        bool IsHintsEnabled { get; set; }
        int TotalScore { get; }
        int BonusLevel { get; }

        LevelStatistics GetLevelStats(int levelNumber);
        List<LevelStatistics> GetAllLevelStats();
        void SetLevelStats(int levelNumber, LevelStatistics stats);
        bool HasPendingBonus();
        void ActivateBonus(BonusTypes type);
        bool IsBonusActive(BonusTypes type);
        bool IsAwardCompleted(AwardType type);
        void SetAwardCompleted(AwardType type);
        void AddCollectable(AwardCollectableType type, int amount);
        int GetCollectable(AwardCollectableType type);
        bool HasFlag(string flag);
        void SetFlag(string flag);
        /// <summary>
        /// In PlayerProfile a name never set reads as zero.
        /// </summary>
        int GetIntParam(string name);
        void SetIntParam(string name, int value);
        bool IsCartoonShown(string cartoonName);
        void SetCartoonShown(string cartoonName);
    }
}
