/*
 * Promotes the running special event and links to the store's pack tab. The "don't show" toggle
 * loads from play tracking data on enable and is written back on disable. The shop button and the
 * full-area button both open the store; the black layer closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using IdleDefense.Server;
using SimpleJSON;
using IdleDefense.Server.SpecialEvents;

namespace IdleDefense
{
    public class SpecialEventPopup : BasePanel
    {
        [SerializeField] private Button mBtnBlackLayer;
        [SerializeField] private Button mBtnGoToShop;
        [SerializeField] private Button mBtnOverAll;
        [SerializeField] private Toggle mTogDontShow;

        private void Start()
        {
            mBtnGoToShop.onClick.AddListener(BtnGoToShop_Pressed);
            mBtnOverAll.onClick.AddListener(BtnGoToShop_Pressed);
            mBtnBlackLayer.onClick.AddListener(hidePanel);
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            mTogDontShow.isOn = GameData.getInstance().playTrackingGroup.dontShowSpecialEventPopupEvent;
        }


        protected override void OnDisable()
        {
            base.OnDisable();
            // Saving here covers every way the popup closes, including the SetActive(false) in
            // BtnGoToShop_Pressed, which skips hidePanel.
            GameData.getInstance().playTrackingGroup.dontShowSpecialEventPopupEvent = mTogDontShow.isOn;
        }
        
        private void BtnGoToShop_Pressed()
        {
            // close popup
            gameObject.SetActive(false);
            MenuUI.instance.storePanel.setTargetStore( (int) StoreTab.PACK, true);
            MenuUI.instance.showStorePanel();

            // No event or an event other than Christmas or Easter logs nothing; the store still
            // opens.
            EventTime ev = ServerConfig.GetCurrentEvent();
            if (ev != null)
            {
                if (ev.id == EventTime.CHRISTMAS) 
                {
                    RFirebaseManager.LogEvent("use_christmas_shortcut_popup", false, true);
                }
                else if (ev.id == EventTime.EASTER)
                {
                    RFirebaseManager.LogEvent("use_easter_shortcut_popup", false, true);
                }
            }
        }
    }
}
