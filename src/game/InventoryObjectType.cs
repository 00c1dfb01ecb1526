/*
 * What an inventory holder holds: a resource, a kept or spent item, or a hero.
 */
namespace game
{
    public enum InventoryObjectType
    {
        BaseResource,
        SpendableItem,
        NonSpendableItem,
        Hero
    }
}
