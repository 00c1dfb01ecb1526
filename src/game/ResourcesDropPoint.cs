using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// A road point where workers empty their bags.
    /// </summary>
    public class ResourcesDropPoint
    {
        public Point Point;
        // When false the resources are only handed to OnResourcesDropped listeners.
        public bool AddResourcesOnDrop = true;
        public UnityEvent<ResourceList> OnResourcesDropped = new UnityEvent<ResourceList>();

        public ResourcesDropPoint(Point point)
        {
            Point = point;
        }

        public void DropResources(ResourceList resources)
        {
            if (AddResourcesOnDrop)
            {
                CLevelController.Instance.AddResources(resources, Point.Position);
            }
            OnResourcesDropped.Invoke(resources);
        }
    }
}
