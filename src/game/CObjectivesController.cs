using UnityEngine;

namespace game
{
    /// <summary>
    /// The level's objectives panel, under CLevelController.
    /// </summary>
    public class CObjectivesController : MonoBehaviour
    {
    }
}
