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

        static readonly List<System.Action> sPendingTaps = new List<System.Action>();

        /// <summary>
        /// A touch on pTarget in the next frame: Input reports it to the scripts' Update, then pointer down, up and click go to every
        /// active pointer handler on the object, as Unity's event system sends them once the finger is lifted. Returns null when it
        /// will be delivered, else why nothing happens ("inactive", "no handler", "not interactable").
        /// </summary>
        public static string SimulateTap(GameObject pTarget)
        {
            if (!pTarget.activeInHierarchy) return "inactive";
            // The finger touches the screen there whatever it hits: the point the camera of the object's canvas shows it at (an
            // overlay canvas's positions are screen points already), or for a world object where the main camera shows it.
            Canvas canvas = pTarget.GetComponentInParent<Canvas>();
            Camera camera = canvas != null ? canvas.worldCamera : Camera.main;
            Vector3 world = pTarget.transform.position;
            Input.queueTap(camera != null ? (Vector2)camera.WorldToScreenPoint(world) : (Vector2)world);
            var handlers = new List<Component>();
            foreach (Component c in pTarget.GetComponents<Component>())
            {
                if (c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler) handlers.Add(c);
            }
            if (handlers.Count == 0) return "no handler";
            if (handlers.TrueForAll(c => !receives(c) || (c is Selectable s && !s.IsInteractable()))) return "not interactable";

            sPendingTaps.Add(() => deliver(pTarget, handlers));
            return null;
        }

        internal static void reset() { sPendingTaps.Clear(); }

        // Called by Engine.Step after the scripts' Update: the pointer events of the touch queued before the frame.
        internal static void deliverPendingTaps()
        {
            var taps = sPendingTaps.ToArray();
            sPendingTaps.Clear();
            foreach (System.Action tap in taps) tap();
        }

        static void deliver(GameObject pTarget, List<Component> handlers)
        {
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
