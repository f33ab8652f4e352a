/*
 * Builds the skill loadout for a character from its CharacterData. Heroes get up to three
 * behaviors chosen by character id and bound to skill slots 0, 1 and 2. Enemies get at most one
 * behavior, bound to slot 0. Each behavior is paired with the SkillData of its slot and handed to
 * the base SkillController's equipSkill. After that, subclasses can finish setup in the
 * onSkillPostEquip hook; E0SkillController and E15SkillController use it to pass effect objects to
 * their behaviors.
 */
using UnityEngine;

namespace IdleDefense
{
    public class BaseSkillController : SkillController
    {
        /// <summary>
        /// Does nothing when the character has no HeroSkill, so onSkillPostEquip also runs only
        /// when skill data exists. The hero or enemy table is chosen by isHero, and the same id can
        /// mean different characters in each table.
        /// </summary>
        public override void refreshEquip(CharacterData pCharacterData)
        {
            HeroSkill skillData = pCharacterData.getSkillData();
            if (skillData != null)
            {
                int charId = pCharacterData.getId();
                if (pCharacterData.isHero())
                {
                    equipAlliesSkill(charId, skillData);
                }
                else
                {
                    equipEnemySkill(charId, skillData);
                }

                // Runs after all slots are equipped, so a subclass override can look up the
                // behaviors it needs with getSkill.
                onSkillPostEquip();
            }
        }

        /// <summary>
        /// Ids 0 to 14 each map to a fixed set of three behaviors, one per slot. Any other id
        /// equips nothing, and so does any slot whose SkillData is missing.
        /// </summary>
        private void equipAlliesSkill(int pCharacterId, HeroSkill pSkillData)
        {
            switch (pCharacterId)
            {
            case 0:
                equipSkill(new A0BuffAtkSpeedSkillBehavior(), pSkillData, 0);
				equipSkill(new A0HeadShotSkillBehavior(), pSkillData, 1);
				equipSkill(new A0BuffDmgSkillBehavior(), pSkillData, 2);
                break;
            case 1:
			    equipSkill(new A1ComboAtkSkillBehavior(), pSkillData, 0);
				equipSkill(new A1SummonRabbitSkillBehavior(), pSkillData, 1);
				equipSkill(new A1MoreRabbitSkillBehavior(), pSkillData, 2);
                break;
            case 2:
			    equipSkill(new A2TripleArrowSkillBehavior(), pSkillData, 0);
                equipSkill(new A2DoubleShotSkillBehavior(), pSkillData, 1);
                equipSkill(new A2BonusShotsSkillBehaviour(), pSkillData, 2);
                break;
            case 3:
                equipSkill(new A3PigTransformSkillBehavior(), pSkillData, 0);
                // Ids 3 and 11 share A3MoreDmgRaceSkillBehavior and differ only in the setRace
                // argument, 2 here and 3 for id 11.
                equipSkill(new A3MoreDmgRaceSkillBehavior().setRace(2), pSkillData, 1);
				equipSkill(new A3SpeedUpAfterCastSkillBehavior(), pSkillData, 2);
                break;
            case 4:
                equipSkill(new A4HealingSkillBehavior(), pSkillData, 0);
				equipSkill(new A4HeallingAoeSkillBehavior(), pSkillData, 1);
				equipSkill(new A4HpRegenSkillBehavior(), pSkillData, 2);
                break;
            case 5:
			    equipSkill(new A5HeallingSkillBehavior(), pSkillData, 0);
				equipSkill(new A5EvasionSkillBehavior(), pSkillData, 1);
				equipSkill(new A5ReturnDamageSkillBehavior(), pSkillData, 2);
                break;
            case 6:
                equipSkill(new A6SuperBulletSkillBehavior(), pSkillData, 0);
				equipSkill(new A6BuffCritSkillBehavior(), pSkillData, 1);
				equipSkill(new A6MoreDmgOnBossSkillBehavior(), pSkillData, 2);
                break;
            case 7:
                equipSkill(new A7BuffDmgSkillBehavior(), pSkillData, 0);
				equipSkill(new A7BuffDmgLowHpSkillBehavior(), pSkillData, 1);
				equipSkill(new A7BuffAtkLowHpSkillBehavior(), pSkillData, 2);
                break;
            case 8:
                equipSkill(new A8DmgSlowBehavior(), pSkillData, 0);
				equipSkill(new A8BuffMaxHpSkillBehavior(), pSkillData, 1);
				equipSkill(new A8BuffSkillPowerSkillBehavior(), pSkillData, 2);
                break;
            case 9:
                equipSkill(new A9FireBallSkillBehavior(), pSkillData, 0);
                equipSkill(new A9FireBreathSkillController(), pSkillData, 1);
                equipSkill(new A9BurningAttackSkillBehavior(), pSkillData, 2);
                break;
            case 10:    
                equipSkill(new A10EvasionSkillBehavior(), pSkillData, 0);
				equipSkill(new A10BoostEvationSkillBehavior(), pSkillData, 1);
				equipSkill(new A10ChainAttackSkillBehavior(), pSkillData, 2);
                break;
            case 11:
                equipSkill(new A11PullGoldSkillBehavior(), pSkillData, 0);
                equipSkill(new A3MoreDmgRaceSkillBehavior().setRace(3), pSkillData, 1);
                equipSkill(new A11LuckyHookSkillBehavior(), pSkillData, 2);
                break;
            case 12:
                equipSkill(new A12PoisonSkillBehavior(), pSkillData, 0);
                equipSkill(new A12PoisonAttackSkillBehavior(),pSkillData,1);
                equipSkill(new A12PoisonCloudSkillBehavior(),pSkillData,2);
                break;
            case 13:
                equipSkill(new A13SpawnTinkerBellSkillBehavior(), pSkillData, 0);
                equipSkill(new A13FairyRevengeSkillBehavior(), pSkillData, 1);
                equipSkill(new A13FairyBlessingSkillBehavior(), pSkillData, 2);
                break;
            case 14:
                equipSkill(new A14HealingSkillBehavior(), pSkillData, 0);
                equipSkill(new A14MultiBlockSkillController(), pSkillData, 1);
                equipSkill(new A14CleaveSkillController(), pSkillData, 2);
                break;
            }
        }

        /// <summary>
        /// Only enemy ids 0, 5, 10, 15 and 20 have a skill. For any other id the behavior stays
        /// null, and the equipSkill overload below skips it.
        /// </summary>
        private void equipEnemySkill(int pCharacterId, HeroSkill pSkillData)
        {
            SkillBehavior behavior = null;

            switch (pCharacterId)
            {
            case 0:
                behavior = new E0DmgStunSkillBehavior();
                break;
            case 5:
                behavior = new E5BurningSkillBehavior();
                break;
            case 10:
                behavior = new E10OmnomSkillBehavior();
                break;
            case 15:
				behavior = new E15PoisonSkillBehavior();
				break;
            case 20:
                behavior = new E20MinionThrowSkillBehavior();
                break;
            }

            // Enemies use only slot 0 of their HeroSkill.
            equipSkill(behavior, pSkillData, 0);
        }

		/// <summary>
		/// Binds a behavior to the SkillData in pSlotIndex and equips it through the base class. A
		/// null behavior, or a slot with no data, is skipped without any error. pSkillData itself
		/// must not be null.
		/// </summary>
		protected void equipSkill(SkillBehavior pSkillBehavior, HeroSkill pSkillData, int pSlotIndex)
        {
            if (pSkillBehavior != null)
            {
                SkillData skillData = pSkillData.getSkillByIndex(pSlotIndex);
                if (skillData != null)
                {
                    equipSkill(pSkillBehavior.setSkillData(skillData));
                }
            }
        }

        /// <summary>
        /// Empty by default and meant for subclasses to override.
        /// </summary>
        protected virtual void onSkillPostEquip(){}
    }
}
