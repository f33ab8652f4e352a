/*
 * Plays sound effects and background music through three AudioControllers made on a host
 * GameObject. The UI and battle effect controllers are created with limits of 3 and 6. The music
 * controller has three sources, used as the normal, boss and intro tracks. newInstance must run
 * before any static Play, Focus or Enable call, because those read the static instance it sets.
 * Game-flow callbacks turn events into SoundsCollection keys, and boss appearance or disappearance
 * cross-fades the normal and boss tracks in a 0.5 second coroutine.
 */
using ralderix;
using System;
using System.Collections;
using UnityEngine;

namespace IdleDefense {
    
    public class SoundManager : RSoundManager {

		//===============================
		// Constant
		//===============================
		private const int MAX_UI_SFX_AT_ONCE = 3;
		private const int MAX_BATTLE_SFX_AT_ONCE = 6;

		//===============================
		// Instance
		//===============================
		private static SoundManager mInstance;

		private SoundsCollection mSoundCollection;
		private AudioController mUISfxController;
		private AudioController mBattleSfxController;

		private AudioController mMusicController;
		private MyAudioSource mNormalBgMusicCtl;
		private MyAudioSource mBossBgMusicCtl;
		private MyAudioSource mIntroBgMusicCtl;

        //=====================================
        // init
        //=====================================
        public static SoundManager newInstance (GameObject pGo) {
		    // mInstance is assigned here, so getInstance returns null until newInstance has run.
		    // addTo must follow AddComponent because it needs the new component as the
		    // controllers' owner.
		    mInstance = pGo.AddComponent<SoundManager> ();
            mInstance.addTo (pGo);
			return mInstance;
        }

		private void addTo (GameObject pGo) {
			mSoundCollection = Resources.Load<SoundsCollection> ("Collections/SoundsCollection");
            mUISfxController = AudioController.createSoundController (this, "UI_SFX", pGo, MAX_UI_SFX_AT_ONCE);
			mBattleSfxController = AudioController.createSoundController (this, "Battle_SFX", pGo, MAX_BATTLE_SFX_AT_ONCE);

			mMusicController = AudioController.createMusicController (this, "Music", pGo, 3);
			// Source indices 0, 1 and 2 are fixed as normal, boss and intro music. The intro, fade
			// and enable code all rely on this mapping.
			mNormalBgMusicCtl = mMusicController.getSourceByIndex (0);
			mBossBgMusicCtl = mMusicController.getSourceByIndex (1);
			mIntroBgMusicCtl = mMusicController.getSourceByIndex (2);
        }

		//=========================================
		// Generic Function
		//=========================================
		public static SoundManager getInstance () {
			return mInstance;
		}

		private AudioClip getAudioClip (SoundsCollection.KEY pSoundKey) {
			return mSoundCollection.getSound (pSoundKey);
		}

		private void playAudio (AudioController pController, SoundsCollection.KEY pKey, bool pLoop) {
			playAudio (pController, getAudioClip (pKey), pLoop);
		}

		/// <summary>
		/// Turns a clip name stored in character data, such as "die_pig", into a KEY. A null name
		/// or a name that is not in the enum makes Enum.Parse throw. The empty catch swallows that,
		/// so the event simply plays nothing.
		/// </summary>
		private void playAudio (AudioController pController, string pSoundKeyName, bool pLoop) {
			try {
				object obj = Enum.Parse (typeof (SoundsCollection.KEY), pSoundKeyName);
				if (obj != null) {
					playAudio (pController, (SoundsCollection.KEY) obj, pLoop);
				}
			} catch (Exception) {
			}
		}

		//=========================================
		// Public function
		//=========================================
		public static void PlayBattleSFX (SoundsCollection.KEY pKey) {
			// This has no try/catch, unlike PlayUISFX. Called before newInstance, self is null and
			// a NullReferenceException escapes to the caller.
			SoundManager self = getInstance ();
			self.playAudio (self.mBattleSfxController, pKey, false); 
		}

		public static void PlayUISFX (SoundsCollection.KEY pKey) {
			// The catch-all makes a UI click silent instead of throwing when no instance exists
			// yet or the clip lookup fails.
			try {
				SoundManager self = getInstance ();
				self.playAudio (self.mUISfxController, pKey, false);
			} catch {
				
			}
		}

		public static void PlayIntroMusic (SoundsCollection.KEY pKey) {
			SoundManager self = getInstance ();
			// While the intro plays, both effect controllers and the normal and boss sources are
			// disabled. The intro source loops at full volume and stays muted when
			// FreeData.enableMusic is false. StopIntroMusic undoes each of these steps.
			self.mUISfxController.enable (false);
			self.mBattleSfxController.enable (false);

			self.mNormalBgMusicCtl.setEnable (false);
			self.mBossBgMusicCtl.setEnable (false);
			self.mIntroBgMusicCtl.setEnable (true);

			self.mIntroBgMusicCtl.playAudio (self.getAudioClip (pKey), true);
            self.mIntroBgMusicCtl.mute(!FreeData.enableMusic);
			self.mIntroBgMusicCtl.setVolume (1.0f);
        }

		public static void StopIntroMusic () {
			SoundManager self = getInstance ();
			self.mIntroBgMusicCtl.setEnable (false);
			self.mNormalBgMusicCtl.setEnable (true);
			self.mBossBgMusicCtl.setEnable (true);
			self.mBattleSfxController.enable (true);
			self.mUISfxController.enable (true);

			// Only the normal track is started again here. The boss source is re-enabled but not
			// played.
			self.mNormalBgMusicCtl.playAudio ();
		}

		public static void FocusToUISFX () {
			var self = getInstance ();
			{
				// Ducking while UI has focus: battle effects drop to 0.35 and the whole music
				// controller to 0.5. FocusToBattleSFX swaps the effect levels and puts the music
				// back to 1.
				self.mUISfxController.setVolume (1.0f);
				self.mBattleSfxController.setVolume (0.35f);
				self.mMusicController.setVolume (0.5f);
			}
		}

		public static void FocusToBattleSFX () {
			var self = getInstance ();
			{
				self.mUISfxController.setVolume (0.35f);
				self.mBattleSfxController.setVolume (1.0f);
				self.mMusicController.setVolume (1.0f);
			}
		}

		public static void SetIntroVolume (float pValue) {
			SoundManager self = getInstance ();
			self.mIntroBgMusicCtl.setVolume (pValue);
		}


        public static void EnableAll (bool pValue) {
            // Switches all five channels together. Volumes set by the Focus methods or a fade are
            // left as they are.
            var self = getInstance ();
            self.mUISfxController.enable (pValue);
            self.mBattleSfxController.enable (pValue);
            self.mNormalBgMusicCtl.setEnable(pValue);
            self.mBossBgMusicCtl.setEnable(pValue);
            self.mIntroBgMusicCtl.setEnable(pValue);
        }

        //==========================================
        // interface implementation - game flow
        //==========================================

        public void onCharacterGetHit (GameCharacterController pCharacter) {
        }

		public void onCharacterDeath (GameCharacterController pCharacter) {
			// A tower's death decides the outcome. When the allies' tower falls, the evil-tree and
			// lose sounds play; any other tower plays the good-tree and victory sounds. Other
			// characters play their own die clip, looked up by name through the string overload.
			if (pCharacter is TowerController) {
				if (pCharacter.getCharacterType () == GameCharacterType.ALLIES) {
					PlayBattleSFX (SoundsCollection.KEY.tree_turn_evil);
					PlayBattleSFX (SoundsCollection.KEY.lose);
				} else {
					PlayBattleSFX (SoundsCollection.KEY.tree_turn_good);
					PlayBattleSFX (SoundsCollection.KEY.victory);
				}
			} else {
				playAudio (mBattleSfxController, pCharacter.getData ().getSfxDie (), false);
			}
		}

		public void onCharacterSkillCast (GameCharacterController pCharacter, SkillData pSkillData) {
			// Only active skills make a sound, so passive skill casts stay silent.
			if (pSkillData.isActiveType ()) {
				playAudio (mBattleSfxController, pCharacter.getData ().getSfxSkill (), false);
			}
		}

		public void onCharacterAttack (GameCharacterController pCharacter, AttackData pWeapon) {
			// The attack clip name depends on whether the weapon is ranged, so a character can
			// have separate melee and ranged sounds.
			playAudio (mBattleSfxController, pCharacter.getData ().getSfxAttack (pWeapon.isRange ()), false);
		}

		public void onStartNewWave () {
			// Each new wave goes back to normal music with a hard cut instead of a fade.
			onBossDisappear (false);
		}

		public void onBossApprear () {
			if (isMusicEnable ()) {
				// isMusicEnable gates this, so with music off the boss track never starts and no
				// fade runs.
				mBossBgMusicCtl.playAudio (getAudioClip (SoundsCollection.KEY.boss_music), true);
				fadeBgMusic (true);
			}
		}

		public void onBossDisappear (bool pFade = true) {
			if (isMusicEnable ()) {
				// The normal track is only started when it is not already playing. Leaving a boss
				// therefore carries on the running track rather than restarting it.
				if (!mNormalBgMusicCtl.isPlaying ()) {
					mNormalBgMusicCtl.playAudio (getAudioClip (SoundsCollection.KEY.background_music), true);
				}
				if (pFade) {
					fadeBgMusic (false);
				} else {
					// Hard switch: the normal track goes to full volume unmuted, and the boss
					// track is muted at volume 0.
					mNormalBgMusicCtl.mute (false);
					mNormalBgMusicCtl.setVolume (1.0f);
					mBossBgMusicCtl.mute (true);
					mBossBgMusicCtl.setVolume (0.0f);
				}
			}
		}


		private void fadeBgMusic (bool pGainBoss) {
			// StopAllCoroutines cancels a fade already in progress so two fades never drive the
			// same sources. It also stops any other coroutine running on this component.
			StopAllCoroutines ();

			// Worked values: pGainBoss true fades normal 1→0 and boss 0→1; false fades normal 0→1
			// and boss 1→0. The fade always starts from these ends, not from the current volumes,
			// so a fade that was interrupted jumps at its first step.
			float startNormalVolume = pGainBoss ? 1 : 0;
			float targetNormalVolume = 1.0f - startNormalVolume;
			float startBossVolume = targetNormalVolume;
			float targetBossVolume = startNormalVolume;

			// Both tracks are unmuted first so the rising one can be heard. The coroutine mutes
			// again whichever one reaches 0.
			mNormalBgMusicCtl.mute (false);
			mBossBgMusicCtl.mute (false);

			StartCoroutine (iEfadeBgMusic (startNormalVolume, targetNormalVolume, startBossVolume, targetBossVolume, 0.5f));
		}

		private IEnumerator iEfadeBgMusic (float pStartNormalVolume, float pTargetNormalVolume, float pStartBossVolume, float pTargetBossVolume, float pDuration) {
			float secondElapsed = 0;
            float dt;
			while (true) {
                dt = Time.deltaTime;
                // Elapsed time grows by the frame's deltaTime before each wait, and p is elapsed /
                // duration capped at 1. For example, 0.25 s into a 0.5 s fade, p is 0.5 and both
                // tracks sit at 0.5. The loop ends on the step where p reaches 1, so the last
                // volumes are exactly the targets.
                secondElapsed += dt;
				yield return new WaitForSeconds (dt);

				float p = secondElapsed / pDuration;

				if (p > 1.0f) {
					p = 1.0f;
				}

				float normalVolume = pStartNormalVolume + (pTargetNormalVolume - pStartNormalVolume) * p;
				float bossVolume = pStartBossVolume + (pTargetBossVolume - pStartBossVolume) * p;

				mNormalBgMusicCtl.setVolume (normalVolume);
				mBossBgMusicCtl.setVolume (bossVolume);

				mNormalBgMusicCtl.mute (normalVolume <= 0.0f);
				mBossBgMusicCtl.mute (bossVolume <= 0.0f);

				if (p >= 1.0f) {
					break;
				}
			}

		}

		public void onItemReceived () {
			// Item and reward sounds go through the UI controller, and the egg explosion through
			// the battle controller. This means they follow the matching Focus volume levels.
			PlayUISFX (SoundsCollection.KEY.get_item);
		}

		public void onChickenEggExplode () {
			PlayBattleSFX (SoundsCollection.KEY.egg_explode);
		}

		public void onRewardClaimed () {
			PlayUISFX (SoundsCollection.KEY.get_reward);
		}
    }    
}
