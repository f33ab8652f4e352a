/*
 * Runs one timed boss fight at a time. startGame resets a 60-second countdown, clears the boss and
 * marks the fight running, and setBoss then attaches the spawned boss. Each onManagedUpdate call
 * advances the HP hub and the time bar and ends the fight once, on the boss's death, on the timer
 * running out or on the external timeout flag. For a world boss only the timer ends the fight, and
 * the accumulated damage is posted to the server before the result popup is shown.
 */
using UnityEngine;
using ralderix;
using IdleDefense.Server;

namespace IdleDefense
{
	class BigBossManager
	{
		/// <summary>
		/// Length of every fight, and also the divisor that turns the remaining time into the 0..1
		/// fill of the time bar.
		/// </summary>
		private const int BOSS_FIGHT_SECONDS = 60;

		private GameCharacterController mBoss;

		private BossFightInfo mBossInfo;
		private GameScene mGameScene;
		/// <summary>
		/// Counts down from BOSS_FIGHT_SECONDS and can drop below zero on the frame that ends the
		/// fight.
		/// </summary>
		private float mRemainingSeconds;
		private bool mEnable;
		/// <summary>
		/// True from startGame until an end branch clears it, so each end handler fires only once
		/// per fight.
		/// </summary>
		private bool mRunning;
		/// <summary>
		/// Set from outside through setTimeOut and checked only after the death and timer checks
		/// have had their chance this frame.
		/// </summary>
		private bool mTimeOut;

		private WaveData mBossWave;

		public BigBossManager(GameScene pGameScene)
		{
			mGameScene = pGameScene;
			mBossWave = WaveData.create(new int[]{ 0, 0, 1 });//W0 S0 F1
		}

		public void onManagedUpdate(float pSecondsElapsed)
		{
			// startGame clears the boss, so nothing updates until setBoss supplies one.
			if (mRunning && mBoss != null)
			{
				//PATCH
				mGameScene.bigBossHpHub.onManagedUpdate(pSecondsElapsed);

				//time
				if (mGameScene.bigBossTimeProgress)
					mGameScene.bigBossTimeProgress.fillAmount = mRemainingSeconds / BOSS_FIGHT_SECONDS;

				//update boss only, skill & skill effect auto update in GameCharacterController
				mRemainingSeconds -= pSecondsElapsed;
				// A regular boss ends by death, which counts as a win, or by the timer; the two
				// showTimeOutScene flag sets tell these outcomes apart.
				if (!mBoss.getData().isWorldBoss()) {
					
					if (mBoss.getCharacterState().isDead()) {	
						mBossInfo.setRemainBossHp("0");
						mGameScene.gameManager.onBigBossDie();
						mRunning = false;
						MenuUI.instance.showTimeOutScene (true, false, false);
					} else if (mRemainingSeconds <= 0) {
						mGameScene.gameManager.onBigBossTimeOut ();
						mRunning = false;
						MenuUI.instance.showTimeOutScene (false, false, true);
					}
				} 
				else
				{
					// A world boss has no death check here: the fight always lasts the full timer
					// and then reports the damage dealt.
					if (mRemainingSeconds <= 0) {
						GameData gameData = GameData.getInstance();
						OnlineEventGroup onlineEventGroup = gameData.onlineEventGroup;
						mGameScene.gameManager.onBigBossTimeOut ();

						BossFightInfo boss = gameData.getBossFightManager().getCurrentBossFight();
						BigNumberAlpha totalDmgReceived = boss.totalDmgRecieved;
						BigNumberAlpha sessionDmgReceived = boss.sessionDmgReceived;

						SuperUI.instance.showProcessingLayer(true);
						// The post is asynchronous, and mRunning is cleared below before the reply
						// arrives, so later frames cannot post a second time.
						RServer.wbPostScore(onlineEventGroup.curWBEvent.id_event, totalDmgReceived, (bool success, WBLeaderboardResult result) => {
							SuperUI.instance.showProcessingLayer(false);

							onlineEventGroup.wbEventSaveFightResult(result, totalDmgReceived);

							if (!success) {
								SuperUI.instance.showServerErrorPopup("Couldn't send your score to server!", null, "CONNECTION ERROR", 700, 460);
							} else {
								RFirebaseManager.LogEvent("world_boss_post_score", false, true);
							}

							MenuUI.instance.showWorldBossFightResultPopup(sessionDmgReceived.GetKKKString());
						});
						mRunning = false;				
					}
				}
					
				// Reached only if neither branch above ended the fight this frame, giving the
				// third flag combination of showTimeOutScene.
				if(mRunning && mTimeOut)
				{
					mGameScene.gameManager.onBigBossTimeOut ();
					mRunning = false;
					MenuUI.instance.showTimeOutScene (false, true, false);
				}
			}
		}

		public WaveData getBossWave()
		{
			return mBossWave;
		}

		public GameCharacterController getCharacter()
		{
			return mBoss;
		}

		public BossFightInfo getBossInfo()
		{
			return mBossInfo;
		}

		public bool isEnable()
		{
			return mEnable;
		}

		public int getBackgroundId()
		{
			return mBossInfo.getId();
		}

		public void setEnable(bool pEnable)
		{
			mEnable = pEnable;
			// Dropping the boss reference makes onManagedUpdate idle until a new boss is set.
			if (!mEnable) mBoss = null;
		}

		public void setBoss(GameCharacterController pBoss)
		{
			mBoss = pBoss;
		}

		//*** life time
		public void startGame(BossFightInfo pBossInfo)
		{
			//clear
			mBossInfo = pBossInfo;
			mRemainingSeconds = BOSS_FIGHT_SECONDS;
			mRunning = true;
			mTimeOut = false;

			setBoss(null);

			//PATCH
			mGameScene.bigBossHpHub.startGame(mBossInfo);
		}

		public void stopGame()
		{
			mEnable = false;
			mRunning = false;
		}

		public void setTimeOut(bool pTimeOut)
		{
			mTimeOut = pTimeOut;
		}
	}
}
