/*
 * Spell card with a mana cost and a damage multiplier that is applied to tap damage. It is built
 * through create, which runs the base card initialisation and then sets these fields and the
 * unlock wave.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class SpellData : CardData
    {
		private int mManaCost;
		private BigNumberAlpha mDamageMultiplier;

		public SpellData(int pId) : base(pId)
		{
		}

		/// <summary>
		/// A negative stored cost reads as 0, so -3 gives 0.
		/// </summary>
		public int getManaCost()
		{
			int cost = mManaCost;
			if (cost < 0){
				cost = 0;
			}
			return cost;

		}

		public BigNumberAlpha getDamage(BigNumberAlpha pTapDamage)
		{
			return mDamageMultiplier * pTapDamage;

		}

		protected SpellData init(int pNameKey, int pDamangeMultiplier, int pManaCost, int pWaveToUnlock)
		{
			init(pNameKey);
			mManaCost = pManaCost;
			mDamageMultiplier = BigNumberAlpha.Create(pDamangeMultiplier);
			setWaveToUnlock(pWaveToUnlock);
			return this;
		}

		public static SpellData create(int pId, int pNameKey, int pDamangeMultiplier, int pManaCost, int pWaveToUnlock)
		{
			return new SpellData(pId).init(pNameKey, pDamangeMultiplier, pManaCost, pWaveToUnlock);
		}

	}
}
