/*
 * A popup that shows a chest's name, reward descriptions, skin and opening price, and opens the
 * chest for free, from owned stock or for gems. ChestAnimation is a serializable wrapper over two
 * Spine renderers, a SkeletonGraphic and a SkeletonAnimation, and sends skin and animation calls
 * to whichever is assigned. ChestDetailPopup needs initialize to build mPBtnBuy before setInfo
 * runs, because setInfo configures that button through checkAvailableToOpen. setInfo reads stock
 * and rewards from GameData. openChest then picks the free, stock or gem path and hands off to the
 * menu's chest reward panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ralderix;
using System;
using Utilities.Common;

namespace IdleDefense
{
    [Serializable]
    public class ChestAnimation
    {
        /// <summary>
        /// Order matters here: setType(int) casts chest ids straight to this enum, so id 0 is
        /// Wooden and 3 is Item, matching the ids ChestDetailPopup uses for its names.
        /// </summary>
        public enum ChestType
        {
            Wooden
            , Silver
            , Golden
            , Item
        }
        [Header("Chest animation")]
        public ChestType type;
        public Spine.Unity.SkeletonGraphic chestAnimation;
        public Spine.Unity.SkeletonAnimation chestAnimation2;
        /// <summary>
        /// Skin names for each chest type; these initializers are the defaults and can be changed
        /// in the inspector.
        /// </summary>
        [Spine.Unity.SpineSkin]
        public string woodenSkin = "1";
        [Spine.Unity.SpineSkin]
        public string silverSkin = "2";
        [Spine.Unity.SpineSkin]
        public string goldenSkin = "3";
        [Spine.Unity.SpineSkin]
        public string itemSkin = "4";


        /// <summary>
        /// Animation names played by openChest, contChest and close.
        /// </summary>
        [Spine.Unity.SpineAnimation]
        public string mIdleOpened = "idleOpened";
        [Spine.Unity.SpineAnimation]
        public string mIdleClose = "idleClose";
        [Spine.Unity.SpineAnimation]
        public string mIdleStand = "idleStand";
        [Spine.Unity.SpineAnimation]
        public string mOpenCont = "openCont";
        [Spine.Unity.SpineAnimation]
        public string mOpenStart = "openStart";

        /// <summary>
        /// Reads from the UI graphic first, falls back to the world animation, and returns 0 when
        /// neither is assigned. The setter writes to both so they stay in step.
        /// </summary>
        public float timeScale
        {
            get
            {
                if(chestAnimation != null)
                {
                    return chestAnimation.timeScale;
                }else if(chestAnimation2 != null)
                {
                    return chestAnimation2.timeScale;
                }
                return 0;
            }
            set
            {
                if(chestAnimation != null)
                {
                    chestAnimation.timeScale = value;
                }
                if (chestAnimation2 != null)
                {
                    chestAnimation2.timeScale = value;
                }
            }
        }

        /// <summary>
        /// Uses the same preference as timeScale and is null when neither renderer is assigned;
        /// openChest passes this value on to showChestRewardPanel.
        /// </summary>
        public Transform transform
        {
            get
            {
                if (chestAnimation != null)
                {
                    return chestAnimation.transform;
                }else if (chestAnimation2 != null)
                {
                    return chestAnimation2.transform;
                }
                return null;
            }
        }

        /// <summary>
        /// Acts on chestAnimation only, and leaves type unchanged when its skeleton is not built
        /// yet. The setType(int) overload covers both renderers and builds the skeleton first.
        /// </summary>
        public void setType(ChestType type)
        {
            if (chestAnimation.Skeleton == null)
                return;
            this.type = type;
            switch (type)
            {
                case ChestType.Wooden:
                    chestAnimation.Skeleton.SetSkin(woodenSkin);
                    break;
                case ChestType.Silver:
                    chestAnimation.Skeleton.SetSkin(silverSkin);
                    break;
                case ChestType.Golden:
                    chestAnimation.Skeleton.SetSkin(goldenSkin);
                    break;
                case ChestType.Item:
                    chestAnimation.Skeleton.SetSkin(itemSkin);
                    break;
            }
        }

        /// <summary>
        /// Plays openStart once; the callback given to Play then switches to the opened idle and
        /// calls onOpened. That callback is wired for each assigned renderer, so with both assigned
        /// onOpened is invoked from each.
        /// </summary>
        public void openChest(Action onOpened)
        {
            if (chestAnimation != null)
            {
                chestAnimation.Play(mOpenStart, false, (trackEntry) =>
                {
                    chestAnimation.Play(mIdleOpened);
                    if (onOpened != null)
                        onOpened();
                });
            }
            if(chestAnimation2 != null)
            {
                chestAnimation2.Play(mOpenStart, false, (trackEntry) =>
                {
                    chestAnimation2.Play(mIdleOpened);
                    if (onOpened != null)
                        onOpened();
                });
            }
        }

        /// <summary>
        /// Same pattern as openChest, using openCont and onFinished.
        /// </summary>
        public void contChest(Action onFinished)
        {
            if(chestAnimation != null)
            {
                chestAnimation.Play(mOpenCont, false, (trackEntry) =>
                {
                    chestAnimation.Play(mIdleOpened);
                    if (onFinished != null)
                        onFinished();
                });
            }
            if(chestAnimation2 != null)
            {
                chestAnimation2.Play(mOpenCont, false, (trackEntry) =>
                {
                    chestAnimation2.Play(mIdleOpened);
                    if (onFinished != null)
                        onFinished();
                });
            }
        }

        /// <summary>
        /// Puts the chest back in its closed idle; onDidShow calls this each time the popup
        /// appears.
        /// </summary>
        public void close()
        {
            if (chestAnimation != null)
            {
                chestAnimation.Play(mIdleClose);
            }
            if (chestAnimation2 != null)
            {
                chestAnimation2.Play(mIdleClose);
            }
        }

        /// <summary>
        /// Any id outside 0..3 matches no case, so the current skin stays. A missing skeleton is
        /// first built with Initialize(true), and an error is logged if it is still missing.
        /// </summary>
        public void setType(int id)
        {
            type = (ChestType)id;
            if (chestAnimation != null)
            {
                if (chestAnimation.Skeleton == null)
                {
                    chestAnimation.Initialize(true);
                }
                if(chestAnimation.Skeleton != null)
                {
                    switch (type)
                    {
                        case ChestType.Wooden:
                            chestAnimation.Skeleton.SetSkin(woodenSkin);
                            break;
                        case ChestType.Silver:
                            chestAnimation.Skeleton.SetSkin(silverSkin);
                            break;
                        case ChestType.Golden:
                            chestAnimation.Skeleton.SetSkin(goldenSkin);
                            break;
                        case ChestType.Item:
                            chestAnimation.Skeleton.SetSkin(itemSkin);
                            break;
                    }
                }
                else
                {
                    Debug.LogError("Chest animation skeleton is null!");
                }
            }
            if(chestAnimation2 != null)
            {
                if (chestAnimation2.Skeleton == null)
                {
                    chestAnimation2.Initialize(true);
                }
                if (chestAnimation2.Skeleton != null)
                {
                    switch (type)
                    {
                        case ChestType.Wooden:
                            chestAnimation2.Skeleton.SetSkin(woodenSkin);
                            break;
                        case ChestType.Silver:
                            chestAnimation2.Skeleton.SetSkin(silverSkin);
                            break;
                        case ChestType.Golden:
                            chestAnimation2.Skeleton.SetSkin(goldenSkin);
                            break;
                        case ChestType.Item:
                            chestAnimation2.Skeleton.SetSkin(itemSkin);
                            break;
                    }
                }
                else
                {
                    Debug.LogError("Chest animation skeleton is null!");
                }
            }

        }
    }
    public class ChestDetailPopup : BasePanel
    {
        public Text chestName;
        public Text chestDescription;
        public Text txtChestCost;
        public Image imgCurrencyIcon;
        public Button buttonBuy;
        /// <summary>
        /// Chest id from setInfo. It is used for the stock lookups, the name and the ChestAnimation
        /// skin.
        /// </summary>
        private int mChestType;
        /// <summary>
        /// Gem price; a value of 0 makes the chest free.
        /// </summary>
        private int mChestCost;
        /// <summary>
        /// Set only by checkAvailableToOpen, and true exactly when mChestCost is 0.
        /// </summary>
        private bool mIsFree = false;
        /// <summary>
        /// Owned chests of this type, read once in setInfo.
        /// </summary>
        private int mQuantity;

        private MenuUI mMenuScene { get { return MenuUI.instance; } }
        [SerializeField]
        private ChestAnimation mChestAnimation;

        /// <summary>
        /// Built in initialize and null until then.
        /// </summary>
        private PriceButton mPBtnBuy;

        protected void Start()
        {
            mType = PanelType.Popup;
            // Applies the skin for mChestType, which is 0 unless setInfo ran first.
            mChestAnimation.setType(mChestType);
        }
     
        public void setInfo(int pChestType, int pChestCost)
        {
            mChestType = pChestType;
            mChestCost = pChestCost;
            // Stock is read before checkAvailableToOpen, which decides the button from it.
            mQuantity = GameData.getInstance().rewardGroup.getChestQuantity(mChestType);
            // When the chest cannot be opened without paying, the payable state comes from the
            // player's gem balance.
            if (!checkAvailableToOpen())
            {
                checkPrice();
            }
            List<ChestRewardData> rewards = GameData.getInstance().rewardGroup.getRewardOfChest(mChestType);
            // Descriptions are joined with newlines, so two rewards "A" and "B" show on separate
            // lines. An empty list leaves the previous text in place.
            for (int i = 0; i < rewards.Count; i++)
            {
                if (i == 0)
                {
                    chestDescription.text = rewards[i].description;
                }
                else
                {
                    chestDescription.text += ("\n" + rewards[i].description);
                }
            }

            // An id outside 0..3 keeps the previous name.
            switch (mChestType)
            {
                case 0:
                    chestName.text = "WODDEN CHEST";
                    break;
                case 1:
                    chestName.text = "SILVER CHEST";
                    break;
                case 2:
                    chestName.text = "GOLDEN CHEST";
                    break;
                case 3:
                    chestName.text = "ITEM CHEST";
                    break;
            }
            mChestAnimation.setType(mChestType);
        }

        public override void initialize()
        {
            base.initialize();
            // openChest is the button's action. The second delegate hides the popup and calls
            // storePanel.moveToStore(3).
            mPBtnBuy = new PriceButton(buttonBuy, openChest, ()=> 
            {
                hidePanel();
                MenuUI.instance.storePanel.moveToStore(3);
            });
        }

        private bool checkAvailableToOpen()
        {
            // Example: with 2 owned and a cost of 50, the green button shows OPEN and mIsFree is
            // false, so openChest takes the stock path. With 0 owned and a cost of 50, the purple
            // button shows 50 with the currency icon, and checkPrice sets the payable state.
            if (mQuantity > 0 || mChestCost == 0)
            {
                imgCurrencyIcon.gameObject.SetActive(false);
                txtChestCost.text = "OPEN";
                mPBtnBuy.SetPayable(true);
                mPBtnBuy.SwithButton(CommonConfig.ButtonType.GreenButtonB);
            }
            else
            {
                imgCurrencyIcon.gameObject.SetActive(true);
                txtChestCost.text = mChestCost.ToString();
                mPBtnBuy.SwithButton(CommonConfig.ButtonType.PurpleButtonB);
            }
            if (mChestCost == 0)
            {
                mIsFree = true;
            }
            else
            {
                mIsFree = false;
            }
            return (mQuantity > 0 || mChestCost == 0);
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            mChestAnimation.close();
        }

        private void openChest()
        {
            // Ignores presses unless the panel is active.
            if (!active)
                return;
            RewardGroup stock = GameData.getInstance().rewardGroup;
            CurrencyGroup playerCurrency = GameData.getInstance().getCurrencyGroup();
            ralderix.BigNumberAlpha chestCost = ralderix.BigNumberAlpha.Create(mChestCost);
            // Checked in this order: a free chest changes no stock or currency, an owned chest is
            // taken from stock, and otherwise gems are paid. If payGem returns false, nothing
            // happens and the popup stays as it is.
            if (mIsFree)
            {
                // Each branch calls onDidHide before showing the reward panel.
                onDidHide();
                mMenuScene.showChestRewardPanel(mChestType, mIsFree, mChestAnimation.transform);
                RFirebaseManager.LogEvent("open_chest_free", false, true);
            }
            else if (mQuantity > 0)
            {
                stock.addChestToStock(mChestType, -1);
                onDidHide();
                mMenuScene.showChestRewardPanel(mChestType, mIsFree, mChestAnimation.transform);
            }
            else if (playerCurrency.payGem(ralderix.BigNumberAlpha.Create(mChestCost)))
            {
                onDidHide();
                mMenuScene.showChestRewardPanel(mChestType, mIsFree, mChestAnimation.transform);
                string chestname = string.Empty;
                switch (mChestType)
                {
                    case 0:
                        {
                            chestname = "Wooden";
                        }
                        break;
                    case 1:
                        {
                            chestname = "Silver";
                        }
                        break;
                    case 2:
                        {
                            chestname = "Golden";
                        }
                        break;
                    case 3:
                        {
                            chestname = "Item";
                        }
                        break;
                }
                // Events are logged only for the four known chest ids.
                if (!string.IsNullOrEmpty(chestname))
                {
                    RFirebaseManager.LogEvent("buy_chest", "chest_name", chestname);
                    RFirebaseManager.LogEvent("total_gem_spent_to_chests", "total_gem", (long)mChestCost);
                }
            }
        }

        private void checkPrice()
        {
            CurrencyGroup playerCurrency = GameData.getInstance().getCurrencyGroup();
            // Only the payable flag is set here; checkAvailableToOpen sets the button color and
            // label.
            if (playerCurrency.canPayGem(ralderix.BigNumberAlpha.Create(mChestCost)))
            {
                mPBtnBuy.SetPayable(true);
            }
            else
            {
                mPBtnBuy.SetPayable(false);
            }
        }
    }
}
