namespace game
{
    /// <summary>
    /// A minigame's result, as its result panel shows and keeps it.
    /// </summary>
    public class MinigameGameData
    {
        public MINIGAME_TYPE Type;
        public bool Win;
        public int Score;
        public int Medal;
        public float LevelTime;
        public int Counter1;
    }
}
