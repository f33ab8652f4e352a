/*
 * Leads the player to a character that just received a new item and then to one of its item slots.
 * With time paused, it focuses the characters button, waits for the panel to open on the target
 * card, locks scrolling and waits for taps on the card and the slot before saving completion.
 * Without such a character it ends uncompleted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using IdleDefense.Utilities.Common;

namespace IdleDefense
{
    class TutRecieveItem : TutStep
    {
        public TutRecieveItem(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            mMenuScene.hideAllPanels();

            Button btnTroop = mTutorialManager.getGameManager().getGameScene().gameUI.btnCharactersPanel;
            // Blocks input until the focus animation ends; the callback then enables input and
            // shows the arrow with message 203.
            mTutorialScene.setBlockInput(true).focusTo(btnTroop.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f,
            () =>
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                mTutorialScene.showMessage(Lang.get(203), TutorialUI.FocusAlign.TopLeft);
            });

            EquipCharacterScene charactersPanel = mMenuScene.equipCharacterScene;
            CharacterCard characterTarget = charactersPanel.getCharacterRecievedNewItem();

            if (characterTarget != null)
            {
                // Makes the panel open on the target character; the loop below waits until the
                // panel is active.
                charactersPanel.equipCharacterView.setTargetId(characterTarget.getData().getId());
                while (!charactersPanel.gameObject.activeSelf)
                {
                    yield return null;
                }

                // One more frame passes after the panel turns active before the card is focused.
                yield return null;

                mTutorialScene.setMessageVisible(false);
                mTutorialScene.setFocusTarget(characterTarget.transform, 1.5f);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                // Locked so the highlighted card stays in place during the taps.
                charactersPanel.equipCharacterView.lockScrollView(true);

                yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

                while (!mTutorialManager.checkTap())
                {
                    yield return null;
                }

                var currentCard = mMenuScene.equipCharacterScene.getCurrentCharacterView();

                // Waits until the current character view holds the same data object as the target
                // card.
                while (currentCard.getData() != characterTarget.getData())
                {
                    yield return null;
                }

                var itemSlot = charactersPanel.getSlotHasItem();

                // With no slot holding an item, the step completes without the slot highlight.
                if (itemSlot != null)
                {
                    mTutorialScene.setFocusTarget(itemSlot.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.TopRight);

                    yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.5f));

                    while (!mTutorialManager.checkTap())
                    {
                        yield return null;
                    }
                }

                // Unlocks scrolling before completing; a skip unlocks it in deactivate.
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
        }
    }
}
