/*
 * Timed effect that scales its character's side animation speed from the effect power when it
 * starts, using the power's sign to choose a bonus or a penalty, and restores the scale to 1 when
 * it finishes.
 */
using UnityEngine;

namespace IdleDefense
{
	public class EffectMove : DurationEffect
	{
		private GameCharacterController mCharacter;

		public EffectMove(int pId, GameCharacterController pCharacter) : base(pId)
		{
			mCharacter = pCharacter;
		}

		override protected void onSkillStart()
		{
			base.onSkillStart();
			float pEffectPercentage = getEffectValue();
			float pBonusRate = LogicGeneral.calcBonusValue(1, ralderix.MathUtils.abs(pEffectPercentage), pEffectPercentage >= 0);
			mCharacter.getAnimationController().setSideTimeScale(pBonusRate);
		}

		override protected void onSkillFinished()
		{
			base.onSkillFinished();
			mCharacter.getAnimationController().setSideTimeScale(1);
		}
	}
}
