// Stand-in for the game engine's built-in components (UnityEngine, UnityEngine.UI,
// UnityEngine.Events) and its text package (TMPro). Nothing is drawn: components hold their values,
// an AudioSource prints the clip it starts and a text prints "ObjectName: text" when it changes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;

        /// <summary>True from Play until Stop or, when not looping, until the clip's length has passed.</summary>
        public bool isPlaying => _playing && clip != null && (loop || Time.time - _startTime < clip.length / pitch);

        public void Play()
        {
            _playing = true;
            _startTime = Time.time;
            Debug.Log("Sound: " + clip?.name);
        }

        public void Stop() => _playing = false;
    }

    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>A placeholder material with the given name; a copy when made from another material.</summary>
        public Material(string name) { this.name = name; }
        public Material(Material source) : this(source.name)
        {
            foreach (var pair in source._values) _values[pair.Key] = pair.Value;
        }

        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetColor(string name, Color value) => _values[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => _values[name + "_Offset"] = value;
        public Vector2 GetTextureOffset(string name) => _values.TryGetValue(name + "_Offset", out var v) ? (Vector2)v : default;
    }

    public class Renderer : Component
    {
        private Material _instance;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>Reading it gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get => _instance ??= sharedMaterial == null ? null : new Material(sharedMaterial);
            set => _instance = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1;
    }

    public class RectMask2D : Behaviour
    {
        public Vector4 padding { get; set; }
    }

    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        private string _text;

        /// <summary>The renderer's stand-in: a change prints "ObjectName: text".</summary>
        public string text
        {
            get => _text;
            set
            {
                if (_text == value) return;
                _text = value;
                UnityEngine.Debug.Log($"{name}: {value}");
            }
        }

        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
