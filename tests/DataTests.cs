/*
 * Starts the game core as the loading scene does and checks three things: the shipped data files
 * parse into GameData's groups with the expected counts and links, a saved game comes back after a
 * restart, and a save from a rejected version is wiped at start. startGame resets the engine on a
 * folder, adds GameInit and steps one frame. It then asserts that the GameData instance changed,
 * so each test works on a GameData built from that folder. The counts checked are those of the
 * shipped files, so changing a data file means changing the matching numbers here.
 */
using System.Collections.Generic;
using System.Linq;
using IdleDefense;
using Stores;
using IdleDefense.UpgradeUI;
using ralderix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>GameData, its data model and the shipped data files.</summary>
    public class DataTests
    {
        /// <summary>Starts the game core as the loading scene does: GameInit builds RGame, Lang and GameData from the save in pFolder.</summary>
        internal static GameData startGame(string pFolder)
        {
            Engine.LogToConsole = false;
            Engine.Reset(pFolder);
            GameData before = GameData.getInstance();
            // GameInit does its work on the frame Engine.Step runs.
            new GameObject("GameInit").AddComponent<GameInit>();
            Engine.Step(0.02f);
            // Guards against reading a GameData left from an earlier test.
            Assert.NotSame(before, GameData.getInstance());
            return GameData.getInstance();
        }

        [Fact]
        public void unitFilesParseIntoAlliesEnemiesAndBosses()
        {
            GameData data = startGame(TestSetup.newDataFolder());
            AlliesGroup allies = data.getAlliesGroup();
            // Ids 0 to 14, in file order.
            Assert.Equal(Enumerable.Range(0, 15), allies.getAllCharacters().Select(c => c.getId()));
            Assert.Equal(3, allies.getTotalAlliesType());
            Assert.All(allies.getAllCharacters(), c =>
            {
                Assert.True(c.isHero());
                Assert.True(c.getHp().CompareTo(0) > 0);
                Assert.NotNull(c.getBiggestAttackData());
                Assert.False(string.IsNullOrEmpty(c.getName()));
            });
            // On a new save the first hero is unlocked and the last is locked.
            Assert.True(allies.getUnitById(0).isUnlocked());
            Assert.False(allies.getUnitById(14).isUnlocked());

            // Enemies come in worlds of five: boss, mini boss, two melee minions and an archer.
            UnitGroup enemies = data.getEnemyGroup();
            Assert.Equal(25, enemies.getTotalUnit());
            for (int id = 0; id < 25; id++)
            {
                CharacterData enemy = enemies.getUnitById(id);
                Assert.False(enemy.isHero());
                // Position in the world of five gives the type: position 0 is 2 (boss), 1 is 1
                // (mini boss), the rest 0. For example, id 13 is 13 % 5 = 3, so type 0.
                Assert.Equal(id % 5 == 0 ? 2 : id % 5 == 1 ? 1 : 0, enemy.getUnitType());
                // Only position 3, the archer, attacks at range.
                Assert.Equal(id % 5 != 3, enemy.getBiggestAttackData().isMelee());
            }

            BossFightManager bosses = data.getBossFightManager();
            // Two boss fights: the daily boss at id 0 and the world boss.
            Assert.Equal(2, bosses.getTotalUnits());
            CharacterData dailyBoss = bosses.getBossFightInfoById(0).getCharacterData();
            Assert.False(dailyBoss.isWorldBoss());
            Assert.True(bosses.getWorldBossInfo().getCharacterData().isWorldBoss());
            // The fight is set up for level 101; HP must grow from level 0 to level 1.
            dailyBoss.calcBossInfo(101);
            Assert.True(dailyBoss.getBossHP(0).CompareTo(0) > 0);
            Assert.True(dailyBoss.getBossHP(1).CompareTo(dailyBoss.getBossHP(0)) > 0);
        }

        [Fact]
        public void skillFileGivesEveryHeroThreeSkillsAndBossesTheirOwn()
        {
            GameData data = startGame(TestSetup.newDataFolder());
            foreach (CharacterData hero in data.getAlliesGroup().getAllCharacters())
            {
                HeroSkill skill = hero.getSkillData();
                Assert.Equal(3, skill.skills.Count);
                // Active skill ids step by three per hero: hero 4's is 12.
                Assert.Equal(hero.getId() * 3, skill.getActiveSkill().getId());
                Assert.True(skill.getActiveSkill().isActiveType());
                // Index 1 is a passive skill.
                Assert.False(skill.getSkillByIndex(1).isActiveType());
                Assert.False(string.IsNullOrEmpty(skill.getActiveSkill().getName()));
            }
            Assert.Equal(15f, data.getAlliesGroup().getUnitById(0).getSkillData().getActiveSkill().getBaseCooldown());

            // Only the enemy bosses (0, 5, 10, 15, 20) cast skills; both big bosses do.
            UnitGroup enemies = data.getEnemyGroup();
            for (int id = 0; id < 25; id++)
                Assert.Equal(id % 5 == 0, enemies.getUnitById(id).getSkillData() != null);
            Assert.Equal(55, enemies.getUnitById(5).getSkillData().getActiveSkill().getId());
            for (int i = 0; i < 2; i++)
                Assert.Equal(80 + i, data.getBossFightManager().getBossFightInfoByIndex(i).getCharacterData().getSkillData().getActiveSkill().getId());
        }

        [Fact]
        public void artifactBonusFileGivesEveryBuff()
        {
            GameData data = startGame(TestSetup.newDataFolder());
            List<ArtifactBonus> bonuses = data.getArtifactGroup().getBonusInfoList();
            // Ids 0 to 44, in file order.
            Assert.Equal(Enumerable.Range(0, 45), bonuses.Select(b => b.getId()));
            Assert.All(bonuses, b =>
            {
                Assert.False(string.IsNullOrEmpty(b.getName()));
                // Every bonus's text id must resolve to a shipped text.
                Assert.False(string.IsNullOrEmpty(Lang.get(b.getTextId())));
            });
            // The first reroll of an artifact picks base damage, base defence and a rare bonus.
            Assert.True(bonuses.First(b => b.getId() == ArtifactBonus.ID_BASE_DAMAGE).isPrimary());
            Assert.Contains(bonuses, b => b.getId() == ArtifactBonus.ID_BASE_DENFENCE);
            Assert.Contains(bonuses, b => b.getRarity() == 1);
            ArtifactBonus first = bonuses[0];
            // The first bonus adds 10 per step to the base value, with no cap.
            Assert.Equal(10, first.getValuePerStep());
            Assert.False(first.hasMaxValue());
            Assert.True(first.isAddToBase());
        }

        [Fact]
        public void rouletteFileFillsTheWheel()
        {
            List<CasinoRewardDefinition> prizes = startGame(TestSetup.newDataFolder()).rewardGroup.getCasinoData();
            // The wheel spreads the prizes over 360 degrees in whole degrees.
            Assert.Equal(Enumerable.Range(0, 8), prizes.Select(p => p.id));
            // The rates sum to 100.
            Assert.Equal(100f, prizes.Sum(p => p.rate));
            CasinoRewardDefinition jackpot = prizes[7];
            // Compared as a tuple so one assertion checks all five fields.
            Assert.Equal(("Jackpot", 1, -1, 100, 3f), (jackpot.name, jackpot.rewardType, jackpot.rewardId, jackpot.rewardAmount, jackpot.rate));
        }

        [Fact]
        public void everyOtherDataFileLoadsIntoItsGroup()
        {
            GameData data = startGame(TestSetup.newDataFolder());
            // 45 item attributes: 15 heroes with three item types each.
            Assert.Equal(45, data.getAllItemAtts().Count);
            foreach (CharacterData hero in data.getAlliesGroup().getAllCharacters())
            {
                foreach (int type in new[] { ItemGroup.WEAPON, ItemGroup.ARMOR, ItemGroup.ACCESSORY })
                {
                    ItemAtt item = data.getItemInfo(hero, type);
                    // The item from getItemInfo is the same instance as the one looked up by its
                    // id.
                    Assert.Same(item, data.getItemAtt(item.id));
                    // The main attribute and both sub attributes each map to a bonus.
                    Assert.All(new[] { item.mainAtt, item.subAtt1, item.subAtt2 }, att => Assert.NotNull(data.getItemBonus(att)));
                }
            }

            // Stage waves: minions first, a mini boss on wave 5, the boss on wave 10.
            var waves = new Dictionary<int, List<int>>();
            foreach (int wave in new[] { 1, 5, 10 })
            {
                List<CharacterData> enemies = new List<CharacterData>();
                data.getEnemyWave(wave).fillEnemies(enemies, data.getEnemyGroup());
                // Each wave is reduced to its sorted distinct unit types.
                waves[wave] = enemies.Select(e => e.getUnitType()).Distinct().OrderBy(t => t).ToList();
            }
            // Wave 1 has minions only.
            Assert.Equal(new[] { 0 }, waves[1]);
            Assert.Contains(1, waves[5]);
            Assert.Contains(2, waves[10]);

            PowerUpGroup powerUps = data.getPowerUpGroup();
            Assert.Equal(15, powerUps.getTotalPowerUp());
            foreach (int type in new[] { POWER_UP_TYPE.SPEED_UP, POWER_UP_TYPE.INSTANT_SPAWN, POWER_UP_TYPE.INSTANT_DMG, POWER_UP_TYPE.OFFLINE_GOLD, POWER_UP_TYPE.DOUBLE_GEM })
                Assert.NotEmpty(powerUps.getPowerupByType(type));
            // The prestige power-up is looked up by its constant id.
            Assert.NotNull(powerUps.getPowerUpById(Constants.PowerUp.PRESTIGE));

            Assert.Equal(17, data.objectiveGroup.getListData(ObjectivePanel.TYPE_ACHIEVE).Count);
            Assert.Equal(17, data.objectiveGroup.getListData(ObjectivePanel.TYPE_MILESTONE).Count);
            Assert.Equal(6, data.objectiveGroup.getListData(ObjectivePanel.TYPE_DAILY).Count);
            // Both check-in calendars have seven days.
            Assert.Equal(7, data.rewardGroup.getCheckinRewardsData(CheckinRewardKind.LOGIN).Count);
            Assert.Equal(7, data.rewardGroup.getCheckinRewardsData(CheckinRewardKind.WEEK).Count);
            foreach (int chest in new[] { ChestType.WOODEN, ChestType.SILVER, ChestType.GOLDEN })
                Assert.Equal(3, data.rewardGroup.getRewardOfChest(chest).Count);
            // Every hero has at least two skins.
            Assert.All(data.getAlliesGroup().getAllCharacters(), hero => Assert.True(data.skinsGroup.GetSkins(hero.getId()).Count >= 2));
            Assert.Equal(5, data.shopItemsGroup.getGemPacks().Count);
            Assert.NotEmpty(data.shopItemsGroup.getLimitedPacks(1));
            Assert.All(Enumerable.Range(1, 9), id => Assert.NotNull(data.courierRewardsGroup.get(id)));
            // The daily boss fight lists 25 rewards.
            Assert.Equal(25, data.getBossFightManager().getBossFightInfoById(0).getAllRewards().Count);
            Assert.All(Enumerable.Range(1, 7), id => Assert.False(string.IsNullOrEmpty(data.getArtifactGroup().getMythDataById(id).name)));
        }

        [Fact]
        public void gameDataComesBackAfterRestart()
        {
            string folder = TestSetup.newDataFolder();
            GameData data = startGame(folder);
            // Far beyond long range, so gold goes in as a comma string.
            data.getCurrencyGroup().addGold(BigNumberAlpha.Create("123,456,789,000,000,000,000,000"));
            data.getCurrencyGroup().addGem(BigNumberAlpha.Create(250));
            data.getAlliesGroup().getUnitById(3).setLevel(25);
            data.saveGame();
            Engine.Quit();

            data = startGame(folder);
            // Gold comes back as the same comma string.
            Assert.Equal("123,456,789,000,000,000,000,000", data.getCurrencyGroup().getCurrentGold());
            Assert.True(data.getCurrencyGroup().canPayGold(BigNumberAlpha.Create("123,456,789,000,000,000,000,000")));
            Assert.Equal("250", data.getCurrencyGroup().getGemDisplay());
            Assert.Equal(25, data.getAlliesGroup().getUnitById(3).getLevel());
            // A hero left untouched is still at level 1.
            Assert.Equal(1, data.getAlliesGroup().getUnitById(2).getLevel());
        }

        [Fact]
        public void saveOfARejectedVersionIsWipedAtStart()
        {
            // A save written before the version was recorded (version 0).
            string folder = TestSetup.newDataFolder();
            Engine.LogToConsole = false;
            Engine.Reset(folder);
            RGame.newInstance();
            Lang.load(ParserUtils.getTextContent("Data/lang"));
            // Built by hand rather than through GameInit, with the keys "g0" and "gD"; load must
            // come before postLoad.
            GameData old = GameData.newInstance("g0", OneKeyDataSaver.create("gD", PrefFileData.create()));
            old.load();
            old.postLoad();
            old.getCurrencyGroup().addGold(BigNumberAlpha.Create(5000));
            old.getAlliesGroup().getUnitById(0).setLevel(9);
            // Writes the save of the old version that the next start must reject.
            old.saveGame();
            Engine.Quit();

            GameData data = startGame(folder);
            // The wipe restores the starting values: no gold and the first hero at level 1.
            Assert.Equal("0", data.getCurrencyGroup().getCurrentGold());
            Assert.Equal(1, data.getAlliesGroup().getUnitById(0).getLevel());
            // After the wipe the version manager no longer asks for the save to be cleared.
            Assert.False(data.getVersionManager().isSaveDataNeedToBeCleared());
        }
    }
}
