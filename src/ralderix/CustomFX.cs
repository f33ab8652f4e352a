using System;
using System.Collections;
using Spine.Unity;
using UnityEngine;
using Utilities.Common;

namespace ralderix
{
    /// <summary>
    /// A reusable effect living on the container object. enabled is the container's active state;
    /// play shows and starts it, autoDeactive hides it once it has run its course.
    /// </summary>
    [Serializable]
    public abstract class CustomFX
    {
        public GameObject container;

        protected CustomFX()
        {
        }

        protected CustomFX(GameObject pContainer)
        {
            container = pContainer;
        }

        public Transform transform
        {
            get { return container.transform; }
        }

        public bool enabled
        {
            get { return container.activeSelf; }
            set { container.SetActive(value); }
        }

        /// <summary>
        /// Whether the container carries this kind of effect.
        /// </summary>
        public abstract bool available { get; }

        /// <summary>
        /// Seconds one play lasts.
        /// </summary>
        protected abstract float getDuration();

        public void setPosition(Vector3 pPosition)
        {
            container.transform.position = pPosition;
        }

        public virtual void play()
        {
            container.SetActive(true);
        }

        public abstract void stop();

        public abstract void clear();

        public void setSortingOrder(int pOrder)
        {
            foreach (Renderer renderer in container.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingOrder = pOrder;
            }
        }

        /// <summary>
        /// Hides the container pDelay seconds after the current play ends, then calls pOnDone.
        /// Playing again before that restarts the countdown; the previous pOnDone is dropped.
        /// </summary>
        public void autoDeactive(float pDelay = 0f, Action pOnDone = null)
        {
            WaitUtil.Start(new WaitUtil.CountdownEvent
            {
                id = container.GetInstanceID(),
                waitTime = getDuration() + pDelay,
                doSomething = pOverrun =>
                {
                    container.SetActive(false);
                    if (pOnDone != null)
                    {
                        pOnDone();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Effect made of the particle systems on and under the container, played together.
    /// </summary>
    [Serializable]
    public class CustomParticleFX : CustomFX
    {
        /// <summary>
        /// Called when iEmoveEmitsSeparately has brought the effect to its target.
        /// </summary>
        public Action onFinishedMovement;

        public CustomParticleFX()
        {
        }

        public CustomParticleFX(GameObject pContainer) : base(pContainer)
        {
        }

        public ParticleSystem GetParticleSystem()
        {
            return container.GetComponentInChildren<ParticleSystem>(true);
        }

        private ParticleSystem[] getSystems()
        {
            return container.GetComponentsInChildren<ParticleSystem>(true);
        }

        public override bool available
        {
            get { return GetParticleSystem() != null; }
        }

        /// <summary>
        /// The longest of the systems' durations.
        /// </summary>
        protected override float getDuration()
        {
            float duration = 0f;
            foreach (ParticleSystem system in getSystems())
            {
                duration = Mathf.Max(duration, system.main.duration);
            }
            return duration;
        }

        public override void play()
        {
            base.play();
            foreach (ParticleSystem system in getSystems())
            {
                system.Play(false);
            }
        }

        public override void stop()
        {
            foreach (ParticleSystem system in getSystems())
            {
                system.Stop(false);
            }
        }

        public override void clear()
        {
            foreach (ParticleSystem system in getSystems())
            {
                system.Clear(false);
            }
        }

        /// <summary>
        /// After pDelay seconds the emitted particles fly to pTarget over pDuration seconds; then
        /// onFinishedMovement is called.
        /// </summary>
        public IEnumerator iEmoveEmitsSeparately(Transform pTarget, float pDelay, float pDuration, LeanTweenType pEase)
        {
            yield return new WaitForSeconds(pDelay);
            LeanTween.move(container, pTarget.position, pDuration).setEase(pEase);
            yield return new WaitForSeconds(pDuration);
            if (onFinishedMovement != null)
            {
                onFinishedMovement();
            }
        }
    }

    /// <summary>
    /// Effect made of a Spine animation under the container; stopping freezes it.
    /// </summary>
    [Serializable]
    public class CustomSpineAnimationFX : CustomFX
    {
        [SerializeField]
        private float mDuration = 1f;

        public CustomSpineAnimationFX()
        {
        }

        public CustomSpineAnimationFX(GameObject pContainer) : base(pContainer)
        {
        }

        private SkeletonAnimation getSkeleton()
        {
            return container.GetComponentInChildren<SkeletonAnimation>(true);
        }

        public override bool available
        {
            get { return getSkeleton() != null; }
        }

        protected override float getDuration()
        {
            return mDuration;
        }

        public override void play()
        {
            base.play();
            getSkeleton().timeScale = 1f;
        }

        public override void stop()
        {
            getSkeleton().timeScale = 0f;
        }

        public override void clear()
        {
            getSkeleton().AnimationState.ClearTracks();
        }
    }
}
