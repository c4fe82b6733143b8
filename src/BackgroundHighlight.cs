/*
 * Tints a background sprite by the current multiplier. The multiplier event stores the gain,
 * Update eases the sprite colour toward the colour GetColor picks for it, and a switch back to
 * Running clears both the gain and the colour.
 */
using System;
using UnityEngine;

public class BackgroundHighlight : MonoBehaviour
{
    [SerializeField] ColorRegion[] _colors;
    [SerializeField] SpriteRenderer _backgroundHighlight;
    private float _gain;

    private void OnEnable()
    {
        GameManager.OnMultiplierUpdate += UpdateGain;
        GameManager.OnGameStateChanged += OnGameStateChanged;
    }

    private void OnDisable()
    {
        GameManager.OnMultiplierUpdate -= UpdateGain;
        GameManager.OnGameStateChanged -= OnGameStateChanged;
    }

    private void Update()
    {
        //if less than 1, no point moving things
        if(_gain < 1.01f) { return; }
        
        var wantedBackgroundColor = GetColor(_gain);
        //NASTY
        wantedBackgroundColor.a = 100 / 255f;


        _backgroundHighlight.color = Color.Lerp(_backgroundHighlight.color, wantedBackgroundColor, Time.deltaTime * 2);
    }

    public Color GetColor(float val)
    {
        // Regions must be sorted by ascending Value: with Values of 1 and 2, an input of 1.5 gives
        // t = 0.5 and a colour halfway between them.
        for (var i = 0; i < _colors.Length - 1; i++)
        {
            if (val >= _colors[i].Value && val < _colors[i + 1].Value)
            {
                var t = Mathf.InverseLerp(_colors[i].Value, _colors[i + 1].Value, val);

                return Color.Lerp(_colors[i].Color, _colors[i + 1].Color, t);
            }
        }

        // Inputs below the first Value, or at or above the last, fall through to the last region's
        // colour.
        return _colors[^1].Color;
    }

    private void UpdateGain(float val)
    {
        _gain = val;
    }

    private void OnGameStateChanged(GameManager.States state)
    {
        if (state == GameManager.States.Running)
        {
            _gain = 0;

            _backgroundHighlight.color = new Color(0, 0, 0, 0);
        }
    }
}

[Serializable]
public class ColorRegion
{
    public Color Color;
    public float Value;
}
