/*
 * A unit group whose characters take their skill from the skill group's big-boss lookup by skill
 * id.
 */
using UnityEngine;

namespace IdleDefense
{
    public class BigBossGroup : UnitGroup
    {
        public BigBossGroup(int pId) : base(pId)
        {
        }

        protected override HeroSkill getCharSkill(CharacterData pCharData, SkillGroup pSkillGroup)
        {
            return pSkillGroup.getBigBossSkillById(pCharData.getSkillId());
        }
    }
}
