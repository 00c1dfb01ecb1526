namespace Interactable
{
    /// <summary>
    /// Sent with OnNewCurrentState: the stage that became current and its index.
    /// </summary>
    public class StateInfo
    {
        public StateData State;
        public int StateIndex;
    }
}
