/*
 * One level's stored result: its number, medal and best score, zero until set.
 */
namespace game
{
    public class LevelStatistics
    {
        public int LevelNumber;
        public int Medal;
        public int BestScore;

        public LevelStatistics(int levelNumber)
        {
            LevelNumber = levelNumber;
        }
    }
}
