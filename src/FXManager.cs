/*
 * Plays scale "bubble" and alpha highlight tweens through LeanTween, each running a value from 0
 * to 1 over the given duration with time scale ignored, so they keep playing while Time.timeScale
 * is zero. Every update maps that value through one of three curves set in the inspector, and the
 * curve output multiplies the target's scale read at call time, or full alpha. On completion the
 * scale is set back to that read value, and the loop variants then start themselves again. The
 * first instance is kept in a static accessor, and destroying it cancels every LeanTween tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class FXManager : MonoBehaviour
{
    [SerializeField]
    AnimationCurve mBubbleHeavyAnim;

    [SerializeField]
    AnimationCurve mBubbleLightAnim;

    [SerializeField]
    AnimationCurve mHightLightAnim;

    private static FXManager mInstance;

    public static FXManager instance
    {
        get { return mInstance; }
    }

    void Awake()
    {
        // The first instance to wake claims the slot; any later one destroys its own GameObject.
        if (mInstance == null)
        {
            mInstance = this;
        }
        else if (mInstance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // cancelAll also stops tweens started elsewhere, and it is what ends the self-restarting
        // loops.
        LeanTween.cancelAll();
    }

    public void BubbleHeavy(Transform pTarget, float pTime, System.Action pOnFinished = null)
    {
        Vector3 defaulScale = pTarget.transform.localScale;
        LeanTween.value(pTarget.gameObject, 0f, 1f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            float scale = mBubbleHeavyAnim.Evaluate(val);
            pTarget.transform.localScale = defaulScale * scale;
        })
        .setOnComplete(() =>
        {
            pTarget.transform.localScale = defaulScale;
            if(pOnFinished != null)
            {
                pOnFinished();
            }
        });
    }

    public int BubbleLight(Transform pTarget, float pTime, float surplusRatio = 0f, System.Action pOnFinished = null)
    {
        Vector3 defaulScale = pTarget.transform.localScale;
        // The returned id lets a caller cancel this tween through LeanTween.
        int id = LeanTween.value(0f, 1f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            // surplusRatio shifts where the curve is sampled: with 0.2, a value of 0.5 samples the
            // curve at 0.7.
            if(val > 1f)
            {
                val -= surplusRatio;
            }
            else
            {
                val += surplusRatio;
            }

            float scale = mBubbleLightAnim.Evaluate(val);
            pTarget.transform.localScale = defaulScale * scale;
        })
        .setOnComplete(() =>
        {
            pTarget.transform.localScale = defaulScale;

            if (pOnFinished != null)
            {
                pOnFinished();
            }
        })
        .id;

        return id;
    }

    public void BubbleLightLoop(Transform pTarget, float pTime)
    {
        Vector3 defaulScale = pTarget.transform.localScale;
        LeanTween.value(pTarget.gameObject, 0f, 1f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            float scale = mBubbleLightAnim.Evaluate(val);
            pTarget.transform.localScale = defaulScale * scale;
        })
        .setOnComplete(() =>
        {
            pTarget.transform.localScale = defaulScale;
            // The loop restarts with the same duration, so it runs until its tweens are cancelled.
            BubbleLightLoop(pTarget, pTime);
        });
    }

    public void BubbleHeavyLoop(Transform pTarget, float pTime)
    {
        Vector3 defaulScale = pTarget.transform.localScale;
        LeanTween.value(pTarget.gameObject, 0f, 1f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            float scale = mBubbleHeavyAnim.Evaluate(val);
            pTarget.transform.localScale = defaulScale * scale;
        })
        .setOnComplete(() =>
        {
            pTarget.transform.localScale = defaulScale;
            BubbleHeavyLoop(pTarget, pTime);
        });
    }

    public int SingleHightLight(Image pTarget, float pTime, System.Action pOnFinished = null)
    {
        // Color.white.a is 1, so alpha equals the curve output: a curve value of 0.4 gives alpha
        // 0.4.
        float defaultAlpha = Color.white.a;
        int id = LeanTween.value(0f, 1f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            float oppacity = mHightLightAnim.Evaluate(val);
            Color newColor = pTarget.color;
            newColor.a = defaultAlpha * oppacity;
            pTarget.color = newColor;
        })
        .setOnComplete(() =>
        {
            if (pOnFinished != null)
            {
                pOnFinished();
            }
        })
        .id;
        return id;
    }
}
