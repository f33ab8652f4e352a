/*
 * A full-screen popup scene that builds itself from prefabs: initialize places a frame under its
 * own transform, puts a header into the frame's header area, and lets the subclass fill the
 * content area through createContentView. showScene and hideScene only change visibility through
 * UIHelper. The active flag and the show and hide events follow Unity's OnEnable and OnDisable
 * instead. mAllowClose gates every normal close path and also hides the header's close button.
 */
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense {
    public abstract class BigPopUpScene : MonoBehaviour, IPanel {
        public BigPopUpFrame framePrefabs;
        public PopUpHeader headerPrefab;
        public Sprite headerIcon;
        public string headerTitle;
        public delegate void ClosePopUp();
        private PopUpHeader mPopUpHeader;
        public ClosePopUp OnClosePopUp;
        private Button mBtnClose;
        private bool mInitialized;
        /// <summary>
        /// When false, hideScene does nothing and the header's close button is hidden.
        /// </summary>
        private bool mAllowClose = true;

        public bool active
        {
            get;
            set;
        }

        public UnityAction onDidShowEvent
        {
            get;
            set;
        }

        public UnityAction onDidHideEvent
        {
            get;
            set;
        }

        public PanelType panelType
        {
            get
            {
                return PanelType.Panel;
            }
        }

        public bool isLocked
        {
            get;
            set;
        }

        protected virtual void OnEnable()
        {
            // Visibility state and events follow Unity enable and disable, not calls to showScene
            // or hideScene.
            active = true;

            if (onDidShowEvent != null)
            {
                onDidShowEvent();
            }

        }

        protected virtual void OnDisable()
        {
            active = false;

            if (onDidHideEvent != null)
            {
                onDidHideEvent();
            }
        }

        public virtual void initialize()
        {
            // Any invocation of OnClosePopUp hides the scene, subject to mAllowClose.
            OnClosePopUp += hideScene;

            BigPopUpFrame frame = UIHelper.instantiate(framePrefabs, transform, true);

            if (frame.btnCloseFrame != null)
            {
                frame.btnCloseFrame.onClick.AddListener(() => { hideScene(); });
            }

            mPopUpHeader = UIHelper.instantiate(headerPrefab, frame.headerHub, true);
            // The header is created before the content, so createContentView receives a ready
            // header.
            mPopUpHeader.create(this, headerIcon, headerTitle);

            // The Transform this returns is not used here.
            createContentView(frame.contentHub, mPopUpHeader);

            mBtnClose = mPopUpHeader.buttonClose;

            mInitialized = true;
        }

        public void showScene()
        {
            // Requires initialize to have run, since mPopUpHeader is only assigned there.
            UIHelper.setVisible(transform, true);
            mPopUpHeader.refresh();
        }

        public void hideScene()
        {
            if (!mAllowClose)
            {
                return;
            }
            UIHelper.setVisible(transform, false);
        }

        public Button getCloseButton()
        {
            return mBtnClose;
        }

        public void allowClose(bool pValue)
        {
            mAllowClose = pValue;
            // Assumes initialize has run, because the button is reached through mPopUpHeader.
            mPopUpHeader.buttonClose.gameObject.SetActive(mAllowClose);
        }

        public bool isInitialized()
        {
            return mInitialized;
        }

        public void forceToHide()
        {
            // Bypasses mAllowClose. Deactivation fires onDidHideEvent through OnDisable.
            gameObject.SetActive(false);
        }

        GameObject IPanel.gameObject
        {
            get { return gameObject; }
        }

        protected abstract Transform createContentView(Transform pContentHub, PopUpHeader pPopUpHeader);
    }
}
