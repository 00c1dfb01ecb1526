namespace tournament
{
    /// <summary>
    /// How a round ends: the opponent (right) hit or thrown is the player's win, so the RIGHT_ values come below 4.
    /// </summary>
    public enum FightResult
    {
        NONE,
        RIGHT_FALL,
        RIGHT_SHILD,
        RIGHT_SPEAR,
        LEFT_FALL,
        LEFT_SHILD,
        LEFT_SPEAR
    }
}
