// Stand-in for the Spine Unity components (Spine.Unity): data asset, SkeletonRenderer/SkeletonAnimation (world), SkeletonGraphic (UI), advanced each frame.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        Skeleton Skeleton { get; }
    }

    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute
    {
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        [NonSerialized] SkeletonData mSkeletonData;

        /// <summary>The asset's skeleton data, made once (a placeholder: see SkeletonData).</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            // The quiet argument is ignored and no skeleton file is read, so every asset gets
            // placeholder data; Spine's version loads the asset's exported skeleton and returns
            // null when it cannot.
            if (mSkeletonData == null) mSkeletonData = new SkeletonData();
            return mSkeletonData;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SpineSkin] public string initialSkinName = "";
        [NonSerialized] public bool valid;
        [NonSerialized] public Skeleton skeleton;

        /// <summary>Built on first use, like Spine's; null while there is no data asset.</summary>
        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        protected virtual void Awake() { Initialize(false); }

        /// <summary>(Re)builds the skeleton from the data asset with initialSkinName; does nothing when already valid unless overwrite.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            valid = false;
            skeleton = null;
            if (skeletonDataAsset == null) return;
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
            if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
            valid = true;
        }
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        public float timeScale = 1f;
        [NonSerialized] AnimationState mState;

        public event UpdateBonesDelegate UpdateLocal;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return mState;
            }
        }

        /// <summary>Name of the animation on track 0, or null.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState == null ? null : mState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            mState = valid ? new AnimationState(skeleton.Data) : null;
        }

        // Game time, scaled by timeScale; UpdateLocal comes after the animations are applied.
        void Update()
        {
            if (!valid) return;
            // Only the clock runs here. Spine's SkeletonAnimation also applies the state to the
            // skeleton before UpdateLocal, so its bones move; here no pose is applied.
            mState.Update(Time.deltaTime * timeScale);
            if (UpdateLocal != null) UpdateLocal(this);
        }
    }

    public class SkeletonGraphic : MaskableGraphic, ISkeletonAnimation, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SpineSkin] public string initialSkinName = "";
        public float timeScale = 1f;
        public bool unscaledTime;
        [NonSerialized] Skeleton mSkeleton;
        [NonSerialized] AnimationState mState;

        public event UpdateBonesDelegate UpdateLocal;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return mSkeleton;
            }
        }

        public SkeletonData SkeletonData { get { return mSkeleton == null ? null : mSkeleton.Data; } }

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return mState;
            }
        }

        public bool IsValid { get { return mSkeleton != null; } }

        void Awake() { Initialize(false); }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            mSkeleton = null;
            mState = null;
            if (skeletonDataAsset == null) return;
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            mSkeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(initialSkinName)) mSkeleton.SetSkin(initialSkinName);
            mState = new AnimationState(data);
        }

        void Update()
        {
            if (!IsValid) return;
            // As in SkeletonAnimation, only the clock runs and no pose is applied. This graphic
            // also never builds a mesh, unlike Spine's SkeletonGraphic.
            mState.Update((unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
            if (UpdateLocal != null) UpdateLocal(this);
        }
    }
}
