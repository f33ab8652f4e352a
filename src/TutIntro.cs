/*
 * Pauses game time and shows a centred intro message, then on the player's first new touch saves
 * the step as completed, restores time and hides the tutorial UI.
 */
using System.Collections;
using IdleDefense.Utilities.Common;
using UnityEngine;

namespace IdleDefense
{
    class TutIntro : TutStep
    {
        public TutIntro(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0;
            GetTutorialManager().getTutorialScene().setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setFocusFXVisble(false);
            mTutorialScene.showMessage(Lang.get(351), Vector2.zero, false);

            // Time.timeScale is zero here, so the delay is counted in real seconds, and taps
            // before it ends are not checked.
            yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(1f));

            while (!mTutorialManager.checkTap())
            {
                yield return null;
            }

            setCompleted(true);

            Time.timeScale = 1;
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
