/*
 * Provides scene-wide tween and particle helpers. One FXController instance holds the serialized
 * curves, durations and particle effects, and static methods read them through that instance to
 * drive LeanTween value tweens that rescale or fade a target. The tweens ignore time scale. On
 * completion, most of them restore the target's starting scale and invoke a callback, and most
 * return the LeanTween id so that callers can cancel them. The static methods need Awake to have
 * run on an instance first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    public class FXController : MonoBehaviour
    {
        private static FXController mInstance;
        public static FXController instance
        {
            get
            {
                return mInstance;
            }
        }

        [SerializeField]
        private CurveAnimation mPopupOpen;

        [SerializeField]
        private CurveAnimation mPopupClose;

        [SerializeField]
        private CustomParticleFX mFeatherFX;

        [SerializeField]
        private CustomParticleFX mStarFX;

        [SerializeField]
        private AnimationCurve mBubbleAnim;

        [SerializeField]
        private AnimationCurve mBubbleAnim2;

        [SerializeField]
        private AnimationCurve mHightLightAnim;


        private Dictionary<int, int> mCurrentsFX = new Dictionary<int, int>();

        /// <summary>
        /// The first instance becomes the shared one and any later one destroys its own GameObject,
        /// so only the first instance's serialized curves are ever read.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            // Cancels every active LeanTween tween in the scene, not only the ones started here.
            LeanTween.cancelAll();
        }

        public static int OpenPopup(Transform pTarget, Action pOnFinished = null)
        {
            Vector3 defaulScale = pTarget.transform.localScale;
            pTarget.transform.localScale = Vector3.zero;
            // Runs 0 to 1 over the configured open time and is tied to the target's GameObject, so
            // cancelling that object's tweens also stops it.
            int tweenID = LeanTween.value(pTarget.gameObject, 0f, 1.0f, mInstance.mPopupOpen.time).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                float scaleX = FXController.instance.mPopupOpen.curveX.Evaluate(val);
                float scaleY = FXController.instance.mPopupOpen.curveY.Evaluate(val);
                // Each axis follows its own curve scaled by the saved size; building from a
                // Vector2 leaves z at 0 until completion restores the full saved scale.
                pTarget.transform.localScale = new Vector2(defaulScale.x * scaleX, defaulScale.y * scaleY);
            }).setOnComplete(() =>
            {
                pTarget.transform.localScale = defaulScale;
                if (pOnFinished != null)
                    pOnFinished();
            }).id;
            return tweenID;
        }

        public static int ClosePopup(Transform pTarget, Action pOnFinished = null, Utilities.Common.ConditionalDelegate pOnBreak = null)
        {
            Vector3 defaulScale = pTarget.transform.localScale;
            // The close starts from unit scale rather than the saved scale, and the tween runs
            // from 1 down to 0, so the curves are sampled from their end backwards; completion
            // brings the saved scale back.
            pTarget.transform.localScale = Vector3.one;
            int tweenID = LeanTween.value(pTarget.gameObject, 1f, 0f, instance.mPopupClose.time).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                float scaleX = FXController.instance.mPopupClose.curveX.Evaluate(val);
                float scaleY = FXController.instance.mPopupClose.curveY.Evaluate(val);
                pTarget.transform.localScale = new Vector2(defaulScale.x * scaleX, defaulScale.y * scaleY);
            }).setOnComplete(() =>
            {
                pTarget.transform.localScale = defaulScale;
                if (pOnFinished != null)
                    pOnFinished();
            }).id;
            return tweenID;
        }

        public static void Bubble(Transform pTarget, float pTime, Action pOnFinished = null)
        {
            Vector3 defaulScale = pTarget.transform.localScale;

            LeanTween.value(pTarget.gameObject, 0f, 1.0f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                float scale = FXController.instance.mBubbleAnim.Evaluate(val);
                // Scales uniformly, so a curve value of 1.2 makes the target 20% larger than its
                // starting size.
                pTarget.transform.localScale = defaulScale * scale;
            }).setOnComplete(() =>
            {
                pTarget.transform.localScale = defaulScale;
                if (pOnFinished != null)
                    pOnFinished();
            });
        }

        public static int Bubble2(Transform pTarget, float pTime, float offsetRatio = 0, Action pOnFinished = null)
        {
            Vector3 defaulScale = pTarget.transform.localScale;

            // The tween is not attached to the target's GameObject, so it can only be stopped
            // through the returned id.
            int tweenID = LeanTween.value(0f, 1.0f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                // offsetRatio shifts the point where the curve is sampled: with 0.2, a progress of
                // 0.5 reads the curve at 0.7.
                if (val > 1)
                    val -= offsetRatio;
                else
                    val += offsetRatio;

                float scale = FXController.instance.mBubbleAnim2.Evaluate(val);
                pTarget.transform.localScale = defaulScale * scale;
            }).setOnComplete(() =>
            {
                pTarget.transform.localScale = defaulScale;
                if (pOnFinished != null)
                    pOnFinished();
            }).id;

            return tweenID;
        }

        public static void BubbleLoop(Transform pTarget, float pTime, float pDefaulScale)
        {
            Vector3 defaulScale = new Vector3(pDefaulScale, pDefaulScale, pDefaulScale);

            // Clearing the target's tweens first stops loops from stacking on repeat calls, and
            // because the completion callback restarts the loop, it runs until something cancels
            // that object's tweens.
            LeanTween.cancel(pTarget.gameObject);
            LeanTween.value(pTarget.gameObject, 0f, 1.0f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                float scale = FXController.instance.mBubbleAnim2.Evaluate(val);
                pTarget.transform.localScale = defaulScale * scale;
            }).setOnComplete(() =>
            {
                pTarget.transform.localScale = defaulScale;
                BubbleLoop(pTarget, pTime, pDefaulScale);
            });
        }

        public static int SingleHightLight(Image pTarget, float pTime = 0.5f, Action pOnFinished = null)
        {
            // White's alpha is 1, so the image alpha equals the curve value while its RGB stays
            // untouched; afterwards the alpha keeps the curve's last value instead of being
            // restored.
            float defaultAlpha = Color.white.a;

            int tweenID = LeanTween.value(0f, 1.0f, pTime).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                float scale = FXController.instance.mHightLightAnim.Evaluate(val);
                Color currentColor = pTarget.color;
                currentColor.a = defaultAlpha * scale;
                pTarget.color = currentColor;

            }).setOnComplete(() =>
            {
                if (pOnFinished != null)
                    pOnFinished();
            }).id;

            return tweenID;
        }


        public static void PlayFeatherFX(Transform pTarget)
        {
            // Each call reuses the single serialized effect, so a second call before the first has
            // finished moves that same effect to the new target.
            instance.mFeatherFX.setPosition(pTarget.position);
            instance.mFeatherFX.play();
            instance.mFeatherFX.autoDeactive();
        }

        public static void PlayStarFX(Transform pTarget)
        {
            instance.mStarFX.setPosition(pTarget.position);
            instance.mStarFX.play();
            instance.mStarFX.autoDeactive();
        }

        [Serializable]
        public class CurveAnimation
        {
            public AnimationCurve curveX;
            public AnimationCurve curveY;
            public float time;
        }

        public delegate void OpenClosePopupDelegate();
    }
}
