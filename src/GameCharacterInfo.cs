using UnityEngine;
using Spine.Unity;

namespace IdleDefense
{
    /// <summary>
    /// The parts of a character prefab: its skeleton, body and touch rectangles (relative to the
    /// character's position), status effects and hit effect, and the skill aura made on demand.
    /// </summary>
    public class GameCharacterInfo : MonoBehaviour
    {
        public SkeletonAnimation skeletonAnimation;
        public Rect collisionRect = new Rect(-0.5f, 0f, 1f, 1.6f);
        public Rect touchRect = new Rect(-0.75f, 0f, 1.5f, 2.2f);
        public Transform hitFx;
        public ParticleSystem burnFx;
        public ParticleSystem poisonFx;
        public ParticleSystem stunFx;

        private SkillAura mSkillAura;
        private int mZOrder;

        public SkillAura getSkillAura()
        {
            return mSkillAura;
        }

        /// <summary>
        /// Makes the aura shown under the character while it casts, facing its side.
        /// </summary>
        public SkillAura activeSkillAura(GameCharacterType pCharacterType)
        {
            if (mSkillAura == null)
            {
                mSkillAura = Instantiate(PrefabCollection.instance.skillAura, transform, false);
                Vector3 scale = mSkillAura.transform.localScale;
                scale.x = Mathf.Abs(scale.x) * (pCharacterType == GameCharacterType.ENEMY ? -1 : 1);
                mSkillAura.transform.localScale = scale;
                mSkillAura.sortZOrder(mZOrder);
            }
            return mSkillAura;
        }

        /// <summary>
        /// Draw order of the character's skeleton and status effects.
        /// </summary>
        public void setZOrder(int pZOrder)
        {
            mZOrder = pZOrder;
            setSortingOrder(skeletonAnimation, pZOrder);
            setSortingOrder(burnFx, pZOrder + 1);
            setSortingOrder(poisonFx, pZOrder + 1);
            setSortingOrder(stunFx, pZOrder + 1);
        }

        private static void setSortingOrder(Component pComponent, int pOrder)
        {
            Renderer renderer = pComponent != null ? pComponent.GetComponent<Renderer>() : null;
            if (renderer != null)
            {
                renderer.sortingOrder = pOrder;
            }
        }
    }
}
