/*
 * Turns each JSON row into a SkillData and appends it to its owner's HeroSkill. A HeroSkill is
 * created the first time an ownerId shows up in the chosen list. The three lists are filled in
 * place, so owners already in them gain more skills instead of being replaced.
 */
using System;
using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// Reads the skill table, a JSON array of skills. skillGroup picks the list (0 allies, 1
    /// enemies, 2 big bosses) and ownerId the unit; one unit's skills keep the file order, so its
    /// first skill is the active one.
    /// </summary>
    public class SkillParser
    {
        private const int GROUP_ALLIES = 0;
        private const int GROUP_ENEMY = 1;

        [Serializable]
        private class SkillRow
        {
            public int id;
            public int ownerId;
            public int skillGroup;
            public int nameKey;
            public int desKey;
            public int power;
            public float duration;
            public float cooldown;
            public float aoe;
            public int effectDamage;
            public int arc;
            public float effectChance;
            public bool activeType;
            public int rankToUnlock;
            public bool buffPower;
            public string skillIconName;
            public float skillRange;
        }

        public static void parser(string pPath, List<HeroSkill> pAllies, List<HeroSkill> pEnemies, List<HeroSkill> pBigBosses)
        {
            SkillRow[] lRows = JsonHelper.getJsonArray<SkillRow>(ParserUtils.getTextContent(pPath));
            for (int i = 0; i < lRows.Length; i++)
            {
                SkillRow lRow = lRows[i];
                // Any skillGroup other than 0 or 1 lands in pBigBosses, not only 2. For example, a
                // row with skillGroup 5 becomes a big-boss skill.
                List<HeroSkill> lList = lRow.skillGroup == GROUP_ALLIES ? pAllies : (lRow.skillGroup == GROUP_ENEMY ? pEnemies : pBigBosses);
                // The owner is matched by HeroSkill.id against the row's ownerId, and only within
                // the list picked above.
                HeroSkill lOwner = lList.Find(pSkill => pSkill.id == lRow.ownerId);
                if (lOwner == null)
                {
                    lOwner = new HeroSkill();
                    lOwner.id = lRow.ownerId;
                    lList.Add(lOwner);
                }
                // The arguments follow the order of SkillData.create, not the order of the row's
                // fields (cooldown comes before duration, power after aoe), so any new argument
                // must follow that same parameter order.
                lOwner.skills.Add(SkillData.create(lRow.id, lRow.nameKey, lRow.desKey, lRow.cooldown, lRow.duration, lRow.aoe,
                    lRow.power, lRow.effectDamage, lRow.arc, lRow.effectChance, lRow.skillGroup, lRow.rankToUnlock,
                    lRow.activeType, lRow.buffPower, lRow.skillIconName, lRow.skillRange));
            }
        }
    }
}
