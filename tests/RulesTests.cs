// The rules that need no server, run through the project's own classes on the engine stand-in.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void CubicCurveMatchesValueAndSlopeAtBothEnds()
    {
        float y1 = 3, d1 = 0.5f, y2 = -1, d2 = 2, t1 = 2, t2 = 5;
        var curve = new C1CubicCurve(y1, d1, y2, d2, t1, t2);
        // This is a central difference with h = 0.001, giving (f(t+h) − f(t−h)) / 0.002. Float
        // rounding limits the slopes to one decimal, while the values hold to three.
        float Slope(float t) => (curve.GetValAt(t + 1e-3f) - curve.GetValAt(t - 1e-3f)) / 2e-3f;

        Assert.Equal(y1, curve.GetValAt(t1), 3);
        Assert.Equal(y2, curve.GetValAt(t2), 3);
        Assert.Equal(d1, Slope(t1), 1);
        Assert.Equal(d2, Slope(t2), 1);
    }

    [Fact]
    public void TweensRunOverFramesAndEndExactlyAtMax()
    {
        Engine.Empty();
        var host = new GameObject("host").AddComponent<SprintTask>();
        var coroutineValues = new List<float>();
        var taskValues = new List<float>();
        bool completed = false;

        // The coroutine form and the task form both tween from 2 to 5 over 0.2 seconds. The wait
        // gives them up to 5 seconds to finish.
        host.StartCoroutine(SprintTask.Run_c(2f, 5f, 0.2f, coroutineValues.Add, () => completed = true));
        var task = SprintTask.Run_(2f, 5f, 0.2f, taskValues.Add);
        Engine.Until(() => completed && task.IsCompleted, 5);

        foreach (var values in new[] { coroutineValues, taskValues })
        {
            // More than three values means the value is reported once a frame rather than only at
            // the start and end.
            Assert.True(values.Count > 3, "one call a frame");
            Assert.Equal(2f, values[0]);
            Assert.Equal(5f, values[^1]);
            // The last value is exactly 5 while the one before it is lower, so the final step is
            // clamped to the maximum rather than overshooting.
            Assert.True(values[^2] < 5f);
        }
    }

    [Fact]
    public async Task ZeroDurationTweenCallsOnceWithMax()
    {
        var values = new List<float>();
        // With zero duration the task reports only the maximum. It completes without any engine
        // frames, so no scene is started.
        await SprintTask.Run_(1f, 3f, 0f, values.Add);
        Assert.Equal(new[] { 3f }, values);
    }

    [Fact]
    public void AudioLooperSwitchesToLoopWhenStartClipEndsButNotAfterStop()
    {
        Engine.Empty();
        var go = new GameObject("audio");
        var looper = go.AddComponent<AudioLooper>();
        // The start clip is 441 samples at 44100 Hz, which is 0.01 seconds, so it ends within a
        // frame or two. The loop clip lasts one second.
        var start = AudioClip.Create("start", 441, 1, 44100, false);
        var loop = AudioClip.Create("loop", 44100, 1, 44100, false);
        looper.SetupLooper(start, loop, go.AddComponent<AudioSource>());

        looper.Restart();
        // When the start clip ends, the looper swaps in the loop clip and turns looping on.
        Engine.Until(() => looper.State == AudioLooper.States.Looping, 2);
        Assert.Same(loop, looper.AudioSource.clip);
        Assert.True(looper.AudioSource.loop);

        looper.Restart();
        // A Stop right after Restart must cancel the pending swap. After 0.1 seconds the state is
        // still Stopped and the start clip is still loaded.
        looper.Stop();
        Engine.Until(() => false, 0.1f);
        Assert.Equal(AudioLooper.States.Stopped, looper.State);
        Assert.Same(start, looper.AudioSource.clip);
    }

    [Fact]
    public void WrapperReadsRawAndWrappedLists()
    {
        var raw = Wrapper<JackpotAgentContribution>.DeserializeRawJsonList("[{\"jackpotType\":\"gold\",\"jackpotContributions\":12.5}]");
        Assert.Equal("gold", raw[0].jackpotType);
        Assert.Equal(12.5f, raw[0].jackpotContributions);

        var wrapped = Wrapper<RoundBet>.WrapAndSerializeRawList(new List<RoundBet> { new RoundBet { ticketId = "T1" } });
        Assert.Equal("T1", Wrapper<RoundBet>.DeserializeWrappedList(wrapped)[0].ticketId);
        // An empty string gives null instead of an empty list or an exception.
        Assert.Null(Wrapper<RoundBet>.DeserializeWrappedList(""));
    }

    [Fact]
    public void DictionaryParsingFallsBackToDefaults()
    {
        // " 2.5 " parses despite the spaces, while "x" falls back to the default.
        var dict = new Dictionary<string, string> { ["d"] = " 2.5 ", ["i"] = "7", ["bad"] = "x" };
        Assert.Equal(2.5, dict.GetDouble("d", -1));
        Assert.Equal(7, dict.GetInt("i", -1));
        Assert.Equal(-1, dict.GetDouble("missing", -1));
        Assert.Equal(-1, dict.GetInt("bad", -1));
        // GetInt does not truncate "2.5" to 2; the parse fails and the default -1 comes back.
        Assert.Equal(-1, dict.GetInt("d", -1));
    }

    [Fact]
    public void RotateOnYTurnsXTowardZ()
    {
        // Turning 90 degrees about Y sends (1, 2, 0) to (0, 2, 1): x moves into z and y is
        // unchanged.
        var v = new Vector3(1, 2, 0).RotateOnY(90);
        Assert.Equal(0, v.x, 4);
        Assert.Equal(2, v.y, 4);
        Assert.Equal(1, v.z, 4);
    }
}
