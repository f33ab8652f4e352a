/*
 * An icon with an optional caption; the caption text is disabled when it is null or empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class FullIcon : MonoBehaviour
    {
        [SerializeField]
        private Image mImgIcon;

        [SerializeField]
        private Text mTxtDecpt;

        public void setIcon(Sprite pIcon, string pDecpt)
        {
            mImgIcon.sprite = pIcon;
            mTxtDecpt.enabled = !string.IsNullOrEmpty(pDecpt);
            mTxtDecpt.text = pDecpt;
        }
    }
}
