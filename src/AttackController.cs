/*
 * Runs one character's basic attacks on a cooldown clock. attack sets the cooldown from the
 * weapon's attack speed and lets the skill controller take the attack over. Otherwise it starts
 * the attack style with a callback that works out the damage when the swing lands. That damage
 * passes through calcReleaseDamage and then the skill controller. It is released at once, or held
 * as a timed shot when the weapon is ranged and bullets have speed. onManagedUpdate must run each
 * frame to count the cooldown down and to release shots whose flight time has run out.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// A character's attacks: picks the weapon that reaches the target, keeps the attack interval,
    /// works out the damage (crit, damage buffs, power-up, skills) and hands the attack to the
    /// character's attack style. Ranged hits travel at the character's bullet speed.
    /// </summary>
    public class AttackController
    {
        /// <summary>
        /// A ranged hit in flight: its damage is fixed when fired and goes out through the attack
        /// style once secondsRemain reaches zero.
        /// </summary>
        private class Shot
        {
            public AttackInfo info;
            public AttackTactics tactics;
            public float secondsRemain;
        }

        private GameCharacterController mCharacter;
        private BaseAttackController mAttackStyle;
        private CritAttackController mCritAttackController;
        /// <summary>
        /// Seconds until the next attack may start; it may go below zero, which isReady still
        /// counts as ready.
        /// </summary>
        private float mCooldown;
        private bool mAttacking;
        /// <summary>
        /// Name of the attack animation when the attack started, which isAttacking compares with
        /// the one now playing.
        /// </summary>
        private string mAttackAnimation;
        private List<Shot> mShots = new List<Shot>();

        public AttackController(GameCharacterController pCharacter, BaseAttackController pAttackStyle, CritAttackController pCritAttackController)
        {
            mCharacter = pCharacter;
            mAttackStyle = pAttackStyle;
            mCritAttackController = pCritAttackController;
        }

        public CharacterData getData()
        {
            return mCharacter.getData();
        }

        public bool isSwapTargetEachAttack()
        {
            return mAttackStyle.swapTargetEachAttack();
        }

        /// <summary>
        /// The melee (pMelee) or ranged weapon, or the other one when the character lacks it.
        /// </summary>
        public AttackData getAttackData(bool pMelee)
        {
            List<AttackData> attacks = getData().getAttackAbility();
            for (int i = 0; i < attacks.Count; i++)
            {
                if (attacks[i].isMelee() == pMelee)
                {
                    return attacks[i];
                }
            }
            // A character with no attack entries gets null; one with only the other kind of weapon
            // gets its first entry.
            return attacks.Count > 0 ? attacks[0] : null;
        }

        /// <summary>
        /// The weapon that reaches pTarget (melee first), or null when none does.
        /// </summary>
        public AttackData getAttackDataInRange(GameCharacterController pTarget)
        {
            List<AttackData> attacks = getData().getAttackAbility();
            AttackData result = null;
            for (int i = 0; i < attacks.Count; i++)
            {
                AttackData attack = attacks[i];
                // Within the max distance and, when a min is set, outside it: with min 2 and max
                // 8, a target 5 away qualifies but one 1 away does not. Each melee match replaces
                // the earlier pick, so melee beats ranged, and the last melee weapon wins.
                if (mCharacter.isInRange(pTarget, attack.getMaxAttackRange()) && (attack.getMinAttackRange() <= 0 || !mCharacter.isInRange(pTarget, attack.getMinAttackRange())))
                {
                    if (result == null || attack.isMelee())
                    {
                        result = attack;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The damage of one hit with pAttackData; pCanCrit rolls the crit chance.
        /// </summary>
        public AttackInfo calcReleaseDamage(AttackData pAttackData, bool pCanCrit, bool pIsAoe)
        {
            DurationEffectManager effects = mCharacter.getDurationEffectManager();
            // The crit controller is only asked when pCanCrit is true.
            bool crit = pCanCrit && mCritAttackController.onAttack(mCharacter);
            BigNumberAlpha damage = pAttackData.getDamage(crit);
            float bonus = effects.getEffectValue(EffectConst.DAMAGE_BONUS);
            if (crit)
            {
                bonus += effects.getEffectValue(EffectConst.CRIT_DAMAGE_BONUS);
            }
            if (mCharacter.getCharacterType() == GameCharacterType.ALLIES)
            {
                bonus += GameProperties.getInstance().getBonusDamage();
            }
            if (bonus != 0)
            {
                // Percent bonuses are summed and applied once: a +20 damage buff with a -50 debuff
                // gives -30, passed as 30 with false.
                damage = LogicGeneral.calcBonusValue(damage, Mathf.Abs(bonus), bonus > 0);
            }
            return new AttackInfo(mCharacter, damage, crit, pIsAoe);
        }

        public bool isReady()
        {
            return mCooldown <= 0;
        }

        /// <summary>
        /// True while the attack animation plays.
        /// </summary>
        public bool isAttacking()
        {
            // The flag clears itself once another animation has replaced the attack, so an
            // interrupted swing needs no separate reset.
            if (mAttacking && mCharacter.getAnimationController().getCurrentAnimationName() != mAttackAnimation)
            {
                mAttacking = false;
            }
            return mAttacking;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mCooldown > 0)
            {
                mCooldown -= pSecondsElapsed;
            }
            // Runs backwards so RemoveAt skips no shot; each shot is removed before its damage is
            // released.
            for (int i = mShots.Count - 1; i >= 0; i--)
            {
                Shot shot = mShots[i];
                shot.secondsRemain -= pSecondsElapsed;
                if (shot.secondsRemain <= 0)
                {
                    mShots.RemoveAt(i);
                    mAttackStyle.releaseDamage(shot.info, shot.tactics);
                }
            }
        }

        /// <summary>
        /// Starts an attack on pTarget with pAttackData, unless a skill carries it out instead.
        /// </summary>
        public void attack(GameCharacterController pTarget, AttackData pAttackData)
        {
            AttackTactics tactics = new AttackTactics(pTarget, pAttackData);
            // The cooldown is set before the skill check, so an attack a skill takes over still
            // costs a full interval.
            mCooldown = pAttackData.getAttackSpeed(mCharacter.getDurationEffectManager().getEffectValue(EffectConst.ATTACK_SPEED_BONUS));
            SoundManager soundManager = SoundManager.getInstance();
            if (soundManager != null)
            {
                soundManager.onCharacterAttack(mCharacter, pAttackData);
            }
            SkillController skillController = mCharacter.getSkillController();
            if (skillController != null && skillController.onAttack(tactics))
            {
                return;
            }
            AnimationController animationController = mCharacter.getAnimationController();
            mAttackAnimation = animationController.getAnimConfig().@get(AnimCfg.ATTACK);
            // The swing is sped up when it is longer than the attack interval.
            float duration = animationController.getAnimationSecondDuration(mAttackAnimation);
            // A 1.5 s swing with a 1 s interval plays at 1.5x; a cooldown of zero or less leaves
            // it at 1.
            float timeScale = mCooldown > 0 && duration > mCooldown ? duration / mCooldown : 1;
            mAttacking = true;
            // Damage is only worked out when the attack style calls back, so crit and buffs are
            // read as the swing lands.
            mAttackStyle.attack(tactics, timeScale, () => dealDamage(tactics));
        }

        private void dealDamage(AttackTactics pTactics)
        {
            // A target that can no longer be targeted when the swing lands takes nothing, and no
            // shot is fired.
            if (!pTactics.target.canBeTarget())
            {
                return;
            }
            AttackInfo info = calcReleaseDamage(pTactics.attackData, true, false);
            // The crit result is kept on the tactics, so the attack style sees it when the damage
            // is released.
            pTactics.crit = info.crit;
            SkillController skillController = mCharacter.getSkillController();
            if (skillController != null)
            {
                // Skills may change the damage through the ref before any shot is queued, so the
                // shot carries the final amount.
                skillController.onReleaseDamage(pTactics, info.crit, ref info.damage);
            }
            float bulletSpeed = getData().getBulletSpeed();
            if (pTactics.attackData.isRange() && bulletSpeed > 0)
            {
                Shot shot = new Shot();
                shot.info = info;
                shot.tactics = pTactics;
                // Flight time is fixed at firing: a target 6 away with bullet speed 12 lands in
                // 0.5 s, whether or not it moves.
                shot.secondsRemain = mCharacter.getDistanceToTarget(pTactics.target) / bulletSpeed;
                mShots.Add(shot);
            }
            else
            {
                mAttackStyle.releaseDamage(info, pTactics);
            }
        }

        /// <summary>
        /// Stops the attack under way (shots in flight still land).
        /// </summary>
        public void cancel()
        {
            // Unlike resetGame, this keeps the cooldown and the queued shots, so the character
            // still waits out its interval.
            mAttacking = false;
            mAttackStyle.resetGame();
        }

        public void resetGame()
        {
            // Drops shots in flight without releasing them, and lets the character attack again at
            // once.
            mCooldown = 0;
            mAttacking = false;
            mShots.Clear();
            mAttackStyle.resetGame();
        }
    }
}
