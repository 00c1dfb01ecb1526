/*
 * Builds a scrolling credits list from localized strings whose keys contain "authors". One Text is
 * stacked per entry below the header and body templates. The parent then scrolls upward forever
 * and jumps back to -600 once it has risen past the last entry.
 */
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour
{

    public Text HeaderText;
    public Text BodyText;
    public float HeaderSpacing;
    public float BodySpacing;

    private float fullUp;
    private RectTransform textParent;
    private TextReplaceController _textReplaceController;


    // Use this for initialization
    void Start()
    {
        _textReplaceController = GameController.Instance.GetTextReplaceController();

        // The inspector values are extra gaps. Adding each template's height turns them into the
        // row pitch.
        HeaderSpacing += HeaderText.rectTransform.sizeDelta.y;
        BodySpacing += BodyText.rectTransform.sizeDelta.y;

        textParent = HeaderText.transform.parent.GetComponent<RectTransform>();
        textParent.anchoredPosition = new Vector2(0,-600);

        var list = _textReplaceController.GetStringsContains("authors");

        // With fewer than two strings the templates keep their text and fullUp stays 0, so the
        // empty panel just loops.
        if (list.Count < 2)
        {
            // Nothing is writed
            return;
        }

        float curPos = HeaderText.rectTransform.anchoredPosition.y - BodySpacing;

        // The first two entries reuse the templates, so uiList[i] always matches list[i] in the
        // loop below.
        var uiList = new List<Text>(list.Count) {HeaderText,BodyText};

        BodyText.rectTransform.anchoredPosition = new Vector2(0, curPos);

        for (int i = 2; i < list.Count; i++)
        {
            // Entries that don't look like a full name use the header template and header spacing.
            bool isSurnameOnly = !IsFullName(list[i]);
            curPos -= isSurnameOnly ? HeaderSpacing : BodySpacing;

            Text prefab = isSurnameOnly ? HeaderText : BodyText;
            uiList.Add(Instantiate(prefab, textParent));
            uiList[i].rectTransform.anchoredPosition = new Vector2(0, curPos);
            uiList[i].text = list[i];
        }
        HeaderText.text = list[0];
        BodyText.text = list[1];

        // The height the parent must rise before the loop restarts in Update.
        fullUp = BodySpacing - curPos;



    }

    private bool IsFullName(string str)
    {
        int index = str.IndexOf(' ');
        // True only when the character after the first space is not a digit and equals its
        // uppercase form. "Ann Lee" is true; "Ann lee", "Team 2" and "Ann" are false.
        if (index < 0 || index + 1 >= str.Length)
            return false;
        char c = str[index+1];
        if (char.IsDigit(c))
        {
            return false;
        }
        return char.ToUpper(c) == c;
    } 
   

    // Update is called once per frame
    void Update()
    {
        if (textParent.anchoredPosition.y > fullUp)
        {
            textParent.anchoredPosition = new Vector2(0, -600);
        }

        // Scrolls 100 units per second regardless of frame rate.
        textParent.anchoredPosition += new Vector2(0, Time.deltaTime * 100);
    }

}
