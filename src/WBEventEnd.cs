/*
 * Game event with no fields, so listeners learn only that it was raised.
 */
namespace IdleDefense
{
	public class WBEventEnd : ralderix.GameEvent
	{
	}
}
