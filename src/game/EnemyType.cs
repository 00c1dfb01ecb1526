/*
 * Enemy kinds, numbered from zero in the order they are listed.
 */
namespace game
{
    public enum EnemyType
    {
        WOLF,
        APOLLO_WOLF,
        SKELETON,
        MUMMY,
        EVIL_SCROLL,
        BOAR,
        SUCCUBUS,
        SPIRIT
    }
}
