using UnityEngine;

namespace game
{
    /// <summary>
    /// One objective of the level, placed under the level's CLevelConfig, which lists them.
    /// </summary>
    public class CObjective : MonoBehaviour
    {
    }
}
