using System;

namespace Interactable
{
    /// <summary>
    /// Interaction settings of a stage; the stage data only holds it.
    /// </summary>
    [Serializable]
    public class Interaction
    {
    }
}
