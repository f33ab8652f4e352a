/*
 * Drives the game through its UI to check sign-in and the cloud save. Each test uses data folders
 * that sit side by side under one root, one folder per device, and they share the cloud backups.
 * The helpers do four jobs: start a folder signed in as a player and wait out the sync at start,
 * enter the game at a chosen highest stage, open the settings' cloud-save panel, and read the
 * question popup's title. Tests follow one order: start, play, back up or upload, quit, then start
 * another folder and check what is offered. The last test checks the comparison rules alone.
 */
using System;
using System.IO;
using System.Threading;
using IdleDefense;
using Player;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sign-in and the cloud save (J02): backups shared by the data folders of one machine, and their rules.</summary>
    public class CloudSaveTests
    {
        /// <summary>
        /// Unity names an instantiated prefab with a "(Clone)" suffix, so the panel is found by
        /// that name.
        /// </summary>
        private const string SETTINGS = "MenuUI/mSettingPanel(Clone)";
        /// <summary>
        /// The shared yes/no popup; question() reads its title to tell which offer is shown.
        /// </summary>
        private const string QUESTION = "SuperUI/questionPopup";

        /// <summary>Runs frames until the cloud's worker threads have answered pDone.</summary>
        private static void waitFor(Func<bool> pDone)
        {
            // Up to 500 rounds of 0.05 s game time plus 10 ms real sleep, so the worker threads
            // get at least 5 s of real time to answer.
            for (int i = 0; i < 500 && !pDone(); i++)
            {
                Program.wait(0.05f);
                Thread.Sleep(10);
            }
            // Fails the test if the condition never came true within the rounds.
            Assert.True(pDone());
        }

        /// <summary>Starts pFolder signed in as pPlayer through the sync at start.</summary>
        private static void startAs(string pFolder, string pPlayer)
        {
            PlayerTests.startToTap(pFolder, pPlayer);
            // transferSuccess is what the start sync sets, so nothing looks at the popup before
            // the sync has answered.
            waitFor(() => RFirebaseManager.storage.transferSuccess);
            // One more second of frames after the transfer, before the caller asserts on the popup
            // or the panel.
            Program.wait(1);
        }

        /// <summary>
        /// Uploads through the game's own save call with the "Test" tag. It blocks until the
        /// callback reports success; a failed upload leaves done false, and waitFor's assertion
        /// fails.
        /// </summary>
        private static void upload()
        {
            bool done = false;
            RFirebaseManager.instance.saveGameData(success => done = success, "Test");
            waitFor(() => done);
        }

        /// <summary>
        /// Sets and saves highestStage, the value that the backup rule and the save comparisons in
        /// these tests depend on.
        /// </summary>
        private static void enterAtStage(int pHighestStage)
        {
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            GameData.getInstance().getGamePlayGroup().highestStage = pHighestStage;
            GameData.getInstance().getGamePlayGroup().save();
        }

        /// <summary>
        /// Waits a second after each tap so the settings panel and then the cloud-save content are
        /// open before the next find.
        /// </summary>
        private static void openCloudSave()
        {
            Program.run("tap GameUI/btnSettingPanel");
            Program.wait(1);
            Program.run("tap " + SETTINGS + "/content/mBtnCloudSave");
            Program.wait(1);
        }

        private static string question()
        {
            GameObject popup = Program.find(QUESTION);
            // Null when the popup is hidden, so a test can assert that no question was asked.
            return popup.activeInHierarchy ? popup.transform.Find("mTxtTitle").GetComponent<Text>().text : null;
        }

        private static BigNumberAlpha gold()
        {
            // The currency group keeps gold as a string, so it is parsed here for CompareTo.
            return new BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGold());
        }

        [Fact]
        public void J02_BackupInOneDataFolderIsOfferedInAnotherAndRestoredInAMatch()
        {
            // The fresh folder's parent is the shared root, so "phone" and "tablet" are sibling
            // folders that see the same backups.
            string root = Path.GetDirectoryName(TestSetup.newDataFolder());
            startAs(Path.Combine(root, "phone"), "alice");
            enterAtStage(5);
            GameData.getInstance().getCurrencyGroup().addGold(new BigNumberAlpha(1234L));
            openCloudSave();
            Assert.Equal("alice", Program.find(SETTINGS + "/content[4]/mTxtPlayerName").GetComponent<Text>().text);
            // run answers "tapped …" when the tap reached the button.
            Assert.Equal("tapped " + SETTINGS + "/content[4]/mBtnBackUp", Program.run("tap " + SETTINGS + "/content[4]/mBtnBackUp"));
            // The backup is done once the panel shows the backed-up highest stage.
            waitFor(() => Program.find(SETTINGS + "/content[4]/mTxtHighestStage").GetComponent<Text>().text == "Highest Stage: 5");
            Program.run("quit");

            startAs(Path.Combine(root, "tablet"), "alice");
            // The tablet starts with no save of its own, so the sync at start offers alice's
            // backup; Yes imports it.
            Assert.Equal("Cloud Save", question());
            Program.run("tap " + QUESTION + "/mBtnYes");
            Program.wait(1);
            PlayerTests.enterGame();
            Assert.Equal(5, GameData.getInstance().getGamePlayGroup().highestStage);
            // Compared with >= because the backup holds at least the 1234 added on the phone.
            Assert.True(gold().CompareTo(1234) >= 0);

            // Restore in the match rolls back to the backup.
            GameData.getInstance().getCurrencyGroup().addGold(new BigNumberAlpha(1000000L));
            // A million gold is added after the import, so a restore has something to roll back.
            openCloudSave();
            Program.run("tap " + SETTINGS + "/content[4]/mBtnRestore");
            Program.wait(1);
            Assert.Equal("Restore", question());
            Program.run("tap " + QUESTION + "/mBtnYes");
            // Five seconds of frames for the restore to download and reload the save.
            Program.wait(5);
            Assert.True(gold().CompareTo(1000000) < 0);
            Assert.Equal(5, GameData.getInstance().getGamePlayGroup().highestStage);
        }

        [Fact]
        public void SyncAtStart_OffersTheSameUserOnlyANewerSaveAndAnotherUserAlways()
        {
            string root = Path.GetDirectoryName(TestSetup.newDataFolder());
            string phone = Path.Combine(root, "phone");
            startAs(phone, "alice");
            enterAtStage(5);
            upload();
            Program.run("quit");

            // Same player and folder with nothing newer in the cloud, so no question is shown.
            startAs(phone, "alice");
            Assert.Null(question());
            Program.run("quit");

            // bob's save is made on the tablet at stage 2, lower than alice's stage 5 on the
            // phone.
            startAs(Path.Combine(root, "tablet"), "bob");
            enterAtStage(2);
            upload();
            Program.run("quit");

            // Bob's older save is offered on alice's phone, which uploads nothing for him meanwhile.
            startAs(phone, "bob");
            // The save belongs to another user, so it is offered even though it is older.
            Assert.Equal("Different Account", question());
            // Called with no callback while the question is still open; only the returned code 101
            // is checked.
            Assert.Equal(101, RFirebaseManager.instance.saveGameData(null, "Test"));
        }

        [Fact]
        public void Backup_NeedsStageThreeANewerSaveAndItsCooldown()
        {
            // Reads Button.enabled, which the panel switches, rather than interactable.
            Func<bool> backupOn = () => Program.find(SETTINGS + "/content[4]/mBtnBackUp").GetComponent<Button>().enabled;
            startAs(TestSetup.newDataFolder(), "alice");
            enterAtStage(2);
            openCloudSave();
            // Stage 2 is below the stage-3 rule, so backup starts off.
            Assert.False(backupOn());

            GameData.getInstance().getGamePlayGroup().highestStage = 3;
            // The panel is closed and reopened so it re-checks the raised stage.
            Program.run("tap " + SETTINGS + "/mBtnClose");
            openCloudSave();
            Assert.True(backupOn());
            Program.run("tap " + SETTINGS + "/content[4]/mBtnBackUp");
            // lastTimeSentData turns positive once the backup has been sent.
            waitFor(() => RFirebaseManager.instance.lastTimeSentData > 0);
            // Right after a backup the local save is not newer than the cloud, so backup is off
            // again.
            Assert.False(backupOn());

            // Stage 4 makes the local save newer, but after 5 s the cooldown still keeps backup
            // off.
            GameData.getInstance().getGamePlayGroup().highestStage = 4;
            Program.wait(5);
            Assert.False(backupOn());
            // The re-check waits as long again as has passed since the backup: 15 s is past by the check at about 26 s.
            Program.wait(25);
            Assert.True(backupOn());
        }

        [Fact]
        public void CompareData_ResetTimeThenHighestStageThenCurrentStageBeyondTheOffset()
        {
            // The cloud record every case below is compared with: reset 1, highest stage 20,
            // current stage 10.
            var cloud = new BaseCompareData { resetTime = 1, highestStage = 20, currentStage = 10 };
            // A later resetTime wins even with lower stages.
            Assert.True(new BaseCompareData { resetTime = 2, highestStage = 1, currentStage = 1 }.IsNewerThan(cloud));
            // An earlier resetTime loses even with higher stages.
            Assert.False(new BaseCompareData { resetTime = 0, highestStage = 99, currentStage = 99 }.IsNewerThan(cloud));
            // Same resetTime: a higher highestStage wins even when currentStage is lower.
            Assert.True(new BaseCompareData { resetTime = 1, highestStage = 21, currentStage = 1 }.IsNewerThan(cloud));
            // With offsets 4 and 1 passed, a highestStage lead of 1 no longer counts.
            Assert.False(new BaseCompareData { resetTime = 1, highestStage = 21, currentStage = 1 }.IsNewerThan(cloud, 4, 1));
            // Same reset and highest stage with the default offsets: a currentStage lead of 4 (14
            // vs 10) is not enough, while a lead of 5 (15) is.
            Assert.False(new BaseCompareData { resetTime = 1, highestStage = 20, currentStage = 14 }.IsNewerThan(cloud));
            Assert.True(new BaseCompareData { resetTime = 1, highestStage = 20, currentStage = 15 }.IsNewerThan(cloud));
            // Any record is newer than no cloud record.
            Assert.True(cloud.IsNewerThan(null));
        }
    }
}
