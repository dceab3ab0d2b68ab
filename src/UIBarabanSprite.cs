/*
 * Drives one reel symbol. While its reel moves, the sprite is tilted according to its height, and
 * it switches between blurred and sharp atlases when a spin starts and stops. It also plays the
 * symbol's win effects. Static events from the slot controller and the reel reach every instance.
 * A spin resets the sprite and starts the tilting, and the stop of its own reel freezes it and
 * restores the sharp atlas. Bonus and scatter events animate it only when its mark is of that
 * type. markInfo has to be assigned before any spin, because nearly every handler reads
 * m_markInfo.
 */
using System.Collections;
using UnityEngine;

public class UIBarabanSprite : UISprite {

    public MarkInfo markInfo
    {
        get { return m_markInfo; }
        set
        {
            // ResetAnimation restores the base sprite name, drops the bonus subscription and
            // removes any overlay, so a reassigned sprite starts clean from its new mark.
            m_markInfo = value;
            ResetAnimation();
            // Only bonus and scatter marks listen to these events, and the handlers still check
            // the type before acting.
            if (m_markInfo.markType == EExtraMarkType.bonus)
            {
                UISlotController.AnimateBonusEvent += AnimateBonus;

            }
            if (m_markInfo.markType == EExtraMarkType.scatter)
            {
                UISlotController.AnimateScatterEvent += AnimateScatter;
            }
        }
    }

    private MarkInfo m_markInfo;
    private UISpriteAnimation markAnimation;
    /// <summary>
    /// True from spin start until this sprite's own reel stops, and FixedUpdate tilts the sprite
    /// only in that window.
    /// </summary>
    private bool isRotate;
    /// <summary>
    /// Blocks a second wild cycle within the same spin, and OnStartSpin clears it.
    /// </summary>
    private bool isAnimate;
    protected override void Awake()
    {
        // Each spin reaches this sprite through two handlers: ResetAnimation clears effects, and
        // OnStartSpin switches to the blur atlas and enables tilting.
        UISlotController.OnSpinEvent += ResetAnimation;
        UISlotController.OnSpinEvent += OnStartSpin;
        UIBaraban.OnBarabanStop += OnBarabanStop;
    }

    protected override void OnStart()
    {
        depth = 5;
        SetRotation();
    }
    protected void FixedUpdate()
    {
        if (!isRotate)
        {
            return;
        }
        SetRotation();
    }
    public void SetRotation()
    {
        // The tilt around X grows with local height: y = 180 gives 95 * 0.5 = 47.5 degrees, y = 0
        // stays flat, and positions below the reel centre tilt the other way.
        transform.rotation = Quaternion.Euler(95f * (transform.localPosition.y / 360), 0, 0);
    }
    public void Animate()
    {
        TweenMark.Begin(gameObject, transform.localScale);
        // The frame overlay is built only once; later calls with markAnimation set just replay the
        // scale tween.
        if (markAnimation == null && m_markInfo.animationInfo != null && m_markInfo.animationInfo.atlas != null)
        {
            StartCoroutine(CreateAnimation());
        }
    }

    internal void AnimateExtra(EExtraMarkType animateType, int WildMultipleRnd = 0)
    {
        if(animateType == EExtraMarkType.scatter)
        {
            TweenMarkShine.Begin(gameObject, transform.localScale);
        }

        if (!isAnimate && animateType == EExtraMarkType.wild)
        {
            isAnimate = true;

            StartCoroutine(animateWild(WildMultipleRnd));
        }
    }
    IEnumerator animateWild(int WildMultipleRnd)
    {
        float AnimatedTime = 0;
        // The step delay falls linearly from 0.25 s at time 0 to 0.05 s at 1.5. Each step adds its
        // own delay, so the faces alternate faster: 0.25 s first, then about 0.217 s, until the
        // sum passes 1.5.
        AnimationCurve curve = AnimationCurve.Linear(0.0f, 0.25f, 1.5f, 0.05f);
        for (int i = 0; AnimatedTime <= 1.5f; i++)
        {
            int currentShow = i % 2;

            switch (currentShow)
            {
                case 0:
                    spriteName = "mark_wild_x5";
                    break;
                case 1:
                    spriteName = "mark_wild_x10";
                    break;
            }

            SoundManager.PlayFX("wheel_click", true);
            yield return new WaitForSeconds(curve.Evaluate(AnimatedTime));
            AnimatedTime += curve.Evaluate(AnimatedTime);
        }

        // A value of 1 ends on x5 and 2 on x10; any other value, including the default 0, keeps
        // whichever face the loop showed last.
        switch (WildMultipleRnd)
        {
            case 1:
                spriteName = "mark_wild_x5";
                break;
            case 2:
                spriteName = "mark_wild_x10";
                break;
        }

        SoundManager.PlayFX("mystery_win");
    }

    internal void StopAnimateExtra()
    {
        if (markAnimation != null)
        {
            Destroy(markAnimation.gameObject);
        }
        spriteName = m_markInfo.spriteName;
    }

    private void AnimateBonus()
    {
        if (markInfo.markType == EExtraMarkType.bonus)
        {
            Animate();
        }
    }
    private void AnimateScatter()
    {
        if (markInfo.markType == EExtraMarkType.scatter)
        {
            TweenMarkShine.Begin(gameObject, transform.localScale);
        }
    }

    /// <summary>
    /// With an overlay already present, it is only restarted with the new loop and fps values.
    /// </summary>
    private IEnumerator CreateAnimation(bool loop = true, int fps = 15)
    {
        if (markAnimation != null)
        {
            markAnimation.loop = loop;
            markAnimation.framesPerSecond = fps;
            markAnimation.ResetToBeginning();
            yield break;
        }

        // The overlay is a sibling under the reel rather than a child, placed at this sprite's
        // position shifted by dy and one unit nearer in z; it is destroyed through
        // markAnimation.gameObject.
        GameObject go = new GameObject("Animation");
        go.transform.parent = transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = transform.localPosition + new Vector3(0, m_markInfo.animationInfo.dy, -1);

        UISprite animationSprite = go.AddComponent<UISprite>();
        animationSprite.atlas = m_markInfo.animationInfo.atlas;

        markAnimation = go.AddComponent<UISpriteAnimation>();
        markAnimation.namePrefix = m_markInfo.animationInfo.prefix;
        markAnimation.loop = loop;
        markAnimation.framesPerSecond = fps;
        markAnimation.ResetToBeginning();
        // The base sprite switches to the animation sprite 0.1 s after the overlay starts.
        yield return new WaitForSeconds(0.1f);
        spriteName = m_markInfo.animationInfo.sprite;
    }
    private void OnBarabanStop(UIBaraban baraban)
    {
        // Every sprite hears every reel's stop, so only sprites under the stopped reel react. The
        // tilt is applied once more before isRotate is cleared, so the resting pose matches the
        // final position.
        if (GetComponentInParent<UIBaraban>().Equals(baraban))
        {
            SetRotation();
            isRotate = false;
            atlas = m_markInfo.spriteAtlas;
        }
    }
    private void OnStartSpin()
    {
        isAnimate = false;

        color = Color.white;
        transform.localScale = Vector3.one;
        spriteName = m_markInfo.spriteName;
        // The blur atlas is used only when it contains this mark's sprite name; otherwise the
        // sharp atlas stays.
        if (markInfo.blurspriteAtlas.GetListOfSprites().Contains(markInfo.spriteName))
        {
            atlas = markInfo.blurspriteAtlas;
        }
        else
        {
            atlas = markInfo.spriteAtlas;
        }
        isRotate = true;
    }
    private void ResetAnimation()
    {
        spriteName = m_markInfo.spriteName;
        // Only the bonus handler is detached here; the markInfo setter adds it again when the new
        // mark is a bonus.
        UISlotController.AnimateBonusEvent -= AnimateBonus;

        if (markAnimation != null)
        {
            Destroy(markAnimation.gameObject);
        }
    }
    private void OnDestroy()
    {
        UISlotController.AnimateBonusEvent -= AnimateBonus;
        UISlotController.AnimateScatterEvent -= AnimateScatter;
        UISlotController.OnSpinEvent -= ResetAnimation;
        UIBaraban.OnBarabanStop -= OnBarabanStop;
        UISlotController.OnSpinEvent -= OnStartSpin;
    }
}
