/*
 * Minigame kinds; NONE, zero, marks a map button that opens an ordinary level.
 */
namespace game
{
    public enum MINIGAME_TYPE
    {
        NONE = 0,
        MG_BATTLESHIPS,
        MG_CARDS,
        MG_SHOOTING,
        MG_TOURNAMENT,
        MG_RACE
    }
}
