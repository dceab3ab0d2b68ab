using UnityEngine;

// A 0.5 s pulse of a mark's scale up to 1.2 times and back.
public class TweenMark : UITweener
{
    Vector3 m_scale;

    public static TweenMark Begin(GameObject go, Vector3 scale)
    {
        TweenMark tween = Begin<TweenMark>(go, 0.5f);
        tween.m_scale = scale;
        return tween;
    }

    // 0 at both ends of the tween, 1 halfway
    internal static float Pulse(float factor)
    {
        return 1 - System.Math.Abs(2 * factor - 1);
    }

    protected override void OnUpdate(float factor)
    {
        transform.localScale = m_scale * (1 + 0.2f * Pulse(factor));
    }
}
