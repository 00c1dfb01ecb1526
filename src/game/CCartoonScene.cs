/*
 * Plays a cutscene as a timed slideshow. Awake joins the frames of all FramesAssets into one list,
 * marks the scene as shown on the profile and starts its music. Start then launches a chain in
 * which each ShowNextFrame shows a frame with its translated caption and bubbles, waits
 * SingleFrameTime, and starts the next call. Running out of frames, pressing Escape or calling
 * SkipAll leaves the scene, while Skip cuts the current wait and any fade short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    
    /// <summary>
    /// Serializable map from bubble style to the prefab created for it, editable in the inspector.
    /// </summary>
    [Serializable]
    public class BubbleTypeToPrefabDictionary : SerializableDictionaryBase<CCartoonScene.BubbleType, GameObject> { }

    public class CCartoonScene : MonoBehaviour
    {

        public enum BubbleType
        {
            DEFAULT_LEFT,
            DEFAULT_RIGHT
        }
    
        public BubbleTypeToPrefabDictionary BubbleDict = new BubbleTypeToPrefabDictionary();
        public List<CartoonFrames> FramesAssets;
        public float SingleFrameTime = 10;
        public float HideTime = .25f;
        public string MusicClip;
    
        public Image CartoonImage;
        public Text Text;

        /// <summary>
        /// Index of the next frame to show; once a frame is shown, it points one past that frame.
        /// </summary>
        int _currentFrame = 0;
        float _timer;
        bool _isNextSceneActive = false;
        private GameController _gameController;
        private CSoundManager _soundManager;
        private TextReplaceController _textReplaceController;
        private CSceneManager _sceneManager;

        private readonly List<CartoonFrame> _frames = new List<CartoonFrame>();
        private readonly List<GameObject> _bubbles = new List<GameObject>();
        
        /// <summary>
        /// From the scene named AllCartoons, returns to the main menu with the extras flag set;
        /// otherwise moves to the scene set to follow the cartoon.
        /// </summary>
        public void SkipAll()
        {
            if (_sceneManager.ActiveScene.name == "AllCartoons")
            {
                CMainMenuScene.OpenExtrasOnLoad = true;
                _sceneManager.MoveToScene("MainMenuScene", true);
                return;
            }
            _sceneManager.MoveToScene(_sceneManager.GetAfterCartoonScene(), immediately: false);
        }
        
        public void Skip()
        {
            // Stops the pending wait, the fade and the delayed sprite swap, so no old coroutine
            // advances a second time.
            StopAllCoroutines();
            // A fade cut short leaves the skipped frame's image at full brightness.
            CartoonImage.color = Color.white;
            // _currentFrame has already been incremented, so minus one is the frame being skipped;
            // once Start has run, this index is at least zero.
            CartoonImage.sprite = _frames[_currentFrame - 1].Image;
            StartCoroutine(ShowNextFrame());
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SkipAll();
            }
        }

        /// <summary>
        /// Editor preview of the first frame of the first asset; the caption shows the raw key, not
        /// translated text.
        /// </summary>
        void OnValidate()
        {
            if (FramesAssets == null || FramesAssets.Count <= 0)
            {
                return;
            }
            CartoonFrames scenario = FramesAssets[0];
            if (scenario == null || scenario.Frames.Count <= 0)
            {
                return;
            }
            CartoonFrame frame = scenario.Frames[0];
            CartoonImage.sprite = frame.Image;
            Text.text = frame.TranslationKey;
        }

        void Awake()
        {
            _gameController = GameController.Instance;
            _soundManager = _gameController.GetSoundManager();
            _textReplaceController = _gameController.GetTextReplaceController();
            _sceneManager = _gameController.GetSceneManager();
            _gameController.Profile.SetCartoonShown(_sceneManager.GetActiveSceneName());
            foreach (var scenario in FramesAssets)
            {
                _frames.AddRange(scenario.Frames);
            }
            
            _soundManager.StartMusicClip(MusicClip);
        }

        void Start()
        {
            StartCoroutine(ShowNextFrame());
        }

        IEnumerator ShowNextFrame()
        {
            if (_currentFrame >= _frames.Count)
            {
                SkipAll();
                yield break;
            }
        
            ClearBubbles();
            
            CartoonFrame frameData = _frames[_currentFrame];

            // The first frame appears directly. A later frame with a different image is faded
            // through the color callback, and its sprite swap is delayed by HideTime, the same
            // length given to the fade.
            if (_currentFrame == 0)
            {
                CartoonImage.sprite = frameData.Image;
            }
            else if(CartoonImage.sprite != frameData.Image)
            {
                StartCoroutine(CommonIncludes.UniversalPingPongLerp(1f, 0, HideTime,  true, v =>
                {
                    CartoonImage.color = new Color(v,v,v);
                }));
                StartCoroutine(CommonIncludes.DoAfterSeconds(HideTime, () => CartoonImage.sprite = frameData.Image));
            }

            // Incremented before the wait, so Skip and the next call find the shown frame at this
            // index minus one.
            _currentFrame++;

            Text.text = _textReplaceController.GetTextByKey(frameData.TranslationKey);
            CreateBubbles(frameData);
        
            yield return new WaitForSeconds(SingleFrameTime);
        
            // Each frame starts a fresh coroutine instead of looping, which is why Skip stops all
            // coroutines before it starts another.
            StartCoroutine(ShowNextFrame());
        }

        /// <summary>
        /// Bubble keys are fractions of the image size. Example: key (0.25, -0.1) on an 800x600
        /// image gives anchoredPosition (200, -60). Bubbles are parented to the image and destroyed
        /// by ClearBubbles when the next frame starts.
        /// </summary>
        private void CreateBubbles(CartoonFrame frameData)
        {
            if (frameData.Bubbles.Count == 0)
                return;
            
            RectTransform rectTransform = CartoonImage.GetComponent<RectTransform>();
            
            foreach (var bubble in frameData.Bubbles)
            {
                var bubblePrefab = BubbleDict[bubble.Value];
                var bubbleObject = Instantiate(bubblePrefab, CartoonImage.transform);
                var bubbleTransform = bubbleObject.GetComponent<RectTransform>();
                bubbleTransform.anchoredPosition = new Vector2(bubble.Key.x * rectTransform.rect.width, 
                    bubble.Key.y * rectTransform.rect.height);

                _bubbles.Add(bubbleObject);
            }
        }

        private void ClearBubbles()
        {
            _bubbles.ForEach(Destroy);
            _bubbles.Clear();
        }
    }
}
