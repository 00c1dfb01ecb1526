/*
 * A thumbnail button that shows a wallpaper's preview and opens the viewer panel with that
 * wallpaper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game {
	public class WallpaperPreview : MonoBehaviour {
	    public WallpaperView WallpaperView;
	    public WallpaperItem WallpaperItem;
	    
	    /// <summary>
	    /// Runs in the editor, so the thumbnail follows the assigned item.
	    /// </summary>
	    private void OnValidate() {
		    if (WallpaperItem != null) {
			    GetComponent<Image>().sprite = WallpaperItem.Preview;
		    }
	    }
	
	    public void OpenWallpaperView() {
		    WallpaperView.WallpaperItem = WallpaperItem;
		    WallpaperView.GetComponent<Panel>().Open();
	    }
	}
}
