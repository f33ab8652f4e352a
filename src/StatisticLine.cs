/*
 * Fills one statistics row with a value text and an icon, stripes its background by index, and
 * shows the max label only when pIsMax is true.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
namespace IdleDefense
{
    public class StatisticLine : MonoBehaviour
    {
        [SerializeField] private Image mImgBackground;
        [SerializeField] private Text mTxtValue;
        [SerializeField] private Color mDarkColor;
        [SerializeField] private Color mLightColor;
        [SerializeField] private Image mImgIcon;
        [SerializeField] private Text mTxtMax;

        public void setShow(string pValue, Sprite pIcon, int mIndex, bool pIsMax)
        {
            mTxtValue.text = pValue;
            mImgIcon.sprite = pIcon;
            // Odd indexes get the dark color and even ones the light color, so rows 0, 1 and 2 are
            // light, dark and light.
            if (mIndex % 2 != 0)
            {
                mImgBackground.color = mDarkColor;
            }
            else
            {
                mImgBackground.color = mLightColor;
            }
            mTxtMax.SetActive(pIsMax);
        }
    }
}
