/*
 * Simulates a thrown object above a flat ground line. Each step, position comes from the
 * closed-form projectile formula: start point, initial speed, constant acceleration plus gravity,
 * and elapsed time, rather than from integrating velocity. Start sets the ground `height` units
 * below the start position and registers with PhysicHandler, which calls UpdatePhysic every fixed
 * tick until `stopped`. Each ground contact restarts the arc from the position at the start of
 * that step with reversed, scaled vertical speed and applies horizontal friction. The object stops
 * once both velocity components are small after at least one bounce.
 */
using System;
using UnityEngine;
using Utilities.Common;

namespace Utilities.Components
{
    [Serializable]
    public class ThrowingPhysicObject
    {
        public Transform objTransform;
        /// <summary>
        /// A contact reflects speed while mBouncingCount &lt;= maxBounce, so maxBounce 4 allows 5
        /// reflections before vertical speed is zeroed.
        /// </summary>
        [Range(0, 1)] public int maxBounce = 4;
        [Range(0, 1)] public float bounciness = .5f;
        [Range(0, 1)] public float friction = .01f;
        public Action onStopped;
        public Action<float> onHitGround;
        public float height;
        public Vector2 speed;
        public Vector2 accelerator;
        /// <summary>
        /// When true, horizontal speed is zeroed on ground contact instead of decaying by friction.
        /// </summary>
        public bool absoluteFiction;
        public bool fixedZCoordinate;
        public float zCoordinate;
        public float startDelay;
        public bool enableRotation = true;

        private bool mIsFalling;
        private Vector2 mCurrentVelocity;
        private Vector3 mStartPosition;
        private bool mStoped;
        private int mBouncingCount;
        /// <summary>
        /// Scaled time since Start or the last bounce, startDelay included.
        /// </summary>
        private float eslapedTime;

        const float ACCELERATOR_GRAVITY = -9.8f;
        const float VELOCITY_THRESSHOLD_Y = 0.1f;
        const float VELOCITY_THRESSHOLD_X = 0.1f;

        /// <summary>
        /// World y of the ground, start y minus height; set in the constructor from the current
        /// position and again in Start.
        /// </summary>
        private float mGroundPosY;
        
        public ThrowingPhysicObject(Transform pObj, float pInitialHeight, Vector2 pInitialSpeed, Vector2 pAccelerator, int pMaxBounce, float pBounciness,
            float pFriction,
            bool pAbsoluteFriction = false, bool pFixedZCoordinate = false, float pZCoordinate = 0f, bool pEnableRotation = true)
        {
            objTransform = pObj;
            speed = pInitialSpeed;
            accelerator = pAccelerator;
            height = pInitialHeight;
            maxBounce = pMaxBounce;
            bounciness = pBounciness;
            friction = pFriction;
            absoluteFiction = pAbsoluteFriction;
            fixedZCoordinate = pFixedZCoordinate;
            zCoordinate = pZCoordinate;
            enableRotation = pEnableRotation;
            mGroundPosY = objTransform.position.y - height;
        }

        public float currentHeight => objTransform.position.y - mGroundPosY;

        public float groundPosY => mGroundPosY;

        public bool stopped => mStoped;

        /// <summary>
        /// Resets run state and moves the transform to pStartPosition before registering; height
        /// must already hold the start's height above ground, since the ground line is derived from
        /// it.
        /// </summary>
        public void Start(Vector3 pStartPosition, float pStartDelay = 0f)
        {
            mStartPosition = pStartPosition;
            startDelay = pStartDelay;
            objTransform.position = pStartPosition;
            eslapedTime = 0;
            mStoped = false;
            mBouncingCount = 0;
            mGroundPosY = objTransform.position.y - height;
            PhysicHandler.instance.Run(this);
        }

        public void UpdatePhysic(float pGameSpeed = 1)
        {
            if (mStoped)
                return;

            // While elapsed time is below startDelay the object stays where Start put it.
            eslapedTime += Time.deltaTime * pGameSpeed;
            if (eslapedTime < startDelay)
                return;

            var flyTime = eslapedTime - startDelay;

            //y = y0 + v*t + 1/2gt^2
            var newPosX = objTransform.position.x;
            var newPosY = objTransform.position.y;

            // Example: speed.y 5, no extra acceleration, flyTime 0.5 gives y = y0 + 2.5 - 1.225 =
            // y0 + 1.275.
            newPosX = mStartPosition.x + speed.x * flyTime + 0.5f * accelerator.x * Mathf.Pow(flyTime, 2);
            newPosY = mStartPosition.y + speed.y * flyTime + 0.5f * (accelerator.y + ACCELERATOR_GRAVITY) * Mathf.Pow(flyTime, 2);

            // Velocity is the displacement this step divided by scaled delta time, not the
            // analytic derivative.
            mCurrentVelocity.x = (newPosX - objTransform.position.x) / Time.deltaTime / pGameSpeed;
            mCurrentVelocity.y = (newPosY - objTransform.position.y) / Time.deltaTime / pGameSpeed;

            // Ground clamping and bouncing apply only once a non-positive vertical velocity has
            // been seen.
            if (mCurrentVelocity.y <= 0)
                mIsFalling = true;

            //somehow the new position yPos can be lower than the ground position
            if (newPosY < mGroundPosY && mIsFalling)
            {
                newPosY = mGroundPosY;
                // Recomputed so the reported hit speed and the stop check use the clamped
                // displacement.
                mCurrentVelocity.y = (newPosY - objTransform.position.y) / Time.deltaTime / pGameSpeed;
            }

            if (mIsFalling && newPosY <= mGroundPosY)
            {
                newPosY = mGroundPosY;
                //bounce around
                if (mBouncingCount <= maxBounce)
                {
                    // Vertical velocity at contact is speed.y + (a.y + g) * flyTime, negated then
                    // scaled: speed.y 5, flyTime 1.02 gives about -5, reflected to 5, times
                    // bounciness 0.5 is 2.5.
                    speed.y = -(speed.y + (accelerator.y + ACCELERATOR_GRAVITY) * flyTime); //rebounce
                    speed.y *= bounciness; //remove the speed based on the bounciness
                    // Resetting elapsed time to startDelay makes flyTime start again from zero for
                    // the new arc.
                    eslapedTime = startDelay; //reset the time
                    mStartPosition = objTransform.position; //use the current position as the new starting position

                    if (onHitGround != null)
                        onHitGround(mCurrentVelocity.y);
                    
                    mBouncingCount++;
                }
                else
                {
                    // Past the limit the arc is not restarted, so the formula keeps pulling y
                    // below ground and the clamp holds it there.
                    speed.y = 0f;
                }
            }

            //apply the drag/friction, this only happen if it is on the ground
            if (mBouncingCount > 0 && newPosY <= mGroundPosY)
            {
                if (absoluteFiction)
                {
                    speed.x = 0f;
                }
                else
                {
                    speed.x -= speed.x * friction;
                }
            }

            //check if everything has stopped
            var absVelocityX = Math.Abs(mCurrentVelocity.x);
            var absVelocityY = Math.Abs(mCurrentVelocity.y);
            // Stopping needs both components at or below 0.1 and the object at ground after at
            // least one bounce; otherwise stepping continues.
            if (absVelocityX <= 0.1f && absVelocityY <= 0.1f)
            {
                if (objTransform.position.y <= mGroundPosY && mIsFalling && mBouncingCount > 0)
                {
                    objTransform.SetY(mGroundPosY);
                    mStoped = true;
                    speed = Vector2.zero;
                    mCurrentVelocity = Vector2.zero;

                    if (onStopped != null)
                        onStopped();
                }
            }
            
            // Without a fixed z, z mirrors y.
            if (fixedZCoordinate) objTransform.position = new Vector3(newPosX, newPosY, zCoordinate);
            else objTransform.position = new Vector3(newPosX, newPosY, newPosY);

            if (enableRotation)
            {
                // Rotates each step by the horizontal velocity in degrees, sign flipped unless
                // rising.
                var factorY = mCurrentVelocity.y > 0 ? 1 : -1;

                objTransform.Rotate(Vector3.forward * factorY * mCurrentVelocity.x);
            }
            else
            {
                objTransform.rotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Ends the simulation where it stands; PhysicHandler drops it on its next tick through
        /// `stopped`. Repeat calls do nothing, so onStopped fires once.
        /// </summary>
        internal void Stop()
        {
            if (mStoped)
                return;

            mStoped = true;
            speed = Vector2.zero;
            mCurrentVelocity = Vector2.zero;

            if (onStopped != null)
                onStopped();
        }
    }
}
