/*
 * Swallow skill for enemy id 10. The skill activates on its own when an opponent is inside the
 * front half of the character's attack-range ellipse. On the skill event, it picks one such
 * opponent at random and adds that opponent's current HP to the character's HP. The opponent is
 * then killed by the character and moved to (10000, 10000).
 */
using UnityEngine;
using System.Collections.Generic;

namespace IdleDefense
{
    public class E10OmnomSkillBehavior : BaseSkillBehavior
    {
        private List<GameCharacterController> mTargetList;

        public E10OmnomSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = getCharacter();
            AnimCfg animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig((int)AnimCfg.Config.SKILL, new string[] { pAnimationName, pEventName }))
            {
                dealSkill(character.getOpponentArmy(), getSkillData());
            }
        }

        protected override bool hasTarget()
        {
            if (getCharacter().getOpponentArmy().Count > 0)
            {
                // Looks only on the side the character faces.
                return findTarget(!getCharacter().isFaceToLeft());
            }
            return false;
        }

        protected override bool isSkillAutoActive()
        {
            return true;
        }

        /// <summary>
        /// The parameters are not used; targets come from findTarget.
        /// </summary>
        private void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
        {
            GameCharacterController character = getCharacter();
            findTarget(character.isFaceToLeft() == false);
            if (mTargetList.Count > 0)
            {
                GameCharacterController target = ralderix.MathUtils.random(mTargetList);
                // The amount healed is the target's HP at this moment, read before onDeath.
                character.getHealthController().addHpQuantity(target.getHealthController().getHp());
                target.onDeath(character);

                target.transform.position = new Vector3(10000, 10000);
            }
        }

        /// <summary>
        /// The ellipse is centred on the character's collision rect and sized from its maximum
        /// attack range, not the skill's aoe. The -90 to 90 degree arc limits it to the half on the
        /// side pRightSide selects.
        /// </summary>
        private bool findTarget(bool pRightSide)
        {
            mTargetList.Clear();

            GameCharacterController character = getCharacter();
            SkillData skillData = getSkillData();
            Vector2 position = character.getCollisionRect().center;
            Vector2 range = LogicGeneral.getEllipseRange(character.getAttackController().getAttackData(false).getMaxAttackRange());
            List<GameCharacterController> list = character.getOpponentArmy();

            float arc = 90;

            for (int j = 0, jcount = list.Count; j < jcount; j++)
            {
                GameCharacterController opponent = list[j];
                bool intersect = opponent.canBeTarget() && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(position, range.x, range.y, opponent.getCollisionRect(), -arc, arc, pRightSide);
                if (intersect)
                {
                    mTargetList.Add(opponent);
                }
            }

            return mTargetList.Count > 0;
        }

        public override Rect getEffectRange()
        {
            Vector3 position = getCharacter().transform.position;
            return new Rect(position.x, position.y, 0, 0);
        }
    }
}
