/*
 * Reads the JSON text at pPath into CharacterRow records and turns each row into one
 * CharacterData. The row's melee and range blocks become optional AttackData. The rest of the row
 * is passed positionally to CharacterData.create, then card type, unlock wave, sound names and,
 * for boss rows, the boss config are applied through setters. Each result is appended at the end
 * of pGroup.
 */
using System;

namespace IdleDefense
{
    /// <summary>
    /// Builds the CharacterData of a unit group from a JSON array in Resources. An attack with no
    /// attack speed is left out; boss values are set only on rows that give a boss HP.
    /// </summary>
    public class CharacterDataParser
    {
        /// <summary>
        /// One weapon block of a row. Both kinds read damage, damagePerLevel, attackSpeed and
        /// maxRange; lookingSight is read only for melee and minRange only for range.
        /// </summary>
        [Serializable]
        private class AttackRow
        {
            public int damage;
            public int damagePerLevel;
            public float attackSpeed;
            public float minRange;
            public float maxRange;
            public float lookingSight;
        }

        [Serializable]
        private class CharacterRow
        {
            public int id;
            public int nameKey;
            public int cardType;
            public int rarity;
            public int race;
            public int defaultState;
            public int waveToUnlock;
            public int baseHp;
            public int hpPerLevel;
            public int baseBounty;
            public int bountyPerLevel;
            public float moveSpeed;
            public float maxMoveRange;
            public float respawnTime;
            public int slot;
            public int unitSize;
            public int unitType;
            public int baseCritChance;
            public float bulletSpeed;
            public float bulletGravity;
            public float skillBulletSpeed;
            public float skillBulletGravity;
            /// <summary>
            /// Both blocks start as AttackRow instances, so lRow.melee and lRow.range are not null
            /// before parsing fills them.
            /// </summary>
            public AttackRow melee = new AttackRow();
            public AttackRow range = new AttackRow();
            public string sfxSkill;
            public string sfxAttackRange;
            public string sfxAttackMelee;
            public string sfxDie;
            public float rangeReduce;
            /// <summary>
            /// Boss hp and attack stay strings and go to setBossConfig unchanged; rangeReduce and
            /// isWorldBoss are only read on rows that have a bossHp.
            /// </summary>
            public string bossHp;
            public string bossAtk;
            public bool isWorldBoss;
        }

        /// <summary>
        /// pHero is passed into every CharacterData built in this call; rows are appended after
        /// whatever pGroup already holds, in file order.
        /// </summary>
        public static void parser(string pPath, UnitGroup pGroup, bool pHero = false)
        {
            CharacterRow[] lRows = JsonHelper.getJsonArray<CharacterRow>(ParserUtils.getTextContent(pPath));
            for (int i = 0; i < lRows.Length; i++)
            {
                CharacterRow lRow = lRows[i];
                AttackData lMelee = null;
                AttackData lRange = null;
                // Example: melee.attackSpeed 0 with range.attackSpeed 1.5 gives a ranged-only
                // character, since lMelee stays null and only lRange reaches create; a negative
                // speed is treated like 0.
                if (lRow.melee.attackSpeed > 0)
                {
                    lMelee = AttackData.createMelee(lRow.melee.damage, lRow.melee.damagePerLevel, lRow.melee.attackSpeed, lRow.melee.maxRange, lRow.melee.lookingSight);
                }
                if (lRow.range.attackSpeed > 0)
                {
                    lRange = AttackData.createRange(lRow.range.damage, lRow.range.damagePerLevel, lRow.range.attackSpeed, lRow.range.minRange, lRow.range.maxRange);
                }
                // Arguments are positional; when adding a column keep the order create expects,
                // e.g. moveSpeed before maxMoveRange and slot before respawnTime.
                CharacterData lData = CharacterData.create(lRow.id, lRow.nameKey, lRow.baseHp, lRow.hpPerLevel,
                    lRow.moveSpeed, lRow.maxMoveRange, lRow.slot, lRow.respawnTime, lRow.baseBounty, lRow.bountyPerLevel,
                    lRow.rarity, lRow.unitSize, lMelee, lRange, lRow.unitType, lRow.bulletSpeed, lRow.bulletGravity,
                    lRow.skillBulletSpeed, lRow.skillBulletGravity, lRow.defaultState, pHero, lRow.race, lRow.baseCritChance);
                lData.setCardType(lRow.cardType);
                lData.setWaveToUnlock(lRow.waveToUnlock);
                lData.setSoundConfig(lRow.sfxSkill, lRow.sfxAttackRange, lRow.sfxAttackMelee, lRow.sfxDie);
                if (!string.IsNullOrEmpty(lRow.bossHp))
                {
                    lData.setBossConfig(lRow.rangeReduce, lRow.bossHp, lRow.bossAtk, lRow.isWorldBoss);
                }
                // Inserting at pGroup.size() appends, so the group's index of each character
                // follows the row order.
                pGroup.insertData(pGroup.size(), lData);
            }
        }
    }
}
