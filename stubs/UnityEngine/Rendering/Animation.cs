// Stand-in for Animator, ParticleSystem and AudioSource: they keep their parameters and play state; nothing is animated or heard.
// An animator given its controller's states (Engine.SetAnimatorController) plays them in time and sends their clips' events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        internal string mName;
        public bool IsName(string pName) { return mName == pName; }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> sPlaying = new List<Animator>();
        readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        string mState = "";
        // The controller's states (the first is the default one) and the time into the current one.
        Engine.AnimatorState[] mStates = new Engine.AnimatorState[0];
        [NonSerialized] float mStateTime;

        public Animator() { lock (sPlaying) sPlaying.Add(this); }

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public void SetBool(string pName, bool pValue) { mParameters[pName] = pValue; }
        public bool GetBool(string pName) { return mParameters.TryGetValue(pName, out object v) && v is bool b && b; }
        public void SetInteger(string pName, int pValue) { mParameters[pName] = pValue; }
        public int GetInteger(string pName) { return mParameters.TryGetValue(pName, out object v) && v is int i ? i : 0; }
        public void Play(string pStateName, int pLayer = -1, float pNormalizedTime = 0f)
        {
            mState = pStateName;
            Engine.AnimatorState state = find(pStateName);
            mStateTime = state != null ? pNormalizedTime * state.length : 0f;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int pLayer) { return new AnimatorStateInfo { mName = mState }; }
        // Back to the default state with the parameters cleared.
        public void Rebind()
        {
            mParameters.Clear();
            mState = mStates.Length > 0 ? mStates[0].name : "";
            mStateTime = 0f;
        }

        internal void setController(Engine.AnimatorState[] pStates)
        {
            mStates = pStates;
            Rebind();
        }

        // As in Unity, an animator whose object becomes active starts again from its default state.
        internal override void activeChanged(bool pActive)
        {
            if (pActive) Rebind();
        }

        Engine.AnimatorState find(string pName)
        {
            return Array.Find(mStates, s => s.name == pName);
        }

        internal static void reset() { lock (sPlaying) sPlaying.Clear(); }

        // Every frame after Update: live animators advance, enter a state whose bool condition holds, send the events passed and
        // go on to the next state at the end of a clip.
        internal static void advanceAll()
        {
            Animator[] all;
            lock (sPlaying)
            {
                sPlaying.RemoveAll(a => a.mDestroyed);
                all = sPlaying.ToArray();
            }
            foreach (Animator a in all)
            {
                if (a.mStates.Length > 0 && !a.mDestroyed && a.gameObject.mScene != null && a.isActiveAndEnabled) a.advance((a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * a.speed);
            }
        }

        void advance(float pDelta)
        {
            Engine.AnimatorState entered = Array.Find(mStates, s => !string.IsNullOrEmpty(s.when) && GetBool(s.when) && s.name != mState);
            if (entered != null) Play(entered.name);
            Engine.AnimatorState state = find(mState);
            if (state == null) return;
            float from = mStateTime;
            mStateTime += pDelta;
            for (int i = 0; i < state.eventTimes.Length && isActiveAndEnabled && mState == state.name; i++)
            {
                if (state.eventTimes[i] > from && state.eventTimes[i] <= mStateTime) send(state.eventMethods[i]);
            }
            if (mState == state.name && mStateTime >= state.length && !string.IsNullOrEmpty(state.next)) Play(state.next);
        }

        // An animation event: the method of that name on every script of the animator's object.
        void send(string pMethod)
        {
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                if (c is MonoBehaviour b && !b.mDestroyed) Lifecycle.call(b, Lifecycle.findMethod(b.GetType(), pMethod));
            }
        }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        // A view onto the system's stored settings, like Unity's module structs.
        public struct MainModule
        {
            internal ParticleSystem mSystem;
            public float duration { get { return mSystem.mDuration; } set { mSystem.mDuration = value; } }
        }

        internal float mDuration = 5f;
        [NonSerialized] bool mPlaying;
        [NonSerialized] float mStartTime;

        public MainModule main { get { return new MainModule { mSystem = this }; } }
        // Seconds since Play (the system loops, as Unity's default).
        public float time
        {
            get { return mPlaying ? Time.time - mStartTime : 0f; }
            set { mStartTime = Time.time - value; }
        }
        public bool isPlaying { get { return mPlaying; } }

        // Like Unity's playOnAwake default: playing when its object becomes active, stopped when it goes inactive.
        internal override void activeChanged(bool pActive)
        {
            if (pActive) Play(false);
            else Stop(false);
        }

        ParticleSystem[] systems(bool pWithChildren) { return pWithChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool pWithChildren)
        {
            foreach (ParticleSystem p in systems(pWithChildren))
            {
                if (!p.mPlaying) p.mStartTime = Time.time;
                p.mPlaying = true;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool pWithChildren) { foreach (ParticleSystem p in systems(pWithChildren)) p.mPlaying = false; }
        // No particles are simulated, so there are none to remove.
        public void Clear(bool pWithChildren = true) { }
    }

    // A non-looping clip stops playing once clip.length seconds have passed (blank clips have length 0).
    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool mPlaying;
        [NonSerialized] float mStartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying
        {
            get { return mPlaying && (loop || (clip != null && Time.unscaledTime - mStartTime < clip.length)); }
        }

        internal override void activeChanged(bool pActive)
        {
            if (pActive && playOnAwake && enabled && clip != null) Play();
            else if (!pActive) Stop();
        }

        public void Play() { mPlaying = true; mStartTime = Time.unscaledTime; }
        public void Stop() { mPlaying = false; }
    }
}
