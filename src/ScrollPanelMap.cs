/*
 * Shows the panel and fills its Header and Text children with the localized strings for key +
 * "_name" and key + "_text". For example, key "forest" reads "forest_name" and "forest_text".
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollPanelMap : MonoBehaviour
{

    public void SetText(string key)
    {
        gameObject.SetActive(true);
        Text headText = transform.Find("Header").GetComponent<Text>();
        Text text = transform.Find("Text").GetComponent<Text>();

        game.TextReplaceController textReplaceController = game.GameController.Instance.GetTextReplaceController();

        headText.text = textReplaceController.GetTextByKey(key + "_name");
        text.text = textReplaceController.GetTextByKey(key + "_text");
    }
}
