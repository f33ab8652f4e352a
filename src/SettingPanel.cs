/*
 * Drives the settings window as a stack of sub-panels (options, languages, credits, gift code and
 * cloud restore) shown one at a time inside a shared frame. PushPanel and PopPanel keep the title,
 * the frame size, the visible content and the back button in step with the top of mCurrentPanels.
 * OnEnable empties that stack, and showPanel then pushes the options page as its root. The options
 * page writes audio and notification choices to FreeData. It also starts gift-code redemption
 * through RServer and cloud backup or restore through RFirebaseManager, with the backup and
 * restore buttons re-evaluated by checkCloudButtons after each step.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using System.Collections;
using System.Collections.Generic;
using Utilities.Common;

namespace IdleDefense
{
    public class SettingPanel : BasePanel
    {
        [SerializeField]
        private Button mBtnClose2;
        [SerializeField]
        private Button mBtnBack;
        [SerializeField]
        private Text mTxtTitle;
        [SerializeField]
        private RectTransform mainPanel;
        [SerializeField]
        private GameObject mLoadingLayer;
        [Header("*Options")]       

        [SerializeField]
        private SubPanel mOptionsPanel;        
        [SerializeField]
        private ToggleButton mToggleMusic;
        [SerializeField]
        private ToggleButton mToggleSound;
        [SerializeField]
        private ToggleButton mToggleNotification;
        [SerializeField]
        private Button mBtnCloudSave;
        [SerializeField]
        private Button mBtnLanguage;
        [SerializeField]
        private Button mBtnAchievement;
        [SerializeField]
        private Button mBtnLeaderboard;
        [SerializeField]
        private Button mBtnFacebook;
        [SerializeField]
        private Button mBtnCommunity;
        [SerializeField]
        private Button mBtnGiftCode;
        [SerializeField]
        private Button mBtnCredit;
        [SerializeField]
        private Button mBtnFeedback;

        [Header("* Languages")]
        [SerializeField]
        private SubPanel mLanguagesPanel;

        [Header("* Gift Codes")]
        [SerializeField]
        private SubPanel mGiftCodePanel;
        [SerializeField]
        private Button mBtnConfimCode;
        [SerializeField]
        private InputField mFieldCode;
        [SerializeField]
        private Text mTxtCodeMessage;
        [SerializeField]
        private Button mBtnPasteCode;

        [Header("* Credit Panel")]
        [SerializeField] private SubPanel mCreditPanel;
        [SerializeField] private GameObject mDebugMenu;

        [Header("* Restore Data Panel")]
        [SerializeField] private SubPanel mRestorePanel;
        [SerializeField] private Text mTxtPlayerName;
        [SerializeField] private Text mTxtSyncTime;
        [SerializeField] private Text mTxtHighestStage;
        [SerializeField] private Text mTxtCurrentStage;
        [SerializeField] private Text mTxtResetTime;
        [SerializeField] private Button mBtnRestore;
        [SerializeField] private Button mBtnBackUp;

        /// <summary>
        /// Navigation history of sub-panels; only the top entry's content is active, and the back
        /// button shows only when more than one entry is stacked.
        /// </summary>
        private Stack<SubPanel> mCurrentPanels = new Stack<SubPanel>();

        /// <summary>
        /// One page of the window: its content root, the heading written to mTxtTitle, and the size
        /// given to mainPanel.sizeDelta while it is on top (1400 x 960 unless set in the
        /// inspector).
        /// </summary>
        [System.Serializable]
        public class SubPanel
        {
            public RectTransform content;
            public string title;
            public Vector2 panelSize = new Vector2(1400, 960);
        }

        protected void Start()
        {
            mBtnClose2.onClick.AddListener(hidePanel);

            // Both buttons stay visible but are dimmed and made non-interactive through
            // enableButton; their click listeners are still attached in initialize.
            enableButton(mBtnLanguage, false);
            enableButton(mBtnCommunity, false);
        }

        /// <summary>
        /// Every sub-panel is deactivated, and the history is popped until empty so that a reopened
        /// window starts with no stack left over from the last visit.
        /// </summary>
        protected override void OnEnable()
        {
            mOptionsPanel.content.SetActive(false);
            mLanguagesPanel.content.SetActive(false);
            mCreditPanel.content.SetActive(false);
            mGiftCodePanel.content.SetActive(false);
            mRestorePanel.content.SetActive(false);

            mTxtCodeMessage.text = string.Empty;
            while (mCurrentPanels.Count > 0)
            {
                PopPanel();
            }
            base.OnEnable();
            mLoadingLayer.SetActive(false);
        }

        /// <summary>
        /// Toggles are first set to the values saved in FreeData, and only then are the change
        /// handlers attached; each button gets exactly one listener here.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            mType = PanelType.Panel;

            mToggleMusic.setUp(FreeData.enableMusic);
            mToggleSound.setUp(FreeData.enableSFX);
            mToggleNotification.setUp(FreeData.enableNotification);

            mToggleMusic.onValueChanged += onMusicValueChanged;
            mToggleSound.onValueChanged += onSoundValueChanged;
            mToggleNotification.onValueChanged += onNotificationValueChanged;
            mBtnLanguage.onClick.AddListener(btnLanguage_Pressed);
            mBtnAchievement.onClick.AddListener(btnAchievement_Pressed);
            mBtnLeaderboard.onClick.AddListener(btnLeaderboard_Pressed);
            mBtnFacebook.onClick.AddListener(btnFacebook_Pressed);
            mBtnCommunity.onClick.AddListener(btnCommunity_Pressed);
            mBtnGiftCode.onClick.AddListener(btnGiftCode_Pressed);
            mBtnCredit.onClick.AddListener(btnCredit_Pressed);
            mBtnFeedback.onClick.AddListener(btnFeedback_Pressed);
            mBtnPasteCode.onClick.AddListener(btnPasteCode_Pressed);
            mBtnCloudSave.onClick.AddListener(btnCloudSave_Pressed);

            mBtnConfimCode.onClick.AddListener(BtnConfimCode_Pressed);
            mFieldCode.onValidateInput += onValidateCode;
            // The gift-code message stays hidden until a redemption fails, and typing a character
            // hides it again.
            mTxtCodeMessage.enabled = false;

            mBtnRestore.onClick.AddListener(btnRestorePanel_Pressed);
            mBtnBackUp.onClick.AddListener(btnBackUp_Pressed);
            mBtnBack.onClick.AddListener(btnBack_Pressed);
        }

        public override void hidePanel()
        {
            onDidHide();
        }

        /// <summary>
        /// With the stack empty after OnEnable, the options page becomes the root entry, so the
        /// back button is hidden on it.
        /// </summary>
        protected override void showPanel()
        {
            base.showPanel();

            PushPanel(mOptionsPanel);
        }

        /// <summary>
        /// Shows pPanel on top of the current page. Example: with Options alone on the stack,
        /// pushing GiftCode hides Options, resizes the frame to GiftCode's size and shows the back
        /// button because the depth is now 2.
        /// </summary>
        private void PushPanel(SubPanel pPanel)
        {
            // Pushing the page that is already on top is ignored, so a repeated press can't stack
            // duplicates that the back button would have to pop twice.
            if (mCurrentPanels.Count > 0 && pPanel == mCurrentPanels.Peek())
            {
                return;
            }

            if (mCurrentPanels.Count > 0)
            {
                var p = mCurrentPanels.Peek();
                p.content.SetActive(false);
            }

            mainPanel.sizeDelta = pPanel.panelSize;
            mCurrentPanels.Push(pPanel);
            var current = mCurrentPanels.Peek();
            current.content.SetActive(true);
            mTxtTitle.text = current.title;

            // The back button appears only when there is a page below the current one to return
            // to.
            if (mCurrentPanels.Count > 1)
            {
                mBtnBack.SetActive(true);
            }
            else
            {
                mBtnBack.SetActive(false);
            }
        }

        /// <summary>
        /// Removes the top page and restores the one beneath it. On an empty stack nothing is
        /// popped and only the back button is hidden, which lets OnEnable loop until Count reaches
        /// 0.
        /// </summary>
        private void PopPanel()
        {
            if (mCurrentPanels.Count > 0)
            {
                var p = mCurrentPanels.Pop();
                p.content.SetActive(false);
            }

            // When the last page is popped, title and frame size are left as they were because
            // there is nothing to show.
            if (mCurrentPanels.Count > 0)
            {
                var current = mCurrentPanels.Peek();
                current.content.SetActive(true);
                mTxtTitle.text = current.title;
                mainPanel.sizeDelta = current.panelSize;
            }

            if (mCurrentPanels.Count > 1)
            {
                mBtnBack.SetActive(true);
            }
            else
            {
                mBtnBack.SetActive(false);
            }
        }

        /// <summary>
        /// Dims or restores a button through a CanvasGroup, adding one the first time if the button
        /// lacks it. Disabled means alpha 0.65 and no interaction, enabled means alpha 1 and
        /// interactive.
        /// </summary>
        private void enableButton(Button pButton, bool pValue)
        {
            CanvasGroup cg = pButton.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = pButton.gameObject.AddComponent<CanvasGroup>();
            }

            if (!pValue)
            {
                cg.alpha = 0.65f;
                cg.interactable = false;
            }
            else
            {
                cg.alpha = 1f;
                cg.interactable = true;
            }
        }

        #region Button
        /// <summary>
        /// The setting is saved in FreeData and also applied to SoundManager right away, so the
        /// change takes effect without a restart.
        /// </summary>
        private void onMusicValueChanged(bool pValue)
        {
            FreeData.enableMusic = pValue;
            SoundManager.getInstance().setMusicEnable(pValue);
        }

        private void onSoundValueChanged(bool pValue)
        {
            FreeData.enableSFX = pValue;
            SoundManager.getInstance().setSoundEnable(pValue);
        }

        /// <summary>
        /// Only the stored flag changes; nothing else is told here.
        /// </summary>
        private void onNotificationValueChanged(bool pValue)
        {
            FreeData.enableNotification = pValue;
        }

        private void btnCommunity_Pressed()
        {
            Application.OpenURL("https://www.facebook.com/example-game-page/");
        }

        private void btnFacebook_Pressed()
        {
            Application.OpenURL("https://www.facebook.com/example-game-page/");
        }

        private void btnLeaderboard_Pressed()
        {
            var gpm = GPlayManager.getInstance();
            if (gpm != null)
            {
                var uuid = "LEADERBOARD_ID_PLACEHOLDER";
                gpm.showLeaderboard(uuid);
            }
        }

        private void btnAchievement_Pressed()
        {
            var gpm = GPlayManager.getInstance();
            if (gpm != null)
            {
                gpm.showAchievement();
            }
        }

        private void btnLanguage_Pressed()
        {
            PushPanel(mLanguagesPanel);
        }

        private void btnBack_Pressed()
        {
            PopPanel();
        }

        private void btnCredit_Pressed()
        {
            PushPanel(mCreditPanel);
        }

        private void btnFeedback_Pressed()
        {
            EmailUtil.sendEmailByDefaultApp(string.Empty, string.Empty, GameConfig.emailTo, new string[] { GameConfig.emailCCTo });
        }

        private void btnGiftCode_Pressed()
        {
            PushPanel(mGiftCodePanel);
        }

        /// <summary>
        /// Hides any earlier error as soon as the player types. The added character is returned
        /// unchanged, so input is never filtered.
        /// </summary>
        private char onValidateCode(string text, int charIndex, char addedChar)
        {
            mTxtCodeMessage.enabled = false;
            return addedChar;
        }

        private void BtnConfimCode_Pressed()
        {
            useCode();
        }

        /// <summary>
        /// Sends the trimmed code and the player id, and blocks the UI with the processing layer
        /// until the server callback arrives.
        /// </summary>
        private void useCode()
        {
            SuperUI.instance.showProcessingLayer(true);
            RServer.useGiftCode(mFieldCode.text.Trim(), FreeData.playerId, (breakPoint, reward) =>
            {
                SuperUI.instance.showProcessingLayer(false);
                // Success requires both a reward object and a positive rewardType. The reward is
                // then granted, shown in a popup, and the window closes.
                if (reward != null && reward.rewardType > 0)
                {                    
                    LogicGeneral.collectRewardsFixedFX(reward.rewardType, reward.rewardAmount, reward.rewardId, false);
                    MenuUI.instance.showRewardPopup(reward.rewardType, reward.rewardId, reward.rewardAmount);
                    hidePanel();
                }
                else
                {
                    mTxtCodeMessage.enabled = true;
                    mTxtCodeMessage.color = Color.red;
                    // Example: reward null with breakPoint 3 shows "Your connection is unstable!".
                    // Any breakPoint other than 1 to 4 falls through to the unavailable-code text.
                    switch (breakPoint)
                    {
                        case 1: mTxtCodeMessage.text = "Could not connect to server!"; break;
                        case 2:
                        case 3: mTxtCodeMessage.text = "Your connection is unstable!"; break;
                        case 4: mTxtCodeMessage.text = "Something went wrong, let's try again later!"; break;
                        default: mTxtCodeMessage.text = "Code is not available!"; break;
                    }
                }
                // Runs after both outcomes, so the field is cleared whether the code worked or
                // not.
                mFieldCode.text = string.Empty;
            });
        }

        /// <summary>
        /// An empty or null clipboard leaves the field's current text untouched.
        /// </summary>
        private void btnPasteCode_Pressed()
        {
            string text = UniClipboard.GetText();
            if (!string.IsNullOrEmpty(text))
            {
                mFieldCode.text = text;
            }
        }

        /// <summary>
        /// Opens the restore page and fills it from whatever cloud state is already known, then
        /// makes sure the player is signed in before waiting for cloud data.
        /// </summary>
        private void btnCloudSave_Pressed()
        {
            PushPanel(mRestorePanel);
            refreshBackUpInfo();
            checkCloudButtons();

            var gpm = GPlayManager.getInstance();
            // Waiting for cloud data starts only when FreeData.lastUserId records an earlier user.
            // Without one, the page keeps the state drawn above.
            if (gpm.isSignIn())
            {
                if (!string.IsNullOrEmpty(FreeData.lastUserId))
                {
                    StartCoroutine(iEWaitForGettingData());
                }
            }
            else
            {
                // On successful sign-in the page is redrawn with the new user id, repeating the
                // steps taken above for an already signed-in player. A failed sign-in leaves the
                // page as first drawn.
                gpm.signIn(false, success =>
                {
                    if (success)
                    {
                        refreshBackUpInfo();
                        checkCloudButtons();

                        if (!string.IsNullOrEmpty(FreeData.lastUserId))
                        {
                            StartCoroutine(iEWaitForGettingData());
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Decides whether backup and restore are offered. Restore needs finished storage transfer
        /// and a signed-in user id. Backup additionally needs a matching or empty saved user id,
        /// readable cloud summary data newer than it by the local summary's IsNewerThan test,
        /// highest stage 3 or more, and 15 seconds since the last send.
        /// </summary>
        private void checkCloudButtons()
        {
            string lastUserId = FreeData.lastUserId;
            string gpmUserId = GPlayManager.userId;
            bool backUpCondition = true;
            bool restoreCondition = true;
            // Without a finished storage transfer or a signed-in id, neither action is possible.
            if (RFirebaseManager.storage == null || !RFirebaseManager.storage.transferSuccess || string.IsNullOrEmpty(gpmUserId))
            {
                backUpCondition = false;
                restoreCondition = false;
            }
            else if (!string.IsNullOrEmpty(lastUserId) && lastUserId != gpmUserId)
            {
                // A different account than the one recorded locally may still restore, but backing
                // up is blocked so it can't overwrite that account's cloud copy.
                backUpCondition = false;
            }
            else
            {
                BaseCompareData cloudSumaryData = new BaseCompareData();

                // Loaded storage data supplies the summary directly. Otherwise the summary saved
                // in FreeData.lastBackUp as JSON is used.
                if (RFirebaseManager.storage != null && RFirebaseManager.storage.storageData != null)
                {
                    cloudSumaryData = RFirebaseManager.storage.summaryData;
                }
                else
                {
                    cloudSumaryData = JsonUtility.FromJson<BaseCompareData>(FreeData.lastBackUp);
                }

                // With no summary to compare against, backup stays off.
                if (cloudSumaryData == null)
                {
                    backUpCondition = false;
                }
                else
                {
                    var currentSumaryData = RFirebaseManager.CreateLocalSumaryData();
                    backUpCondition = currentSumaryData.IsNewerThan(cloudSumaryData, 1, 0);
                }
            }

            // Seconds of real time since the last send, unaffected by timeScale. Example: last
            // send at 100 s and now 108 s gives 8, which is under 15, so backup is disabled.
            float waitTime = Time.unscaledTime - RFirebaseManager.instance.lastTimeSentData;
            if (GameData.getInstance().getGamePlayGroup().highestStage < 3 || waitTime < 15f)
            {
                backUpCondition = false;
            }

            // While inside the cooldown, a WaitUtil countdown keyed to this panel's instance id
            // calls this method again so the buttons can be re-evaluated.
            if (waitTime < 15f)
            {
                WaitUtil.Start(new WaitUtil.CountdownEvent
                {
                    id = GetInstanceID(),
                    unscaledTime = true,
                    waitTime = waitTime,
                    doSomething = offset =>
                    {
                        checkCloudButtons();
                    }
                });
            }

            // Both buttons are only recoloured through SwitchButtonColor; they keep their click
            // listeners, and btnBackUp_Pressed and btnRestorePanel_Pressed do their own transfer
            // check.
            mBtnBackUp.SwitchButtonColor(backUpCondition);
            mBtnRestore.SwitchButtonColor(restoreCondition);
        }

        /// <summary>
        /// Fills the restore page from the same summary source checkCloudButtons uses, and writes
        /// NA or a dashed time whenever the transfer is unfinished or no summary can be read.
        /// </summary>
        private void refreshBackUpInfo()
        {
            if (RFirebaseManager.storage == null || !RFirebaseManager.storage.transferSuccess)
            {
                mTxtSyncTime.text = "--/--/-- --:--:--";
                mTxtResetTime.text = string.Format("Reset Time: {0}", "NA");
                mTxtHighestStage.text = string.Format("Highest Stage: {0}", "NA");
                mTxtCurrentStage.text = string.Format("Current Stage: {0}", "NA");
                mTxtPlayerName.text = string.IsNullOrEmpty(GPlayManager.userName) ? "NA" : GPlayManager.userName;
            }
            else
            {
                BaseCompareData dataSumary = new BaseCompareData();
                if (RFirebaseManager.storage.storageData != null)
                {
                    dataSumary = RFirebaseManager.storage.summaryData;
                }
                else
                {
                    dataSumary = JsonUtility.FromJson<BaseCompareData>(FreeData.lastBackUp);
                }
                if (dataSumary != null)
                {
                    // A blank sync time shows dashes. Otherwise the stored string is parsed with
                    // DateTime.Parse and passed through ConvertToLocalTime before display.
                    mTxtSyncTime.text = string.IsNullOrEmpty(dataSumary.lastTimeSync) ? "--/--/-- --:--:--" : System.DateTime.Parse(dataSumary.lastTimeSync).ConvertToLocalTime().ToString();
                    mTxtResetTime.text = string.Format("Reset Time: {0}", dataSumary.resetTime);
                    mTxtHighestStage.text = string.Format("Highest Stage: {0}", dataSumary.highestStage);
                    mTxtCurrentStage.text = string.Format("Current Stage: {0}", dataSumary.currentStage);
                    mTxtPlayerName.text = GPlayManager.userName;
                }
                else
                {
                    mTxtSyncTime.text = "--/--/-- --:--:--";
                    mTxtResetTime.text = string.Format("Reset Time: {0}", "NA");
                    mTxtHighestStage.text = string.Format("Highest Stage: {0}", "NA");
                    mTxtCurrentStage.text = string.Format("Current Stage: {0}", "NA");
                    mTxtPlayerName.text = string.IsNullOrEmpty(GPlayManager.userName) ? "NA" : GPlayManager.userName;
                }
            }
        }

        /// <summary>
        /// The cloud state must have finished transferring, or the press is ignored.
        /// </summary>
        private void btnBackUp_Pressed()
        {
            if (!RFirebaseManager.storage.transferSuccess) return;

            // Both buttons are dimmed while the save runs. Success, failure and connection error
            // each end in checkCloudButtons, which recolours them again.
            mBtnBackUp.SwitchButtonColor(false);
            mBtnRestore.SwitchButtonColor(false);

            SuperUI.instance.showProcessingLayer(true);
            // The processing layer is hidden in both the result callback and the connection-error
            // callback, so either path unblocks the UI.
            RFirebaseManager.instance.saveGameData(result =>
            {
                SuperUI.instance.showProcessingLayer(false);
                if (result)
                {
                    refreshBackUpInfo();
                }
                checkCloudButtons();
            }, "Setting", 15
                , 0, 0, () =>
                {
                    SuperUI.instance.showProcessingLayer(false);
                    SuperUI.instance.showServerErrorPopup("Couldn't connect to server!", null, "CONNECTION ERROR", 700f, 460f);
                    checkCloudButtons();
                });
        }

        /// <summary>
        /// Asks for confirmation first; only the YES answer starts the restore, and NO does
        /// nothing.
        /// </summary>
        private void btnRestorePanel_Pressed()
        {
            if (!RFirebaseManager.storage.transferSuccess) return;
            SuperUI.instance.showQuestionPopup(new QuestionPopup.SetUp()
            {
                showCloseButton = false,
                title = Lang.get("RESTORE_TITLE"),
                question = Lang.get("RESTORE_QUESTION"),
                yesAnswer = "YES",
                noAnswer = "NO",
                onNo = null,
                onYes = () =>
                {
                    CoroutineUtil.StartCoroutine(iERestoreData());
                }
            }, 900, 600);
        }

        /// <summary>
        /// Fetches the cloud game data, downloading it only if it is not already held, and replaces
        /// the local game with it. On failure or timeout the game is left as it is.
        /// </summary>
        private IEnumerator iERestoreData()
        {
            bool waitSync = true;
            bool success = false;
            string cloudData = string.Empty;
            waitSync = true;

            SuperUI.instance.showProcessingLayer(true);
            // No data held yet, so a download is started. Its callback records the data and the
            // success flag, then clears waitSync to release the wait below.
            if(RFirebaseManager.storage.storageData == null)
            {
                RFirebaseManager.storage.DownloadStorageGameData(load =>
                {
                    if (load)
                    {
                        cloudData = RFirebaseManager.storage.storageData.gameData;
                    }
                    success = load;
                    waitSync = false;
                });
                // Timeout guard of 17 seconds. It ends early once waitSync clears, and onDone acts
                // only if the download has still not answered.
                new ScheduledWait()
                {
                    breakCondition = () =>
                    {
                        return waitSync == false;
                    },
                    onDone = () =>
                    {
                        // Clearing waitSync here releases the WaitUntil below with success still
                        // false, so no rollback happens after the error popup.
                        if (waitSync)
                        {
                            waitSync = false;
                            SuperUI.instance.showProcessingLayer(false);
                            SuperUI.instance.showServerErrorPopup("Couldn't connect to server!", null, "CONNECTION ERROR", 700f, 460f);
                        }
                    },
                    time = 17f
                }.Run();
                
            }
            else
            {
                // Data already downloaded is used at once, and the wait below passes on its first
                // check.
                cloudData = RFirebaseManager.storage.storageData.gameData;
                success = true;
                waitSync = false;
            }
           
            yield return new WaitUntil(() =>
            {
                return waitSync == false;
            });
            SuperUI.instance.showProcessingLayer(false);
            if (success)
            {
                // The rollback is held back frame by frame while the SuperUI intro is playing.
                while (SuperUI.instance.isPlayingIntro())
                {
                    yield return null;
                }

                // All menu panels are closed before the game state is replaced with the downloaded
                // data string.
                MenuUI.instance.hideAllPanels();
                GameManager.instance.rollbackWithData(cloudData);
            }
        }

        /// <summary>
        /// Polls every frame while the restore page is open. It shows the loading layer until
        /// storage data exists, then redraws the page and stops. Leaving the page also stops it and
        /// hides the loading layer.
        /// </summary>
        private IEnumerator iEWaitForGettingData()
        {
            while (true)
            {
                if (mRestorePanel.content.gameObject.activeSelf)
                {
                    if (RFirebaseManager.storage == null || RFirebaseManager.storage.storageData == null)
                    {
                        mLoadingLayer.SetActive(true);
                    }
                    else
                    {
                        mLoadingLayer.SetActive(false);
                        refreshBackUpInfo();
                        checkCloudButtons();
                        break;
                    }
                }
                else
                {
                    mLoadingLayer.SetActive(false);
                    break;
                }
                yield return null;
            }
        }
        #endregion

        #region public

        /// <summary>
        /// Re-applies the frame size of the first active page, checked in this fixed order. If no
        /// page is active the size stays unchanged.
        /// </summary>
        public void autoResize()
        {
            if (mOptionsPanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mOptionsPanel.panelSize;
            }
            else if (mLanguagesPanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mLanguagesPanel.panelSize;
            }
            else if (mCreditPanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mCreditPanel.panelSize;
            }
            else if (mGiftCodePanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mGiftCodePanel.panelSize;
            }
            else if (mRestorePanel.content.gameObject.activeSelf)
            {
                mainPanel.sizeDelta = mRestorePanel.panelSize;
            }
        }

        /// <summary>
        /// These entry points go through PushPanel, so opening a page that is already on top does
        /// nothing.
        /// </summary>
        public void showGiftCodePanel()
        {
            PushPanel(mGiftCodePanel);
        }

        public void showCreditPanel()
        {
            PushPanel(mCreditPanel);
        }

        public void showOptionPanel()
        {
            PushPanel(mOptionsPanel);
        }


        #endregion
    }
}
