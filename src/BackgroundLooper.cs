/*
 * Scrolls the renderer's main texture horizontally at scrollSpeed units per second while
 * GameManager's shouldBackgroundScroll is set, and exposes the most recently awakened instance as
 * Instance.
 */
using UnityEngine;

public class BackgroundLooper : MonoBehaviour
{
    public float scrollSpeed = 0.5f;
    float offset;
    [HideInInspector] public Renderer mat_renderer;


    private static BackgroundLooper _instance;
    public static BackgroundLooper Instance { get => _instance; private set => _instance = value; }
    private void Awake()
    {
        _instance = this;
    }
    private void Start()
    {
        mat_renderer = GetComponent<Renderer>();
    }

    private void LateUpdate()
    {
        if (GameManager.Instance.shouldBackgroundScroll)
        {
            offset += Time.deltaTime * scrollSpeed;

            // Reading material gives this renderer its own material instance.
            mat_renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));
        }
       
    }
}
