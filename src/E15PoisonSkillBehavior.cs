/*
 * Poison breath for enemy id 15. It activates when opponents are in a cone in front of or behind
 * the character. On the skill event, it shows a left or right breath effect at once and starts a
 * coroutine. After 0.5 s the coroutine searches the facing side again, hits every target found,
 * and poisons survivors that pass a chance check. Poison is an HP effect lasting the skill
 * duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class E15PoisonSkillBehavior : BaseSkillBehavior
    {
        private List<GameCharacterController> mTargetList;

        /// <summary>
        /// Assigned by E15SkillController after equipping.
        /// </summary>
        private Transform mSkillFxLeft;
        private Transform mSkillFxRight;


        public E15PoisonSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
        }

        public E15PoisonSkillBehavior setInfo(Transform pSkillFxLeft, Transform pSkillFxRight)
        {
            mSkillFxLeft = pSkillFxLeft;
            mSkillFxRight = pSkillFxRight;
            return this;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig((int)AnimCfg.Config.SKILL, new string[] { pAnimationName, pEventName }))
            {
                dealSkill();
            }
        }

        protected override bool hasTarget()
        {
            if (getCharacter().getOpponentArmy().Count > 0)
            {
                return findTarget(false) || findTarget(true);
            }
            return false;
        }

        protected override bool isSkillAutoActive()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 position = getCharacter().transform.position;
            return new Rect(position.x, position.y, 0, 0);
        }

        private void dealSkill()
        {
            GameCharacterController character = getCharacter();
            bool toLeft = character.isFaceToLeft();
            OneTimeFxController controller = character.getGameManager().getPoolsManager().obtainHitFx(toLeft ? mSkillFxLeft : mSkillFxRight);
            if (controller != null)
            {
                // The effect is rotated 150 degrees when facing left and -30 degrees when facing
                // right. It is drawn one z order above the character at its attack trigger point.
                controller.transform.localRotation = Quaternion.Euler(0, 0, toLeft ? 150 : -30);
                controller.show(character.getAnimationController().getAttackTriggerPoint(character), character.getCurrentZOrder() + 1);
            }
            // The coroutine runs on the character, so targets are picked after the delay, not when
            // the effect starts.
            character.StartCoroutine(dealSkillEffect());
        }


        private IEnumerator dealSkillEffect()
        {
            yield return new WaitForSeconds(0.5f);
            

            GameCharacterController character = getCharacter();
            SkillData skillData = getSkillData();
            // The target list is rebuilt after the wait, so anything that moved into or out of the
            // cone in those 0.5 s counts.
            findTarget(character.isFaceToLeft() == false);
            int count = mTargetList.Count;
            if (mTargetList.Count > 0)
            {
                AttackController attackController = character.getAttackController();
                BigNumberAlpha skillDamage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha damage = LogicGeneral.calcPercentage(skillDamage, getSkillPower());
                // Per-tick poison value is the effect damage percentage of the same biggest-attack
                // damage used for the direct hit.
                BigNumberAlpha valueEff = LogicGeneral.calcPercentage(skillDamage, skillData.getEffectDamage());
                AttackInfo info = new AttackInfo(character, damage, false, true);
                for (int i = 0; i < count; i++)
                {
                    GameCharacterController target = mTargetList[i];
                    target.getHit(info);

                    // Only living targets can be poisoned, and each one rolls its own checkChance.
                    if (!target.getCharacterState().isDead() && checkChance())
                    {
                    float duration = skillData.getDuration();

                    ((target.addEffect(getCharacter(), EffectType.HP, duration) as EffectHp)).setInfo(character, valueEff);

                        // The poison effect shows for the same duration as the HP effect.
                        target.showPoisonFx(duration);
                    }
                }
            }
        }

        /// <summary>
        /// Centres the ellipse 2 units ahead of or behind the character. It keeps opponents within
        /// half the skill arc on either side. Example: an arc of 60 gives -30 to 30 degrees.
        /// </summary>
        private bool findTarget(bool pForward)
        {
            mTargetList.Clear();

            float xOffset = 2.0f;
            if (!pForward)
            {
                xOffset = -xOffset;
            }

            GameCharacterController character = getCharacter();
            SkillData skillData = getSkillData();
            Vector3 position = character.transform.position + new Vector3(xOffset, 0, 0);
            Vector2 aoe = LogicGeneral.getEllipseRange(skillData.getAoe());
            List<GameCharacterController> list = character.getOpponentArmy();

            float arcAngle = skillData.getArc() * 0.5f;

            for (int j = 0, jcount = list.Count; j < jcount; j++)
            {
                GameCharacterController opponent = list[j];
                bool intersect = opponent.canBeTarget() && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(position, aoe.x, aoe.y, opponent.getCollisionRect(), -arcAngle, arcAngle, pForward);
                if (intersect)
                {
                    mTargetList.Add(opponent);
                }
            }

            return mTargetList.Count > 0;
        }
    }
}
