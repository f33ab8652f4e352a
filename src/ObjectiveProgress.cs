/*
 * Renders one row of the objectives list from an ObjectiveData and lets the player claim its
 * reward. The owning panel calls setUp once to store itself and wire the claim button. After that,
 * show or SetInfo binds a data object and subscribes to its onProgressChanged, so each change
 * reruns updateInfo. updateInfo rebuilds the background, reward icon, texts, progress bar, claim
 * button and status icon from scratch. Pressing claim plays a reward particle effect, may play a
 * slide animation through a clone row from the panel, and then calls claim on the data. setUp must
 * precede SetInfo, which reads the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Utilities.Common;

namespace IdleDefense
{
	public class ObjectiveProgress : MonoBehaviour
	{
		[Header("* Interact")]
		[SerializeField] private Image mImgBackground;
		/// <summary>
		/// Rows are striped by index: even indices get mDarkColor and odd ones get mLightColor.
		/// </summary>
		[SerializeField] private Color mDarkColor;
		[SerializeField] private Color mLightColor;

		[Header("* Info")]
		[SerializeField] private Image mIcon;
		[SerializeField] private Text mTxtTitle;
		[SerializeField] private Text mTxtDescription;
		[SerializeField] private Image mImgRewardCurrency;
		[SerializeField] private Text mTxtRewardCurrency;
		[SerializeField] private Image mImgRewardIcon;
		[SerializeField] private Button mBtnClaim;
		[SerializeField] private Text mTxtRewardDes;
		[SerializeField] private Animator mAnimatorButton;

		[Header("* Process")]
		[SerializeField] private Image mNonProcessBar;
		[SerializeField] private Image mProcessBar;
		[SerializeField] private Text mTxtCompleted;
		[SerializeField] private Image mImgProgressValue;
		[SerializeField] private Text mTxtProgress;
		[SerializeField] private ProcessBarFX mProcessFX;

		private ObjectiveData mObjectiveData;
		/// <summary>
		/// Tells which list the row belongs to, compared with ObjectivePanel.TYPE_ACHIEVE,
		/// TYPE_DAILY and TYPE_MILESTONE; it also picks the status icon and hides the claim button
		/// for milestones.
		/// </summary>
		private int mType;
		/// <summary>
		/// Position of the row's data in its list. It drives the background parity and, together
		/// with mType, lets SetInfo skip rebinds that change nothing.
		/// </summary>
		private int mIndex;
		private ObjectivePanel mObjectivePanel;
		/// <summary>
		/// True while PlayClaimFX's slide runs; btnClaim_Pressed ignores presses until the clone's
		/// tween completes.
		/// </summary>
		private bool mPlayingFX;

		void Start()
		{

		}

		private void OnDisable()
		{
			// Unsubscribing keeps a disabled row from rebuilding on progress changes; show
			// subscribes again the next time it binds data.
			if (mObjectiveData != null)
			{
				mObjectiveData.onProgressChanged -= onProgressChanged;
			}
		}

		internal void setUp(ObjectivePanel pObjectivePanel)
		{
			this.mObjectivePanel = pObjectivePanel;
			// Clearing first keeps repeated setUp calls from stacking several btnClaim_Pressed
			// handlers on one button.
			mBtnClaim.onClick.RemoveAllListeners();
			mBtnClaim.onClick.AddListener(btnClaim_Pressed);
		}

		internal void show(ObjectiveData pObjecitveData, int pIndex, int pType)
		{
			// Detaching from the previously bound data keeps a recycled row from also refreshing
			// on the old objective's changes.
			if (mObjectiveData != null)
			{
				mObjectiveData.onProgressChanged -= onProgressChanged;
			}

			this.mObjectiveData = pObjecitveData;
			this.mIndex = pIndex;
			this.mType = pType;
			this.mPlayingFX = false;
			mObjectiveData.onProgressChanged += onProgressChanged;
			updateInfo();
		}

		internal void SetInfo(int pIndex, int pType, bool pForceRefresh = false)
		{
			// Pooled rows are rebound on every scroll event, so an unchanged index and type
			// returns early. pForceRefresh bypasses this check, as the scroll view does during
			// setup, when the stored index and type may already match.
			if (pType == mType && pIndex == mIndex && !pForceRefresh)
			{
				return;
			}
			// Fetches the data through the panel, so setUp must have run first.
			ObjectiveData data = mObjectivePanel.getObjectiveData(pIndex, pType);
			show(data, pIndex, pType);
		}

		internal int getIndex()
		{
			return mIndex;
		}

		internal ObjectiveData getData()
		{
			return mObjectiveData;
		}

		internal int getType()
		{
			return mType;
		}

		/// <summary>
		/// Detaches the row from its data and from the claim button, so it stays inert until setUp
		/// and show are called again.
		/// </summary>
		internal void removeEvents()
		{
			if (mObjectiveData != null)
			{
				mObjectiveData.onProgressChanged -= onProgressChanged;
			}
			mBtnClaim.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Runs on each bind and each progress change, so every widget it may turn on is reset
		/// before being set again.
		/// </summary>
		private void updateInfo()
		{
			// Example: index 3 gets the light colour and index 4 the dark one.
			if (mIndex % 2 == 0)
			{
				mImgBackground.color = mDarkColor;
			}
			else
			{
				mImgBackground.color = mLightColor;
			}

			// Hides both reward displays and clears any grey material; the switch below turns on
			// only the display that fits the reward type.
			mTxtRewardCurrency.transform.parent.gameObject.SetActive(false);
			mImgRewardIcon.gameObject.SetActive(false);
			mImgRewardIcon.material = null;
			mTxtRewardDes.SetActive(false);

			int mRewardId = mObjectiveData.rewardId;
			int mRewardAmount = mObjectiveData.getRewardAmount();
			int mRewardType = mObjectiveData.rewardType;

			GameData mGameData = GameData.getInstance();
			AlliesGroup mAlliesGroup = mGameData.getAlliesGroup();

			bool mIsFinished = mObjectiveData.isFinished();

			int mTarget = mObjectiveData.getCurrentTarget();

			#region REWARD
			// Currency rewards show an amount with a currency icon, and other types show a single
			// icon. While shouldDisplay is false, the reward is shown as the lock icon instead.
			switch (mRewardType)
			{
				case (int)RewardTypeEnum.GEM:
					{
						if (!mObjectiveData.shouldDisplay())
						{
							mImgRewardIcon.gameObject.SetActive(true);
							// The null sprite is never shown: shouldDisplay is false here, so
							// setRewardIcon puts the lock icon in its place.
							setRewardIcon((Sprite)null);
						}
						else
						{
							mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
							mTxtRewardCurrency.text = mRewardAmount.ToString();
							mImgRewardCurrency.sprite = SpritesCollection.instance.GetCommonIcon("iconGem");
							mTxtRewardCurrency.color = Utils.hexToColor("E880FFFF");
						}
					}
					break;
				case (int)RewardTypeEnum.GOLD:
					{
						if (!mObjectiveData.shouldDisplay())
						{
							mImgRewardIcon.gameObject.SetActive(true);
							setRewardIcon((Sprite)null);
						}
						else
						{
							mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
							mTxtRewardCurrency.text = LogicGeneral.formatUnit(mRewardAmount.ToString());
							mImgRewardCurrency.sprite = SpritesCollection.instance.GetCommonIcon("iconGold");
							mTxtRewardCurrency.color = Utils.hexToColor("FFB800FF");
						}
					}
					break;

				case (int)RewardTypeEnum.RUNE:
					{
						if (!mObjectiveData.shouldDisplay())
						{
							mImgRewardIcon.gameObject.SetActive(true);
							setRewardIcon((Sprite)null);
						}
						else
						{
							mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
							mTxtRewardCurrency.text = mRewardAmount.ToString();
							mImgRewardCurrency.sprite = SpritesCollection.instance.GetCommonIcon("iconFood");
							mTxtRewardCurrency.color = Utils.hexToColor("67E8FBFF");
						}
					}
					break;

				case (int)RewardTypeEnum.CHEST:
					{
						mImgRewardIcon.gameObject.SetActive(true);
						// Chest ids other than the three known ones fall back to the wooden chest
						// icon.
						if (mRewardId == (int)ChestType.WOODEN)
						{
							setRewardIcon("iconChestWooden");
						}
						else if (mRewardId == (int)ChestType.SILVER)
						{
							setRewardIcon("iconChestSilver");
						}
						else if (mRewardId == (int)ChestType.GOLDEN)
						{
							setRewardIcon("iconChestGolden");
						}
						else
						{
							setRewardIcon("iconChestWooden");
						}
					}
					break;
				case (int)RewardTypeEnum.ITEM:
					{
						mImgRewardIcon.gameObject.SetActive(true);
						// An id of -1 stands for no specific item, so a generic item icon is used.
						if (mRewardId == -1)
						{
							setRewardIcon("reward_item");
						}
						else
						{
							ItemAtt item = mGameData.getItemAtt(mRewardId);
							if (item != null)
							{
								setRewardIcon(item.getIcon());
							}
						}
					}
					break;
				case (int)RewardTypeEnum.CARD:
				case (int)RewardTypeEnum.CARD_RARE:
				case (int)RewardTypeEnum.CARD_EPIC:
				case (int)RewardTypeEnum.SPECIAL_CARD:
				case (int)RewardTypeEnum.CARD_UPGRADE:
					{
						mImgRewardIcon.gameObject.SetActive(true);
						// An id of -1 gives a generic icon per card rarity; types that have no
						// such icon get a placeholder and a log message.
						if (mRewardId == -1)
						{
							if (mRewardType == (int)RewardTypeEnum.CARD)
							{
								setRewardIcon("reward_normal_card");
							}
							else if (mRewardType == (int)RewardTypeEnum.CARD_RARE)
							{
								setRewardIcon("reward_rare_card");
							}
							else if (mRewardType == (int)RewardTypeEnum.CARD_EPIC)
							{
								setRewardIcon("reward_epic_card");
							}
							else
							{
								setRewardIcon("square32");
								Debug.Log("this type does not have icon yet!");
							}
						}
						else
						{
							CharacterData cd = mAlliesGroup.getCharacterById(mRewardId);
							if (cd != null)
							{
								setRewardIcon(cd.getUnlockedIcon());
								// The character icon stays greyed out until the objective is
								// finished.
								if (mIsFinished)
								{
									mImgRewardIcon.material = null;
								}
								else
								{
									mImgRewardIcon.material = AssetsCollection.instance.greyCoatMat;
								}
							}
						}
					}
					break;
				case (int)RewardTypeEnum.HERO_UPGRADE:
					{
						mImgRewardIcon.gameObject.SetActive(true);
						if (mRewardId == -1)
						{
							setRewardIcon("BgLock");
							Debug.Log("this type does not have icon yet!");
						}
						else
						{
							CharacterData cd = mAlliesGroup.getCharacterById(mRewardId);
							if (cd != null)
							{
								// Hero upgrade icons get the grey material whatever the progress.
								mImgRewardIcon.material = AssetsCollection.instance.greyCoatMat;
								setRewardIcon(cd.getUnlockedIcon());
							}
						}
					}
					break;
				case (int)RewardTypeEnum.POWER_UP:
					{
						mImgRewardIcon.SetActive(true);
						if (mRewardId == -1)
						{
							setRewardIcon("square32");
							Debug.Log("this type does not have icon yet!");
						}
						else
						{
							PowerUpGroup pupGroup = mGameData.getPowerUpGroup();
							PowerUpData pupData = pupGroup.getPowerUpById(mRewardId);
							if (pupData != null)
							{
								setRewardIcon(pupData.getIcon());
							}
							else
							{
								setRewardIcon("square32");
							}
						}
					}
					break;
				case (int)RewardTypeEnum.RANDOM_CARD:
					{
						mImgRewardIcon.SetActive(true);
						setRewardIcon("iconLuckySpin");
					}
					break;
				case (int)RewardTypeEnum.BOSS_MODE:
					{
						mImgRewardIcon.SetActive(true);
						setRewardIcon("iconUnlockBossMode");
					}
					break;
				case (int)RewardTypeEnum.ITEM_PLUSSLOT:
					mImgRewardIcon.SetActive(true);
					setRewardIcon("iconPlusSlot");
					break;
				case (int)RewardTypeEnum.EMERALD:
					{
						if (!mObjectiveData.shouldDisplay())
						{
							mImgRewardIcon.gameObject.SetActive(true);
							setRewardIcon((Sprite)null);
						}
						else
						{
							mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
							mTxtRewardCurrency.text = LogicGeneral.formatUnit(mRewardAmount.ToString());
							mImgRewardCurrency.sprite = SpritesCollection.instance.GetRewardIcon("iconEmerald");
							mTxtRewardCurrency.color = Utils.hexToColor("33FF00FF");
						}
					}
					break;
				case (int)RewardTypeEnum.QUICK_ASCENSION:
					{
						mImgRewardIcon.SetActive(true);
						setRewardIcon("iconQuickAscension");
					}
					break;
				case (int)RewardTypeEnum.ARTIFACT_BOX:
					{
						mImgRewardIcon.SetActive(true);
						// These two cases assign the sprite directly rather than through
						// setRewardIcon, so they repeat the lock check here.
						if (!mObjectiveData.shouldDisplay())
						{
							mImgRewardIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconLockReward");
						}
						else
						{
							mImgRewardIcon.sprite = SpritesCollection.instance.GetArtifactRarityBgIcon((int)ArtifactRarityEnum.RANDOM);
						}
					}
					break;
				case (int)RewardTypeEnum.OFFLINE_STAGE:
					{
						mImgRewardIcon.SetActive(true);
						if (!mObjectiveData.shouldDisplay())
						{
							mImgRewardIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconLockReward");
						}
						else
						{
							mImgRewardIcon.sprite = SpritesCollection.instance.GetRewardIcon("icon_OfflineRun");
						}
					}
					break;
			}
			#endregion

			#region DES
			mTxtDescription.text = mObjectiveData.getDescription();
			mTxtTitle.text = mObjectiveData.getName();
			#endregion

			#region PROCESS
			// Resets the fill to zero so that, when the bar is hidden, the icon choice below takes
			// the not-full branch.
			mImgProgressValue.fillAmount = 0f;
			mTxtCompleted.SetActive(false);
			mBtnClaim.SetActive(true);

			// Hidden objectives show the placeholder bar and a disabled claim button.
			if (!mObjectiveData.shouldDisplay())
			{
				mProcessBar.SetActive(false);
				mNonProcessBar.SetActive(true);
				enableButton(false);
			}
			else
			{
				mProcessBar.SetActive(true);
				mNonProcessBar.SetActive(false);
				mTxtProgress.text = mObjectiveData.getCurrentProgressText();
				mImgProgressValue.fillAmount = mObjectiveData.getCurrentProgress();
				mImgProgressValue.transform.parent.gameObject.SetActive(true);
				// The claim button turns on only when progress is full and the reward has not been
				// taken yet.
				if (mImgProgressValue.fillAmount >= 1f && !mObjectiveData.isFinished())
				{
					enableButton(true);
				}
				else
				{
					enableButton(false);
				}

				// A finished objective swaps the bar and button for the completed text. This runs
				// after enableButton, so it overrides the button state set there.
				if (mObjectiveData.isFinished())
				{
					mImgProgressValue.transform.parent.gameObject.SetActive(false);
					mTxtCompleted.SetActive(true);
					mBtnClaim.SetActive(false);
				}
			}
			#endregion

			string mIconName = string.Empty;
			// The status icon depends on the fill set above. Achievements use a numbered icon from
			// the current target: target 3 shows iconAchievement3 when full and iconAchievement2
			// otherwise. Daily and milestone rows pick a 1 or 0 variant, and any other type passes
			// an empty name.
			switch (mType)
			{
				case ObjectivePanel.TYPE_ACHIEVE:
					{
						if (mImgProgressValue.fillAmount >= 1f)
						{
							mIconName = string.Format("iconAchievement{0}", mTarget);
						}
						else
						{
							mIconName = string.Format("iconAchievement{0}", mTarget - 1);
						}
					}
					break;
				case ObjectivePanel.TYPE_DAILY:
					{
						if (mImgProgressValue.fillAmount >= 1f)
						{
							mIconName = "iconDailyquest1";
						}
						else
						{
							mIconName = "iconDailyquest0";
						}
					}
					break;
				case ObjectivePanel.TYPE_MILESTONE:
					{
						if (mImgProgressValue.fillAmount >= 1f)
						{
							mIconName = "iconMilestone1";
						}
						else
						{
							mIconName = "iconMilestone0";
						}
					}
					break;
			}
			setCompleteIcon(mIconName);
		}

		/// <summary>
		/// Switches the claim button between its ready and disabled looks, which covers the bar FX,
		/// the animator, the sprite and the outline colour.
		/// </summary>
		private void enableButton(bool pValue)
		{
			// Milestone rows never show a claim button, whatever pValue is.
			if (mType == ObjectivePanel.TYPE_MILESTONE)
			{
				mBtnClaim.SetActive(false);
				return;
			}
			// Acting only when the state changes keeps repeated updateInfo calls from restarting
			// the FX and the animator.
			if (mBtnClaim.enabled != pValue)
			{
				mBtnClaim.enabled = pValue;
				if (pValue)
				{
					mProcessFX.activeFX(true);
					mAnimatorButton.enabled = true;
					mBtnClaim.GetComponent<Image>().sprite = SpritesCollection.instance.GetCommonIcon("btnGreenSquare");
					mBtnClaim.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
				}
				else
				{
					mProcessFX.activeFX(false);
					// Rebind resets the animator to its default pose before disabling it, so the
					// button is not left mid-animation.
					mAnimatorButton.Rebind();
					mAnimatorButton.enabled = false;
					mBtnClaim.GetComponent<Image>().sprite = SpritesCollection.instance.GetCommonIcon("btnGreenSquareDisable");
					mBtnClaim.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
				}
			}
		}

		private void setCompleteIcon(string pIconName)
		{
			mIcon.sprite = SpritesCollection.instance.GetCommonIcon(pIconName);
		}

		/// <summary>
		/// Both overloads replace the requested icon with the lock icon while shouldDisplay is
		/// false.
		/// </summary>
		private void setRewardIcon(string pIconName)
		{
			if (!mObjectiveData.shouldDisplay())
			{
				mImgRewardIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconLockReward");
			}
			else
			{
				mImgRewardIcon.sprite = SpritesCollection.instance.GetRewardIcon(pIconName);
			}
		}

		private void setRewardIcon(Sprite pIcon)
		{
			if (!mObjectiveData.shouldDisplay())
			{
				mImgRewardIcon.sprite = SpritesCollection.instance.GetRewardIcon("iconLockReward");
			}
			else
			{
				mImgRewardIcon.sprite = pIcon;
			}
		}

		private void onProgressChanged()
		{
			updateInfo();
		}

		/// <summary>
		/// Plays a reward effect chosen by reward type. It starts the slide animation when another
		/// target follows, then claims the reward and plays the reward sound.
		/// </summary>
		private void btnClaim_Pressed()
		{
			#region EXCEPTION REGION

			// Blocks claiming an objective that is already finished, and blocks repeated presses
			// while the slide animation runs.
			if (mObjectiveData.isFinished() || mPlayingFX)
				return;
			#endregion

			int rewardType = mObjectiveData.rewardType;
			switch (rewardType)
			{
				case (int)RewardTypeEnum.GEM:
					{
						CustomParticleFX fxGem = CanvasFX.playGemMinimalFX(mTxtRewardCurrency.transform.parent.position, string.Empty);
						// Each particle's travel time grows with its distance to the gem counter,
						// e.g. a distance of 5 gives 0.4 s. The counter's update is delayed by the
						// 0.3 s start plus that time, so the shown total changes as the particles
						// arrive.
						float mTimeMoveForEach = Vector2.Distance(fxGem.container.transform.position, mObjectivePanel.getGemHub().transform.position) * 0.08f;
						mObjectivePanel.getGemHub().setDelayUpdate(0.3f + mTimeMoveForEach);
						StartCoroutine(fxGem.iEmoveEmitsSeparately(mObjectivePanel.getGemHub().transform, 0.3f, mTimeMoveForEach, LeanTweenType.easeInCirc));
						// On arrival the particles are cleared and the counter's delay is reset to
						// zero.
						fxGem.onFinishedMovement = () =>
						{
							fxGem.clear();
							fxGem.stop();
							mObjectivePanel.getGemHub().setDelayUpdate(0f);
						};
						// Logs the claimed gem amount as an analytics event named after the list
						// it came from.
						switch (mType)
						{
							case ObjectivePanel.TYPE_MILESTONE:
								RFirebaseManager.LogEvent("total_gem_from_milestones", "total_gem", mObjectiveData.rewardAmount);
								break;
							case ObjectivePanel.TYPE_ACHIEVE:
								RFirebaseManager.LogEvent("total_gem_from_achievements", "total_gem", mObjectiveData.rewardAmount);
								break;
							case ObjectivePanel.TYPE_DAILY:
								RFirebaseManager.LogEvent("total_gem_from_daily_quests", "total_gem", mObjectiveData.rewardAmount);
								break;
						}
					}
					break;
				case (int)RewardTypeEnum.GOLD:
					{
						// Uses the same flight as gems, aimed at the gold counter, without
						// analytics.
						CustomParticleFX fxGold = CanvasFX.playGoldMinimalFX(mTxtRewardCurrency.transform.parent.position, string.Empty);
						float mTimeMoveForEach = Vector2.Distance(fxGold.container.transform.position, mObjectivePanel.getGoldHub().transform.position) * 0.08f;
						mObjectivePanel.getGoldHub().setDelayUpdate(0.3f + mTimeMoveForEach);
						StartCoroutine(fxGold.iEmoveEmitsSeparately(mObjectivePanel.getGoldHub().transform, 0.3f, mTimeMoveForEach, LeanTweenType.easeInCirc));
						fxGold.onFinishedMovement = () =>
						{
							fxGold.clear();
							fxGold.stop();
							mObjectivePanel.getGoldHub().setDelayUpdate(0f);
						};
					}
					break;
				case (int)RewardTypeEnum.RUNE:
					{
						CanvasFX.playRuneMinimalFX(mTxtRewardCurrency.transform.parent.position);
					}
					break;
				case (int)RewardTypeEnum.EMERALD:
					{
						CanvasFX.playCrytalMinimalFX(mTxtRewardCurrency.transform.parent.position, string.Empty);
					}
					break;
				// All other reward types get a generic star burst at the position of the reward
				// amount.
				default:
					CanvasFX.playStarMinimalFX(mTxtRewardCurrency.transform.parent.position);
					break;
			}

			// Checked before claim() so it reflects the state before claiming; the slide plays
			// only when the objective moves on to another target.
			if (mObjectiveData.hasNextTarget())
			{
				PlayClaimFX();
			}
			mObjectiveData.claim();
			SoundManager.getInstance().onRewardClaimed();
		}

		/// <summary>
		/// Slides a clone of the row out to the right by one row width while this row slides in
		/// from the left into its place. Both tweens take 1 s, start after a 0.25 s delay and use
		/// the same easing.
		/// </summary>
		private void PlayClaimFX()
		{
			mPlayingFX = true;

			RectTransform rect = GetComponent<RectTransform>();
			float width = rect.sizeDelta.x;

			// The clone comes from the panel and is hidden when its tween completes, which is also
			// where mPlayingFX is cleared.
			ObjectiveProgress clone = mObjectivePanel.CloneObj(this);
			clone.transform.position = transform.position;
			RectTransform cloneRect = clone.GetComponent<RectTransform>();
			const float DELAY_TIME = 0.25f;
			LeanTween.value(cloneRect.anchoredPosition.x, cloneRect.anchoredPosition.x + width, 1f)
				.setDelay(DELAY_TIME)
				.setEase(LeanTweenType.easeInOutCubic)
				.setOnUpdate((float val) =>
				{
					cloneRect.SetX(val);
				}).setOnComplete(() =>
				{
					mPlayingFX = false;
					clone.SetActive(false);
				});

			//bg
			rect.SetX(rect.anchoredPosition.x - width);
			// This row was just moved one width to the left, so the tween starts there and brings
			// it back to its original x.
			LeanTween.value(rect.anchoredPosition.x, rect.anchoredPosition.x + width, 1f)
				.setDelay(DELAY_TIME)
				.setEase(LeanTweenType.easeInOutCubic)
				.setOnUpdate((float val) =>
				{
					rect.SetX(val);
				});
		}
	}
}
