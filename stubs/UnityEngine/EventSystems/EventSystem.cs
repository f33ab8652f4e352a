// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system, which sends pointer events for the touches Input
// reports, and SimulatePress/Release/Tap, the host's way to touch an object.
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
        /// A finger lands on pTarget in the next frame: Input reports the touch where the camera shows the object, and in the same
        /// frame the event system sends pointer down to every active pointer handler on it. Returns null when queued, else why it
        /// reaches no handler: "inactive" or "off screen" (a world object the camera does not show; nothing happens), "no handler"
        /// or "not interactable" (the finger touches the screen).
        /// </summary>
        public static string SimulatePress(GameObject pTarget)
        {
            if (!pTarget.activeInHierarchy) return "inactive";
            if (pTarget.GetComponentInParent<Canvas>() == null && Camera.main != null)
            {
                Vector2 point = screenPoint(pTarget);
                if (point.x < 0 || point.x > Screen.width || point.y < 0 || point.y > Screen.height) return "off screen";
            }
            Input.queuePress(pTarget, Vector2.zero);
            var handlers = handlersOn(pTarget);
            if (handlers.Count == 0) return "no handler";
            if (handlers.TrueForAll(c => !receives(c) || (c is Selectable s && !s.IsInteractable()))) return "not interactable";
            return null;
        }

        /// <summary>Whether SimulatePress's answer pWhy means the finger touched nothing (no frame of the touch is queued).</summary>
        public static bool TouchesNothing(string pWhy) { return pWhy == "inactive" || pWhy == "off screen"; }

        /// <summary>The finger lifts in the frame after the ones queued: pointer up and click go to the pressed object.</summary>
        public static void SimulateRelease() { Input.queueRelease(); }

        /// <summary>A tap: the finger lands (as SimulatePress, whose answer this returns) and lifts in the frame after.</summary>
        public static string SimulateTap(GameObject pTarget)
        {
            string why = SimulatePress(pTarget);
            if (!TouchesNothing(why)) SimulateRelease();
            return why;
        }

        // Where the camera shows pTarget on the screen: through its canvas's camera for a UI object (an overlay canvas's
        // positions are screen points already), through the main camera for an object in the world.
        internal static Vector2 screenPoint(GameObject pTarget)
        {
            Vector3 position = pTarget.transform.position;
            Canvas canvas = pTarget.GetComponentInParent<Canvas>();
            Camera camera = canvas != null ? canvas.worldCamera : Camera.main;
            return camera != null ? (Vector2)camera.WorldToScreenPoint(position) : (Vector2)position;
        }

        static List<Component> handlersOn(GameObject pTarget)
        {
            var handlers = new List<Component>();
            foreach (Component c in pTarget.GetComponents<Component>())
            {
                if (c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler) handlers.Add(c);
            }
            return handlers;
        }

        // As the input module in Unity's event system: the frame the finger lands brings pointer down to the object under
        // it, the frame it lifts pointer up and click.
        protected virtual void Update()
        {
            GameObject target = Input.pressTarget;
            if (this != current || target == null) return;
            var data = new PointerEventData(this)
            {
                pointerId = -1,
                position = Input.mousePosition,
                pressPosition = Input.mousePosition,
                button = PointerEventData.InputButton.Left,
                clickCount = 1,
                pointerPress = target
            };
            var handlers = handlersOn(target);
            if (Input.GetMouseButtonDown(0))
            {
                foreach (Component c in handlers)
                {
                    if (c is IPointerDownHandler h && receives(c)) execute(() => h.OnPointerDown(data), c);
                }
            }
            if (!Input.GetMouseButtonUp(0)) return;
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
