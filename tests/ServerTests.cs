using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using IdleDefense;
using Player;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game against the server stand-in, started on loopback by each test.</summary>
    public class ServerTests : IDisposable
    {
        private static int sPort;

        // The game reads GAME_SERVER_URL once: the whole run points it at a free loopback port, where nothing answers
        // unless a test starts the stand-in.
        [ModuleInitializer]
        internal static void pointAtTestPort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            sPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + sPort + "/game");
        }

        // The server's clock stands here: inside world boss event 7, outside both seasonal windows.
        private static readonly DateTime NOW = new DateTime(2030, 6, 15, 12, 0, 0);

        private readonly string mFolder = TestSetup.newDataFolder();
        private GameServer.Host mServer;

        public ServerTests()
        {
            resetServerState();
        }

        public void Dispose()
        {
            mServer?.Dispose();
            resetServerState();
            GameConfig.enableWorldBoss = false;
            ServerConfig.eventTimes = new List<EventTime>();
        }

        /// <summary>Writes the stand-in's config with its clock at pNow (and pChristmas as Christmas' start) and starts it.</summary>
        private void startServer(DateTime pNow, string pChristmasStart = "2030-12-20 00:00:00")
        {
            writeConfig(pNow, pChristmasStart);
            mServer = GameServer.Host.start(sPort, Path.Combine(mFolder, "config.json"), Path.Combine(mFolder, "server"));
        }

        private void writeConfig(DateTime pNow, string pChristmasStart = "2030-12-20 00:00:00")
        {
            var config = new
            {
                dateShiftDays = (pNow - GameServer.Host.clock).TotalDays,
                keys = new Dictionary<string, string>
                {
                    { "christmas_date_start", pChristmasStart }, { "christmas_date_end", "2031-01-03 00:00:00" },
                    { "easter_date_start", "2030-04-10 00:00:00" }, { "easter_date_end", "2030-04-20 00:00:00" },
                    { "email_to", "help@test.example" }, { "enable_world_boss", "true" }
                },
                giftCodes = new[] { new { code = "GEMS50", reward_type = 1, reward_id = 0, reward_amount = 50 } },
                worldBossEvents = new[] { new { id_event = 7, date_start = "2030-06-10 00:00:00", date_end = "2030-06-20 00:00:00", id_event_group = 1 } },
                rewardGroups = new[]
                {
                    new { id_reward_group = 1, rank_from = 1, rank_to = 1, rewards = new[] { new { reward_type = 1, reward_id = 0, reward_amount = 300 } } },
                    new { id_reward_group = 2, rank_from = 2, rank_to = 3, rewards = new[] { new { reward_type = 1, reward_id = 0, reward_amount = 100 } } }
                }
            };
            File.WriteAllText(Path.Combine(mFolder, "config.json"), JsonSerializer.Serialize(config));
        }

        /// <summary>RServer keeps its clock, login and pending requests in statics: each test starts from none.</summary>
        internal static void resetServerState()
        {
            Type server = typeof(RServer);
            server.GetField("mStartSeverTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            server.GetField("mCheckingDate", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            ((List<string>)server.GetField("mWaitingRequests", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            RServer.connected = false;
        }

        /// <summary>Runs frames until pDone holds (the replies come over the network in real time).</summary>
        private static void waitFor(Func<bool> pDone)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!pDone() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Program.wait(0.1f);
                Thread.Sleep(1);
            }
            Assert.True(pDone());
        }

        /// <summary>Signs in as GameInit's editor user does and logs in to the server; returns the player id it gives.</summary>
        private static int login(string pUserId, string pName)
        {
            // A new user makes GameInit log in itself; the same request sent while that one is out is sent too.
            RServer.connected = false;
            GPlayManager.getInstance().fakeUser(pUserId, pName);
            RServer.login(null, false);
            waitFor(() => RServer.connected);
            return FreeData.playerId;
        }

        /// <summary>Starts the game to its tap button and waits for the server's date, config and the signed-in player's login.</summary>
        private void startGame()
        {
            PlayerTests.startToTap(mFolder);
            waitFor(() => RServer.getCurrentTime() != null && GameConfig.enableWorldBoss && RServer.connected);
        }

        [Fact]
        public void J01_DateLoginAndConfigArrive()
        {
            startServer(NOW);
            startGame();
            Assert.InRange(RServer.getCurrentTime().Value, NOW.AddMinutes(-1), NOW.AddMinutes(5));
            Assert.Equal(new DateTime(2030, 12, 20), ServerConfig.GetEventTime((int)EventType.CHRISTMAS).start);
            Assert.Equal("help@test.example", GameConfig.emailTo);

            int id = login("user-a", "Ann");
            Assert.True(id > 0);
            Assert.True(RServer.connected);
            // The same sign-in id logs in as the same player; another gets its own.
            Assert.Equal(id, login("user-a", "Ann"));
            Assert.NotEqual(id, login("user-b", "Ben"));
        }

        private static float gems()
        {
            return new ralderix.BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGem()).readableValue;
        }

        private const string SETTINGS = "MenuUI/mSettingPanel(Clone)";

        private static string useCode(string pCode)
        {
            Program.run("tap " + SETTINGS + "/content/mBtnGiftCode");
            Program.run("type " + SETTINGS + "/content[2]/mFieldCode " + pCode);
            Assert.StartsWith("tapped", Program.run("tap " + SETTINGS + "/content[2]/mBtnConfimCode"));
            waitFor(() => Program.find(SETTINGS + "/content[2]/mTxtCodeMessage").GetComponent<Text>().enabled || !Program.find(SETTINGS).activeSelf);
            return Program.find(SETTINGS + "/content[2]/mTxtCodeMessage").GetComponent<Text>().text;
        }

        [Fact]
        public void J24_GiftCodeGrantsItsRewardOnce()
        {
            startServer(NOW);
            startGame();
            PlayerTests.enterGame();
            login("user-a", "Ann");
            Program.run("tap GameUI/btnSettingPanel");
            float before = gems();
            useCode("GEMS50");
            Assert.Equal(before + 50, gems());

            Program.run("tap GameUI/btnSettingPanel");
            Assert.Equal("Code is not available!", useCode("GEMS50"));
            Assert.Equal("Code is not available!", useCode("NOSUCHCODE"));
            Assert.Equal(before + 50, gems());
        }

        /// <summary>Starts the game past its tutorials and closes the offline-gold popup, after which it looks for a seasonal event.</summary>
        private void startAndCloseOfflineGold()
        {
            startGame();
            PlayerTests.completeTutorials();
            PlayerTests.enterGame();
            MenuUI.instance.showOfflineGoldPanel(new ralderix.BigNumberAlpha(100L), 0f, false, 0);
            Program.wait(1);
            Assert.StartsWith("tapped", Program.run("tap MenuUI/mOfflineGoldPopup(Clone)/mBtnConfirm"));
            Program.wait(2);
        }

        private static bool shown(string pPath)
        {
            UnityEngine.GameObject found = Program.find(pPath);
            return found != null && found.activeInHierarchy;
        }

        [Fact]
        public void J28_ChristmasPopupAndShortcutInsideTheWindow()
        {
            startServer(NOW, "2030-06-01 00:00:00");
            startAndCloseOfflineGold();
            Assert.True(shown("MenuUI/mChristmasPopup(Clone)"));
            Assert.True(shown("GameUI/btnChristmas"));
            Assert.False(shown("GameUI/btnEaster"));
        }

        [Fact]
        public void EventWindow_FollowsTheServerDate()
        {
            startServer(NOW);
            startAndCloseOfflineGold();
            Assert.False(shown("MenuUI/mChristmasPopup(Clone)"));
            Assert.False(shown("GameUI/btnChristmas"));

            // The server's clock moves into Easter: the game reads it when it next asks the date.
            writeConfig(new DateTime(2030, 4, 15));
            RServer.getDate();
            waitFor(() => RServer.getCurrentTime().Value.Month == 4);
            Assert.True(ServerConfig.IsEaster());
            Assert.False(ServerConfig.IsChristmas());
            Assert.Equal((int)EventType.EASTER, ServerConfig.GetCurrentEvent().id);
            writeConfig(new DateTime(2030, 4, 20, 0, 0, 1));
            RServer.getDate();
            waitFor(() => RServer.getCurrentTime().Value.Day == 20);
            Assert.Null(ServerConfig.GetCurrentEvent());
        }

        /// <summary>Logs in as pUserId and posts pDamage for the current event, as a world boss fight's end does.</summary>
        private static IdleDefense.Server.WBLeaderboardResult fight(string pUserId, string pName, string pDamage)
        {
            login(pUserId, pName);
            OnlineEventGroup events = GameData.getInstance().onlineEventGroup;
            WBEventDefinition current = null;
            RServer.wbCheckEvent(e => current = e);
            waitFor(() => current != null);
            if (current.id_event != events.curWBEvent.id_event) events.initWBEvent(current, RServer.getCurrentTime().Value);
            events.wbEventStartFight();
            ralderix.BigNumberAlpha damage = new ralderix.BigNumberAlpha(pDamage);
            IdleDefense.Server.WBLeaderboardResult posted = null;
            RServer.wbPostScore(current.id_event, damage, (success, result) =>
            {
                events.wbEventSaveFightResult(result, damage);
                posted = result;
            });
            waitFor(() => posted != null);
            return posted;
        }

        private void moveServerClock(DateTime pNow)
        {
            writeConfig(pNow);
            RServer.getDate();
            waitFor(() => Math.Abs((RServer.getCurrentTime().Value - pNow).TotalMinutes) < 5);
        }

        private const string WORLD_BOSS_CARD = "MenuUI/mBossPanel(Clone)/mWorldBossesInfo";

        [Fact]
        public void J19_TwoPlayersPostSeeTheLeaderboardAndClaimOnce()
        {
            startServer(NOW);
            startGame();
            PlayerTests.completeTutorials();
            // The world boss card opens past stage 200.
            GameData.getInstance().getGamePlayGroup().highestStage = 201;
            PlayerTests.enterGame();
            OnlineEventGroup events = GameData.getInstance().onlineEventGroup;

            // The signed-in player fights from the card: its minute runs, then the score is posted and the result shown.
            Program.run("tap GameUI/btnChallengePanel");
            waitFor(() => shown(WORLD_BOSS_CARD + "/mBtnFight") && !shown(WORLD_BOSS_CARD + "/mLoadingLayer"));
            Assert.StartsWith("tapped", Program.run("tap " + WORLD_BOSS_CARD + "/mBtnFight"));
            waitFor(() => shown("MenuUI/mWorldBossFightEndPopup(Clone)"));
            Assert.Equal(1, events.curWbPlayerRank.rank);
            Program.run("tap MenuUI/mWorldBossFightEndPopup(Clone)/mBtnQuit");
            Assert.Equal(1, fight("user-b", "Ben", "1" + new string('0', 9)).rank);
            Assert.Equal(7, events.curWBEvent.id_event);

            // The leaderboard lists both, best first.
            MenuUI.instance.showBossPanel();
            Program.wait(1);
            LeaderboardPanel board = UnityEngine.Object.FindObjectOfType<LeaderboardPanel>(true);
            board.gameObject.SetActive(false);
            MenuUI.instance.bossPanel.showLeaderboard();
            waitFor(() => board.getPlayerInfo(0)?.displayName == "Ben");
            Assert.Equal("player", board.getPlayerInfo(1).displayName);
            Assert.Equal(2, board.getPlayerInfo(1).rank);
            Assert.Equal(1, events.curWbPlayerRank.rank);

            // After the event (not before), Ben claims rank 1's reward, once.
            Assert.Null(claim(events.curWBEvent.id_event));
            moveServerClock(new DateTime(2030, 6, 21));
            Assert.True(events.canClaimRewards());
            Assert.Equal(300, claim(events.curWBEvent.id_event)[0].reward_amount);
            Assert.Null(claim(events.curWBEvent.id_event));
        }

        /// <summary>The rewards the server grants, null when it refuses.</summary>
        private static IdleDefense.Server.WBReward[] claim(int pEventId)
        {
            bool? success = null;
            IdleDefense.Server.WBReward[] rewards = null;
            RServer.wbClaimReward(pEventId, (ok, results) => { success = ok; rewards = results; });
            waitFor(() => success != null);
            return rewards;
        }
    }
}