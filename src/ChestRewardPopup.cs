/*
 * Plays the chest-opening sequence that reveals the rewards in a list one at a time. setInfo must
 * run first: it hides the info boxes, flies the chest to mChestPoint2 and opens it, then calls
 * openChest for the first reward. Each later button tap calls openChest again, which uses
 * mRewardsCount as the index of the next reward and hides the panel once the list is used up.
 * mCanOpenNextReward blocks taps until a chest animation callback sets it again. Hero rewards fill
 * a rank bar in a coroutine, with a tap-to-continue showcase at each rank-up. Currency, item and
 * costume rewards show a card straight away.
 */
namespace IdleDefense
{
	using UnityEngine;
	using System.Collections;
	using System;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using ralderix;
	using Utilities.Common;

	public class ChestRewardPopup : BasePanel
	{
		//비하인드 정보
		[Header("* Config")]
		/// <summary>
		/// 비하인드 셋팅 
		/// </summary>
		[SerializeField]
		private GameObject mInfoBox;
		/// <summary>
		/// Pooled cards taken with Obtain and returned with Free. When the next reward is shown,
		/// every active card moves into mRewardsAligner at 0.6 scale, so earlier rewards stay in
		/// view as a row.
		/// </summary>
		[SerializeField]
		private List<AnimatedRewardDisplay> mRewardCards;

		[SerializeField]
		private HorizontalAlignmentUI mRewardsAligner;

		//비하인드 정보 (히어로 보상)
		[Header("* Reward info (Hero)")]
		/// <summary>
		/// 비하인드 정보 (히어로 보상)
		/// </summary>
		[SerializeField]
		private GameObject mHeroInfoBox;


		[SerializeField]
		private Text mTxtRewardName;

		[SerializeField]
		private Text mTxtBarValue;
		[SerializeField]
		private Image mImgProcessBorder;
		[SerializeField]
		private Image mImgProcessValue;
		[SerializeField]
		private Text mTxtProcessValue;
		[SerializeField]
		private Transform mChest;

		[SerializeField]
		private Button mBtnGetReward;
		[SerializeField]
		private Sprite normalBarSprite;
		[SerializeField]
		private Sprite rareBarSprite;
		[SerializeField]
		private Sprite epicBarSprite;

		[SerializeField]
		private GameObject mCharacterShow;
		[SerializeField]
		private Text mTxtRankUpHP;
		[SerializeField]
		private Text mTxtRankUpAtk;
		[SerializeField]
		private Image mImgSkillIcon;

		//비하인드 정보 (재화 보상)
		[Header("* Reward info (Currency)")]
		/// <summary>
		/// 비하인드 정보 (재화 보상)
		/// </summary>
		[SerializeField]
		private GameObject mCurrencyInfoBox;

		//비하인드 정보 (아이템/파워업 보상)
		[Header("* Reward info (Power Up/Item)")]
		/// <summary>
		/// 비하인드 정보 (아이템/파워업 보상)
		/// </summary>
		[SerializeField]
		private GameObject mOtherInfoBox;

		//FX
		[Header("* FX")]
		[SerializeField]
		private Transform mChestPoint1;
		[SerializeField]
		private Transform mChestPoint2;

		//Animation chest
		[SerializeField]
		private ChestAnimation mChestAnimation;

		[SerializeField]
		private Image mImgProcessBarBloom;

		/// <summary>
		/// Only the chest animation callbacks set this to true. openChest clears it, so taps made
		/// while an animation plays are ignored.
		/// </summary>
		private bool mCanOpenNextReward;
		/// <summary>
		/// Index of the next reward in mRewardsWillShow. It also goes up on the final accepted call
		/// that hides the panel.
		/// </summary>
		private int mRewardsCount;
		/// <summary>
		/// LeanTween ids started for the current reward. showReward cancels and clears them before
		/// the next reward begins.
		/// </summary>
		private List<int> leanIds = new List<int>();
		private Coroutine mProcessCoroutine;
		/// <summary>
		/// FX started by CanvasFX for a currency reward. It is stopped and disabled on the next
		/// openChest or when the panel is disabled.
		/// </summary>
		private CustomFX mCustomFX;

		/// <summary>
		/// Holds the bar's current count. Its change callback plays the bar-run sound as
		/// updateProgress feeds it tween values.
		/// </summary>
		private ObservedValue<int> mObservedProgress;
		private List<RewardWillShow> mRewardsWillShow;


		private int mChestType;
		private bool mIsFree;
		/// <summary>
		/// True while a character showcase is visible, so OnDisable can hide it if the panel closes
		/// mid-showcase.
		/// </summary>
		private bool mShowingModel;

		protected override void OnEnable()
		{
			// Closes the chest before onDidShow so every showing starts from a closed chest.
			mChestAnimation.close();
			onDidShow();
		}

		/// <summary>
		/// Returns all cards to the pool, stops any running currency FX, deactivates the cards, and
		/// tears down a showcase that was still open.
		/// </summary>
		protected override void OnDisable()
		{
			mRewardCards.Free();
			if (mCustomFX != null)
			{
				mCustomFX.stop();
				mCustomFX.enabled = false;
			}

			base.OnDisable();
			if (mRewardCards != null)
			{
				for (int i = 0; i < mRewardCards.Count; i++)
				{
					mRewardCards[i].SetActive(false);
				}
			}

			if (mShowingModel)
			{
				mCharacterShow.SetActive(false);
				CanvasFX.HideShowOffCharacter();
				mShowingModel = false;
			}
		}

		public override void initialize()
		{
			base.initialize();
			mType = PanelType.Popup;

			// The button only takes effect when mCanOpenNextReward is set.
			mBtnGetReward.onClick.AddListener(openChest);
			mRewardCards.Free();
		}

		/// <summary>
		/// A null pStartChestPoint makes the chest start at mChestPoint1. After the 0.25 s move and
		/// the open animation, the callback allows opening and shows the first reward immediately.
		/// There is no tap for it.
		/// </summary>
		public void setInfo(List<RewardWillShow> pRewardsWillShows, int pChestType, bool pIsFree, Transform pStartChestPoint)
		{
			mInfoBox.SetActive(false);
			mHeroInfoBox.SetActive(false);
			mCurrencyInfoBox.SetActive(false);
			mOtherInfoBox.SetActive(false);

			this.mRewardsWillShow = pRewardsWillShows;
			this.mRewardsCount = 0;
			this.mIsFree = pIsFree;
			this.mChestType = pChestType;

			mChestAnimation.setType(pChestType);
			mChestAnimation.close();
			if (pStartChestPoint != null)
				mChest.transform.position = pStartChestPoint.transform.position;
			else
				mChest.transform.position = mChestPoint1.transform.position;

			LeanTween.move(mChest.gameObject, mChestPoint2, 0.25f).setOnComplete(delegate ()
			{
				SoundManager.PlayUISFX(SoundsCollection.KEY.open_chest);
				mChestAnimation.openChest(delegate ()
				{
					mCanOpenNextReward = true;
					openChest();
				});
			});
		}

		private void openChest()
		{
			if (!mCanOpenNextReward)
				return;
			if (mCustomFX != null)
			{
				mCustomFX.stop();
				mCustomFX.enabled = false;
			}
			mCanOpenNextReward = false;
			// Example with 3 rewards: calls with count 0, 1 and 2 show rewards. The call with
			// count 3 closes the chest and hides the panel.
			if (mRewardsCount >= mRewardsWillShow.Count)
			{
				mChestAnimation.close();
				hidePanel();
			}
			else
			{
				showReward();
				// Only this callback re-allows taps. The hero and costume coroutines do not hold
				// it back, so a tap can start the next reward while they still run.
				mChestAnimation.contChest(delegate ()
				{
					mCanOpenNextReward = true;
				});
			}
			// Incremented after showReward, because showReward reads the current value as its
			// index.
			mRewardsCount++;
		}

		private void showReward()
		{
			// Cancels tweens left from the previous hero reward so they stop writing to the shared
			// bar.
			foreach (int leanId in leanIds)
			{
				LeanTween.cancel(leanId);
			}
			leanIds.Clear();
			for (int j = 0; j < mRewardCards.Count; j++)
			{
				if (mRewardCards[j].gameObject.activeSelf)
				{
					mRewardCards[j].transform.SetParent(mRewardsAligner.transform);
					mRewardCards[j].transform.localScale = Vector2.one * 0.6f;
				}
			}
			mRewardsAligner.AlignByTweener();
			// The bloom is made visible but fully transparent. iEPlayRankUpFX later fades it in
			// through FXController.
			mImgProcessBarBloom.SetActive(true);
			Color ClearWhite = Color.white;
			ClearWhite.a = 0f;
			mImgProcessBarBloom.color = ClearWhite;

			mInfoBox.SetActive(true);
			mHeroInfoBox.SetActive(false);
			mCurrencyInfoBox.SetActive(false);
			mOtherInfoBox.SetActive(false);
			SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
			RewardWillShow reward = mRewardsWillShow[mRewardsCount];
			// Reward types not listed here show only the empty info box, with no card.
			switch (reward.rewardType)
			{
				case 4:
				case 5:
				case 6:
				case 7:
					// Stops a hero coroutine still running from a previous reward so that two
					// coroutines never drive the same bar.
					if (mProcessCoroutine != null)
						StopCoroutine(mProcessCoroutine);
					mProcessCoroutine = StartCoroutine(iEProcessRewardHero(reward));

					break;
				case 3:
				case 8:
					processRewardItemOrPowerUp(reward);
					break;
				case 25:
					processRewardCostume(reward);
					break;
				case 1:
				case 2:
				case 11:
				case 21:
					processCurrencyReward(reward);
					break;
			}
		}

		private IEnumerator iEProcessRewardHero(RewardWillShow reward)
		{
			// The bar starts at preAmountStr out of the target for preLevel. Each time the
			// remaining reward amount reaches the target, it tweens to full, plays a rank-up and
			// restarts at zero with the next rank's target. The leftover amount is tweened last.
			AnimatedRewardDisplay rewardView = GetRewardDisplay();
			mHeroInfoBox.SetActive(true);

			AlliesGroup alliesGroup = GameData.getInstance().getAlliesGroup();
			CharacterData characterData = alliesGroup.getUnitById(reward.rewardId);

			rewardView.transform.localPosition = Vector2.zero;
			rewardView.transform.rotation = Quaternion.identity;

			rewardView.show(characterData.getUnlockedIcon(), (int)reward.rewardAmount);

			switch (characterData.getRarity())
			{
				case (int)CharacterConfig.Rarity.NORMAL:
					mImgProcessValue.color = Utils.hexToColor("57D2FFFF");
					mImgProcessBorder.sprite = normalBarSprite;
					break;
				case (int)CharacterConfig.Rarity.RARE:
					mImgProcessValue.color = Utils.hexToColor("E84FFFFF");
					mImgProcessBorder.sprite = rareBarSprite;
					break;
				case (int)CharacterConfig.Rarity.EPIC:
					mImgProcessValue.color = Utils.hexToColor("F6C547FF");
					mImgProcessBorder.sprite = epicBarSprite;
					break;
			}
			int currentRank = reward.preLevel;
			// int.Parse throws if preAmountStr is not a plain integer.
			int currentCollected = int.Parse(reward.preAmountStr);
			int nextTarget = characterData.getNextTargetOfRank(currentRank);
			// With preLevel 0, the bar shows rank 1, and the first rank-up adds the offset so it
			// lands on rank 2, the same as starting from rank 1. Later rank-ups add exactly one.
			int offsetRank = currentRank == 0 ? 1 : 0;
			mTxtBarValue.text = formatRank(currentRank + offsetRank);
			// Example: 3 collected of a target of 10 gives a fill of 0.3.
			mImgProcessValue.fillAmount = (float)currentCollected / nextTarget;
			mTxtProcessValue.text = string.Format("{0}/{1}", currentCollected, nextTarget);
			mTxtRewardName.text = characterData.getName();

			mObservedProgress = new ObservedValue<int>(currentCollected);
			mObservedProgress.onValueChange = delegate ()
			{
				SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade_bar_run);
			};
			int rewardQuantity = (int)reward.rewardAmount;

			// Example: collected 8, target 10, amount 15. The first pass tweens 8→10 and ranks up,
			// leaving 13 at 0/next target. If that target is 20, the loop ends and the final tween
			// runs 0→13.
			while (rewardQuantity + currentCollected >= nextTarget)
			{
				bool wait = true;
				int leanId = LeanTween.value(currentCollected, nextTarget, GetTimeTween(nextTarget - currentCollected))
				.setOnUpdate(delegate (float increaseValue)
				{
					updateProgress(increaseValue, nextTarget);
				}).setOnComplete(delegate ()
				{
					wait = false;
				}).id;
				leanIds.Add(leanId);

				// Yields one frame at a time until the tween's onComplete clears wait.
				while (wait)
				{
					yield return null;
				}

				currentRank++;
				currentRank += offsetRank;
				offsetRank = 0;
				mTxtBarValue.text = formatRank(currentRank);
				// Blocks until the showcase coroutine ends, which requires a tap.
				yield return StartCoroutine(iEPlayRankUpFX(characterData, currentRank, rewardView));

				rewardQuantity -= (nextTarget - currentCollected);
				currentCollected = 0;
				nextTarget = characterData.getNextTargetOfRank(currentRank);
				mTxtProcessValue.text = string.Format("{0}/{1}", 0, nextTarget);
			}

			// Whatever is below the new target is animated without a rank-up. Nothing runs when
			// the amount ran out exactly.
			if (rewardQuantity > 0)
			{
				bool wait = true;
				int leanId = LeanTween.value(currentCollected, currentCollected + rewardQuantity, GetTimeTween(rewardQuantity))
				.setOnUpdate(delegate (float increaseValue)
				{
					updateProgress(increaseValue, nextTarget);
				}).setOnComplete(delegate ()
				{
					wait = false;
				}).id;
				leanIds.Add(leanId);
				while (wait)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// The tween's value is truncated for the text and the observed count, while the fill uses
		/// the exact fraction.
		/// </summary>
		private void updateProgress(double value, long target)
		{
			mTxtProcessValue.text = string.Format("{0}/{1}", (int)value, target);
			mImgProcessValue.fillAmount = (float)(value / target);
			mObservedProgress.Value = (int)value;
		}

		/// <summary>
		/// 0.1 s per unit, capped at 0.7 s, then divided by the chest animation's timeScale.
		/// Example with timeScale 1: 5 units take 0.5 s, and 20 units take 0.7 s.
		/// </summary>
		private float GetTimeTween(long value)
		{
			float time = value * 0.1f;
			return time > 0.7f ? 0.7f / mChestAnimation.timeScale : time / mChestAnimation.timeScale;
		}

		private void processCurrencyReward(RewardWillShow reward)
		{
			// Types 11, 1 and 21 start a coin-style FX showing the amount formatted by formatUnit.
			// The FX is kept in mCustomFX so the next openChest stops it. Types 2 and 9 only log.
			AnimatedRewardDisplay rewardView = GetRewardDisplay();
			rewardView.show(LogicGeneral.getRewardIcon(reward.rewardType), (int)reward.rewardAmount);
			mCurrencyInfoBox.SetActive(true);
			switch (reward.rewardType)
			{
				case 2:
					Debug.Log("Gold not available yet!");
					break;
				case 11:
					mCustomFX = CanvasFX.playGoldFX(transform.position, LogicGeneral.formatUnit(reward.rewardAmountStr, 3));
					break;
				case 1:
					mCustomFX = CanvasFX.playGemFX(transform.position, LogicGeneral.formatUnit(reward.rewardAmountStr, 3));
					break;
				case 21:
					mCustomFX = CanvasFX.playCrytalFX(transform.position, LogicGeneral.formatUnit(reward.rewardAmountStr, 3));
					break;
				case 9:
					Debug.Log("Rune not available yet!");
					break;
			}
		}

		/// <summary>
		/// Takes a pooled card under mInfoBox at full scale. showReward shrinks it to 0.6 once the
		/// next reward moves it into the row.
		/// </summary>
		private AnimatedRewardDisplay GetRewardDisplay()
		{
			AnimatedRewardDisplay rewardView = mRewardCards.Obtain(mInfoBox.transform);
			rewardView.transform.localScale = Vector2.one;
			rewardView.SetActive(true);
			return rewardView;
		}

		private void processRewardItemOrPowerUp(RewardWillShow reward)
		{
			// Type 8 looks up the power-up's icon. Type 3 looks up the item's icon and also passes
			// reward.itemDic to the new-items notification.
			AnimatedRewardDisplay rewardView = GetRewardDisplay();
			mOtherInfoBox.SetActive(true);
			if (reward.rewardType == 8)
			{
				PowerUpGroup powerUpGroup = GameData.getInstance().getPowerUpGroup();
				PowerUpData powerUp = powerUpGroup.getPowerUpById(reward.rewardId);
				rewardView.transform.localPosition = Vector2.zero;
				rewardView.transform.rotation = Quaternion.identity;
				rewardView.show(powerUp.getIcon(), (int)reward.rewardAmount);
			}
			else if (reward.rewardType == 3)
			{
				ItemAtt itemAtt = GameData.getInstance().getItemAtt(reward.rewardId);
				MenuUI.instance.showNewItemsNotification(reward.itemDic);
				rewardView.transform.localPosition = Vector2.zero;
				rewardView.transform.rotation = Quaternion.identity;
				rewardView.show(itemAtt.getIcon(), (int)reward.rewardAmount);
			}
		}

		private string formatRank(int rank)
		{
			// Clamps to at least 1, so rank 0 displays as "1".
			return Utils.formatString("{0}", MathUtils.max(1, rank));
		}

		/// <summary>
		/// Runs at each rank-up: highlights the bloom for 0.7 s, fires the card FX after 0.35 s and
		/// fills the stat and skill texts. After 0.15 s it shows the character, and after 1.25 s
		/// more it waits for a tap. It then hides the character and resets the bar to 0 of the new
		/// target.
		/// </summary>
		private IEnumerator iEPlayRankUpFX(CharacterData pData, int pRank, AnimatedRewardDisplay pRewardDisplay)
		{
			SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);

			int leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f);
			leanIds.Add(leanId);


			yield return new WaitForSeconds(0.35f);

			pRewardDisplay.playRankUpFx();

			mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));

			// HP and attack show the same percentage.
			mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));

			// check new skill
			SkillData newSkill = getNewSkill(pData, pRank);

			if (newSkill != null)
			{
				mImgSkillIcon.transform.parent.SetActive(true);
				mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(newSkill.getSkillIconName());
			}
			else
			{
				mImgSkillIcon.transform.parent.SetActive(false);
			}

			yield return new WaitForSeconds(0.15f);

			mCharacterShow.SetActive(true);

			CanvasFX.PlayShowOffCharacter(AssetsCollection.instance.GetHeroAnimaAsset(pData.getId()), pRank.ToString());

			mShowingModel = true;

			// Taps made in the first 1.25 s of the showcase are not checked, so they cannot
			// dismiss it.
			yield return new WaitForSeconds(1.25f);

			while (!checkTap())
			{
				yield return null;
			}

			mCharacterShow.SetActive(false);

			CanvasFX.HideShowOffCharacter();

			mShowingModel = false;

			int nextTarget = pData.getNextTargetOfRank(pRank);
			mTxtBarValue.text = formatRank(pRank);
			updateProgress(0, nextTarget);

			yield return new WaitForSeconds(0.35f);
		}

		/// <summary>
		/// Checks the tap.
		/// </summary>
		/// <returns><c>true</c>, if tap was checked, <c>false</c> otherwise.</returns>
		internal bool checkTap()
		{
			// Returns true only if a touch began this frame. Only touch input is read.
			for (int i = 0; i < Input.touchCount; ++i)
			{
				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the rank up value.
		/// </summary>
		/// <returns>The rank up value.</returns>
		/// <param name="pRank">P rank.</param>
		protected string getRankUpValue(int pRank)
		{
			// The power is truncated to an int before multiplying by 100. Rank 3 gives 1.5² = 2.25
			// → 2 → "200", and rank 1 gives "100".
			return LogicGeneral.formatUnit(((int)Mathf.Pow(1.5f, (pRank - 1)) * 100).ToString(), 3);
		}

		/// <summary>
		/// Gets the new skill.
		/// </summary>
		/// <returns>The new skill.</returns>
		/// <param name="pRank">P rank.</param>
		protected SkillData getNewSkill(CharacterData pCharacterData, int pRank)
		{
			HeroSkill heroSkill = pCharacterData.getSkillData();
			// Checks skill indices 0 to 2 and returns the first whose unlock rank equals pRank.
			// Returns null if none matches.
			for (int i = 0; i < 3; i++)
			{
				SkillData skill = heroSkill.getSkillByIndex(i);
				var tRank = skill.getRankToUnlock();
				if (tRank == pRank)
				{
					return skill;
				}
			}
			return null;
		}


		protected override void showPanel()
		{
			onDidShow();
		}

		public override void hidePanel()
		{
			// Closes the chest before the base hide so the next showing starts closed.
			mChestAnimation.close();
			base.hidePanel();
		}

		protected override void onDidHide()
		{
			base.onDidHide();

			// Only after a free chest of type 0 does the player-tracking group get asked whether
			// to show the review request.
			if (mChestType == 0 && mIsFree && GameData.getInstance().playTrackingGroup.ShouldShowReivew())
			{
				MenuUI.instance.showReviewRequestPopup();
			}
		}

		private void processRewardCostume(RewardWillShow reward)
		{
			// This coroutine is not stored in mProcessCoroutine, so showReward does not stop it.
			StartCoroutine(iEPlayUnlockCostumeFX(reward));
		}

		IEnumerator iEPlayUnlockCostumeFX(RewardWillShow reward)
		{
			// Shows the skin card and a showcase labelled with the skin name, then waits for a tap
			// before hiding the showcase.
			SkinData skinData = GameData.getInstance().skinsGroup.GetSkin(reward.rewardId);
			AnimatedRewardDisplay rewardView = GetRewardDisplay();
			rewardView.show(skinData.GetSkinIcon(), (int)reward.rewardAmount, 0, true);
			CanvasFX.PlayShowOffCharacter(AssetsCollection.instance.GetHeroAnimaAsset(skinData.baseData.characterId), skinData.baseData.skinName, true);

			mShowingModel = true;

			while (!checkTap())
			{
				yield return null;
			}

			CanvasFX.HideShowOffCharacter();

			mShowingModel = false;

			yield return new WaitForSeconds(0.35f);
		}
	}
}
