/*
 * Upgrade kinds, numbered from zero in the order they are listed.
 */
namespace game
{
    public enum E_UPGRADE_TYPE
    {
        E_FOOD_UPGRADE,
        E_WOOD_UPGRADE,
        E_GOLD_UPGRADE,
        E_MANA_UPGRADE,
        E_WORKER_UPGRADE,
        E_TOWER_UPGRADE,
        E_BARRACK_UPGRADE
    }
}
