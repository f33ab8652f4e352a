/*
 * Switches a set of behaviours and renderers off when Unity reports this object's renderer as seen
 * by no camera, and back on when a camera sees it again.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Utilities.Components
{
    public class CheckVisibility : MonoBehaviour
    {
        public MonoBehaviour[] components;
        public Renderer[] renderers;
        public UnityAction onBeCameInvisible;

        private void OnBecameInvisible()
        {
            for (var i = 0; i < components.Length; i++)
            {
                components[i].enabled = false;
            }

            for (var i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = false;
            }

            // The callback runs only on the invisible transition, after both lists are disabled;
            // becoming visible raises nothing.
            onBeCameInvisible?.Invoke();
        }

        private void OnBecameVisible()
        {
            for (var i = 0; i < components.Length; i++)
            {
                components[i].enabled = true;
            }

            for (var i = 0; i < renderers.Length; i++)
            {
                renderers[i].enabled = true;
            }
        }
    }
}
