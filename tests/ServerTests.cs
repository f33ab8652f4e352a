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
                dateShiftDays = (pNow - DateTime.Now).TotalDays,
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
        private static void resetServerState()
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
            // A new user makes GameInit log in itself; the same request sent while that one is out is dropped.
            RServer.connected = false;
            GPlayManager.getInstance().fakeUser(pUserId, pName);
            RServer.login(null, false);
            waitFor(() => RServer.connected);
            return FreeData.playerId;
        }

        /// <summary>Starts the game to its tap button and waits for the server's date and config.</summary>
        private void startGame()
        {
            PlayerTests.startToTap(mFolder);
            waitFor(() => RServer.getCurrentTime() != null && GameConfig.enableWorldBoss);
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

        private string useCode(string pCode)
        {
            Program.run("tap " + SETTINGS + "/mBtnGiftCode");
            Program.run("type " + SETTINGS + "/mFieldCode " + pCode);
            Assert.StartsWith("tapped", Program.run("tap " + SETTINGS + "/mBtnConfimCode"));
            waitFor(() => Program.find(SETTINGS + "/mTxtCodeMessage").GetComponent<Text>().enabled || !Program.find(SETTINGS).activeSelf);
            return Program.find(SETTINGS + "/mTxtCodeMessage").GetComponent<Text>().text;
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
    }
}
