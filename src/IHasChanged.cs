using UnityEngine.EventSystems;

namespace IdleDefense
{
    /// <summary>
    /// A receiver told that the items in its slots have changed (Inventory).
    /// </summary>
    public interface IHasChanged : IEventSystemHandler
    {
        void HasChanged();
    }
}
