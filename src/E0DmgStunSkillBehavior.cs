/*
 * Stun skill for enemy id 0. The skill activates on its own whenever an opponent lies inside an
 * ellipse centred 4.5 units ahead of or behind the character. When the configured skill event
 * fires, it searches only the side it faces, plays the hit effect, and deals a percentage of its
 * biggest attack to every target found. Survivors are blocked for the skill duration, and those
 * the block accepts get a short hop.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class E0DmgStunSkillBehavior : BaseSkillBehavior
    {
        private List<GameCharacterController> mTargetList;
        /// <summary>
        /// Supplied by E0SkillController after equipping; dealSkill reads its transform.
        /// </summary>
        private Spine.Unity.SkeletonAnimation mSkillFx;

        public E0DmgStunSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
        }

        public void setInfo(Spine.Unity.SkeletonAnimation pSkillFx)
        {
            mSkillFx = pSkillFx;
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            // Damage is dealt only on the animation and event pair that AnimCfg marks as SKILL.
            if (animConfig.isConfig((int)AnimCfg.Config.SKILL, new string[] { pAnimationName, pEventName }))
            {
                dealSkill(character.getOpponentArmy(), getSkillData());
            }
        }

        protected override bool hasTarget()
        {
            if (getCharacter().getOpponentArmy().Count > 0)
            {
                // Checks behind first, then ahead, so a target on either side lets the skill
                // start.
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
            Vector2 range = LogicGeneral.getEllipseRange(getSkillData().getAoe());
            return new Rect(position.x, position.y, range.x, range.y);
        }

        /// <summary>
        /// The parameters are not used; targets come from findTarget and the skill data from
        /// getSkillData.
        /// </summary>
        private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
        {
            GameCharacterController character = getCharacter();
            SkillData skillData = getSkillData();
            // Re-runs the search on the facing side only, so targets found behind by hasTarget are
            // not hit.
            findTarget(character.isFaceToLeft() == false);

            if (mTargetList.Count > 0)
            {
                OneTimeFxController controller = character.getGameManager().getPoolsManager().obtainHitFx(mSkillFx.transform);
                if (controller != null)
                {
                    // The negative x scale mirrors the effect when the character faces left.
                    controller.transform.localScale = new Vector3(character.isFaceToLeft() ? -0.5f : 0.5f, 0.5f, 0.5f);
                    controller.show(character.transform.position, -1000000);
                }

                AttackController attackController = character.getAttackController();
                // Damage is the skill power percentage of the release damage of the character's
                // biggest attack.
                BigNumberAlpha skillDamage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha damage = LogicGeneral.calcPercentage(skillDamage, getSkillPower());
                AttackInfo info = new AttackInfo(character, damage, false, true);
                for (int i = 0, icount = mTargetList.Count; i < icount; i++)
                {
                    GameCharacterController target = mTargetList[i];
                    target.getHit(info);

                    if (!target.getCharacterState().isDead())
                    {
                        float duration = getSkillDuration();
                        // Only targets still alive are stunned. The hop, 1 unit up and back down
                        // in 0.15 s each, runs only when onBlocked returns true.
                        if (target.onBlocked(duration, true))
                        {
                            LeanTween.moveY(target.gameObject, target.transform.position.y + 1f, 0.15f).setOnComplete(() => {
                                LeanTween.moveY(target.gameObject, target.transform.position.y - 1f, 0.15f);
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears and refills mTargetList. The ellipse, sized from the skill's aoe, is centred 4.5
        /// units to the right when pForward is true and to the left otherwise, and covers the full
        /// 0 to 360 degrees.
        /// </summary>
        private bool findTarget(bool pForward)
        {
            mTargetList.Clear();

            float xOffset = 4.5f;
            if (!pForward)
            {
                xOffset = -xOffset;
            }

            GameCharacterController character = getCharacter();
            Vector3 position = character.transform.position + new Vector3(xOffset, 0, 0);
            Vector2 aoe = LogicGeneral.getEllipseRange(getSkillData().getAoe());

            List<GameCharacterController> list = character.getOpponentArmy();
            for (int j = 0, jcount = list.Count; j < jcount; j++)
            {
                GameCharacterController opponent = list[j];
                bool intersect = opponent.canBeTarget() && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(position, aoe.x, aoe.y, opponent.getCollisionRect(), 0, 360, true);
                if (intersect)
                {
                    mTargetList.Add(opponent);
                }
            }

            return mTargetList.Count > 0;
        }
    }
}
