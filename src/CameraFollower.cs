/*
 * Moves a camera along x toward a followed transform while keeping it inside a horizontal range.
 * setUp derives the range from two tower transforms and the camera's view size. onManagedUpdate
 * eases the camera each frame toward the target's x, raising the target to the minimum and to an
 * optional temporary floor, and clamping it to both ends unless free transition is on. startMoveTo
 * and updateCameraMovingAnimation form a separate timed move along an ease-out curve, which the
 * caller drives frame by frame.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class CameraFollower : MonoBehaviour
    {
        public Camera viewCamera;
        private Transform mFollowTarget;
        private float mLastTargetX;
        private float mCameraTargetX;
        private float mMinCameraX;
        private float mMaxCameraX;
        private bool mFreeTransition;
        /// <summary>
        /// When true, the target x is raised to mMinCameraX before any other rule applies.
        /// </summary>
        private bool mIgnoreLowerMinPlayer = true;
        private Vector2 mCameraSize;

        /// <summary>
        /// Temporary floor for the target x; it stays active until the target reaches it and then
        /// switches itself off.
        /// </summary>
        private float mMinCameraXForNow;
        private bool mMinCameraXForNowEnable;

        private float mCameraMovingSecondsTotals;
        private float mCameraMovingSecondsElapsed;
        private float mCameraMovingTargetX;
        private Vector3 mCamearMovingStartPosition;

        public void setFreeTransition(bool pFree)
        {
            mFreeTransition = pFree;
        }
        public bool isFreeTransition()
        {
            return mFreeTransition;
        }
        public bool isInLegalRange(Transform pAlliesTower)
        {
            // True when the camera centre is at least 2.5 units to the right of the given tower.
            return viewCamera.transform.position.x >= pAlliesTower.position.x + 2.5f;
        }
        public void setFollowTarget(Transform pTarget)
        {
            mFollowTarget = pTarget;
        }
        public Vector2 getSize()
        {
            return mCameraSize;
        }
        public void setIgnoreLowerMinPlayer(bool pIgnore)
        {
            mIgnoreLowerMinPlayer = pIgnore;
        }
        public float getMinCameraX()
        {
            return mMinCameraX;
        }
        public void applyMinCameraXForNow(float pValue)
        {
            mMinCameraXForNow = pValue;
            mMinCameraXForNowEnable = true;
        }
        public void setCameraRange(Vector2 pRange)
        {
            mMinCameraX = pRange.x;
            mMaxCameraX = pRange.y;
        }
        public void setUp(Transform pAlliesTower, Transform pEnemyTower)
        {
            mCameraSize = viewCamera.getCameraSize();
            // Example: ally tower at x 0 with a view 10 units wide gives a minimum of 0 - 3 + 5 =
            // 2, so the left view edge sits 3 units left of the tower; the maximum puts the right
            // edge 3 units past the enemy tower.
            mMinCameraX = pAlliesTower.transform.position.x - 3 + mCameraSize.x * 0.5f;
            mMaxCameraX = pEnemyTower.transform.position.x + 3 - mCameraSize.x * 0.5f;
            mMinCameraXForNowEnable = false;
        }
        public void onManagedUpdate(float pSecondsElapsed)
        {
            Vector3 cameraPosition = viewCamera.transform.position;
            float cameraX = cameraPosition.x;
            // With no follow target the camera aims at the left end of its range.
            float targetX = mFollowTarget != null ? mFollowTarget.transform.position.x : mMinCameraX;

            if (mIgnoreLowerMinPlayer)
            {
                targetX = targetX.max(mMinCameraX);
            }
            if (mMinCameraXForNowEnable)
            {
                if (targetX < mMinCameraXForNow)
                    targetX = mMinCameraXForNow;
                else
                    mMinCameraXForNowEnable = false;
            }

            // Nothing moves once the target is unchanged and the camera already sits on the last
            // clamped target.
            if (mLastTargetX != targetX || cameraX != mCameraTargetX)
            {
                mLastTargetX = targetX;
                mCameraTargetX = targetX;

                if (!mFreeTransition)
                {
                    if (mCameraTargetX < mMinCameraX)
                    {
                        mCameraTargetX = mMinCameraX;
                    }
                    if (mCameraTargetX > mMaxCameraX)
                    {
                        mCameraTargetX = mMaxCameraX;
                    }
                }

                // Each frame closes the fraction pSecondsElapsed / 0.5 of the remaining gap; at
                // 1/60 s that is about 3.3%, which gives an exponential-style approach.
                cameraX += (mCameraTargetX - cameraX) / .5f * pSecondsElapsed;
                viewCamera.transform.position = new Vector3(cameraX, cameraPosition.y, cameraPosition.z);
            }
        }

        public void moveToStartPosition()
        {
            Vector3 pPosition = viewCamera.transform.position;
            viewCamera.transform.position = new Vector3(mMinCameraX, pPosition.y, pPosition.z);
        }

        public void startMoveTo(float pCameraX, float pSecondDuration)
        {
            mCameraMovingSecondsTotals = pSecondDuration;
            mCameraMovingSecondsElapsed = 0;

            mCamearMovingStartPosition = viewCamera.transform.position;
            // Stores the distance to travel rather than the destination, so the curve below adds
            // it to the start x.
            mCameraMovingTargetX = pCameraX - mCamearMovingStartPosition.x;
        }

        public void updateCameraMovingAnimation(float pSecondsElapsed)
        {
            mCameraMovingSecondsElapsed += pSecondsElapsed;

            float miliInt = mCameraMovingSecondsElapsed / mCameraMovingSecondsTotals;
            if (miliInt >= 1)
                miliInt = 1;

            float timeParam = mCameraMovingSecondsElapsed;
            float durationParam = mCameraMovingSecondsTotals;
            float fromParam = mCamearMovingStartPosition.x;
            float changeParam = mCameraMovingTargetX;

            if (timeParam >= durationParam)
                timeParam = durationParam;
            // Circular ease-out: with t the normalised time, x = start + distance * sqrt(1 - (t -
            // 1)^2). At t 0.5 this is about 86.6% of the distance, and t is capped at 1 so the
            // move ends exactly on the target.
            timeParam = timeParam / durationParam;
            timeParam--;
            var nextX = changeParam * Mathf.Sqrt(1f - timeParam * timeParam) + fromParam;
            viewCamera.transform.position = new Vector3(nextX, mCamearMovingStartPosition.y, mCamearMovingStartPosition.z);
        }
    }
}
