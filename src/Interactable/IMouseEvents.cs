using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// Click and hover events of an object, and the switch that turns them off.
    /// </summary>
    public interface IMouseEvents
    {
        UnityEvent OnMouseEnterInteraction { get; }
        UnityEvent OnMouseExitInteraction { get; }
        UnityEvent OnMouseLeftDownInteraction { get; }
        UnityEvent OnMouseRightDownInteraction { get; }

        bool InteractionLock { get; set; }
        bool IsInteractionDisabled { get; set; }
    }
}
