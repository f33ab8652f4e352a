/*
 * Shows the daily gift entry in the menu: each time it is enabled it checks the unlock condition,
 * greys out and disables the button with an unlock message if it is not met, and otherwise enables
 * the button, which opens the check-in reward panel.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ShowDailyGift : MonoBehaviour
    {
        [SerializeField]
        private Button mBtnShowDailyGifts;
        [SerializeField]
        private Text mTxtMessage;
        // Use this for initialization
        void Start()
        {
            mBtnShowDailyGifts.onClick.AddListener(btnShowDailyGift_Pressed);

            // The button's child label is set once at start; OnEnable changes only the message and
            // the button's state.
            mBtnShowDailyGifts.GetComponentInChildren<Text>().text = "OPEN";
        }

        void OnEnable()
        {
            if (!LogicGeneral.checkDailyGiftCondition())
            {
                mTxtMessage.text = "Unlock at stage 20";
                // Disabling the Button component stops clicks; SwitchButtonColor only changes its
                // look.
                mBtnShowDailyGifts.enabled = false;
                mBtnShowDailyGifts.SwitchButtonColor(false);
            }
            else
            {
                mTxtMessage.text = "Daily Gift";
                mBtnShowDailyGifts.enabled = true;
                mBtnShowDailyGifts.SwitchButtonColor(true);
            }
        }

        void btnShowDailyGift_Pressed()
        {    
            MenuUI.instance.showCheckinRewardPanel();
        }
    }
}
