/*
 * Wraps Unity's SceneManager to move between scenes, either loading the target directly or going
 * through "LoadingScene" first. For a deferred move, MoveToScene stores the target in NextScene.
 * StartLoading then begins an async load that is held before activation, GetLoadProgress reports
 * its progress, and ActivateScene lets it complete.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    public class CSceneManager : MonoBehaviour
    {
        public string PreviousSceneName { get; private set; }

        public Scene ActiveScene => SceneManager.GetActiveScene();
        public string AfterLevelCartoonScene;
        public int LevelAfterCartoon;
        public string LastMapScene;

        /// <summary>
        /// One-shot: a pending level number such as 5 returns "Level_5" and resets it to 0;
        /// otherwise it returns the last map scene, or "MapScene" when that is null.
        /// </summary>
        public string GetAfterCartoonScene()
        {
            if (LevelAfterCartoon > 0)
            {
                var result = string.Format("Level_{0}",LevelAfterCartoon);
                LevelAfterCartoon = 0;
                return result;
            }

            return LastMapScene ?? "MapScene";
        }

        public string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Joins every digit in the scene name, so "Level_12" gives 12; a name with no digits leads
        /// to a conversion exception and returns 0.
        /// </summary>
        public int GetActiveLevelNumber()
        {
            var sceneName = GetActiveSceneName();
            try
            {
                return System.Convert.ToInt32(new string(sceneName.Where(char.IsDigit).ToArray()));
            }
            catch
            {
                return 0;
            }
        }

        public void MoveToRelatedMapScene()
        {
            MoveToScene(LastMapScene ?? "MapScene", immediately: false);
        }

        /// <summary>
        /// PreviousSceneName is recorded before either path. A direct load clears NextScene; a
        /// deferred load stores it for StartLoading.
        /// </summary>
        public void MoveToScene(string sceneName, bool immediately)
        {
            PreviousSceneName = ActiveScene.name;
            if (immediately)
            {
                SceneManager.LoadScene(sceneName);
                NextScene = "";
            }
            else
            {
                SceneManager.LoadScene("LoadingScene");
                NextScene = sceneName;
            }
        }

        public void LoadLevel(int lvlNumber)
        {
            MoveToScene("Level_" + lvlNumber, immediately: false);
        }

        public void RestartCurrentScene()
        {
            MoveToScene(SceneManager.GetActiveScene().name, immediately: false);
        }

        /// <summary>
        /// Does nothing unless a deferred move has set NextScene.
        /// </summary>
        public void StartLoading()
        {
            if (NextScene != "")
                StartCoroutine(Load());
        }

        /// <summary>
        /// Returns -1 before any async load starts. While activation is held, Unity's progress
        /// stays below 1.
        /// </summary>
        public float GetLoadProgress()
        {
            if (_async == null)
                return -1f;
            return _async.isDone ? 1f : _async.progress;
        }

        public void ActivateScene()
        {
            _async.allowSceneActivation = true;
        }

        private AsyncOperation _async;
        public string NextScene = "";

        /// <summary>
        /// Activation is turned off right after the async load starts, so the scene stays loaded
        /// but inactive until ActivateScene is called.
        /// </summary>
        IEnumerator Load()
        {
            _async = SceneManager.LoadSceneAsync(NextScene);
            _async.allowSceneActivation = false;

            yield return _async;
        }

        public void ReloadCurrentScene()
        {
            MoveToScene(GetActiveSceneName(), immediately: false);
        }
    }
}
