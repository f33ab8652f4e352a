/*
 * Leads the player into the store at target store 1 and points at the wooden chest, completing
 * once the chest detail popup opens. When the spotlight on the store button finishes,
 * rewardGroup.cooldownFreeChest(true) is also called. If no wooden chest is found or its button is
 * disabled, time is restored and the step ends without being marked complete.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    class TutFreeChest : TutStep
    {
        public TutFreeChest(int pId, TutorialManager pTutorialManager)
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
            // The target is set before the panel is opened, and the loops below wait for the panel
            // and for reachedStore before anything is pointed at.
            storePanel.setTargetStore(1, true);

            var btnShop = mTutorialManager.getGameManager().getGameScene().gameUI.btnStorePanel;
            mTutorialScene.setBlockInput(true)
                .focusTo(btnShop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopLeft);
                    mTutorialScene.showMessage(Lang.get(208), TutorialUI.FocusAlign.TopLeft);

                    // make sure that chest is free. 
                    GameData.getInstance().rewardGroup.cooldownFreeChest(true);
                });

            while (!storePanel.gameObject.activeSelf)
            {
                yield return null;
            }

            // Input is re-blocked every frame until both createDone and reachedStore are true.
            while (!storePanel.createDone || !storePanel.reachedStore)
            {
                mTutorialScene.setBlockInput(true);
                yield return null;
            }

            mTutorialScene.setBlockInput(false);

            yield return null;

            mTutorialScene.setMessageVisible(false);

            var woodenChestItem = storePanel.getWoodenChest();
            if (woodenChestItem != null)
            {
                var btnBuy = woodenChestItem.getButton();
                if (btnBuy.enabled)
                {
                    mTutorialScene.setFocusTarget(woodenChestItem.transform);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Bottom);
                    // Locked only while the chest is highlighted and unlocked as soon as the
                    // detail popup appears.
                    storePanel.lockScrollView(true);

                    while (!mMenuScene.chestDetailPopup.gameObject.activeSelf)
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
    }
}
