/*
 * Scales the ScrollRect's scroll sensitivity once: MacMultiplier for the macOS player or editor,
 * WinMultiplier for every other platform. It then removes this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewSettings : MonoBehaviour
{

    public float WinMultiplier = 25;
    public float MacMultiplier = 1;

    // Use this for initialization
    void Start()
    {
        var isMac = Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor;
        GetComponent<ScrollRect>().scrollSensitivity *= isMac ? MacMultiplier : WinMultiplier;
        Destroy(this);
    }
}
