/*
 * Shows a single reward's icon and amount. The icon comes from LogicGeneral by type and id.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class RewardPopup : BasePanel
    {
        [SerializeField] private Image mImgRewardIcon;
        [SerializeField] private Text mTxtRewardAmount;

        public void setData(int pRewardType, int pRewardId, float pRewardAmount)
        {
            mImgRewardIcon.sprite = LogicGeneral.getRewardIcon(pRewardType, pRewardId);
            // The "#" format rounds to a whole number with no decimals; for example, 2.6 shows "3"
            // and 0 shows an empty string.
            mTxtRewardAmount.text = pRewardAmount.ToString("#");

            var color = Color.white;
            // Types 2, 11 and 15 share one colour, and unlisted types fall back to white.
            switch (pRewardType)
            {
                case 1:
                    color = Utils.hexToColor("E880FFFF");
                    break;
                case 2:
                case 11:
                case 15:
                    color = Utils.hexToColor("FFB800FF");
                    break;
                case 9:
                    color = Utils.hexToColor("67E8FBFF");
                    break;
                default:
                    color = Color.white;
                    break;
            }
            // The outline colour is the same for every reward type.
            mTxtRewardAmount.GetComponent<Outline>().effectColor = Utils.hexToColor("1A3D69FF");
        }
    }
}
