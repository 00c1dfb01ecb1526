using game;

namespace Interactable
{
    /// <summary>
    /// A workplace slot's icon: bright while a worker works there, dimmed otherwise, as a building icon.
    /// </summary>
    public class WorkplaceIcon : BuildingIcon
    {
    }
}
