/*
 * Game event with no payload; subscribers react to its type alone.
 */
namespace IdleDefense
{
	public class WBEventStart : ralderix.GameEvent
	{
	}
}
