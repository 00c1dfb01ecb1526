/*
 * Asset holding the list of award definitions, created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "AwardsConfig", menuName = "Awards Config", order = 53)]
    public class AwardsConfig : ScriptableObject
    {
        public List<AwardInfo> Awards;
    }
}
