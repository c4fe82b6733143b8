/*
 * Plays an intro clip once and then switches the same AudioSource to a looping clip. SetupLooper
 * must supply the clips and source before Restart. Update polls the source and switches to the
 * loop only while the state is still PlayingFirst, so Stop, which leaves that state, prevents the
 * switch.
 */
using UnityEngine;

public class AudioLooper : MonoBehaviour
{
    public enum States
    {
        PlayingFirst,
        Looping,
        Stopped
    }

    public AudioClip StartClip;
    public AudioClip LoopClip;
    public AudioSource AudioSource;

    public States State { get; private set; }

    public void SetupLooper(AudioClip startClip, AudioClip loopClip, AudioSource source)
    {
        StartClip = startClip;
        LoopClip = loopClip;
        AudioSource = source;
    }

    public void Restart()
    {
        AudioSource.loop = false;
        AudioSource.clip = StartClip;
        AudioSource.Play();
        State = States.PlayingFirst;
    }

    private void Update()
    {
        if (State == States.PlayingFirst && !AudioSource.isPlaying)
        {
            SwitchToLoop();
        }
    }

    private void SwitchToLoop()
    {
        AudioSource.clip = LoopClip;
        AudioSource.loop = true;
        AudioSource.Play();
        State = States.Looping;
    }

    public void Stop()
    {
        State = States.Stopped;
        AudioSource.Stop();
    }
}
