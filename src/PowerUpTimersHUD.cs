/*
 * Keeps one countdown entry per running power-up; each entry pairs a placeholder under the UI grid
 * with a world-space PowerUpCoutdownShowV2 that follows it. When a UsedPowerUpEvent arrives with a
 * source, a flying icon moves from the source to the grid, or to the existing entry of that type,
 * and plays a star effect there. checkTimers then activates an entry for every power-up timer with
 * time left. Entries are reused by type or when inactive before new ones are instantiated, and
 * event listening runs from Start until OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Utilities.Common;


namespace IdleDefense {
	public class PowerUpTimersHUD : MonoBehaviour {

		[SerializeField]
		Transform mGrid;

		[SerializeField]
		GameObject mRootForNonCanvasObj;

		[SerializeField]
		PowerUpCoutdownShowV2 mCountdownPrefab;



		[SerializeField]
		Image mFlyingIcon;
		List<TimerShow> timersPowerUpShows = new List<TimerShow>();
		public const float MAX_FLYING_TIME = 2;
		/// <summary>
		/// Both halves are toggled together; Setup gives the world-space countdown its timer, its
		/// icon and the canvas placeholder to track.
		/// </summary>
		public class TimerShow {
			public int powerUpType;
			public Transform canvasObj;
			public PowerUpCoutdownShowV2 nonCanvasObjs;

			public void SetActive(bool pValue) {
				canvasObj.SetActive(pValue);
				nonCanvasObjs.SetActive(pValue);
			}

			public void Setup(ralderix.TimerTask pTimerTask, Sprite pIcon, int pPowerUpType) {
				powerUpType = pPowerUpType;
				nonCanvasObjs.setup(pTimerTask, pIcon, canvasObj);
			}
		}
		void Start() {
			ralderix.RGame.addListener<UsedPowerUpEvent>(onUsedPowerUp);
		}
		void OnDestroy() {
			ralderix.RGame.removeListener<UsedPowerUpEvent>(onUsedPowerUp);
		}
		/// <summary>
		/// Shows any timers that are already running, without a flying icon.
		/// </summary>
		public void setUp() {


			checkTimers();
		}

		void onUsedPowerUp(UsedPowerUpEvent e) {
			if(e.source != null) {
				mFlyingIcon.SetActive(true);
				// The source is converted into UI-camera space so the icon starts where the
				// power-up was used.
				mFlyingIcon.transform.position = CameraRenderer.instance.getCorrespondingPositionInUICamera(e.source);

				// Types 0 to 3 pick an icon; any other type keeps the previous sprite.
				switch(e.powerUpType) {
				case 1:
					mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("auto_skill");
					break;
				case 2:
					mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("strength");
					break;
				case 3:
					mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("offline_gold");
					break;
				case 0:
					mFlyingIcon.sprite = SpritesCollection.instance.GetPowerUpIcon("speed_up");
					break;
				}

				// Returns an empty TimerShow with a null canvasObj when no active entry of this
				// type exists, which selects the fly-to-grid branch.
				TimerShow currentTimerShow = GetCurrentTimerShow(e.powerUpType);

				if(currentTimerShow.canvasObj == null) {
					float distance = Vector2.Distance(mFlyingIcon.transform.position, mGrid.transform.position);
					// Flight time grows with distance and is capped: a distance of 30 gives 1.35
					// s, and a distance of 100 gives 4.5 s, which is capped to 2 s.
					float time = distance * 0.045f;
					time = time > MAX_FLYING_TIME ? MAX_FLYING_TIME : time;

					LeanTween.move(mFlyingIcon.gameObject, mGrid.transform, time)
						.setEase(LeanTweenType.easeInQuad)		
						.setOnComplete(() => {
							CanvasFX.playStarMinimalFX(mGrid.transform.position);
							mFlyingIcon.SetActive(false);
							checkTimers();
						});
				} else {
					float distance = Vector2.Distance(mFlyingIcon.transform.position, currentTimerShow.canvasObj.position);
					float time = distance * 0.045f;
					time = time > MAX_FLYING_TIME ? MAX_FLYING_TIME : time;

					LeanTween.move(mFlyingIcon.gameObject, currentTimerShow.canvasObj, 0.25f)
						.setEase(LeanTweenType.easeInQuad)		
						.setOnComplete(() => {
							// The star plays at the countdown's icon centre mapped into UI space,
							// not at the placeholder.
							Vector3 position = CameraRenderer.instance.getCorrespondingPositionInUICamera(currentTimerShow.nonCanvasObjs.iconCenter);
							CanvasFX.playStarMinimalFX(position);
							mFlyingIcon.SetActive(false);
							checkTimers();
						});
				}
			} else {
				checkTimers();
			}
		}

		/// <summary>
		/// Checks types 1, 2, 0 and 4 in that order. This only turns entries on; each countdown
		/// hides itself when its timer stops.
		/// </summary>
		void checkTimers() {
			PowerUpGroup powerUpGroup = GameData.getInstance().getPowerUpGroup();
			ralderix.TimerTask timerTaskAutomaticSkill = powerUpGroup.getTimerTaskByType(1);
			ralderix.TimerTask timerTaskStrength = powerUpGroup.getTimerTaskByType(2);
			ralderix.TimerTask timerTaskTimeScale = powerUpGroup.getTimerTaskByType(0);
			ralderix.TimerTask timerTaskSpeedUp = powerUpGroup.getTimerTaskByType(4);
			// automatic skill
			if(timerTaskAutomaticSkill.getRemainSeconds() > 0) {
				TimerShow timerShow = GetTimerShow(1);
				timerShow.Setup(timerTaskAutomaticSkill, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame-02"), 1);
				timerShow.SetActive(true);
			} 
			//strength
			if(timerTaskStrength.getRemainSeconds() > 0) {
				TimerShow timerShow = GetTimerShow(2);
				timerShow.Setup(timerTaskStrength, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame"), 2);
				timerShow.SetActive(true);
			}
			//speed offline
			if(timerTaskTimeScale.getRemainSeconds() > 0) {

				TimerShow timerShow = GetTimerShow(0);
				timerShow.Setup(timerTaskTimeScale, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame-03"), 0);
				timerShow.SetActive(true);
			}
			//damage up
			if(timerTaskSpeedUp.getRemainSeconds() > 0) {

				TimerShow timerShow = GetTimerShow(4);
				timerShow.Setup(timerTaskSpeedUp, SpritesCollection.instance.GetPowerUpIcon("i_powerup_ingame-04"), 4);
				timerShow.SetActive(true);
			}
		}


		/// <summary>
		/// Prefers an entry already bound to this type, then any inactive entry, which Setup
		/// retypes. Only if neither exists are a new countdown and a placeholder under the grid
		/// instantiated and stored.
		/// </summary>
		TimerShow GetTimerShow(int pPowerUpType) {
			for(int i = 0; i < timersPowerUpShows.Count; i++) {
				if(timersPowerUpShows[i].powerUpType == pPowerUpType) {
					return timersPowerUpShows[i];
				}
			}
			for(int i = 0; i < timersPowerUpShows.Count; i++) {
				if(!timersPowerUpShows[i].canvasObj.gameObject.activeSelf) {
					return timersPowerUpShows[i];
				}
			}

			PowerUpCoutdownShowV2 nonCountdown = Instantiate(mCountdownPrefab).GetComponent<PowerUpCoutdownShowV2>();
			GameObject winTimerObjs = Instantiate(mRootForNonCanvasObj, mGrid) as GameObject;
			TimerShow timerShow = new TimerShow();
			timerShow.powerUpType = pPowerUpType;
			timerShow.canvasObj = winTimerObjs.transform;
			timerShow.nonCanvasObjs = nonCountdown;
			timersPowerUpShows.Add(timerShow);
			return timerShow;
		}

		TimerShow GetCurrentTimerShow(int pPowerUpType) {
			for(int i = 0; i < timersPowerUpShows.Count; i++) {
				if(timersPowerUpShows[i].canvasObj.gameObject.activeSelf && timersPowerUpShows[i].powerUpType == pPowerUpType) {
					return timersPowerUpShows[i];
				}
			}
			// This entry is not added to the list; callers only read its null canvasObj.
			return new TimerShow();
		}
	}
}
