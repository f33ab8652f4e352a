/*
 * One star in the review popup. setUp must run before any pointer event, because it caches the
 * popup, the index and the Image. Pointer enter asks the popup to highlight up to this index, and
 * a click opens the review whichever star was clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace IdleDefense
{
    public class ReviewStar: MonoBehaviour
    {
        private int mIndex;
        private bool mHighLight;

        private ReviewRequestPopup mReviewPopup;
        private Image mImgStar;

        public void setUp(int pIndex, ReviewRequestPopup pReviewPopup)
        {
            mHighLight = false;
            mReviewPopup = pReviewPopup;
            mIndex = pIndex;
            mImgStar = GetComponent<Image>();
        }

        /// <summary>
        /// Matches the BaseEventData signature used by EventTrigger entries; the argument is
        /// ignored.
        /// </summary>
        public void onPointerEnter(BaseEventData arg0)
        {
            mReviewPopup.hightLight(mIndex);
        }

        public void setImageSprite(Sprite pSprite)
        {
            mImgStar.sprite = pSprite;
        }

        public void onPoiterClick(BaseEventData arg0)
        {
            mReviewPopup.goToReview();
        }
    }
}
