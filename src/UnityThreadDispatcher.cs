using System;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Lets background threads (task continuations) hand work to the main thread: Enqueue may be
    /// called from any thread, and the queued actions run in order during the next Update.
    /// </summary>
    public class UnityThreadDispatcher : MonoBehaviour
    {
        private static UnityThreadDispatcher sInstance;
        private readonly Queue<Action> mQueue = new Queue<Action>();

        /// <summary>
        /// Created on first use; Init must then run on the main thread to keep it across scenes.
        /// </summary>
        public static UnityThreadDispatcher Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new GameObject("UnityThreadDispatcher").AddComponent<UnityThreadDispatcher>();
                }
                return sInstance;
            }
        }

        public void Init()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void Enqueue(Action pAction)
        {
            lock (mQueue)
            {
                mQueue.Enqueue(pAction);
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (mQueue)
                {
                    if (mQueue.Count == 0)
                    {
                        return;
                    }
                    action = mQueue.Dequeue();
                }
                action();
            }
        }
    }
}
