using System.Collections.Generic;
using System.Linq;
using IdleDefense;
using Player;
using ralderix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules under the battle jobs, in the running game.</summary>
    public class BattleRulesTests
    {
        /// <summary>A player past the first tutorials enters the battle and sits out the opening cinematic, which stops game time.</summary>
        private static PoolsManager startBattle()
        {
            PlayerTests.startToTap();
            foreach (int tut in new[] { 0, 1, 9 })
            {
                GameData.getInstance().tutGroup.setTutCompleted(tut);
            }
            PlayerTests.enterGame();
            for (int i = 0; i < 100 && Time.timeScale == 0; i++)
            {
                Program.wait(0.5f);
            }
            Assert.Equal(1f, Time.timeScale);
            return Object.FindObjectOfType<PoolsManager>();
        }

        private static float gold()
        {
            return new BigNumberAlpha(GameData.getInstance().getCurrencyGroup().getCurrentGold());
        }

        private static float hp(GameCharacterController pCharacter)
        {
            return pCharacter.getHealthController().getHp();
        }

        [Fact]
        public void Hits_LowerHpByTheDamage_CritsDouble_DeathPaysTheBountyOnce()
        {
            PoolsManager pools = startBattle();
            // The first enemy to walk into view.
            waitFor(() => pools.getAliveEnemies().Any(c => c.canBeTarget()));
            GameCharacterController enemy = pools.getAliveEnemies().First(c => c.canBeTarget());
            GameCharacterController hero = living(pools.getAliveTroops())[0];

            // An enemy's hit lowers the hero's HP by its weapon's damage; at 100 % crit chance it crits for double.
            AttackController enemyAttack = enemy.getAttackController();
            AttackData enemyWeapon = enemyAttack.getAttackData(true);
            float before = hp(hero);
            hero.getHit(enemyAttack.calcReleaseDamage(enemyWeapon, false, false));
            Assert.Equal(before - (float)enemyWeapon.getDamage(false), hp(hero), 3);
            enemy.addEffect(this, EffectConst.CRIT_CHANCE_BONUS, 10, 100);
            AttackInfo crit = enemyAttack.calcReleaseDamage(enemyWeapon, true, false);
            Assert.True(crit.crit);
            before = hp(hero);
            hero.getHit(crit);
            Assert.Equal(before - 2 * (float)enemyWeapon.getDamage(false), hp(hero), 3);

            // The hero's hits kill the enemy: it dies once, is no target any more, leaves its army and its bounty is paid once.
            var deaths = new List<GameCharacterController>();
            System.Action<GameCharacterDeath> onDeath = e => deaths.Add(e.character);
            RGame.addListener(onDeath);
            float goldBefore = gold();
            AttackData heroWeapon = hero.getAttackController().getAttackData(false);
            for (int i = 0; i < 100 && !enemy.getCharacterState().isDead(); i++)
            {
                enemy.getHit(hero.getAttackController().calcReleaseDamage(heroWeapon, false, false), true);
            }
            Assert.Equal(CHARACTER_STATE.DIE, enemy.getCharacterState().getCurrentState());
            Assert.Equal(0f, hp(enemy));
            Assert.False(enemy.canBeTarget());
            enemy.getHit(new AttackInfo(hero, new BigNumberAlpha(1000L)), true);
            enemy.onDeath(hero);
            Assert.Single(deaths, enemy);
            for (int i = 0; i < 100 && (Object.FindObjectsOfType<A11Gold>().Length > 0 || pools.getAliveEnemies().Contains(enemy)); i++)
            {
                Program.wait(0.1f);
            }
            RGame.removeListener(onDeath);
            Assert.DoesNotContain(enemy, pools.getAliveEnemies());
            Assert.True((float)enemy.getData().getBounty() > 0);
            float bounties = deaths.Where(c => c.getCharacterType() == GameCharacterType.ENEMY).Sum(c => (float)c.getData().getBounty());
            Assert.Equal(goldBefore + bounties, gold(), 3);
        }

        [Fact]
        public void Targeting_NearestOpponentInSightNeverAnAlly_ThenTheTower()
        {
            PoolsManager pools = startBattle();
            waitFor(() => living(pools.getAliveTroops()).Count >= 2 && living(pools.getAliveEnemies()).Count >= 2);
            GameCharacterController hero = living(pools.getAliveTroops())[0];
            GameCharacterController ally = living(pools.getAliveTroops())[1];
            List<GameCharacterController> enemies = living(pools.getAliveEnemies());
            GameCharacterController ahead = enemies[0];
            GameCharacterController above = enemies[1];
            enemies.Skip(2).ToList().ForEach(e => kill(e, hero));
            float sight = hero.getAttackController().getAttackData(false).getLookingSight();
            Vector3 at = hero.transform.position;

            // Ally nearest on the right, a nearer enemy on the left but above half the sight (sight reaches half as far up
            // as ahead), the other ahead on the right in the lane: the hero turns right on that one.
            place(ally, at + new Vector3(1, 0));
            place(above, at + new Vector3(-0.5f, sight * 0.5f + 1.2f));
            place(ahead, at + new Vector3(sight - 2, 0));
            hero.startGame().updateCharacter(Program.FRAME);
            Assert.Equal(CHARACTER_STATE.ATTACK, hero.getCharacterState().getCurrentState());
            Assert.False(hero.isFaceToLeft());

            // Two enemies in sight: the nearer one, on the left, is taken (the ally still nearest on the right).
            place(above, at + new Vector3(-2, 0));
            place(ahead, at + new Vector3(sight - 1.5f, 0));
            hero.startGame().updateCharacter(Program.FRAME);
            Assert.Equal(CHARACTER_STATE.ATTACK, hero.getCharacterState().getCurrentState());
            Assert.True(hero.isFaceToLeft());

            // With no opponent left, a hero in reach of the enemy tower attacks it and the tower loses HP.
            clearEnemies(pools, hero);
            TowerController tower = GameManager.instance.getOpponentTower(GameCharacterType.ENEMY);
            float towerHp = hp(tower);
            hero.transform.position = tower.transform.position - new Vector3(sight - 2, 0);
            hero.startGame().updateCharacter(Program.FRAME);
            Assert.Equal(CHARACTER_STATE.ATTACK, hero.getCharacterState().getCurrentState());
            Assert.False(hero.isFaceToLeft());
            for (int i = 0; i < 50 && hp(tower) >= towerHp; i++)
            {
                Program.wait(0.1f);
            }
            Assert.True(hp(tower) < towerHp);
        }

        [Fact]
        public void Waves_AdvanceAsEnemiesAreCleared_WinGoesToTheNextStage_LossReplaysTheStage()
        {
            PoolsManager pools = startBattle();
            GameManager game = GameManager.instance;
            GamePlayGroup play = GameData.getInstance().getGamePlayGroup();
            GameCharacterController hero = pools.getAliveTroops()[0];
            Assert.Equal(1, play.getCurrentWave());
            // Artifacts that always pay back the gold collected from enemies when the allies' tower falls.
            GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus()
                .setAttribute(IdleDefense.UpgradeUI.Constants.Artifact.Attribute.GOLD_WHEN_LOST, 100)
                .setAttribute(IdleDefense.UpgradeUI.Constants.Artifact.Attribute.LOST_RECEIVE_X_PERCENT_GOLD, 1);

            // Clearing a wave starts the next one; the 5th wave of a stage brings a mini-boss.
            for (int wave = 2; wave <= 5; wave++)
            {
                clearEnemies(pools, hero);
                waitFor(() => play.getCurrentWave() != wave - 1);
                Assert.Equal(wave, play.getCurrentWave());
                Assert.Equal(wave == 5, pools.getAliveEnemies().Any(e => e.getData().getUnitType() == ID.MINI_BOSS));
            }

            // A hit on the enemy tower jumps to the stage's 10th wave, the boss wave; clearing it starts no new wave.
            TowerController enemyTower = game.getOpponentTower(GameCharacterType.ENEMY);
            enemyTower.getHit(new AttackInfo(hero, BigNumberAlpha.One));
            Assert.Equal(10, play.getCurrentWave());
            Assert.Contains(pools.getAliveEnemies(), e => e.getData().isBoss());
            clearEnemies(pools, hero);
            Program.wait(1);
            Assert.Equal(10, play.getCurrentWave());

            // The enemy tower falls: no lost-battle gold, and the next stage starts at its first wave.
            int drops = Object.FindObjectsOfType<DropoutItem>().Length;
            enemyTower.getHit(new AttackInfo(hero, enemyTower.getHealthController().getHp()));
            Assert.Equal(CHARACTER_STATE.DIE, enemyTower.getCharacterState().getCurrentState());
            Assert.Equal(drops, Object.FindObjectsOfType<DropoutItem>().Length);
            waitFor(() => play.getCurrentWave() != 10);
            Assert.Equal(11, play.getCurrentWave());
            Assert.Equal(2, game.currentStage);

            // One wave on, the allies' tower falls: the wave's gold drops as gifts and the stage replays from its first wave.
            clearEnemies(pools, hero);
            waitFor(() => play.getCurrentWave() != 11);
            Assert.Equal(12, play.getCurrentWave());
            TowerController alliesTower = game.getOpponentTower(GameCharacterType.ALLIES);
            drops = Object.FindObjectsOfType<DropoutItem>().Length;
            alliesTower.getHit(new AttackInfo(pools.getAliveEnemies()[0], alliesTower.getHealthController().getHp()));
            Assert.True(Object.FindObjectsOfType<DropoutItem>().Length > drops);
            waitFor(() => play.getCurrentWave() != 12);
            Assert.Equal(11, play.getCurrentWave());
            Assert.Equal(2, game.currentStage);
        }

        private static List<GameCharacterController> living(List<GameCharacterController> pArmy)
        {
            return pArmy.Where(c => !c.getCharacterState().isDead()).ToList();
        }

        private static void place(GameCharacterController pCharacter, Vector3 pPosition)
        {
            pCharacter.transform.position = pPosition;
            pCharacter.setInsideGameView(true);
        }

        private static void kill(GameCharacterController pTarget, GameCharacterController pKiller)
        {
            pTarget.getHit(new AttackInfo(pKiller, pTarget.getHealthController().getHp()), true);
        }

        private static void clearEnemies(PoolsManager pPools, GameCharacterController pKiller)
        {
            pPools.getAliveEnemies().ToList().ForEach(e => kill(e, pKiller));
        }

        private static void waitFor(System.Func<bool> pDone)
        {
            for (int i = 0; i < 200 && !pDone(); i++)
            {
                Program.wait(0.1f);
            }
        }
    }
}
