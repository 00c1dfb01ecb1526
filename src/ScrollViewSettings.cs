using UnityEngine;
using UnityEngine.UI;

public class ScrollViewSettings : MonoBehaviour
{

    public float WinMultiplier = 25;
    public float MacMultiplier = 1;

    // Use this for initialization
    void Start()
    {
        // Applied once and the component then removes itself, so sensitivity is never multiplied
        // twice.
        GetComponent<ScrollRect>().scrollSensitivity *= WinMultiplier;
        Destroy(this);
    }
}
