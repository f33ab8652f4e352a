/*
 * Drives one chest entry in the shop. setData picks cost, icon and name by chest type, and only
 * after that do OnEnable's listeners and checks run. For type 0, a coroutine polls the free-chest
 * countdown once a second into mTimer, whose change callback writes the status text.
 * checkAvailableToOpen decides whether the chest opens without paying, either from a stored chest
 * or an expired timer, and sets the button to match. When it returns false, checkPrice colours the
 * button by whether gems cover the cost. Gem, chest-quantity and purchase events, and the detail
 * popup closing, all repeat that pair.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using ralderix;
using Utilities.Common;

namespace IdleDefense
{
	public class ChestShopItem : MonoBehaviour
	{
		[SerializeField]
		private Text mTxtQuantity;
		[SerializeField]
		private Text mTxtChestName;
		[SerializeField]
		private Image mImgCurrency;
		[SerializeField]
		private Text mTxtGemCost;
		[SerializeField]
		private Text mTxtChestStatus;

		[SerializeField]
		private Image mImgChestIcon;

		[SerializeField]
		private Button mBtnBuy;

		[SerializeField]
		private Animator mAnimatorButton;

		private int mChestType;

		/// <summary>
		/// True once the type 0 countdown has reached zero. The other types leave it false.
		/// </summary>
		private bool mIsTimeOut;
		private int mGemCost;

		private ObservedValue<int> mTimer = new ObservedValue<int>(0);

		/// <summary>
		/// Until setData has run, OnEnable returns early because the chest type is unknown.
		/// </summary>
		private bool mInitialized;

		private void Start()
		{
			mBtnBuy.onClick.AddListener(btnOpenChest_Pressed);
		}

		private void OnApplicationPause(bool pause)
		{
			// Recomputes the free-chest state from the reward group on both pause and resume.
			if (mTimer != null)
			{
				checkAvailableToOpen();
			}
		}

		private void OnEnable()
		{
			if (!mInitialized)
				return;
			// Together with the listeners below, this is undone in OnDisable.
			mTimer.onValueChange += onValueChange;
			updateInfo();

			if (!checkAvailableToOpen())
			{
				checkPrice();
			}
			if (mChestType == 0)
			{
				// Only the free chest has a countdown to poll.
				StartCoroutine(iECustomUpdate());
			}
			ralderix.RGame.addListener<GemChangeEvent>(onGemChanged);
			ralderix.RGame.addListener<ChestQuantityChangedEvent>(onChestQuantityChanged);
		}

		private void OnDisable()
		{
			if (mTimer != null)
			{
				mTimer.onValueChange -= onValueChange;
			}

			ralderix.RGame.removeListener<GemChangeEvent>(onGemChanged);
			ralderix.RGame.removeListener<ChestQuantityChangedEvent>(onChestQuantityChanged);
		}

		private void OnDestroy()
		{
			ralderix.RGame.removeListener<GemChangeEvent>(onGemChanged);
			ralderix.RGame.removeListener<PurchasedChestEvent>(onPurchasedChest);
		}

		IEnumerator iECustomUpdate()
		{
			// One WaitForSeconds is reused for every tick.
			WaitForSeconds delayUpudate = new WaitForSeconds(1);
			yield return null;
			while (true)
			{
				// Once mIsTimeOut is set, polling stops changing the display until updateInfo
				// resets it.
				if (mChestType == 0 && !mIsTimeOut)
				{
					float passedTime = GameData.getInstance().rewardGroup.getFreeChestCoutdownSeconds();
					mTimer.Value = (int)passedTime;

					// The value is treated as seconds remaining, so zero or below means the free
					// chest is ready.
					if (passedTime <= 0)
					{
						mIsTimeOut = true;
						mTxtGemCost.text = "OPEN";
						mTxtChestStatus.text = "Free Now";

						mAnimatorButton.enabled = true;

						checkAvailableToOpen();
					}

				}
				yield return delayUpudate;
			}
		}

		public void setData(int pRewardSetType)
		{
			mChestType = pRewardSetType;
			// Types 0 to 3 set a cost of 100, 300, 1000 or 200 gems. Any other value leaves the
			// cost, icon and texts as they were.
			if (mChestType == 2)
			{
				mGemCost = 1000;
				mImgChestIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconChestGolden");
				mTxtChestName.text = "Golden";
				mTxtGemCost.text = mGemCost.ToString();
				mTxtChestStatus.SetActive(false);
			}
			else
				if (mChestType == 1)
			{
				mGemCost = 300;
				mImgChestIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconChestSilver");
				mTxtChestName.text = "Silver";
				mTxtGemCost.text = mGemCost.ToString();
				mTxtChestStatus.SetActive(false);
			}
			else
				if (mChestType == 3)
			{
				mGemCost = 200;
				mImgChestIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconChestItem");
				mTxtChestName.text = "Item";
				mTxtGemCost.text = mGemCost.ToString();
				mTxtChestStatus.SetActive(false);
				// The item chest icon is anchored at its bottom and enlarged to 1.3.
				mImgChestIcon.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
				mImgChestIcon.transform.localScale = new Vector2(1.3f, 1.3f);
			}
			else if (mChestType == 0)
			{
				mGemCost = 100;
				mImgChestIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconChestWooden");
				mTxtChestName.text = "Wooden";
				mTxtGemCost.text = mGemCost.ToString();
				mTxtChestStatus.SetActive(true);

			}

			updateInfo();

			if (!checkAvailableToOpen())
			{
				checkPrice();
			}

			bool wasInitialized = mInitialized;
			mInitialized = true;
			// On the first setData for an active object, Unity's own OnEnable has already returned
			// early, so it is called here to subscribe and start the countdown.
			if (!wasInitialized && isActiveAndEnabled)
			{
				OnEnable();
			}
		}

		public int getType()
		{
			return mChestType;
		}

		public Button getButton()
		{
			return mBtnBuy;
		}

		/** Coutdown chest time */
		void onValueChange()
		{
			// Shows the countdown seconds as hours:minutes:seconds.
			mTxtChestStatus.text = Utils.FormatTimeHHMMss(mTimer.Value, true); ;
		}

		/// <summary>
		/// Returns true when a stored chest exists or the free timer has expired.
		/// </summary>
		private bool checkAvailableToOpen()
		{
			RewardGroup mRewardGroup = GameData.getInstance().rewardGroup;
			mTxtGemCost.text = mGemCost.ToString();
			if (mChestType == 0)
			{
				int countFreeChest = mRewardGroup.getChestQuantity(mChestType);
				float passedTime = GameData.getInstance().rewardGroup.getFreeChestCoutdownSeconds();
				mTimer.Value = (int)passedTime;
				mTxtChestStatus.SetActive(true);
				if (passedTime <= 0)
				{
					// An expired timer counts as one extra free chest. For example, 0 stored
					// chests plus an expired timer shows "x1".
					countFreeChest++;
					mIsTimeOut = true;
				}
				else
				{
					mIsTimeOut = false;
				}
				if (countFreeChest > 0)
				{
					mTxtQuantity.enabled = true;
					mTxtGemCost.text = "OPEN";
					mTxtChestStatus.text = "Free Now";
					mTxtQuantity.text = "x" + countFreeChest.ToString();

					mAnimatorButton.Rebind();
					mAnimatorButton.enabled = true;
					mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonM);

				}
				else
				{
					mTxtQuantity.enabled = false;
					mAnimatorButton.Rebind();
					mAnimatorButton.enabled = false;
					mBtnBuy.SwitchButton(CommonConfig.ButtonType.PurpleButtonM);
				}

			}
			if (mRewardGroup.getChestQuantity(mChestType) > 0
								||
				mIsTimeOut)
			{
				mTxtGemCost.text = "OPEN";

				mImgCurrency.SetActive(false);

				mBtnBuy.SwitchButtonColor(true);
				mBtnBuy.SwitchButton(CommonConfig.ButtonType.GreenButtonM);
			}
			else
			{
				mBtnBuy.SwitchButton(CommonConfig.ButtonType.PurpleButtonM);
			}
			return mRewardGroup.getChestQuantity(mChestType) > 0 || mIsTimeOut;
		}

		private void btnOpenChest_Pressed()
		{
			// Subscribed here and removed again in onPurchasedChest after one purchase event.
			ralderix.RGame.addListener<PurchasedChestEvent>(onPurchasedChest);

			if (mChestType == 0 && mIsTimeOut)
			{
				// An expired free chest opens the detail panel with a cost of 0.
				MenuUI.instance.showChestDetailPanel(mChestType, 0);
			}
			else
			{
				MenuUI.instance.showChestDetailPanel(mChestType, mGemCost);
			}

			var temp = MenuUI.instance.chestDetailPopup;
			temp.onDidHideEvent += onChestDetailPopupHide;

		}

		private void onChestDetailPopupHide()
		{
			var temp = MenuUI.instance.chestDetailPopup;
			// Unsubscribes itself, so each press refreshes once when the popup closes.
			temp.onDidHideEvent -= onChestDetailPopupHide;

			if (!checkAvailableToOpen())
			{
				checkPrice();
			}
		}

		void onGemChanged(GemChangeEvent e)
		{
			if (!checkAvailableToOpen())
			{
				checkPrice();
			}
		}

		void onPurchasedChest(PurchasedChestEvent e)
		{
			ralderix.RGame.removeListener<PurchasedChestEvent>(onPurchasedChest);
			updateInfo();

			if (!checkAvailableToOpen())
			{
				checkPrice();
			}
		}

		private void updateInfo()
		{
			// Resets mIsTimeOut, and only type 0 can set it again.
			mIsTimeOut = false;
			if (mChestType == 0)
			{
				float passedTime = GameData.getInstance().rewardGroup.getFreeChestCoutdownSeconds();
				mTimer.Value = (int)passedTime;
				mIsTimeOut = false;
				if (passedTime <= 0)
				{
					mIsTimeOut = true;
					mTxtGemCost.text = "OPEN";
					mTxtChestStatus.text = "Free Now";
				}
			}

			RewardGroup mRewardGroup = GameData.getInstance().rewardGroup;
			int countFreeChest = mRewardGroup.getChestQuantity(mChestType);
			if (countFreeChest > 0)
			{
				mTxtQuantity.enabled = true;
				mTxtGemCost.text = "OPEN";
				mTxtQuantity.text = "x" + countFreeChest.ToString();
				mAnimatorButton.enabled = true;
			}
			else
			{
				// With no stored chests, the quantity label stays enabled but empty.
				mTxtQuantity.enabled = true;
				mTxtQuantity.text = string.Empty;
				mAnimatorButton.Rebind();
				mAnimatorButton.enabled = false;
			}
		}

		private void checkPrice()
		{
			CurrencyGroup currency = GameData.getInstance().getCurrencyGroup();

			// Compares the current gems against mGemCost and greys the button when they fall
			// short.
			if (currency.canPayGem(BigNumberAlpha.Create(mGemCost)))
			{
				mImgCurrency.SetActive(true);

				mBtnBuy.SwitchButtonColor(true);
			}
			else
			{
				mImgCurrency.SetActive(true);

				mBtnBuy.SwitchButtonColor(false);
				mBtnBuy.enabled = true;
			}
		}

		private void onChestQuantityChanged(ChestQuantityChangedEvent e)
		{
			// Events for other chest types are ignored.
			if (e.chestType == mChestType)
			{
				updateInfo();

				if (!checkAvailableToOpen())
				{
					checkPrice();
				}
			}
		}
	}
}
