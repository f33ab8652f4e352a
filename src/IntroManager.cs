/*
 * Plays intro cinematics over a paused game and lets the player skip them. setWorldInfo and
 * playIntro decide whether an intro should play. playIntroCinematic fetches the prefab, records it
 * as played, activates this object and starts a coroutine that instantiates and scales the
 * cinematic. The cinematic's two callbacks start a 6-second unscaled countdown to skip and reveal
 * the skip button. skip either resumes a paused cinematic or tears the intro down and starts the
 * open-game transition, while enabling and disabling this object stops and restores scaled time.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense {
	public class IntroManager : MonoBehaviour {

		[SerializeField]
		private Button mBtnSkip;

		/// <summary>
		/// Static, so every instance shares it: the first intro request after launch always plays
		/// intro 0 in mode 0, whatever world was asked for.
		/// </summary>
		private static bool mJustStartedGame = true;
		private Vector2 mCurrentWorld;
		private int mCurrentMode;
		private IntroCinematic mIntro;

		public int worldId = 0;
		bool fadeIn;
			
		private GameData mGameData
		{
			get{
				return GameData.getInstance ();
			}
		}

		void OnDisable(){
			Time.timeScale = 1;
			mBtnSkip.onClick.RemoveListener (btnSkip_Pressed);
		}

		private void OnEnable () {
			Time.timeScale = 0;
			mBtnSkip.onClick.AddListener (btnSkip_Pressed);
		}

		private void btnSkip_Pressed(){
			skip ();
		}

		public void setWorldInfo( Vector2 pWorldInfo , int pGameMode ) {
			mCurrentMode = pGameMode;
			// Only the x component identifies the world; an intro is considered only on first
			// launch or when x differs from the previous world.
			if (mJustStartedGame || pWorldInfo.x != mCurrentWorld.x) {
				playNewWorldIntro ((int)pWorldInfo.x);
			}
			// Stored after the comparison, so the check above always compares against the
			// previously shown world.
			mCurrentWorld = pWorldInfo;
		}

		public void playIntro(int pWorldID){
			playNewWorldIntro (pWorldID);
		}

		private void playNewWorldIntro(int pWorldID){
			if (mJustStartedGame) {
				mJustStartedGame = false;
				playIntroCinematic(0 , 0);
			} else {
				// Outside the first launch, mode 1 never plays a world intro from here, even one
				// not yet seen.
				if (!mGameData.playTrackingGroup.IsIntroHasPlayed (pWorldID , mCurrentMode)) {
					if (mCurrentMode == 1)
						return;
					playIntroCinematic(pWorldID , mCurrentMode);
				}
			}
		}

		private void playIntroCinematic(int pIntroId , int pGameMode){
			IntroCinematic lIntroTemp = PrefabCollection.instance.getIntro(pIntroId , pGameMode == 1);
			if (lIntroTemp == null)
				return;

			SuperUI.instance.stageTransitionFX.stop ();
			SuperUI.instance.stageTransitionFX.hideAll ();

            if (lIntroTemp.playMusic)
                SoundManager.PlayIntroMusic(SoundsCollection.KEY.Opening_intro);

            // Read before the intro is recorded, so the first viewing has no skip button and later
            // viewings show it from the start.
            bool playedBefore = mGameData.playTrackingGroup.IsIntroHasPlayed(pIntroId, pGameMode);
            if (!playedBefore) {
                mGameData.playTrackingGroup.addIntroToPlayedList(pIntroId, pGameMode);
            }

            gameObject.SetActive (true);
			StartCoroutine (iEPlayIntro (lIntroTemp , playedBefore));
		}

		private System.Collections.IEnumerator iEPlayIntro(IntroCinematic pIntro , bool pCanSkip) {
			Time.timeScale = 0;
            yield return null;
            mIntro = Instantiate(pIntro, transform);
            mIntro.SetActive(true);
            transform.SetAsLastSibling();
            mBtnSkip.transform.SetAsLastSibling();
            Vector2 camSize = ralderix.UIHelper.getCameraSize(Camera.main);
            // Scales the cinematic to the camera's width, e.g. a camSize.x of 19.2 gives 1920 /
            // 1920 = 1, and a width of 9.6 gives 2.
            float scale = 1920 / (100 * camSize.x);
            mIntro.transform.localScale = new Vector3(scale, scale);
            if (pCanSkip) {
                mBtnSkip.SetActive(true);
                fadeInOutButtonSkip();
            }
            else
                mBtnSkip.SetActive(false);

            
			mIntro.playIntro (
				() => {
                    // Both callbacks register under the same id, GetInstanceID() + 1, which is the
                    // id skip uses to cancel the pending countdown.
                    WaitUtil.Start(new WaitUtil.CountdownEvent()
                    {
                        id = GetInstanceID() + 1,
                        waitTime = 6,
                        unscaledTime = true,
                        doSomething = (time) => { skip(); }
                    });

					if (mBtnSkip.gameObject.activeSelf) 
						return ;
					mBtnSkip.SetActive (true);
                    fadeInOutButtonSkip();
                },
				
				() => {
                    WaitUtil.Start(new WaitUtil.CountdownEvent()
                    {
                        id = GetInstanceID() + 1,
                        waitTime = 6,
                        unscaledTime = true,
                        doSomething = (time) => { skip(); }
                    });
                    // Freezes the cinematic itself, so the next skip call resumes it instead of
                    // closing the intro.
                    mIntro.introCinematic.timeScale = 0 ;
					if (mBtnSkip.gameObject.activeSelf)
						return;
					mBtnSkip.SetActive (true);
                    fadeInOutButtonSkip();
                }
			);
		}

		private void skip(){
            WaitUtil.RemoveTimeAction(GetInstanceID() + 1);
            // Skipping has two stages: a frozen cinematic is resumed first, and only a running one
            // is closed, which restores Time.timeScale to 1 and starts the open-game effect.
            if (mIntro.introCinematic.timeScale == 0) {
				mIntro.introCinematic.timeScale = 1;
			} else {
				gameObject.SetActive (false);
				if (mIntro != null)
					Destroy (mIntro.gameObject);
				if (mIntro.playMusic)
					SoundManager.StopIntroMusic ();
				Utils.collectGC ();
				SuperUI.instance.playOpenGameFX (null);
				Time.timeScale = 1;
			}
		}
        /// <summary>
        /// Pulses the skip label without end. Each 2-second tween ignores the zero time scale, and
        /// on completion it flips fadeIn and calls this method again, so the alpha alternates
        /// between 0→1 and 1→0.
        /// </summary>
        void fadeInOutButtonSkip()
        {
            Text txtSkip = mBtnSkip.GetComponentInChildren<Text>();
            float start = 0, end = 1;
            if (fadeIn)
            {
                start = 1;
                end = 0;
            }
            LeanTween.value(gameObject, start, end, 2f).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                Color color = txtSkip.color;
                color.a = val;
                txtSkip.color = color;
            }).setOnComplete(() =>
            {
                fadeIn = !fadeIn;
                fadeInOutButtonSkip();
            }).setEase(LeanTweenType.easeOutCubic);
        }
	}
}
