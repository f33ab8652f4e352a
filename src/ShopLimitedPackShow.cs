/*
 * Shows a limited-time shop pack and counts down to its expiry, with PackRewardShow drawing one
 * group of rewards. show sorts the rewards of the pack by numeric type into three lists and hands
 * each non-empty list to a matching PackRewardShow slot. It then sets the price, sale and
 * main-icon visibility and activates the object. Activation runs OnEnable, which starts a
 * once-per-second coroutine that reads server time and calls expire when time runs out, the deal
 * is over or no server time is available. The buy button hands the pack to the special pack popup
 * of the menu.
 */
using Utilities.Common;
using ralderix;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class LimitedPackShow : MonoBehaviour
    {
        [SerializeField] private List<PackRewardShow> mRewardsShow;
        [SerializeField] private Text mTxtName;
        [SerializeField] private Button mBtnBuy;

        [SerializeField] private Text mTxtExpiration;
        [SerializeField] private Text mTxtPrice;
        [SerializeField] private Text mTxtFakePrice;
        [SerializeField] private GameObject mSaleOffIcon;
        [SerializeField] private Image mImgMainRewardIcon;

        private ShopPackageData mPackData;
        private WaitForSeconds mWaitForUpdate = new WaitForSeconds(1f);
        
        /// <summary>
        /// Calls RServer.getCurrentTime on every access, so each countdown tick asks twice.
        /// </summary>
        DateTime? mSeverTime => RServer.getCurrentTime();

        #region UI Events
        private void Start()
        {
            mBtnBuy.onClick.AddListener(btnBuy_Pressed);
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Does nothing until show has set mPackData. Each enable starts a new countdown, and Unity
        /// stops coroutines when the object is deactivated.
        /// </summary>
        private void OnEnable()
        {
            if (mPackData != null)
            {
                mTxtExpiration.SetActive(true);
                StartCoroutine(iEUpdateStarterPack());
            }
        }

        #endregion

        public void show(ShopPackageData pData)
        {
            mPackData = pData;

            mTxtName.text = mPackData.idName > 0 ? Lang.get(mPackData.idName).ToUpper() : string.Empty;
            mTxtPrice.text = mPackData.displayPrice;
            mTxtFakePrice.text = mPackData.storeNonDiscountPrice;
            List<RewardWillShow> gems = new List<RewardWillShow>();
            List<RewardWillShow> consumable = new List<RewardWillShow>();
			List<RewardWillShow> equipment = new List<RewardWillShow>();
            mImgMainRewardIcon.sprite = null;
            // Rewards of types 4 to 7 go to the gems list, types 25, 1 and 21 to the consumable
            // list, and types 3 and 8 to the equipment list, while any other type is skipped. The
            // main icon ends up as the icon of the last reward of type 4 to 7 or 25 in list order,
            // or null if there is none.
            for (int i = 0; i < mPackData.rewards.Count; ++i)
            {
                int type = mPackData.rewards[i].rewardType;
                float amount = mPackData.rewards[i].rewardAmount;
                int rewardId = mPackData.rewards[i].rewardId;
                float bonusAmount = mPackData.rewards[i].bonusAmount;
				switch (mPackData.rewards[i].rewardType)
                {
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        gems.Add(new RewardWillShow(type, amount, rewardId, bonusAmount));
                        mImgMainRewardIcon.sprite = LogicGeneral.getRewardIcon(type, rewardId);
                        break;

                    case 25:
                        consumable.Add(new RewardWillShow(type, amount, rewardId, bonusAmount));
                        mImgMainRewardIcon.sprite = LogicGeneral.getRewardIcon(type, rewardId);
                        break;

                    case 1:
                    case 21:
                        consumable.Add(new RewardWillShow(type, amount, rewardId, bonusAmount));
                        break;
					case 3:
					case 8:
						equipment.Add(new RewardWillShow(type, amount, rewardId, bonusAmount));

						break;
                }
            }

            // mRewardsShow must hold at least three slots: index 0 for gems, 1 for consumables and
            // 2 for equipment. An empty group hides its slot.
            if (gems.Count > 0)
            {
                mRewardsShow[0].Initialize(gems);
                mRewardsShow[0].SetActive(true);
            }
            else
            {
                mRewardsShow[0].SetActive(false);
            }

            if (consumable.Count > 0)
            {
                mRewardsShow[1].Initialize(consumable);
                mRewardsShow[1].SetActive(true);
            }
            else
            {
                mRewardsShow[1].SetActive(false);
            }

			if (equipment.Count > 0)
			{
				mRewardsShow[2].Initialize(equipment);
				mRewardsShow[2].SetActive(true);
			}
			else
			{
				mRewardsShow[2].SetActive(false);
			}
			
			// If the object was inactive, this fires OnEnable, which now sees mPackData and starts
			// the countdown.
			gameObject.SetActive(true);

            if (mPackData.isOnSale)
            {
                mSaleOffIcon.SetActive(true);
                mTxtFakePrice.transform.parent.SetActive(true);
            }
            else
            {
                mSaleOffIcon.SetActive(false);
                mTxtFakePrice.transform.parent.SetActive(false);
            }


            // The sale icon can only stay visible for type 1 packs, since other types hide it here
            // after the sale check. Type 1 hides the main icon, and other types show it only when
            // a sprite was found.
            if (mPackData.type == 1)  // weekly pack
            {
                mImgMainRewardIcon.transform.parent.SetActive(false);
            }
            else
            {
                mImgMainRewardIcon.transform.parent.SetActive(mImgMainRewardIcon.sprite != null);
                mSaleOffIcon.SetActive(false);
            }
        }
        private void btnBuy_Pressed()
        {
            MenuUI.instance.showSpecialPackPopup(mPackData);
        }

        private IEnumerator iEUpdateStarterPack()
        {
            var oneSecond = new WaitForSeconds(1f);
            while (true)
            {
                if (mSeverTime != null)
                {
                    // Remaining time comes from the expiration of the pack against server time.
                    // The label updates while this is positive and outOfDeal is false.
                    double time = mPackData.getLeftTimeExpiration(mSeverTime.GetValueOrDefault());
                    
                    if (time > 0 && !mPackData.outOfDeal())
                    {
                        mTxtExpiration.SetActive(true);
                        mTxtExpiration.text = Utils.FormatTimeDayHHMMss((float)time, true);
                    }
                    else
                    {
                        mTxtExpiration.SetActive(false);
                        expire();
                        break;
                    }
                }
                else
                {
                    mTxtExpiration.SetActive(false);
                    expire();
                    break;
                }

                yield return oneSecond;
            }
        }

        /// <summary>
        /// Sets the label to Expired and asks the shop items group to recheck promotions, after
        /// which the coroutine stops.
        /// </summary>
        private void expire()
        {
            mTxtExpiration.text = "Expired";
            
            GameData.getInstance().shopItemsGroup.checkPromotion();
        }
    }

    /// <summary>
    /// Shows one reward group as a set of distinct icons with a single summed amount and an
    /// optional bonus line.
    /// </summary>
    public class PackRewardShow : MonoBehaviour
    {
        [SerializeField] Text mTxtAmount;
        [SerializeField] Text mTxtBonusAmount;

        private HorizontalOrVerticalLayoutGroup mVerticalGroup;
        [SerializeField] private List<Image> mImgIcons = new List<Image>();

        [SerializeField] private List<RewardWillShow> mShowList = new List<RewardWillShow>();

        public void Initialize(List<RewardWillShow> pShowList)
        {
            // Passing the same list instance again skips the rebuild, so changes made inside that
            // list are not redrawn.
            if (mShowList == pShowList) return;

            if (!mVerticalGroup)
            {
                // The layout group on the parent of the amount label is looked up once and cached.
                mVerticalGroup = mTxtAmount.transform.parent.GetComponent<HorizontalOrVerticalLayoutGroup>();
            }

            float _amount = 0;
            float _bonusAmount = 0;
            mImgIcons.Free();
            mShowList = pShowList;
            for (int i = 0; i < mShowList.Count; i++)
            {
                Sprite icon = LogicGeneral.getRewardIcon(mShowList[i].rewardType, mShowList[i].rewardId);

                if (icon != null)
                {
                    // Rewards that share a sprite reuse one Image. A new one comes from Obtain
                    // under the parent of the first icon, so mImgIcons needs at least one entry.
                    Image img = hadIcon(icon);
                    if (img == null)
                    {
                        img = mImgIcons.Obtain(mImgIcons[0].transform.parent);
                        img.sprite = icon;
                        img.SetActive(true);
                    }
                    else
                    {
                        img.SetActive(true);
                    }
                }
                // Amounts add up across all rewards in the group whatever their type. For example,
                // 100 and 50 with bonuses 0 and 20 show 150 and +20.
                _amount += mShowList[i].rewardAmount;
                _bonusAmount += mShowList[i].bonusAmount;
            }
            mTxtAmount.text = string.Format("{0}", _amount);
            mTxtBonusAmount.text = string.Format("+{0}", _bonusAmount);

            // With no bonus, the bonus line is hidden and the padding of a vertical group is
            // zeroed. With a bonus, top padding of -15 and bottom padding of 15 shift the content.
            // Other layout kinds keep their padding.
            if (_bonusAmount == 0)
            {
                if (mVerticalGroup && mVerticalGroup is VerticalLayoutGroup)
                {
                    mVerticalGroup.padding.left = 0;
                    mVerticalGroup.padding.right = 0;
                    mVerticalGroup.padding.top = 0;
                    mVerticalGroup.padding.bottom = 0;
                }
                mTxtBonusAmount.SetActive(false);

            }
            else
            {
                if (mVerticalGroup && mVerticalGroup is VerticalLayoutGroup)
                {
                    mVerticalGroup.padding.left = 0;
                    mVerticalGroup.padding.right = 0;
                    mVerticalGroup.padding.top = -15;
                    mVerticalGroup.padding.bottom = 15;
                }
                mTxtBonusAmount.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the first Image in mImgIcons that already shows this sprite, or null.
        /// </summary>
        Image hadIcon(Sprite pIcon)
        {
            foreach (Image item in mImgIcons)
            {
                if (item.sprite == pIcon)
                    return item;
            }

            return null;
        }
    }
}
