/*
 * Drives a tower character whose side decides its animation config, facing and idle particle
 * effect. onCreate replaces the effect prefab references with instances under fxLayer and hooks
 * the REBORN animation's "dust" event to restart the explosion. setCharacterType shows and plays
 * the effect for the tower's side. Death swaps the effects and the idle animation, and getHit
 * reports the hp fraction to an optional listener.
 */
namespace IdleDefense
{

    using System;
    using UnityEngine;
    using ralderix;

    public class TowerController : GameCharacterController
    {
        public ParticleSystem alliesTowerFx;
        public ParticleSystem enemyTowerFx;
        public ParticleSystem explosionFx;
        public Transform fxLayer;
        public Transform waterSplash;

        private Action<float, bool> mOnHpChanged;

        public TowerController setHpUpdateListener(Action<float, bool> pOnHpChanged)
        {
            mOnHpChanged = pOnHpChanged;
            return this;
        }

        public override GameCharacterController setCharacterType(GameCharacterType pCharacterType)
        {
            var temp = base.setCharacterType(pCharacterType);
            bool isAllies = getCharacterType() == GameCharacterType.ALLIES;
            getAnimationController().setAnimCfg(isAllies ? AnimCfg.ALLIES_TOWER : AnimCfg.ENEMY_TOWER);
            // Allies face 1 and enemies face -1.
            setInitDirection(isAllies ? 1 : -1);

            UIHelper.setVisible(alliesTowerFx, isAllies);
            UIHelper.setVisible(enemyTowerFx, !isAllies);

            if (isAllies)
            {
                alliesTowerFx.Play();
            }
            else
            {
                enemyTowerFx.Play();
            }
            return temp;

        }

        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
            bool isAllies = getCharacterType() == GameCharacterType.ALLIES;
            getAnimationController().addAnimation(isAllies ? "idle2" : "idle1", true);

            // Visibility here is the reverse of setCharacterType, so a fallen tower shows the
            // other side's effect.
            UIHelper.setVisible(alliesTowerFx, !isAllies);
            UIHelper.setVisible(enemyTowerFx, isAllies);

            if (isAllies == false)
            {
                OneTimeFxController waterFx = getGameManager().getPoolsManager().obtainHitFx(waterSplash);
                if (waterFx != null)
                {
                    // Subtracting (0, -3, 0) places the splash 3 units above the tower, one z
                    // order in front of it. Nothing is shown when obtainHitFx returns null.
                    waterFx.show(transform.position - new Vector3(0, -3f, 0), getCurrentZOrder() + 1);
                }
            }
        }

        public override void getHit(AttackInfo pInfo, bool pIgnoreEvasion = false)
        {
            base.getHit(pInfo);
            if (mOnHpChanged != null)
            {
                // A dead tower reports 0 instead of its remaining hp percentage, and the listener
                // always receives true as the second argument.
                mOnHpChanged(getCharacterState().getCurrentState() == State.DEAD ? 0 : getHealthController().getHpPercentage(), true);
            }
        }

        protected override void blinkRed()
        {
            //don't do blink.
        }

        public override Vector3 calcDmgTextPosition()
        {
            // Example: a touch rect 4 units high puts the damage text 2 units above the tower's
            // position.
            return transform.position + new Vector3(0, getTouchRect().height * 0.5f);
        }

        public override GameCharacterController onCreate(GameManager pGameManager, GameCharacterInfo pCharacterInfo)
        {
            var temp = base.onCreate(pGameManager, pCharacterInfo);
            // The public fields are overwritten with the instances, so later visibility and Play
            // calls act on these copies rather than on the prefabs.
            alliesTowerFx = UIHelper.instantiate(alliesTowerFx, fxLayer, false);
            alliesTowerFx.transform.localPosition = new Vector3(0, 3.76f, 0);
            enemyTowerFx = UIHelper.instantiate(enemyTowerFx, fxLayer, false);
            enemyTowerFx.transform.localPosition = new Vector3(-0.92f, 1.48f, 0);
            explosionFx = UIHelper.instantiate(explosionFx, fxLayer, false);
            explosionFx.transform.localPosition = new Vector3(0f, 0f, 0);
            // One above the tower's computed sort order, so the explosion draws over the tower.
            explosionFx.GetComponent<Renderer>().sortingOrder = ZOrderController.calcZOrder(transform) + 1;
            getAnimationController().addAnimationEvent((pAnimationName, pEventName) =>
            {
                var animCfg = getAnimationController().getAnimConfig();
                if (animCfg.isConfig(AnimType.REBORN, pAnimationName))
                {
                    if(pEventName == "dust")
                    {
                        UIHelper.setVisible(explosionFx, true);
                        // Rewinding to time 0 restarts the effect on every reborn.
                        explosionFx.time = 0;
                        explosionFx.Play();
                    }
                }
            });
            return temp;
        }
    }
}
