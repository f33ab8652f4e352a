/*
 * Owns all power-up definitions and the four timers behind timed effects. Child 0 holds the
 * timers. Child 1 holds one PowerUpData per entry in the Data/PowerUpData JSON, loaded during
 * construction. onPowerUpUse extends or starts the timer for a type, then raises UsedPowerUpEvent
 * and counts an achievement. updatePowerUp reads which timers are running and pushes the speed,
 * auto-play, damage and gold-drop settings into GameProperties.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class PowerUpGroup : DataGroup
    {
        // Timed power-up effects (reward AUTO_SKILL) are named by their power-up type.
        public const int ID_SPEED_UP = (int)POWERUP_TYPES.GAME_SPEED;
        public const int ID_AUTO_SKILL = (int)POWERUP_TYPES.AUTO_PLAY;
        public const int ID_STRENGTH = (int)POWERUP_TYPES.BONUS_DAMAGE;
        public const int ID_OFFLINE_GOLD = (int)POWERUP_TYPES.OFFLINE_GOLD;

        public enum Type { Front = ID.ID_POWER_UP_SPEED_1 }

        private const string PATH = "Data/PowerUpData";
        private DataGroup mTaskGroup;
        private DataGroup mDataGroup;
        private TimerTask mGameSpeedTask;
        private TimerTask mAutoSkillTask;
        private TimerTask mBonusDamageTask;
        private TimerTask mBoostGoldTask;

        public PowerUpGroup(int pId) : base(pId)
        {
            // The four timers are ids 0 to 3 inside the task group, matching the order of the
            // timed power-up types.
            mTaskGroup = addData(create(0));
            var tm = RGame.getInstance().getTimerTaskManager();
            mGameSpeedTask = mTaskGroup.addData(new TimerTask(0, tm, true));
            mAutoSkillTask = mTaskGroup.addData(new TimerTask(1, tm, true));
            mBonusDamageTask = mTaskGroup.addData(new TimerTask(2, tm, true));
            mBoostGoldTask = mTaskGroup.addData(new TimerTask(3, tm, true));

            mDataGroup = addData(create(1));
            // Each JSON row becomes a child built from its own id, so getPowerUpById looks up by
            // that id while getPowerUpByIndex follows load order.
            var jsonStr = ParserUtils.getTextContent(PATH);

            var data = JsonHelper.getJsonArray<PowerUpDataParse>(jsonStr);

            for (var i = 0; i < data.Length; i++)
            {
                var powerUpData = PowerUpData.create(data[i]);
                mDataGroup.addData(powerUpData);
            }
        }

        public PowerUpData getPowerUpById(int pId)
        {
            return mDataGroup.getDataById<PowerUpData>(pId);
        }

        public PowerUpData getPowerUpByIndex(int pIndex)
        {
            return mDataGroup.getDataByIndex<PowerUpData>(pIndex);
        }

        public PowerUpData getRandomPowerUp()
        {
            var powerUpsDataByType = new List<PowerUpData>();
            foreach (PowerUpData ud in mDataGroup.getChildDatas())
            {
                if (ud.isVisible())
                {
                    powerUpsDataByType.Add(ud);
                }
            }

            // Picks uniformly among visible entries (the int overload of Random.Range excludes its
            // max); at least one visible entry must exist or the indexing throws.
            return powerUpsDataByType[Random.Range(0, powerUpsDataByType.Count)];
        }

        public List<PowerUpData> getPowerupByType(int pType, bool pVisible = true)
        {
            var powerUpsDataByType = new List<PowerUpData>();
            foreach (PowerUpData ud in mDataGroup.getChildDatas())
            {
                // Passing pVisible as false returns only the hidden entries of that type.
                if (ud.getType() == pType && ud.isVisible() == pVisible)
                {
                    powerUpsDataByType.Add(ud);
                }
            }
            return powerUpsDataByType;
        }

        public int getTotalPowerUp()
        {
            return mDataGroup.size();
        }

        public TimerTask getTimerTaskByType(int pPowerUpType)
        {
            // OFFLINE_GOLD and unknown types have no timer and yield null.
            switch(pPowerUpType) {
                case (int)POWERUP_TYPES.GAME_SPEED:
                    return mGameSpeedTask;
                case (int)POWERUP_TYPES.AUTO_PLAY:
                    return mAutoSkillTask;
                case (int)POWERUP_TYPES.BONUS_DAMAGE:
                    return mBonusDamageTask;
                case (int)POWERUP_TYPES.BOOST_GOLD_DROP:
                    return mBoostGoldTask;
                default:
                    return null;
            }
        }

        public void clearAllPowerUps()
        {
            // Each timer is restarted with zero seconds, as clearAllPowerUps does for all four.
            mGameSpeedTask.start(0);
            mAutoSkillTask.start(0);
            mBonusDamageTask.start(0);
            mBoostGoldTask.start(0);
        }

		public void updatePowerUp(){
            // The artifact value is divided by 100 to get a factor; a factor of 0.25 makes the
            // damage 250 and the gold drop 125, while speed stays a fixed 2x.
            float durationBonus = GameData.getInstance().getArtifactGroup().getAlliesArtifactBonus().getAttribute((int) Artifact.ALLIES_POWERUP_DURATION_UP) / 100 ;
			GameProperties.getInstance().setGameSpeed(mGameSpeedTask.isRunning() ? 2 : 1);
			GameProperties.getInstance().setAutoPlay(mAutoSkillTask.isRunning());
			GameProperties.getInstance().setBonusDamage(mBonusDamageTask.isRunning() ? (int)(200 * (1 + durationBonus)): 0);
			GameProperties.getInstance().setBoostGoldDrop(mBoostGoldTask.isRunning() ? (int)(100 * (1 + durationBonus)): 0);
		}
        
        public void onPowerUpUse(int pType, int pSecondsDuration, Transform pSource)
        {
            TimerTask timer = null;
            switch (pType)
            {
                case (int) POWERUP_TYPES.GAME_SPEED:
                    timer = mGameSpeedTask;
                    break;
                case (int) POWERUP_TYPES.AUTO_PLAY:
                    timer = mAutoSkillTask;
                    break;
                case (int) POWERUP_TYPES.BONUS_DAMAGE:
                    timer = mBonusDamageTask;
                    break;
                case (int) POWERUP_TYPES.BOOST_GOLD_DROP:
                    timer = mBoostGoldTask;
                    break;
                default:
                    break;
            }
            if (timer != null)
            {
                // Uses stack: a running timer gains the new seconds, so a 300-second use with 100
                // seconds left leaves 400.
                if (timer.isRunning())
                {
                    timer.addTimeSeconds(pSecondsDuration);
                }
                else
                {
                    timer.start(pSecondsDuration);
                }
            }
            
            // The event and the achievement count happen for every type, even when no timer
            // matched.
            RGame.raiseEvent(new UsedPowerUpEvent(){ powerUpType = pType, source = pSource });
            GameData.getInstance().objectiveGroup.addAchievementCount((int)StatisticType.POWER_UP_USED, 1);
        }
    }
}
