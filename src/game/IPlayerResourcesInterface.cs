using UnityEngine;

namespace game
{
    /// <summary>
    /// The player's resource stock as the level's objects see it.
    /// </summary>
    public interface IPlayerResourcesInterface
    {
        void AddResources(ResourceList res, Vector3 incomeTextPos);
        bool EnoughResources(ResourceList price);
        bool PayPrice(ResourceList price);
    }
}
