/*
 * Equips the big boss's single slam skill from slot 0. The same setup is used for ids 0 and 1.
 */
using UnityEngine;

namespace IdleDefense
{
    public class BigBossSkillController : BaseSkillController
    {
        public override void refreshEquip(CharacterData pCharacterData)
        {
            HeroSkill skillData = pCharacterData.getSkillData();

            switch (pCharacterData.getId())
            {
                case 0:
                case 1:
                    EB1SlamSkillBehavior behavior = new EB1SlamSkillBehavior();
                    equipSkill(behavior, skillData, 0);
                    // Right after equipping, sets the slam's cooldown timer to the slot's
                    // configured cooldown. It does not call onSkillPostEquip.
                    behavior.setSkillCooldown(behavior.getSkillData().getCooldown());
                    break;
            }
        }
    }
}
