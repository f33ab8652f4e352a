/*
 * Leads the player to store target 2 and the speed power-up card, then waits until its buy button
 * is clicked. The click is detected by a listener that iEProcess adds to the button; the listener
 * removes itself on its first call and sets mUsed for the polling loop. The step completes only if
 * the card exists and its button was enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    class TutPowerUp : TutStep
    {
        /// <summary>
        /// Kept as a field so the click handler can remove itself from the same button.
        /// </summary>
        private Button mBtnBuyPowerUp;
        private bool mUsed;

        public TutPowerUp(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;

            mTutorialScene.setSceneVisible(true)
                .hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            mMenuScene.hideAllPanels();

            var storePanel = mMenuScene.storePanel;
            storePanel.setTargetStore(2, true);

            var btnShop = mTutorialManager.getGameManager().getGameScene().gameUI.btnStorePanel;
            mTutorialScene.setBlockInput(true)
                .focusTo(btnShop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopLeft);
                    mTutorialScene.showMessage(Lang.get(207), TutorialUI.FocusAlign.TopLeft);
                });

            while (!storePanel.gameObject.activeSelf)
            {
                yield return null;
            }

            // Input stays blocked every frame until the store reports both createDone and
            // reachedStore.
            while (!storePanel.createDone || !storePanel.reachedStore)
            {
                mTutorialScene.setBlockInput(true);
                yield return null;
            }

            mTutorialScene.setBlockInput(false);

            yield return null;

            var powerUpCard = storePanel.getPowerSpeedUp();
            if (powerUpCard != null)
            {
                mBtnBuyPowerUp = powerUpCard.getBuyButton();
                if (mBtnBuyPowerUp.enabled)
                {
                    mTutorialScene.setMessageVisible(false);
                    mTutorialScene.setFocusTarget(powerUpCard.transform);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Bottom);

                    storePanel.lockScrollView(true);

                    // Cleared before the listener is added so the loop below waits for a press
                    // made during this run.
                    mUsed = false;
                    mBtnBuyPowerUp.onClick.AddListener(btnUsePowerUp_Pressed);

                    while (!mUsed)
                    {
                        yield return null;
                    }

                    storePanel.lockScrollView(false);

                    setCompleted(true);
                }
            }

            Time.timeScale = 1;

            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        private void btnUsePowerUp_Pressed()
        {
            // Removes itself on the first press, so later presses of the button no longer touch
            // this step.
            mBtnBuyPowerUp.onClick.RemoveListener(btnUsePowerUp_Pressed);
            mUsed = true;
        }
    }
}
