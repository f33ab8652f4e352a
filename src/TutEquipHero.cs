/*
 * Guides equipping a newly obtained character. It opens the characters panel, points at the new
 * character's card, then makes each empty team slot pulse until the player equips that character,
 * and finally points at the close button. Time stays paused from start to finish, and each stage
 * polls panel state every frame. Closing the panel is disabled during the equip stage and
 * re-enabled before the close-button stage. The step is marked complete once the panel closes,
 * whether or not a new card was found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    class TutEquipHero : TutStep
    {

        public TutEquipHero(int pId, TutorialManager pTutorialManager)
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

            var btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            mTutorialScene.setBlockInput(true)
                .focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopLeft);
                    mTutorialScene.showMessage(Lang.get(201), TutorialUI.FocusAlign.TopLeft);
                });

            var charactersPanel = mMenuScene.equipCharacterScene;
            // Both activeSelf and the panel's isReady flag must hold, plus one more frame, before
            // the new card is looked up.
            while (!charactersPanel.gameObject.activeSelf || !charactersPanel.isReady)
            {
                yield return null;
            }

            yield return null;

            var card = mMenuScene.equipCharacterScene.getNewCharacterCard();
            if (card != null)
            {
                mTutorialScene.setBlockInput(true);
                mTutorialScene.setFocusTarget(card.transform);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                mTutorialScene.showMessage(Lang.get(202), TutorialUI.FocusAlign.Top);

                charactersPanel.equipCharacterView.lockScrollView(true);

                // Keeps the overlay blocking input for one real-time second; a scaled wait would
                // never finish while timeScale is 0.
                yield return Utilities.Common.CoroutineUtil.StartCoroutine(Utilities.Common.CoroutineUtil.WaitForRealSeconds(1));

                mTutorialScene.setBlockInput(false);

                var current = mMenuScene.equipCharacterScene.getCurrentCharacterView();
                // current is read once; the loop waits until that view shows the same data as the
                // highlighted card.
                while (current.getData() != card.getData())
                {
                    yield return null;
                }

                mMenuScene.equipCharacterScene.allowClose(false);

                var emptySlots = charactersPanel.getEmpySlots();
                if (emptySlots.Count > 0)
                {
                    for (int i = 0; i < emptySlots.Count; ++i)
                    {
                        var slot = emptySlots[i];

                        // The pulse is applied to child index 1 of each slot's parent, and the
                        // second loop below cancels its tweens and resets its scale to one.
                        var image = slot.mySlot.transform.parent.GetChild(1);
                        ralderix.FXController.BubbleLoop(image.transform, 0.5f, 1.0f);
                    }
                    mTutorialScene.setTutArrowVisible(false);
                    mTutorialScene.setFocusFXVisble(false);
                    mTutorialScene.setMessageVisible(false);

                    // Waits until the most recently equipped card carries the new character's
                    // data; equipping another character does not end the wait.
                    while (true)
                    {
                        var last = mMenuScene.equipCharacterScene.getLastestEquippedCard();
                        if (last.getData() == card.getData())
                        {
                            break;
                        }

                        yield return null;
                    }

                    for (int i = 0; i < emptySlots.Count; ++i)
                    {
                        var slot = emptySlots[i];

                        var image = slot.mySlot.transform.parent.GetChild(1);
                        LeanTween.cancel(image.gameObject);
                        image.transform.localScale = Vector3.one;
                    }

                    mTutorialScene.stopSwipeFocus();
                }

                charactersPanel.equipCharacterView.lockScrollView(false);
            }

            // Runs even when no new card was found, so the panel can always be closed for the last
            // stage.
            mMenuScene.equipCharacterScene.allowClose(true);

            yield return null;

            var btnClosePanel = mMenuScene.equipCharacterScene.getCloseButton();
            mTutorialScene.setFocusTarget(btnClosePanel.transform);
            mTutorialScene.showArrow(TutorialUI.FocusAlign.Bottom);

            while (charactersPanel.gameObject.activeSelf)
            {
                yield return null;
            }

            setCompleted(true);
            Time.timeScale = 1;

            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
