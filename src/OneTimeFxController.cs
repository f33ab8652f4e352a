using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// A pooled effect played once at a point: it plays its particles and skeleton from the start
    /// and hides itself (back to its pool) after its life time.
    /// </summary>
    public class OneTimeFxController : MonoBehaviour
    {
        public float lifeTime = 1f;

        private float mSecondsRemain;

        public void show(Vector3 pPosition, int pZOrder)
        {
            transform.position = pPosition;
            gameObject.SetActive(true);
            mSecondsRemain = lifeTime;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingOrder = pZOrder;
            }
            foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
            {
                particle.time = 0;
                particle.Play();
            }
            foreach (Spine.Unity.SkeletonAnimation animation in GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(true))
            {
                animation.AnimationState.SetAnimation(0, "animation", false);
            }
        }

        public bool isPlaying()
        {
            return gameObject.activeSelf;
        }

        public void hide()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            mSecondsRemain -= GameProperties.getInstance().getGameTimeDelta();
            if (mSecondsRemain <= 0)
            {
                hide();
            }
        }
    }
}
