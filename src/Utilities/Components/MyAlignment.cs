/*
 * Empty virtual hooks for setup, instant alignment and tweened alignment with an optional finish
 * callback, for subclasses to override.
 */
using System;
using UnityEngine;

namespace Utilities.Components
{
    public class MyAlignment : MonoBehaviour
    {
        public virtual void Initialize()
        {
        }

        public virtual void Align()
        {
        }

        public virtual void AlignByTweener(Action onFinish = null)
        {
        }
    }
}
