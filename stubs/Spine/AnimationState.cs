// Stand-in for the Spine runtime's AnimationState/TrackEntry: timed animations per track, queued entries, Start/Event/Complete/End callbacks.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool completed;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        /// <summary>For a queued entry: the previous entry's track time at which this one starts.</summary>
        public float Delay { get; set; }
        public float TrackTime { get; set; }

        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void onStart() { if (Start != null) Start(this); }
        internal void onEnd() { if (End != null) End(this); }
        internal void onComplete() { if (Complete != null) Complete(this); }
        internal void onEvent(Event pEvent) { if (Event != null) Event(this, pEvent); }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        static readonly Animation sEmptyAnimation = new Animation("<empty>", 0f);

        readonly SkeletonData mData;
        readonly List<TrackEntry> mTracks = new List<TrackEntry>();

        public AnimationState(SkeletonData pData) { mData = pData; }

        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        public TrackEntry GetCurrent(int pTrackIndex)
        {
            return pTrackIndex < mTracks.Count ? mTracks[pTrackIndex] : null;
        }

        /// <summary>Replaces what the track plays (the old entry and its queue end) and starts at once.</summary>
        public TrackEntry SetAnimation(int pTrackIndex, string pAnimationName, bool pLoop)
        {
            return setCurrent(pTrackIndex, mData.FindAnimation(pAnimationName), pLoop);
        }

        /// <summary>
        /// pMixDuration is ignored: the empty animation replaces the current entry and ends it at
        /// once, where Spine fades the track out over that many seconds.
        /// </summary>
        public TrackEntry SetEmptyAnimation(int pTrackIndex, float pMixDuration)
        {
            return setCurrent(pTrackIndex, sEmptyAnimation, false);
        }

        /// <summary>
        /// Queues after the track's last entry; pDelay &lt;= 0 counts from the end of that entry's animation (one loop when
        /// looping). On an empty track it starts at once.
        /// </summary>
        public TrackEntry AddAnimation(int pTrackIndex, string pAnimationName, bool pLoop, float pDelay)
        {
            TrackEntry last = GetCurrent(pTrackIndex);
            if (last == null) return setCurrent(pTrackIndex, mData.FindAnimation(pAnimationName), pLoop);
            while (last.next != null) last = last.next;
            TrackEntry entry = newEntry(pTrackIndex, mData.FindAnimation(pAnimationName), pLoop);
            entry.Delay = pDelay <= 0f ? pDelay + last.Animation.Duration : pDelay;
            last.next = entry;
            return entry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                TrackEntry entry = mTracks[i];
                mTracks[i] = null;
                if (entry != null) end(entry);
            }
        }

        /// <summary>Moves every track on by pDelta seconds (times the state's and the entry's time scale).</summary>
        public void Update(float pDelta)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                TrackEntry entry = mTracks[i];
                if (entry == null) continue;
                float delta = pDelta * TimeScale * entry.TimeScale;
                if (delta <= 0f) continue;
                // Event and Complete callbacks fire here, during Update, whereas Spine raises them
                // when the state is applied to a skeleton; this stub has no Apply.
                advance(entry, entry.TrackTime, entry.TrackTime + delta);
                entry = mTracks[i];
                // There is no mixing, so the old entry ends the instant the queued one starts;
                // Spine raises Interrupt for the old entry instead, and raises End only once any
                // mix time has run out.
                if (entry != null && entry.next != null && entry.TrackTime >= entry.next.Delay)
                {
                    TrackEntry next = entry.next;
                    float carry = entry.TrackTime - next.Delay;
                    entry.next = null;
                    mTracks[i] = next;
                    end(entry);
                    start(next);
                    if (carry > 0f && mTracks[i] == next) advance(next, 0f, carry);
                }
            }
        }

        TrackEntry newEntry(int pTrackIndex, Animation pAnimation, bool pLoop)
        {
            return new TrackEntry { TrackIndex = pTrackIndex, Animation = pAnimation, Loop = pLoop };
        }

        TrackEntry setCurrent(int pTrackIndex, Animation pAnimation, bool pLoop)
        {
            while (mTracks.Count <= pTrackIndex) mTracks.Add(null);
            TrackEntry old = mTracks[pTrackIndex];
            TrackEntry entry = newEntry(pTrackIndex, pAnimation, pLoop);
            mTracks[pTrackIndex] = entry;
            if (old != null)
            {
                old.next = null;
                end(old);
            }
            start(entry);
            return entry;
        }

        // Fires the events and completions that fall in (pFrom, pTo]; stops once a callback has replaced the entry.
        void advance(TrackEntry pEntry, float pFrom, float pTo)
        {
            pEntry.TrackTime = pTo;
            float duration = pEntry.Animation.Duration;
            if (duration <= 0f)
            {
                if (!pEntry.completed) complete(pEntry);
                return;
            }
            int firstLoop = pEntry.Loop ? (int)(pFrom / duration) : 0;
            int lastLoop = pEntry.Loop ? (int)(pTo / duration) : 0;
            for (int loop = firstLoop; loop <= lastLoop; loop++)
            {
                float offset = loop * duration;
                foreach (Event e in pEntry.Animation.events)
                {
                    float at = offset + e.time;
                    if (at <= pFrom || at > pTo) continue;
                    pEntry.onEvent(e);
                    if (Event != null) Event(pEntry, e);
                    if (!isCurrent(pEntry)) return;
                }
                float loopEnd = offset + duration;
                if (loopEnd > pFrom && loopEnd <= pTo && (pEntry.Loop || !pEntry.completed))
                {
                    complete(pEntry);
                    if (!isCurrent(pEntry)) return;
                }
            }
        }

        bool isCurrent(TrackEntry pEntry) { return GetCurrent(pEntry.TrackIndex) == pEntry; }

        void start(TrackEntry pEntry)
        {
            pEntry.onStart();
            if (Start != null) Start(pEntry);
        }

        void complete(TrackEntry pEntry)
        {
            pEntry.completed = true;
            pEntry.onComplete();
            if (Complete != null) Complete(pEntry);
        }

        void end(TrackEntry pEntry)
        {
            pEntry.onEnd();
            if (End != null) End(pEntry);
        }
    }
}
