using System;
using game;
using UnityEngine;

namespace Interactable
{
    /// <summary>
    /// What a stage costs before its work starts.
    /// </summary>
    [Serializable]
    public class StatePrice
    {
        public ResourceList Resources = new ResourceList();
        public Sprite SpecialRequirementsSprite;
    }
}
