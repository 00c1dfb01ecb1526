/*
 * Drives one on-screen tooltip bubble. ShowBubble takes a BubbleInfo, fills the title, optional
 * texts and the need and income rows of sprite-and-amount slots, and places the bubble at the
 * info's position. Start gathers each row's Text and Image components into parallel lists, so
 * ShowBubble depends on Start having run. While an info is held, Update re-reads the followed
 * object's position and FlipBubble keeps the bubble inside its parent, and resource-count changes
 * refresh the need row's shortage coloring. HideBubble drops the info, which stops both.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

public class CBubble : MonoBehaviour
{
    /// <summary>
    /// Maps hero types to the sprites drawn for them; heroes with no entry are left out of the need
    /// row.
    /// </summary>
    public PeopleTypeToSpriteDict PeopleTypeToSprite = new PeopleTypeToSpriteDict();
    public Text Title;
    public Text AdditionalText;
    public Text PostfixText;
    public GameObject NeedRow;
    public GameObject IncomeRow;
    public GameObject LackRow;
    public GameObject LeftRow;
    public GameObject Pictures;

    /// <summary>
    /// Info currently shown; null while hidden, which makes Update, FlipBubble and UpdateBubble do
    /// nothing.
    /// </summary>
    private BubbleInfo _bubbleInfo;
    private RectTransform _bubbleRectTransform;
    /// <summary>
    /// Slot lists are paired by index: the i-th text and the i-th image of a row show one resource.
    /// </summary>
    private readonly List<Text> _incomeTexts = new List<Text>();
    private readonly List<Image> _incomeImages = new List<Image>();
    private readonly List<Text> _needTexts = new List<Text>();
    private readonly List<Image> _needImages = new List<Image>();
    private readonly List<Text> _lackTexts = new List<Text>();
    private readonly List<Image> _lackImages = new List<Image>();
    private readonly List<Text> _leftTexts = new List<Text>();
    private readonly List<Image> _leftImages = new List<Image>();
    /// <summary>
    /// Amount colors read from the prefab in Start: _defaultColor from the first income slot,
    /// _brightColor from the first need slot, used for amounts the player cannot cover.
    /// </summary>
    private Color _defaultColor;
    private Color _brightColor;
    private CProgressBar _timebar;
    private TextReplaceController _textReplaceController;

    void Awake()
    {
        this._textReplaceController = GameController.Instance.GetTextReplaceController();
    }
    
    void Start()
    {
        gameObject.SetActive(true);
        _bubbleRectTransform = GetComponent<RectTransform>();
        InitTextRows();
        // Each row needs at least two Text components, since the first one is dropped in
        // InitTextRows before index 0 is read here.
        _brightColor = _needTexts[0].color;
        _defaultColor = _incomeTexts[0].color;
        CLevelController.Instance.OnResourceCountChange.AddListener(UpdateBubble);
    }

    /// <summary>
    /// The order GetComponentsInChildren returns is what pairs a text with its image, and each
    /// row's first Text is not used as a slot. The left and lack rows are optional.
    /// </summary>
    private void InitTextRows()
    {
        _incomeTexts.AddRange(IncomeRow.GetComponentsInChildren<Text>());
        _incomeTexts.RemoveAt(0);
        _needTexts.AddRange(NeedRow.GetComponentsInChildren<Text>());
        _needTexts.RemoveAt(0);
        if (LeftRow != null)
        {
            _leftImages.AddRange(LeftRow.GetComponentsInChildren<Image>());
            _leftTexts.AddRange(LeftRow.GetComponentsInChildren<Text>());
            _leftTexts.RemoveAt(0);
        }
        if (LackRow != null)
        {
            _lackImages.AddRange(LackRow.GetComponentsInChildren<Image>());
            _lackTexts.AddRange(LackRow.GetComponentsInChildren<Text>());
            _lackTexts.RemoveAt(0);
        }
        _incomeImages.AddRange(IncomeRow.GetComponentsInChildren<Image>());
        _needImages.AddRange(NeedRow.GetComponentsInChildren<Image>());
    }

    public void ShowBubble(BubbleInfo bubbleInfo)
    {
        // An info without a title is ignored, and whatever is shown stays unchanged.
        if (bubbleInfo.Title == null)
        {
            return;
        }
        _bubbleInfo = bubbleInfo;
        Title.text = _textReplaceController.GetTextByKey(_bubbleInfo.Title);
        AdditionalText.gameObject.SetActive(!string.IsNullOrEmpty(_bubbleInfo.AdditionalText));
        if (!string.IsNullOrEmpty(_bubbleInfo.AdditionalText))
        {
            AdditionalText.text = _bubbleInfo.AdditionalText;
        }
        NeedRow.SetActive(SetNeedLine());
        IncomeRow.SetActive(SetIncomeLine());
        Pictures.SetActive(false);
        // A pivot below the rect's bottom edge puts the bubble above the target point; FlipBubble
        // may switch it so the bubble sits below.
        _bubbleRectTransform.pivot = new Vector2(0.5f, -0.17f);
        _bubbleRectTransform.position = new Vector3(_bubbleInfo.Position.x, _bubbleInfo.Position.y, -10);
    }

    private void SetPictures()
    {
        if (Pictures == null)
        {
            return;
        }
        
        var heroes = _bubbleInfo.Heroes?.FindAll(h => PeopleTypeToSprite.ContainsKey(h)) ?? new List<E_PEOPLE_TYPE>();

        var heroesCount = heroes.Count;
        var resourcesCount = _bubbleInfo.RequiredRes.Count;
        if (heroesCount == 0 && resourcesCount == 0)
        {
            Pictures.SetActive(false);
            return;
        }
        
        Pictures.SetActive(true);
        
        foreach (Transform image in Pictures.transform)
        {
            if (heroesCount > 0)
            {
                image.gameObject.GetComponent<Image>().sprite = PeopleTypeToSprite[heroes[heroesCount-1]];
                image.gameObject.SetActive(true);
                heroesCount--;
            }
            else if(resourcesCount > 0)
            {
                image.gameObject.GetComponent<Image>().sprite = _bubbleInfo.RequiredRes[resourcesCount - 1];
                image.gameObject.SetActive(true);
                resourcesCount--;
            }
            else
            {
                image.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Listener for resource-count changes; only the need row depends on current stock, so the
    /// income row is left as it is.
    /// </summary>
    void UpdateBubble()
    {
        if (!gameObject.activeSelf || _bubbleInfo == null)
        {
            return;
        }
        NeedRow.SetActive(SetNeedLine());
    }

    void Update()
    {
        if (_bubbleInfo?.FollowGameObject != null)
        {
            _bubbleInfo.Position = _bubbleInfo.FollowGameObject.transform.position;
        }

        // Runs every frame and puts the bubble at the info's Position, which follows the object
        // when it has one.
        FlipBubble();
    }

    /// <summary>
    /// Compares anchoredPosition with half the parent's size. Example: a 1920x1080 parent gives
    /// (960, 540); a 400x200 bubble at y 300 has 300+200+80 = 580 &gt;= 540, so the pivot flips to
    /// hang below the point, and x is clamped to ±(960-200) = ±760. The flipped pivot stays until
    /// the next ShowBubble resets it.
    /// </summary>
    private void FlipBubble()
    {
        if (_bubbleInfo == null)
        {
            return;
        }
        _bubbleRectTransform.position = new Vector3(_bubbleInfo.Position.x,_bubbleInfo.Position.y, -25);
        Vector2 pos = _bubbleRectTransform.anchoredPosition;
        Vector2 canvasSize = (transform.parent.GetComponent<RectTransform>().sizeDelta / 2);

        if (pos.y + _bubbleRectTransform.sizeDelta.y + 80 >= canvasSize.y)
        {
            _bubbleRectTransform.pivot = new Vector2(0.5f, 1.17f);
        }

        float maxX = canvasSize.x - (_bubbleRectTransform.sizeDelta.x / 2);
        pos.x = Mathf.Clamp(pos.x, -maxX, maxX);
        _bubbleRectTransform.anchoredPosition = pos;
    }

    public void HideBubble()
    {
        // Only z changes here; clearing the info is what stops Update from moving the bubble back.
        _bubbleRectTransform.position = new Vector3(_bubbleRectTransform.position.x, _bubbleRectTransform.position.y, -100);
        _bubbleInfo = null;
    }

    /// <summary>
    /// Shows the level controller's bonus-adjusted income amounts. The row is cleared first so
    /// slots from an earlier bubble don't linger, and the visible resources must not outnumber the
    /// slots. Returns false for null or empty income, which hides the row.
    /// </summary>
    private bool SetIncomeLine()
    {
        var res = CLevelController.Instance.ApplyAllResourceBonuses(_bubbleInfo.IncomeRes);
        ClearIncomeLine();
        if (res == null || res.Count == 0)
        {
            return false;
        }
        res = res.GetVisibleResources();
        var i = 0;
        foreach (var resr in res)
        {
            SetResource(_incomeTexts[i], _incomeImages[i], resr, false);
            i++;
        }
        return res.Count > 0;
    }

    /// <summary>
    /// Builds the need row from the visible needed resources, then sprite-only entries for mapped
    /// heroes, required sprites and the big sprite. These are added with amount 0, so SetResource
    /// shows the picture without a number. An amount gets the shortage color when red text is
    /// enabled and the level controller reports too little. The postfix text is updated only when
    /// the row has entries.
    /// </summary>
    private bool SetNeedLine()
    {
        var res = _bubbleInfo.NeedRes.GetVisibleResources();
        
        _bubbleInfo.Heroes.FindAll(h => PeopleTypeToSprite.ContainsKey(h)).ForEach(h =>
            res.AddResource(PeopleTypeToSprite[h], 0));

        _bubbleInfo.RequiredRes.ForEach(r => res.AddResource(r, 0));

        if (_bubbleInfo.BigSprite != null)
        {
            res.AddResource(_bubbleInfo.BigSprite, 0);
        }
        // Nothing to show: returns before clearing, and the caller hides the whole row.
        if (res.Count == 0)
        {
            return false;
        }
        ClearNeedLine();
        var i = 0;
        foreach (var resr in res)
        {
            SetResource(_needTexts[i], _needImages[i], resr,
                !_bubbleInfo.RedTextDisabled && !CLevelController.Instance.EnoughResource(resr.Key, resr.Value));
            i++;
        }
        PostfixText.gameObject.SetActive(!string.IsNullOrEmpty(_bubbleInfo.PostfixText));
        if (!string.IsNullOrEmpty(_bubbleInfo.PostfixText))
        {
            PostfixText.text = _bubbleInfo.PostfixText;
        }

        return res.Count > 0;
    }

    /// <summary>
    /// An amount of zero or less hides the number and keeps only the sprite.
    /// </summary>
    private void SetResource(Text text, Image image, KeyValuePair<Sprite, int> res, bool redText = false)
    {
        if (res.Value > 0)
        {
            text.gameObject.SetActive(true);
            text.text = res.Value.ToString();
            text.color = redText ? _brightColor : _defaultColor;
        }
        else
        {
            text.gameObject.SetActive(false);
        }
        // Re-shows the image's parent, the level the clear methods hide through each text's
        // parent.
        image.transform.parent.gameObject.SetActive(true);
        image.gameObject.SetActive(true);
        image.sprite = res.Key;
    }

    private void ClearNeedLine()
    {
        _needImages.ForEach(i => i.gameObject.SetActive(false));
        _needTexts.ForEach(t => {
            t.gameObject.SetActive(false);
            t.transform.parent.gameObject.SetActive(false);
        });
    }

    private void ClearIncomeLine()
    {
        _incomeImages.ForEach(i =>
        {
            i.gameObject.SetActive(false);
        });
        _incomeTexts.ForEach(t =>
        {
            t.transform.parent.gameObject.SetActive(false);
            t.gameObject.SetActive(false);
        });
    }

    private void ClearLackLine()
    {
        _lackImages.ForEach(i => i.gameObject.SetActive(false));
        _lackTexts.ForEach(t => t.gameObject.SetActive(false));
    }

    private void ClearLeftLine()
    {
        _leftImages.ForEach(i => i.gameObject.SetActive(false));
        _leftTexts.ForEach(t => t.gameObject.SetActive(false));
    }
}
