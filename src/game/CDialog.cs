/*
 * Runs a two-sided dialogue with game time paused. MainStart sets the time scale to 0 and shows
 * one line per character sprite, reading translation keys made from the strings key plus a counter
 * that starts at 1. Lines alternate between the left and right panels, each sliding in from 1000
 * units off its side. A line over 150 characters is split, and Next shows the rest before moving
 * on. HidePanel, reached through Skip or after the last line, stops the animations and sets the
 * time scale back to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CDialog : MonoBehaviour
    {

        [SerializeField]
        private Image _persLeft;
        [SerializeField]
        private Image _persRight;
        [SerializeField]
        private Text _textLeft;
        [SerializeField]
        private Text _textRight;

        [SerializeField]
        private GameObject _leftPanel;
        

        [SerializeField]
        private GameObject _rightPanel;

        private bool _isRightActive = false;

        private Sprite[] _charactersSprites;
        private string _stringsKey;
        private int _currentString;
        readonly int _maxLength = 150;
        private bool _notAllText = false;
        private string _textPart;
        private AudioSource _audioSource;
        private TextReplaceController _textReplaceController;
        private CSoundManager _soundManager;
        
        private GameObject _panel;
        private Coroutine _animationCoroutine;
        private float _leftPanelXPos;
        private float _rightPanelXPos;

        /// <summary>
        /// The panels' starting x positions become the slide targets, and the first child is the
        /// dialog root that MainStart shows.
        /// </summary>
        void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _soundManager = GameController.Instance.GetSoundManager();
            _leftPanelXPos = _leftPanel.GetComponent<RectTransform>().anchoredPosition.x;
            _rightPanelXPos = _rightPanel.GetComponent<RectTransform>().anchoredPosition.x;
            _panel = transform.GetChild(0).gameObject;
            _panel.SetActive(false);
            _audioSource = _soundManager.AttachSfxAudioSource(gameObject);
        }

        /// <summary>
        /// The flag is stored as given and flipped before the first line, so true starts on the
        /// left panel and false on the right. A null or empty key, or no sprites, closes the dialog
        /// at once and still resets the time scale.
        /// </summary>
        public void MainStart(Sprite[] persSprites, string stringsKey, bool isLeftActive)
        {
            Time.timeScale = 0;
            _currentString = 0;
            _charactersSprites = persSprites ?? new Sprite[0];
            _stringsKey = stringsKey ?? "";
            _isRightActive = isLeftActive;

            if (_stringsKey == "" || _charactersSprites.Length == 0)
            {
                HidePanel();
                return;
            }
            _rightPanel.SetActive(false);
            _leftPanel.SetActive(false);
            _panel.SetActive(true);
            ShowNextString();
        }

        public void Next()
        {
            if (!_panel.activeSelf)
            {
                return;
            }
            // A split line is finished before the counter moves on.
            if (_notAllText)
            {
                ShowNextStringPart();
                return;
            }
            ShowNextString();
        }

        public void Skip()
        {
            HidePanel();
        }
        
        void ShowNextString()
        {
            // The sprite count sets the number of lines: with three sprites and key "talk", lines
            // "talk1" to "talk3" are shown, and the next call after the third closes the dialog.
            if (_currentString == _charactersSprites.Length)
            {
                HidePanel();
                return;
            }

            _isRightActive = !_isRightActive;
            _currentString++;
            string textKey = _stringsKey + _currentString;
            string text = TextCuter(_textReplaceController.GetTextByKey(textKey));
            (_isRightActive ? _textRight : _textLeft).text = text;
            if(_currentString <= _charactersSprites.Length)
                (_isRightActive ? _persRight : _persLeft).sprite = _charactersSprites[_currentString-1];

            _rightPanel.SetActive(_isRightActive);
            _leftPanel.SetActive(!_isRightActive);
            
            // Stops a slide still running from the previous line, so two animations don't move the
            // panels at once.
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
            }
            _animationCoroutine = StartCoroutine(CommonIncludes.UniversalTimeLerp(_isRightActive ? _rightPanelXPos + 1000 : _leftPanelXPos - 1000, 
                _isRightActive ? _rightPanelXPos : _leftPanelXPos, .3f, x => 
             {
                 var pos = (_isRightActive ? _rightPanel : _leftPanel).GetComponent<RectTransform>().anchoredPosition;
                 pos.x = x;
                 (_isRightActive ? _rightPanel : _leftPanel).GetComponent<RectTransform>().anchoredPosition = pos;
            }));
            // A line whose text is a single dash is passed over once its panel is set up, moving
            // straight to the next line.
            if (text == "-")
            {
                ShowNextString();
            }
        }

        /// <summary>
        /// Cuts after the last '.', '!', '?' or ';' at or before index 150; failing that, at the
        /// last comma, and failing that, at the last space with "..." added. The rest goes to
        /// _textPart, and _notAllText records that there is a rest. Example: with a '.' at index
        /// 120 of a 200-character text, characters 0 to 119 plus '.' are shown, and everything from
        /// 121 on remains.
        /// </summary>
        string TextCuter(string text)
        {
            _notAllText = text.Length > _maxLength;
            if (!_notAllText)
            {
                return text;
            }
            int index;
            string addPart;
            var sentenceEndIndex = text.LastIndexOfAny(new[] {'.', '!', '?', ';'}, _maxLength);
            if (sentenceEndIndex < 0)
            {
                index = text.LastIndexOf(',', _maxLength);
                if (index < 0)
                {
                    index = text.LastIndexOf(' ', _maxLength);
                    addPart = "...";
                }
                else
                {
                    addPart = ",";
                }
            }
            else
            {
                index = sentenceEndIndex;
                addPart = "" + text[index];
            }
            _textPart = text.Remove(0, index+1);
            return text.Substring(0, index) + addPart;
        }

        /// <summary>
        /// Writes to both texts because only the active side's panel is visible.
        /// </summary>
        void ShowNextStringPart()
        {
            var text = TextCuter(_textPart);
            _textLeft.text = text;
            _textRight.text = text;
        }

        public void HidePanel()
        {
            // This also stops the slide coroutine, and the next line resets the time scale that
            // MainStart set to 0.
            StopAllCoroutines();
            Time.timeScale = 1;
            _panel.SetActive(false);
        }
    }
}
