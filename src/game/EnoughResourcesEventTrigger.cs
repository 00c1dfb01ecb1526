/*
 * Fires when the level holds at least ResourceList, and clears again when it drops below it.
 */
namespace game
{
    public class EnoughResourcesEventTrigger : GameEventTrigger
    {
        public ResourceList ResourceList;

        private CLevelController _levelController;

        public override void Init()
        {
            _levelController = CLevelController.Instance;
            _levelController.OnResourceCountChange.AddListener(OnResourceCountChange);
        }
        
        private void OnResourceCountChange()
        {
            if (_levelController.EnoughResources(ResourceList))
            {
                Trigger();
            }
            else
            {
                // Clearing the flag lets Trigger fire again the next time resources are enough.
                IsTriggered = false;
            }        
        }
    }
}
