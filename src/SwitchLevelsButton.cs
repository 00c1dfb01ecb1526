/*
 * Shows a localized hover bubble for this button and hides it when the pointer leaves. The text
 * comes from the "CollectionLevels" key while the map is in its standard view, otherwise from
 * "NormalLevels".
 */
using game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class SwitchLevelsButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private GameController _gc;
    private MapSceneController _mapController;

    private void Awake()
    {
        _gc = GameController.Instance;
        // Both singletons are cached in Awake, so they must exist before this button wakes.
        _mapController = MapSceneController.Instance;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        string key = _mapController.IsStandardView ? "CollectionLevels" : "NormalLevels";
        string text = _gc.GetTextReplaceController().GetTextByKey(key);

        _mapController.ShowBubble(text, this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _mapController.HideBubble();
    }
    
}
