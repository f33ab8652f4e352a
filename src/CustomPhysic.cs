/*
 * Moves an object along a closed-form projectile arc toward a ground line set a fixed height below
 * its start, then bounces and slides it until it settles. Release stores the launch speed, height,
 * bounce limit, delay, friction and extra acceleration. OnEnable resets the counters and the
 * ground line. Each FixedUpdate then recomputes the position from the arc's start point and the
 * elapsed game-scaled time, and it restarts the arc at every bounce.
 */
using System;
using UnityEngine;

namespace IdleDefense
{
    public class CustomPhysic : MonoBehaviour
    {

        /// <summary>
        /// Returns the angle of the direction from vec1 to vec2, measured from +x and negated when
        /// vec2 lies lower, so it spans -180 to 180; from (0,0) to (0,-1) it gives 90 * -1 = -90.
        /// </summary>
        protected float AngleBetween2Vector(Vector2 vec1, Vector2 vec2)
        {
            Vector2 diference = vec2 - vec1;
            float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
            return Vector2.Angle(Vector2.right, diference) * sign;
        }

        [HeaderAttribute("* Default config")]
        public bool enableRotation = true;

        [Range(0, 1)]
        public int maxBounce = 4;

        [Range(0, 1)]
        public float bounciness = 0.5f;

        [Range(0, 1)]
        public float friction = 0.01f;

        public Action onStopped;
        public Action<float> onHitGround;
        public float height;
        public Vector2 speed;


        public bool fixedZIndex;
        public float zIndex;


        public Vector2 accelerator;

        public bool absoluteFiction;


        /// <summary>
        /// Set once vertical velocity drops to zero or below; nothing in this class clears it, so
        /// ground checks only begin after the first apex.
        /// </summary>
        private bool mIsFalling;

        private const float ACCELERATOR_GRAVITY = -9.8f;
        private const float VELOCITY_THRESSHOLD_Y = 0.1f;
        private const float VELOCITY_THRESSHOLD_X = 0.1f;

        private Vector2 mCurrentVelocity;

        private Vector3 mStartPosition;

        private bool mStoped;

        private int mBouncingCount;
        private float mDelay;
        private float eslapedTime;

        private float mGroundPosY;

        private void OnEnable()
        {
            mGroundPosY = transform.position.y - height;

            mStoped = false;
            mBouncingCount = 0;
            eslapedTime = 0;
        }

        private void FixedUpdate()
        {
            if (mStoped)
                return;

            float gameSpeed = GameProperties.getInstance().getGameSpeed();

            // Time is scaled by game speed, so at speed 2 the arc plays twice as fast; nothing
            // moves until the scaled time passes mDelay.
            eslapedTime += Time.deltaTime * gameSpeed;
            if (eslapedTime < mDelay)
                return;

            float time = eslapedTime - mDelay;

            float posX, posY;

            posX = transform.position.x;
            posY = transform.position.y;

            // Position is p0 + v*t + a*t²/2 measured from mStartPosition rather than summed step
            // by step, so the arc does not drift; gravity is added only on y.
            posX = mStartPosition.x + (speed.x * time) + 0.5f * accelerator.x * Mathf.Pow(time, 2);
            posY = mStartPosition.y + (speed.y * time) + 0.5f * (accelerator.y + ACCELERATOR_GRAVITY) * Mathf.Pow(time, 2);

            // Velocity is this step's displacement over the fixed step, divided by game speed so
            // that it reads in unscaled units.
            mCurrentVelocity.x = ((posX - transform.position.x) / Time.deltaTime) / gameSpeed;
            mCurrentVelocity.y = ((posY - transform.position.y) / Time.deltaTime) / gameSpeed;

            if (mCurrentVelocity.y <= 0)
                mIsFalling = true;

            if (posY < mGroundPosY && mIsFalling)
            {
                posY = mGroundPosY;
                mCurrentVelocity.y = ((posY - transform.position.y) / Time.deltaTime) / gameSpeed;
            }
            if (mIsFalling && posY <= mGroundPosY)
            {
                posY = mGroundPosY;

                // Bounces continue while the count is at most maxBounce, so maxBounce 0 still
                // allows one bounce; after that the vertical launch speed is zeroed and the ground
                // clamp holds the object down.
                if (mBouncingCount <= maxBounce)
                {
                    //Bounce from ground.
                    speed.y = -(speed.y + (accelerator.y + ACCELERATOR_GRAVITY) * time);
                    speed.y *= bounciness;

                    //Reset to origin state.
                    eslapedTime = mDelay;
                    mStartPosition = transform.position;

                    if (onHitGround != null)
                    {
                        onHitGround(mCurrentVelocity.y);
                    }

                    mBouncingCount++;
                }
                else
                {
                    speed.y = 0;
                }
            }

            // After the first bounce, each grounded step removes a fraction of horizontal speed;
            // friction 0.01 keeps 99% per step, while absoluteFiction zeroes it at once.
            if (mBouncingCount > 0 && posY <= mGroundPosY)
            {
                if (absoluteFiction)
                {
                    speed.x = 0;
                }
                else
                {
                    speed.x -= speed.x * friction;
                }
            }

            float velocityAbsX = Math.Abs(mCurrentVelocity.x);
            float velocityAbsY = Math.Abs(mCurrentVelocity.y);

            // Stopping needs both velocity components within 0.1, at least one bounce, and the
            // object falling at or below the ground line.
            if (velocityAbsX <= VELOCITY_THRESSHOLD_X && velocityAbsY <= VELOCITY_THRESSHOLD_Y)
            {
                if (transform.position.y <= mGroundPosY && mIsFalling && mBouncingCount > 0)
                {
                    transform.SetY(mGroundPosY);
                    mStoped = true;

                    speed = Vector2.zero;
                    mCurrentVelocity = Vector2.zero;

                    if (onStopped != null)
                        onStopped();
                }
            }

            if (fixedZIndex)
            {
                transform.position = new Vector3(posX, posY, zIndex);
            }
            else
            {
                transform.position = new Vector3(posX, posY, posY);
            }

            if (enableRotation)
            {
                int direction = mCurrentVelocity.y > 0 ? 1 : -1;
                transform.Rotate(Vector3.forward * direction * mCurrentVelocity.x);
            }
            else
            {
                transform.rotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// Makes the current position the arc start but leaves the stopped flag, bounce count and
        /// elapsed time as they are; only OnEnable resets those, so an object that has already
        /// stopped stays still until it is re-enabled.
        /// </summary>
        public void Release(Vector2 pSpeed, float pHeight, int pMaxBounce = 0, float pBounciness = 0f, float pDelay = 0f, float pFriction = 0f, Vector2 pAccelerator = default(Vector2))
        {
            speed = pSpeed;
            mCurrentVelocity = pSpeed;
            mStartPosition = transform.position;
            height = pHeight;
            mGroundPosY = transform.position.y - pHeight;
            bounciness = pBounciness;
            maxBounce = pMaxBounce;
            mDelay = pDelay;
            friction = pFriction;
            accelerator = pAccelerator;
        }

        public float GetCurrentHeight()
        {
            return transform.position.y - mGroundPosY;
        }

        public Vector2 GetVelocity()
        {
            return mCurrentVelocity;
        }

        /// <summary>
        /// Uses the current arc start, which moves at each bounce, so after a bounce this can
        /// differ from the ground line that GetCurrentHeight uses.
        /// </summary>
        public float GetDestinationY()
        {
            return mStartPosition.y - height;
        }
    }
}
