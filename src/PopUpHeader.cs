using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    /// <summary>
    /// Title bar of a big popup: icon, title, close button and optional currency counters cloned
    /// from a template hub. The close button calls the popup's OnClosePopUp.
    /// </summary>
    public class PopUpHeader : MonoBehaviour
    {
        public Button buttonClose;
        [SerializeField]
        private Image mImgIcon;
        [SerializeField]
        private Text mTxtTitle;
        [SerializeField]
        private CurrencyHub mHubTemplate;

        private readonly List<CurrencyHub> mHubs = new List<CurrencyHub>();
        private BigPopUpScene mScene;

        private void Awake()
        {
            mHubTemplate.SetActive(false);
        }

        public void create(BigPopUpScene pScene, Sprite pIcon, string pTitle)
        {
            mScene = pScene;
            UIHelper.setSprite(mImgIcon, pIcon);
            UIHelper.setText(mTxtTitle, pTitle);
            buttonClose.onClick.AddListener(onClosePressed);
        }

        private void onClosePressed()
        {
            if (mScene.OnClosePopUp != null)
            {
                mScene.OnClosePopUp();
            }
        }

        public void addGemHub()
        {
            CurrencyHub hub = cloneHub();
            hub.createGem();
            hub.SetActive(true);
        }

        public void addRuneHub()
        {
            CurrencyHub hub = cloneHub();
            hub.createRune();
            hub.SetActive(true);
        }

        public void addCrystalHub()
        {
            CurrencyHub hub = cloneHub();
            hub.createCrystal();
            hub.SetActive(true);
        }

        /// <summary>
        /// An inactive copy of the template: it is set up before it is shown, so it subscribes to
        /// its currency's changes when it becomes active.
        /// </summary>
        private CurrencyHub cloneHub()
        {
            CurrencyHub hub = Instantiate(mHubTemplate, mHubTemplate.transform.parent, false);
            hub.SetActive(false);
            mHubs.Add(hub);
            return hub;
        }

        public void refresh()
        {
            for (int i = 0; i < mHubs.Count; i++)
            {
                mHubs[i].refresh();
            }
        }
    }
}
