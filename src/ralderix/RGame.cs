/*
 * Builds one game core that holds an event dispatcher, a clock and the countdown manager reading
 * that clock, plus a hidden GameObject kept across scenes whose behaviour checks the countdowns
 * each frame and runs coroutines. The static event methods go through the current instance, so
 * newInstance must run first. When the host object is destroyed, its behaviour clears the
 * instance. EventDispatcher routes each event by its exact runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// The game core singleton: event bus, clocks and countdowns. It lives on a hidden object kept
    /// across scenes, which checks the countdowns each frame and runs coroutines for non-behaviour
    /// code. The instance is gone once that object is destroyed.
    /// </summary>
    public class RGame
    {
        private static RGame mInstance;

        private EventDispatcher mEventDispatcher;
        private TimeManager mTimeManager;
        private TimerTaskManager mTimerTaskManager;
        private RGameBehaviour mBehaviour;

        private RGame()
        {
            mEventDispatcher = new EventDispatcher();
            mTimeManager = new TimeManager();
            mTimerTaskManager = new TimerTaskManager(mTimeManager);
            GameObject host = new GameObject("RGame");
            UnityEngine.Object.DontDestroyOnLoad(host);
            mBehaviour = host.AddComponent<RGameBehaviour>();
            // Update and OnDestroy both read game, so it is set right after the component is
            // added.
            mBehaviour.game = this;
        }

        public static RGame newInstance()
        {
            // Destroy is deferred, so the old host's OnDestroy runs after mInstance already holds
            // the new game.
            if (mInstance != null && mInstance.mBehaviour != null)
                UnityEngine.Object.Destroy(mInstance.mBehaviour.gameObject);
            mInstance = new RGame();
            return mInstance;
        }

        public static RGame getInstance()
        {
            return mInstance;
        }

        internal static void onBehaviourDestroyed(RGame pGame)
        {
            // Only the current game is cleared, so the late OnDestroy of a replaced host leaves
            // the new instance in place.
            if (mInstance == pGame)
                mInstance = null;
        }

        public EventDispatcher getEventDispatcher()
        {
            return mEventDispatcher;
        }

        public TimeManager getTimeManager()
        {
            return mTimeManager;
        }

        public TimerTaskManager getTimerTaskManager()
        {
            return mTimerTaskManager;
        }

        public Coroutine startCoroutine(IEnumerator pRoutine)
        {
            return mBehaviour.StartCoroutine(pRoutine);
        }

        /// <summary>
        /// These statics dereference mInstance, which is null before newInstance or after the host
        /// is destroyed.
        /// </summary>
        public static void addListener<T>(Action<T> pListener) where T : GameEvent
        {
            mInstance.mEventDispatcher.addListener(pListener);
        }

        public static void removeListener<T>(Action<T> pListener) where T : GameEvent
        {
            mInstance.mEventDispatcher.removeListener(pListener);
        }

        public static void raiseEvent(GameEvent pEvent)
        {
            mInstance.mEventDispatcher.raiseEvent(pEvent);
        }
    }

    /// <summary>
    /// Calls the listeners registered for an event's exact type, in the order they were added.
    /// </summary>
    public class EventDispatcher
    {
        private class Listener
        {
            public Delegate target;
            public Action<GameEvent> call;
        }

        private Dictionary<Type, List<Listener>> mListeners = new Dictionary<Type, List<Listener>>();

        public void addListener<T>(Action<T> pListener) where T : GameEvent
        {
            List<Listener> list;
            if (!mListeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Listener>();
                mListeners[typeof(T)] = list;
            }
            // The cast wrapper lets one list hold listeners of any event type; target keeps the
            // caller's delegate so removal can match it. Adding the same delegate twice stores two
            // entries.
            list.Add(new Listener { target = pListener, call = e => pListener((T)e) });
        }

        public void removeListener<T>(Action<T> pListener) where T : GameEvent
        {
            List<Listener> list;
            if (!mListeners.TryGetValue(typeof(T), out list))
                return;
            // Delegate equality compares method and target, so only the first matching entry goes;
            // a fresh lambda never matches.
            int index = list.FindIndex(l => l.target.Equals(pListener));
            if (index >= 0)
                list.RemoveAt(index);
        }

        /// <summary>
        /// A listener removed by an earlier one during the same call is not called.
        /// </summary>
        public void raiseEvent(GameEvent pEvent)
        {
            List<Listener> list;
            // Only exact type matches are found: a listener for a base event type is not called
            // for a derived event.
            if (!mListeners.TryGetValue(pEvent.GetType(), out list))
                return;
            // Iterating a snapshot lets listeners add or remove during the call; ones added now
            // wait for the next event.
            foreach (Listener listener in list.ToArray())
            {
                if (list.Contains(listener))
                    listener.call(pEvent);
            }
        }
    }

    /// <summary>
    /// The hidden behaviour of RGame.
    /// </summary>
    internal class RGameBehaviour : MonoBehaviour
    {
        internal RGame game;

        private void Update()
        {
            // Every frame, each running countdown is compared with the same clock reading.
            game.getTimerTaskManager().update();
        }

        private void OnDestroy()
        {
            RGame.onBehaviourDestroyed(game);
        }
    }
}
