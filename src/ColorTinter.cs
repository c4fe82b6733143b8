/*
 * Recolors the sibling Image relative to the color it had at Awake, so every tint can be undone
 * exactly by UnTint.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Image))]
public class ColorTinter : MonoBehaviour
{
    public Color TintColor;
    [HideInInspector]
    public Color OriginalColor;
    Image image;
    void Awake()
    {
        image = GetComponent<Image>();
        OriginalColor = image.color;
    }
    public void Tint()
    {
        // Component-wise product, e.g. white times (0.5, 0.5, 0.5, 1) gives mid grey.
        image.color = OriginalColor * TintColor;
    }
    public void UnTint()
    {
        image.color = OriginalColor;
    }
    public void Tint(Color color,float val)
    {
        // Color.Lerp clamps val to 0..1, so negative values leave the original color.
        image.color = Color.Lerp(OriginalColor,color,val);
    }
 }
