/*
 * Wraps an AudioSource with a 0-to-1 volume multiplier that the Volume setter combines with the
 * clip's base volume and the manager's GlobalVolume; for example, a Volume of 0.5, a base of 0.8
 * and a global of 1 give 0.4. The constructor reads the AudioManager singleton, so that instance
 * must exist first.
 */
using UnityEngine;

public class RegisteredAudioSource
{
    public AudioSource AudioSource;
    private float _vol;
    private SoundClips _clip;
    
    public float Volume
    {
        get => _vol;
        set
        {
            _vol = value;
            AudioSource.volume = _vol * MonoSingleton<AudioManager>.instance.GetClipVolume(_clip) * MonoSingleton<AudioManager>.instance.GlobalVolume;
        }
    }

    public RegisteredAudioSource(AudioSource audioSource, SoundClips clip, bool loop = false)
    {
        AudioSource = audioSource;
        _clip = clip;
        AudioSource.clip = MonoSingleton<AudioManager>.instance.GetClip(_clip);
        AudioSource.loop = loop;
        Volume = 1;
    }

    public void SetClip(SoundClips clip, bool loop = false)
    {
        AudioSource.Stop();
        _clip = clip;
        AudioSource.clip = MonoSingleton<AudioManager>.instance.GetClip(clip);
        AudioSource.loop = loop;
    }

    private void UpdateGlobalVolume(float globalVol)
    {
        AudioSource.volume = _vol * MonoSingleton<AudioManager>.instance.GetClipVolume(_clip) * globalVol;
    }
}
