// Stand-in for LeanTween's LTDescr: one tween (what it moves, from, to, time, ease, callbacks), advanced by the runner.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tween, advanced only by the runner in LeanTween.cs. Unlike LeanTween's LTDescr, it has no
/// loop, repeat, ping-pong, path, punch or curve settings, and its ease knows only the few curves
/// this stub's LeanTweenType declares.
/// </summary>
public class LTDescr
{
    internal enum Kind { Value, Move, MoveLocal, MoveX, MoveY, Scale, Size, Alpha, Color, RotateAroundLocal, DelayedCall }

    static int sNextId;

    readonly Kind mKind;
    readonly float mTime;
    float mDelay;
    float mPassed;
    bool mStarted;
    LeanTweenType mEase = LeanTweenType.linear;
    Action mOnStart;
    Action mOnComplete;
    Action<float> mOnUpdateFloat;
    Action<Vector2> mOnUpdateVector2;
    Color mFromColor;
    Quaternion mFromRotation;

    internal readonly GameObject target;
    internal Vector3 from;
    internal Vector3 to;
    internal Transform toTransform;
    internal Color toColor;
    internal Vector3 axis;
    internal bool ignoreTimeScale;
    internal bool cancelled;

    internal LTDescr(Kind pKind, GameObject pTarget, float pTime)
    {
        id = ++sNextId;
        mKind = pKind;
        target = pTarget;
        mTime = pTime;
    }

    /// <summary>
    /// The id is a plain count from 1 over the process. LeanTween's own id packs a pool slot with a
    /// reuse counter instead.
    /// </summary>
    public int id { get; private set; }

    public LTDescr setDelay(float delay) { mDelay = delay; return this; }
    public LTDescr setEase(LeanTweenType easeType) { mEase = easeType; return this; }
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
    public LTDescr setOnStart(Action onStart) { mOnStart = onStart; return this; }
    public LTDescr setOnComplete(Action onComplete) { mOnComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { mOnUpdateFloat = onUpdate; return this; }
    // The unused optional parameter is LeanTween's own: it makes an untyped lambda pick the float form.
    public LTDescr setOnUpdate(Action<Vector2> onUpdate, object onUpdateParam = null) { mOnUpdateVector2 = onUpdate; return this; }

    /// <summary>One frame; true when the time is up (or the target object is gone).</summary>
    internal bool advance(float pDeltaTime)
    {
        if ((object)target != null && target == null) return true;
        if (mDelay > 0f)
        {
            mDelay -= pDeltaTime;
            if (mDelay > 0f) return false;
            pDeltaTime = -mDelay;
        }
        if (!mStarted)
        {
            mStarted = true;
            begin();
            if (mOnStart != null) mOnStart();
        }
        mPassed += pDeltaTime;
        float ratio = mTime <= 0f ? 1f : Mathf.Clamp01(mPassed / mTime);
        apply(ease(ratio));
        return ratio >= 1f;
    }

    internal void finish()
    {
        if (mOnComplete != null && !((object)target != null && target == null)) mOnComplete();
    }

    // The start values are read when the tween starts, after its delay, as LeanTween does.
    void begin()
    {
        Transform t = (object)target == null ? null : target.transform;
        switch (mKind)
        {
            case Kind.Move: from = t.position; break;
            case Kind.MoveLocal: from = t.localPosition; break;
            case Kind.MoveX: from = new Vector3(t.position.x, 0f); break;
            case Kind.MoveY: from = new Vector3(t.position.y, 0f); break;
            case Kind.Scale: from = t.localScale; break;
            case Kind.Size: from = ((RectTransform)t).sizeDelta; break;
            case Kind.Alpha: from = new Vector3(getAlpha(), 0f); break;
            case Kind.Color: mFromColor = getColor(); break;
            case Kind.RotateAroundLocal: mFromRotation = t.localRotation; break;
        }
    }

    void apply(float pEased)
    {
        Transform t = (object)target == null ? null : target.transform;
        Vector3 now = Vector3.LerpUnclamped(from, toTransform != null ? toTransform.position : to, pEased);
        switch (mKind)
        {
            case Kind.Move: t.position = now; break;
            case Kind.MoveLocal: t.localPosition = now; break;
            case Kind.MoveX: t.position = new Vector3(now.x, t.position.y, t.position.z); break;
            case Kind.MoveY: t.position = new Vector3(t.position.x, now.x, t.position.z); break;
            case Kind.Scale: t.localScale = now; break;
            case Kind.Size: ((RectTransform)t).sizeDelta = now; break;
            case Kind.Alpha: setAlpha(now.x); break;
            case Kind.Color: setColor(Color.Lerp(mFromColor, toColor, pEased)); break;
            case Kind.RotateAroundLocal: t.localRotation = mFromRotation * Quaternion.AngleAxis(to.x * pEased, axis); break;
        }
        if (mOnUpdateFloat != null) mOnUpdateFloat(mKind == Kind.Value ? now.x : pEased);
        if (mOnUpdateVector2 != null) mOnUpdateVector2(now);
    }

    // Alpha on a RectTransform: its CanvasGroup if it has one, else its graphic's colour.
    float getAlpha()
    {
        CanvasGroup group = target.GetComponent<CanvasGroup>();
        if (group != null) return group.alpha;
        Graphic graphic = target.GetComponent<Graphic>();
        return graphic != null ? graphic.color.a : 1f;
    }

    void setAlpha(float pAlpha)
    {
        CanvasGroup group = target.GetComponent<CanvasGroup>();
        Graphic graphic = target.GetComponent<Graphic>();
        if (group != null)
        {
            group.alpha = pAlpha;
        }
        else if (graphic != null)
        {
            Color c = graphic.color;
            c.a = pAlpha;
            graphic.color = c;
        }
    }

    // Colour of the object's UI graphic, or else of its sprite renderer.
    Color getColor()
    {
        Graphic graphic = target.GetComponent<Graphic>();
        if (graphic != null) return graphic.color;
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        return sprite != null ? sprite.color : Color.white;
    }

    void setColor(Color pColor)
    {
        Graphic graphic = target.GetComponent<Graphic>();
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        if (graphic != null) graphic.color = pColor;
        else if (sprite != null) sprite.color = pColor;
    }

    /// <summary>
    /// Any ease type this switch does not name, including notUsed, falls back to linear. LeanTween
    /// itself gives notUsed and many more types their own curves.
    /// </summary>
    float ease(float pRatio)
    {
        float t = pRatio;
        switch (mEase)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            default: return t;
        }
    }
}
