using Spine;
using Spine.Unity;

namespace IdleDefense
{
    /// <summary>
    /// Plays one animation on track 0. The callbacks belong to that track entry only, so a later
    /// Play does not call them. Play replaces what the track shows; PlayFromStart first clears the
    /// track, so the animation starts from its first frame.
    /// </summary>
    public static class SpineExtension
    {
        public static TrackEntry Play(this SkeletonAnimation pSkeleton, string pName, bool pLoop = true, AnimationState.TrackEntryDelegate pOnComplete = null, AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            return play(pSkeleton.AnimationState, pName, pLoop, pOnComplete, pOnEvent);
        }

        public static TrackEntry Play(this SkeletonGraphic pSkeleton, string pName, bool pLoop = true, AnimationState.TrackEntryDelegate pOnComplete = null, AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            return play(pSkeleton.AnimationState, pName, pLoop, pOnComplete, pOnEvent);
        }

        public static TrackEntry PlayFromStart(this SkeletonAnimation pSkeleton, string pName, bool pLoop = true, AnimationState.TrackEntryDelegate pOnComplete = null, AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            pSkeleton.AnimationState.ClearTracks();
            return play(pSkeleton.AnimationState, pName, pLoop, pOnComplete, pOnEvent);
        }

        public static TrackEntry PlayFromStart(this SkeletonGraphic pSkeleton, string pName, bool pLoop = true, AnimationState.TrackEntryDelegate pOnComplete = null, AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            pSkeleton.AnimationState.ClearTracks();
            return play(pSkeleton.AnimationState, pName, pLoop, pOnComplete, pOnEvent);
        }

        private static TrackEntry play(AnimationState pState, string pName, bool pLoop, AnimationState.TrackEntryDelegate pOnComplete, AnimationState.TrackEntryEventDelegate pOnEvent)
        {
            TrackEntry entry = pState.SetAnimation(0, pName, pLoop);
            entry.Complete += pOnComplete;
            entry.Event += pOnEvent;
            return entry;
        }
    }
}
