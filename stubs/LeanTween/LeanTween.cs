// Stand-in for the LeanTween tweening plug-in: the static API, and the hidden runner object that advances tweens every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The static LeanTween API queues each tween in one shared list, and a hidden "~LeanTween" runner
/// advances the list every frame. The ease enum holds only a few of LeanTween's types, so any other
/// name fails to compile against this stub.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeInQuad, easeOutCubic, easeInOutCubic, easeOutSine, easeInCirc
}

public class LeanTween : MonoBehaviour
{
    /// <summary>
    /// The list grows without limit. LeanTween itself keeps a fixed pool, sized by LeanTween.init
    /// with 400 slots by default, and reports an error when it runs out.
    /// </summary>
    static readonly List<LTDescr> sTweens = new List<LTDescr>();
    static LeanTween sRunner;

    /// <summary>Advances every tween by this frame's time (unscaled for setIgnoreTimeScale) and drops finished ones.</summary>
    void Update()
    {
        foreach (LTDescr tween in sTweens.ToArray())
        {
            if (tween.cancelled) continue;
            if (tween.advance(tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
            {
                sTweens.Remove(tween);
                tween.finish();
            }
        }
    }

    // A new runner means the old one and its world are gone, so their tweens go too.
    static LTDescr add(LTDescr pTween)
    {
        if (sRunner == null)
        {
            sTweens.Clear();
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            sRunner = go.AddComponent<LeanTween>();
        }
        sTweens.Add(pTween);
        return pTween;
    }

    public static LTDescr value(float from, float to, float time) { return add(new LTDescr(LTDescr.Kind.Value, null, time) { from = new Vector3(from, 0f), to = new Vector3(to, 0f) }); }
    public static LTDescr value(GameObject gameObject, float from, float to, float time) { return add(new LTDescr(LTDescr.Kind.Value, gameObject, time) { from = new Vector3(from, 0f), to = new Vector3(to, 0f) }); }
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) { return add(new LTDescr(LTDescr.Kind.Move, gameObject, time) { to = to }); }
    public static LTDescr move(GameObject gameObject, Transform to, float time) { return add(new LTDescr(LTDescr.Kind.Move, gameObject, time) { toTransform = to }); }
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { return add(new LTDescr(LTDescr.Kind.MoveLocal, gameObject, time) { to = to }); }
    public static LTDescr moveX(GameObject gameObject, float to, float time) { return add(new LTDescr(LTDescr.Kind.MoveX, gameObject, time) { to = new Vector3(to, 0f) }); }
    public static LTDescr moveY(GameObject gameObject, float to, float time) { return add(new LTDescr(LTDescr.Kind.MoveY, gameObject, time) { to = new Vector3(to, 0f) }); }
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return add(new LTDescr(LTDescr.Kind.Scale, gameObject, time) { to = to }); }
    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time) { return add(new LTDescr(LTDescr.Kind.Size, rectTrans.gameObject, time) { to = to }); }
    public static LTDescr alpha(RectTransform rectTrans, float to, float time) { return add(new LTDescr(LTDescr.Kind.Alpha, rectTrans.gameObject, time) { to = new Vector3(to, 0f) }); }
    public static LTDescr color(GameObject gameObject, Color to, float time) { return add(new LTDescr(LTDescr.Kind.Color, gameObject, time) { toColor = to }); }
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float degrees, float time) { return add(new LTDescr(LTDescr.Kind.RotateAroundLocal, gameObject, time) { axis = axis, to = new Vector3(degrees, 0f) }); }
    public static LTDescr delayedCall(float delayTime, Action callback) { return add(new LTDescr(LTDescr.Kind.DelayedCall, null, delayTime).setOnComplete(callback)); }

    /// <summary>Cancelled tweens stop where they are; their onComplete never runs.</summary>
    public static void cancel(GameObject gameObject) { cancelWhere(t => (object)t.target != null && ReferenceEquals(t.target, gameObject)); }
    public static void cancel(RectTransform rectTransform) { cancel(rectTransform.gameObject); }
    public static void cancel(int uniqueId) { cancelWhere(t => t.id == uniqueId); }
    public static void cancelAll() { cancelWhere(t => true); }

    static void cancelWhere(Predicate<LTDescr> pMatch)
    {
        foreach (LTDescr tween in sTweens)
        {
            if (pMatch(tween)) tween.cancelled = true;
        }
        sTweens.RemoveAll(pMatch);
    }
}
