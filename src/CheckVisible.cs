/*
 * Turns listed components and renderers off when Unity reports that this object's renderer has
 * left all camera views, and back on when it returns. Because of ExecuteInEditMode, this also
 * happens in the editor. Only the invisible transition invokes onBeCameInVisible.
 */
using UnityEngine;
using UnityEngine.Events;
using ralderix;


namespace IdleDefense
{
    [ExecuteInEditMode]
    public class CheckVisible : MonoBehaviour
    {
        public UnityAction onBeCameInVisible;
        /// <summary>
        /// Both arrays must be assigned; they are read without null checks.
        /// </summary>
        public MonoBehaviour[] components;
        public Renderer[] renderers;

        #region Monobehaviour events.

        private void OnBecameInvisible()
        {
            for (int i = 0, icount = components.Length; i < icount; i++)
            {
                components[i].enabled = false;
            }

            for (int i = 0, icount = renderers.Length; i < icount; i++)
            {
                this.renderers[i].enabled = false;
            }

            // Runs after the components and renderers have been disabled.
            if (onBeCameInVisible != null)
            {
                onBeCameInVisible();
            }
        }

        private void OnBecameVisible()
        {
            for (int i = 0, icount = components.Length; i < icount; i++)
            {
                components[i].enabled = true;
            }

            for (int i = 0, icount = renderers.Length; i < icount; i++)
            {
                this.renderers[i].enabled = true;
            }
        }
        #endregion
    }
}
