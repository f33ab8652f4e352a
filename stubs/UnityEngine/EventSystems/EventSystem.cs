// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, and SimulateTap, the host's way to touch an object.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> sSystems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                sSystems.RemoveAll(s => s == null);
                return sSystems.Count > 0 ? sSystems[0] : null;
            }
        }

        protected virtual void OnEnable() { sSystems.Add(this); }
        protected virtual void OnDisable() { sSystems.Remove(this); }

        /// <summary>
        /// A touch on pTarget: pointer down, up and click go to every active pointer handler on the object, as Unity's
        /// event system sends them, and Input reports the touch. Returns null when delivered, else why nothing happened ("inactive", "no handler",
        /// "not interactable").
        /// </summary>
        public static string SimulateTap(GameObject pTarget)
        {
            if (!pTarget.activeInHierarchy) return "inactive";
            // The finger touches the screen there whatever it hits: scripts reading Input see the touch in the next frame.
            // A world object is touched where the main camera shows it; a UI object's position is taken as the screen point.
            Vector3 at = pTarget.transform.position;
            if (pTarget.GetComponentInParent<Canvas>() == null && Camera.main != null) at = Camera.main.WorldToScreenPoint(at);
            Input.queueTap(at);
            var handlers = new List<Component>();
            foreach (Component c in pTarget.GetComponents<Component>())
            {
                if (c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler) handlers.Add(c);
            }
            if (handlers.Count == 0) return "no handler";
            if (handlers.TrueForAll(c => !receives(c) || (c is Selectable s && !s.IsInteractable()))) return "not interactable";

            Vector2 pos = pTarget.transform.position;
            var data = new PointerEventData(current)
            {
                pointerId = -1,
                position = pos,
                pressPosition = pos,
                button = PointerEventData.InputButton.Left,
                clickCount = 1,
                pointerPress = pTarget
            };
            foreach (Component c in handlers)
            {
                if (c is IPointerDownHandler h && receives(c)) execute(() => h.OnPointerDown(data), c);
            }
            foreach (Component c in handlers)
            {
                if (c is IPointerUpHandler h && receives(c)) execute(() => h.OnPointerUp(data), c);
            }
            foreach (Component c in handlers)
            {
                if (c is IPointerClickHandler h && receives(c)) execute(() => h.OnPointerClick(data), c);
            }
            return null;
        }

        // As Unity's ExecuteEvents: an exception in a handler is logged and the event goes on.
        static void execute(System.Action pHandler, Component pTarget)
        {
            try
            {
                pHandler();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e, pTarget);
            }
        }

        // Unity sends events only to live components, and to behaviours only while active and enabled.
        static bool receives(Component pComponent)
        {
            if (pComponent == null) return false;
            return !(pComponent is Behaviour b) || b.isActiveAndEnabled;
        }
    }
}
