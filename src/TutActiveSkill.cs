/*
 * Runs the skill-cast tutorial in two phases. wait() starts iEWait, which waits until a troop is
 * alive and then polls the first alive troop until its active skill can be cast. At that point
 * iEWait hooks onJustActivedSkill to that troop's skill controller and calls trigger(). iEProcess
 * pauses time, spotlights the area just above the first upgrade-allies button and loops until the
 * handler sets mActivedSkill. It then lets time run briefly, pauses again and waits for a tap
 * before completing. deactivate and stop both halt iEWait and clear the waiting flag.
 */
using System.Collections;
using UnityEngine;

namespace IdleDefense
{
    class TutActiveSkill : TutStep
    {
        /// <summary>
        /// Set by onJustActivedSkill and polled each frame by iEProcess; it is the only link
        /// between the skill event and the tutorial coroutine.
        /// </summary>
        bool mActivedSkill;
        SkillController mA1SkillController;
        Coroutine mWaitCoroutine;
        /// <summary>
        /// Guards wait() so a second call while iEWait is running does not start another polling
        /// coroutine; cleared when iEWait finishes, or by deactivate and stop.
        /// </summary>
        bool mIsWaiting;

        public TutActiveSkill(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            // Pauses scaled game time for the pointer phase; it is set back to 1 only after the
            // skill has fired.
            Time.timeScale = 0;

            mMenuScene.hideAllPanels();

            mActivedSkill = false;

            var focusPosition = mTutorialManager.getGameManager().getGameScene().mUpgradeAlliesButtons[0].transform.position + new Vector3(0, 0.8f, 0);
            mTutorialScene.setSceneVisible(true)
                .setBlockInput(true)
                .hideAll()
                .focusTo((Vector2)focusPosition, new Vector2(3000, 3000), new Vector2(300, 300), 0.5f, () =>
                {
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                    mTutorialScene.showMessage(Lang.get(197), new Vector2(0, 265));
                });

            while (!mActivedSkill)
            {
                yield return null;
            }

            Time.timeScale = 1;

            // Gives the skill 1.5 real seconds of running game time before pausing again for the
            // follow-up message.
            yield return Utilities.Common.CoroutineUtil.StartCoroutine(Utilities.Common.CoroutineUtil.WaitForRealSeconds(1.5f));

            Time.timeScale = 0;

            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setFocusFXVisble(false);
            mTutorialScene.setSceneVisible(true);

            mTutorialManager.getTutorialScene().showMessage(Lang.get(198), new Vector2(0, -309), false);

            while (!mTutorialManager.checkTap())
            {
                yield return null;
            }

            mTutorialScene.setBlockInput(false);

            setCompleted(true);

            Time.timeScale = 1;

            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        void onJustActivedSkill()
        {
            // Unsubscribes first so later activations of the same skill do not run this handler
            // again.
            mA1SkillController.onJustActived -= onJustActivedSkill;

            mActivedSkill = true;

            mTutorialScene.setSceneVisible(false);
        }

        public override void wait()
        {
            if (mIsWaiting)
            {
                return;
            }

            mIsWaiting = true;
            mWaitCoroutine = Utilities.Common.CoroutineUtil.StartCoroutine(iEWait());
        }

        IEnumerator iEWait()
        {
            // WaitForSeconds uses scaled time, so this delay only counts down while timeScale is
            // above 0.
            yield return new WaitForSeconds(1.5f);

            var poolMgr = GameManager.instance.getPoolsManager();
            var allies = poolMgr.getAliveTroops();
            while (allies == null || allies.Count == 0)
            {
                allies = poolMgr.getAliveTroops();

                yield return null;
            }

            // Re-shows the blocking overlay every frame until the first alive troop has a castable
            // active skill, then subscribes to its activation event and calls trigger() once
            // before leaving the loop.
            while (true)
            {
                mTutorialScene.setSceneVisible(true)
                    .setBlockInput(true);

                if (allies.Count > 0)
                {
                    var a1 = allies[0];
                    mA1SkillController = a1.getSkillController();
                    if (mA1SkillController != null)
                    {
                        var activeSkill = mA1SkillController.getActiveSkill();
                        if (activeSkill != null)
                        {
                            if (activeSkill.canCastSkill())
                            {
                                mA1SkillController.onJustActived += onJustActivedSkill;
                                trigger();

                                break;
                            }
                        }
                    }
                }

                yield return null;
            }

            mIsWaiting = false;
        }

        public override void deactivate()
        {
            base.deactivate();
            if (mWaitCoroutine != null)
            {
                Utilities.Common.CoroutineUtil.StopCoroutine(mWaitCoroutine);
            }

            mIsWaiting = false;
        }

        public override void stop()
        {
            base.stop();

            if (mWaitCoroutine != null)
            {
                Utilities.Common.CoroutineUtil.StopCoroutine(mWaitCoroutine);
            }

            mIsWaiting = false;
        }
    }
}
