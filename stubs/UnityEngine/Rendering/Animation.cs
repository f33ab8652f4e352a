// Stand-in for Animator, ParticleSystem and AudioSource: they keep their parameters and play state; nothing is animated or heard.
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
        readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
        string mState = "";

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public void SetBool(string pName, bool pValue) { mParameters[pName] = pValue; }
        public bool GetBool(string pName) { return mParameters.TryGetValue(pName, out object v) && v is bool b && b; }
        public void SetInteger(string pName, int pValue) { mParameters[pName] = pValue; }
        public int GetInteger(string pName) { return mParameters.TryGetValue(pName, out object v) && v is int i ? i : 0; }
        public void Play(string pStateName, int pLayer = -1, float pNormalizedTime = 0f) { mState = pStateName; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int pLayer) { return new AnimatorStateInfo { mName = mState }; }
        // Back to the default state with the parameters cleared.
        public void Rebind()
        {
            mParameters.Clear();
            mState = "";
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
