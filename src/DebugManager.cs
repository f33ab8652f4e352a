/*
 * Holds references to a debug panel, readouts, and cheat buttons and toggles set in the Unity
 * inspector, and exposes the component through a static instance property. Start destroys the
 * whole game object, so the panel is removed as soon as it starts. Most button handlers have empty
 * bodies. Two handlers act on the shared GameData: one clears every power-up and one restarts the
 * daily timer task.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class DebugManager : MonoBehaviour
	{
		public static DebugManager instance
		{
			get { return mInstance; }
		}

		private static DebugManager mInstance;

		public GameObject debugUI;
		public Toggle toggleShowDebug;

		public Text waveCurrent;
		public Text waveCoolDown;
		public Text txtRemainSecondsOfDay;
		public GameObject fpsDisplay;
		public int skipStage;

		/// <summary>
		/// Header groups the cheat buttons and toggles under one heading in the Unity inspector.
		/// </summary>
		[Header("* Cheats")] public Button btnCheat_1mGold;
		public Button btnCheat_1kGem;
		public Button btnCheat_1kRune;
		public Button btnCheat_1kCrytal;
		public Button btnCheat_SkipStage;
		public Button btnCheat_UnlockAllAllies;
		public Button btnCheat_LockAllAllies;
		public Button btnCheat_ResetAchs;
		public Button btnCheat_ResetMilestone;
		public Button btnCheat_ResetDailyQ;
		public Button btnCheat_ResetFreeSpin;
		public Button btnCheat_ResetObjectives;
		public Button btnTest_SkipDayTime;
		public Button btnCheat_AddTickets;
		public Button btnCheat_ResetStarterPack;
		public Button btnCheat_ResetStarterPackTime;
		public Button btnCheat_DeleteCloudData;
		public Button btnCheat_RollBasicPack;
		public Button btnCheat_RollSpecialPack;
		public Button btnCheat_AddEquipments;
		public Button btnCheat_RemovePowerUps;

		public Button btnFakeLeaderboard;
		public Toggle chkCheat_AutoSkill;
		public Toggle chkCheat_X2Speed;
		public Toggle chkCheat_AutoCatchChicken;
		public Toggle chkCheat_AutoWatchAds;
		public Toggle chkCheat_60sPerDay;

		/// <summary>
		/// Private fields marked SerializeField still appear in the inspector and are filled from
		/// the scene.
		/// </summary>
		[SerializeField] Toggle chkAndroid;
		[SerializeField] Toggle chkIOS;
		[SerializeField] Toggle chkEditor;

		[SerializeField] InputField mFieldAccountId;
		[SerializeField] Button mSetUpAccount;

		private WaitForSeconds mDelayUpdate = new WaitForSeconds(1f);
		private GameManager mGameManager;
		private bool mDeleteing;

		void OnEnable
		()
		{
		}

		private void Start()
		{
			// Destroys this object and its children, not just this component, at the end of the
			// current frame.
			Destroy(this.gameObject);
		}

		void btnFakeLeaderboard_Pressed()
		{
		}

		void btnCheat_RemovePowerUps_Pressed()
		{
			// Clears every stored power-up through the shared GameData singleton; nothing else is
			// reset here.
			GameData.getInstance().getPowerUpGroup().clearAllPowerUps();
		}

		void btnCheat_DeleteCloudData_Pressed()
		{
		}

		void btnCheat_RollBasicPack_Pressed()
		{
		}

		void btnCheat_RollSpecialPack_Pressed()
		{
		}

		void OnDestroy()
		{
		}

		void btnTest_SkipDayTime_Pressed()
		{
			PlayTrackingGroup playTracking = GameData.getInstance().playTrackingGroup;
			// Restarts the daily timer task of the shared play-tracking group, passing 60 as its
			// start argument.
			playTracking.getDailyTimerTask().start(60);
		}

		public void onClickPause()
		{
		}

		void btnCheat_10mGold_Pressed()
		{
		}

		void btnCheat_1kGem_Pressed()
		{
		}

		void btnCheat_1kRune_Pressed()
		{
		}

		void btnCheat_SkipStage_Pressed()
		{
		}

		void btnCheat_UnlockAllAllies_Pressed()
		{
		}

		void btnChest_LockAllAllies_Pressed()
		{
		}

		void btnCheat_UnclaimMilestone_Pressed()
		{
		}

		void btnCheat_UnclaimDailyQ_Pressed()
		{
		}

		void btnCheat_UnclaimAchs_Pressed()
		{
		}

		void btnCheat_ResetFreeSpin_Pressed()
		{
		}

		void btnCheat_ResetObjectives_Pressed()
		{
		}

		void ReloadGame()
		{ }

		public void updateWaveInfo(string pInfo)
		{
		}

		void btnCheat_AddTickets_Pressed()
		{
		}

		void btnCheat_ResetStarterPack_Pressed()
		{
		}

		void btnCheat_ResetStarterPackTime_Pressed()
		{
		}

		void btnCheat_Crytal_Pressed()
		{
		}

		void btnCheat_AddEquipments_Pressed()
		{
		}

		private void BtnSetUpAccount_Pressed()
		{
		}
	}
}
