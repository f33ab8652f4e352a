/*
 * Game event with no data; handlers read nothing from it and respond only to its arrival.
 */
namespace IdleDefense
{
	public class WBTicketQuantityChangedEvent : ralderix.GameEvent
	{
	}
}
