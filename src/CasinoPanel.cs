/*
 * A spinning reward wheel. initialize builds the wheel items in a circle, and each spin is paid
 * for in one of three ways, checked in order: the free-spin cooldown, a stock of spin tickets, or
 * 60 gems. The chosen reward comes from LogicGeneral and drives a six-second LeanTween rotation.
 * After that a coroutine grants the reward and plays currency FX. A once-per-second coroutine
 * keeps polling the free-spin state. checkFreeSpin and checkPrice are always called as a pair to
 * refresh the spin button, after spins, on enable and on gem changes.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.Common;
using ralderix;

namespace IdleDefense
{
	public class CasinoPanel : BasePanel
	{
		/// <summary>
		/// One wheel segment. Its center transform is compared with the checker to find the segment
		/// under the pointer, and reset puts back the sprite captured at setup.
		/// </summary>
		[Serializable]
		public class SpinPiece
		{
			public Image image;

			public Transform center;

			public Sprite defaultSprite;

			public void reset()
			{
				image.sprite = defaultSprite;
			}

			public void setSprite(Sprite sprite)
			{
				image.sprite = sprite;
			}
		}

		[Serializable]
		public class WheelAnimation
		{
			public SkeletonGraphic skeleton;

			[SpineAnimation]
			public string runAnimation;

			[SpineAnimation]
			public string idleAnimation;

			[SpineAnimation]
			public string stopAnimation;

			public void run()
			{
				skeleton.Play(runAnimation, true, null, null);
			}

			public void idle()
			{
				skeleton.Play(idleAnimation, true, null, null);
			}

			/// <summary>
			/// Plays the stop animation once, and its completion callback drops back into the
			/// looping idle animation.
			/// </summary>
			public void stop()
			{
				skeleton.Play(stopAnimation, false, trackEntry => idle(), null);
			}
		}

		private const float ROUNDS = 5f;

		[Header("* Reward")]
		[SerializeField]
		private GameObject mRewardInfo;

		[Header(" *Roulette")]
		[SerializeField]
		private Transform mWheel;

		[SerializeField]
		private Transform mChecker;

		[SerializeField]
		private GameObject mItemPrefab;

		[SerializeField]
		private Transform mItemGroup;

		[SerializeField]
		private float mWheelRadius;

		[SerializeField]
		private AnimationCurve mRouletteAnim;

		[SerializeField]
		private Button mBtnSpin;

		[SerializeField]
		private Animator mArrowAnimator;

		[SerializeField]
		private Sprite mHightLightPiece;

		[SerializeField]
		private Transform pieceRoot;

		[SerializeField]
		private WheelAnimation wheelAnimation;

		[SerializeField]
		private Text mTxtSpinQuantity;

		[Header("* Check price")]
		[SerializeField]
		private GameObject mPriceBox;

		[SerializeField]
		private Text mTxtPrice;

		[SerializeField]
		private Image mImgButton;

		[SerializeField]
		private Text mTxtFreeSpinCountdown;

		[SerializeField]
		private Text mTxtSpin;

		[SerializeField]
		private Image mImgCurrencyIcon;

		[SerializeField]
		private GameObject mWaitingBox;

		private List<SpinPiece> spinPieces;

		private List<CasinoItem> mItemsOnWheel;

		/// <summary>
		/// −1 means no segment is highlighted yet.
		/// </summary>
		private int mCurrentPieceIndex = -1;

		private float mAverageAngle;

		private bool mIsSpinning;

		private CasinoRewardDefinition mRouletteReward;

		private CustomFX mCustomFX;

		private ObservedValue<int> mFreeSpinCoutdown;

		/// <summary>
		/// True when the free-spin cooldown has reached zero. It also ends the polling loop in
		/// iECustomUpdate.
		/// </summary>
		private bool mIsTimeOut;

		private int mQuantity;

		private WaitForSeconds mDelayUpdate = new WaitForSeconds(1f);

		private Coroutine mUpdateCoroutine;

		private PriceButton mPBtnSpin;

		private void OnDrawGizmos()
		{
			if (mItemsOnWheel == null)
			{
				return;
			}
			for (int i = 0; i < mItemsOnWheel.Count; i++)
			{
				Gizmos.DrawLine(mWheel.position, mItemsOnWheel[i].transform.position);
				Gizmos.DrawCube(mItemsOnWheel[i].transform.position, new Vector2(0.1f, 0.1f));
			}
		}

		/// <summary>
		/// Returns early until initialize has run, because the button and pieces do not exist
		/// before then. The countdown observer is created only on the first enable, so
		/// onCountdownChanged is subscribed just once.
		/// </summary>
		protected override void OnEnable()
		{
			if (!mInitialized)
			{
				return;
			}
			base.OnEnable();
			if (mFreeSpinCoutdown == null)
			{
				mFreeSpinCoutdown = new ObservedValue<int>(0);
				mFreeSpinCoutdown.onValueChange += onCountdownChanged;
			}
			if (!checkFreeSpin())
			{
				checkPrice();
			}
			updateCoutdown();
			mRewardInfo.SetActive(false);
			RGame.addListener<GemChangeEvent>(onGemChanged);
			wheelAnimation.idle();
			mBtnClose.enabled = true;
		}

		protected void Start()
		{
			wheelAnimation.idle();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (mCustomFX != null)
			{
				mCustomFX.stop();
				mCustomFX.enabled = false;
			}
			RGame.removeListener<GemChangeEvent>(onGemChanged);
		}

		private void OnDestroy()
		{
			RGame.removeListener<GemChangeEvent>(onGemChanged);
		}

		/// <summary>
		/// Re-checks the free spin every second. Once a free spin becomes available the loop exits,
		/// and updateCoutdown must start it again after the cooldown is restarted.
		/// </summary>
		private IEnumerator iECustomUpdate()
		{
			while (!mIsTimeOut)
			{
				checkFreeSpin();
				yield return mDelayUpdate;
			}
		}

		public override void initialize()
		{
			base.initialize();
			mType = PanelType.Panel;
			// The second delegate closes this panel and sends the player to the crystal store. If
			// the store panel is already active it moves that panel; otherwise it sets the target
			// store first and then shows the panel.
			mPBtnSpin = new PriceButton(mBtnSpin, btnSpin_Pressed, delegate
			{
				hidePanel();
				if (MenuUI.instance.storePanel.isActiveAndEnabled)
				{
					MenuUI.instance.storePanel.moveToStore(CommonConfig.StoreType.BUY_CRYSTAL);
				}
				else
				{
					MenuUI.instance.storePanel.setTargetStore(CommonConfig.StoreType.BUY_CRYSTAL, true);
					MenuUI.instance.showStorePanel();
				}
			});
			spinPieces = new List<SpinPiece>();
			// Each child of pieceRoot becomes a segment. Its current sprite is kept as the
			// default, and its first child serves as the center point.
			foreach (Transform item in pieceRoot)
			{
				SpinPiece spinPiece = new SpinPiece();
				spinPiece.image = item.GetComponent<Image>();
				spinPiece.defaultSprite = spinPiece.image.sprite;
				spinPiece.center = item.GetChild(0);
				spinPieces.Add(spinPiece);
			}
			mRewardInfo.SetActive(false);
			GameData gameData = GameData.getInstance();
			List<CasinoRewardDefinition> casinoData = gameData.rewardGroup.getCasinoData();
			int count = casinoData.Count;
			// Integer division, so 8 reward entries give 45 degrees per item.
			mAverageAngle = 360 / count;
			mItemsOnWheel = new List<CasinoItem>();
			for (int i = 0; i < count; i++)
			{
				CasinoItem casinoItem = UnityEngine.Object.Instantiate(mItemPrefab, mWheel).GetComponent<CasinoItem>();
				casinoItem.gameObject.SetActive(value: true);
				// Item i sits at angle i × mAverageAngle on a circle of mWheelRadius. Rotating it
				// by angle − 90 points its up axis outward along the radius.
				float num = mAverageAngle * i;
				float x = mWheelRadius * Mathf.Cos(num * (float)Math.PI / 180f);
				float y = mWheelRadius * Mathf.Sin(num * (float)Math.PI / 180f);
				casinoItem.transform.SetParent(mItemGroup);
				casinoItem.transform.localPosition = new Vector2(x, y);
				casinoItem.transform.eulerAngles = new Vector3(0f, 0f, num - 90f);
				casinoItem.initialize(num, casinoData[i], i);
				mItemsOnWheel.Add(casinoItem);
			}
			mArrowAnimator.speed = 0f;
			wheelAnimation.idle();
			mInitialized = true;
		}

		protected override void onDidShow()
		{
			base.onDidShow();
			showHightLightPiece();
		}

		/// <summary>
		/// Ignored while a spin runs. The cost sources are checked in order: an expired cooldown
		/// starts a new cooldown and restarts polling, otherwise one stocked spin is used,
		/// otherwise 60 gems are charged.
		/// </summary>
		private void btnSpin_Pressed()
		{
			if (!mIsSpinning)
			{
				GameData gameData = GameData.getInstance();
				RewardGroup rewardGroup = gameData.rewardGroup;
				mQuantity = rewardGroup.getSpinQuantity();
				if (mIsTimeOut)
				{
					gameData.cooldownFreeSpin();
					checkFreeSpin();
					updateCoutdown();
					RFirebaseManager.LogEvent("use_casino_spin_free", false, true);
				}
				else if (mQuantity > 0)
				{
					rewardGroup.addSpinToStock(-1);
				}
				else
				{
					CurrencyGroup currencyGroup = gameData.getCurrencyGroup();
					// If the gems cannot be paid, the method returns before anything is locked or
					// spun.
					if (!currencyGroup.payGem(BigNumberAlpha.Create(60)))
					{
						return;
					}
					RFirebaseManager.LogEvent("buy_casino_spin", true, true);
				}
				// Refreshes the button after paying, so the remaining count or price is up to date
				// before the spin starts.
				if (!checkFreeSpin())
				{
					checkPrice();
				}
				mBtnClose.enabled = false;
				spinning(value: true);
				mRouletteReward = LogicGeneral.calRouletteReward();
				spin(mRouletteReward.id);
				gameData.objectiveGroup.addAchievementCount(AchievementType.CASINO_TICKET, 1);
			}
		}

		/// <summary>
		/// Locks the panel and rotates the wheel to the target item. If no item matches targetId,
		/// the full 1890 degrees are used unchanged.
		/// </summary>
		private void spin(int targetId)
		{
			isLocked = true;
			float totalAngle = 1890f;
			float currentZ = mWheel.rotation.eulerAngles.z;
			for (int num = 0; num < mItemsOnWheel.Count; num++)
			{
				if (mItemsOnWheel[num].itemId == targetId)
				{
					// The final angle is currentZ + totalAngle = 1890 − startAngle whatever the
					// starting rotation. Example: startAngle 90 from a rest at 0 gives 1800,
					// exactly five turns.
					totalAngle = totalAngle - mItemsOnWheel[num].startAngle - currentZ;
					break;
				}
			}
			// Average degrees per second over the 6-second tween, used to scale the arrow
			// animation.
			float averageSpeed = totalAngle / 6f;
			float previousAngle = 0f;
			wheelAnimation.run();
			SoundManager.PlayUISFX(SoundsCollection.KEY.casino_spin_slash);
			LeanTween.value(0f, 1f, 6f).setOnUpdate(delegate(float val)
			{
				showHightLightPiece();
				float t = mRouletteAnim.Evaluate(val);
				float num2 = t * totalAngle;
				mWheel.transform.eulerAngles = new Vector3(0f, 0f, currentZ + num2);
				// Instantaneous angular speed divided by the average, so the arrow animator runs
				// at speed 1 when the wheel turns at its mean rate and slows as the curve eases
				// out.
				float num3 = (num2 - previousAngle) / Time.deltaTime;
				float t2 = num3 / averageSpeed;
				mArrowAnimator.speed = Mathf.Abs(t2);
				previousAngle = num2;
			}).setOnComplete((Action)delegate
			{
				wheelAnimation.stop();
				showHightLightPiece();
				StartCoroutine(iEShowReward());
			});
		}

		/// <summary>
		/// Waits one second after the wheel stops, then grants the reward and clears mIsSpinning
		/// and isLocked. The reward popup stays for 2.5 more seconds before the close button is
		/// enabled again.
		/// </summary>
		private IEnumerator iEShowReward()
		{
			yield return new WaitForSeconds(1f);
			GameData gameData = GameData.getInstance();
			int rewardType = mRouletteReward.rewardType;
			RewardWillShow rewardWillShow = new RewardWillShow(rewardType, mRouletteReward.rewardAmount, mRouletteReward.rewardId, 0f, 0);
			// For these two types the amount comes from the matching wheel item's offlineGold,
			// added as gold. The item is matched by reference to mRouletteReward. All other types
			// go through collectRewardsFixedFX.
			if (rewardType == 11 || rewardType == 15)
			{
				foreach (CasinoItem mItemsOnWheel in this.mItemsOnWheel)
				{
					if (mItemsOnWheel.rewardData == mRouletteReward)
					{
						GameData.getInstance().getCurrencyGroup().addGold(mItemsOnWheel.offlineGold);
						rewardWillShow.rewardAmountStr = mItemsOnWheel.offlineGold.ToString();
						break;
					}
				}
			}
			else
			{
				rewardWillShow = LogicGeneral.collectRewardsFixedFX(rewardType, mRouletteReward.rewardAmount, mRouletteReward.rewardId, false);
			}
			// Only types 1, 2, 11 and 21 show the reward info and currency FX; any other type is
			// granted without a popup.
			switch (rewardType)
			{
			case 1:
				mRewardInfo.SetActive(true);
				rewardCurrency(1, LogicGeneral.formatUnit(rewardWillShow.rewardAmountStr, 3));
				break;
			case 2:
			case 11:
				mRewardInfo.SetActive(true);
				rewardCurrency(0, LogicGeneral.formatUnit(rewardWillShow.rewardAmountStr, 3));
				break;
			case 21:
				mRewardInfo.SetActive(true);
				rewardCurrency(4, LogicGeneral.formatUnit(rewardWillShow.rewardAmountStr, 3));
				break;
			}
			// The wheel is unlocked before the 2.5-second display, so the button state is
			// refreshed straight away.
			spinning(value: false);
			isLocked = false;
			if (!checkFreeSpin())
			{
				checkPrice();
			}
			yield return new WaitForSeconds(2.5f);
			mRewardInfo.SetActive(false);
			if (mCustomFX != null)
			{
				mCustomFX.stop();
				mCustomFX.enabled = false;
			}
			mBtnClose.enabled = true;
		}

		/// <summary>
		/// Hides the panel only when no spin is running.
		/// </summary>
		private void btnBack_Pressed()
		{
			if (!mIsSpinning)
			{
				base.gameObject.SetActive(value: false);
			}
		}

		/// <summary>
		/// Shows the "Free in" timer only when mQuantity is 0, meaning there is no ticket and no
		/// free spin available.
		/// </summary>
		private void onCountdownChanged()
		{
			if (mQuantity == 0)
			{
				mTxtFreeSpinCountdown.SetActive(value: true);
				mTxtFreeSpinCountdown.text = string.Format("Free in: {0}", Utils.FormatTimeHHMMss(mFreeSpinCoutdown.Value, true));
			}
			else
			{
				mTxtFreeSpinCountdown.SetActive(value: false);
			}
		}

		/// <summary>
		/// Currency codes other than 1, 0 and 4 leave mCustomFX unchanged.
		/// </summary>
		private void rewardCurrency(int currencyType, string pQuantity)
		{
			if (currencyType == 1)
			{
				mCustomFX = CanvasFX.playGemFX(mWheel.position, pQuantity);
			}
			else if (currencyType == 0)
			{
				mCustomFX = CanvasFX.playGoldFX(mWheel.position, pQuantity);
			}
			else if (currencyType == 4)
			{
				mCustomFX = CanvasFX.playCrytalFX(mWheel.position, pQuantity);
			}
		}

		/// <summary>
		/// Resets every segment, then highlights the one whose center is nearest the checker. A
		/// center must be closer than 100 units to count, so if none is within 100 units nothing is
		/// highlighted.
		/// </summary>
		private void showHightLightPiece()
		{
			int num = -1;
			float num2 = 100f;
			for (int i = 0; i < spinPieces.Count; i++)
			{
				spinPieces[i].reset();
				float num3 = Vector2.Distance(spinPieces[i].center.position, mChecker.position);
				if (num3 < num2)
				{
					num2 = num3;
					num = i;
				}
			}
			if (mCurrentPieceIndex != num)
			{
				mCurrentPieceIndex = num;
			}
			if (num != -1)
			{
				spinPieces[num].setSprite(mHightLightPiece);
			}
		}

		/// <summary>
		/// Shows the 60-gem price and marks the button payable only if the gems can be paid now.
		/// </summary>
		private void checkPrice()
		{
			if (GameData.getInstance().getCurrencyGroup().canPayGem(new BigNumberAlpha(60)))
			{
				mPBtnSpin.SetPayable(true);
			}
			else
			{
				mPBtnSpin.SetPayable(false);
			}
			mTxtFreeSpinCountdown.SetActive(value: true);
			mTxtPrice.text = 60.ToString();
			mTxtSpin.text = "SPIN ";
			mTxtPrice.SetActive(value: true);
			mImgCurrencyIcon.SetActive(value: true);
		}

		/// <summary>
		/// Combines stocked spins with an elapsed cooldown. The cooldown is clamped at 0 and counts
		/// as one extra spin. It returns true and shows the green "FREE NOW" state when at least
		/// one spin is available; otherwise it switches to purple and returns false so the caller
		/// shows the price.
		/// </summary>
		private bool checkFreeSpin()
		{
			mQuantity = GameData.getInstance().rewardGroup.getSpinQuantity();
			float num = GameData.getInstance().getFreeSpinCooldown();
			num = ((num > 0f) ? num : 0f);
			mFreeSpinCoutdown.Value = (int)num;
			if (mFreeSpinCoutdown.Value == 0)
			{
				// Example: 2 stocked spins plus an expired cooldown show "x3".
				mQuantity++;
				mIsTimeOut = true;
				mTxtFreeSpinCountdown.SetActive(value: false);
				mTxtFreeSpinCountdown.text = string.Empty;
			}
			else
			{
				mIsTimeOut = false;
			}
			if (mQuantity > 0)
			{
				mTxtSpin.text = "FREE NOW";
				mTxtSpinQuantity.SetActive(value: true);
				mTxtSpinQuantity.text = "x" + mQuantity;
				mTxtPrice.SetActive(value: false);
				mImgCurrencyIcon.SetActive(value: false);
				mPBtnSpin.SetPayable(true);
				mPBtnSpin.SwithButton(CommonConfig.ButtonType.GreenButtonB);
				return true;
			}
			mPBtnSpin.SwithButton(CommonConfig.ButtonType.PurpleButtonB);
			mTxtSpinQuantity.SetActive(value: false);
			return false;
		}

		/// <summary>
		/// A change in gems can change whether the price is payable, so the same check pair runs
		/// here.
		/// </summary>
		private void onGemChanged(GemChangeEvent e)
		{
			if (!checkFreeSpin())
			{
				checkPrice();
			}
		}

		/// <summary>
		/// Swaps the price box for the waiting box and disables the button while a spin is running.
		/// The button colour is switched only when a spin starts.
		/// </summary>
		private void spinning(bool value)
		{
			mIsSpinning = value;
			mPriceBox.SetActive(!value);
			mWaitingBox.SetActive(value);
			mPBtnSpin.ActiveButton(!value);
			if (value)
			{
				mPBtnSpin.SwitchButtonColor(!value);
			}
		}

		/// <summary>
		/// Stops any running poll loop before starting a new one, so only one loop runs at a time.
		/// </summary>
		private void updateCoutdown()
		{
			if (mUpdateCoroutine != null)
			{
				StopCoroutine(mUpdateCoroutine);
			}
			mUpdateCoroutine = StartCoroutine(iECustomUpdate());
		}
	}
}
