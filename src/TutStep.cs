/*
 * Base class for a tutorial step: it loads its completed and ready flags from saved tutorial data,
 * queues itself on the TutorialManager when triggered, and runs its iEProcess coroutine when the
 * manager calls process. The manager moves on only once the step's state becomes Deactivated,
 * which deactivate, stop and skip all set. Subclasses override iEProcess and may override trigger,
 * wait, stop and deactivate.
 */
using System.Collections;
using UnityEngine;
using IdleDefense.Utilities.Common;

namespace IdleDefense
{
    public class TutStep
    {
        public enum State
        {
            None,
            Wait,
            Activeted,
            Deactivated
        }

        /// <summary>
        /// Handle of the running iEProcess, stopped by stop and skip.
        /// </summary>
        protected Coroutine mProcessCoroutine;
        protected TutorialManager mTutorialManager;
        protected State mCurrentState;
        protected int mId;
        protected bool mCompleted;
        protected bool mReady;
        protected float mLaunchDelay;

        public TutStep(int pId, TutorialManager pTutorialManager)
        {
            mTutorialManager = pTutorialManager;
            mId = pId;
            // refresh may call the virtual trigger, so a subclass override runs before the
            // subclass constructor body.
            refresh();
        }

        protected TutorialUI mTutorialScene
        {
            get
            {
                return mTutorialManager.getTutorialScene();
            }
        }

        protected MenuUI mMenuScene
        {
            get
            {
                return MenuUI.instance;
            }
        }

        protected GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        public void refresh()
        {
            mCurrentState = State.None;
            mCompleted = mGameData.tutGroup.isTutCompleted(mId);
            mReady = mGameData.tutGroup.isReady(mId);

            // Steps with ids 0, 1, 11 and 12 are not queued here even when ready and uncompleted.
            if (mReady && !mCompleted && mId != 0 && mId != 12 && mId != 11 && mId != 1)
            {
                trigger();
            }
        }

        public TutStep setCompleted(bool pCompleted)
        {
            if (pCompleted)
            {
                // Only a true value writes saved data and logs events; false just clears the
                // in-memory flag.
                mGameData.tutGroup.setTutCompleted(mId);

                RFirebaseManager.LogEvent("pass_tutorial", "tutorial_id", mId.ToString(), forceLogUniversal: false);

                // log event day 1 tut
                var dailyCheckinCount = mGameData.playTrackingGroup.dailyCheckinCount;
                // The event fires only when the daily check-in count is exactly 1.
                var isDay1 = dailyCheckinCount == 1;
                if (isDay1)
                {
                    RFirebaseManager.LogEvent(string.Format("day_1_pass_tutorial_{0}", mId.ToString()), forceLogUniversal: true);
                }

                if (mId == 8)
                {
                    RFirebaseManager.LogEvent("tut_complete", forceLogUniversal: true);
                }
            }

            mCompleted = pCompleted;

            return this;
        }

        public void setDelay(float pValue)
        {
            mLaunchDelay = pValue;
        }

        public bool isCompleted()
        {
            return mCompleted;
        }

        public bool isReady()
        {
            return mReady;
        }

        public TutorialManager GetTutorialManager()
        {
            return mTutorialManager;
        }

        public State getCurrentState()
        {
            return mCurrentState;
        }

        public virtual void trigger()
        {
            if (mCompleted)
            {
                return;
            }

            mCurrentState = State.Activeted;

            // Saves the step as ready, so a later refresh re-queues it if still uncompleted,
            // except for the excluded ids.
            mGameData.tutGroup.setTutReady(mId);

            mTutorialManager.QueueTutorial(this, mLaunchDelay);
        }

        public virtual void process()
        {
            mProcessCoroutine = CoroutineUtil.StartCoroutine(iEProcess());
        }

        public virtual void deactivate()
        {
            mCurrentState = State.Deactivated;
        }

        /// <summary>
        /// Unlike skip, this does not call deactivate, so subclass cleanup there does not run.
        /// </summary>
        public virtual void stop()
        {
            mCurrentState = State.Deactivated;

            if (mProcessCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mProcessCoroutine);
            }
        }

        public int getId()
        {
            return mId;
        }

        /// <summary>
        /// Ends the step as completed from outside; calling the virtual deactivate runs subclass
        /// cleanup and sets Deactivated, which releases the manager's queue.
        /// </summary>
        public void skip()
        {
            if (mProcessCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mProcessCoroutine);
            }

            setCompleted(true);

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }

        public virtual void wait()
        {
            mCurrentState = State.Wait;
        }

        protected virtual IEnumerator iEProcess()
        {
            yield return null;
        }
    }
}
