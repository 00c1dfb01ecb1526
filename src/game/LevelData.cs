/*
 * Holds the statistics shown on the level results panel, with a score based only on collected
 * resources and the medal.
 */
namespace game
{
    public class LevelData
    {
        public int ResourcesCollected;
        public int BuildingsBuild;
        public float LevelTime;
        public int Medal;

        private const int PointsPerResource = 5;

        /// <summary>
        /// Each resource is worth 5 points; medal 2 adds 3000 and medal 3 adds 10000. For example,
        /// 40 resources with medal 3 score 10200. Time and buildings do not count.
        /// </summary>
        public int Score
        {
            get
            {
                int medalBonus = 0;
                switch (Medal)
                {
                    case 2:
                        medalBonus = 3000;
                        break;
                    case 3:
                        medalBonus = 10000;
                        break;
                }
                return ResourcesCollected * PointsPerResource + medalBonus;
            }
        }
    }
}
