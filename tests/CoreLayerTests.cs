/*
 * Exercises the core layer directly, without the menus. It covers a DataGroup tree saved through a
 * OneKeyDataSaver and reloaded after a restart, one folder's whole-save text written over
 * another's, GameEncryption round trips, BigNumberAlpha arithmetic, parsing and unit strings,
 * TimerTask countdowns across a closed game, the RGame event bus and Lang lookups. Tree builds its
 * entries with fixed ids, so a second Tree on a new saver for the same folder maps onto the saved
 * entries. A restart is always Engine.Quit followed by startWorld on the same folder, and
 * startWorld must come before a Tree is built because it supplies the saver.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using IdleDefense;
using ralderix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The core layer (save tree, whole-save text, big numbers, countdowns, event bus, texts).</summary>
    public class CoreLayerTests
    {
        /// <summary>A saved tree like the game's groups: values of every kind and a list that grows at run time.</summary>
        private class Tree
        {
            /// <summary>
            /// The group is keyed "t0" under the saver; each field below is an entry of it.
            /// </summary>
            public DataGroup root;
            public IntegerData level;
            public StringData gold;
            public BoolData seen;
            public FloatData rune;
            public LongData time;
            public IntArrayString equipped;
            public DataGroup slots;

            public Tree(OneKeyDataSaver pSaver)
            {
                root = new DataGroup("t0", pSaver);
                // Id 0 with default 1: after clearData the test gets 1 back.
                level = root.addData(IntegerData.create(0, 1));
                // Gold is kept as a string, with "0" as its default.
                gold = root.addData(StringData.create(1, "0"));
                seen = root.addData(BoolData.create(2));
                rune = root.addData(FloatData.create(3));
                time = root.addData(LongData.create(4));
                // -1 fills unset positions, so setting position 2 to 7 lists as {-1, -1, 7}.
                equipped = root.addData(IntArrayString.create(5, -1));
                // A nested group whose children are added at run time, as the game's artifact list
                // is.
                slots = root.addData(DataGroup.create(6));
            }

            /// <summary>Loads as ArtifactGroup does: the list is rebuilt to its saved size, then loaded.</summary>
            public void load()
            {
                root.load();
                // Recreates the children from the current size up to getLastChildAdded, using the
                // same ids as when they were added. For example, three saved children on a fresh
                // Tree give size 0 and a count of 3, so ids 0, 1 and 2 are rebuilt before
                // slots.load() fills them.
                for (int i = slots.size(); i < slots.getLastChildAdded(); i++)
                    slots.addData(IntegerData.create(i));
                slots.load();
            }
        }

        /// <summary>
        /// Resets the engine on pFolder with a new RGame, then returns a fresh saver under the key
        /// "gD", the same key the hand-built GameData in DataTests uses.
        /// </summary>
        private static OneKeyDataSaver startWorld(string pFolder)
        {
            Engine.LogToConsole = false;
            Engine.Reset(pFolder);
            RGame.newInstance();
            return OneKeyDataSaver.create("gD", PrefFileData.create());
        }

        [Fact]
        public void savedGroupTreeLoadsBackAfterRestart()
        {
            string folder = TestSetup.newDataFolder();
            Tree tree = new Tree(startWorld(folder));
            tree.level.setValue(42);
            // Commas, quotes, a backslash, a non-ASCII letter and a newline check that the save
            // text escapes and restores them.
            tree.gold.setValue("1,234,\"567\"\\ é\n");
            tree.seen.setValue(true);
            // 12.375 is 12 + 3/8, exact in a float, so an exact Equal is sound.
            tree.rune.setValue(12.375f);
            // Beyond int range, to check that longs keep all their digits.
            tree.time.setValue(1234567890123L);
            tree.equipped.setValueAt(2, 7);
            for (int i = 0; i < 3; i++)
                tree.slots.addData(IntegerData.create(i)).setValue(100 + i);
            // save puts the values into the saver, and commit persists them for the restart below.
            tree.root.save();
            tree.root.commit();

            Engine.Quit();
            Tree back = new Tree(startWorld(folder));
            back.load();
            Assert.Equal(42, back.level.getValue());
            Assert.Equal("1,234,\"567\"\\ é\n", back.gold.getValue());
            Assert.True(back.seen.getValue());
            Assert.Equal(12.375f, back.rune.getValue());
            Assert.Equal(1234567890123L, back.time.getValue());
            // Positions 0 and 1 were never set, so they keep the -1 default.
            Assert.Equal(new List<int> { -1, -1, 7 }, back.equipped.listValues());
            Assert.Equal(3, back.slots.size());
            // Child id 2 was set to 100 + 2.
            Assert.Equal(102, back.slots.getDataById<IntegerData>(2).getValue());

            // clearData drops the entries: the next load gives the defaults.
            back.level.clearData();
            // The cleared entry must be committed, or the restart would not see it gone.
            back.root.commit();
            Engine.Quit();
            Tree cleared = new Tree(startWorld(folder));
            cleared.load();
            Assert.Equal(1, cleared.level.getValue());
            // Clearing one entry leaves the others, such as equipped, as saved.
            Assert.Equal(7, cleared.equipped.getValueAt(2));
        }

        [Fact]
        public void wholeSaveTextReplacesAnotherDevicesSave()
        {
            Tree first = new Tree(startWorld(TestSetup.newDataFolder()));
            first.level.setValue(9);
            first.gold.setValue("5,000");
            first.root.save();
            // The whole save as one text, as the cloud carries it.
            string content = first.root.getDataSaver().getFullDataContent();
            Engine.Quit();

            // The cloud import of GameInit.importData: reset, the text written over this device's save, reloaded.
            string folder = TestSetup.newDataFolder();
            OneKeyDataSaver saver = startWorld(folder);
            Tree second = new Tree(saver);
            second.level.setValue(3);
            second.seen.setValue(true);
            second.root.save();
            // resetData clears this device's values before the other device's text is written over
            // the save.
            second.root.resetData();
            saver.saveTextContent(content);
            // The text is written, then read back into the saver, before the tree loads from it.
            saver.loadTextContent();
            second.load();
            Assert.Equal(9, second.level.getValue());
            Assert.Equal("5,000", second.gold.getValue());

            // Without commit the imported save would not survive the restart below.
            saver.commit();
            Engine.Quit();
            Tree after = new Tree(startWorld(folder));
            after.load();
            Assert.Equal(9, after.level.getValue());
            // seen was true only on this device and is absent from the imported text, so it comes
            // back false: the text replaces the save rather than merging with it.
            Assert.False(after.seen.getValue());
        }

        [Fact]
        public void gameEncryptionRoundTripsServerText()
        {
            GameEncryption encryption = GameEncryption.create(new byte[] { 17, 99, 3, 250 });
            string text = "{\"id_player\":\"abc\",\"score\":\"1,234\"} é";
            string sent = encryption.encryptValue(text);
            // The output must differ from plain Base64 of the UTF-8 bytes, so some encryption was
            // applied.
            Assert.NotEqual(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)), sent);
            Assert.Equal(text, encryption.decryptValue(sent));
            // Empty text encrypts to empty text.
            Assert.Equal(string.Empty, encryption.encryptValue(string.Empty));
        }

        [Fact]
        public void bigNumberArithmeticAndComparison()
        {
            BigNumberAlpha gold = BigNumberAlpha.Create("999,999,999,999,999");
            // Adding 1 to 999,999,999,999,999 carries into a sixteenth digit.
            gold.Add(BigNumberAlpha.One);
            Assert.Equal("1,000,000,000,000,000", gold.GetString(true));
            gold.Subtract(BigNumberAlpha.Create(1000));
            // Subtracting 1000 gives 999,999,999,999,000, and ToString prints it without commas.
            Assert.Equal("999999999999000", gold.ToString());

            BigNumberAlpha cost = BigNumberAlpha.Create(182) * BigNumberAlpha.Create(1.5f).Pow(60);
            // 1.5^60 is about 3.68e10, and 182 times that is about 6.69e12, shown in the T unit.
            Assert.Equal("6.69T", cost.GetKKKString());
            BigNumberAlpha huge = BigNumberAlpha.Ten.Pow(100) * 3;
            // 3e100 divided by 1e99 is 30.
            Assert.Equal(0, (huge / BigNumberAlpha.Ten.Pow(99)).CompareTo(30));
            Assert.Equal(0, (huge - huge).CompareTo(0));
            Assert.Equal(150, (BigNumberAlpha.OneHundred * 1.5f).ToInt());

            Assert.True(huge.CompareTo(cost) > 0);
            Assert.True(cost.CompareTo(huge) < 0);
            Assert.True(BigNumberAlpha.Create(-5).CompareTo(BigNumberAlpha.Create(3)) < 0);
            Assert.True(BigNumberAlpha.Create(-5).CompareTo(BigNumberAlpha.Create(-3)) < 0);
            // Zero minus 3e100 is negative and below -1, so the sign is kept across large
            // magnitudes.
            Assert.True((BigNumberAlpha.Create(0) - huge).CompareTo(BigNumberAlpha.Create(-1)) < 0);
            // Max returns one of its arguments as the same instance.
            Assert.Same(huge, BigNumberAlpha.Max(cost, huge));
        }

        [Fact]
        public void bigNumberParsesAndDisplaysAcrossUnits()
        {
            // The comma strings CurrencyGroup saves parse back to the same number.
            foreach (BigNumberAlpha value in new[] { BigNumberAlpha.Create(1234567), BigNumberAlpha.Create(7.25f) * BigNumberAlpha.Ten.Pow(40), BigNumberAlpha.Create("0") })
                Assert.Equal(0, BigNumberAlpha.Create(value.GetString(true)).CompareTo(value));
            // Grouping commas go into the whole part only, and the .5 fraction is kept.
            Assert.Equal("1,234,567.5", BigNumberAlpha.Create("1234567.5").GetString(true));
            Assert.Equal("-1,000", BigNumberAlpha.Create("-1,000").GetString(true));
            // An empty string parses as zero.
            Assert.Equal(0, BigNumberAlpha.Create("").CompareTo(0));

            // Units step by a thousand: K, M, B and T, then doubled letters from 1e15 (AA, BB, …),
            // up to ZZ at 1e90 and AAA at 1e93. Three digits are shown, so 12,345 gives 12.3K and
            // 123,456 gives 123K. Digits are cut rather than rounded, so 999,999,999,999,999 stays
            // 999T.
            var cases = new Dictionary<string, string>
            {
                { "999", "999" }, { "1000", "1.00K" }, { "12,345", "12.3K" }, { "123,456", "123K" }, { "1,234,567", "1.23M" },
                { "1,000,000,000", "1.00B" }, { "1,000,000,000,000", "1.00T" }, { "999,999,999,999,999", "999T" },
                { "1,000,000,000,000,000", "1.00AA" }, { "12,300,000,000,000,000", "12.3AA" }, { "1,000,000,000,000,000,000", "1.00BB" },
                { "1" + new string('0', 90), "1.00ZZ" }, { "1" + new string('0', 93), "1.00AAA" },
            };
            foreach (var pair in cases)
                Assert.Equal(pair.Value, BigNumberAlpha.Create(pair.Key).GetKKKString());
            // 456,789 times a float shows as 456K, cut rather than rounded up.
            Assert.Equal("456K", (BigNumberAlpha.Create(456789) * 1f).GetKKKString());
            // Below a thousand the fraction is dropped: 999.9 shows as 999.
            Assert.Equal("999", BigNumberAlpha.Create("999.9").GetKKKString());
        }

        [Fact]
        public void timerTaskFinishesWhileGameIsClosed()
        {
            // The only clock is the device's: the game stays closed for a real 1.2 seconds.
            string folder = TestSetup.newDataFolder();
            DataGroup root = new DataGroup("t0", startWorld(folder));
            TimerTask shortTask = root.addData(TimerTask.createTask(0));
            TimerTask longTask = root.addData(TimerTask.createTask(1));
            // The short task runs 1 s and the long one an hour, so only the short one ends while
            // the game is closed.
            shortTask.start(1);
            longTask.start(3600);
            Assert.Equal(1, shortTask.getRemainSeconds());
            // Committed so the start times survive Engine.Quit.
            root.commit();
            Engine.Quit();
            // 1.2 s of real sleep passes the short task's 1 s.
            Thread.Sleep(1200);

            root = new DataGroup("t0", startWorld(folder));
            shortTask = root.addData(TimerTask.createTask(0));
            longTask = root.addData(TimerTask.createTask(1));
            int finishes = 0;
            int remain = 1;
            // The listeners are set before load, so a finish found on load or on the next frames
            // reaches them; remain keeps the seconds passed.
            shortTask.setTaskFinishListener((task, seconds) => { finishes++; remain = seconds; });
            // Adds 10 rather than 1, so a wrong finish of the long task shows in the count.
            longTask.setTaskFinishListener((task, seconds) => finishes += 10);
            root.load();
            Assert.True(shortTask.isRunning());
            // Right after load the task is still running with 0 s left; the finish comes on the
            // frames that follow.
            Assert.Equal(0, shortTask.getRemainSeconds());
            Engine.Step(0.02f);
            Engine.Step(0.02f);
            // Two frames give exactly one finish, with the seconds passed at zero or below.
            Assert.Equal(1, finishes);
            Assert.True(remain <= 0);
            Assert.False(shortTask.isRunning());
            Assert.True(longTask.isRunning());
            // The hour has lost the time spent closed; the range allows for slack.
            Assert.InRange(longTask.getRemainSeconds(), 3590, 3599);

            // The finish was saved: the task does not run again after the next start.
            Engine.Quit();
            root = new DataGroup("t0", startWorld(folder));
            shortTask = root.addData(TimerTask.createTask(0));
            root.load();
            Assert.False(shortTask.isRunning());
        }

        private class Listener
        {
            /// <summary>
            /// Each handler records a string, so one list shows both the delivery order and the
            /// event data.
            /// </summary>
            public List<string> calls = new List<string>();
            public void onEndOfDay(EndOfDayEvent pEvent) { calls.Add("day" + pEvent.totalDay); }
            public void onEndOfDayToo(EndOfDayEvent pEvent) { calls.Add("too" + pEvent.totalDay); }
            public void onOfflineGold(CollectOfflineGoldEvent pEvent) { calls.Add("gold" + pEvent.offlineGold.GetKKKString()); }
        }

        [Fact]
        public void eventBusDeliversByTypeAndRemovesListeners()
        {
            startWorld(TestSetup.newDataFolder());
            Listener listener = new Listener();
            // Method groups, as the game adds and removes them: each call makes a new delegate.
            RGame.addListener<EndOfDayEvent>(listener.onEndOfDay);
            RGame.addListener<EndOfDayEvent>(listener.onEndOfDayToo);
            RGame.addListener<CollectOfflineGoldEvent>(listener.onOfflineGold);
            RGame.raiseEvent(new EndOfDayEvent { totalDay = 3 });
            CollectOfflineGoldEvent gold = new CollectOfflineGoldEvent();
            gold.offlineGold.Add(BigNumberAlpha.Create(2500));
            RGame.raiseEvent(gold);
            // Handlers for one event type run in the order they were added; 2500 gold shows as
            // 2.50K.
            Assert.Equal(new[] { "day3", "too3", "gold2.50K" }, listener.calls);

            listener.calls.Clear();
            // Removing works with a new delegate made from the same method group.
            RGame.removeListener<EndOfDayEvent>(listener.onEndOfDay);
            RGame.removeListener<CollectOfflineGoldEvent>(listener.onOfflineGold);
            RGame.raiseEvent(new EndOfDayEvent { totalDay = 4 });
            RGame.raiseEvent(gold);
            // Only the remaining EndOfDay handler runs, and the gold event reaches no one.
            Assert.Equal(new[] { "too4" }, listener.calls);
        }

        [Fact]
        public void langLooksUpShippedTextsByNumberAndKey()
        {
            Engine.LogToConsole = false;
            Engine.Reset(TestSetup.newDataFolder());
            // Loads the shipped lang text, the same file the game loads.
            Lang.load(ParserUtils.getTextContent("Data/lang"));
            Assert.Equal("Common", Lang.get(187));
            Assert.Equal("Unlocks at rank {0}", Lang.get(228));
            // A number and its string form find the same entry.
            Assert.Equal(Lang.get(228), Lang.get("228"));
            // Named keys such as RESTORE_TITLE resolve too, giving the title the restore popup
            // shows.
            Assert.Equal("Restore", Lang.get("RESTORE_TITLE"));
            Assert.False(string.IsNullOrEmpty(Lang.get("RESTORE_QUESTION")));
        }
    }
}
