/*
 * An auto-activating stomp skill that damages and blocks every targetable opponent inside an arc
 * of an ellipse at the attack trigger point. hasTarget and the cast event both run findTarget,
 * which refills the shared mTargetList. dealSkill then applies one damage value to each listed
 * opponent and blocks it for the skill duration. A cast that hits anyone also shakes the screen
 * and plays a sound once.
 */
using ralderix;
using Spine;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    // stun opponents
    public class EB1SlamSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Reused between searches; its contents only hold right after findTarget clears and
        /// refills it.
        /// </summary>
        private List<GameCharacterController> mTargetList;

        public EB1SlamSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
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
            bool hasTarget = false;
            // The empty-army check skips the search entirely.
            if (getCharacter().getOpponentArmy().Count > 0)
            {
                hasTarget = findTarget(!getCharacter().isFaceToLeft());
            }
            return hasTarget;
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

        private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
        {
            var character = getCharacter();
            var skillData = getSkillData();
            // find target
            findTarget(!character.isFaceToLeft());
            int c = mTargetList.Count;
            if (c > 0)
            {
                
                AttackController ownerAttackController = character.getAttackController();
                // Damage is the skill power percentage of the owner's release damage for its
                // biggest attack, shared by every target.
                BigNumberAlpha finalDamage = ownerAttackController.calcReleaseDamage(ownerAttackController.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha damageValue = LogicGeneral.calcPercentage(finalDamage, getSkillPower());
                BigNumberAlpha effectValue = LogicGeneral.calcPercentage(finalDamage, skillData.getEffectDamage());
                // prepare for damage calculation
                AttackInfo damageInfo = new AttackInfo(character, damageValue, isAoe: true);
                for (int i = 0; i < c; ++i)
                {
                    var target = mTargetList[i];
                    // get damage
                    target.getHit(damageInfo);
                    // skill effect                    
                    target.onBlocked(skillData.getDuration());
                }
                // shake screen
                character.getGameManager().shakeScreen(1.25f, 1.5f);
                // The screen shake and the cast sound only happen when at least one target was
                // listed.
                SoundManager.PlayBattleSFX(SoundsCollection.KEY.skill_cast_world_boss_1);
            }
        }

        private bool findTarget(bool pRightSide)
        {
            mTargetList.Clear();
            var character = getCharacter();
            var skillData = getSkillData();
            Vector3 triggerPos = character.getAnimationController().getAttackTriggerPoint(character);
            // The origin uses the trigger point's x and the collision rect center's y.
            var start = new Vector2(triggerPos.x, character.getCollisionRect().center.y);
            Vector2 aoe = LogicGeneral.getEllipseRange(skillData.getAoe());
            var opponents = character.getOpponentArmy();
            // Half the arc is used on each side of zero; for example, an arc of 120 spans -60 to
            // 60 degrees.
            float arc = skillData.getArc() * 0.5f;
            for (int i = 0, c = opponents.Count; i < c; ++i)
            {
                var opponent = opponents[i];
                bool aoeCheck = opponent.canBeTarget() && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(start, aoe.x, aoe.y, opponent.getCollisionRect(), -arc, arc, false, false);
                if (aoeCheck)
                {
                    mTargetList.Add(opponent);
                }
            }
            return mTargetList.Count > 0;
        }
    }
}
