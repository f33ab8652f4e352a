/*
 * Fills one list row from an adventure info line and tints its background so that neighbouring
 * rows alternate between the dark and light colors. setInfo is the only entry point. It takes the
 * row index and a line that may be null, and it can be called again to refill a row that is being
 * reused.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class AdventureInfoNote : MonoBehaviour
    {
        [SerializeField]
        private Color mLightColor;
        [SerializeField]
        private Color mDarkColor;
        [SerializeField]
        private Color mLightColorText;
        [SerializeField]
        private Color mDarkColorText;
        [SerializeField]
        private Image mImgBackground;
        [SerializeField]
        private Text mTxtDescription;
        [SerializeField]
        private Image mIcon;
        private int mIndex;

        public void setInfo(int pIndex, ResetDetailPopup.AdventureInfoLine pLine)
        {
            mIndex = pIndex;
            // A null line hides the whole description container, so the row shows only its tinted
            // background.
            if (pLine != null)
            {
                mTxtDescription.transform.parent.SetActive(true);
                mTxtDescription.text = pLine.description;
                if (pLine.icon != null)
                {
                    // A tab is appended only when an icon is present; without an icon the icon
                    // image is hidden and the text is left unchanged.
                    mTxtDescription.text += "\t";
                    mIcon.sprite = pLine.icon;
                    mIcon.SetActive(true);
                }
                else
                    mIcon.SetActive(false);
            }
            else
            {
                mTxtDescription.transform.parent.SetActive(false);
            }
            // Even indices get the dark color and odd ones the light color, e.g. 0 and 2 are dark
            // and 1 is light; -1 is light, because -1 % 2 is -1.
            if (mIndex % 2 == 0)
                mImgBackground.color = mDarkColor;
            else
                mImgBackground.color = mLightColor;
        }
    }
}
