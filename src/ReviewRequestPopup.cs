/*
 * Asks the player to rate the game using a row of stars. Start registers each ReviewStar with its
 * index and shows it faded. Hovering a star lights it and every star before it, and clicking any
 * star opens the store page and marks the game as reviewed. "Never" marks it as reviewed without
 * opening the store, and "Later" defers through playTrackingGroup.ReviewLater.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ReviewRequestPopup : BasePanel
    {
        [SerializeField] private Button mBtnNever;
        [SerializeField] private Button mBtnLater;
        [SerializeField] private List<ReviewStar> mReviewStars;
        public Sprite starLight;
        public Sprite starFade;

        /// <summary>
        /// -1 means no star is lit yet; hightLight skips any call that repeats the current index.
        /// </summary>
        private int mCurrentStarIndex = -1;

        private void Start()
        {
            for (int i = 0; i < mReviewStars.Count; i++)
            {
                mReviewStars[i].setUp(i, this);
                mReviewStars[i].setImageSprite(starFade);
            }

            mBtnNever.onClick.AddListener(btnNever_Pressed);
            mBtnLater.onClick.AddListener(btnLater_Pressed);
        }

        public void hightLight(int pIndex)
        {
            if (mCurrentStarIndex == pIndex)
            {
                return;
            }
            mCurrentStarIndex = pIndex;
            for (int i = 0; i < mReviewStars.Count; i++)
            {
                // For example, index 2 lights stars 0, 1 and 2 and fades the rest.
                if (i <= mCurrentStarIndex)
                {
                    mReviewStars[i].setImageSprite(starLight);
                }
                else
                {
                    mReviewStars[i].setImageSprite(starFade);
                }
            }
        }

        public void goToReview()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.ralderix.game.semiheroes");
            // The reviewed flag is set the same way as for "Never", so the popup does not tell
            // rating apart from refusing.
            GameData.getInstance().playTrackingGroup.reviewed = true;
            hidePanel();
        }

        private void btnLater_Pressed()
        {
            GameData.getInstance().playTrackingGroup.ReviewLater();
            hidePanel();
        }

        private void btnNever_Pressed()
        {
            GameData.getInstance().playTrackingGroup.reviewed = true;
            hidePanel();
        }
    }
}
