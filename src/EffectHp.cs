/*
 * Interval effect that on each tick either heals its character by the effect's power as a
 * percentage or, after setInfo turns healing off, makes it lose a fixed amount credited to a
 * killer.
 */
using ralderix;

namespace IdleDefense
{
	public class EffectHp : IntervalEffect
	{
		private GameCharacterController mCharacter;
		private GameCharacterController mKiller;
		private BigNumberAlpha mHpChange;
		private bool mHealing;

		public EffectHp(int pId, float pInterval, GameCharacterController pCharacter) : base(pId, pInterval)
		{
			mCharacter = pCharacter;
			mHealing = true;
		}

		public EffectHp setInfo(GameCharacterController pKiller, BigNumberAlpha pHpChange, bool pHealing = false)
		{
			mKiller = pKiller;
			mHpChange = pHpChange;
			// setInfo defaults to damage, so callers must pass true to keep healing.
			mHealing = pHealing;
			return this;
		}

		override protected void onIntervalEffect()
		{
			if (mHealing)
			{
				float effectPercentage = getEffectValue();
				if (effectPercentage > 0)
				{
					mCharacter.getHealthController().addHpPercentage(BigNumberAlpha.Create(effectPercentage));
				}
			}
			else
			{
				mCharacter.lostHp(mKiller, mHpChange);
			}
		}
	}
}
