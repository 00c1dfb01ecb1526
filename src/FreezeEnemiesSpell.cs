/*
 * On Activate, freezes every enemy the unit controller currently lists, for the WorkTime of this
 * altar's "cast_duration" state.
 */
using game;
using Interactable;
using UnityEngine;

public class FreezeEnemiesSpell : MonoBehaviour
{

    private InteractableObject _altar;

    private void Awake()
    {
        _altar = GetComponent<InteractableObject>();
    }

    public void Activate()
    {
        float duration = _altar.StatesApi.GetStateByName("cast_duration").WorkTime;

        foreach (CEnemy enemy in CLevelController.Instance.GetUnitController().GetEnemies())
            enemy.Freeze(duration);
    }
}
