/*
 * Points the player to the boss challenge button, then to a boss's fight button, and completes
 * when that button is clicked. With time paused it waits for the boss panel to open, picks a
 * fightable boss and hooks btnFight_Pressed onto the fight button's click; the handler restores
 * time and deactivates at once, and the coroutine saves completion when its WaitUntil next passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    class TutUnlockBossMode : TutStep
    {
        private Button mbtnFight;
        /// <summary>
        /// Set by the click handler; the coroutine's WaitUntil polls it.
        /// </summary>
        private bool mDone;

        public TutUnlockBossMode(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            Button btnBossMode = mTutorialManager.getGameManager().getGameScene().gameUI.btnChallengePanel;
            mTutorialScene.setBlockInput(true).focusTo(btnBossMode.transform, new Vector2(3000, 3000), new Vector2(200, 200), 0.5f,
            () =>
            {
                mTutorialScene.setBlockInput(false);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.TopRight);
                mTutorialScene.showMessage(Lang.get(352), TutorialUI.FocusAlign.TopRight);
            });

            BossIntroductionPanel bossModePanel = mMenuScene.bossPanel;
            while (!bossModePanel.gameObject.activeSelf)
            {
                yield return null;
            }

            // One extra frame after the panel activates before reading its boss list.
            yield return null;

            List<SoloBossInfoShow> bossList = bossModePanel.getBossShows();
            if (bossList != null)
            {
                SoloBossInfoShow bossShow = null;
                // No break, so the last fightable boss in the list is the one chosen.
                for (int i = 0; i < bossList.Count; i++)
                {
                    if (bossList[i].canFight())
                    {
                        bossShow = bossList[i];
                    }
                }

                if (bossShow != null)
                {
                    mbtnFight = bossShow.getFightButton();
                    // If the fight button is hidden or disabled, the step ends without completing.
                    if (mbtnFight.gameObject.activeSelf && mbtnFight.enabled)
                    {
                        mbtnFight.onClick.AddListener(btnFight_Pressed);

                        mTutorialScene.setFocusTarget(mbtnFight.transform, 1.5f);
                        mTutorialScene.showArrow(TutorialUI.FocusAlign.Left);
                        mTutorialScene.showMessage(Lang.get(353), TutorialUI.FocusAlign.BottomLeft);

                        yield return new WaitUntil(() =>
                        {
                            return mDone;
                        });

                        setCompleted(true);
                    }
                }
            }

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        private void btnFight_Pressed()
        {
            // Removes itself so a click is handled only once.
            mbtnFight.onClick.RemoveListener(btnFight_Pressed);
            mDone = true;

            // Restores time and hides the overlay right on the click, without waiting for the
            // coroutine to resume.
            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
