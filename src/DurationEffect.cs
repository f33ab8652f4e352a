/*
 * Timed effect with an id and a power. onManagedUpdate counts the remaining time down and calls
 * onSkillFinished, which subclasses extend, once it reaches zero.
 */
namespace IdleDefense
{
	public class DurationEffect
	{
		private int mId;
		private float mSecondsRemain;
		private float mEffectPower;

		public DurationEffect(int pId)
		{
			mId = pId;
		}

		public bool isActive()
		{
			return mSecondsRemain != 0;
		}

		public int getId()
		{
			return mId;
		}

		public float getEffectValue()
		{
			return isActive() ? mEffectPower : 0;
		}

		public virtual void onManagedUpdate(float pSecondsElapsed)
		{
			if (mSecondsRemain > 0)
			{
				mSecondsRemain -= pSecondsElapsed;
				if (mSecondsRemain <= 0)
				{
					onSkillFinished();
				}
			}
		}

		public void reset()
		{
			mSecondsRemain = 0;
			mEffectPower = 0;
		}

		public DurationEffect startEffect(float pDuration, float pPower)
		{
			if (mSecondsRemain < 0)
			{
				mSecondsRemain = 0;
			}

			// A negative duration replaces the remaining time and stays active, because isActive
			// tests only for nonzero and onManagedUpdate counts down only positive values. A
			// positive duration adds up: 2 seconds left plus 3 gives 5.
			if (pDuration < 0)
			{
				mSecondsRemain = pDuration;
			}
			else
			{
				mSecondsRemain += pDuration;
			}

			mEffectPower = pPower;
			onSkillStart();
			return this;
		}

		protected virtual void onSkillStart()
		{
		}

		protected virtual void onSkillFinished()
		{
			mSecondsRemain = 0;
		}
	}
}
