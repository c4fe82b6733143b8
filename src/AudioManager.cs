/*
 * Drives the game's audio from GameManager. On first enable it adds an airplane looper, a looping wind
 * source and three one-shot sfx sources to this object. State-change events restart or stop the
 * engine and fire the beep and the explosion, while Update reads the current odds each frame to
 * set engine and wind volumes. Clips and their base volumes come from two parallel arrays indexed
 * by the SoundClips value, so both arrays must follow that enum's order.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoSingleton<AudioManager>
{
    [Header("For Timeline Ball Hit sfx")]
    [SerializeField] AudioSource _audioSourceBallHit;
    [SerializeField] [HideInInspector] private AudioClip[] _audioLibrary;
    [SerializeField] [HideInInspector] private float[] _audioVolumes;

    public float GlobalVolume { get; private set; } = 1;

    [Header("Sound Lerp values")]
    [SerializeField, Tooltip("At this value of Odds/Gains, we should hear max wind volume")] float _gainValueForMaxWindVolume = 1.4f;
    
    private AudioSource[] _sfxs = new AudioSource[3];
    private AudioLooper _airplaneAudio;
    private RegisteredAudioSource _windAudio;

    #region reset/registering audio

    private void RegisterSources()
    {
        // Restart starts the start clip at once, and UpdateVolumeWithFlight corrects its volume
        // each frame while the game is Running.
        _airplaneAudio = CreateRegisteredAudioLooper(gameObject, SoundClips.AirplaneStart, SoundClips.AirplaneLoop);
        _airplaneAudio.Restart();
        
        _windAudio = CreateRegisteredAudioSource(gameObject, SoundClips.WindNoise, true);
        _windAudio.AudioSource.Play();
        
        for (int i = 0; i < _sfxs.Length; i++)
        {
            _sfxs[i] = gameObject.AddComponent<AudioSource>();
        }
    }
    
    #endregion

    private void OnEnable()
    {
        if (_airplaneAudio == null)
            RegisterSources();
        GameManager.OnGameStateChanged += OnGameStateChanged;
    }

    private void OnDisable()
    {
        GameManager.OnGameStateChanged -= OnGameStateChanged;
    }

    private void Update()
    {
        UpdateVolumeWithFlight(GameManager.Instance.CrashData.currentOdds);
    }

    #region Event stuff

    private void UpdateVolumeWithFlight(float gains)
    {
        // Engine volume is refreshed only while Running; in Flying and Crashed it keeps its last
        // value.
        switch (GameManager.Instance.State)
        {
            case GameManager.States.Running:
                if (_airplaneAudio.State == AudioLooper.States.PlayingFirst)
                {
                    _airplaneAudio.AudioSource.volume = GetClipVolume(SoundClips.AirplaneStart) * GlobalVolume;
        
                }
                else if (_airplaneAudio.State == AudioLooper.States.Looping)
                {
                    _airplaneAudio.AudioSource.volume = GetClipVolume(SoundClips.AirplaneLoop) * GlobalVolume;
                }
                _windAudio.Volume = 0;
                break;
            case GameManager.States.Flying:
                // InverseLerp with reversed bounds maps gains of 1 to t = 1 and gains at or above
                // _gainValueForMaxWindVolume to t = 0, so the wind rises from silent to full as
                // the odds climb: with the default 1.4, gains of 1.2 give t = 0.5 and a wind
                // volume of 0.5.
                float t = Mathf.InverseLerp(_gainValueForMaxWindVolume, 1, gains);
                _windAudio.Volume = 1 - t;
                break;
            case GameManager.States.Crashed:
                _windAudio.Volume = 0;
                break;
        }
    }
    
    private void OnGameStateChanged(GameManager.States state)
    {
        switch (state)
        {
            case GameManager.States.Running:
                _airplaneAudio.Restart();
                break;
            case GameManager.States.Flying:
                PlaySfx(SoundClips.Beep);
                break;
            case GameManager.States.Crashed:
                _airplaneAudio.Stop();
                PlaySfx(SoundClips.PlaneExplosion);
                break;
        }
    }

    #endregion
    /// <summary>
    /// Plays on the first idle sfx source, or on the first source if all are busy
    /// </summary>
    public AudioSource PlaySfx(SoundClips clip)
    {
        // If every source is busy the loop never breaks, so index 0 is reused and whatever it was
        // playing is cut off.
        int quietestIndex = 0;
        for (int i = 0; i < _sfxs.Length; i++)
        {
            if (!_sfxs[i].isPlaying)
            {
                quietestIndex = i;
                break;
            }
        }
        
        _sfxs[quietestIndex].Stop();
        //Reset pitch
        _sfxs[quietestIndex].pitch = 1;
        _sfxs[quietestIndex].clip = GetClip(clip);
        _sfxs[quietestIndex].volume = GetClipVolume(clip) * GlobalVolume;
        _sfxs[quietestIndex].Play();
        return _sfxs[quietestIndex];
    }

    public AudioClip GetClip(SoundClips clip)
    {
        return _audioLibrary[(int)clip];
    }

    public float GetClipVolume(SoundClips clip)
    {
        return _audioVolumes[(int)clip];
    }

    public RegisteredAudioSource CreateRegisteredAudioSource(GameObject obj, SoundClips clip, bool loop)
    {
        // The source is added to the given object, and the wrapper immediately sets its clip, its
        // loop flag and a volume of 1.
        return new RegisteredAudioSource(obj.AddComponent<AudioSource>(), clip, loop);
    }

    public AudioLooper CreateRegisteredAudioLooper(GameObject obj, SoundClips startClip, SoundClips loopClip)
    {
        AudioSource source = obj.AddComponent<AudioSource>();
        AudioLooper looper = obj.AddComponent<AudioLooper>();
        looper.SetupLooper(GetClip(startClip), GetClip(loopClip), source);
        return looper;
    }

}
