/*
 * Movement modes, numbered from zero in the order they are listed.
 */
namespace game
{
    public enum NpcMoveType
    {
        IDLE,
        PING_PONG,
        CYCLIC
    }
}
