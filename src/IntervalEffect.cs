/*
 * Timed effect that, while active, adds up elapsed time and fires onIntervalEffect at most once
 * per update, carrying over the remainder: with an interval of 1 and 2.5 seconds elapsed, it fires
 * once and keeps 1.5.
 */
namespace IdleDefense
{
	public abstract class IntervalEffect : DurationEffect
	{
		private float mInterval;
		private float mSecondsElapsed;

		public IntervalEffect(int pId, float pInterval) : base(pId)
		{
			mInterval = pInterval;
		}

		public override void onManagedUpdate(float pSecondsElapsed)
		{
			base.onManagedUpdate(pSecondsElapsed);
			if (isActive())
			{
				mSecondsElapsed += pSecondsElapsed;
				if (mSecondsElapsed >= mInterval)
				{
					mSecondsElapsed -= mInterval;
					onIntervalEffect();
				}
			}
		}

		protected abstract void onIntervalEffect();
	}
}
