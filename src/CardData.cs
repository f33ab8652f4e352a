/*
 * A collectible card's saved progress, made of a count of copies collected and a rank. collectCard
 * adds copies and, while the count reaches the current rank's target, spends that target, raises
 * the rank and calls onRankUp, then refreshes attributes once. Targets grow 1.5 times per rank
 * from 5 and are capped at 40. Rank 0 means locked. A wave threshold of 0 unlocks the card at rank
 * 1 when it is set or loaded, and otherwise checkToUnlock unlocks it once the wave is reached.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class CardData : UpgradableData
	{
		private const int ID_CARD_COLLECTD = 2;
		private const int ID_CARD_RANK = 3;

		public delegate void OnEquippedDelegate();
		/// <summary>
		/// Invoked only when setEquipped actually changes the flag.
		/// </summary>
		public OnEquippedDelegate onEquipped;

		private int mNameKey;
		private int mCardType;
		private LongData mCurrentCollected;
		private IntegerData mCurrentRank;
		private int mWaveToUnlock;
		private bool mEquipped;
		private int mRarity;

		public CardData(int pId) : base(pId)
		{
			mCurrentCollected = addData(LongData.create(ID_CARD_COLLECTD));
			mCurrentRank = addData(IntegerData.create(ID_CARD_RANK, 0));
		}

		public int getCardType()
		{
			return mCardType;
		}

		public CardData setCardType(int pCardType)
		{
			mCardType = pCardType;
			return this;
		}

		public int getWaveToUnlock()
		{
			return mWaveToUnlock;
		}

		public CardData setWaveToUnlock(int pWave)
		{
			mWaveToUnlock = pWave;
			checkAutoUnlock();
			return this;
		}

		public long getCardCollected()
		{
			return mCurrentCollected.getValue();
		}

		public int getCurrentRank()
		{
			return mCurrentRank.getValue();
		}

		public string getName()
		{
			return Lang.get(mNameKey);
		}

		public int getRarity()
		{
			return mRarity;
		}

		public string getRarityName()
		{
			if (mRarity == 0)
				return "Normal";
			else if (mRarity == 1)
				return "Rare";
			else if (mRarity == 2)
				return "Epic";
			return string.Empty;
		}

		public void setRarity(int pRarity)
		{
			mRarity = pRarity;
		}

		public float getCollectedProgress()
		{
			var nextTarget = getNextTarget();
			if (nextTarget <= 0)
			{
				return 1f;
			}
			return (getCardCollected() * 1f) / getNextTarget();
		}

		public string getCardCollectStatus()
		{
			return Utils.formatString("{0}/{1}", getCardCollected(), getNextTarget());
		}

		public long getNextTarget()
		{
			return getNextTargetOfRank(getCurrentRank());
		}

		/// <summary>
		/// Rank 0 or below is treated as rank 1. The targets are 5, 7, 11, 16, 25 and 37 for ranks
		/// 1 to 6, each truncated, and 40 from rank 7 on. A result of zero or less also becomes 40.
		/// </summary>
		public int getNextTargetOfRank(int rank)
		{
			if (rank <= 0)
			{
				rank = 1;
			}
			int retVal = (int)(5f * MathUtils.pow(1.5f, (rank - 1)));
			if (retVal <= 0 || retVal > 40)
			{
				retVal = 40;
			}
			return retVal;
		}

		public CardData setEquipped(bool pEquipped)
		{
			if (isEquipped() != pEquipped)
			{
				mEquipped = pEquipped;
				if (onEquipped != null)
				{
					onEquipped();
				}
			}
			return this;
		}

		public bool isEquipped()
		{
			return mEquipped;
		}

		public override void load()
		{
			base.load();
			checkAutoUnlock();
		}

		public override void postLoad()
		{
			base.postLoad();
			// A saved count already at or above the target is settled by collecting zero copies,
			// which runs the rank-up loop.
			if (getCurrentRank() > 0 && getCardCollected() >= getNextTargetOfRank(getCurrentRank()))
			{
				collectCard(0);
			}
		}

		/// <summary>
		/// Leftover copies carry over to the next rank. Example: rank 1 with 3 copies, add 12 to
		/// get 15. Spending 5 gives rank 2 with 10, spending 7 gives rank 3 with 3, and since 3 is
		/// below 11 the loop stops.
		/// </summary>
		public virtual void collectCard(long pQuantity)
		{
			mCurrentCollected.addValue(pQuantity);
			var currentRank = getCurrentRank();
			if (currentRank <= 0)
			{
				currentRank = 0;
			}
			var hasUpdateAttribute = false;
			var nextTarget = getNextTargetOfRank(currentRank);
			while (getCardCollected() >= nextTarget)
			{
				mCurrentCollected.addValue(-nextTarget);
				currentRank++;
				nextTarget = getNextTargetOfRank(currentRank);
				// Records whether the rank actually changed, so refreshAttributes runs once after
				// the loop.
				hasUpdateAttribute = hasUpdateAttribute || currentRank != getCurrentRank();
				mCurrentRank.setValue(currentRank);
				onRankUp();
			}
			if (hasUpdateAttribute)
			{
				refreshAttributes();
			}
			mCurrentCollected.save();
			mCurrentRank.save();
		}

		protected virtual void onRankUp()
		{
		}

		public virtual bool isUnlocked()
		{
			return mCurrentRank.getValue() > 0;
		}

		protected void init(int pNameKey)
		{
			mNameKey = pNameKey;
		}

		/// <summary>
		/// Returns true whenever the wave reaches a positive threshold, even if the card is already
		/// unlocked. Only a rank of 0 or below is raised to 1 and saved.
		/// </summary>
		public bool checkToUnlock(long pCurrentWave)
		{
			if (pCurrentWave >= mWaveToUnlock && mWaveToUnlock > 0)
			{
				if (getCurrentRank() <= 0)
				{
					mCurrentRank.setValue(1);
					mCurrentRank.save();
				}
				return true;
			}
			return false;
		}

		public virtual void unlock()
		{
			if (!isUnlocked())
			{
				setCurrentRank(1);
			}
		}

		public void setCurrentRank(int value)
		{
			mCurrentRank.setValue(value);
		}

		/// <summary>
		/// A threshold of 0 unlocks the card at once, raising its rank to at least 1.
		/// </summary>
		private void checkAutoUnlock()
		{
			if (mWaveToUnlock == 0)
			{
				mCurrentRank.setValue(MathUtils.max(getCurrentRank(), 1));
			}
		}
	}
}
