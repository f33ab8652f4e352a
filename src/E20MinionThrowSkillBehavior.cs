/*
 * An auto-activating skill that throws a pooled E20Bullet at the nearest opponent within a fixed
 * looking range. setInfo must run first to build the bullet pool. The skill is ready only when
 * findTarget finds someone. The configured cast animation event then obtains a bullet, initialises
 * it, gives it the pool and releases it from the attack trigger point.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    // Throw skill behavior
    public class E20MinionThrowSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Used both for the search ellipse around the character and as the fallback throw distance
        /// when there is no target.
        /// </summary>
        private const float LOOKING_RANGE = 10f;
        private E20Bullet mBulletPrefab;
        private Pool<Transform> mPool;

        //------------------------------------------------
        // -- EXTERNAL METHODS --
        public E20MinionThrowSkillBehavior setInfo(E20Bullet pBulletPrefab)
        {
            mBulletPrefab = pBulletPrefab;
            // create pool
            var pm = getCharacter().getGameManager().getPoolsManager();
            // The pool is parented under the battle view and handed to each bullet, so bullets
            // free themselves back into it.
            mPool = pm.createTransformPool(mBulletPrefab, pm.battleView);
            return this;
        }

        //------------------------------------------------
        // -- PROTECTED REGION --
        protected override bool hasTarget()
        {
            // The count check skips the search when the army is empty.
            return (getCharacter().getOpponentArmy().Count > 0 && findTarget() != null);
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            var character = getCharacter();
            var animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(AnimCfg.SKILL, pAnimationName, pEventName))
            {
                // The target is searched again at the cast event; a null result still throws the
                // bullet toward a fallback point.
                var tmpTarget = findTarget();
                // show bullet
                var bullet = mPool.obtain().GetComponent<E20Bullet>();
                bullet.init();
                bullet.setPool(mPool);
                var x = character.getCollisionRect().x;
                // The fallback aims LOOKING_RANGE ahead on the facing side at y 0; for example, a
                // collision rect x of 4 facing left gives (-6, 0).
                Vector2 tmpTargetPosition = tmpTarget != null
                    ? tmpTarget.getCollisionRect().center
                    : new Vector2(character.isFaceToLeft() ? x - LOOKING_RANGE : x + LOOKING_RANGE, 0f);
                Vector2 tmpTargetVelocity = tmpTarget != null
                    ? tmpTarget.getMovementController().getVelocity()
                    : Vector2.zero;
                bullet.release(character, character.getAnimationController().getAttackTriggerPoint(character), tmpTargetPosition, tmpTargetVelocity, this);
            }
        }

        public override Rect getEffectRange()
        {
            var pos = getCharacter().transform.position;
            // Reports a large fixed area anchored at the character position, not the real search
            // ellipse.
            return new Rect(pos.x, pos.y, 1000f, 1000f);
        }

        protected override bool isSkillAutoActive()
        {
            return true;
        }

        private GameCharacterController findTarget()
        {
            GameCharacterController tmpTarget = null;
            GameCharacterController character = getCharacter();
            var opponents = character.getOpponentArmy();
            int opponentCount = opponents.Count;
            if (opponentCount > 0)
            {                
                // get nearest target
                Vector2 aoe = LogicGeneral.getEllipseRange(LOOKING_RANGE);
                // Keeps the opponent with the smallest getDistanceToTarget among those overlapping
                // the ellipse; on equal distances the earlier list entry wins because the
                // comparison is strict.
                float minDistance = float.MaxValue;
                Vector2 targetPosition = character.getCollisionRect().center;
                for (int i = 0; i < opponentCount; ++i)
                {
                    var opponent = opponents[i];
                    if (opponent.canBeTarget())
                    {
                        float distance = character.getDistanceToTarget(opponent);
                        if (distance < minDistance && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(targetPosition, aoe.x, aoe.y, opponent.getCollisionRect(), 0f, 360f, true))
                        {
                            minDistance = distance;
                            tmpTarget = opponent;
                        }
                    }
                }
            }
            // Null when the army is empty or no targetable opponent lies inside the ellipse.
            return tmpTarget;
        }
    }
}
