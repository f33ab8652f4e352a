using System;
using System.Collections.Generic;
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
    /// <summary>The rewards paid outside the battle and the services they go through: check-in, review and like, ads, cross-promotion, the platform's leaderboard and achievements.</summary>
    public class RewardsTests : IDisposable
    {
        private const string CHECKIN = "MenuUI/mDailyRewardPanel(Clone)";
        private const string REVIEW = "MenuUI/mReviewPopup(Clone)";
        private const string LIKE = "MenuUI/mLikeRequestPopup(Clone)";

        private GameServer.Host mServer;

        public RewardsTests()
        {
            ServerTests.resetServerState();
        }

        public void Dispose()
        {
            mServer?.Dispose();
            ServerTests.resetServerState();
        }

        /// <summary>Starts the game server's stand-in where the tests point the game (GAME_SERVER_URL), with no seasonal event, then a new
        /// game signed in as pPlayer to its tap button, and waits for the server's date (and the login of a signed-in player).</summary>
        private void startWithServer(string pPlayer = "player")
        {
            if (mServer == null)
            {
                string folder = Path.GetDirectoryName(TestSetup.newDataFolder());
                string config = Path.Combine(folder, "config.json");
                File.WriteAllText(config, "{\"dateShiftDays\": 0}");
                mServer = GameServer.Host.start(new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL")).Port, config, Path.Combine(folder, "server"));
            }
            ServerTests.resetServerState();
            PlayerTests.startToTap(null, pPlayer);
            for (int i = 0; i < 300 && !(RServer.getCurrentTime() != null && (RServer.connected || pPlayer == "")); i++)
            {
                Program.wait(0.05f);
                Thread.Sleep(10);
            }
            Assert.NotNull(RServer.getCurrentTime());
        }

        /// <summary>Collects what the game logs from now on (the engine's stand-in logs each page opened, the sign-in stand-in each score and achievement).</summary>
        private static List<string> recordLog(List<string> pLog = null)
        {
            List<string> log = pLog ?? new List<string>();
            Application.logMessageReceived += (pCondition, pStackTrace, pType) => log.Add(pCondition);
            return log;
        }

        private static bool shown(string pPath)
        {
            GameObject found = Program.find(pPath);
            return found != null && found.activeInHierarchy;
        }

        [Fact]
        public void J16_TheDaysCardPaysOnceAndTheNextRunOnTheSameDayOpensNoPanel()
        {
            string dataPath = PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            GameData.getInstance().getGamePlayGroup().highestStage = 20;
            PlayerTests.enterGame();
            Assert.True(shown(CHECKIN));
            BigNumberAlpha before = StoreTests.gems();
            Program.wait(1);
            // Day 1: 20 gems.
            Assert.Equal("tapped " + CHECKIN + "/mClaimCardShow/btnClaim", Program.run("tap " + CHECKIN + "/mClaimCardShow/btnClaim"));
            Program.wait(2);
            Assert.Equal(0, (before + 20).CompareTo(StoreTests.gems()));
            // Closing, which claims an unclaimed card, pays nothing more.
            Program.run("tap " + CHECKIN + "/mBtnClose");
            Program.wait(2);
            Assert.Equal(0, (before + 20).CompareTo(StoreTests.gems()));
            Program.run("quit");

            PlayerTests.startToTap(dataPath);
            PlayerTests.enterGame();
            Program.wait(2);
            Assert.False(shown(CHECKIN));
        }

        [Fact]
        public void J27_TheLikePromptsConfirmOpensItsPageAndPaysOnce()
        {
            PlayerTests.startToTap();
            List<string> log = recordLog();
            PlayerTests.completeTutorials();
            // A player who has gone home once is asked after three minutes.
            GameData.getInstance().getGamePlayGroup().resetTime = 1;
            PlayerTests.enterGame();
            for (int i = 0; i < 240 && !shown(LIKE); i++) Program.wait(1);
            BigNumberAlpha before = StoreTests.gems();
            Assert.Equal("tapped " + LIKE + "/mBtnConfirm", Program.run("tap " + LIKE + "/mBtnConfirm"));
            Program.wait(2);
            Assert.Contains("OpenURL: https://www.facebook.com/ExampleGamePage/", log);
            Assert.Equal(0, (before + 100).CompareTo(StoreTests.gems()));
            Assert.True(GameData.getInstance().playTrackingGroup.pressedLike);
            Assert.False(shown(LIKE));
        }

        [Fact]
        public void J27_SignedInTheReviewAfterTheCheckInOpensTheStoreOnTheFourthStar_NobodySignedInNoReview()
        {
            foreach (string player in new[] { "", "player" })
            {
                startWithServer(player);
                List<string> log = recordLog();
                PlayerTests.completeTutorials();
                GameData.getInstance().getGamePlayGroup().highestStage = 20;
                PlayerTests.enterGame();
                // Day 1's card, closed unclaimed: closing claims it, then the review is asked once the milestone's popup is closed too.
                Program.run("tap " + CHECKIN + "/mBtnClose");
                Program.wait(1);
                Program.run("tap MenuUI/mMilestonePopup(Clone)/mBtnClose");
                Program.wait(2);
                Assert.Equal(player != "", shown(REVIEW));
                if (player == "") continue;
                Assert.Equal("tapped " + REVIEW + "/mReviewStars[3]", Program.run("tap " + REVIEW + "/mReviewStars[3]"));
                Program.wait(1);
                Assert.Contains(log, pLine => pLine.StartsWith("OpenURL: https://play.google.com/store/apps/details?id="));
                Assert.True(GameData.getInstance().playTrackingGroup.reviewed);
                Assert.False(shown(REVIEW));
            }
        }

        [Fact]
        public void J29_TheHudsAdPaysItsGemsAndIsRefusedAtTheDaysLimit()
        {
            const string AD = "GameUI/btnRecommendAdHolder/btnRecommendAd", ROW = "MenuUI/StorePanel/mVideoAdItem/mBtnWatch";
            // A new player has the day's five videos (three more each hour), and the badge offers one.
            startWithServer();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            BigNumberAlpha before = StoreTests.gems();
            Assert.Equal("tapped " + AD, Program.run("tap " + AD));
            Program.wait(2);
            Assert.Equal(0, (before + 10).CompareTo(StoreTests.gems()));
            Assert.Equal(4, FreeData.remainingViewAd);

            // The badge stays up while the five are watched in the store's row; then its ad pays nothing.
            startWithServer();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal("tapped " + ROW, Program.run("tap " + ROW));
                Program.wait(1);
            }
            Program.run("tap MenuUI/StorePanel/mBtnClose");
            before = StoreTests.gems();
            Assert.Equal("tapped " + AD, Program.run("tap " + AD));
            Program.wait(2);
            Assert.Equal(0, before.CompareTo(StoreTests.gems()));
            Assert.Equal(0, FreeData.remainingViewAd);
        }

        [Fact]
        public void J30_WithNoAppInstalledTheOfferOpensTheMarketAndPaysNoGems()
        {
            const string OFFER = "MenuUI/StorePanel/mMicsGrid/CrossAppItem";
            PlayerTests.startToTap();
            List<string> log = recordLog();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            Program.run("tap GameUI/btnStorePanel");
            Program.wait(3);
            BigNumberAlpha before = StoreTests.gems();
            Assert.Equal("tapped " + OFFER + "/mBtnConfirm", Program.run("tap " + OFFER + "/mBtnConfirm"));
            Assert.Contains(log, pLine => pLine.StartsWith("OpenURL: market://details?id="));
            // Back from the market: the game looks for the app, finds none, and the offer stays.
            Program.run("background");
            Program.run("foreground");
            Program.wait(2);
            Assert.Equal(0, before.CompareTo(StoreTests.gems()));
            Assert.True(shown(OFFER));
            Assert.Equal("25 Gems", Program.find(OFFER + "/mTxtDescription").GetComponent<Text>().text);
        }

        [Fact]
        public void J17_TheLastTierClaimedIsSavedAsFinished()
        {
            const string PANEL = "MenuUI/mObjectivePanel(Clone)";
            string dataPath = PlayerTests.startToTap();
            PlayerTests.completeTutorials();
            GameData data = GameData.getInstance();
            // "Hero Trainer"'s ten tiers ask for a hero at level 10, 20, ... 100.
            data.getAlliesGroup().getUnitById(data.getGamePlayGroup().getEquippedAllies().getValueAt(0)).setLevel(100);
            PlayerTests.enterGame();
            AchievementData trainer = data.objectiveGroup.achievementsData.getDataById<AchievementData>(1);
            // The panel stops game time, so a claimed row's slide to its next tier ends only when the panel is reopened.
            for (int tier = 1; tier <= 10; tier++)
            {
                Program.run("tap GameUI/btnObjectivePanel");
                Program.run("tap " + PANEL + "/button[2]");
                Program.wait(1);
                Assert.Equal("tapped " + PANEL + "/mGrid/progressRootObj/mBtnClaim", Program.run("tap " + PANEL + "/mGrid/progressRootObj/mBtnClaim"));
                Program.wait(1);
                Assert.Equal(tier + 1, trainer.currentTaget);
                Program.run("tap " + PANEL + "/mBtnClose");
                Program.wait(1);
            }
            Assert.True(trainer.isFinished());

            // No game save since: a new start from the stored save has it finished, so it pays no more.
            PlayerPrefs.Save();
            data = DataTests.startGame(dataPath);
            Assert.True(data.objectiveGroup.achievementsData.getDataById<AchievementData>(1).isFinished());
        }

        [Fact]
        public void J32_ASignedInPlayersStageIsPostedAndAnAchievementUnlockedOnce_NobodySignedInPostsNothing()
        {
            const string PANEL = "MenuUI/mObjectivePanel(Clone)";
            foreach (string player in new[] { "player", "" })
            {
                string dataPath = PlayerTests.startToTap(null, player);
                List<string> log = recordLog();
                PlayerTests.completeTutorials();
                GameData data = GameData.getInstance();
                data.getGamePlayGroup().highestStage = 12;
                data.getAlliesGroup().getUnitById(data.getGamePlayGroup().getEquippedAllies().getValueAt(0)).setLevel(10);
                PlayerTests.enterGame();
                // The achievements' first row: "Hero Trainer", a hero at level 10.
                Program.run("tap GameUI/btnObjectivePanel");
                Program.run("tap " + PANEL + "/button[2]");
                Program.wait(1);
                Assert.Equal("tapped " + PANEL + "/mGrid/progressRootObj/mBtnClaim", Program.run("tap " + PANEL + "/mGrid/progressRootObj/mBtnClaim"));
                Program.wait(1);
                AchievementData trainer = data.objectiveGroup.achievementsData.getDataById<AchievementData>(1);
                Assert.Equal(2, trainer.currentTaget);
                Assert.Equal(player == "" ? 0 : 12, data.getGamePlayGroup().getHighestStagePosted());
                Assert.Equal(player != "", trainer.achievementPosted);
                if (player == "")
                {
                    Assert.DoesNotContain(log, pLine => pLine.Contains(" posted score") || pLine.Contains(" unlocked achievement"));
                    continue;
                }
                // Once: the next run posts neither again.
                Program.run("quit");
                PlayerTests.startToTap(dataPath, player);
                recordLog(log);
                PlayerTests.enterGame();
                Program.wait(1);
                Assert.Equal(new[] { "GPlayManager: player posted score 12 to LEADERBOARD_ID", "GPlayManager: player unlocked achievement ACH_01" },
                    log.FindAll(pLine => pLine.StartsWith("GPlayManager: player")));
            }
        }
    }
}
