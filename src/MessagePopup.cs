/*
 * A modal message box that freezes time while shown and reports the player's choice through
 * onDecided when hidden. A crash report adds a send-email button and quits the application after
 * hiding; a retry button is optional. hidePanel and showPanel call onDidHide and onDidShow
 * directly.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
	public class MessagePopup : BasePanel
	{
		public enum ActionType
		{
			Ignore,
			TryAgain
		}

		public System.Action<ActionType> onDecided;

		[SerializeField]
		Text mTxtMessage;
		[SerializeField]
		Button mBtnSendEmail;
		[SerializeField]
		Button mBtnTryAgain;

		bool mForceToRestart;
		bool mIsCrashReport;
		string mEmailContent;

		ActionType mActionType;

		float mPreTimeScale;

		protected override void OnEnable()
		{
			base.OnEnable();
			// Each showing starts at Ignore, so closing by any route other than the retry button
			// reports Ignore.
			mActionType = ActionType.Ignore;
		}

		protected void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape closes this popup only when it is the last child of its parent, that is,
				// drawn above its siblings.
				if (this.transform.GetSiblingIndex() == this.transform.parent.childCount - 1)
				{
					this.hidePanel();
				}
			}
		}

		public void setShow(bool pIsCrashReport, string pMessage, bool pCanTryAgain = false, string pEmailContent = "")
		{
			mIsCrashReport = pIsCrashReport;
			mTxtMessage.text = pMessage;
			mEmailContent = pEmailContent;
			if (mIsCrashReport)
			{
				mForceToRestart = true;
				mBtnSendEmail.SetActive(true);
			}
			else
			{
				mForceToRestart = false;
				mBtnSendEmail.SetActive(false);
			}

			if (pCanTryAgain)
			{
				mBtnTryAgain.SetActive(true);
			}
			else
			{
				mBtnTryAgain.SetActive(false);
			}
		}

		public override void hidePanel()
		{
			onDidHide();
		}

		protected override void showPanel()
		{
			onDidShow();
		}

		protected override void onDidShow()
		{
			base.onDidShow();
			mBtnSendEmail.onClick.AddListener(btnSendEmail_Pressed);
			mBtnTryAgain.onClick.AddListener(btnTryAgain_Pressed);
			// The current time scale is saved before it is zeroed, so onDidHide restores whatever
			// it was instead of assuming 1.
			mPreTimeScale = Time.timeScale;
			Time.timeScale = 0f;
		}

		protected override void onDidHide()
		{
			base.onDidHide();
			Time.timeScale = mPreTimeScale;
			mBtnSendEmail.onClick.RemoveListener(btnSendEmail_Pressed);
			mBtnTryAgain.onClick.RemoveListener(btnTryAgain_Pressed);

			// The callback runs before any quit, so a crash report still delivers its decision.
			if (onDecided != null)
			{
				onDecided(mActionType);
			}

			if (mForceToRestart)
			{
				Application.Quit();
			}
		}

		void btnTryAgain_Pressed()
		{
			mActionType = ActionType.TryAgain;
			this.hidePanel();
		}

		void btnSendEmail_Pressed()
		{
			var subject = Utils.createEmailSubject();
			var body = Utils.createEmailContent(mEmailContent);
			ralderix.EmailUtil.sendEmailByDefaultApp(subject, body, GameConfig.emailTo, new string[] { GameConfig.emailCCTo });
			// Quits right after handing the email to the default app, without passing through
			// hidePanel.
			Application.Quit();
		}
	}
}
