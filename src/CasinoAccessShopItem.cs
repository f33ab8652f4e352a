/*
 * Drives the shop tile that opens the casino panel. OnEnable either locks the tile with a fixed
 * message when the tutorial check fails, or unlocks it and starts iEUpdate. Each second, that loop
 * shows the free-spin cooldown or "FREE NOW" and the stocked spin count, and it switches the
 * button label through freeSpin. freeSpinNow holds the label state, so the text is rewritten only
 * when that state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CasinoAccessShopItem : MonoBehaviour
    {
        [SerializeField]
        private Text mTxtMessage;
        [SerializeField]
        private Text mTxtQuantity;
        [SerializeField]
        private Button mBtnOpen;
        [SerializeField]
        private Text mTxtButton;

        private bool freeSpinNow = false;

        private WaitForSeconds mWaitForUpdate = new WaitForSeconds(1);

        public void Start()
        {
            mBtnOpen.onClick.AddListener(btnOpen_Pressed);
        }

        private void OnEnable()
        {
            // The locked path starts no update loop, so the tile stays as it is until it is
            // enabled again with the check passing.
            if (!GameData.getInstance().tutGroup.isReadyOrComplete(new int[] { 8, 7 }))
            {
                mTxtQuantity.SetActive(false);
                mBtnOpen.SwitchButtonColor(false);
                mTxtMessage.text = "Available at stage 30";
            }
            else
            {
                mBtnOpen.SwitchButtonColor(true);
                mTxtMessage.text = string.Empty;
                mTxtButton.text = "LUCKY SPIN";
                // Reset together with the button text so that freeSpin's change check matches what
                // is on screen.
                freeSpinNow = false;
                int quantity = GameData.getInstance().rewardGroup.getSpinQuantity();
                if (quantity > 0)
                {
                    mTxtQuantity.SetActive(true);
                    mTxtQuantity.text = "x" + quantity;
                }
                else
                {
                    mTxtQuantity.SetActive(false);
                }
                // A new loop starts on each enable, since Unity stops a MonoBehaviour's coroutines
                // when its GameObject is deactivated.
                StartCoroutine(iEUpdate());
            }
        }

        IEnumerator iEUpdate()
        {
            while(true)
            {
                float remainingTime = GameData.getInstance().getFreeSpinCooldown();
                if (remainingTime > 0)
                {
                    mTxtMessage.text = ralderix.Utils.FormatTimeHHMMss(remainingTime, true);
                }
                else
                {
                    mTxtMessage.text = "FREE NOW";
                }
                int spinInStock = GameData.getInstance().rewardGroup.getSpinQuantity();
                if (spinInStock > 0)
                {
                    mTxtQuantity.SetActive(true);
                    mTxtQuantity.text = "x" + spinInStock;
                }
                else
                {
                    mTxtQuantity.SetActive(false);
                }

                // A cooldown of 0 or less counts as free. For example, 0 switches the label to
                // FREE SPIN, while 12.5 keeps LUCKY SPIN.
                freeSpin((remainingTime <= 0));

                yield return mWaitForUpdate;
            }
         
        }

        private void freeSpin(bool pValue)
        {
            // Writes only when the state changes, so the once-per-second loop does not rewrite the
            // same text.
            if (freeSpinNow != pValue)
            {
                freeSpinNow = pValue;
                if (!freeSpinNow)
                {
                    mTxtButton.text = "LUCKY SPIN";
                }
                else
                {
                    mTxtButton.text = "FREE SPIN";
                }
            }
        }

        private void btnOpen_Pressed()
        {
            MenuUI.instance.showCasinoPanel();
        }
    }
}
