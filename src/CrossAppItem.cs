/*
 * Shows one cross-promotion offer, an icon plus a gem reward, and grants those gems once the
 * promoted app is found installed. A press first tries to grant the reward. If that fails, it
 * opens the store page and sets a pending flag, and the check runs again when the application
 * regains focus. Granting adds the gems with an effect, records the reward in the cross-promote
 * group and asks the StorePanel to refresh, so setPanel and setData must both run before the
 * button is used.
 */
using Utilities.Common;
using ralderix;


using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CrossAppItem : MonoBehaviour
    {
        [SerializeField] private Image mImgIcon;
        [SerializeField] private Button mBtnConfirm;
        [SerializeField] private Text mTxtDescription;

        private CrossPromoteApp mData;
        private StorePanel mStorePanel;

        /// <summary>
        /// Set only after the store page is opened and cleared on the next focus gain, so each
        /// store visit leads to one recheck.
        /// </summary>
        private bool mPending = false;

        private void Start()
        {
            mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
        }

        public void setPanel(StorePanel pPanel)
        {
            mStorePanel = pPanel;
        }

        public void setData(CrossPromoteApp pData)
        {
            mData = pData;

            mImgIcon.setSprite(SpritesCollection.instance.GetCommonIcon(mData.icon));

            mTxtDescription.setText(mData.gemReward + " Gems");
        }

        private void btnConfirm_Pressed()
        {
            if (!checkToAcquireReward())
            {
                Application.OpenURL(RNative.getMarketLink(mData.package));
                mPending = true;
            }
        }

        private void refreshUI()
        {
            mStorePanel.refreshCrossPromoteUI();
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (mPending)
                {
                    mPending = false;

                    checkToAcquireReward();
                }
            }
        }

        /// <summary>
        /// Returns true when the reward is already recorded, after only refreshing the panel, or
        /// when the app is now installed and the reward is granted. Returns false when mData is
        /// null or the app is missing.
        /// </summary>
        private bool checkToAcquireReward()
        {
            if (mData != null)
            {
                CrossPromoteGroup crossPromote = GameData.getInstance().getCrossPromoteGroup();
                if (crossPromote.isRewardAcquired(mData))
                {
                    refreshUI();

                    return true;
                }

                bool isInstalled = RNative.isAppInstalled(mData.package);

                if (isInstalled)
                {
                    LogicGeneral.collectRewardsFixedFX(1, mData.gemReward);

                    CanvasFX.playGemMinimalFX(mImgIcon.transform.position, mData.gemReward.ToString());

                    crossPromote.acquireReward(mData);

                    refreshUI();

                    return true;
                }
            }

            return false;
        }
    }
}
