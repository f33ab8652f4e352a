/*
 * Drives the full-screen stage transition. Like FocusFX, it lays four images around a hole every
 * LateUpdate. Its public methods start an animation by setting two animator bools and registering
 * a one-shot callback on the StageFXListener. stop disables everything, and hideAll shows the
 * black layer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using ralderix;

namespace IdleDefense 
{
    public class StageTransitionFXController : MonoBehaviour
    {
        private const string CLOSE_SCENE_ON_RESET = "closeSceneOnReset";
        private const string END_WORLD = "endWorld";
        private const string NEW_WORLD = "newWorld";

        public Canvas canvas;
        public Image top;
        public Image bot;
        public Image left;
        public Image right;
        public Image hole;

        public Animator animator;
        public StageFXListener fxListener;
        public Image blackLayer;

        private RectTransform mTopRt;
        private RectTransform mBotRt;
        private RectTransform mLeftRt;
        private RectTransform mRightRt;
        private RectTransform mHoleRt;
        private RectTransform mCanvasRt;
        private Vector2 mCanvasSize;

        void Start()
        {
            mTopRt = top.GetComponent<RectTransform>();
            mBotRt = bot.GetComponent<RectTransform>();
            mLeftRt = left.GetComponent<RectTransform>();
            mRightRt = right.GetComponent<RectTransform>();
            mHoleRt = hole.GetComponent<RectTransform>();
            mCanvasRt = canvas.GetComponent<RectTransform>();
            // Unscaled time keeps the transition animating while Time.timeScale is zero.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        void LateUpdate()
        {
            updateLayout();
        }

        private void updateLayout() {
            // The canvas size is read every frame here, so canvas resizes are followed.
            mCanvasSize = mCanvasRt.sizeDelta;

            var holeAP = mHoleRt.anchoredPosition;
            var holeSize = mHoleRt.sizeDelta;
            var holeHalfSize = holeSize * 0.5f;
            // Uses the same geometry as FocusFX: the gaps from the canvas left and bottom edges to
            // the hole, with the hole's anchoredPosition taken as an offset from the canvas
            // centre.
            var topLeftPixelPos = new Vector2(mCanvasSize.x * 0.5f + (holeAP.x - holeHalfSize.x), mCanvasSize.y * 0.5f + (holeAP.y - holeHalfSize.y));
            var botRightPixelPos = new Vector2(-mCanvasSize.x * 0.5f + (holeAP.x + holeHalfSize.x), -mCanvasSize.y * 0.5f + (holeAP.y + holeHalfSize.y));

            //Top
            mTopRt.offsetMin = new Vector2(0, botRightPixelPos.y);
            mTopRt.offsetMax = new Vector2(0, 0);
            //Bot
            mBotRt.offsetMin = new Vector2(0, 0);
            mBotRt.offsetMax = new Vector2(0, topLeftPixelPos.y);
            //Left
            mLeftRt.anchoredPosition = new Vector2(topLeftPixelPos.x * 0.5f, holeAP.y);
            mLeftRt.sizeDelta = new Vector2(topLeftPixelPos.x, holeSize.y);
            
            //Right
            mRightRt.anchoredPosition = new Vector2(botRightPixelPos.x * 0.5f, holeAP.y);
            mRightRt.sizeDelta = new Vector2(-botRightPixelPos.x, holeSize.y);
        }

        /// <summary>
        /// The reset and new-world starts differ only in which bool is true. Both hand onFinish to
        /// the listener's new-world-start slot, so it runs when the listener's onNewWorldStart is
        /// called.
        /// </summary>
        public void startResetFX(Action onFinish)
        {
            blackLayer.gameObject.SetActive(false);
            UIHelper.setVisible(transform, true);
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, true);
            animator.SetBool(END_WORLD, false);
            // Clearing first drops any callback left over from an earlier transition that never
            // reached its event.
            fxListener.clearEvents();
            fxListener.setOnNewWorldStartListener(onFinish);
            fxListener.setOnNewWorldEndListener(null);
        }

        public void startNewWorldFX(Action onFinish)
        {
            blackLayer.gameObject.SetActive(false);
            UIHelper.setVisible(transform, true);
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, true);
            fxListener.clearEvents();
            fxListener.setOnNewWorldStartListener(onFinish);
            fxListener.setOnNewWorldEndListener(null);
        }

        /// <summary>
        /// The listener calls this at new-world start, so both bools are false before the next
        /// transition.
        /// </summary>
        public void resetVariables()
        {
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, false);
        }

        public void startOpenGameFX(Action pOnFinish)
        {
            blackLayer.gameObject.SetActive(false);
            UIHelper.setVisible(transform, true);
            animator.enabled = true;
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, false);
            // Jumps straight to the newWorldTransition state on layer 0 rather than letting the
            // bools drive a change. pOnFinish goes to the end slot, so it runs when the listener's
            // onNewWorldAnimEnd is called.
            animator.Play("newWorldTransition", 0);
            fxListener.clearEvents();
            fxListener.setOnNewWorldStartListener(null);
            fxListener.setOnNewWorldEndListener(pOnFinish);
        }

        public void stop()
        {
            fxListener.clearEvents();
            // Clearing the listener and disabling the animator and object means no pending
            // callback is kept.
            animator.enabled = false;
            gameObject.SetActive(false);
        }

        public void hideAll()
        {
            // Re-activates the object and turns on the black layer; each start method turns the
            // black layer off again.
            gameObject.SetActive(true);
            blackLayer.gameObject.SetActive(true);
        }
    }
}
