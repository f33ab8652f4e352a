/*
 * Highlights a hero slot that can be upgraded and waits until the player upgrades it. wait starts
 * iEWait, which polls every frame for the nearest upgradable hero, switches it to its upgrade
 * state, subscribes to its onJustUpgraded event and queues the step. iEProcess then pauses time
 * and focuses just below the slot until the event handler sets mUpgraded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IdleDefense.Utilities.Common;

namespace IdleDefense
{
    class TutUpgradeHero : TutStep
    {
        private bool mUpgraded;
        /// <summary>
        /// Set only by iEWait, which queues the step after assigning it.
        /// </summary>
        private AlliesSlot mUpgradeButton;
        private Coroutine mWaitCoroutine;
        private bool mIsWaiting;

        public TutUpgradeHero(int pId, TutorialManager pTutorialManager) : base(pId, pTutorialManager)
        {
        }

        /// <summary>
        /// Only queues; it does not set the Activeted state or save the step as ready.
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
            mMenuScene.hideAllPanels();

            Vector3 position = mUpgradeButton.transform.position - new Vector3(0, 1, 0);

            // Focus centre is one world unit below the slot's position; the Vector2 cast drops z.
            mTutorialScene.setSceneVisible(true).hideAll().setBlockInput(true).focusTo((Vector2)position, new Vector2(3000, 3000), new Vector2(300, 300), 0.5f,
                () =>
                {
                    // Position is read again when the callback runs, after the focus animation.
                    mTutorialScene.pointTo((Vector2)(mUpgradeButton.transform.position - new Vector3(0, 1, 0)), new Vector2(300, 300));
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialUI.FocusAlign.Top);
                    mTutorialScene.showMessage(Lang.get(199), TutorialUI.FocusAlign.Top);
                });

            while (!mUpgraded)
            {
                yield return null;
            }

            setCompleted(true);

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        private void onJustUpgraded()
        {
            mUpgraded = true;
            // Unsubscribes itself, so only the first upgrade counts.
            mUpgradeButton.onJustUpgraded -= onJustUpgraded;
        }

        public override void wait()
        {
            if (mIsWaiting)
            {
                return;
            }
            mIsWaiting = true;
            mWaitCoroutine = CoroutineUtil.StartCoroutine(iEWait());
        }

        public override void stop()
        {
            base.stop();

            mIsWaiting = false;

            if (mWaitCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mWaitCoroutine);
            }
        }

        private IEnumerator iEWait()
        {
            while (true)
            {
                mUpgradeButton = mTutorialManager.getGameManager().getGameScene().getNearestHeroCanUpgrade();
                // A null result keeps polling on the next frame.
                bool enoughGold = mUpgradeButton != null;

                if (enoughGold)
                {
                    mUpgradeButton.switchToUpgradeState();
                    mUpgradeButton.onJustUpgraded += onJustUpgraded;

                    trigger();
                    break;
                }

                yield return null;
            }

            // Cleared after queuing so a later wait call can start polling again.
            mIsWaiting = false;
        }

        /// <summary>
        /// Also stops the polling coroutine, for example when the step is skipped.
        /// </summary>
        public override void deactivate()
        {
            base.deactivate();

            if (mWaitCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mWaitCoroutine);
            }

            mIsWaiting = false;
        }
    }
}
