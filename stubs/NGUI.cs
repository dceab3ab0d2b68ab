// Stand-in for the NGUI widget library: only what the scripts call. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    protected virtual void Awake()
    {
    }
    void Start() { OnStart(); }
    protected virtual void OnStart()
    {
    }

    // Sizing a widget to its art is the renderer's work.
    public void MakePixelPerfect()
    {
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}

public class UILabel : UIWidget { public string text; }

public class UIAtlas
{
    public List<string> spriteList = new List<string>();

    public List<string> GetListOfSprites() { return spriteList; }
}

public class UIPanel : MonoBehaviour
{
    public Rect clipRect;

    public void SetRect(float x, float y, float width, float height) { clipRect = new Rect(x, y, width, height); }
}

public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix;
    public bool loop = true;
    public int framesPerSecond = 30;
    float m_time;

    public void ResetToBeginning() { m_time = 0; }

    void Update()
    {
        // Frames are looked up again on every update and kept in atlas order, whereas NGUI's
        // UISpriteAnimation gathers them once and sorts them by name.
        UISprite sprite = GetComponent<UISprite>();
        List<string> frames = sprite.atlas.GetListOfSprites().FindAll(name => name.StartsWith(namePrefix));
        if (frames.Count == 0)
            return;
        int frame = (int)(m_time * framesPerSecond);
        sprite.spriteName = frames[loop ? frame % frames.Count : Math.Min(frame, frames.Count - 1)];
        m_time += Time.deltaTime;
    }
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    public GameObject eventReceiver;
    public string callWhenFinished;
    float m_factor;

    protected abstract void OnUpdate(float factor);

    void Update()
    {
        // The factor rises linearly and the tween plays once, unlike NGUI's UITweener, which
        // shapes the factor with its animation curve and supports delay, looping and ping-pong.
        m_factor = Math.Min(1, m_factor + Time.deltaTime / duration);
        OnUpdate(m_factor);
        if (m_factor < 1)
            return;
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this);
    }

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.m_factor = 0;
        tween.enabled = true;
        return tween;
    }
}

public class TweenAlpha : UITweener
{
    float m_from, m_to;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration);
        tween.m_from = go.GetComponent<UIWidget>().alpha;
        tween.m_to = alpha;
        return tween;
    }

    protected override void OnUpdate(float factor) { GetComponent<UIWidget>().alpha = m_from + (m_to - m_from) * factor; }
}

public class TweenPosition : UITweener
{
    Vector3 m_from, m_to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.m_from = go.transform.localPosition;
        tween.m_to = pos;
        return tween;
    }

    protected override void OnUpdate(float factor) { transform.localPosition = m_from + (m_to - m_from) * factor; }
}

public class TweenScale : UITweener
{
    Vector3 m_from, m_to;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.m_from = go.transform.localScale;
        tween.m_to = scale;
        return tween;
    }

    protected override void OnUpdate(float factor) { transform.localScale = m_from + (m_to - m_from) * factor; }
}
