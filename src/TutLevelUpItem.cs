/*
 * Teaches enhancing an item in two phases. wait() subscribes to CrystalChangeEvent, and each
 * crystal change checks whether the player can now pay mPrice. Once they can, the listener is
 * removed and trigger() queues this step on the tutorial manager. iEProcess then pauses time and
 * points at the characters button, with the panel preset to a character holding an enhanceable
 * item. It walks through that character's card, the slot with a levelable item, the item info
 * board's first tab and its enhance button, each advanced by a tap. deactivate unlocks the scroll
 * view and releases the info board.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class TutLevelUpItem : TutStep
    {
        /// <summary>
        /// Crystal amount the player must be able to afford before the step is triggered; set
        /// through setPriceToWait and converted to BigNumberAlpha on each check.
        /// </summary>
        private long mPrice;
        bool mIsWaiting;

        public TutLevelUpItem(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        public override void trigger()
        {
            // A completed step is never queued again; otherwise it is queued with mLaunchDelay
            // rather than started here.
            if (mCompleted)
            {
                return;
            }

            mTutorialManager.QueueTutorial(this, mLaunchDelay);
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;

            mTutorialScene.setSceneVisible(true)
                .hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            mMenuScene.hideAllPanels();

            var btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            mTutorialScene.setBlockInput(true)
                .focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                });

            var charactersPanel = mMenuScene.equipCharacterScene;
            // The card is looked up before the panel opens; when none exists the step only
            // restores time and the overlay and stays incomplete.
            var card = charactersPanel.getCharacterHasEnhanceableItem();

            if (card != null)
            {
                // Presets the panel's target to this character's id before the player opens it.
                charactersPanel.equipCharacterView.setTargetId(card.getData().getId());

                while (!charactersPanel.gameObject.activeSelf)
                {
                    yield return null;
                }

                yield return null;

                mTutorialScene.setMessageVisible(false);
                mTutorialScene.setFocusTarget(card.transform);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);

                charactersPanel.equipCharacterView.lockScrollView(true);

                // Real-time waits are used before each tap check because scaled waits would not
                // advance while timeScale is 0.
                yield return Utilities.Common.CoroutineUtil.StartCoroutine(Utilities.Common.CoroutineUtil.WaitForRealSeconds(0.5f));

                while (!mTutorialManager.checkTap())
                {
                    yield return null;
                }

                var current = mMenuScene.equipCharacterScene.getCurrentCharacterView();
                while (current.getData() != card.getData())
                {
                    yield return null;
                }

                var slotItem = charactersPanel.getSlotHasItemCanLevelUp();
                if (slotItem != null)
                {
                    mTutorialScene.setFocusTarget(slotItem.transform);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopRight);

                    yield return Utilities.Common.CoroutineUtil.StartCoroutine(Utilities.Common.CoroutineUtil.WaitForRealSeconds(0.4f));

                    while (!mTutorialManager.checkTap())
                    {
                        yield return null;
                    }

                    var itemInfoBoard = slotItem.itemInfoBoard;
                    yield return Utilities.Common.CoroutineUtil.StartCoroutine(Utilities.Common.CoroutineUtil.WaitForRealSeconds(0.2f));

                    while (!itemInfoBoard.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    // Takes control of the info board for the rest of the step; deactivate
                    // releases it.
                    itemInfoBoard.takeControl();

                    // Re-requests tab 0 every frame until getCurrentTab returns 0; only then is
                    // the enhance button looked up.
                    while (itemInfoBoard.getCurrentTab() != 0)
                    {
                        itemInfoBoard.setCurrentTab(0);

                        yield return null;
                    }

                    var button = itemInfoBoard.getEnhanceButton();
                    mTutorialScene.setFocusTarget(button.transform);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopRight);
                    mTutorialScene.showMessage(Lang.get(402), TutorialUI.FocusAlign.Top);

                    yield return Utilities.Common.CoroutineUtil.StartCoroutine(Utilities.Common.CoroutineUtil.WaitForRealSeconds(0.2f));

                    while (!mTutorialManager.checkTap())
                    {
                        yield return null;
                    }

                    yield return null;
                }

                charactersPanel.equipCharacterView.lockScrollView(false);

                setCompleted(true);
            }

            Time.timeScale = 1;

            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        public override void deactivate()
        {
            base.deactivate();
            mMenuScene.equipCharacterScene.equipCharacterView.lockScrollView(false);
            mMenuScene.equipCharacterScene.equipCharacterView.itemInfoBoard.releaseControl();
        }

        public override void wait()
        {
            if (mIsWaiting)
            {
                return;
            }
            mIsWaiting = true;

            ralderix.RGame.addListener<CrystalChangeEvent>(onCrytalChanged);
        }

        public void setPriceToWait(long pPrice)
        {
            // Once waiting has started the price is fixed; later calls are ignored until the
            // listener fires or stop runs.
            if (mIsWaiting)
            {
                return;
            }

            mPrice = pPrice;
        }

        void onCrytalChanged(CrystalChangeEvent e)
        {
            if (this == null)
            {
                return;
            }

            if (GameData.getInstance().getCurrencyGroup().canPayCrystal(ralderix.BigNumberAlpha.Create(mPrice)))
            {

                ralderix.RGame.removeListener<CrystalChangeEvent>(onCrytalChanged);
                trigger();

                mIsWaiting = false;
            }
        }

        public override void stop()
        {
            base.stop();

            // The listener is removed only if wait() added it and it has not yet fired.
            if (mIsWaiting)
            {
                ralderix.RGame.removeListener<CrystalChangeEvent>(onCrytalChanged);

                mIsWaiting = false;
            }
        }
    }
}
