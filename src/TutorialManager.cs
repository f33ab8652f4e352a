/*
 * Owns every tutorial step and runs queued steps one at a time. Steps call QueueTutorial, which
 * adds a step unless one with the same id is already queued and starts iEProcessTutorial when no
 * run is active. That coroutine takes the head of the queue, waits for the launch delay and for
 * menus and input locks to clear, raises StartTutorialEvent, calls process, and dequeues the step
 * only after it reports Deactivated. refresh and deactiveAll stop everything and reset time and
 * the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using IdleDefense.Utilities.Common;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class TutorialManager
    {
        /// <summary>
        /// Single shared instance; null until newInstance is called, and each call replaces it.
        /// </summary>
        private static TutorialManager mInstance = null;

        private TutorialUI mTutorialScene;
        private GameManager mGameManager;
        private List<TutStep> mTutList;
        /// <summary>
        /// True while iEProcessTutorial is running; keeps a second run from starting.
        /// </summary>
        private bool mIsProcessing;
        private Coroutine mProcessCoroutine;

        /// <summary>
        /// Steps waiting to run; the head stays queued while it runs, so skipTutorial reaches it.
        /// </summary>
        private Queue<TutStep> mProcessingTut = new Queue<TutStep>();

        private TutorialManager(GameManager pGameManager, TutorialUI pTutorialScene)
        {
            // Assigned before the steps are built: each step's constructor runs refresh, which may
            // queue it, and QueueTutorial starts processing only with a non-null game manager.
            mGameManager = pGameManager;
            mTutorialScene = pTutorialScene;

            mTutList = new List<TutStep>();
            mTutList.Add(new TutActiveSkill(0, this));
            mTutList.Add(new TutUpgradeHero(1, this));
            mTutList.Add(new TutEquipHero(2, this));
            mTutList.Add(new TutRecieveItem(3, this));
            mTutList.Add(new TutGoHome(5, this));
            mTutList.Add(new TutArtifact(6, this));
            mTutList.Add(new TutPowerUp(7, this));
            mTutList.Add(new TutFreeChest(8, this));
            mTutList.Add(new TutIntro(9, this));
            mTutList.Add(new TutUnlockBossMode(10, this));
            mTutList.Add(new TutRankUpItem(11, this));
            mTutList.Add(new TutLevelUpItem(12, this));
        }

        public void refresh()
        {
            foreach (var tut in mTutList)
            {
                tut.stop();
                tut.refresh();
            }

            if (mProcessCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mProcessCoroutine);
            }

            mProcessingTut.Clear();
            mIsProcessing = false;

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
        }

        public void deactiveAll()
        {
            foreach (var tut in mTutList)
            {
                tut.stop();
            }

            if (mProcessCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mProcessCoroutine);
            }

            mProcessingTut.Clear();
            mIsProcessing = false;

            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
        }

        public static void newInstance(GameManager pGameManager, TutorialUI pTutorialScene)
        {
            mInstance = new TutorialManager(pGameManager, pTutorialScene);
        }

        public static TutorialManager getInstance()
        {
            return mInstance;
        }

        public GameManager getGameManager()
        {
            return mGameManager;
        }

        public TutorialUI getTutorialScene()
        {
            return mTutorialScene;
        }

        /// <summary>
        /// Returns the first step of type T or a subclass of it, or null.
        /// </summary>
        public T getTutorial<T>() where T : TutStep
        {
            foreach (var tut in mTutList)
            {
                if (tut is T)
                {
                    return tut as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search by id; null for an id with no step, such as 4.
        /// </summary>
        public TutStep getTutorial(int pId)
        {
            foreach (var tut in mTutList)
            {
                if (tut.getId() == pId)
                {
                    return tut;
                }
            }

            return null;
        }

        public List<TutStep> getTutorials()
        {
            return mTutList;
        }

        public void QueueTutorial(TutStep pTutStep, float pLaunchDelay)
        {
            var existed = false;
            // The duplicate check is by id, so re-triggering a queued step adds nothing, but
            // processing is still started if idle.
            foreach (var tutStep in mProcessingTut)
            {
                if (tutStep.getId() == pTutStep.getId())
                {
                    existed = true;
                    break;
                }
            }

            if (!existed)
            {
                mProcessingTut.Enqueue(pTutStep);
            }

            if (!mIsProcessing && mGameManager != null)
            {
                // The delay is fixed for the whole run: if a step queued with 2 seconds starts it,
                // a step queued later with 0 still waits 2 seconds.
                mProcessCoroutine = CoroutineUtil.StartCoroutine(iEProcessTutorial(pLaunchDelay));
            }
        }

        private IEnumerator iEProcessTutorial(float pLaunchDelay)
        {
            mIsProcessing = true;

            while (mProcessingTut.Count > 0)
            {
                TutStep currStep = mProcessingTut.Peek();
                var tutId = currStep.getId();

                yield return null;

                if (pLaunchDelay > 0f)
                {
                    yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(pLaunchDelay));
                }

                // Steps 0 and 1 close all menu panels first; others wait until the player closes
                // them.
                if (tutId == 0 || tutId == 1)
                {
                    MenuUI.instance.hideAllPanels();
                }
                while (MenuUI.instance.isThereAnyPanelActive() || SuperUI.instance.isLockInput())
                {
                    yield return null;
                }

                RGame.raiseEvent(new StartTutorialEvent()
                {
                    tutorialId = currStep.getId()
                });

                currStep.process();

                // Dequeue happens only after the step reports Deactivated, whether it finished,
                // was skipped or was stopped.
                while (currStep.getCurrentState() != TutStep.State.Deactivated)
                {
                    yield return null;
                }
                mProcessingTut.Dequeue();

                yield return null;
            }

            mIsProcessing = false;
        }

        internal bool isProcessing()
        {
            return mIsProcessing;
        }

        /// <summary>
        /// True only when some touch entered the Began phase this frame; a touch held from earlier
        /// does not count.
        /// </summary>
        internal bool checkTap()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    return true;
                }
            }
            return false;
        }

        internal void skipTutorial()
        {
            if (mProcessingTut.Count > 0)
            {
                // Skips the step at the head of the queue, which is the running one or the next to
                // run.
                mProcessingTut.Peek().skip();
            }
            else
            {
                // With nothing queued, only restores time and hides the overlay.
                Time.timeScale = 1;
                mTutorialScene.setSceneVisible(false);
            }
        }

        public void launch(int pTutID, float pLaunchDelay)
        {
            mTutorialScene.lauchTutorial(pTutID, pLaunchDelay);
        }

        /// <summary>
        /// Ignores steps already saved as completed and ids with no step.
        /// </summary>
        internal void wait(int pTutId)
        {
            if (!GameData.getInstance().tutGroup.isTutCompleted(pTutId))
            {
                TutStep tut = getTutorial(pTutId);
                if (tut != null)
                {
                    tut.wait();
                }
            }
        }
    }
}
