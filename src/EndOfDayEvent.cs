/*
 * Game event carrying the total day count and whether the day was skipped.
 */
namespace IdleDefense
{
	public class EndOfDayEvent : ralderix.GameEvent
	{
		public int totalDay;
		public bool skipDay;
	}
}
