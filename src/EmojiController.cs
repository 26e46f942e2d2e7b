/*
 * Animates an Image through a serialized list of sprites at a fixed frame rate, or leaves the
 * image static when the list is empty. Awake anchors the RectTransform at its parent's center,
 * zeroes its position and records whether there are frames. Start reverses the list and turns FPS
 * into a per-frame time. Enabling plays or stops depending on autoPlay, and while playing, Update
 * advances the frames, wraps to the first one and raises onDynamicReachEnd on each loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[RequireComponent(typeof(Image))]
public class EmojiController : MonoBehaviour
{
    [SerializeField]
    List<Sprite> spirtes = new List<Sprite>();

    public bool autoPlay = true;       // 自动播放

    [SerializeField]
    private int FPS = 6;

    protected enum EState
    {
        idle = 0,
        playing,
        paused,
    }

    private Image _emoji;
   
    /// <summary>
    /// [BlackList] hides this property from the generated Lua bindings. It fetches the Image lazily
    /// and caches it.
    /// </summary>
    [BlackList]
    public Image emoji
    {
        get
        {
            if (_emoji == null)
            {
                _emoji = transform.GetComponent<Image>();
            }
            return _emoji;
        }
    }
    int frame;
    float elapsedTime;
    EState state;
    float frame_time = 0f;
    public bool isPlaying
    {
        get
        {
            return state == EState.playing;
        }
    }

    public bool isPaused
    {
        get
        {
            return state == EState.paused;
        }
    }

    public bool isDynamic { get; private set; }

    public Action onDynamicReachEnd;

    void Awake()
    {
        RectTransform pos = transform.GetComponent<RectTransform>();
        pos.anchorMax = new Vector2(0.5f, 0.5f);
        pos.anchorMin = new Vector2(0.5f, 0.5f);
        pos.anchoredPosition = new Vector3(0.0f, 0.0f, 0.0f);

        isDynamic = spirtes != null && spirtes.Count > 0;
    }

    void Start()
    {
        // The list is reversed in place, so frames play from the last serialized sprite to the
        // first; Start runs only once, so the reversal happens once.
        spirtes.Reverse();
        // A non-positive FPS falls back to 0.06 s per frame; the default FPS of 6 gives about
        // 0.167 s.
        frame_time = FPS > 0 ? (1.0f / FPS) : 0.06f;
    }

    void OnEnable()
    {
        if (autoPlay)
        {
            Play();
        }
        else
        {
            Stop();
        }
    }
    
    public void Play()
    {
        state = EState.playing;
        // Play restarts at frame 0 but keeps elapsedTime, so the first step can come early.
        frame = 0;
        SetSprite(frame);
    }

    public void Stop()
    {
        elapsedTime = 0f;
        frame = 0;
        SetSprite(frame);
        state = EState.idle;
    }

    public void Pause()
    {
        if (state == EState.playing)
        {
            state = EState.paused;
        }
    }

    public void Resume()
    {
        if (state == EState.paused)
        {
            state = EState.playing;
        }
    }

    private void SetSprite(int index)
    {
        // A static emoji (empty list) keeps the Image's own sprite.
        if (index < spirtes.Count)
            emoji.sprite = spirtes[index];
    }

    void Update()
    {
        if (state != EState.playing || !isDynamic)
            return;
        // The timer resets to 0 instead of having frame_time subtracted, so leftover time is
        // dropped and at most one frame advances per Update. Example: with 3 sprites, frames run
        // 0, 1, 2, then back to 0 as onDynamicReachEnd is raised.
        elapsedTime += Time.deltaTime;
        if (elapsedTime > frame_time)
        {
            elapsedTime = 0;
            ++frame;

            if (frame >= spirtes.Count)
            {
                frame = 0;
                if (onDynamicReachEnd != null)
                    onDynamicReachEnd();
            }

            SetSprite(frame);
        }
    }
}
