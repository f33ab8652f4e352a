using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// How a character delivers an attack: plays the attack animation, deals the damage on the
    /// animation's attack event and shows the hit. Prefabs may carry a subclass for a special style.
    /// </summary>
    public class BaseAttackController : MonoBehaviour
    {
        private GameCharacterController mCharacter;
        private GameManager mGameManager;
        private AnimationController mAnimationController;
        private Action mDealDamage;
        private Action<string, string> mAnimEvent;
        private float mTimeScale = 1;

        public virtual void init(GameManager pGameManager, AnimationController pAnimationController)
        {
            mGameManager = pGameManager;
            mAnimationController = pAnimationController;
            mAnimationController.addAnimationEvent(onAnimationEvent);
        }

        public virtual void setInfo(GameCharacterController pCharacter, CritAttackController pCritAttackController)
        {
            mCharacter = pCharacter;
        }

        public GameCharacterController getCharacter()
        {
            return mCharacter;
        }

        /// <summary>
        /// Starts one attack; pDealDamage runs once, on the attack event.
        /// </summary>
        public void attack(AttackTactics pTactics, float pTimeScale, Action pDealDamage)
        {
            mTimeScale = pTimeScale;
            startAttackAnimation(mCharacter, pTactics, pDealDamage, null);
        }

        public bool swapTargetEachAttack()
        {
            return isSwapTargetEachAttack();
        }

        protected virtual void startAttackAnimation(GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, Action pDealDamage, Action<string, string> pAnimEvent)
        {
            mDealDamage = pDealDamage;
            mAnimEvent = pAnimEvent;
            AnimCfg animCfg = mAnimationController.getAnimConfig();
            mAnimationController.playAnimation(animCfg.@get(AnimCfg.ATTACK), false, mTimeScale, animCfg.@get(AnimCfg.IDLE));
        }

        /// <summary>
        /// Lands the hit on the tactics' target and shows the hit effect on it.
        /// </summary>
        public virtual void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            GameCharacterController target = pAttackTactics.target;
            target.getHit(pInfo);
            Transform hitFx = mCharacter.getGameCharacterInfo().hitFx;
            if (hitFx != null)
            {
                OneTimeFxController fx = mGameManager.getPoolsManager().obtainHitFx(hitFx);
                if (fx != null)
                {
                    fx.show(getHitPosition(fx, target), target.getCurrentZOrder() + 1);
                }
            }
        }

        protected virtual bool isSwapTargetEachAttack()
        {
            return false;
        }

        protected virtual Vector3 getHitPosition(OneTimeFxController pHitFx, GameCharacterController pTarget)
        {
            Vector2 center = pTarget.getCollisionRect().center;
            return new Vector3(center.x, center.y, pTarget.transform.position.z);
        }

        /// <summary>
        /// Drops an attack that has not landed yet.
        /// </summary>
        public virtual void resetGame()
        {
            mDealDamage = null;
            mAnimEvent = null;
        }

        private void onAnimationEvent(string pAnimationName, string pEventName)
        {
            if (mAnimEvent != null)
            {
                mAnimEvent(pAnimationName, pEventName);
            }
            if (mDealDamage != null && mAnimationController.getAnimConfig().isConfig(AnimCfg.ATTACK, pAnimationName, pEventName))
            {
                Action dealDamage = mDealDamage;
                mDealDamage = null;
                dealDamage();
            }
        }
    }
}
