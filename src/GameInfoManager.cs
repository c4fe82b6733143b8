/*
 * Drives the round HUD from GameManager's static events. It updates a countdown fill and timer
 * text, crossfades a sequence of pre-game panels as the countdown runs, fades a loading screen
 * near each transition, and shows the multiplier and crash texts. Subscriptions are made in
 * OnEnable and removed in OnDisable, so the handlers run only while the component is enabled.
 * Jackpot animation events set a flag that hides the panels and stops OnTimerChanged from
 * switching them or showing the loading screen until the animation ends.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameInfoManager : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _crashedText;

    [SerializeField]
    private TMP_Text _roundInfoText;

    [SerializeField]
    private TMP_Text _multiplierText;

    [SerializeField]
    private Image _countDownFill;

    [Header("Animation Params")]
    [SerializeField]
    private float _loadScreenfadeInTime = 1f;

    [SerializeField]
    private float _loadScreenfadeOutTime = 1f;

    [Header("Loading Screen")]
    [SerializeField]
    private TMP_Text _loadingScreenStatusText;

    [SerializeField]
    private CanvasGroup _loadingScreenGroup;

    [Header("Pre-Game Screen")]
    [SerializeField]
    private GameObject _preGameScreen;

    [SerializeField]
    private CanvasGroup[] _preGameElements;

    /// <summary>
    /// True between the jackpot animation's start and end events. OnTimerChanged checks it after
    /// updating the timer display.
    /// </summary>
    private bool _hideOnJackpotAnimate = false;

    private void OnEnable()
    {
        GameManager.OnTimerChanged += OnTimerChanged;
        GameManager.OnGameStateChanged += OnGameStateChanged;
        GameManager.OnMultiplierUpdate += OnMultiplierUpdate;

        JackpotAnimController.AnimationStarted += OnJackpotAnim;
        JackpotAnimController.AnimationEnded += OnJackpotAnimEnd;
    }

    private void OnDisable()
    {
        GameManager.OnTimerChanged -= OnTimerChanged;
        GameManager.OnGameStateChanged -= OnGameStateChanged;
        GameManager.OnMultiplierUpdate -= OnMultiplierUpdate;

        JackpotAnimController.AnimationStarted -= OnJackpotAnim;
        JackpotAnimController.AnimationEnded -= OnJackpotAnimEnd;
    }

    private void Start()
    {
        // All panels begin hidden; SwitchPreGameElements activates them one at a time as the
        // countdown progresses.
        HidePregameElements();
    }

    private void Update()
    {
    }

    private void OnJackpotAnim()
    {
        _hideOnJackpotAnimate = true;
        HidePregameElements();
    }

    private void OnJackpotAnimEnd()
    {
        _hideOnJackpotAnimate = false;
    }

    public void HidePregameElements()
    {
        for (var i = 0; i < _preGameElements.Length; i++)
        {
            _preGameElements[i].gameObject.SetActive(false);
        }
    }

    private void SwitchPreGameElements(int index, int preIndex)
    {
        _preGameScreen.SetActive(true);

        // An already-active panel means its crossfade has started, so the many timer ticks within
        // one slot start it only once.
        if (_preGameElements[index].gameObject.activeSelf)
            return;

        _preGameElements[index].gameObject.SetActive(true);

        // The per-step callback crossfades the two panels, giving the new one alpha t and the old
        // one 1 - t. The completion callback then deactivates the old panel.
        var routine = SprintTask.Run_c(0f, 1f, 0.5f, t =>
        {
            _preGameElements[index].alpha = t;
            _preGameElements[preIndex].alpha = 1f - t;
        },
            () =>
            {
                _preGameElements[preIndex].gameObject.SetActive(false);
            });

        StartCoroutine(routine);
    }

    private void OnTimerChanged(float countDownTimer, float expectedTime, GameManager.States state)
    {
        // Countdown text and fill update even during a jackpot animation; only the panel and
        // loading-screen logic below is suppressed.
        if (state == GameManager.States.Running)
        {
            HandleTimerInfo(countDownTimer, expectedTime);
        }
        
        if (_hideOnJackpotAnimate)
            return;

        switch (state)
        {
            case GameManager.States.Running:
                // Clamping to 0.99 keeps the index below the panel count when the countdown equals
                // its full length.
                var progress = Mathf.Clamp(countDownTimer / expectedTime, 0, 0.99f);
                var index = Mathf.FloorToInt(progress * _preGameElements.Length);


                // The index is reversed so panels run from first to last as time falls. With 3
                // panels and 30 s total, 25 s gives floor(0.833 × 3) = 2, so index 0 with previous
                // 2; 5 s gives 0, so index 2 with previous 1.
                index = (_preGameElements.Length - 1) - index;
                // Index 0 wraps its previous panel around to the last one.
                var preIndex = index - 1 < 0 ? _preGameElements.Length - 1 : index - 1;

                SwitchPreGameElements(index, preIndex);

                // In the last two seconds the loading screen fades in over the panels with a
                // whole-second count. Above that it is switched off without a fade.
                if (countDownTimer <= 2f)
                {
                    _loadingScreenStatusText.text = $"Concluding Wagers...\nStarting Game in {Mathf.FloorToInt(countDownTimer)}";
                    if (!_loadingScreenGroup.gameObject.activeSelf)
                        FadeLoadingScreenIn();
                }
                else if (_loadingScreenGroup.gameObject.activeSelf)
                {
                    _loadingScreenGroup.gameObject.SetActive(false);
                }
                break;
            // During the crash wait the loading screen shows only for the last three seconds. Its
            // text is set through GameManager's own status text reference.
            case GameManager.States.Crashed when countDownTimer <= 3f:
                GameManager.Instance.loadingScreenStatusText.text =
                    "Commencing New Wager...";
                if (!_loadingScreenGroup.gameObject.activeSelf)
                    FadeLoadingScreenIn();
                break;
        }
    }

    private void OnMultiplierUpdate(float multiplier)
    {
        // Shows two decimals and an x suffix, so 1.5 appears as "1.50x".
        _multiplierText.text = multiplier.ToString("0.00") + "x";
    }

    private void OnGameStateChanged(GameManager.States state)
    {
        switch (state)
        {
            case GameManager.States.Running:
                FadeLoadingScreenOut();
                HidePregameElements();
                _preGameScreen.SetActive(true);
                _crashedText.gameObject.SetActive(false);
                _multiplierText.gameObject.SetActive(false);
                break;
            case GameManager.States.Flying:

                _preGameScreen.SetActive(false);
                FadeLoadingScreenOut();

                _crashedText.gameObject.SetActive(false);
                _multiplierText.gameObject.SetActive(true);
                // GameManager.OnCrashData stores CrashData before the state event fires, so this
                // reads the current snapshot's reference id.
                _roundInfoText.text = GameManager.Instance.CrashData.referenceId;
                break;
            case GameManager.States.Crashed:

                _preGameScreen.SetActive(false);
                FadeLoadingScreenOut();

                _crashedText.gameObject.SetActive(true);
                _multiplierText.gameObject.SetActive(true);
                _roundInfoText.text = GameManager.Instance.CrashData.referenceId;
                break;
        }
    }

    private string MaskString(string input)
    {
        // Strings longer than 13 characters keep their first 10 and last 3 characters around five
        // asterisks, so a 16-character id becomes 18 characters. Shorter strings return unchanged.
        return input.Length > 13
            ? input.Substring(0, 10) + "*****" + input.Substring(input.Length - 3)
            : input;
    }

    private void HandleTimerInfo(float countDownTimer, float expectedTime)
    {
        // Fills by the fraction of the countdown left, so 15 of 30 seconds fills half.
        _countDownFill.fillAmount = countDownTimer / expectedTime;

        // 75.4 seconds gives 1 minute and 15 seconds, shown as "01:15".
        var minutes = Mathf.FloorToInt(countDownTimer / 60F);
        var seconds = Mathf.FloorToInt(countDownTimer % 60F);

        _roundInfoText.text = $"Next round starts in {string.Format("{0:00}:{1:00}", minutes, seconds)}";
    }

    public void FadeLoadingScreenIn()
    {
        // Resetting alpha before activation keeps a previous fade's final alpha from flashing for
        // a frame.
        _loadingScreenGroup.alpha = 0f;
        _loadingScreenGroup.gameObject.SetActive(true);

        SprintTask.Run(0f, 1f, _loadScreenfadeInTime, t =>
        {
            _loadingScreenGroup.alpha = t;
        });
    }
    
    public async void FadeLoadingScreenOut()
    {
        // Skips the fade when the screen is already hidden; OnGameStateChanged calls this on every
        // state change.
        if (!_loadingScreenGroup.gameObject.activeSelf)
            return;
        
        await SprintTask.Run_(1f, 0f, _loadScreenfadeOutTime, t =>
        {
            _loadingScreenGroup.alpha = t;
        });
        
        // Deactivation waits for the fade to finish. Being async void, the method returns to its
        // callers at the await.
        _loadingScreenGroup.gameObject.SetActive(false);
    }

    public void HidePreGameScreenDuringAnimation()
    {
        _preGameScreen.SetActive(false);
    }
}
