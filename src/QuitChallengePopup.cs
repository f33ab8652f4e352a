/*
 * Confirms leaving a boss fight, and pauses the game while it is open. For a world boss, Quit
 * posts the total damage to the server behind a processing layer, then shows the result popup with
 * the session damage, whether the post worked or not. Otherwise it either opens the time-out scene
 * when the fight has a reward, or stops the fight and starts the game again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class QuitChallengePopup : BasePanel
    {
        [SerializeField] private Button mBntQuit;
        
        protected override void OnEnable()
        {
            base.OnEnable();
            // The listener is added in OnEnable and removed in OnDisable, so repeated enabling
            // does not stack duplicate handlers.
            mBntQuit.onClick.AddListener(btnQuit_Pressed);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            mBntQuit.onClick.RemoveListener(btnQuit_Pressed);
        }

        private void btnQuit_Pressed()
        {
            var bossFightManager = GameData.getInstance().getBossFightManager();
            var bossFight = bossFightManager.getCurrentBossFight();
            // cache world boss score if user quit during match
            if (bossFight.getCharacterData().isWorldBoss())
            {
                var onlineData = GameData.getInstance().onlineEventGroup;
                var totalDmgReceived = bossFight.totalDmgRecieved;
                var sessionDmgReceived = bossFight.sessionDmgReceived;

                SuperUI.instance.showProcessingLayer(true);
                // The server receives totalDmgRecieved, while the result popup shows
                // sessionDmgReceived.
                RServer.wbPostScore(onlineData.curWBEvent.id_event, totalDmgReceived,
                    (success, result) =>
                    {
                        SuperUI.instance.showProcessingLayer(false);
                        if (!success)
                        {
                            SuperUI.instance.showServerErrorPopup(
                                "Temporary cannot send your score!\nAutoprocess will try again later!",
                                null,
                                "CONNECTION ERROR",
                                700, 460);
                        }

                        MenuUI.instance.showWorldBossFightResultPopup(sessionDmgReceived.GetKKKString());
                    });

                // Returns early without hiding this popup here, so the non-world-boss branches
                // below are skipped.
                return;
            }

            // The time-out scene receives flags (false, false, true), and only this path carries
            // the reward flow onward.
            if (bossFight.hasReward())
            {
                hidePanel();
                MenuUI.instance.showTimeOutScene(false, false, true);
            }
            else
            {
                hidePanel();
                GameManager.instance.stopBossFight();
                GameManager.instance.startGame(0);
            }
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            GameManager.instance.pauseGame(true);
        }

        /// <summary>
        /// Unpauses only after the base hide logic has run.
        /// </summary>
        protected override void onDidHide()
        {
            base.onDidHide();
            GameManager.instance.pauseGame(false);
        }

        public override void hidePanel()
        {
            onDidHide();
        }

        protected override void showPanel()
        {
            onDidShow();
        }
    }
}
