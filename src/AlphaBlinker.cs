/*
 * Fades a sprite's or canvas group's alpha back and forth between MinAlpha and MaxAlpha on
 * unscaled time, so the blinking ignores Time.timeScale. Start either begins at full opacity
 * fading down, or at a random alpha fading up with the timer set to match. Update counts the timer
 * down, reverses direction each time it runs out, and applies the clamped alpha. When both
 * components are present, only the SpriteRenderer is changed.
 */
using System;
using UnityEngine;

public class AlphaBlinker : MonoBehaviour {

    public bool randomStartAlpha;

    public float MinAlpha = 0.2f;
    public float MaxAlpha = 1f;
    public float CycleTime = 4f;

    private Color _startColor;
    private SpriteRenderer _spriteRenderer;
    private CanvasGroup _canvasGroup;

    private float _curDir = 1f;
    private float _curTime;
    private float _curAlpha;
    private float _curAlphaDelta;

    // Use this for initialization
    void Start () {
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_canvasGroup = GetComponent<CanvasGroup>();
		if (_spriteRenderer != null)
		{
		    _startColor = _spriteRenderer.color;
		}

		if (randomStartAlpha)
		{
		    // Gives a random value in [0, MaxAlpha), which is then raised to at least MinAlpha.
		    float alpha = (float)Rand.NextDouble() * MaxAlpha;
		    alpha = Mathf.Max(alpha, MinAlpha);
		    UpdateStartColor(alpha);

		    // This is the time left to climb from alpha to MaxAlpha at the constant rate. With Min
		    // 0.2, Max 1, Cycle 4 and alpha 0.6: 0.4 / 0.8 * 4 = 2 seconds.
		    float time = (MaxAlpha - alpha) / (MaxAlpha - MinAlpha) * CycleTime;

		    _curAlpha = alpha;
		    _curDir = 1f;
		    _curTime = time;
		    // Alpha change per second, so one CycleTime covers the whole range: (1 - 0.2) / 4 =
		    // 0.2 per second.
		    _curAlphaDelta = (MaxAlpha - MinAlpha) / CycleTime;
		}
		else
		{
		    StartAlphaCycle();
		}

	}

    private void UpdateStartColor(float alpha)
    {
        // _startColor keeps the renderer's original RGB, so only alpha changes. Without a
        // SpriteRenderer only the alpha is used, on the canvas group.
        _startColor.a = alpha;
		if (_spriteRenderer != null)
		{
		    _spriteRenderer.color = _startColor;
                    return;
		}
		if (_canvasGroup != null)
		{
		    _canvasGroup.alpha = _startColor.a;
		}
    }

    private static System.Random Rand = new System.Random();

    private void OnAlphaUpdate(float alpha)
    {
        UpdateStartColor(alpha);
    }

    private void StartAlphaCycle()
    {
        randomStartAlpha = false;
        _curAlpha = MaxAlpha;
        _curTime = CycleTime;
        _curDir = -1;
        _curAlphaDelta = (MaxAlpha - MinAlpha) / CycleTime;
    }

    // Update is called once per frame
    void Update ()
	{
	    _curTime -= Time.unscaledDeltaTime;
	    // Reversing every full CycleTime turns the fade at the limits, because one cycle moves
	    // exactly MaxAlpha - MinAlpha. The clamp below absorbs per-frame overshoot.
	    if (_curTime <= 0)
	    {
	        _curTime = CycleTime;
	        _curDir *= -1;
	    }
	    _curAlpha += _curDir * _curAlphaDelta * Time.unscaledDeltaTime;
	    _curAlpha = Mathf.Clamp(_curAlpha, MinAlpha, MaxAlpha);
	    OnAlphaUpdate(_curAlpha);

    }

}
