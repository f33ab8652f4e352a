using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// One skill of a character, set up from its SkillData. This base is a passive skill: it is never cast and has no
    /// cooldown; it acts through the hooks the skill controller calls and through the effect values it reports.
    /// Power is a percentage, duration and cooldown are seconds, aoe is an ellipse radius (0 or less: everyone).
    /// </summary>
    public abstract class SkillBehavior
    {
        private SkillData mSkillData;
        private GameCharacterController mCharacter;
        private AnimationController mAnimationController;
        protected List<GameCharacterController> mTargets = new List<GameCharacterController>();

        public SkillBehavior setSkillData(SkillData pSkillData)
        {
            mSkillData = pSkillData;
            return this;
        }

        public SkillBehavior setUp(GameCharacterController pCharacter, AnimationController pAnimationController)
        {
            mCharacter = pCharacter;
            mAnimationController = pAnimationController;
            mAnimationController.addAnimationEvent(onAnimationEvent);
            resetSkill();
            return this;
        }

        public void unRegisterAnimationEvent()
        {
            mAnimationController.removeAnimationEvent(onAnimationEvent);
        }

        public SkillData getSkillData()
        {
            return mSkillData;
        }

        public GameCharacterController getCharacter()
        {
            return mCharacter;
        }

        /// <summary>
        /// A skill works only once its owner reached the rank that unlocks it.
        /// </summary>
        public bool isEnable()
        {
            return mSkillData.isUnlocked();
        }

        /// <summary>
        /// The data power, raised by the skill-power effects on the owner.
        /// </summary>
        public float getSkillPower()
        {
            float buff = mCharacter.getDurationEffectManager().getEffectValue(ID.EFFECT_SKILL_POWER);
            return LogicGeneral.calcBonusValue((float)mSkillData.getPower(), buff, true);
        }

        public float getSkillDuration()
        {
            return mSkillData.getDuration();
        }

        /// <summary>
        /// Centre and half extents of the area the skill reaches from its owner: the skill range of a skill aimed at a
        /// target, else its aoe; a width of 1000 means the whole field.
        /// </summary>
        public virtual Rect getEffectRange()
        {
            Vector3 position = mCharacter.transform.position;
            float reach = mSkillData.getSkillRange() > 0 ? mSkillData.getSkillRange() : mSkillData.getAoe();
            Vector2 range = reach > 0 ? LogicGeneral.getEllipseRange(reach) : new Vector2(1000, 1000);
            return new Rect(position.x, position.y, range.x, range.y);
        }

        /// <summary>
        /// This skill's share of the owner's effect pId (an ID.EFFECT_* value); pUseSkill is set when the owner acts on
        /// the value at once rather than only showing it.
        /// </summary>
        public virtual long getEffectValue(int pId, bool pUseSkill)
        {
            return 0;
        }

        public virtual bool canCastSkill()
        {
            return false;
        }

        public virtual bool canDoSkill()
        {
            return false;
        }

        public virtual void doSkillManual()
        {
        }

        /// <summary>
        /// Cooldown left as a fraction of the full cooldown: 0 means ready.
        /// </summary>
        public virtual float getFillPercentage()
        {
            return 0;
        }

        public virtual void resetSkill()
        {
        }

        public virtual void resetSkillCooldown()
        {
        }

        public virtual void onManagedUpdate(float pSecondsElapsed)
        {
        }

        /// <summary>
        /// Returns true when the skill carried out the owner's attack itself, so the normal attack is skipped.
        /// </summary>
        public virtual bool onAttack(AttackTactics pAttackTactics)
        {
            return false;
        }

        public virtual void onReleaseDamage(AttackTactics pAttackTactics, bool pCrit, ref BigNumberAlpha pDamage)
        {
        }

        public virtual void onCharacterGetHit(GameCharacterController pKiller)
        {
        }

        public virtual void onAnCharacterDeath(GameCharacterDeath pEvent)
        {
        }

        public virtual void onAnCharacterSpawn(GameCharacterSpawn pEvent)
        {
        }

        public virtual void onSkillCastFinished()
        {
        }

        /// <summary>
        /// Every event of the owner's animations.
        /// </summary>
        protected virtual void onAnimationEvent(string pAnimationName, string pEventName)
        {
            onSkillCastEventHandle(pAnimationName, pEventName);
        }

        protected virtual void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        protected bool checkChance()
        {
            return MathUtils.randomChance(mSkillData.getEffectChance(), 100f);
        }

        protected bool isMySide(GameCharacterController pCharacter)
        {
            return pCharacter.getCharacterType() == mCharacter.getCharacterType();
        }

        protected List<GameCharacterController> getAllies()
        {
            return mCharacter.getGameManager().getMySideArmy(mCharacter.getCharacterType());
        }

        /// <summary>
        /// pPercentage of the owner's strongest attack, the base of every skill damage.
        /// </summary>
        protected BigNumberAlpha calcSkillDamage(float pPercentage)
        {
            AttackController attackController = mCharacter.getAttackController();
            BigNumberAlpha damage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
            return LogicGeneral.calcPercentage(damage, pPercentage);
        }

        /// <summary>
        /// Fills mTargets with the targetable characters of pList inside the aoe ellipse around pCenter, within the
        /// skill's arc toward the owner's facing side when the data has an arc; an aoe of 0 or less takes them all.
        /// </summary>
        protected List<GameCharacterController> findTargets(List<GameCharacterController> pList, Vector2 pCenter, float pAoe, GameCharacterController pExcept = null)
        {
            mTargets.Clear();
            Vector2 range = LogicGeneral.getEllipseRange(pAoe);
            float arc = mSkillData.getArc() * 0.5f;
            for (int i = 0, count = pList.Count; i < count; i++)
            {
                GameCharacterController other = pList[i];
                if (other != pExcept && other.canBeTarget() && (pAoe <= 0 || (arc > 0
                    ? MathUtils.intersectOrOverlapEllipseRectangle(pCenter, range.x, range.y, other.getCollisionRect(), -arc, arc, !mCharacter.isFaceToLeft())
                    : MathUtils.intersectOrOverlapEllipseRectangle(pCenter, range.x, range.y, other.getCollisionRect(), 0, 360, true))))
                {
                    mTargets.Add(other);
                }
            }
            return mTargets;
        }

        /// <summary>
        /// Fills mTargets with the opponents in the skill's aoe (and arc) around the owner.
        /// </summary>
        protected List<GameCharacterController> findOpponentsInAoe()
        {
            return findTargets(mCharacter.getOpponentArmy(), mCharacter.getCollisionRect().center, mSkillData.getAoe());
        }

        /// <summary>
        /// The nearest targetable opponent inside the ellipse of pRange around the owner, or null.
        /// </summary>
        protected GameCharacterController findNearestOpponent(float pRange)
        {
            GameCharacterController nearest = null;
            float minDistance = float.MaxValue;
            Vector2 range = LogicGeneral.getEllipseRange(pRange);
            Vector2 center = mCharacter.getCollisionRect().center;
            List<GameCharacterController> opponents = mCharacter.getOpponentArmy();
            for (int i = 0, count = opponents.Count; i < count; i++)
            {
                GameCharacterController opponent = opponents[i];
                if (opponent.canBeTarget())
                {
                    float distance = mCharacter.getDistanceToTarget(opponent);
                    if (distance < minDistance && MathUtils.intersectOrOverlapEllipseRectangle(center, range.x, range.y, opponent.getCollisionRect(), 0, 360, true))
                    {
                        minDistance = distance;
                        nearest = opponent;
                    }
                }
            }
            return nearest;
        }

        /// <summary>
        /// The nearest opponent within the skill range, or null; with pAround, mTargets is then filled with the
        /// opponents in the aoe around it.
        /// </summary>
        protected GameCharacterController findNearestTarget(bool pAround)
        {
            GameCharacterController target = findNearestOpponent(mSkillData.getSkillRange());
            if (target != null && pAround)
            {
                findTargets(mCharacter.getOpponentArmy(), target.getCollisionRect().center, mSkillData.getAoe());
            }
            return target;
        }

        protected void hitTargets(BigNumberAlpha pDamage)
        {
            AttackInfo info = new AttackInfo(mCharacter, pDamage, false, true);
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                mTargets[i].getHit(info);
            }
        }

        /// <summary>
        /// Burn or poison: pTarget loses pDamagePerSecond each second for the skill duration.
        /// </summary>
        protected void addDamageOverTime(GameCharacterController pTarget, BigNumberAlpha pDamagePerSecond, bool pBurn)
        {
            float duration = getSkillDuration();
            (pTarget.addEffect(mCharacter, DurationEffectGroup.HP_GAIN_LOST, duration) as EffectHp).setInfo(mCharacter, pDamagePerSecond, false);
            if (pBurn)
            {
                pTarget.showBurnFx(duration);
            }
            else
            {
                pTarget.showPoisonFx(duration);
            }
        }

        /// <summary>
        /// Hits mTargets for power % of the owner's damage; by the effect chance each survivor then burns (or is poisoned)
        /// for effect-damage % of it each second for the duration.
        /// </summary>
        protected void hitAndAfflict(bool pBurn)
        {
            hitTargets(calcSkillDamage(getSkillPower()));
            BigNumberAlpha damagePerSecond = calcSkillDamage(mSkillData.getEffectDamage());
            afflictSurvivors(pTarget => addDamageOverTime(pTarget, damagePerSecond, pBurn));
        }

        /// <summary>
        /// By the effect chance calls pAfflict on each of mTargets still alive.
        /// </summary>
        protected void afflictSurvivors(System.Action<GameCharacterController> pAfflict)
        {
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                if (!mTargets[i].getCharacterState().isDead() && checkChance())
                {
                    pAfflict(mTargets[i]);
                }
            }
        }

        /// <summary>
        /// Starts (or extends) this skill's effect pId on pTarget for pDuration seconds; a negative duration lasts
        /// until removed.
        /// </summary>
        protected void startEffect(GameCharacterController pTarget, int pId, float pDuration, float pPower)
        {
            pTarget.getDurationEffectManager().startEffect(this, pId, pDuration, pPower);
        }

        /// <summary>
        /// A single follow-up strike of the owner on pTarget, if it still stands.
        /// </summary>
        protected void hit(GameCharacterController pTarget, BigNumberAlpha pDamage, bool pCrit)
        {
            if (pTarget.canBeTarget())
            {
                pTarget.getHit(new AttackInfo(mCharacter, pDamage, pCrit, false));
            }
        }

        /// <summary>
        /// Gives the allies in the aoe around the owner (all of them when the aoe is 0) this skill's effect pId for the
        /// skill duration.
        /// </summary>
        protected void buffAllies(int pId, float pPower)
        {
            findTargets(getAllies(), mCharacter.getCollisionRect().center, getSkillData().getAoe());
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                startEffect(mTargets[i], pId, getSkillDuration(), pPower);
            }
        }

        protected void heal(GameCharacterController pTarget, float pPercentage)
        {
            pTarget.getHealthController().addHpPercentage(BigNumberAlpha.Create(pPercentage));
        }

        /// <summary>
        /// Fills mTargets with the allies in the aoe around the owner and tells whether one of them is hurt.
        /// </summary>
        protected bool findWoundedAllies()
        {
            findTargets(getAllies(), mCharacter.getCollisionRect().center, getSkillData().getAoe());
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                if (mTargets[i].getHealthController().getHpPercentage() < 1f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The hurt ally in the aoe around the owner with the lowest share of hp left, or null.
        /// </summary>
        protected GameCharacterController findMostHurtAlly()
        {
            findTargets(getAllies(), mCharacter.getCollisionRect().center, getSkillData().getAoe());
            GameCharacterController weakest = null;
            float lowest = 1f;
            for (int i = 0, count = mTargets.Count; i < count; i++)
            {
                float hp = mTargets[i].getHealthController().getHpPercentage();
                if (hp < lowest)
                {
                    lowest = hp;
                    weakest = mTargets[i];
                }
            }
            return weakest;
        }

        /// <summary>
        /// Whether the owner is on the field and alive (a pooled owner still hears the game events).
        /// </summary>
        protected bool isInBattle()
        {
            return mCharacter.gameObject.activeSelf && !mCharacter.getCharacterState().isDead();
        }

        /// <summary>
        /// For team-wide passives: calls pApply on every living ally (the owner included) when the owner spawns, and on each
        /// ally of its side that spawns while the owner is in battle.
        /// </summary>
        protected void applyOnSpawnedAllies(GameCharacterSpawn pEvent, System.Action<GameCharacterController> pApply)
        {
            if (pEvent.character == mCharacter)
            {
                List<GameCharacterController> allies = getAllies();
                for (int i = 0, count = allies.Count; i < count; i++)
                {
                    if (!allies[i].getCharacterState().isDead())
                    {
                        pApply(allies[i]);
                    }
                }
            }
            else if (isMySide(pEvent.character) && isInBattle())
            {
                pApply(pEvent.character);
            }
        }

        /// <summary>
        /// 0 at full hp, 1 at none.
        /// </summary>
        protected float getMissingHpRatio()
        {
            return 1f - mCharacter.getHealthController().getHpPercentage();
        }
    }

    /// <summary>
    /// A skill that is cast: it has a cooldown and plays the owner's skill animation, keeping the owner in the SKILL
    /// state until the animation's skill event (or the end of the cast time); the skill lands on that event, or at once
    /// when the owner has no skill animation.
    /// </summary>
    public abstract class BaseSkillBehavior : SkillBehavior
    {
        private float mCooldownRemain;
        private float mCastSecondsRemain;
        private bool mCasting;
        private bool mCastPending;

        public void setSkillCooldown(float pSeconds)
        {
            mCooldownRemain = pSeconds;
        }

        public override bool canCastSkill()
        {
            GameCharacterController character = getCharacter();
            CharacterStateController state = character.getCharacterState();
            return mCooldownRemain <= 0 && character.canBeTarget() && state.notState(CHARACTER_STATE.SKILL) && state.notState(CHARACTER_STATE.BLOCK)
                && character.getGameManager().isGameRunning();
        }

        public override bool canDoSkill()
        {
            return canCastSkill() && hasTarget();
        }

        public override void doSkillManual()
        {
            mCooldownRemain = getSkillData().getCooldown();
            mCastPending = true;
            float castSeconds = onSkillActived();
            mCasting = getCharacter().getCharacterState().isState(CHARACTER_STATE.SKILL);
            mCastSecondsRemain = castSeconds;
            getCharacter().getSkillController().onDoSkill(getSkillData(), castSeconds);
            if (!mCasting)
            {
                castSkill();
            }
        }

        public override float getFillPercentage()
        {
            float cooldown = getSkillData().getCooldown();
            return mCooldownRemain > 0 && cooldown > 0 ? Mathf.Min(mCooldownRemain / cooldown, 1f) : 0;
        }

        public override void resetSkill()
        {
            mCooldownRemain = 0;
            mCastSecondsRemain = 0;
            mCasting = false;
            mCastPending = false;
        }

        public override void resetSkillCooldown()
        {
            mCooldownRemain = 0;
        }

        public override void onManagedUpdate(float pSecondsElapsed)
        {
            if (mCooldownRemain > 0)
            {
                mCooldownRemain -= pSecondsElapsed;
            }

            if (mCastSecondsRemain > 0)
            {
                mCastSecondsRemain -= pSecondsElapsed;
                if (mCastSecondsRemain <= 0 && mCasting)
                {
                    endCast();
                }
            }

            if (isSkillAutoActive() && canDoSkill())
            {
                doSkillManual();
            }
        }

        /// <summary>
        /// Whether a target worth the cast is there; by default any opponent on the field.
        /// </summary>
        protected virtual bool hasTarget()
        {
            return getCharacter().getOpponentArmy().Count > 0;
        }

        /// <summary>
        /// Whether the skill casts by itself whenever it can; otherwise the owner casts it (the skill button, auto play).
        /// </summary>
        protected virtual bool isSkillAutoActive()
        {
            return false;
        }

        /// <summary>
        /// Starts the cast: the skill sound and, when the owner has one, the skill animation, during which the owner
        /// stays in the SKILL state. Returns the animation's length in seconds.
        /// </summary>
        protected virtual float onSkillActived()
        {
            GameCharacterController character = getCharacter();
            SoundsCollection.KEY sound;
            if (System.Enum.TryParse(character.getData().getSfxSkill(), out sound))
            {
                SoundManager.PlayBattleSFX(sound);
            }

            AnimationController animationController = character.getAnimationController();
            string animationName = animationController.getAnimConfig().@get(AnimCfg.SKILL);
            if (animationName == null)
            {
                return 0;
            }
            character.getCharacterState().setCurrentState(CHARACTER_STATE.SKILL);
            animationController.playAnimation(animationName, false, 1f, animationController.getAnimConfig().@get(AnimCfg.IDLE));
            return animationController.getAnimationSecondDuration(animationName);
        }

        protected override void onAnimationEvent(string pAnimationName, string pEventName)
        {
            bool castEvent = mCasting && getCharacter().getAnimationController().getAnimConfig().isConfig(AnimCfg.SKILL, pAnimationName, pEventName);
            base.onAnimationEvent(pAnimationName, pEventName);
            if (castEvent)
            {
                endCast();
            }
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            if (mCastPending && getCharacter().getAnimationController().getAnimConfig().isConfig(AnimCfg.SKILL, pAnimationName, pEventName))
            {
                castSkill();
            }
        }

        /// <summary>
        /// The moment the cast skill lands.
        /// </summary>
        protected virtual void onSkillCast()
        {
        }

        private void castSkill()
        {
            mCastPending = false;
            onSkillCast();
        }

        /// <summary>
        /// The cast is over: unless a stun or death broke it, a skill that has not landed yet lands now and the owner goes
        /// back to fighting.
        /// </summary>
        private void endCast()
        {
            mCasting = false;
            mCastSecondsRemain = 0;
            if (getCharacter().getCharacterState().isState(CHARACTER_STATE.SKILL))
            {
                if (mCastPending)
                {
                    castSkill();
                }
                getCharacter().setToIdle();
            }
            mCastPending = false;
        }
    }
}
