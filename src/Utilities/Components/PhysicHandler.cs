/*
 * Keeps one persistent handler that steps every registered ThrowingPhysicObject on each fixed
 * physics tick. Objects enter through Run, which ThrowingPhysicObject.Start calls, and which
 * replaces any entry for the same transform. The loop drops entries once they report stopped or
 * throw. The handler's GameObject is deactivated while the list is empty, which halts FixedUpdate
 * until Run switches it back on.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities.Common;
using Utilities.Inspector;

namespace Utilities.Components
{
    public class PhysicHandler : MonoBehaviour
    {
        protected static PhysicHandler mInstance;

        /// <summary>
        /// Lazily creates a GameObject carrying the handler on first access, marked to survive
        /// scene loads.
        /// </summary>
        public static PhysicHandler instance
        {
            get
            {
                if (mInstance == null)
                {
                    var go = new GameObject("PhysicHandler");
                    mInstance = go.AddComponent<PhysicHandler>();
                    DontDestroyOnLoad(go);
                }

                return mInstance;
            }
        }

        [SerializeField] [ReadOnly] List<ThrowingPhysicObject> momentumObjects = new List<ThrowingPhysicObject>();

        /// <summary>
        /// A handler placed in a scene claims the singleton if none exists, detaching to the root
        /// first because DontDestroyOnLoad only applies to root objects; any later duplicate
        /// destroys itself.
        /// </summary>
        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                transform.SetParent(null);
                DontDestroyOnLoad(gameObject);
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        protected virtual void FixedUpdate()
        {
            // Steps at game speed 1; a subclass can override UpdatePhysic to pass another factor.
            UpdatePhysic(1);
        }

        protected virtual void UpdatePhysic(float pSpeed)
        {
            // Iterates backwards so RemoveAt(i) does not shift entries not yet visited.
            for (var i = momentumObjects.Count - 1; i >= 0; i--)
            {
                try
                {
                    if (!momentumObjects[i].stopped)
                    {
                        momentumObjects[i].UpdatePhysic(pSpeed);
                    }
                    else
                    {
                        momentumObjects.RemoveAt(i);
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                    // The failing entry is removed so it cannot throw again every tick; the bounds
                    // check guards against the list having shrunk during the call.
                    if (i < momentumObjects.Count)
                        momentumObjects.RemoveAt(i);
                }
            }

            gameObject.SetActive(momentumObjects.Count > 0);
        }

        internal void Run(ThrowingPhysicObject pMomentumObject)
        {
            // The break right after Remove ends the enumeration before the changed list is read
            // again, so at most one existing entry for the same transform is replaced by the new
            // one.
            foreach (var obj in momentumObjects)
            {
                if (obj.objTransform == pMomentumObject.objTransform)
                {
                    momentumObjects.Remove(obj);
                    break;
                }
            }
            
            momentumObjects.Add(pMomentumObject);
            // Reactivates the handler if it was switched off while idle.
            gameObject.SetActive(momentumObjects.Count > 0);
        }
    }
}
