/*
 * Shows a popup whose buttons open the store; its "don't show" toggle is loaded from saved
 * play-tracking data on enable and written back on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace IdleDefense
{
    public class ChristmasPopup : BasePanel
    {
        [SerializeField] Button mBtnGoToShop;
        [SerializeField] Button mBtnOverAll;
        [SerializeField] Toggle mTogDontShow;

        // Start is called before the first frame update
        void Start()
        {
            mBtnGoToShop.onClick.AddListener(BtnGoToShop_Pressed);
            // Tapping the overlay acts exactly like the shop button.
            mBtnOverAll.onClick.AddListener(BtnGoToShop_Pressed);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            mTogDontShow.isOn = GameData.getInstance().playTrackingGroup.dontShowSpecialEventPopupEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // The toggle value is saved only here, so any way of hiding the popup stores it.
            GameData.getInstance().playTrackingGroup.dontShowSpecialEventPopupEvent = mTogDontShow.isOn;
        }

        void BtnGoToShop_Pressed()
        {
            // Deactivating first runs OnDisable, saving the toggle before the store opens.
            this.gameObject.SetActive(false);
            MenuUI.instance.storePanel.setTargetStore(7, true);
            MenuUI.instance.showStorePanel();
            RFirebaseManager.LogEvent("use_christmas_shortcut_popup", false, true);
        }
    }
}
