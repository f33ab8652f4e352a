using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace IdleDefense
{
    /// <summary>
    /// Plays a character's Spine animations and keeps their clock in game time: it knows the
    /// current animation, fires its events to the listeners and goes on to the queued animation
    /// when it ends. Events the skeleton has no key for are fired when the animation ends.
    /// </summary>
    public class AnimationController
    {
        private SkeletonAnimation mAnimation;
        private AnimCfg mAnimCfg = AnimCfg.CHARACTER;
        private Action<string, string> mAnimationEvent;

        private string mCurrentName;
        private bool mLoop;
        private float mTimeScale = 1;
        private float mSideTimeScale = 1;
        private float mSecondsElapsed;
        private float mDuration;
        private bool mEnded;
        private int mPlayId;
        private Action mOnComplete;

        private string mNextName;
        private bool mNextLoop;
        private float mNextDelay;

        private List<string> mConfigEvents = new List<string>();
        private List<string> mFiredEvents = new List<string>();

        public AnimationController(SkeletonAnimation pAnimation)
        {
            mAnimation = pAnimation;
            if (mAnimation != null)
            {
                mAnimation.AnimationState.Event += onSpineEvent;
            }
        }

        public SkeletonAnimation getAnimation()
        {
            return mAnimation;
        }

        public AnimCfg getAnimConfig()
        {
            return mAnimCfg;
        }

        public void setAnimCfg(AnimCfg pAnimCfg)
        {
            mAnimCfg = pAnimCfg;
        }

        public void addAnimationEvent(Action<string, string> pHandler)
        {
            mAnimationEvent += pHandler;
        }

        public void removeAnimationEvent(Action<string, string> pHandler)
        {
            mAnimationEvent -= pHandler;
        }

        public string getCurrentAnimationName()
        {
            return mCurrentName;
        }

        public float getSideTimeScale()
        {
            return mSideTimeScale;
        }

        /// <summary>
        /// The character's own speed factor (slow or haste effects): scales its animations.
        /// </summary>
        public void setSideTimeScale(float pTimeScale)
        {
            mSideTimeScale = pTimeScale;
        }

        /// <summary>
        /// Length in seconds of an animation of the skeleton, 0 when it has no such animation.
        /// </summary>
        public float getAnimationSecondDuration(string pName)
        {
            if (mAnimation == null || string.IsNullOrEmpty(pName))
            {
                return 0;
            }
            Spine.Animation animation = mAnimation.skeletonDataAsset.GetSkeletonData(true).FindAnimation(pName);
            return animation != null ? animation.Duration : 0;
        }

        /// <summary>
        /// Plays pName now; a non-looping one is followed by pNextAnimation (looping) pDelay seconds
        /// after it ends, and pOnComplete is called when it ends.
        /// </summary>
        public void playAnimation(string pName, bool pLoop, float pTimeScale = 1, string pNextAnimation = null, float pDelay = 0, Action pOnComplete = null)
        {
            mPlayId++;
            mEnded = false;
            mCurrentName = pName;
            mLoop = pLoop;
            mTimeScale = pTimeScale > 0 ? pTimeScale : 1;
            mSecondsElapsed = 0;
            mDuration = getAnimationSecondDuration(pName);
            mOnComplete = pOnComplete;
            mNextName = pNextAnimation;
            mNextLoop = true;
            mNextDelay = pDelay;
            mFiredEvents.Clear();
            mAnimCfg.getEvents(pName, mConfigEvents);
            if (mAnimation != null)
            {
                mAnimation.AnimationState.SetAnimation(0, pName, pLoop);
                applyTimeScale();
            }
        }

        /// <summary>
        /// Queues pName after the current non-looping animation, or plays it now.
        /// </summary>
        public void addAnimation(string pName, bool pLoop, float pDelay = 0)
        {
            if (mCurrentName == null || mLoop)
            {
                playAnimation(pName, pLoop);
            }
            else
            {
                mNextName = pName;
                mNextLoop = pLoop;
                mNextDelay = pDelay;
            }
        }

        /// <summary>
        /// Plays pName looping unless it already plays.
        /// </summary>
        public void playLoop(string pName)
        {
            if (pName != null && (mCurrentName != pName || !mLoop))
            {
                playAnimation(pName, true);
            }
        }

        /// <summary>
        /// The point an attack or a projectile leaves from: the front of the body at shoulder height.
        /// </summary>
        public Vector3 getAttackTriggerPoint(GameCharacterController pCharacter)
        {
            Rect rect = pCharacter.getCollisionRect();
            return new Vector3(pCharacter.isFaceToLeft() ? rect.xMin : rect.xMax, rect.y + rect.height * 0.6f, pCharacter.transform.position.z);
        }

        /// <summary>
        /// Advances the clock by pSecondsElapsed of game time.
        /// </summary>
        public void onManagedUpdate(float pSecondsElapsed)
        {
            applyTimeScale();
            if (mCurrentName == null)
            {
                return;
            }
            mSecondsElapsed += pSecondsElapsed * mSideTimeScale * mTimeScale;
            if (mSecondsElapsed < mDuration)
            {
                return;
            }
            if (mLoop)
            {
                fireMissingEvents();
                mFiredEvents.Clear();
                mSecondsElapsed = mDuration > 0 ? mSecondsElapsed - mDuration : 0;
                return;
            }
            int playId = mPlayId;
            if (!mEnded)
            {
                mEnded = true;
                fireMissingEvents();
                Action onComplete = mOnComplete;
                mOnComplete = null;
                if (onComplete != null && playId == mPlayId)
                {
                    onComplete();
                }
            }
            if (playId == mPlayId && mNextName != null && mSecondsElapsed >= mDuration + mNextDelay)
            {
                playAnimation(mNextName, mNextLoop);
            }
        }

        private void fireMissingEvents()
        {
            int playId = mPlayId;
            for (int i = 0; i < mConfigEvents.Count && playId == mPlayId; i++)
            {
                string eventName = mConfigEvents[i];
                if (!mFiredEvents.Contains(eventName))
                {
                    fireEvent(eventName);
                }
            }
        }

        private void fireEvent(string pEventName)
        {
            mFiredEvents.Add(pEventName);
            if (mAnimationEvent != null)
            {
                mAnimationEvent(mCurrentName, pEventName);
            }
        }

        private void onSpineEvent(Spine.TrackEntry pTrackEntry, Spine.Event pEvent)
        {
            if (mCurrentName != null)
            {
                fireEvent(pEvent.Data.name);
            }
        }

        private void applyTimeScale()
        {
            if (mAnimation != null)
            {
                mAnimation.timeScale = GameProperties.getInstance().getGameSpeed() * mSideTimeScale * mTimeScale;
            }
        }
    }
}
