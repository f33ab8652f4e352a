/*
 * Offers the gold earned while offline, plus any bonus gems, and raises one
 * CollectOfflineGoldEvent when the player collects. Confirm collects the plain amount, and the ad
 * button doubles the gold after a completed video. mSelected records that a choice was made. When
 * hidePanel is called without a choice, it routes through btnConfirm_Pressed, so any close still
 * collects the plain amount once.
 */
using System;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	public class OfflineGoldPopup : BasePanel
	{
		[SerializeField]
		Text mTxtGoldValue;
		[SerializeField]
		Text mTxtGemValue;
		[SerializeField]
		Button mBtnConfirm;
		[SerializeField]
		Button mBtnX2ByAd;
		[SerializeField]
		Button mBtnUpgradeSilo;
		[SerializeField]
		Text mTxtSiloLevel;
		[SerializeField]
		Image mImgSiloFillMask;

		[SerializeField]
		Text mTxtMessage;

		GameData mGameData
		{
			get
			{
				return GameData.getInstance();
			}
		}

		BigNumberAlpha mOfflineGold;
		float mBonusGem;
		bool mSelected;

		bool mIsSiloBonus;

		protected override void OnEnable()
		{
			base.OnEnable();
			// Cleared on each enable, so a reopened popup again needs a choice before it hides.
			mSelected = false;
		}

		private void OnDestroy()
		{
		}

		public override void initialize()
		{
			base.initialize();
			mType = PanelType.Popup;
			mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
			mBtnX2ByAd.onClick.AddListener(btnX2ByAd_Pressed);
			mBtnUpgradeSilo.onClick.AddListener(btnUpgradeSilo_Pressed);
			var level = mGameData.getGamePlayGroup().getSiloLevel();
			// The upgrade button hides at silo level 2 or higher; the label shows level + 1, so
			// level 0 displays "1".
			if (level >= 2)
			{
				mBtnUpgradeSilo.SetActive(false);
			}
			else
			{
				mBtnUpgradeSilo.SetActive(true);
			}
			mTxtSiloLevel.text = (level + 1).ToString();
		}

		public void setInfo(BigNumberAlpha pValue, float pBonusGem, bool pIsSiloBonus, int passStaged = 0)
		{
			mOfflineGold = pValue;
			mBonusGem = pBonusGem;
			mIsSiloBonus = pIsSiloBonus;

			GamePlayGroup gamePlayGroup = GameData.getInstance().getGamePlayGroup();
			long cur = gamePlayGroup.getOfflineSeconds();
			long max = gamePlayGroup.getMaxOfflineSeconds();
			// The share of the offline cap that was used, clamped to 0.2..1. For example, 3600 of
			// 7200 seconds gives 0.5, and the mask tweens from 1 to 0.5. 600 of 7200 gives about
			// 0.08, which is raised to 0.2, so the mask ends at 0.8.
			float offlineFactor = (cur * 1f) / (max * 1f);
			if (offlineFactor < 0.2f)
			{
				offlineFactor = 0.2f;
			}
			if (offlineFactor > 1)
			{
				offlineFactor = 1;
			}
			mImgSiloFillMask.fillAmount = 1f;
			var tweener = LeanTween.value(1f, 1f - offlineFactor, 1f).setDelay(0.2f).setOnUpdate(
				(float val) =>
				{
					mImgSiloFillMask.fillAmount = val;
				});

			mTxtGoldValue.text = string.Empty;
			string numberPart;
			string stringPart;
			// Only the numeric part is counted up; the suffix is appended on each frame.
			ralderix.Utils.SeparateStringAndNum(pValue.GetKKKString(), out numberPart, out stringPart);
			float goldValues = float.Parse(numberPart);
			// Counts from 0 to the parsed value over one second after a 0.2 s delay. Below 10 it
			// shows two decimals (3.456 becomes "3.46"); at 10 or more it shows one (45.67 becomes
			// "45.7").
			LeanTween.value(0f, goldValues, 1f).setDelay(0.2f).setOnUpdate((float val) =>
			{
				// Round up to 2 digits after the comma.
				if (val < 10f)
				{
					mTxtGoldValue.text = String.Format("{0:0.00}{1}", Math.Round(val, 2), stringPart);
				}
				else
				{
					mTxtGoldValue.text = String.Format("{0:0.0}{1}", Math.Round(val, 2), stringPart);
				}

			}).setOnComplete(() =>
				FXController.Bubble(mTxtGoldValue.transform, 0.2f));
			if (!AdManager.getInstance().isAdReady())
			{
				mBtnX2ByAd.SwitchButtonColor(false);
			}
			else
			{
				mBtnX2ByAd.SwitchButtonColor(true);
			}
			mTxtGemValue.text = mBonusGem + (pIsSiloBonus ? " (daily bonus)" : string.Empty);
			if (mBonusGem <= 0f)
			{
				mTxtGemValue.transform.parent.SetActive(false);
			}
			else
			{
				mTxtGemValue.transform.parent.SetActive(true);
			}
			// Zero uses one message with the gold string, while 1 and above use two others that
			// also take the stage count; a negative count leaves the previous text.
			if (passStaged == 0)
			{
				mTxtMessage.text = string.Format(Lang.get(470), pValue.GetKKKString());
			}
			else if (passStaged == 1)
			{
				mTxtMessage.text = string.Format(Lang.get(472), pValue.GetKKKString(), passStaged);
			}
			else if (passStaged > 1)
			{
				mTxtMessage.text = string.Format(Lang.get(471), pValue.GetKKKString(), passStaged);
			}
		}

		void btnX2ByAd_Pressed()
		{
			AdManager adManager = AdManager.getInstance();
			if (adManager.isAdReady())
			{
				adManager.showVideoAd((string callback) =>
				{
					// mSelected is set before hidePanel so that hidePanel goes to the base instead
					// of also raising the plain-amount event. Multiply is called on the stored
					// value, and that same object goes into the event.
					mSelected = true;
					mOfflineGold.Multiply(BigNumberAlpha.Two);
					RGame.raiseEvent(new CollectOfflineGoldEvent()
					{
						gem = mBonusGem,
						offlineGold = mOfflineGold,
						afterSleep = true,
						bonusWithAds = true,
						isSiloBonus = mIsSiloBonus
					});

					hidePanel();
					RFirebaseManager.LogEvent("x2_offline_gold", false, true);
				});
			}
		}

		void btnConfirm_Pressed()
		{
			// Set before hidePanel, so the call reaches base.hidePanel instead of looping back
			// here.
			mSelected = true;
			hidePanel();
			RGame.raiseEvent(new CollectOfflineGoldEvent()
			{
				gem = mBonusGem,
				offlineGold = mOfflineGold,
				afterSleep = true,
				bonusWithAds = false,
				isSiloBonus = mIsSiloBonus
			});
		}

		void btnUpgradeSilo_Pressed()
		{
			MenuUI.instance.showPiggyDealPopup();
		}

		public void onSiloUpgraded()
		{
			var level = mGameData.getGamePlayGroup().getSiloLevel();
			if (level >= 2)
			{
				mBtnUpgradeSilo.SetActive(false);
			}
			else
			{
				mBtnUpgradeSilo.SetActive(true);
			}
			mTxtSiloLevel.text = (level + 1).ToString();
		}


		public override void hidePanel()
		{
			if (!mSelected)
			{
				btnConfirm_Pressed();
			}
			else
			{
				base.hidePanel();
			}
		}
	}
}
