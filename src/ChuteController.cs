/*
 * Animates one cash-out parachute in two phases and then destroys its object. RunRobot first drops
 * it from (X1, Y1) toward a point part-way to the end while scaling it up. It then glides it to
 * (X2, Y2) along a cubic curve built from the mid-point height, the end height and the D1 and D2
 * values, opening the canopy and sliding in the amount tag as it goes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChuteController : MonoBehaviour
{
    [SerializeField] private Transform _chuteTransform;
    [SerializeField] private Vector2 _freefallLerpFactor = new Vector2(.4f, .4f);
    [SerializeField] private float _initialChuteScale = .14f;
    [SerializeField] private float _expandedChuteScale = 1f;
    [SerializeField] private float _freefallDur = .7f;
    [Space]
    [Header("Animation and Timing")]
    [SerializeField] private float _flyDur = 5f;
    [SerializeField] private float _minScale = .1f;
    [SerializeField] private float _maxScale = 1f;
    [SerializeField] private SpriteRenderer _tagMain;
    [Header("UI References")]
    [SerializeField] private TMP_Text _displayText;
    
    [SerializeField, Tooltip("text position before moving into mask")] private float _textLeftPos;
    [SerializeField, Tooltip("text position under the mask")] private float _textRightPos;

    private float _start;
    private float _startOffset;
    private float _end;
    private float _endOffset;
    private bool _transformed;

    private C1CubicCurve _curve;
    private void Awake()
    {
        // The curve inputs here are never assigned, so this curve starts from zeros and is only
        // usable after CalculateCoefficients runs in RunRobot.
        _curve = new C1CubicCurve(_start, _startOffset, _end, _endOffset);
    }

    private void Update()
    {
       
    }

    public async void RunRobot(RobotData data)
    {
        _displayText.text = data.Amount.ToString("0.00");
        // With the default factor of 0.4, X1 = 0 and X2 = 10 give a mid-point x of 4.
        Vector2 halfWay = new Vector2(
            Mathf.Lerp(data.X1, data.X2, _freefallLerpFactor.x),
            Mathf.Lerp(data.Y1, data.Y2, _freefallLerpFactor.y)
       );
        _chuteTransform.localScale = new Vector3(_initialChuteScale, 1, 1);
        await SprintTask.Run_(0, 1, _freefallDur,
            (float t) =>
            {
                // t * 4 reaches the default _maxScale of 1 at t = 0.25, so the chute grows during
                // the first quarter of the drop and then stays full size.
                transform.localScale = Vector3.one * Mathf.Clamp(t * 4, _minScale, _maxScale);
                transform.position = new Vector3(Mathf.Lerp(data.X1, halfWay.x, t), Mathf.Lerp(data.Y1, halfWay.y, t), transform.position.z);
            }
        );
        _curve.CalculateCoefficients(halfWay.y, data.D1, data.Y2, data.D2);

        await SprintTask.Run_(0, 1, _flyDur,
            (float t) =>
            {
                transform.position = new Vector3(Mathf.Lerp(halfWay.x, data.X2, t), _curve.GetValAt(t), transform.position.z);
                // Scaling t by 25 opens the canopy to full width by t = 0.04, long before the
                // glide ends.
                _chuteTransform.localScale = new Vector3(Mathf.Lerp(_initialChuteScale, _expandedChuteScale, t * 25), 1, 1);

                // The tag slides and widens between t = 0.25 and 0.35, and then the amount text
                // fades in between 0.35 and 0.45.
                float textTime = Mathf.InverseLerp(.25f, .35f, t);
                _tagMain.transform.localPosition = new Vector3(Mathf.Lerp(_textLeftPos, _textRightPos, textTime),
                    _tagMain.transform.localPosition.y, _tagMain.transform.localPosition.z);
                _tagMain.transform.localScale = new Vector3(Mathf.Lerp(0, 1, textTime), _tagMain.transform.localScale.y,
                    _tagMain.transform.localScale.z);
                _displayText.alpha = Mathf.InverseLerp(.35f, .45f, t);

            }
        );

        Destroy(this.gameObject);
    }
}

[Serializable]
public struct RobotData
{
    public float Y1;
    public float D1;
    public float Y2;
    public float D2;
    public float X1;
    public float X2;
    public float Amount;

    public RobotData(float y1, float d1, float y2, float d2, float x1, float x2, float amount)
    {
        Y1 = y1;
        D1 = d1;
        Y2 = y2;
        D2 = d2;
        X1 = x1;
        X2 = x2;
        Amount = amount;
    }
}
