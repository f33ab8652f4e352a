// Stand-in for the Spine runtime's skeleton model (SkeletonData, Skeleton, Skin, Bone, Animation, Event): a placeholder accepting any skin or bone name.
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        readonly List<T> mItems = new List<T>();

        public int Count { get { return mItems.Count; } }
        internal void Add(T pItem) { mItems.Add(pItem); }
        public IEnumerator<T> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Skin
    {
        public readonly string name;

        public Skin(string pName) { name = pName; }
    }

    public class EventData
    {
        public readonly string name;

        public EventData(string pName) { name = pName; }
    }

    public class Event
    {
        public readonly EventData data;
        public readonly float time;

        public Event(float pTime, EventData pData)
        {
            time = pTime;
            data = pData;
        }

        public EventData Data { get { return data; } }
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();

        public Animation(string pName, float pDuration)
        {
            Name = pName;
            Duration = pDuration;
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }
    }

    public class Bone
    {
        public Bone(string pName) { Name = pName; }

        public string Name { get; private set; }
        public float X { get; set; }
        public float Y { get; set; }
        // Placeholder bones hang straight off an untransformed root, so world equals local.
        public float WorldX { get { return X; } }
        public float WorldY { get { return Y; } }
    }

    /// <summary>
    /// Placeholder skeleton data: it holds the "default" skin and the skins PlaceholderSkins names, plus every skin asked for
    /// by name, and makes each animation asked for on first use. Animations last 1 s and carry the events PlaceholderEvents
    /// names, spread evenly through them.
    /// </summary>
    public class SkeletonData
    {
        public const float PlaceholderDuration = 1f;
        /// <summary>The events each placeholder animation carries, by animation name ("*": any other), as the host sets
        /// them in place of the missing skeleton files.</summary>
        public static readonly Dictionary<string, string[]> PlaceholderEvents = new Dictionary<string, string[]>();
        /// <summary>The skins every placeholder skeleton data holds from the start, as the host sets them in place of the missing
        /// skeleton files.</summary>
        public static readonly List<string> PlaceholderSkins = new List<string>();

        readonly ExposedList<Skin> mSkins = new ExposedList<Skin>();
        readonly Dictionary<string, Animation> mAnimations = new Dictionary<string, Animation>();

        public SkeletonData()
        {
            DefaultSkin = FindSkin("default");
            foreach (string skin in PlaceholderSkins) FindSkin(skin);
        }

        public ExposedList<Skin> Skins { get { return mSkins; } }
        public Skin DefaultSkin { get; private set; }

        public Skin FindSkin(string pSkinName)
        {
            foreach (Skin skin in mSkins)
            {
                if (skin.name == pSkinName) return skin;
            }
            var added = new Skin(pSkinName);
            mSkins.Add(added);
            return added;
        }

        public Animation FindAnimation(string pAnimationName)
        {
            Animation animation;
            if (mAnimations.TryGetValue(pAnimationName, out animation)) return animation;
            animation = new Animation(pAnimationName, PlaceholderDuration);
            string[] names;
            if (!PlaceholderEvents.TryGetValue(pAnimationName, out names) && !PlaceholderEvents.TryGetValue("*", out names)) names = new string[0];
            for (int i = 0; i < names.Length; i++)
            {
                animation.events.Add(new Event(PlaceholderDuration * (i + 1) / (names.Length + 1), new EventData(names[i])));
            }
            mAnimations.Add(pAnimationName, animation);
            return animation;
        }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Bone> mBones = new Dictionary<string, Bone>();

        public Skeleton(SkeletonData pData) { Data = pData; }

        public SkeletonData Data { get; private set; }
        public Skin Skin { get; set; }

        public void SetSkin(string pSkinName) { Skin = Data.FindSkin(pSkinName); }

        /// <summary>True for any name: the placeholder data takes the skin on.</summary>
        public bool ContainSkin(string pSkinName) { return Data.FindSkin(pSkinName) != null; }

        public Bone FindBone(string pBoneName)
        {
            Bone bone;
            if (!mBones.TryGetValue(pBoneName, out bone))
            {
                bone = new Bone(pBoneName);
                mBones.Add(pBoneName, bone);
            }
            return bone;
        }
    }
}
