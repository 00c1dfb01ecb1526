using System;
using game;

namespace Interactable
{
    /// <summary>
    /// What a stage gives once its work is done.
    /// </summary>
    [Serializable]
    public class StateIncome
    {
        public ResourceList Resources = new ResourceList();
    }
}
