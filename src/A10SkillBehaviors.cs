using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Active: the hero evades hits with power % more chance for the duration.
    /// </summary>
    public class A10EvasionSkillBehavior : BaseSkillBehavior
    {
        protected override void onSkillCast()
        {
            startEffect(getCharacter(), EffectConst.EVASION, getSkillDuration(), getSkillPower());
        }
    }

    /// <summary>
    /// Passive: power % more chance to evade hits.
    /// </summary>
    public class A10BoostEvationSkillBehavior : SkillBehavior
    {
        public override long getEffectValue(int pId, bool pUseSkill)
        {
            return pId == EffectConst.EVASION ? (long)getSkillPower() : 0;
        }
    }

    /// <summary>
    /// Passive: by the effect chance an attack jumps on from its target to the nearest opponent within the aoe, and on
    /// from there, each jump dealing power % of the one before and never striking the same opponent twice.
    /// </summary>
    public class A10ChainAttackSkillBehavior : SkillBehavior
    {
        private List<GameCharacterController> mStruck = new List<GameCharacterController>();

        public override void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
            if (checkChance())
            {
                mStruck.Clear();
                GameCharacterController from = pAttackTactics.target;
                BigNumberAlpha damage = pDamage;
                while (from != null)
                {
                    mStruck.Add(from);
                    Vector2 center = from.getCollisionRect().center;
                    findTargets(getCharacter().getOpponentArmy(), center, getSkillData().getAoe());
                    mTargets.RemoveAll(pTarget => mStruck.Contains(pTarget));
                    from = null;
                    float minDistance = float.MaxValue;
                    for (int i = 0, count = mTargets.Count; i < count; i++)
                    {
                        float distance = (mTargets[i].getCollisionRect().center - center).sqrMagnitude;
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            from = mTargets[i];
                        }
                    }
                    if (from != null)
                    {
                        damage = LogicGeneral.calcPercentage(damage, getSkillPower());
                        hit(from, damage, pCrit);
                    }
                }
            }
        }
    }
}
