/*
 * An auto-activating skill that hits every targetable opponent inside an arc of an ellipse in
 * front of the character and may set them burning. Activation shows and plays a separate Spine
 * effect. The configured cast animation event then calls dealSkill, which refills the shared
 * mTargetList through findTarget. Each listed opponent takes one shared damage value, and each
 * survivor that passes a chance roll also gets an HP effect and burn visuals.
 */
using ralderix;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    // burn opponents
    public class E5BurningSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Reused between searches; findTarget clears and refills it, so its contents only hold
        /// right after a findTarget call.
        /// </summary>
        private List<GameCharacterController> mTargetList;
        private SkeletonAnimation mSkillAnimation;

        public E5BurningSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
        }

        public void setInfo(SkeletonAnimation pSkillAnimation)
        {
            mSkillAnimation = pSkillAnimation;
            // Kept hidden until onSkillActived shows it.
            UIHelper.setVisible(mSkillAnimation, false);
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            var character = getCharacter();
            var animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(AnimCfg.SKILL, pAnimationName, pEventName))
            {
                dealSkill(character.getOpponentArmy(), getSkillData());
            }
        }

        protected override bool hasTarget()
        {
            // Facing right selects the right side for the arc test; the search also fills
            // mTargetList as a side effect.
            return getCharacter().getOpponentArmy().Count > 0 && findTarget(!getCharacter().isFaceToLeft());
        }

        protected override bool isSkillAutoActive()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            var pos = getCharacter().transform.position;
            return new Rect(pos.x, pos.y, 0f, 0f);
        }

        protected override float onSkillActived()
        {
            UIHelper.setVisible(mSkillAnimation, true);
            mSkillAnimation.AnimationState.SetAnimation(0, "animation", false);
            // Sets the effect's playback speed to the game speed at the moment of activation.
            mSkillAnimation.timeScale = GameProperties.getInstance().getGameSpeed();
            // One above the character's z order, so the flames draw in front of it.
            mSkillAnimation.GetComponent<Renderer>().sortingOrder = getCharacter().getCurrentZOrder() + 1;

            return base.onSkillActived();
        }

        private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
        {
            var character = getCharacter();
            var skillData = getSkillData();
            // find target
            findTarget(!character.isFaceToLeft());
            int c = mTargetList.Count;
            if (c > 0)
            {
                
                AttackController ownerAttackCtr = character.getAttackController();
                BigNumberAlpha finalDamage = ownerAttackCtr.calcReleaseDamage(ownerAttackCtr.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha damageValue = LogicGeneral.calcPercentage(finalDamage, getSkillPower());
                // Direct damage and burn value are separate percentages of one base, the owner's
                // release damage for its biggest attack; both are computed once per cast.
                BigNumberAlpha effectValue = LogicGeneral.calcPercentage(finalDamage, skillData.getEffectDamage());
                // prepare for damage calculation
                AttackInfo damageInfo = new AttackInfo(character, damageValue, isAoe: true);
                for (int i = 0; i < c; ++i)
                {
                    var target = mTargetList[i];
                    // get damage
                    target.getHit(damageInfo);
                    // skill effect
                    if (!target.getCharacterState().isDead() && checkChance())
                    {
                        // add burning
                        float effectDuration = skillData.getDuration();
                        (target.addEffect(getCharacter(), AppConsts.EFFECT_HP, effectDuration) as EffectHp).setInfo(character, effectValue);
                        // The burn visuals last as long as the HP effect added just above.
                        target.showBurnFx(effectDuration);
                    }
                }
            }
        }

        private bool findTarget(bool pRightSide)
        {
            mTargetList.Clear();
            var character = getCharacter();
            var skillData = getSkillData();
            Vector3 triggerPos = character.getAnimationController().getAttackTriggerPoint(character);
            // The origin takes x from the attack trigger point and y from the collision rect
            // center, so the ellipse sits level with the body.
            var start = new Vector2(triggerPos.x, character.getCollisionRect().center.y);
            Vector2 aoe = LogicGeneral.getEllipseRange(skillData.getAoe());
            var opponents = character.getOpponentArmy();
            // Half the arc is used on each side of zero; for example, an arc of 90 checks from -45
            // to 45 degrees.
            float arc = skillData.getArc() * 0.5f;
            for (int i = 0, c = opponents.Count; i < c; ++i)
            {
                var opponent = opponents[i];
                bool aoeCheck = opponent.canBeTarget() && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(start, aoe.x, aoe.y, opponent.getCollisionRect(), -arc, arc, pRightSide, false);
                if (aoeCheck)
                {
                    mTargetList.Add(opponent);
                }
            }
            // True when at least one opponent was collected.
            return mTargetList.Count > 0;
        }
    }
}
