/*
 * Plays the jackpot-win sequence whenever GameManager.OnJackpotDrop fires. The panel slides in,
 * seven dial materials spin to tier-specific offsets, confetti and the win sound play, and the
 * info board shows the amount and a partly starred ticket id. A mask then swipes, the weight
 * chains are cut, and the panel slides out. Every stage awaits SprintTask.Run_ or Task.Delay, so
 * the steps run strictly in order inside one async call bracketed by AnimationStarted and
 * AnimationEnded. The dial and wavy materials are the referenced Material assets themselves, so
 * every renderer sharing them changes too.
 */
using System;
using System.Text;
using System.Threading.Tasks;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class JackpotAnimController : MonoBehaviour
{
    public static event Action AnimationStarted;

    public static event Action AnimationEnded;

    [SerializeField] private Transform _jackpotTransform;

    [Space]
    [SerializeField] private Transform _infoBoardTransform;

    [SerializeField] private Image _infoBoardBckgnd;

    [SerializeField] private TMP_Text _ticketIDText;

    [SerializeField] private TMP_Text _amountText;

    [SerializeField] private Material _wavyRectMaterial;

    [SerializeField] private CanvasGroup _jackpotTypeGroup;

    [SerializeField] private Image _jackpotTypeBckgnd;

    [SerializeField] private TMP_Text _jackpotTypeText;

    [SerializeField] private ParticleSystem _confettiPS;

    [SerializeField] private WeightChain _leftWeightChain;

    [SerializeField] private WeightChain _rightWeightChain;

    [Header("Animation Params")]
    [SerializeField] private AnimationCurve _dialSpeedCurve;

    [SerializeField] private AnimationCurve _easeInCurve;

    [SerializeField] private float _baseYPos;

    [SerializeField] private float _activeYPos;

    [Space]
    [SerializeField] private float _infoBoardBasePos;

    [SerializeField] private float _infoBoardActivePos;

    [SerializeField] private RectMask2D _rectMask;

    [SerializeField] private float _rectMaskFinalLeftPad;

    [Header("Colors")]
    [SerializeField] private Color _bronzeColor;

    [SerializeField] private Color _silverColor;

    [SerializeField] private Color _goldColor;

    /// <summary>
    /// One texture offset per dial, read by dial index during the spin, so each array needs as many
    /// entries as _dialMaterials.
    /// </summary>
    [SerializeField] private float[] _bronzePositions = new float[7];

    [SerializeField] private float[] _silverPositions = new float[7];

    [SerializeField] private float[] _goldPositions = new float[7];

    [SerializeField] private Material[] _dialMaterials = new Material[7];

    [SerializeField] private float _slideInDuration = 1f;

    [SerializeField] private float _dialSpinDuration = 1.5f;

    /// <summary>
    /// Delay, in spin-parameter units, between the start of one dial and the next.
    /// </summary>
    [SerializeField] private float _timingShift = 0.1f;

    /// <summary>
    /// Added as curveValue times this. When the curve value is 1, the added offset is a whole
    /// number.
    /// </summary>
    [SerializeField] private int _spinintensity = 3;

    [Space]
    [SerializeField] private float _iniWindStrength = -0.1f;

    [SerializeField] private float _finWindStrength = -0.15f;

    [SerializeField] private float _infoBoardSlideInDur = 1f;

    [SerializeField] private float _showAmountDur = 1f;

    [SerializeField] private float _showTicketIdDur = 1f;

    [SerializeField] private float _maskSwipeDur = 0.4f;

    private void OnEnable()
    {
        GameManager.OnJackpotDrop += AnimateJackpot;
    }

    private void OnDisable()
    {
        GameManager.OnJackpotDrop -= AnimateJackpot;
    }

    public async void AnimateJackpot(Jackpot jackpot)
    {
        AnimationStarted?.Invoke();

        _leftWeightChain.WindStrength = _iniWindStrength;
        _rightWeightChain.WindStrength = _iniWindStrength;

        // Resets the board, the type label and every dial offset, so each run starts from the same
        // state.
        SetYpos(_infoBoardTransform, _infoBoardBasePos);
        _jackpotTypeGroup.alpha = 0f;
        for (int i = 0; i < _dialMaterials.Length; i++)
        {
            _dialMaterials[i].mainTextureOffset = new Vector2(0, 0);
        }

        _jackpotTransform.gameObject.SetActive(true);
        // The returned source is kept so it can be stopped at the end of the sequence.
        AudioSource bellsComingDown = MonoSingleton<AudioManager>.instance.PlaySfx(SoundClips.BellComingDown);
        await SprintTask.Run_(0, 1, _slideInDuration, (t) =>
        {
            SetYpos(_jackpotTransform, Mathf.Lerp(_baseYPos, _activeYPos, _easeInCurve.Evaluate(t)));
        });

        MonoSingleton<AudioManager>.instance.PlaySfx(SoundClips.JackpotDials);

        var (dialPositions, color, winClip) = GetColorSpecifics(jackpot.jackpotType);

        // The range extends past 1 so that later dials can finish. Dial i maps t through the
        // window [i·shift, 1+i·shift]. With a shift of 0.1 and t=0.35, dial 0 is at 0.35 and dial
        // 3 at 0.05, while dial 4 is clamped to 0.
        await SprintTask.Run_(0, 1 + _timingShift * _dialMaterials.Length, _dialSpinDuration, (t) =>
        {
            for (int i = 0; i < _dialMaterials.Length; i++)
            {
                float xvalue = Mathf.InverseLerp(0 + i * _timingShift, 1 + i * _timingShift, t);
                float yValue = _dialSpeedCurve.Evaluate(xvalue);
                // Offset = y·intensity + lerp(position, 0, y). A curve value of 0 gives
                // dialPositions[i], and a value of 1 gives exactly _spinintensity. With position
                // 0.3, intensity 3 and y=0.5, the offset is 1.5+0.15=1.65.
                _dialMaterials[i].mainTextureOffset = new Vector2(0, yValue * _spinintensity + Mathf.Lerp(dialPositions[i], 0, yValue));
            }

            // t runs beyond 1 here, but Mathf.Lerp clamps it, so the wind holds its final strength
            // once t reaches 1.
            _leftWeightChain.WindStrength = Mathf.Lerp(_iniWindStrength, _finWindStrength, t);
            _rightWeightChain.WindStrength = Mathf.Lerp(_iniWindStrength, _finWindStrength, t);
        });

        _confettiPS.Play();
        MonoSingleton<AudioManager>.instance.PlaySfx(winClip);

        _ticketIDText.text = MaskString(jackpot.ticketId, 0.7f);
        _amountText.text = jackpot.jackpotAmount.ToString("0.00");

        _amountText.color = color;

        _wavyRectMaterial.SetColor("_Color", color);

        // The background is the tier colour moved 42% of the way toward black.
        _infoBoardBckgnd.color = Color.Lerp(color, Color.black, 0.42f);

        // Clears the mask padding so the later swipe begins from zero left padding.
        _rectMask.padding = Vector4.zero;

        _jackpotTypeText.text = jackpot.jackpotType.ToLower();
        _jackpotTypeBckgnd.color = color;
        await SprintTask.Run_(0, 1, _infoBoardSlideInDur, (t) =>
        {
            float val;

            // The type label fades in over the first 20% of the slide while shrinking from double
            // size. At t=0.1, alpha is 0.5 and scale is 1.5.
            val = Mathf.InverseLerp(0, 0.2f, t);

            _jackpotTypeGroup.alpha = val;

            val = 1 - val;
            _jackpotTypeGroup.transform.localScale = Vector3.one + Vector3.one * val;

            SetYpos(_infoBoardTransform, Mathf.Lerp(_infoBoardBasePos, _infoBoardActivePos, t));
        });

        // Task.Delay takes milliseconds and counts real time, whereas the Run_ tweens advance by
        // Time.deltaTime.
        await Task.Delay((int)(_showAmountDur * 1000));

        MonoSingleton<AudioManager>.instance.PlaySfx(SoundClips.PageFlip);

        await SprintTask.Run_(0, 1, _maskSwipeDur, (t) =>
        {
            // Copies the padding so that only the left component changes.
            Vector4 mask = _rectMask.padding;
            mask.x = Mathf.Lerp(0, _rectMaskFinalLeftPad, t);
            _rectMask.padding = mask;
        });

        await Task.Delay((int)(_showTicketIdDur * 1000));
        bellsComingDown.Stop();

        _leftWeightChain.CutChain(1);
        _rightWeightChain.CutChain(1);

        await SprintTask.Run_(0, 1, _slideInDuration, (t) =>
       {
           SetYpos(_jackpotTransform, Mathf.Lerp(_activeYPos, _baseYPos, _easeInCurve.Evaluate(t)));
       });

        // The chains are reset only after the slide-out has finished.
        _leftWeightChain.ResetWeightChain();
        _rightWeightChain.ResetWeightChain();

        AnimationEnded?.Invoke();
    }

    /// <summary>
    /// Replaces the first floor(factor·length) characters with '*'. "ABCDEFGHIJ" with 0.7 gives
    /// "*******HIJ". A null str throws at str.Length.
    /// </summary>
    private string MaskString(string str, float factor)
    {
        factor = Mathf.Clamp01(factor);
        int maskableCharCount = Mathf.FloorToInt(factor * str.Length);
        StringBuilder stringBuilder = new StringBuilder(str);

        for (int i = 0; i < maskableCharCount; i++)
        {
            stringBuilder[i] = '*';
        }

        return stringBuilder.ToString();
    }

    private void SetYpos(Transform transf, float yPos)
    {
        Vector3 pos = transf.localPosition;
        pos.y = yPos;
        transf.localPosition = pos;
    }

    //returns the dial positions, color and win clip for the given jackpot type
    private (float[], Color, SoundClips) GetColorSpecifics(string jackpotType)
    {
        // An unmatched type keeps these defaults: a one-element array, white and the bronze clip.
        // The spin indexes dialPositions by dial index, so it needs one entry per dial. Matching
        // ignores case.
        float[] dialPositions = new float[1];
        Color color = Color.white;
        SoundClips winClip = SoundClips.BronzeWin;

        if (jackpotType.ToLower() == "bronze")
        {
            dialPositions = _bronzePositions;
            color = _bronzeColor;
            winClip = SoundClips.BronzeWin;
        }
        else if (jackpotType.ToLower() == "silver")
        {
            dialPositions = _silverPositions;
            color = _silverColor;
            winClip = SoundClips.SilverWin;
        }
        else if (jackpotType.ToLower() == "gold")
        {
            dialPositions = _goldPositions;
            color = _goldColor;
            winClip = SoundClips.GoldWin;
        }

        return (dialPositions, color, winClip);
    }
}
