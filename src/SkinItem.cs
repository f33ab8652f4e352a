/*
 * Displays one skin entry in a skin list and forwards taps on it to the skin manager panel. Init
 * stores the SkinData and draws it through Refresh. Refresh sets the equipped mark, the icon, a
 * grey material for locked skins and a price badge. RefreshEquip redraws just the equipped mark.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class SkinItem : MonoBehaviour
    {
        [SerializeField]
        private Button mBtnSelect;
        [SerializeField]
        private Image mImgIcon;
        [SerializeField]
        private Image mImgSelectionMark;        
        [SerializeField]
        private Text mTxtPrice;

        /// <summary>
        /// Set only through Init, which must run before Refresh or RefreshEquip because both read
        /// it without a null check.
        /// </summary>
        public SkinData skinData { get; private set; }




        #region logic
        //========================================================
        //== LOGIC ==
        //========================================================

        private void Start()
        {
            mBtnSelect.onClick.AddListener(OnBtnSelect_Pressed);
        }

        internal void Init(SkinData pSkinData)
        {
            skinData = pSkinData;
            Refresh();
        }

        /// <summary>
        /// The price badge is the parent object of mTxtPrice, so showing or hiding it toggles the
        /// whole badge. It is shown only for locked skins with a price.
        /// </summary>
        public void Refresh()
        {
            mImgSelectionMark.SetActive(skinData.equipped);
            mImgIcon.sprite = skinData.GetSkinIcon();
            // A null material falls back to the Image's default, so unlocked skins show their
            // normal colours.
            mImgIcon.material = skinData.unlocked ? null : AssetsCollection.instance.greyCoatMat;
            // Locked gold skins show unlockValue as the price.
            if (skinData.baseData.unlockCondition == (int)TypeSkinUnlockType.GOLD)
            {
                if (!skinData.unlocked)
                {
                    mTxtPrice.transform.parent.SetActive(true);
                    mTxtPrice.text = skinData.baseData.unlockValue.ToString();
                }
                else
                {
                    mTxtPrice.transform.parent.SetActive(false);
                }
            }
            else if (skinData.baseData.unlockCondition == (int)TypeSkinUnlockType.CASH)
            {
                // Locked cash skins show gemPrice only when it is above 0. Example: gemPrice 0
                // hides the badge even while the skin is locked.
                if (!skinData.unlocked)
                {
                    if(skinData.baseData.gemPrice > 0)
                    {
                        mTxtPrice.transform.parent.SetActive(true);
                        mTxtPrice.text = skinData.baseData.gemPrice.ToString();
                    }
                    else
                    {
                        mTxtPrice.transform.parent.SetActive(false);
                    }
                }
                else
                {
                    mTxtPrice.transform.parent.SetActive(false);
                }
            }
            else
            {
                mTxtPrice.transform.parent.SetActive(false);
            }
        }

        /// <summary>
        /// Passes this item itself, so the skin manager panel knows which entry and SkinData were
        /// chosen.
        /// </summary>
        private void OnBtnSelect_Pressed()
        {
            MenuUI.instance.skinManagerPanel.Select(this);
        }

        /// <summary>
        /// Cheaper than Refresh when only the equipped state has changed; icon and price are left
        /// as drawn.
        /// </summary>
        public void RefreshEquip()
        {
            mImgSelectionMark.SetActive(skinData.equipped);
        }
        #endregion
    }
}
