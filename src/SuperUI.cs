/*
 * Persistent singleton that survives scene loads and owns the shared overlays: question and
 * message popups, the processing layer, the intro manager and the stage transition effects. Every
 * show method goes through activePanel, which moves the panel to the top of its siblings before
 * activating it. isLockInput treats a visible intro or transition as a reason to block input.
 * Logged exceptions open a crash popup, and waitForLogin covers a server login with the processing
 * layer.
 */
using UnityEngine;
using Utilities.Common;
using System;

namespace IdleDefense {
    public class SuperUI : MonoBehaviour {
        private static SuperUI mInstance;
        public static SuperUI instance {
            get{
                return mInstance;
            }
        }

        public GameObject processingLayer;
        public IntroManager introManager;
        public QuestionPopup questionPopup;
        public MessagePopup messagePopup;
        public StageTransitionFXController stageTransitionFX;

        /// <summary>
        /// The first instance is kept across scenes; a duplicate destroys itself and returns at
        /// once.
        /// </summary>
        void Awake(){
            if (mInstance == null) {
                mInstance = this;
                DontDestroyOnLoad(gameObject);
            } else if (mInstance != this) {
                Destroy(gameObject);
                return;
            }
        }

        void Start(){
            messagePopup.SetActive(false);

            // Subscribed here and removed in OnDestroy, so a destroyed duplicate never receives
            // log messages.
            Application.logMessageReceived += onReceivedMessage;
        }

        void OnDestroy() {
            Application.logMessageReceived -= onReceivedMessage;
        }

        public void showQuestionPopup(QuestionPopup.SetUp pSetUp, float pWidth = 0, float pHeight = 0)
        {
            questionPopup.show(pSetUp , pWidth , pHeight);
            activePanel(questionPopup.gameObject);
        }

        public void showQuestionOneAnswerPopup(QuestionPopup.SetUp pSetUp , bool showGreenOrRed, float pWidth = 0 , float pHeight = 0)
        {
            questionPopup.showOnlySelectAnswer(pSetUp, showGreenOrRed, pWidth, pHeight);
            activePanel(questionPopup.gameObject);
        }
        /// <summary>
        /// Both buttons read "OK" and run the same callback, so either choice just acknowledges the
        /// error.
        /// </summary>
        public void showServerErrorPopup(string pMessage, System.Action pOnOk, string pTitle = "CONNECTION ERROR", float width = 700, float height = 460)
        {
			showQuestionOneAnswerPopup(new QuestionPopup.SetUp(){
				title = pTitle,
                question = pMessage,
				onYes = pOnOk	,
				onNo = pOnOk	,
                yesAnswer = "OK",
				noAnswer = "OK",
                showCloseButton = false
			} , false, width, height);
		}

        /// <summary>
        /// Only showing raises the layer to the top; hiding just deactivates it.
        /// </summary>
        public void showProcessingLayer(bool pValue)
        {
            if (pValue)
                activePanel(processingLayer);
            else
                processingLayer.SetActive(false);
        }

        public void showCrashPopup(string pMessage , bool pIsCrash = false, bool pCanTryAgain = false, string pEmailContent = "")
        {
            messagePopup.setShow(pIsCrash , pMessage , pCanTryAgain, pEmailContent);
            activePanel(messagePopup.gameObject);
        }

        public bool isPlayingIntro() {
            return introManager.gameObject.activeSelf;
        }

        public bool isPlayingTransition() {
            return stageTransitionFX.gameObject.activeSelf;
        }

        public void playOpenGameFX(System.Action pOnFinish) {
            activePanel(stageTransitionFX.gameObject);
            stageTransitionFX.startOpenGameFX(pOnFinish);
        }

        public void playResetFX(System.Action pOnFinish) {
            activePanel(stageTransitionFX.gameObject);
            stageTransitionFX.startResetFX(pOnFinish);
        }

        public void playNewWorldFX(System.Action pOnFinish) {
            activePanel(stageTransitionFX.gameObject);
            stageTransitionFX.startNewWorldFX(pOnFinish);
        }

        public bool isLockInput() {
            return isPlayingIntro() || isPlayingTransition();
        }

        public void waitForLogin(Action pAction)
        {
            instance.showProcessingLayer(true);
            // The layer is hidden whatever the login result. On failure, a message appears only on
            // Android and iPhone, and other platforms show nothing.
            RServer.login((logged) =>
            {
                instance.showProcessingLayer(false);
                if (logged)
                {
                    pAction.Invoke();
                }
                else
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        showServerErrorPopup("Couldn't connect to server, please check your internet or login Google Play Service.", null, "CONNECTION ERROR", 760f, 520f);
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        showServerErrorPopup("Couldn't connect to server, please check your internet or login Game Center.", null, "CONNECTION ERROR", 760f, 520f);
                    }
                }
            }, false);
        }

        public bool isQuestionOneAnswerPopupActive() {
            return questionPopup.gameObject.activeSelf;
        }
        public void hideQuestionOneAnswerPopup() {
            questionPopup.SetActive(false);
        }

        void onReceivedMessage(string condition, string stackTrace, LogType type) {
            // Only exceptions open the crash popup; errors, warnings and asserts are ignored.
            if (type != LogType.Exception)
                return;

            // Unsubscribes on the first exception, so later exceptions do not stack more crash
            // popups. The log text is handed to the popup as its email content.
            Application.logMessageReceived -= onReceivedMessage;
            string log = "LOG_ENTRY: " + condition + "\n STACK_TRACE: " + stackTrace;
            
            string message = "Oops!\nLook like there's some problem.\nI will report to develop team\nand try restarting our game.";
            showCrashPopup(message , true , false , log);
        }

        void activePanel(GameObject pPanel) {
            // An index at or past the last position places the panel last among its siblings, so
            // it draws above the other panels under the same parent.
            pPanel.transform.SetSiblingIndex(transform.childCount);
            pPanel.SetActive(true);
        }
    }
}
