/*
 * An attack controller whose Spine "target" bone moves toward the current opponent during the
 * attack animation and eases back afterwards. startAttackAnimation records the target and clears
 * mAttackReachedEvent. Each skeleton UpdateLocal callback then moves the bone part of the way to
 * its goal, and releaseDamage sets the flag so tracking stops. Damage also cancels tweens on the
 * target and pushes it back, or throws and spins it if it died. Subclasses can change the hit
 * offset and reuse the base damage step through baseReleaseDamage.
 */
using UnityEngine;
using Spine.Unity;

namespace IdleDefense
{
    // EB1 attack controller
    // - bone hand will auto move to target
    public class EB1AttackController : BaseAttackController
    {
        // cache
        private GameCharacterController mCurrentTarget;
        /// <summary>
        /// Cached by init from the "SubRoot" bone; its world position shifts the hand goal into
        /// bone coordinates.
        /// </summary>
        private Spine.Bone mRootBone;
        private Spine.Bone mTargetBone;
        /// <summary>
        /// Smoothed bone position kept between callbacks; it is taken from the bone on the first
        /// callback after init or resetGame.
        /// </summary>
        private Vector2 mHandCurrentPosition;
        private bool mPositionMarked;

        //------------------------------------------------
        // -- PROTECTED REGION --
        protected bool mAttackReachedEvent;

        //------------------------------------------------
        // -- EXTERNAL METHODS --
        protected virtual Vector3 getTargetHitDeviation()
        {
            // The hand goal sits at 60% of the target's touch height; EB2AttackController returns
            // zero instead.
            return new Vector3(0f, mCurrentTarget.getTouchRect().height * 0.6f);
        }

        public override void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            base.init(pGameManager, pAnimationController);
            var anim = pAnimationController.getAnimation();
            // Subscribed on each init call; the handler runs on every skeleton update, not only
            // during attacks.
            anim.UpdateLocal += EB1AttackController_UpdateLocal;
            // cache
            mRootBone = anim.Skeleton.FindBone("SubRoot");
            mTargetBone = anim.Skeleton.FindBone("target");
        }

        public override void setInfo(GameCharacterController pCharacter, CritAttackController pCritAttackController)
        {
            base.setInfo(pCharacter, pCritAttackController);
            // Shifts this character's z-order reference 5 units down in y.
            pCharacter.getZOrderController().setDeviation(new Vector3(0f, -5f, 0f));
        }

        protected override void startAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, System.Action pDealDamage, System.Action<string, string> pAnimEvent)
        {
            base.startAttackAnimation(pCharacter, pCurrentAttackTactics, pDealDamage, pAnimEvent);
            mCurrentTarget = pCurrentAttackTactics.target;
            mAttackReachedEvent = false;
        }


        public override void resetGame()
        {
            base.resetGame();
            mPositionMarked = false;
        }

        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            baseReleaseDamage(pInfo, pAttackTactics);
            mAttackReachedEvent = true;
            // push target back
            GameCharacterController target = pAttackTactics.target;
            // Cancels any running tween on the target first, so the new motion does not fight an
            // earlier one.
            LeanTween.cancel(target.gameObject);
            if (target.getCharacterState().isDead())
            {
                // rotate
                LeanTween.move(target.gameObject, transform.transform.position - new Vector3(15f, -2.5f), 0.65f);
                LeanTween.rotateAroundLocal(target.gameObject, new Vector3(0f, 0f, 1f), 45f, 0.15f);                
            }
            else
            {
                // A living target is pushed 2.5 units toward negative x over 0.15 s.
                LeanTween.moveX(target.gameObject, target.transform.position.x - 2.5f, 0.15f);
            }            
        }

        protected override bool isSwapTargetEachAttack()
        {
            return true;
        }

        protected override Vector3 getHitPosition(OneTimeFxController pHitFx, GameCharacterController pTarget)
        {
            // Lifts the hit effect by 75% of the target's touch height.
            return base.getHitPosition(pHitFx, pTarget) + new Vector3(0f, pTarget.getTouchRect().height * .75f, 0f);
        }


        protected void baseReleaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            // Lets subclasses run the base damage step without this class's knockback.
            base.releaseDamage(pInfo, pAttackTactics);
        }

        //------------------------------------------------
        // -- PRIVATE METHODS --
        // Because target's position will swap each attacking
        // so weapon shouldn't be collide/flip too abruptly
        // try smooth it
        private void EB1AttackController_UpdateLocal(ISkeletonAnimation animated)
        {
            if (!mPositionMarked)
            {
                mPositionMarked = true;
                mHandCurrentPosition = new Vector3(mTargetBone.X, mTargetBone.Y);
            }
            var animCtr = getCharacter().getAnimationController();
            var currentAnimation = animCtr.getAnimation();
            // Tracking is active only while the configured attack animation plays and before
            // damage has landed.
            bool needComputePosition = !mAttackReachedEvent && currentAnimation.AnimationName == animCtr.getAnimConfig().@get(AnimCfg.ATTACK);
            // Without tracking, the goal is the bone's current local position, so the hand eases
            // back to its animated pose.
            Vector3 targetPositionDesired = new Vector3(mTargetBone.X, mTargetBone.Y);
            if (needComputePosition && mCurrentTarget != null)
            {
                // calc bone delta position
                var delta = getCharacter().transform.localPosition - mCurrentTarget.transform.localPosition;
                var localSpaceHand = new Vector3(-delta.x, -delta.y, delta.z);
                // The target's offset from the character is shifted by the root bone's world
                // position and a 0.5 x adjustment to give the goal in bone coordinates.
                var transformedHand = localSpaceHand - new Vector3(-mRootBone.WorldX + 0.5f, mRootBone.WorldY);
                // recalculate delta position. because we need to make it laggy
                targetPositionDesired = transformedHand + getTargetHitDeviation();
            }
            float deltaX = targetPositionDesired.x - mHandCurrentPosition.x;
            float deltaY = targetPositionDesired.y - mHandCurrentPosition.y;
            // move the hand only part of the way each frame, so it follows smoothly
            float speed = GameProperties.getInstance().getGameTimeDelta() * 10f;
            float moveX = deltaX * speed;
            float moveY = deltaY * speed;
            // Example: a gap of 4 with delta 0.02 gives speed 0.2 and a step of 0.8; with delta
            // 0.15 the step would be 6, so it is clamped to the full gap of 4.
            if (ralderix.MathUtils.abs(moveX) > ralderix.MathUtils.abs(deltaX))
            {
                moveX = deltaX; // avoid jumping
            }
            if (ralderix.MathUtils.abs(moveY) > ralderix.MathUtils.abs(deltaY))
            {
                moveY = deltaY; // avoid jumping
            }
            mHandCurrentPosition = mHandCurrentPosition + new Vector2(moveX, moveY);
            // move hand target bone
            mTargetBone.X = mHandCurrentPosition.x;
            mTargetBone.Y = mHandCurrentPosition.y;
        }
    }
}
