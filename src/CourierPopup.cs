/*
 * Shows a popup announcing one courier reward, with either a watch-ads/ignore choice or a single
 * confirm button. setShow fills in the message, picks the text colour and amount format from the
 * reward type, and draws one entry from the pooled reward list into the grid. Showing the panel
 * pauses the game and wires up the three buttons; hiding removes those listeners and unpauses.
 * Each button runs its matching callback, if one is set, before hiding, so callers assign the
 * callbacks before the player can press anything.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	public class CourierPopup : BasePanel
	{
		[SerializeField]
		Text mTxtMessage;
		[SerializeField]
		SkeletonGraphic mModel;
		[SerializeField]
		Transform mRewardGrid;
		[SerializeField]
		List<CourierRewarDisplay> mDisplayRewards;

		[SerializeField]
		GameObject mWatchAdsOption;
		[SerializeField]
		Button mBtnWatchAds;
		[SerializeField]
		Button mBtnIgnoreAds;

		[SerializeField]
		GameObject mSimpleOption;
		[SerializeField]
		Button mBtnConfirm;

		public UnityEngine.Events.UnityAction onWatchingAds;
		public UnityEngine.Events.UnityAction onIgnoredAds;
		public UnityEngine.Events.UnityAction onConfirmed;

		/// <summary>
		/// The skeleton asset is reassigned only when it differs, so Initialize(true) rebuilds the
		/// Spine model only on a change and not on every enable.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			var courierData = AssetsCollection.instance.courierAnimationAsset;
			if (mModel.skeletonDataAsset != courierData)
			{
				mModel.skeletonDataAsset = courierData;
				mModel.Initialize(true);
			}
		}

		internal void setShow(RewardWillShow pRewardInfo, bool pHasAds)
		{
			// Exactly one option group is active: with pHasAds true the watch/ignore pair shows,
			// otherwise only confirm.
			mSimpleOption.SetActive(!pHasAds);
			mWatchAdsOption.SetActive(pHasAds);

			if (pHasAds)
			{
				mTxtMessage.text = Lang.get(195);
			}
			else
			{
				mTxtMessage.text = Lang.get(196);
			}
				

			// Returns previously used entries to the pool, so this call shows a single reward
			// instead of adding to earlier ones.
			mDisplayRewards.Free();

			Color textColor = Color.white;
			CourierRewarDisplay.DisplayType displayType = CourierRewarDisplay.DisplayType.number;
			Sprite icon = LogicGeneral.getRewardIcon(pRewardInfo.rewardType, pRewardInfo.rewardId);
			string amount = pRewardInfo.rewardAmountStr;
			bool showCurrency = false;
			// Reward types 11, 15, 1, 9 and 21 switch to the currency label and their own colour.
			// Type 14 keeps white text but shows seconds. Any other type keeps white text, the
			// number format and the non-currency label.
			switch (pRewardInfo.rewardType)
			{
				case 11:
				case 15:
					showCurrency = true;
					textColor = ralderix.Utils.hexToColor("FFB800FF");
					break;
				case 1:
					showCurrency = true;
					textColor = ralderix.Utils.hexToColor("E880FFFF");
					break;
				case 9:
					showCurrency = true;
					textColor = ralderix.Utils.hexToColor("67E8FBFF");
					break;
				case 21:
					showCurrency = true;
					textColor = ralderix.Utils.hexToColor("33FF00FF");
					break;
				case 14:
					displayType = CourierRewarDisplay.DisplayType.seconds;
					break;
			}

			var display = mDisplayRewards.Obtain(mRewardGrid);
			display.setShow(icon, amount, showCurrency, textColor, displayType);
			display.SetActive(true);
		}

		protected override void onDidShow()
		{
			base.onDidShow();
			GameManager.instance.pauseGame(true);
		}

		protected override void onDidHide()
		{
			base.onDidHide();
			GameManager.instance.pauseGame(false);
			// Unpauses immediately and again after one second.
			WaitUtil.Start(1f, (a) =>
			{
				GameManager.instance.pauseGame(false);
			});
		}

		CourierRewarDisplay getDisplayReward()
		{
			for (int i = 0; i < mDisplayRewards.Count; i++)
			{
				if (!mDisplayRewards[i].imgIcon.transform.parent.gameObject.activeSelf) return mDisplayRewards[i];
			}

			var newOne = Instantiate(mDisplayRewards[0]);
			newOne.transform.SetParent(mRewardGrid);
			mDisplayRewards.Add(newOne);
			return newOne;
		}

		protected override void showPanel()
		{
			base.showPanel();
			// Listeners are added on each show and removed on each hide, so they don't pile up
			// across repeated showings.
			mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
			mBtnWatchAds.onClick.AddListener(btnWatchAds_Pressed);
			mBtnIgnoreAds.onClick.AddListener(btnIgnoreAds_Pressed);
		}

		public override void hidePanel()
		{
			base.hidePanel();
			mBtnConfirm.onClick.RemoveListener(btnConfirm_Pressed);
			mBtnWatchAds.onClick.RemoveListener(btnWatchAds_Pressed);
			mBtnIgnoreAds.onClick.RemoveListener(btnIgnoreAds_Pressed);
		}

		void btnWatchAds_Pressed()
		{
			if (onWatchingAds != null)
			{
				onWatchingAds();
			}
			hidePanel();
		}

		void btnConfirm_Pressed()
		{
			if (onConfirmed != null)
			{
				onConfirmed();
			}
			hidePanel();
		}

		void btnIgnoreAds_Pressed()
		{
			if (onIgnoredAds != null)
			{
				onIgnoredAds();
			}
			hidePanel();
		}
	}
}
