using UnityEngine;

// The scatter's shine: TweenMark's pulse, with the widget's alpha dipping to 0.5 and back.
public class TweenMarkShine : UITweener
{
    Vector3 m_scale;

    public static TweenMarkShine Begin(GameObject go, Vector3 scale)
    {
        TweenMarkShine tween = Begin<TweenMarkShine>(go, 0.5f);
        tween.m_scale = scale;
        return tween;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localScale = m_scale * (1 + 0.2f * TweenMark.Pulse(factor));
        GetComponent<UIWidget>().alpha = 1 - 0.5f * TweenMark.Pulse(factor);
    }
}
