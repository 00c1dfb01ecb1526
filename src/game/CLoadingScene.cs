using UnityEngine;

namespace game
{
    /// <summary>
    /// The loading scene's script: loads the scene the scene manager was asked to move to and lets it in once
    /// it is loaded.
    /// </summary>
    public class CLoadingScene : MonoBehaviour
    {
        private CSceneManager _sceneManager;

        private void Awake()
        {
            _sceneManager = GameController.Instance.GetSceneManager();
        }

        private void Start()
        {
            _sceneManager.StartLoading();
        }

        private void Update()
        {
            // A scene held back from activation stops loading at 0.9.
            if (_sceneManager.GetLoadProgress() >= 0.9f)
            {
                _sceneManager.ActivateScene();
            }
        }
    }
}
