/*
 * Guides the prestige reset: it opens the artifacts panel, points at the prestige button, then at
 * the reset button inside the reset detail panel. Time is paused throughout, and each stage waits
 * by polling activeSelf every frame. A disabled prestige or reset button ends the step without
 * completing it.
 */
using System.Collections;
using UnityEngine;

namespace IdleDefense
{
    class TutGoHome : TutStep
    {

        public TutGoHome(int pId, TutorialManager pTutorialManager)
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
                    mTutorialScene.showMessage(Lang.get(205), TutorialUI.FocusAlign.BottomLeft);
                });

            var artifactScene = mMenuScene.artifactScene;
            while (!artifactScene.gameObject.activeSelf)
            {
                yield return null;
            }

            // One frame passes after the panel appears before the prestige button is read.
            yield return null;

            var btnPrestige = artifactScene.getPrestigeButton();
            if (btnPrestige.enabled)
            {
                mTutorialScene.setFocusTarget(btnPrestige.transform);
                mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                mTutorialScene.setMessageVisible(false);

                var resetDetailPanel = artifactScene.getResetDetailPanel();
                while (!resetDetailPanel.gameObject.activeSelf)
                {
                    yield return null;
                }

                yield return null;

                var btnResetNow = artifactScene.getResetButton();
                if (btnResetNow.enabled)
                {
                    mTutorialScene.setFocusTarget(btnResetNow.transform);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Right);
                    mTutorialScene.setMessageVisible(false);

                    // The wait ends when the detail panel closes, or on a tap made more than one
                    // real second after this point. For example, a tap 0.6 s after start is
                    // ignored, while one at 1.2 s ends it. realtimeSinceStartup keeps counting
                    // while timeScale is 0.
                    var start = Time.realtimeSinceStartup;
                    while (resetDetailPanel.gameObject.activeSelf)
                    {
                        if (mTutorialManager.checkTap() && (Time.realtimeSinceStartup > start + 1f))
                        {
                            break;
                        }

                        yield return null;
                    }

                    // Completion is recorded whichever way the wait ended.
                    setCompleted(true);
                }
            }

            Time.timeScale = 1;

            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
