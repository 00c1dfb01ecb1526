using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// The panel that shows one wallpaper large; WallpaperPreview sets the item before it opens the panel.
    /// </summary>
    public class WallpaperView : MonoBehaviour
    {
        public WallpaperItem WallpaperItem;
        public Image WallpaperImage;

        private void Awake()
        {
            // Each Open shows the item set just before it, also when the panel is already open.
            GetComponent<Panel>().OnPanelOpened.AddListener(ShowWallpaper);
        }

        private void ShowWallpaper()
        {
            if (WallpaperItem != null)
            {
                WallpaperImage.sprite = WallpaperItem.Preview;
            }
        }
    }
}
