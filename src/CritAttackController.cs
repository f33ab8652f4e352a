/*
 * Decides whether an attack is critical. It adds the character's base crit chance to any active
 * CRIT_CHANCE_BONUS effect and compares a random roll with the total.
 */
using UnityEngine;

namespace IdleDefense
{
    public class CritAttackController : MonoBehaviour
    {
        private CharacterData mCharacterData;

        public CritAttackController setCharacterData(CharacterData pCharacterData)
        {
            mCharacterData = pCharacterData;
            return this;
        }

        /// <summary>
        /// A total of zero or less never crits. Example: base 20 plus bonus 5 gives 25, so a roll
        /// under 25 crits.
        /// </summary>
        public bool onAttack(GameCharacterController pCharacter)
        {
            float critChancePercentage = mCharacterData.getCritChance() + pCharacter.getDurationEffectManager().getEffectValue(EffectConst.CRIT_CHANCE_BONUS);;
            if (critChancePercentage > 0 && ralderix.MathUtils.random(0, 99) < critChancePercentage)
            {
                return true;
            }
            return false;
        }
    }
}
