/*
 * Popup that shows one shop pack with its name, price, expiry countdown and rewards grouped into
 * up to three rows, and starts a real-money purchase for it. show loads the pack and builds the
 * rows. OnEnable starts a countdown that updates once a second and greys out the buy button when
 * time runs out or the deal ends. Pressing buy passes the pack's purchase package to the payment
 * service; purchaseFinish clears the processing state and, on success, hides the popup and shows
 * the pack's rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense {
	public class SpecialPackPopup : BasePanel {
		[SerializeField] List<PackRewardShow> mRewardsShow;
		[SerializeField] Text mTxtPackName;
		[SerializeField] Button mBtnBuy;
		[SerializeField] Text mTxtPrice;
		[SerializeField] ChestAnimation mChestAnimation;
		[SerializeField] Text mTxtExpiration;
		[SerializeField] GameObject mSaleOffIcon;

		ShopPackageData mPackData = null;
		/// <summary>
		/// Set while a purchase is pending so repeated presses are ignored; it stays false on
		/// WebGL, where no processing layer is shown.
		/// </summary>
		bool mProcessing = false;

		List<RewardWillShow> mList1 = new List<RewardWillShow>();
		List<RewardWillShow> mList2 = new List<RewardWillShow>();
		List<RewardWillShow> mList3 = new List<RewardWillShow>();

		WaitForSeconds mWaitForUpdate = new WaitForSeconds(1f);

		DateTime? mCurrentSeverTime {
			get {
				return RServer.getCurrentTime();
			}
		}

		protected void Start() {
			mType = PanelType.Popup;

			mChestAnimation.setType(2);
		}

		protected override void OnEnable() {
			base.OnEnable();

			if (mPackData != null && mCurrentSeverTime != null) {
				setAvailable(true);

				// The countdown starts only when isGoodTime accepts the current server time;
				// otherwise no expiry text is written.
				if (mPackData.isGoodTime(mCurrentSeverTime) == true) {
					StartCoroutine(iEUpdate());
				}
			} else {
				setAvailable(false);
			}

			mBtnBuy.onClick.AddListener(btnBuy_Pressed);
		}

		protected override void OnDisable() {
			base.OnDisable();

			mBtnBuy.onClick.RemoveListener(btnBuy_Pressed);
		}

		IEnumerator iEUpdate() {
			mTxtExpiration.text = string.Empty;

			while (true) {
				if (mPackData == null) {
					setAvailable(false);
					yield break;
				}

				// Each tick re-reads the server time; once the remaining time is zero or less, or
				// outOfDeal reports true, the button is greyed, the text is set to Expired and the
				// loop ends.
				float remainingTime = (float)mPackData.getLeftTimeExpiration((DateTime)mCurrentSeverTime);

				if (remainingTime > 0 && mPackData.outOfDeal() == false) {
					mTxtExpiration.text = Utils.FormatTimeDayHHMMss(remainingTime, false);

					setAvailable(true);
				} else {
					setAvailable(false);

					yield break;
				}

				yield return mWaitForUpdate;
			}
		}

		public void show(ShopPackageData pShopItemData) {
			mChestAnimation.setType(2);

			mPackData = pShopItemData;

			
			if (mPackData.type == 1) {
				mSaleOffIcon.SetActive(true);
				mTxtPackName.text = mPackData.idName > 0 ? Lang.get(mPackData.idName).ToUpper() : "STARTER PACK";
			} else {
				mSaleOffIcon.SetActive(false);
				mTxtPackName.text = mPackData.idName > 0 ? Lang.get(mPackData.idName).ToUpper() : "SPECIAL PACK";
			}
			
			mTxtPrice.text = mPackData.displayPrice;

			// Fresh lists are made on every call so rewards from a previously shown pack are not
			// carried over, and the pooled rows are released before new ones are taken.
			mList1 = new List<RewardWillShow>();
			mList2 = new List<RewardWillShow>();
			mList3 = new List<RewardWillShow>();

			//free rewards
			mRewardsShow.Free();

			for (int i = 0; i < mPackData.rewards.Count; i++) {
				int rewardType = mPackData.rewards[i].rewardType;
				float rewardAmount = mPackData.rewards[i].rewardAmount;
				int rewardId = mPackData.rewards[i].rewardId;

				// Each reward goes into one of three rows by its type code, so a pack with types 5
				// and 1 fills the first and second rows; a type not listed here is not shown.
				switch (mPackData.rewards[i].rewardType) {
					case 5:
					case 7:
					case 6:
					case 4:
						mList1.Add(new RewardWillShow(rewardType, rewardAmount, rewardId, 0, 0));
						break;
					case 25:
					case 21:
					case 1:
						mList2.Add(new RewardWillShow(rewardType, rewardAmount, rewardId, 0, 0));
						break;
					case 8:
					case 3:
						mList3.Add(new RewardWillShow(rewardType, rewardAmount, rewardId, 0, 0));
						break;
				}
			}

			if (mList1.Count > 0) {
				// Rows are taken from the pool under the parent of the first pooled row, in the
				// order first, second, third list, and a row is added only when its list has
				// items.
				PackRewardShow t1 = mRewardsShow.Obtain(mRewardsShow[0].transform.parent);
				t1.Initialize(mList1);

				t1.SetActive(true);
			}

			if (mList2.Count > 0) {
				PackRewardShow t2 = mRewardsShow.Obtain(mRewardsShow[0].transform.parent);
				t2.Initialize(mList2);

				t2.SetActive(true);
			}

			if (mList3.Count > 0) {
				PackRewardShow t3 = mRewardsShow.Obtain(mRewardsShow[0].transform.parent);
				t3.Initialize(mList3);

				t3.SetActive(true);
			}
		}

		protected override void onDidShow() {
			base.onDidShow();
			mChestAnimation.close();
		}

		void btnBuy_Pressed() {
			if (mProcessing == true) {
				return;
			}

			try {
				GamePayment payment = GamePayment.getInstance();
				if (payment != null) {
					if (Application.platform != RuntimePlatform.WebGLPlayer) {
						SuperUI.instance.showProcessingLayer(true);

						mProcessing = true;
					}

					GamePaymentListener tGPL = new GamePaymentListener();

					tGPL.onBuySuccessed = delegate {
						purchaseFinish(true);
					};

					tGPL.onBuyFailed = delegate { 
						purchaseFinish(false);
					};

					payment.purchase(mPackData.iapPackage, tGPL);
				} else {
					// Without a payment instance nothing is bought and only an event is logged.
					FabricManager.LogEvent("payement_is_null", "package", mPackData.iapPackage, false);
				}
			} catch (Exception) {
				FabricManager.LogUnExpectedException("SpeicalPackPopup:btnBuy_Pressed");

				// Clears the flag and hides the processing layer so an exception does not lock the
				// button or the screen for good.
				if (mProcessing) {
					SuperUI.instance.showProcessingLayer(false);
				}
				mProcessing = false;
			}
		}

		void purchaseFinish(bool pResult) {
			if (Application.platform != RuntimePlatform.WebGLPlayer) {
				SuperUI.instance.showProcessingLayer(false);
			}

			mProcessing = false;

			if (pResult == true) {
				onDidHide();

				MenuUI.instance.showChestRewardPanel(mPackData.rewardsWillShow, 2, mChestAnimation.transform);
			}
		}

		private void setAvailable(bool pValue) {
			// Returns early when the button's enabled state already matches, so the colour switch
			// and the Expired text apply only on a change; making the button available again never
			// clears that text.
			if (mBtnBuy.enabled == pValue) {
				return;
			}

			mBtnBuy.SwitchButtonColor(pValue);

			if (pValue == false) {
				mTxtExpiration.text = "Expired";
			}
		}

		public ShopPackageData getPackData() {
			return mPackData;
		}
	}
}
