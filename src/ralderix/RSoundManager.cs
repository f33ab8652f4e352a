/*
 * Keeps the game's audio channels in two lists, sound and music, so the player's two switches can
 * mute them separately. Each AudioController is built by one of its static factories, which makes
 * a child object holding the requested number of AudioSources, wraps each one in a MyAudioSource,
 * and registers the channel with the manager. Mute and volume are kept in two layers: a source's
 * own setting and its channel's. MyAudioSource combines the two each time either one changes.
 * Playback goes through the channel, which picks an idle source or, when every source is busy,
 * takes the next one in turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Base of the game's sound manager. It owns the audio channels (AudioControllers) made for
    /// it and applies the player's sound and music switches to them.
    /// </summary>
    public class RSoundManager : MonoBehaviour
    {
        private readonly List<AudioController> mSoundControllers = new List<AudioController>();
        private readonly List<AudioController> mMusicControllers = new List<AudioController>();
        /// <summary>
        /// Both switches start on, so a channel registered before any setter call starts unmuted.
        /// </summary>
        private bool mSoundEnable = true;
        private bool mMusicEnable = true;

        internal void addController(AudioController pController, bool pMusic)
        {
            (pMusic ? mMusicControllers : mSoundControllers).Add(pController);
            // A channel registered after a switch was turned off starts muted, so it does not
            // matter whether controllers are created before or after the saved switches are
            // applied.
            pController.setChannelMute(pMusic ? !mMusicEnable : !mSoundEnable);
        }

        public RSoundManager setSoundEnable(bool pEnable)
        {
            mSoundEnable = pEnable;
            // Only the channel-level mute changes here; each source's own mute() flag is kept and
            // is still combined with it in MyAudioSource.
            for (int i = 0; i < mSoundControllers.Count; i++)
            {
                mSoundControllers[i].setChannelMute(!pEnable);
            }
            return this;
        }

        public RSoundManager setMusicEnable(bool pEnable)
        {
            mMusicEnable = pEnable;
            for (int i = 0; i < mMusicControllers.Count; i++)
            {
                mMusicControllers[i].setChannelMute(!pEnable);
            }
            return this;
        }

        public bool isMusicEnable()
        {
            return mMusicEnable;
        }

        /// <summary>
        /// Plays the clip on a free source of the channel (or its longest-playing one).
        /// </summary>
        protected void playAudio(AudioController pController, AudioClip pClip, bool pLoop)
        {
            pController.getFreeSource().playAudio(pClip, pLoop);
        }
    }

    /// <summary>
    /// One audio channel: a child object of the manager carrying a fixed number of sources.
    /// </summary>
    public class AudioController
    {
        private readonly List<MyAudioSource> mSources = new List<MyAudioSource>();
        /// <summary>
        /// Cursor used only when every source is busy; it moves one step per such call, whatever
        /// source was last found idle.
        /// </summary>
        private int mNextSource;

        private AudioController(string pName, GameObject pRoot, int pSourceCount)
        {
            // Parented without keeping world position; all of the channel's sources are components
            // on this one holder object.
            var holder = new GameObject(pName);
            holder.transform.SetParent(pRoot.transform, false);
            for (int i = 0; i < pSourceCount; i++)
            {
                mSources.Add(new MyAudioSource(holder.AddComponent<AudioSource>()));
            }
        }

        public static AudioController createSoundController(RSoundManager pManager, string pName, GameObject pRoot, int pSourceCount)
        {
            var controller = new AudioController(pName, pRoot, pSourceCount);
            pManager.addController(controller, false);
            return controller;
        }

        public static AudioController createMusicController(RSoundManager pManager, string pName, GameObject pRoot, int pSourceCount)
        {
            var controller = new AudioController(pName, pRoot, pSourceCount);
            pManager.addController(controller, true);
            return controller;
        }

        public MyAudioSource getSourceByIndex(int pIndex)
        {
            return mSources[pIndex];
        }

        public void enable(bool pEnable)
        {
            for (int i = 0; i < mSources.Count; i++)
            {
                mSources[i].setEnable(pEnable);
            }
        }

        /// <summary>
        /// Channel volume; it multiplies each source's own volume.
        /// </summary>
        public void setVolume(float pVolume)
        {
            for (int i = 0; i < mSources.Count; i++)
            {
                mSources[i].setChannelVolume(pVolume);
            }
        }

        internal void setChannelMute(bool pMute)
        {
            for (int i = 0; i < mSources.Count; i++)
            {
                mSources[i].setChannelMute(pMute);
            }
        }

        internal MyAudioSource getFreeSource()
        {
            for (int i = 0; i < mSources.Count; i++)
            {
                if (!mSources[i].isPlaying())
                {
                    return mSources[i];
                }
            }
            // With three busy sources, successive calls return index 0, 1, 2, 0 and so on. The
            // chosen source gets a new clip and Play, which cuts off whatever it was playing.
            MyAudioSource source = mSources[mNextSource];
            mNextSource = (mNextSource + 1) % mSources.Count;
            return source;
        }
    }

    /// <summary>
    /// One AudioSource with its own volume and mute on top of the channel's.
    /// </summary>
    public class MyAudioSource
    {
        private readonly AudioSource mSource;
        private float mVolume = 1f;
        private float mChannelVolume = 1f;
        private bool mMute;
        private bool mChannelMute;

        internal MyAudioSource(AudioSource pSource)
        {
            mSource = pSource;
            // Stops a newly added source from playing on its own; it stays silent until playAudio
            // is called.
            mSource.playOnAwake = false;
        }

        /// <summary>
        /// A disabled source does not play.
        /// </summary>
        public void playAudio(AudioClip pClip, bool pLoop)
        {
            mSource.clip = pClip;
            mSource.loop = pLoop;
            playAudio();
        }

        /// <summary>
        /// Plays the clip set by the last call with a clip.
        /// </summary>
        public void playAudio()
        {
            // The overload with a clip has already stored the clip and loop setting, so a disabled
            // source keeps them but stays silent.
            if (mSource.enabled)
            {
                mSource.Play();
            }
        }

        public bool isPlaying()
        {
            return mSource.isPlaying;
        }

        /// <summary>
        /// Disabling stops the sound.
        /// </summary>
        public void setEnable(bool pEnable)
        {
            mSource.enabled = pEnable;
            if (!pEnable)
            {
                mSource.Stop();
            }
        }

        public void mute(bool pMute)
        {
            mMute = pMute;
            // Effective mute is the OR of both flags. A source muted with mute(true) stays silent
            // when its channel is unmuted, and an unmuted source is silent while its channel is
            // muted.
            mSource.mute = mMute || mChannelMute;
        }

        internal void setChannelMute(bool pMute)
        {
            mChannelMute = pMute;
            mSource.mute = mMute || mChannelMute;
        }

        public void setVolume(float pVolume)
        {
            mVolume = pVolume;
            // Effective volume is the product of the two layers, for example own 0.5 times channel
            // 0.8 gives 0.4. Each layer is stored, so changing one is recomputed against the
            // other.
            mSource.volume = mVolume * mChannelVolume;
        }

        internal void setChannelVolume(float pVolume)
        {
            mChannelVolume = pVolume;
            mSource.volume = mVolume * mChannelVolume;
        }
    }
}
