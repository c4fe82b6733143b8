/*
 * Scrolls a RectTransform so that element number index sits centred, treating the content as
 * _elementCount equal slots along one axis. Positions can be set at once or eased toward each
 * frame. SetListVariables sets the axis and count and makes the ContentSizeFitter grow only along
 * that axis.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class ScrollList : MonoBehaviour
{
    [SerializeField]
    int _elementCount;
    [SerializeField]
    ScrollListAxis _axis;

    [SerializeField]
    float _scrollSpeed=5;

    RectTransform _scrollRect;
    void Awake()
    {
        _scrollRect = GetComponent<RectTransform>();
    }

    public void ScrollToElement(int index)
    {
        Vector2 newValue = GetTargetPos(index);
        _scrollRect.anchoredPosition = newValue;
    }
    public void ScrollToElement_Update(int index)
    {
        Vector2 newValue = GetTargetPos(index);
        // Moves a fraction _scrollSpeed * deltaTime of the remaining distance, so it only arrives
        // when called every frame.
        _scrollRect.anchoredPosition = Vector2.Lerp(_scrollRect.anchoredPosition, newValue, _scrollSpeed * Time.deltaTime);
    }
    public void ScrollToElement_Update(int index, int ElementCount)
    {
        _elementCount = ElementCount;
        ScrollToElement_Update(index);
    }
    Vector2 GetTargetPos(int index)
    {
        Vector2 value=Vector2.zero;
        switch (_axis)
        {
            case ScrollListAxis.Vertical:
                float height = _scrollRect.rect.height;
                // Example: height 500 and 5 elements give slots of 100; index 0 maps to 50 - 250 =
                // -200 and index 4 to 450 - 250 = 200. _elementCount must be nonzero.
                float elementHeight = height / _elementCount;
                value = new Vector2(_scrollRect.anchoredPosition.x, index * elementHeight + elementHeight / 2 - height / 2);
                break;
            case ScrollListAxis.Horizontal:
                float width = _scrollRect.rect.width;
                float elementWidth= width / _elementCount;
                // Mirrored sign: width 500 and 5 elements put index 0 at 250 - 50 = 200 and index
                // 4 at -200.
                value= new Vector2((width / 2) - (index * elementWidth + elementWidth / 2), _scrollRect.anchoredPosition.y);
                break;
            default:
                break;
        }
        return value;
    }
    public void SetListVariables(ScrollListAxis axis, int elementCount)
    {
        _axis=axis;_elementCount = elementCount;
        ContentSizeFitter sizeFitter= GetComponent<ContentSizeFitter>();
        if (_axis == ScrollListAxis.Vertical)
        {
            sizeFitter.verticalFit=ContentSizeFitter.FitMode.PreferredSize;
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        }
        else if (_axis == ScrollListAxis.Horizontal)
        {
            sizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            sizeFitter.horizontalFit=ContentSizeFitter.FitMode.PreferredSize;
        }
    }
    
}
