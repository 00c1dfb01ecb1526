/*
 * Dims or brightens a building icon's sprite as work starts and stops on the
 * BuildingWorkerController above it.
 */
using UnityEngine;
using Interactable;

namespace game
{
    public class BuildingIcon : MonoBehaviour
    {
        public Color DarkenColor = CommonIncludes.ConvertColor(160, 160, 160, 170);
        public Color LightenColor = CommonIncludes.ConvertColor(255, 255, 255, 255);

        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// Fetches the SpriteRenderer on first use, so Darken and Lighten also work when called
        /// before Awake.
        /// </summary>
        private SpriteRenderer SpriteRenderer { get { return _spriteRenderer ?? (_spriteRenderer = GetComponent<SpriteRenderer>()); } }

        private void Awake()
        {
            var buildingWorkerController = GetComponentInParent<BuildingWorkerController>();
            // Without a controller in the parents, no listeners are added and the color is left
            // unchanged.
            if (buildingWorkerController != null)
            {
                buildingWorkerController.OnBuildingWorkStarted.AddListener(Lighten);
                buildingWorkerController.OnBuildingWorkStopped.AddListener(Darken);
                // Icons start dark until work begins.
                Darken();
            }
           
        }

        public void Darken()
        {
            SpriteRenderer.color = DarkenColor;
        }

        public void Lighten()
        {
            SpriteRenderer.color = LightenColor;
        }   
    }
}
