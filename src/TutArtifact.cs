/*
 * Walks the player from the artifacts button to the first artifact card in the regular tab,
 * through buying it when that card is empty, then to its info board and reroll button. Each stage
 * polls a panel's or popup's activeSelf every frame. Time is paused while the player is being
 * pointed at something and runs while the purchase and reroll popups are open. The scroll view
 * stays locked for the step and is unlocked both at the end and in deactivate. The step is marked
 * complete only when a card holding an artifact is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    class TutArtifact : TutStep
    {
        public TutArtifact(int pId, TutorialManager pTutorialManager)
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

            var btnArtifact = mTutorialManager.getGameManager().getGameScene().gameUI.btnArtifactsPanel;
            mTutorialScene.setBlockInput(true)
                .focusTo(btnArtifact.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.BottomLeft);
                    mTutorialScene.showMessage(Lang.get(206), TutorialUI.FocusAlign.BottomLeft);
                });

            var artifactScene = mMenuScene.artifactScene;
            while (!artifactScene.gameObject.activeSelf)
            {
                yield return null;
            }

            // Waits one more frame after the panel turns active before its tab and cards are read.
            yield return null;

            artifactScene.artifactView.setTabRegular();
            artifactScene.artifactView.LockScrollView(true);

            var firstArtifactCard = artifactScene.getFirstArtifactCard();
            // With no first card the step skips straight to cleanup and is not marked complete.
            if (firstArtifactCard != null)
            {
                mTutorialScene.setFocusTarget(firstArtifactCard.transform);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Bottom);
                mTutorialScene.setMessageVisible(false);

                var artifact = firstArtifactCard.getData();
                // An empty card must be bought first; if its buy button is disabled nothing is
                // awaited, the data check below finds no artifact, and the step ends incomplete.
                if (artifact == null)
                {
                    var btnBuy = firstArtifactCard.getBuyButton();
                    if (btnBuy.enabled)
                    {
                        while (!mMenuScene.purchaseArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }

                        // Time runs while the purchase popup is open; the loop below then waits
                        // until the card has been filled with an artifact.
                        Time.timeScale = 1;

                        mTutorialScene.setTutArrowVisible(false);
                        mTutorialScene.setFocusFXVisble(false);

                        while (firstArtifactCard.getData() == null)
                        {
                            yield return null;
                        }
                    }
                }

                artifact = firstArtifactCard.getData();
                if (artifact != null)
                {
                    // Also covers a card that already held an artifact, where the popup is not
                    // open and this loop exits at once.
                    while (mMenuScene.purchaseArtifactPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    Time.timeScale = 0;

                    mTutorialScene.setTutArrowVisible(true);
                    mTutorialScene.setFocusFXVisble(true);

                    mTutorialScene.setFocusTarget(firstArtifactCard.transform);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Bottom);
                    mTutorialScene.showMessage(Lang.get(326), TutorialUI.FocusAlign.Right);

                    var infoBoard = artifactScene.getArtifactInfoBoard();
                    while (!infoBoard.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    var btnReroll = infoBoard.buttonRemake;
                    if (btnReroll.enabled)
                    {
                        mTutorialScene.setFocusTarget(btnReroll.transform);
                        mTutorialScene.showArrow(TutorialUI.FocusAlign.Bottom);
                        mTutorialScene.setMessageVisible(false);

                        // Flags the info board for its first reroll before the reroll popup is
                        // awaited.
                        infoBoard.setFirstTimeReroll(true);

                        while (!mMenuScene.rerollArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }

                        Time.timeScale = 1;

                        mTutorialScene.setTutArrowVisible(false);
                        mTutorialScene.setFocusFXVisble(false);

                        while (mMenuScene.rerollArtifactPopup.gameObject.activeSelf)
                        {
                            yield return null;
                        }

                        // Completion is recorded once the reroll popup closes, before the closing
                        // message waits for a tap.
                        setCompleted(true);

                        mTutorialScene.showMessage(Lang.get(327), Vector2.zero, false);

                        while (!mTutorialManager.checkTap())
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        // With rerolling unavailable the step still counts as complete, one frame
                        // later.
                        yield return null;
                        setCompleted(true);
                    }
                }
            }

            artifactScene.artifactView.LockScrollView(false);
            Time.timeScale = 1;

            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        public override void deactivate()
        {
            base.deactivate();
            // Repeated here so the scroll view is not left locked when the step is deactivated
            // before reaching its own cleanup.
            mMenuScene.artifactScene.artifactView.LockScrollView(false);
        }
    }
}
