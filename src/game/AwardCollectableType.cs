/*
 * Kinds of collectable award; each name says what is counted, X standing for the count.
 */
namespace game
{
    public enum AwardCollectableType
    {
        CLOCK_X_USAGES,
        CATCH_X_SHEEP,
        KILL_X_BOARS,
        KILL_X_SUCCUBUS,
        KILL_X_WOLFS,
        KILL_X_GORGONS,
        KILL_X_SCROLLS,
        KILL_X_SKELETONS_HERO
    }
}
