/*
 * Handles an enemy's death rewards and tracking: the in-battle gold count, item drops with a
 * notification when any drop, crystal drops, and achievement progress. Bosses also advance the
 * boss achievement, the daily quest and the boss kill tracking count.
 */
using ralderix;

namespace IdleDefense
{
    public class EnemyController : GameCharacterController
    {
        //------------------------------------------------
        // -- PROTECTED REGION --
        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
            var gameDataInst = GameData.getInstance();
            // current battle tracking
            gameDataInst.getGamePlayGroup().onGoldReceivedInBattle();
            // drop item
            var items = LogicGeneral.dropItem(this);
            // The notification appears only for a non-null, non-empty drop list.
            if (items != null && items.Count > 0)
            {
                MenuUI.instance.showNewItemsNotification(items);
            }
            // drop crystal
            LogicGeneral.dropCrystal(this);

            // objective
            var objectiveGroup = gameDataInst.objectiveGroup;
            objectiveGroup.addAchievementCount(
                ObjectiveData.ACH_BATTLE_WON, addValue: 1);
            // Boss kills count toward the battle-won achievement as well as these.
            if (getData().isBoss())
            {
                objectiveGroup.addAchievementCount(
                        ObjectiveData.ACH_WB_KILLED, addValue: 1);
                objectiveGroup.addDailyQuestCount(ObjectiveData.OBJ_WB_KILLED, addValue: 1);

                // tracking
                gameDataInst.playTrackingGroup.bossKillCount++;

            }
        }
    }
}
