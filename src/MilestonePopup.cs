/*
 * Shows a milestone's stage, reward icon and amount, and claims the reward when the popup closes.
 * hidePanel claims the reward and logs analytics only for an unfinished milestone at full
 * progress; onDidHide calls claimFromPopup again on every hide.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class MilestonePopup : BasePanel
	{

		[SerializeField]
		Text mTxtStageNumber;
		[SerializeField]
		Image mRewardIcon;
		[SerializeField]
		Text mTxtRewardAmount;

		MilestoneData mMilestoneData;

		protected override void OnEnable()
		{
			base.OnEnable();
		}

		public override void initialize()
		{
			base.initialize();
			mType = PanelType.Popup;
		}

		internal void setInfo(MilestoneData pMileStoneData)
		{
			this.mBtnClose.SwitchButtonColor(true);
			mMilestoneData = pMileStoneData;
			mTxtStageNumber.text = mMilestoneData.stage.ToString();
			mRewardIcon.sprite = LogicGeneral.getRewardIcon(mMilestoneData.rewardType, mMilestoneData.rewardId);
			// An amount of 1 or less hides the label; 5 shows "x5".
			if (mMilestoneData.rewardAmount > 1)
			{
				mTxtRewardAmount.SetActive(true);
				mTxtRewardAmount.text = "x" + mMilestoneData.rewardAmount;
			}
			else
			{
				mTxtRewardAmount.SetActive(false);
			}

		}

		public override void hidePanel()
		{
			base.hidePanel();
			this.mBtnClose.SwitchButtonColor(false);
			// Returns early for a finished milestone or for progress below 1, so the events below
			// are logged only for an open milestone at full progress.
			if (mMilestoneData.isFinished() || mMilestoneData.getCurrentProgress() < 1f) return;
			mMilestoneData.claimFromPopup();
			// Track Milestone reward
			if (mMilestoneData.rewardType == 1)
			{
				RFirebaseManager.LogEvent("total_gem_from_milestones", "total_gem", (long)mMilestoneData.rewardAmount, false);
			}

			var isFirstDay = GameData.getInstance().playTrackingGroup.dailyCheckinCount == 1;
			// On the first check-in day, stages 60 and below log their own event; stage 12 logs
			// "day_1_pass_milestone_12".
			if (isFirstDay && mMilestoneData.stage <= 60)
			{
				RFirebaseManager.LogEvent(string.Format("day_1_pass_milestone_{0}", mMilestoneData.stage), false, true);
			}
		}

		protected override void onDidHide()
		{
			base.onDidHide();
			mMilestoneData.claimFromPopup();
		}
	}
}
