/*
 * Drives one battlefield character. onCreate wires its components and plain controllers once; on
 * reuse from the pool onItemObtain clears the previous life, and setData and startGame prepare a
 * battle. An owner then calls updateCharacter each game frame. That frame ticks fx timers, the
 * death-to-pool countdown, z ordering, duration effects and skills, then updateBattleLogic chooses
 * attack, idle, chase or walk-back from findTarget and the AttackController. Damage enters through
 * getHit (evasion, block, returned damage) and lostHp, which may lead to onDeath; HealthController
 * clamps hit points and MovementController steps the transform.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// A fighter on the battlefield (troop, enemy, boss or tower). Each frame it walks along its lane
    /// toward its standing position, turns on the nearest opponent in sight (units of the other army,
    /// then the opponent tower) and attacks it once a weapon reaches; it takes hits, can be stunned,
    /// made invincible or sent in retreat, and on death drops its bounty and goes back to its pool.
    /// </summary>
    public class GameCharacterController : MonoBehaviour
    {
        /// <summary>
        /// How long, in game seconds, the red hit tint lasts before updateFx restores white.
        /// </summary>
        private const float BLINK_SECONDS = 0.15f;
        /// <summary>
        /// Lower bound on the wait between death and return to the pool, so a character with a
        /// short death animation still stays at least 0.5 s.
        /// </summary>
        private const float MIN_SECONDS_TO_FREE = 0.5f;
        /// <summary>
        /// Static scratch list shared by all characters and cleared at the start of every
        /// findTarget call; its contents only mean something inside that call.
        /// </summary>
        private static readonly List<GameCharacterController> sCandidates = new List<GameCharacterController>();

        private GameManager mGameManager;
        private GameCharacterInfo mCharacterInfo;
        private GameCharacterType mCharacterType;
        private CharacterData mData;

        private AnimationController mAnimationController;
        private AttackController mAttackController;
        private HealthController mHealthController;
        private MovementController mMovementController;
        private CharacterStateController mCharacterState;
        private DurationEffectManager mDurationEffectManager;
        private ZOrderController mZOrderController;
        private CritAttackController mCritAttackController;
        private SkillController mSkillController;

        private int mLane;
        private Vector3 mStandingPosition;
        /// <summary>
        /// When false, onManagedUpdate stops after z ordering (no effects, skills or battle logic),
        /// and canBeTarget and canReceiveDamage return false.
        /// </summary>
        private bool mCharacterReady = true;
        /// <summary>
        /// Latches true on the first frame the camera check passes; only resetCharacter and
        /// setInsideGameView clear it. A character without it cannot be targeted.
        /// </summary>
        private bool mInsideGameView;
        private bool mInvincible;
        /// <summary>
        /// Set by retreat; battle logic then returns right after the attack controller tick, and
        /// canBeTarget is false.
        /// </summary>
        private bool mRetreating;
        private bool mFaceLeft;
        /// <summary>
        /// Remaining stun time in side-scaled seconds; a positive value means stunned.
        /// </summary>
        private float mBlockSeconds;
        /// <summary>
        /// Seconds left before returning to the pool after death; -1 or any other non-positive
        /// value means no countdown.
        /// </summary>
        private float mSecondsToFree = -1;
        private float mBlinkSeconds;
        private float mBurnFxSeconds;
        private float mPoisonFxSeconds;
        /// <summary>
        /// The pig body while transformed; non-null also turns off target search in
        /// updateBattleLogic.
        /// </summary>
        private Transform mTransformShape;

        #region getters

        public GameManager getGameManager()
        {
            return mGameManager;
        }

        public GameCharacterInfo getGameCharacterInfo()
        {
            return mCharacterInfo;
        }

        public GameCharacterType getCharacterType()
        {
            return mCharacterType;
        }

        public CharacterData getData()
        {
            return mData;
        }

        public AnimationController getAnimationController()
        {
            return mAnimationController;
        }

        public AttackController getAttackController()
        {
            return mAttackController;
        }

        public HealthController getHealthController()
        {
            return mHealthController;
        }

        public MovementController getMovementController()
        {
            return mMovementController;
        }

        public CharacterStateController getCharacterState()
        {
            return mCharacterState;
        }

        public DurationEffectManager getDurationEffectManager()
        {
            return mDurationEffectManager;
        }

        public ZOrderController getZOrderController()
        {
            return mZOrderController;
        }

        public SkillController getSkillController()
        {
            return mSkillController;
        }

        public int getCurrentZOrder()
        {
            return mZOrderController.getCurrentZOrder();
        }

        public int getLane()
        {
            return mLane;
        }

        public bool isFaceToLeft()
        {
            return mFaceLeft;
        }

        public bool isInsideGameView()
        {
            return mInsideGameView;
        }

        public List<GameCharacterController> getOpponentArmy()
        {
            return mGameManager.getOpponentArmy(mCharacterType);
        }

        /// <summary>
        /// The body in world space.
        /// </summary>
        public Rect getCollisionRect()
        {
            // collisionRect is an offset from transform.position; scale and flipping do not change
            // it.
            return toWorld(mCharacterInfo.collisionRect);
        }

        /// <summary>
        /// The area that reacts to touches and places texts, in world space.
        /// </summary>
        public Rect getTouchRect()
        {
            return toWorld(mCharacterInfo.touchRect);
        }

        public float getDistanceToTarget(GameCharacterController pTarget)
        {
            // Centre-to-centre distance, used by findTarget to rank candidates that isInRange
            // already accepted.
            return Vector2.Distance(getCollisionRect().center, pTarget.getCollisionRect().center);
        }

        /// <summary>
        /// True when pTarget's body touches the ellipse of pRange (half as high as wide) around this
        /// body's centre.
        /// </summary>
        public bool isInRange(GameCharacterController pTarget, float pRange)
        {
            // Clamping this centre into the target rect gives the target point nearest the centre,
            // and that offset scaled by the ellipse must fall inside the unit circle. Example:
            // ellipse (4, 2) and nearest point 3 right and 1 up gives 0.75² + 0.5² = 0.8125, in
            // range; a centre inside the target gives 0.
            Rect target = pTarget.getCollisionRect();
            Rect self = getCollisionRect();
            // A zero or negative range means the two bodies must overlap.
            if (pRange <= 0)
            {
                return target.Overlaps(self);
            }
            Vector2 center = self.center;
            Vector2 ellipse = LogicGeneral.getEllipseRange(pRange);
            float dx = (Mathf.Clamp(center.x, target.xMin, target.xMax) - center.x) / ellipse.x;
            float dy = (Mathf.Clamp(center.y, target.yMin, target.yMax) - center.y) / ellipse.y;
            return dx * dx + dy * dy <= 1;
        }

        private Rect toWorld(Rect pRect)
        {
            Vector3 position = transform.position;
            return new Rect(position.x + pRect.x, position.y + pRect.y, pRect.width, pRect.height);
        }

        #endregion

        #region set up

        /// <summary>
        /// Builds the controllers once, when the character is created from its prefab.
        /// </summary>
        public virtual GameCharacterController onCreate(GameManager pGameManager, GameCharacterInfo pCharacterInfo)
        {
            // Order matters: the ZOrderController needs this character, and the
            // AnimationController must exist before the attack style and the skill controller
            // register with it.
            mGameManager = pGameManager;
            mCharacterInfo = pCharacterInfo;
            mCharacterState = requireComponent<CharacterStateController>();
            mZOrderController = requireComponent<ZOrderController>();
            mZOrderController.init(this);
            mCritAttackController = requireComponent<CritAttackController>();
            mAnimationController = new AnimationController(pCharacterInfo.skeletonAnimation);
            mHealthController = new HealthController(this);
            mMovementController = new MovementController(this);
            mDurationEffectManager = new DurationEffectManager(this);

            // GetComponent also finds a subclass, so a prefab's own attack style is kept and the
            // plain one is only added when none is present.
            BaseAttackController attackStyle = requireComponent<BaseAttackController>();
            attackStyle.init(pGameManager, mAnimationController);
            attackStyle.setInfo(this, mCritAttackController);
            mAttackController = new AttackController(this, attackStyle, mCritAttackController);

            // Only fetched, never added, so characters without skills keep mSkillController null
            // and every skill call below checks for it.
            mSkillController = GetComponent<SkillController>();
            if (mSkillController != null)
            {
                mSkillController.setCharacter(this);
                mSkillController.setSkillAura(pCharacterInfo.activeSkillAura(getCharacterType()));
                mSkillController.init(pGameManager, mAnimationController);
            }
            return this;
        }

        private T requireComponent<T>() where T : Component
        {
            T component = GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }

        public virtual GameCharacterController setCharacterType(GameCharacterType pCharacterType)
        {
            mCharacterType = pCharacterType;
            // Enemies start facing left, all other types right.
            turnFaceTo(pCharacterType == GameCharacterType.ENEMY);
            return this;
        }

        /// <summary>
        /// 1 faces right, -1 faces left.
        /// </summary>
        public void setInitDirection(int pDirection)
        {
            turnFaceTo(pDirection < 0);
        }

        /// <summary>
        /// Takes the stats of pData; pResetHp refills the hp to the data's hp, pRefreshSkill equips
        /// the data's skills again.
        /// </summary>
        public GameCharacterController setData(CharacterData pData, bool pResetHp = true, bool pRefreshSkill = true)
        {
            mData = pData;
            mCritAttackController.setCharacterData(pData);
            if (pResetHp)
            {
                // A null addition refills the hp to the full new maximum.
                mHealthController.resetData(pData.getHp(), null);
            }
            if (pRefreshSkill && mSkillController != null)
            {
                // Cleared first so skills of the previous data do not stay equipped.
                mSkillController.clearAllSkills();
                mSkillController.refreshEquip(pData);
            }
            return this;
        }

        public GameCharacterController setStandingPosition(Vector3 pStandingPosition)
        {
            mStandingPosition = pStandingPosition;
            return this;
        }

        public GameCharacterController setInsideGameView(bool pInside)
        {
            mInsideGameView = pInside;
            return this;
        }

        public void setLane(int pLane)
        {
            mLane = pLane;
        }

        public void setCharacterReady(bool pReady)
        {
            mCharacterReady = pReady;
        }

        public void setInvincible(bool pInvincible)
        {
            mInvincible = pInvincible;
        }

        /// <summary>
        /// Shows the skin named pSkinName, or the default skin for an empty name.
        /// </summary>
        public void setSkin(string pSkinName)
        {
            if (mCharacterInfo.skeletonAnimation != null)
            {
                mCharacterInfo.skeletonAnimation.Skeleton.SetSkin(string.IsNullOrEmpty(pSkinName) ? "default" : pSkinName);
            }
        }

        /// <summary>
        /// Sends the character into battle from its current position.
        /// </summary>
        public GameCharacterController startGame()
        {
            // Leaves hp, effects and fx as they are; setData and resetCharacter handle those.
            // Setting -1 cancels any pending return to the pool.
            mRetreating = false;
            mBlockSeconds = 0;
            mSecondsToFree = -1;
            mMovementController.stop();
            mAttackController.resetGame();
            if (mSkillController != null)
            {
                mSkillController.resetGame();
            }
            mCharacterState.setCurrentState(CHARACTER_STATE.IDLE);
            mAnimationController.playLoop(mAnimationController.getAnimConfig().@get(AnimCfg.IDLE));
            mZOrderController.updateZ(true);
            return this;
        }

        /// <summary>
        /// Drops what the character is doing and stands idle.
        /// </summary>
        public GameCharacterController setToIdle()
        {
            // A dead character keeps its death state and animation; only its actions stop.
            mAttackController.cancel();
            mMovementController.stop();
            mBlockSeconds = 0;
            if (!mCharacterState.isDead())
            {
                mCharacterState.setCurrentState(CHARACTER_STATE.IDLE);
                mAnimationController.playAnimation(mAnimationController.getAnimConfig().@get(AnimCfg.IDLE), true);
            }
            return this;
        }

        /// <summary>
        /// Clears what is left from an earlier life; called when taken from the pool.
        /// </summary>
        protected virtual GameCharacterController resetCharacter()
        {
            // Cancels tweens left from a previous life, such as an unfinished retreat.
            LeanTween.cancel(gameObject);
            transform.rotation = Quaternion.identity;
            mCharacterReady = true;
            mInsideGameView = false;
            mInvincible = false;
            mRetreating = false;
            mBlockSeconds = 0;
            mSecondsToFree = -1;
            mCharacterState.setCurrentState(CHARACTER_STATE.IDLE);
            mDurationEffectManager.reset();
            mAnimationController.setSideTimeScale(1);
            // Restores the own body in case the character went back to the pool while transformed.
            transformAgain();
            clearAllFx();
            return this;
        }

        public virtual void onItemObtain()
        {
            gameObject.SetActive(true);
            resetCharacter();
        }

        public virtual void onItemFree()
        {
            LeanTween.cancel(gameObject);
            mAttackController.resetGame();
        }

        public void freeCharacter()
        {
            mGameManager.getPoolsManager().free(this);
        }

        #endregion

        #region update

        /// <summary>
        /// Animations run every frame in game time, like the skeleton itself, whatever the battle
        /// state is.
        /// </summary>
        protected void Update()
        {
            // Null only before onCreate has built the controller.
            if (mAnimationController != null)
            {
                mAnimationController.onManagedUpdate(GameProperties.getInstance().getGameTimeDelta());
            }
        }

        /// <summary>
        /// One frame of the character, pSecondsElapsed in game time.
        /// </summary>
        public void updateCharacter(float pSecondsElapsed)
        {
            onManagedUpdate(pSecondsElapsed);
        }

        protected virtual void onManagedUpdate(float pSecondsElapsed)
        {
            // Skills and battle logic use the side-scaled time, while fx, the pool countdown and
            // duration effects use the unscaled time. Example: side scale 0.5 with a 0.02 s frame
            // gives 0.01 s of battle time.
            float secondsElapsed = pSecondsElapsed * mAnimationController.getSideTimeScale();
            updateFx(pSecondsElapsed);
            if (mCharacterState.isDead())
            {
                // Counts down only when onDeath set a positive value; after freeCharacter the
                // value stays non-positive, so the character is freed once.
                if (mSecondsToFree > 0)
                {
                    mSecondsToFree -= pSecondsElapsed;
                    if (mSecondsToFree <= 0)
                    {
                        freeCharacter();
                    }
                }
                return;
            }
            // Once seen, the camera is not checked again.
            if (!mInsideGameView)
            {
                mInsideGameView = isInsideCameraView();
            }
            mZOrderController.updateZ();
            if (!mCharacterReady)
            {
                return;
            }
            mDurationEffectManager.onManagedUpdate(pSecondsElapsed);
            // Rechecked after the effects have run this frame, so a character that died during
            // them runs no skills or battle logic.
            if (mSkillController != null && !mCharacterState.isDead())
            {
                mSkillController.onManagedUpdate(secondsElapsed);
            }
            if (!mCharacterState.isDead())
            {
                updateBattleLogic(secondsElapsed);
            }
        }

        /// <summary>
        /// Decides the action of the frame: stunned, casting, attacking, chasing or walking on.
        /// </summary>
        protected virtual void updateBattleLogic(float pSecondsElapsed)
        {
            // The attack controller ticks even while retreating or stunned, before those early
            // returns.
            mAttackController.onManagedUpdate(pSecondsElapsed);
            if (mRetreating)
            {
                return;
            }
            // While stunned nothing else happens; on expiry the stun fx is hidden, setToIdle runs
            // and the character acts again next frame.
            if (mBlockSeconds > 0)
            {
                mBlockSeconds -= pSecondsElapsed;
                if (mBlockSeconds <= 0)
                {
                    mBlockSeconds = 0;
                    showFx(mCharacterInfo.stunFx, false);
                    setToIdle();
                }
                return;
            }
            // An attack in progress or a skill cast keeps the character where it is until it ends.
            if (mAttackController.isAttacking() || isCastingSkill())
            {
                return;
            }

            // While transformed no target is sought, so the pig only walks to its standing
            // position.
            GameCharacterController target = mTransformShape == null ? findTarget() : null;
            if (target != null)
            {
                // null means no weapon reaches the target yet, so the character walks toward it
                // instead.
                AttackData attackData = mAttackController.getAttackDataInRange(target);
                if (attackData != null)
                {
                    mMovementController.stop();
                    turnFaceTo(target.transform.position.x < transform.position.x);
                    // In reach but the attack is not ready: stand idle, already facing the target.
                    if (mAttackController.isReady())
                    {
                        mCharacterState.setCurrentState(CHARACTER_STATE.ATTACK);
                        mAttackController.attack(target, attackData);
                    }
                    else
                    {
                        idle();
                    }
                    return;
                }
                moveTo(target.transform.position, pSecondsElapsed);
                return;
            }
            // No target: walk back to, or stay at, the standing position.
            moveTo(mStandingPosition, pSecondsElapsed);
        }

        private void idle()
        {
            mCharacterState.setCurrentState(CHARACTER_STATE.IDLE);
            mAnimationController.playLoop(mAnimationController.getAnimConfig().@get(AnimCfg.IDLE));
        }

        private void moveTo(Vector3 pPosition, float pSecondsElapsed)
        {
            // A zero speed, or a moveTo that reports arrival, leaves the character idle instead of
            // walking.
            float speed = mData.getMoveSpeed(0);
            if (speed <= 0 || !mMovementController.moveTo(pPosition, speed, pSecondsElapsed))
            {
                idle();
                return;
            }
            // Facing follows the velocity of this step.
            turnFaceTo(mMovementController.getVelocity().x < 0);
            mCharacterState.setCurrentState(CHARACTER_STATE.MOVE);
            mAnimationController.playLoop(mAnimationController.getAnimConfig().@get(AnimCfg.MOVE));
        }

        /// <summary>
        /// The nearest targetable opponent in sight, the opponent tower counting too; a style that
        /// swaps targets picks a random one in reach instead.
        /// </summary>
        private GameCharacterController findTarget()
        {
            // Sight is the largest looking sight or maximum range over all weapons, e.g. melee
            // sight 3 with reach 1.5 and a ranged reach of 6 gives 6.
            float sight = 0;
            List<AttackData> attacks = mData.getAttackAbility();
            for (int i = 0; i < attacks.Count; i++)
            {
                sight = Mathf.Max(sight, attacks[i].getLookingSight(), attacks[i].getMaxAttackRange());
            }
            // No weapons, or only zero ranges, means no target is ever found and the character
            // only walks to its standing position.
            if (sight <= 0)
            {
                return null;
            }

            List<GameCharacterController> candidates = sCandidates;
            candidates.Clear();
            candidates.AddRange(getOpponentArmy());
            TowerController tower = mGameManager.getOpponentTower(mCharacterType == GameCharacterType.ALLIES ? GameCharacterType.ENEMY : GameCharacterType.ALLIES);
            // The tower != this check keeps a tower from choosing itself.
            if (tower != null && tower != this)
            {
                candidates.Add(tower);
            }
            // Random pick among every candidate that can be targeted and is within some weapon's
            // attack range; looking sight and distance do not count here.
            if (mAttackController.isSwapTargetEachAttack())
            {
                candidates.RemoveAll(c => !c.canBeTarget() || mAttackController.getAttackDataInRange(c) == null);
                if (candidates.Count > 0)
                {
                    return candidates[Random.Range(0, candidates.Count)];
                }
                return null;
            }

            // The strict comparison keeps the first of equally near candidates in list order, army
            // members before the tower.
            GameCharacterController nearest = null;
            float minDistance = float.MaxValue;
            for (int i = 0; i < candidates.Count; i++)
            {
                GameCharacterController candidate = candidates[i];
                if (candidate.canBeTarget() && isInRange(candidate, sight))
                {
                    float distance = getDistanceToTarget(candidate);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearest = candidate;
                    }
                }
            }
            return nearest;
        }

        private bool isCastingSkill()
        {
            return mCharacterState.isState(CHARACTER_STATE.SKILL);
        }

        private bool isInsideCameraView()
        {
            // Only horizontal distance counts, against half the camera width given by
            // UIHelper.getCameraSize.
            Camera camera = mGameManager.cameraFollower.viewCamera;
            float halfWidth = UIHelper.getCameraSize(camera).x * 0.5f;
            return Mathf.Abs(transform.position.x - camera.transform.position.x) <= halfWidth;
        }

        public virtual void turnFaceTo(bool pLeft)
        {
            mFaceLeft = pLeft;
            // Flips the skeleton when there is one, else the whole object; the magnitude of the x
            // scale is kept and only its sign changes.
            Transform body = mCharacterInfo.skeletonAnimation != null ? mCharacterInfo.skeletonAnimation.transform : transform;
            Vector3 scale = body.localScale;
            scale.x = Mathf.Abs(scale.x) * (pLeft ? -1 : 1);
            body.localScale = scale;
        }

        #endregion

        #region combat

        public bool canBeTarget()
        {
            // All five conditions are needed; a character not yet seen by the camera cannot be
            // targeted.
            return mCharacterReady && mInsideGameView && !mRetreating && !mCharacterState.isDead() && gameObject.activeInHierarchy;
        }

        public bool canReceiveDamage()
        {
            // Unlike canBeTarget this ignores the camera and retreat, so unseen or retreating
            // characters still take damage; invincibility stops damage but not targeting.
            return mCharacterReady && !mInvincible && !mCharacterState.isDead();
        }

        /// <summary>
        /// Takes a hit: it may be evaded (not area hits, not when pIgnoreEvasion) and partly
        /// blocked, and part of it may be returned to the attacker.
        /// </summary>
        public virtual void getHit(AttackInfo pInfo, bool pIgnoreEvasion = false)
        {
            if (!canReceiveDamage())
            {
                return;
            }
            // The evasion effect value is checked as a chance out of 100.
            if (!pIgnoreEvasion && !pInfo.isAoe && MathUtils.randomChance(mDurationEffectManager.getEffectValue(EffectConst.EVASION), 100f))
            {
                mGameManager.getGameScene().gameUI.obtainMissText(calcDmgTextPosition(), calcDmgTextScale());
                return;
            }
            BigNumberAlpha damage = pInfo.damage;
            // Block is capped at 100 before calcBonusValue, so a block of 150 acts as 100.
            float block = mDurationEffectManager.getEffectValue(EffectConst.BLOCK_DAMAGE);
            if (block > 0)
            {
                damage = LogicGeneral.calcBonusValue(damage, Mathf.Min(block, 100), false);
            }
            // The attacker may be null; then no damage is returned.
            GameCharacterController attacker = pInfo.attacker;
            lostHp(attacker, damage, pInfo.crit);
            if (mSkillController != null)
            {
                mSkillController.onCharacterGetHit(attacker);
            }
            // Returned damage is a percentage of the damage after block and goes through lostHp,
            // so it skips evasion, block and a further return; area hits and self-hits return
            // nothing.
            float returnDamage = mDurationEffectManager.getEffectValue(EffectConst.RETURN_DAMAGE);
            if (returnDamage > 0 && !pInfo.isAoe && attacker != null && attacker != this)
            {
                attacker.lostHp(this, LogicGeneral.calcPercentage(damage, returnDamage));
            }
            // Raised only for hits that landed, not for evaded ones or ones canReceiveDamage
            // refused.
            RGame.raiseEvent(new GameCharacterGetHit(this));
        }

        /// <summary>
        /// Loses pDamage hp (shown as a floating text) and dies at 0.
        /// </summary>
        public void lostHp(GameCharacterController pKiller, BigNumberAlpha pDamage, bool pCrit = false)
        {
            // Direct damage entry with no evasion or block, used for returned damage.
            if (!canReceiveDamage())
            {
                return;
            }
            // lose floors hp at 0, so isEmpty below catches the killing blow.
            mHealthController.lose(pDamage);
            GameUI gameUI = mGameManager.getGameScene().gameUI;
            if (pCrit)
            {
                gameUI.obtainCritText(pDamage, calcDmgTextPosition(), calcDmgTextScale());
            }
            else
            {
                gameUI.obtainDmgText(pDamage, calcDmgTextPosition(), calcDmgTextScale());
            }
            blinkRed();
            SoundManager soundManager = SoundManager.getInstance();
            if (soundManager != null)
            {
                soundManager.onCharacterGetHit(this);
            }
            if (mHealthController.isEmpty())
            {
                onDeath(pKiller);
            }
        }

        /// <summary>
        /// Stuns the character for pDuration seconds (the longer stun wins); pShowFx shows the stun.
        /// False when it cannot be stunned now.
        /// </summary>
        public bool onBlocked(float pDuration, bool pShowFx = true)
        {
            // Example: with 1.2 s of stun left, a new 0.5 s stun keeps 1.2 s.
            if (mCharacterState.isDead() || mRetreating || pDuration <= 0)
            {
                return false;
            }
            mAttackController.cancel();
            mMovementController.stop();
            mBlockSeconds = Mathf.Max(mBlockSeconds, pDuration);
            mCharacterState.setCurrentState(CHARACTER_STATE.BLOCK);
            // Without fx the current animation keeps playing.
            if (pShowFx)
            {
                showFx(mCharacterInfo.stunFx, true);
                mAnimationController.playLoop(mAnimationController.getAnimConfig().@get(AnimCfg.IDLE));
            }
            return true;
        }

        /// <summary>
        /// Dies: drops the bounty of an enemy, plays the death and, when pooled, goes back to the
        /// pool (leaving its army) once it has played.
        /// </summary>
        public void onDeath(GameCharacterController pKiller)
        {
            // Repeat calls do nothing, so bounty and events happen once per life.
            if (mCharacterState.isDead())
            {
                return;
            }
            // Forced to 0 so a death called directly, not through lostHp, still leaves an empty
            // bar.
            mHealthController.setHp(new BigNumberAlpha());
            mCharacterState.setCurrentState(CHARACTER_STATE.DIE);
            mAttackController.cancel();
            mMovementController.stop();
            mBlockSeconds = 0;
            clearAllFx();
            mDurationEffectManager.reset();
            if (mSkillController != null)
            {
                mSkillController.onCharacterDeath();
            }
            PoolsManager poolsManager = mGameManager.getPoolsManager();
            // Only characters of type ENEMY drop gold.
            if (mCharacterType == GameCharacterType.ENEMY)
            {
                dropBounty();
            }
            string dieAnimation = mAnimationController.getAnimConfig().@get(AnimCfg.DIE);
            if (dieAnimation != null)
            {
                mAnimationController.playAnimation(dieAnimation, false);
            }
            // Example: a 1.2 s death animation waits 1.2 s, a 0.3 s one waits 0.5 s; characters
            // not from the pool keep -1 and stay dead in place.
            mSecondsToFree = poolsManager.isPooled(this) ? Mathf.Max(MIN_SECONDS_TO_FREE, mAnimationController.getAnimationSecondDuration(dieAnimation)) : -1;
            // Hook for subclasses, called once the death state and bounty are settled.
            onCharacterGetDeath(pKiller);
            SoundManager soundManager = SoundManager.getInstance();
            if (soundManager != null)
            {
                soundManager.onCharacterDeath(this);
            }
            RGame.raiseEvent(new GameCharacterDeath(this));
        }

        protected virtual void onCharacterGetDeath(GameCharacterController pKiller)
        {
        }

        /// <summary>
        /// The bounty (raised by the gold power-up) counts for the wave and flies to the gold
        /// counter as coins.
        /// </summary>
        private void dropBounty()
        {
            BigNumberAlpha bounty = mData.getBounty();
            // A null or non-positive bounty drops nothing.
            if (bounty == null || bounty.CompareTo(0) <= 0)
            {
                return;
            }
            // The gold boost is applied through calcBonusValue only when positive.
            int boost = GameProperties.getInstance().getBoostGoldDrop();
            if (boost > 0)
            {
                bounty = LogicGeneral.calcBonusValue(bounty, boost, true);
            }
            // Gold is credited before the coins are thrown and the text is shown.
            mGameManager.collectGoldFromEnemy(bounty);
            Vector2 center = getCollisionRect().center;
            mGameManager.getPoolsManager().throwBountyGold(new Vector3(center.x, center.y, transform.position.z), bounty);
            mGameManager.getGameScene().gameUI.obtainGoldText(bounty, calcDmgTextPosition(), calcDmgTextScale());
        }

        /// <summary>
        /// Walks off to pPosition, out of the fight.
        /// </summary>
        public void retreat(Vector3 pPosition)
        {
            if (mCharacterState.isDead())
            {
                return;
            }
            // Cleared only by startGame or resetCharacter; until then battle logic stops after the
            // attack tick.
            mRetreating = true;
            mAttackController.cancel();
            mBlockSeconds = 0;
            mCharacterState.setCurrentState(CHARACTER_STATE.MOVE);
            turnFaceTo(pPosition.x < transform.position.x);
            AnimCfg animCfg = mAnimationController.getAnimConfig();
            mAnimationController.playLoop(animCfg.@get(AnimCfg.MOVE));
            // Speed is floored at 1 so a unit with zero move speed still leaves; duration is
            // distance / speed, e.g. 8 units at speed 2 takes 4 s.
            float speed = Mathf.Max(1f, mData.getMoveSpeed(0));
            float seconds = Vector3.Distance(transform.position, pPosition) / speed;
            // The tween runs outside updateCharacter; resetCharacter and onItemFree cancel it.
            LeanTween.move(gameObject, pPosition, seconds).setOnComplete(() => mAnimationController.playLoop(animCfg.@get(AnimCfg.IDLE)));
        }

        /// <summary>
        /// Casts the first ready active skill; true when one was cast.
        /// </summary>
        public bool doSkillManual()
        {
            // canBeTarget is required, so a character that is unseen, retreating, not ready or
            // dead cannot cast.
            return mSkillController != null && canBeTarget() && mSkillController.doSkillManual(true);
        }

        public void resetSkillCoolDown(bool pActiveOnly)
        {
            if (mSkillController != null)
            {
                mSkillController.resetSkillCooldown(pActiveOnly);
            }
        }

        /// <summary>
        /// Starts (or extends) the effect pId from pSource for pDuration seconds. The transform
        /// effect turns the character into the dummy pig, which does not attack, until it ends.
        /// </summary>
        public DurationEffect addEffect(object pSource, int pId, float pDuration, float pPower = 0)
        {
            // A second transform effect while already a pig does not spawn another shape;
            // transformAgain removes it.
            if (pId == DurationEffectGroup.TRANSFORM && mTransformShape == null)
            {
                transformTo(PrefabCollection.instance.getDummyPigPrefab());
            }
            return mDurationEffectManager.startEffect(pSource, pId, pDuration, pPower);
        }

        private void transformTo(GameCharacterInfo pShape)
        {
            // Clones the pig prefab's skeleton under this object at its origin, hides the own
            // skeleton and cancels any attack in progress.
            mTransformShape = Instantiate(pShape.skeletonAnimation.transform, transform, false);
            mTransformShape.localPosition = Vector3.zero;
            mTransformShape.gameObject.SetActive(true);
            if (mCharacterInfo.skeletonAnimation != null)
            {
                mCharacterInfo.skeletonAnimation.gameObject.SetActive(false);
            }
            mAttackController.cancel();
        }

        /// <summary>
        /// Takes its own shape back after a transform.
        /// </summary>
        public void transformAgain()
        {
            // Without a shape nothing is destroyed, but the own skeleton is still reactivated if
            // there is one.
            if (mTransformShape != null)
            {
                Destroy(mTransformShape.gameObject);
                mTransformShape = null;
            }
            if (mCharacterInfo.skeletonAnimation != null)
            {
                mCharacterInfo.skeletonAnimation.gameObject.SetActive(true);
            }
        }

        #endregion

        #region effects

        protected virtual void blinkRed()
        {
            // A new hit restarts the timer rather than adding to it.
            mBlinkSeconds = BLINK_SECONDS;
            setTint(Color.red);
        }

        public void showBurnFx(float pDuration)
        {
            // The longer of the remaining and the new duration is kept.
            mBurnFxSeconds = Mathf.Max(mBurnFxSeconds, pDuration);
            showFx(mCharacterInfo.burnFx, true);
        }

        public void showPoisonFx(float pDuration)
        {
            mPoisonFxSeconds = Mathf.Max(mPoisonFxSeconds, pDuration);
            showFx(mCharacterInfo.poisonFx, true);
        }

        public void clearAllFx()
        {
            // Timers are zeroed so updateFx will not try to hide the fx again later.
            mBurnFxSeconds = 0;
            mPoisonFxSeconds = 0;
            mBlinkSeconds = 0;
            setTint(Color.white);
            showFx(mCharacterInfo.burnFx, false);
            showFx(mCharacterInfo.poisonFx, false);
            showFx(mCharacterInfo.stunFx, false);
        }

        public virtual Vector3 calcDmgTextPosition()
        {
            // Texts appear at the top centre of the touch rect.
            Rect touch = getTouchRect();
            return new Vector3(touch.center.x, touch.yMax, transform.position.z);
        }

        public virtual float calcDmgTextScale()
        {
            return 1f;
        }

        /// <summary>
        /// Ticks with unscaled time and runs even while dead.
        /// </summary>
        private void updateFx(float pSecondsElapsed)
        {
            if (mBlinkSeconds > 0)
            {
                mBlinkSeconds -= pSecondsElapsed;
                if (mBlinkSeconds <= 0)
                {
                    setTint(Color.white);
                }
            }
            if (mBurnFxSeconds > 0)
            {
                mBurnFxSeconds -= pSecondsElapsed;
                if (mBurnFxSeconds <= 0)
                {
                    showFx(mCharacterInfo.burnFx, false);
                }
            }
            if (mPoisonFxSeconds > 0)
            {
                mPoisonFxSeconds -= pSecondsElapsed;
                if (mPoisonFxSeconds <= 0)
                {
                    showFx(mCharacterInfo.poisonFx, false);
                }
            }
        }

        private void setTint(Color pColor)
        {
            // Tints the own skeleton's renderer only, so the pig shape is never tinted; in Unity,
            // renderer.material gives this renderer its own material instance.
            Renderer renderer = mCharacterInfo.skeletonAnimation != null ? mCharacterInfo.skeletonAnimation.GetComponent<Renderer>() : null;
            if (renderer != null)
            {
                renderer.material.color = pColor;
            }
        }

        private static void showFx(ParticleSystem pFx, bool pShow)
        {
            if (pFx == null)
            {
                return;
            }
            // The object is activated before Play and deactivated together with Stop.
            pFx.gameObject.SetActive(pShow);
            if (pShow)
            {
                pFx.Play();
            }
            else
            {
                pFx.Stop();
            }
        }

        #endregion
    }

    /// <summary>
    /// A character's hit points.
    /// </summary>
    public class HealthController
    {
        private GameCharacterController mCharacter;
        /// <summary>
        /// Both start at 0, so before any data is set the character is empty and getHpPercentage
        /// returns 0.
        /// </summary>
        private BigNumberAlpha mMaxHp = new BigNumberAlpha();
        private BigNumberAlpha mHp = new BigNumberAlpha();

        public HealthController(GameCharacterController pCharacter)
        {
            mCharacter = pCharacter;
        }

        public BigNumberAlpha getHp()
        {
            return mHp;
        }

        public void setHp(BigNumberAlpha pHp)
        {
            // Clamps to the maximum only; lose is what keeps hp from going below 0.
            mHp = pHp.CompareTo(mMaxHp) > 0 ? mMaxHp : pHp;
        }

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public float getHpPercentage()
        {
            if (mMaxHp.CompareTo(0) <= 0)
            {
                return 0;
            }
            // Example: hp 750 of 1000 gives 750 * 10000 / 1000 = 7500, then 7500 / 10000 = 0.75.
            return (float)(mHp * 10000 / mMaxHp) / 10000f;
        }

        public bool isEmpty()
        {
            return mHp.CompareTo(0) <= 0;
        }

        /// <summary>
        /// A new maximum pMaxHp; the hp is refilled, or raised by pAdditionHp when that is given.
        /// </summary>
        public void resetData(BigNumberAlpha pMaxHp, BigNumberAlpha pAdditionHp)
        {
            mMaxHp = pMaxHp;
            // Example: maximum 500, hp 200 and addition 100 gives 300; addition 400 gives 600,
            // clamped to 500.
            setHp(pAdditionHp != null ? mHp + pAdditionHp : pMaxHp);
        }

        /// <summary>
        /// Takes the maximum of the character's data again, keeping the hp within it.
        /// </summary>
        public void refresh()
        {
            // A lower maximum cuts the hp down to it; a higher one leaves the hp as it is.
            mMaxHp = mCharacter.getData().getHp();
            setHp(mHp);
        }

        public void lose(BigNumberAlpha pDamage)
        {
            // Damage at or above the hp sets exactly 0, so hp never goes negative.
            mHp = pDamage.CompareTo(mHp) >= 0 ? new BigNumberAlpha() : mHp - pDamage;
        }

        /// <summary>
        /// Heals pPercentage percent of the maximum.
        /// </summary>
        public void addHpPercentage(BigNumberAlpha pPercentage)
        {
            // Example: 20 percent of a maximum of 1000 heals 200.
            addHpQuantity(LogicGeneral.calcPercentage(mMaxHp, pPercentage));
        }

        public void addHpQuantity(BigNumberAlpha pQuantity)
        {
            // Dead characters and non-positive amounts are ignored; the heal text shows pQuantity
            // even when the maximum cuts the actual gain.
            if (mCharacter.getCharacterState().isDead() || pQuantity.CompareTo(0) <= 0)
            {
                return;
            }
            setHp(mHp + pQuantity);
            mCharacter.getGameManager().getGameScene().gameUI.obtainHealText(pQuantity, mCharacter.calcDmgTextPosition(), mCharacter.calcDmgTextScale());
        }
    }

    /// <summary>
    /// Moves a character at its speed and remembers its velocity.
    /// </summary>
    public class MovementController
    {
        private GameCharacterController mCharacter;
        private Vector2 mVelocity;

        public MovementController(GameCharacterController pCharacter)
        {
            mCharacter = pCharacter;
        }

        public Vector2 getVelocity()
        {
            return mVelocity;
        }

        public void stop()
        {
            mVelocity = Vector2.zero;
        }

        /// <summary>
        /// One step toward pPosition; false when already there.
        /// </summary>
        public bool moveTo(Vector3 pPosition, float pSpeed, float pSecondsElapsed)
        {
            Transform transform = mCharacter.transform;
            // Only x and y count; the delta drops z, so depth never delays arrival and the
            // position's z is not changed.
            Vector2 delta = (Vector2)(pPosition - transform.position);
            float distance = delta.magnitude;
            // Within 0.01 counts as arrived and returns false; a zero time step with distance left
            // stops without moving but returns true, so the caller keeps walking.
            if (distance <= 0.01f || pSecondsElapsed <= 0)
            {
                stop();
                return distance > 0.01f;
            }
            // The step is capped at the distance so it never overshoots, e.g. 0.3 left at speed 2
            // over 0.2 s moves 0.3, not 0.4.
            float step = Mathf.Min(distance, pSpeed * pSecondsElapsed);
            // Velocity is the full speed along the direction, even on a shortened last step.
            mVelocity = delta / distance * pSpeed;
            transform.position += (Vector3)(delta / distance * step);
            return true;
        }
    }
}
