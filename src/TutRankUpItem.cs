/*
 * Guides the player through ranking up an item once they can pay a set crystal price. wait
 * subscribes to crystal-change events, and when the stored price becomes payable the handler
 * unsubscribes and calls trigger, which only queues the step. When the manager runs it, iEProcess
 * pauses time and leads the player from the characters button to a character card, one of its item
 * slots, the item board's tab 1 and its upgrade button, advancing on taps. deactivate and stop
 * undo the scroll lock, the board control and the event subscription.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using IdleDefense.Utilities.Common;

namespace IdleDefense
{
    class TutRankUpItem : TutStep
    {
        /// <summary>
        /// Crystal amount that must be payable before the step triggers; set through
        /// setPriceToWait.
        /// </summary>
        private long mPrice;
        /// <summary>
        /// True while subscribed to CrystalChangeEvent; guards against subscribing twice and
        /// freezes mPrice.
        /// </summary>
        private bool mIsWaiting = false;

        public TutRankUpItem(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        /// <summary>
        /// Unlike the base trigger, this neither sets the Activeted state nor saves the step as
        /// ready; it only queues.
        /// </summary>
        public override void trigger()
        {
            if (mCompleted)
            {
                return;
            }

            mTutorialManager.QueueTutorial(this, mLaunchDelay);
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            mMenuScene.hideAllPanels();

            Button btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            // Input stays blocked while the focus animation on the characters button runs; the
            // callback unblocks it and shows the arrow so the player can open the panel.
            mTutorialScene.setBlockInput(true).focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f,
            () =>
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
            });

            EquipCharacterScene charactersPanel = mMenuScene.equipCharacterScene;
            CharacterCard characterTarget = charactersPanel.getCharacterHasItemCanRankUp();

            // With no character that has a rank-up item, the step goes straight to the end without
            // being marked completed.
            if (characterTarget != null)
            {
                charactersPanel.equipCharacterView.setTargetId(characterTarget.getData().getId());
                while (!charactersPanel.gameObject.activeSelf)
                {
                    yield return null;
                }

                yield return null;

                mTutorialScene.setMessageVisible(false);
                mTutorialScene.setFocusTarget(characterTarget.transform, 1.5f);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                // Scrolling is locked so the focused card stays under the highlight; it is
                // unlocked below or in deactivate.
                charactersPanel.equipCharacterView.lockScrollView(true);

                yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

                while (!mTutorialManager.checkTap())
                {
                    yield return null;
                }

                var currentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();

                // currentCard is fetched once; this waits until that view shows the target
                // character's data.
                while (currentCard.getData() != characterTarget.getData())
                {
                    yield return null;
                }

                var itemSlot = charactersPanel.getSlotHasItemCanRankUp();

                if (itemSlot != null)
                {
                    mTutorialScene.setFocusTarget(itemSlot.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopRight);

                    yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.4f));

                    while (!mTutorialManager.checkTap())
                    {
                        yield return null;
                    }

                    var itemInfoBoard = itemSlot.itemInfoBoard;

                    while (!itemInfoBoard.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    itemInfoBoard.takeControl();

                    // Keeps requesting tab 1 each frame until the board reports it as current.
                    while (itemInfoBoard.getCurrentTab() != 1)
                    {
                        itemInfoBoard.setCurrentTab(1);
                        yield return null;
                    }

                    Button button = itemInfoBoard.getUpgradeButton();

                    mTutorialScene.setFocusTarget(button.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopRight);

                    mTutorialScene.showMessage(Lang.get(403), TutorialUI.FocusAlign.Top);

                    yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.2f));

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

        /// <summary>
        /// Runs on normal end and on skip; also releases the item board taken by takeControl.
        /// </summary>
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
            RGame.addListener<CrystalChangeEvent>(onCrytalChanged);
        }
        /// <summary>
        /// Ignored while waiting, so the price in use cannot change under an active subscription.
        /// </summary>
        public void setPriceToWait(long pPrice)
        {
            if (mIsWaiting)
            {
                return;
            }
            mPrice = pPrice;
        }

        private void onCrytalChanged(CrystalChangeEvent e)
        {
            if (this == null)
            {
                return;
            }

            // Re-checks the stored price on every crystal change; the listener is removed before
            // trigger so it fires once per wait.
            if (GameData.getInstance().getCurrencyGroup().canPayCrystal(BigNumberAlpha.Create(mPrice)))
            {
                RGame.removeListener<CrystalChangeEvent>(onCrytalChanged);
                trigger();
                mIsWaiting = false;
            }
        }

        public override void stop()
        {
            base.stop();

            // Only removes the listener if wait added it.
            if (mIsWaiting)
            {
                mIsWaiting = false;
                RGame.removeListener<CrystalChangeEvent>(onCrytalChanged);
            }
        }
    }
}
