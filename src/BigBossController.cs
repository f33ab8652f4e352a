/*
 * Drives the big boss character, whose health is split into stages tracked by the current
 * BossFightInfo. Every hit passes through the boss fight, is added to the session damage and is
 * shown on the boss HP hub. When a hit would empty a non-world boss's bar and the boss fight
 * accepts the bar as emptied, the boss plays "semiDie" and stays invincible for that animation. A
 * revive timer refills the next bar just before the invincibility ends. updateBattleLogic counts
 * both timers down. It also shows the piggy effect only during the "piggy" animation and plays
 * idle growls at random intervals.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using Spine;

namespace IdleDefense
{
    public class BigBossController : GameCharacterController
    {
        /// <summary>
        /// Seconds left of invincibility after a semi-death. When this runs out, the boss returns
        /// to idle.
        /// </summary>
        private float mInvincibleTime;
        /// <summary>
        /// Revive countdown. It starts 0.1 s shorter than mInvincibleTime, so the refilled bar is
        /// shown before the boss can be hit again.
        /// </summary>
        private float mReviceSeconds;
        private Transform mPiggyEffect;

        private float mIldeSoundSecondsElapsed;
        private float mRandomIdleSoundInterval;

        /// <summary>
        /// Set when a stage with a reward is cleared, so all skills are reset once the
        /// invincibility ends.
        /// </summary>
        private bool mResetSkillCoolDown;
        /// <summary>
        /// Countdown for the intro "idle2" animation. The boss is not ready and not inside the game
        /// view until it reaches zero.
        /// </summary>
        private float mJustStartGameSecondsElapsed;

        /// <summary>
        /// Reads BigBossInfo from the first child and creates the piggy effect under gPointObject.
        /// The effect starts hidden.
        /// </summary>
        public override GameCharacterController onCreate(GameManager pGameManager, GameCharacterInfo pCharacterInfo)
        {
            GameCharacterController character = base.onCreate(pGameManager, pCharacterInfo);

            BigBossInfo bossInfo = transform.GetChild(0).GetComponent<BigBossInfo>();
            mPiggyEffect = UIHelper.instantiate<Transform>(bossInfo.piggyEffect, bossInfo.gPointObject);
            UIHelper.setVisible(mPiggyEffect, false);

            return character;
        }

        /// <summary>
        /// Always passes true and ignores the requested direction.
        /// </summary>
        public override void turnFaceTo(bool pLeft)
        {
            base.turnFaceTo(true);
        }

        /// <summary>
        /// The intro countdown is checked before the base update, so the frame in which it reaches
        /// zero already runs as a ready character.
        /// </summary>
        protected override void onManagedUpdate(float pSecondsElapsed)
        {
            if (mJustStartGameSecondsElapsed > 0)
            {
                mJustStartGameSecondsElapsed -= pSecondsElapsed;

                if (mJustStartGameSecondsElapsed <= 0)
                {
                    setCharacterReady(true);
                    setInsideGameView(true);
                }
            }

            base.onManagedUpdate(pSecondsElapsed);
        }

        protected override void updateBattleLogic(float pSecondsElapsed)
        {
            base.updateBattleLogic(pSecondsElapsed);

            if (mInvincibleTime > 0)
            {
                mInvincibleTime -= pSecondsElapsed;

                // Example: for a 2.0 s "semiDie", the revive fires at 1.9 s and invincibility ends
                // at 2.0 s.
                if (mReviceSeconds > 0)
                {
                    mReviceSeconds -= pSecondsElapsed;
                    if (mReviceSeconds <= 0)
                    {
                        BossFightInfo bossFight = GameData.getInstance().getBossFightManager().getCurrentBossFight();
                        if (bossFight != null)
                        {
                            // For a reward stage, getHit only set HP to zero, so the next bar's
                            // data is loaded here. Other stages were already refreshed in getHit.
                            if (bossFight.hasReward(bossFight.getStageIndex() - 1))
                            {
                                bossFight.refreshBossData();

                                setData(getData(), true, false);
                                getHealthController().refresh();

                                updateHp(false, false);
                            }
                            // The heart on the HP hub plays "born" and then loops "idle". The
                            // stage label is shown only while stages remain.
                            Spine.AnimationState animState = getGameManager().getGameScene().bigBossHpHub.bossHeartAnimation.AnimationState;
                            animState.SetAnimation(0, "born", false);
                            animState.AddAnimation(0, "idle", true, 0);
                            UIHelper.setVisible(getGameManager().getGameScene().bigBossHpHub.bigBossStage, bossFight.getRemainStageDisplay() > 0);
                        }
                    }
                }

                // Ending invincibility also resets the attack controller. Skills are reset only if
                // a reward stage was cleared, and the flag is cleared either way.
                if (mInvincibleTime <= 0)
                {
                    setInvincible(false);
                    getAttackController().resetGame();
                    if (mResetSkillCoolDown)
                    {
                        getSkillController().resetAllSkills(false);
                    }
                    mResetSkillCoolDown = false;
                    setToIdle();
                }
            }

            string currentAnimationName = getAnimationController().getCurrentAnimationName();
            // Checked every battle update, so the effect follows whichever animation is current.
            UIHelper.setVisible(mPiggyEffect, currentAnimationName == "piggy");

            // mRandomIdleSoundInterval starts at 0, so the first idle update after a reset plays
            // the growl at once. After that, each gap is picked from 4.5 to 7.5 s.
            if (currentAnimationName == "idle")
            {
                mIldeSoundSecondsElapsed += pSecondsElapsed;
                if (mIldeSoundSecondsElapsed > mRandomIdleSoundInterval)
                {
                    mRandomIdleSoundInterval = MathUtils.random(4.5f, 7.5f);
                    mIldeSoundSecondsElapsed = 0;
                    SoundManager.PlayBattleSFX(SoundsCollection.KEY.world_boss_idle_2);
                }
            }
        }

        /// <summary>
        /// Clears the boss timers, invincibility and the piggy effect before the base reset.
        /// </summary>
        protected override GameCharacterController resetCharacter()
        {
            mInvincibleTime = 0;
            setInvincible(false);

            mIldeSoundSecondsElapsed = 0;
            mRandomIdleSoundInterval = 0;

            mResetSkillCoolDown = false;
            UIHelper.setVisible(mPiggyEffect, false);
            return base.resetCharacter();
        }

        /// <summary>
        /// Overridden with an empty body, so the base death handling does not run for this boss.
        /// </summary>
        protected override void onCharacterGetDeath(GameCharacterController pKiller)
        {
        }

        /// <summary>
        /// Hits are ignored while canReceiveDamage is false, for example during the semi-death
        /// invincibility.
        /// </summary>
        public override void getHit(AttackInfo pInfo, bool pIgnoreEvasion = false)
        {
            if (!canReceiveDamage())
            {
                return;
            }

            BossFightManager bossFightManager = GameData.getInstance().getBossFightManager();
            BossFightInfo bossFight = bossFightManager.getCurrentBossFight();

            BigNumberAlpha damageTaken = pInfo.damage;
            // The boss fight may change the damage. The changed value is written back into pInfo,
            // so the base getHit applies the same amount that was recorded.
            damageTaken = bossFight.cheatReceiveDamage(damageTaken);
            pInfo.damage = damageTaken;
            BigNumberAlpha currentHp = getHealthController().getHp();

            bossFight.addDamageReceived(damageTaken);
            GameManager.instance.getGameScene().bigBossHpHub.updateDmgReceived(bossFight.sessionDmgReceived.GetKKKString());

            // Stage handling runs only for non-world bosses and only when the hit is at least the
            // current HP. A world boss always takes the normal hit below.
            if (!getData().isWorldBoss() && damageTaken.CompareTo(currentHp) >= 0 && bossFight != null)
            {
                if (bossFight.onHpBarEmpty())
                {
                    // Checked after onHpBarEmpty, using the stage index minus one.
                    bool bigReward = bossFight.hasReward(bossFight.getStageIndex() - 1);

                    BigBossHp bossHpHub = getGameManager().getGameScene().bigBossHpHub;

                    if (bigReward)
                    {
                        bossHpHub.bossHeartAnimation.AnimationState.SetAnimation(0, "die", false);
                    }

                    UIHelper.setVisible(bossHpHub.bigBossStage, bossFight.getRemainStageDisplay() > 0 && !bigReward);

                    bool semidie = true;
                    if (semidie)
                    {
                        clearAllFx();
                        getDurationEffectManager().reset();
                        // A reward stage keeps the boss at zero HP until the revive timer
                        // refreshes it. Any other stage loads the next bar's data right away.
                        if (bigReward)
                        {
                            getHealthController().setHp(new BigNumberAlpha());
                            getHealthController().refresh();
                            mResetSkillCoolDown = true;
                        }
                        else
                        {
                            bossFight.refreshBossData();
                            setData(getData(), true, false);
                            getHealthController().refresh();
                        }

                        // Both timers take the duration of "semiDie"; the animation then falls
                        // back to "idle". onBlocked keeps the boss blocked for the same span.
                        getAnimationController().playAnimation("semiDie", false, 1.0f, "idle");
                        mReviceSeconds = getAnimationController().getAnimationSecondDuration("semiDie");
                        mInvincibleTime = mReviceSeconds;
                        mReviceSeconds -= 0.1f;
                        onBlocked(mInvincibleTime, false);
                        updateHp(!bigReward, bigReward);
                        setInvincible(true);
                    }
                    else
                    {
                        bossFight.refreshBossData();
                        setData(getData(), true, false);
                        getHealthController().refresh();
                        updateHp(true, false);
                    }
                    // Returns early so the base getHit is not applied to the hit that emptied the
                    // bar.
                    return;
                }
                else
                {
                    // When onHpBarEmpty returns false, the heart plays "die" and the hit goes on
                    // to the normal getHit.
                    getGameManager().getGameScene().bigBossHpHub.bossHeartAnimation.AnimationState.SetAnimation(0, "die", false);
                }
            }
            base.getHit(pInfo, false);
            updateHp(false, false);
        }



        public override Vector3 calcDmgTextPosition()
        {
            // Damage text appears 2.5 to 5.5 units right of the boss and -0.5 to 2 units above it.
            return transform.position + new Vector3(MathUtils.random(2.5f, 5.5f), MathUtils.random(-0.5f, 2f), 0);
        }

        public override float calcDmgTextScale()
        {
            // Damage text is scaled 1.8 to 2.0 times the base scale.
            return base.calcDmgTextScale() * MathUtils.random(1.8f, 2.0f);
        }

        /// <summary>
        /// Stores the current HP as a string on the boss fight, then asks the GameManager to redraw
        /// the boss HP bar. pNow and pHideBg are passed through. Any exception is caught and
        /// ignored.
        /// </summary>
        private void updateHp(bool pNow, bool pHideBg)
        {
            try
            {
                BigNumberAlpha hp = getHealthController().getHp();

                BossFightInfo bossFight = GameData.getInstance().getBossFightManager().getCurrentBossFight();
                bossFight.setRemainBossHp(hp.ToString());

                getGameManager().updateBigBossHp(pNow, pHideBg);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Starts the entrance. The boss is marked not ready and outside the view for the length of
        /// "idle2", which onManagedUpdate counts down. It faces left, plays "idle2" then "idle",
        /// shakes the screen and growls.
        /// </summary>
        public void animationAtStart()
        {
            mJustStartGameSecondsElapsed = getAnimationController().getAnimationSecondDuration("idle2");
            setCharacterReady(false);
            setInsideGameView(false);
            turnFaceTo(true);
            getAnimationController().playAnimation("idle2", false, 1, "idle");
            getGameManager().shakeScreen(1.25f, 1.5f);
            SoundManager.PlayBattleSFX(SoundsCollection.KEY.world_boss_growl);
        }
    }
}
