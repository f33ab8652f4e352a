/*
 * Runs the show and hide cycle of a UI panel, with an animated path for popups and an immediate
 * path for other panel types. Enabling the GameObject calls showPanel, which ends in onDidShow;
 * hidePanel first closes any child panels and then ends in onDidHide, which deactivates the
 * GameObject again. For popups, FXController animates mMainHub, and the mProcess flag blocks a
 * second show or hide until the running animation's callback clears it. forceToHide skips the
 * animation entirely. The close button's listener is attached on each show and removed on each
 * hide.
 */
using ralderix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IdleDefense
{
    public class BasePanel : MonoBehaviour, IPanel
    {

        [SerializeField]
        protected GameObject mMainHub;

        [SerializeField]
        protected Button mBtnClose;

        [SerializeField]
        protected PanelType mType;

        /// <summary>
        /// Set while a popup open or close animation is running. showPanel and hidePanel return
        /// early while it is set, so a request made mid-animation is dropped, not queued.
        /// </summary>
        protected bool mProcess;
        protected bool mInitialized;

        /// <summary>
        /// Child panels to close before this one. Pop order means the most recently pushed child
        /// closes first.
        /// </summary>
        protected Stack<BasePanel> mChildren = new Stack<BasePanel>();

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
                return mType;
            }

            set
            {
                mType = value;
            }
        }

        public bool isLocked
        {
            get;
            set;
        }


        protected virtual void OnEnable()
        {

            showPanel();

        }
        protected virtual void OnDisable()
        {
            // Stops any LeanTween tweens on this panel's own GameObject when it is deactivated.
            LeanTween.cancel(gameObject);
        }


        protected virtual void showPanel()
        {
            if (mType == PanelType.Popup)
            {
                // The sound plays before the mProcess check, so a repeated show during an
                // animation still plays it.
                SoundManager.PlayUISFX(SoundsCollection.KEY.pop_up);

                if (mProcess)
                {
                    return;
                }

                mProcess = true;

                FXController.OpenPopup(mMainHub.transform, () =>
                {
                    onDidShow();
                    mProcess = false;
                });
            }
            else
            {
                onDidShow();
            }
        }


        public virtual void hidePanel()
        {
            // Children close first, and this still runs when the popup guard below then returns.
            while (mChildren.Count > 0)
            {
                mChildren.Pop().hidePanel();
            }

            if (mType == PanelType.Popup)
            {
                if (mProcess)
                {
                    return;
                }

                mProcess = true;
                FXController.ClosePopup(mMainHub.transform,
                () =>
                {
                    mProcess = false;
                    onDidHide();
                },
                null);
            }
            else
            {
                onDidHide();
            }
        }

        public virtual void hidePanelByEscape()
        {
            // Escape closes only the top child while children are open, and closes the panel
            // itself only when the stack is empty.
            if (mChildren.Count > 0)
            {
                mChildren.Pop().hidePanel();
            }
            else
            {
                hidePanel();
            }
        }
        public void forceToHide()
        {
            // Cancels tweens on mMainHub and clears the busy flag, so a later show is not blocked
            // by an unfinished animation.
            LeanTween.cancel(mMainHub);
            mProcess = false;
            onDidHide();
        }

        public virtual void initialize()
        {
            mInitialized = true;
            // Starts hidden; the next SetActive(true) triggers OnEnable and so the show path.
            gameObject.SetActive(false);
        }

        public bool isInitialized()
        {
            return mInitialized;
        }


        protected virtual void onDidShow()
        {
            if (onDidShowEvent != null) onDidShowEvent();
            // Paired with the RemoveListener in onDidHide, so the button holds one registration
            // while the panel is visible.
            if (mBtnClose != null) mBtnClose.onClick.AddListener(hidePanel);
            active = true;
        }

        protected virtual void onDidHide()
        {
            // Deactivating here also runs OnDisable, which cancels tweens on the GameObject.
            gameObject.SetActive(false);
            if (onDidHideEvent != null) onDidHideEvent();
            if (mBtnClose != null) mBtnClose.onClick.RemoveListener(hidePanel);
            active = false;
        }

        GameObject IPanel.gameObject
        {
            get { return gameObject; }
        }

    }

}
