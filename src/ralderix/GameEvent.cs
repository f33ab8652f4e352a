namespace ralderix
{
    /// <summary>
    /// Base of the events sent through RGame: listeners are called by the event's exact type.
    /// </summary>
    public class GameEvent
    {
    }
}
