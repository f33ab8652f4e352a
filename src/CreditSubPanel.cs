/*
 * Scrolls the credits content upward in an endless loop while the panel is enabled, and the user
 * cannot drag it vertically. Each pass tweens the content's y from its current value to mTop's y,
 * then snaps it to mBot's y and starts the next pass. Disabling the panel cancels the running
 * tween.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
    public class CreditSubPanel : MonoBehaviour
    {
        [SerializeField] ScrollRect mScroll;
        [SerializeField] RectTransform mContent;
        [SerializeField] RectTransform mTop;
        [SerializeField] RectTransform mBot;
        private int mTweenId = 0;

        private void Start()
        {
            mScroll.vertical = false;
        }
        
        private void OnEnable()
        {
            this.mContent.SetY(0);
            moveSlowly();
        }

        void moveSlowly()
        {
            var startPos = mContent.anchoredPosition.y;
            var endPos = mTop.anchoredPosition.y;
            var diff = Mathf.Abs(startPos - endPos);
            // The duration is the distance divided by 60, so the speed stays at 60 units per
            // second; for example, a 1200-unit gap takes 20 seconds.
            mTweenId = LeanTween.value(startPos, endPos, diff / 60)
            .setOnUpdate((val) =>
            {
               mContent.SetY(val);
            }).setOnComplete(() => 
            {
                // Only the newest tween id is kept in mTweenId, so OnDisable cancels whichever
                // pass is running.
                mContent.SetY( mBot.anchoredPosition.y);
                moveSlowly();
            }).id;
        }

        private void OnDisable()
        {
            LeanTween.cancel(mTweenId);
        }
    }
}
