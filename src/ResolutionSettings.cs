/*
 * Settings-page controller for display options. It reflects the stored fullscreen and resolution
 * choices as checkbox images and forwards clicks to Resolutions, which persists and applies them.
 * It also toggles a player-card ratio flag and broadcasts it through a static event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class ResolutionSettings : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    Image[] _checkBoxes = new Image[System.Enum.GetNames(typeof(Resolutions.Res)).Length];
    [SerializeField]
    Image _fullscreenCheckbox;
    /// <summary>
    /// Held only in memory, so each instance starts with the flag on.
    /// </summary>
    bool _constantPlayerCardRatio = true;
    [SerializeField]
    Image _cPCBCheckbox;
    public static string ResKey { get; } = "AviataRes";
    public static string FullScreenKey { get; } = "AviataFullScreen";
    public static event System.Action<bool> playerCardRatioBehaviourChanged;
    public bool ConstantPlayerCardRatio { get { return _constantPlayerCardRatio; } }

    private void Awake()
    {
        RenderFullScreenState();
        RenderResolutionState(Resolutions.Resolution);
    }

    void RenderFullScreenState()
    {
        if (!Resolutions.FullScreenMode)
        {
            _fullscreenCheckbox.enabled = false;
            return;
        }
        _fullscreenCheckbox.enabled = true;
    }

    public void ToggleFullscreen()
    {
        Resolutions.SetFullScreenMode(!Resolutions.FullScreenMode);
        RenderFullScreenState();
    }

    void RenderResolutionState(int state)
    {
        foreach (var item in _checkBoxes)
        {
            item.enabled = false;
        }
        // Exactly one box is shown; a stored index outside the array throws here.
        _checkBoxes[state].enabled = true;
    }

    public void SetResolution(int res)
    {
        Resolutions.SetResolution((Resolutions.Res)res);
        RenderResolutionState(res);
    }

    public void SetPlayerCardRatioBehaviour()
    {
        _constantPlayerCardRatio = !_constantPlayerCardRatio;
        _cPCBCheckbox.enabled = _constantPlayerCardRatio;
        // Listeners get the new value after the checkbox already shows it.
        playerCardRatioBehaviourChanged?.Invoke(_constantPlayerCardRatio);
    }
}
