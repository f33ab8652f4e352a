/*
 * Listens for HpUpgradeEvent between onItemObtain and onItemFree, and resets the health of a
 * living troop whose data matches the event. OnDestroy also unsubscribes while an RGame instance
 * exists.
 */
namespace IdleDefense
{
    using UnityEngine;
    using ralderix;

    public class TroopController : GameCharacterController
    {

        public override void onItemObtain()
        {
            base.onItemObtain();
            RGame.addListener<HpUpgradeEvent>(onHpNotifyUpgrade);
        }

        public override void onItemFree()
        {
            base.onItemFree();
            RGame.removeListener<HpUpgradeEvent>(onHpNotifyUpgrade);
        }

        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
            // do nothing
        }

        void OnDestroy()
        {
            if (RGame.getInstance() != null)
            {
                RGame.removeListener<HpUpgradeEvent>(onHpNotifyUpgrade);
            }
        }


        protected void onHpNotifyUpgrade(HpUpgradeEvent pEvent)
        {
            if (getCharacterState().isDead() == false && pEvent.character == getData())
            {
                // The health is rebuilt from the data's hp, passed together with the event's
                // additionHp.
                getHealthController().resetData(getData().getHp(), pEvent.additionHp);
            }
        }
    }
}
