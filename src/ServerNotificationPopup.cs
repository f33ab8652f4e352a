/*
 * A popup that shows a message text; show and hide call onDidShow and onDidHide directly instead
 * of using the base implementations.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ServerNotificationPopup : BasePanel
    {
        [SerializeField] private Text mTxtMessage;

        protected override void showPanel()
        {
            onDidShow();
        }

        public override void hidePanel()
        {
            onDidHide();
        }

        /// <summary>
        /// Only sets the text; the caller shows the panel separately.
        /// </summary>
        internal void setMessage(string pMessage)
        {
            mTxtMessage.text = pMessage;
        }
    }
}
