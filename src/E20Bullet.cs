/*
 * Drives a pooled skill projectile from launch to cleanup. A skill behavior calls init, then
 * setPool, then release, and release aims the bullet with LogicGeneral.predictiveAim so that
 * Update moves it along that velocity each frame. Update tests for collisions at a fixed interval.
 * On contact it damages and blocks opponents in an area around the struck one, then kickBack stops
 * movement and plays the non-looping "hit" animation; running out of flight time also calls
 * kickBack. The bullet goes back to its pool only when the Spine "turnout" event fires, which
 * first spawns an enemy at the "ref" bone.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    // E20 character bullet
    public class E20Bullet : MonoBehaviour
    {
        /// <summary>
        /// Seconds between overlap tests; the leftover time is kept in mCheckCollisionDt, so checks
        /// stay on this cadence at any frame rate.
        /// </summary>
        private const float CHECK_COLLISION_INTERVAL = 0.025f;
        /// <summary>
        /// Offset and size relative to the transform position; isTargetHit adds the current
        /// position to x and y before testing overlap.
        /// </summary>
        public Rect collisionRect;
        public ParticleSystem hitFx;
        public Spine.Unity.SkeletonAnimation animationCtr;
        public Transform spawnAlliesFx;
        // Private area
        private Vector3 mStartPosition;
        private Vector3 mTargetPosition;
        private Vector3 mVelocity;
        /// <summary>
        /// Flight duration produced by predictiveAim; once mSecondsElapsed reaches it without a
        /// hit, the bullet kicks back where it is.
        /// </summary>
        private float mMoveTime;
        private float mSecondsElapsed;
        private float mCheckCollisionDt;
        /// <summary>
        /// True only while in flight; kickBack and resetBullet clear it, so Update does nothing
        /// between the hit animation and the turnout event.
        /// </summary>
        private bool mMoving;
        private ralderix.Pool<Transform> mPool;
        private ralderix.BigNumberAlpha mNormalDamge;
        /// <summary>
        /// Countdown before returning to the pool; resetBullet sets it to -1, which keeps Update on
        /// the flight branch.
        /// </summary>
        private float mSecondsDelayToFree;
        private GameCharacterController mOwer;
        private bool mInit;
        private SkillBehavior mSkillBehavior;
        /// <summary>
        /// Cached by init; release and the hit branch write its sortingOrder, so init must run
        /// before release.
        /// </summary>
        private Renderer animationRenderer;

        //------------------------------------------------
        // -- EXTERNAL METHODS --
        public E20Bullet setPool(ralderix.Pool<Transform> pPool)
        {
            // Pool that freeBullet returns this transform to; the fluent return allows chaining.
            mPool = pPool;
            return this;
        }

        //------------------------------------------------
        // -- PROTECTED REGION --
        private void Update()
        {
            if (mMoving)
            {
                // The delta from GameProperties drives every timer here: the free delay, flight
                // time and collision cadence.
                float dt = GameProperties.getInstance().getGameTimeDelta();
                // delay to free
                if (mSecondsDelayToFree > 0)
                {
                    mSecondsDelayToFree -= dt;
                    if (mSecondsDelayToFree <= 0)
                    {
                        freeBullet();
                    }
                }
                else
                {
                    mSecondsElapsed += dt;

                    // update position
                    float x = calcX(mStartPosition, mSecondsElapsed);
                    float y = calcY(mStartPosition, mSecondsElapsed);
                    transform.position = new Vector3(x, y, transform.position.z);

                    // collision checker
                    // for better performance, we can divide collision check into many steps, instead of every update
                    mCheckCollisionDt += dt;
                    // Example: with dt 0.016 the first check runs on the second frame at 0.032 and
                    // keeps 0.007 for the next interval; at most one check runs per frame even
                    // when several intervals have passed.
                    if (mCheckCollisionDt >= CHECK_COLLISION_INTERVAL)
                    {
                        mCheckCollisionDt -= CHECK_COLLISION_INTERVAL;
                        GameCharacterController tmpCharacter = null;
                        // Only the opponent found first from the end of the army list matters
                        // here; it becomes the center of the area hit.
                        bool hit = checkCollisionWithTarget(mOwer.getOpponentArmy(), out tmpCharacter);
                        if (tmpCharacter != null)
                        {
                            AttackController ownerAttackCtr = mOwer.getAttackController();
                            // The base is the owner's release damage for its biggest attack,
                            // scaled by the skill power percentage; it is computed once and shared
                            // by every opponent hit.
                            BigNumberAlpha finalDamage = ownerAttackCtr.calcReleaseDamage(ownerAttackCtr.getData().getBiggestAttackData(), false, false).damage;                            
                            BigNumberAlpha damageValue = LogicGeneral.calcPercentage(finalDamage, mSkillBehavior.getSkillPower());
                            // prepare for damage calculation
                            AttackInfo damageInfo = new AttackInfo(mOwer, damageValue, isAoe: true);
                            // calc aoe range
                            Vector2 aoe = LogicGeneral.getEllipseRange(mSkillBehavior.getSkillData().getAoe());
                            // The ellipse is centered on the struck opponent's collision rect, not
                            // on the bullet.
                            Vector2 targetPosition = tmpCharacter.getCollisionRect().center;
                            var opponents = mOwer.getOpponentArmy();
                            for (int i = 0; i < opponents.Count; ++i)
                            {
                                var opponent = opponents[i];
                                // Every targetable opponent overlapping the full 360 degree
                                // ellipse takes damage, including the one that was struck.
                                if (opponent.canBeTarget() && ralderix.MathUtils.intersectOrOverlapEllipseRectangle(targetPosition, aoe.x, aoe.y, opponent.getCollisionRect(), 0f, 360f, true))
                                {
                                    // get damage
                                    opponent.getHit(damageInfo);
                                    // skill effect                                    
                                    if (!opponent.getCharacterState().isDead())
                                    {
                                        // Survivors are blocked for the skill duration; opponents
                                        // killed by this hit are skipped.
                                        float stunDuration = mSkillBehavior.getSkillDuration();
                                        opponent.onBlocked(stunDuration);
                                    }
                                }
                            }
                            // so the bullet will be sent behind the target after kicking back
                            animationRenderer.sortingOrder = tmpCharacter.getCurrentZOrder() + 10;
                            // turn back
                            kickBack();
                        }
                        else if (mSecondsElapsed >= mMoveTime)
                        {
                            // turn back
                            kickBack();
                        }
                    }
                }
            }
        }

        public void release(GameCharacterController pOwer, Vector3 pStartPosition, Vector3 pTargetPosition, Vector2 pTargetVelocity, SkillBehavior pSkillBehavior)
        {
            // Clears flight state and restarts the looping "run" animation, so a bullet reused
            // from the pool starts fresh.
            resetBullet();
            mSkillBehavior = pSkillBehavior;
            mOwer = pOwer;
            // One above the owner's z order, so the bullet draws in front of the thrower at
            // launch.
            animationRenderer.sortingOrder = mOwer.getCurrentZOrder() + 1;
            mStartPosition = pStartPosition;
            mTargetPosition = pTargetPosition;
            var gravity = 40f;
            mMoveTime = 2f;
            // Fills mVelocity and mMoveTime through out parameters; Update uses both for movement
            // and the miss timeout.
            LogicGeneral.predictiveAim(mStartPosition, gravity, mTargetPosition, Vector3.zero, 0f, out mVelocity, out mMoveTime, -1);
            // flip bullet
            transform.localScale = new Vector3(mVelocity.x > 0 ? 1f : -1f, 1f, 1f);
            transform.position = pStartPosition;
            mSecondsElapsed = 0f;
            mMoving = true;
        }

        private void resetBullet()
        {
            mMoving = false;
            mSecondsElapsed = 0f;
            mSecondsDelayToFree = -1f;
            animationCtr.AnimationState.ClearTracks();
            animationCtr.AnimationState.SetAnimation(0, "run", true);
        }

        /// <summary>
        /// Scans the list from last to first and reports the first opponent whose collision rect
        /// overlaps the bullet; pHitTarget is null when none does.
        /// </summary>
        private bool checkCollisionWithTarget<T>(System.Collections.Generic.List<T> pTargets, out GameCharacterController pHitTarget) where T : GameCharacterController
        {
            int i = 0;
            int c = pTargets.Count;
            for (i = c - 1; i >= 0; --i)
            {
                var battler = pTargets[i];
                // convert [T] to [GameCharacterController] to use isTargetHit(...) method
                if (isTargetHit(battler))
                {
                    pHitTarget = battler;
                    return true;
                }
            }

            pHitTarget = null;
            return false;
        }

        private bool isTargetHit(GameCharacterController pTarget)
        {
            // Opponents that cannot currently be targeted never count as hits.
            if (pTarget.canBeTarget())
            {
                // target collision
                var tr = pTarget.getCollisionRect();
                // self collision
                var pos = transform.position;
                // Example: at position (3, 1) with collisionRect (-0.5, -0.5, 1, 1) the tested
                // rect is (2.5, 0.5, 1, 1).
                var selfCollisionRect = new Rect(pos.x + collisionRect.x, pos.y + collisionRect.y, collisionRect.width, collisionRect.height);
                return tr.Overlaps(selfCollisionRect);
            }
            return false;
        }

        private void freeBullet()
        {
            resetBullet();
            // Needs setPool to have run first; the transform is then available to a later obtain.
            mPool.free(transform);
        }

        private float calcX(Vector3 pStartPosition, float dt)
        {
            // Straight-line position from launch: for start x 2, velocity x 5 and t 0.4 the result
            // is 4.
            return pStartPosition.x + mVelocity.x * dt;
        }

        private float calcY(Vector3 pStartPosition, float dt)
        {
            return pStartPosition.y + mVelocity.y * dt;
        }

        /// <summary>
        /// Leaves the bullet where it is and hands control to the Spine animation, whose turnout
        /// event later frees it.
        /// </summary>
        private void kickBack()
        {
            mMoving = false;
            animationCtr.AnimationState.SetAnimation(0, "hit", false);
        }

        public void init()
        {
            // Init once
            if (!mInit)
            {
                mInit = true;
                animationCtr.AnimationState.Event += onEventHandle;
                animationRenderer = animationCtr.GetComponent<Renderer>();
            }
        }

        private void onEventHandle(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // Only the turnout event acts; other Spine events are ignored.
            if (e.Data.name == "turnout")
            {
                var gm = mOwer.getGameManager();
                var minion = gm.spawnEnemy(1);
                // get position from bone
                var skeleton = animationCtr.Skeleton;
                var bone = skeleton.FindBone("ref");
                // Bone coordinates are in skeleton space, so they are mapped through the animation
                // transform to place the minion in world space.
                Vector3 pos = animationCtr.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0f));
                minion.transform.position = pos;
                minion.setInsideGameView(true);
                // show spawn fx
                var fx = mOwer.getGameManager().getPoolsManager().obtainHitFx(spawnAlliesFx);
                if (fx != null)
                {
                    // The effect is drawn 10 above the minion's computed z order; a null from the
                    // pool skips it.
                    fx.show(pos, ZOrderController.calcZOrder(minion.transform) + 10);
                }
                // The minion is spawned before the bullet is reset and returned to its pool.
                freeBullet();
            }
        }
    }
}
