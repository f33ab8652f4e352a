/*
 * Moves a coin through a small state machine, advanced each frame by Update with the game's time
 * delta. release sets the start velocity and state; falling applies gravity g until the coin drops
 * to mHeight, it rests SECONDS_ON_GROUND, then moves at ABSORB_SPEED to (absorbX, absorbY). On
 * arrival collect pays mGold only for ID.ID_GOLD and deactivates the object. setGold must come
 * before release, or nothing is paid.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// A coin thrown out of a defeated enemy: it flies up with (startVx, startVy), falls under g to
    /// the ground height mHeight, rests a moment and is absorbed to (absorbX, absorbY), the gold
    /// counter, where it pays its gold.
    /// </summary>
    public class A11Gold : MonoBehaviour
    {
        private const int STATE_IDLE = 0;
        private const int STATE_FALLING = 1;
        private const int STATE_ON_GROUND = 2;
        private const int STATE_ABSORBING = 3;
        private const float SECONDS_ON_GROUND = 0.4f;
        private const float ABSORB_SPEED = 25f;

        public float startVx;
        public float startVy;
        public float g = 30f;
        public float absorbX;
        public float absorbY;
        public float mHeight;

        private BigNumberAlpha mGold;
        private int mCurrencyType;
        private int mState;
        private Vector2 mVelocity;
        private float mSecondsOnGround;

        public A11Gold setGold(BigNumberAlpha pGold)
        {
            mGold = pGold;
            return this;
        }

        /// <summary>
        /// Throws the coin; pCurrencyType tells what it pays (ID.ID_GOLD), pAbsorbNow skips the fall.
        /// </summary>
        public void release(int pCurrencyType, bool pAbsorbNow)
        {
            mCurrencyType = pCurrencyType;
            mVelocity = new Vector2(startVx, startVy);
            mSecondsOnGround = 0;
            mState = pAbsorbNow ? STATE_ABSORBING : STATE_FALLING;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            float dt = GameProperties.getInstance().getGameTimeDelta();
            Vector3 position = transform.position;
            switch (mState)
            {
                case STATE_FALLING:
                    mVelocity.y -= g * dt;
                    position += new Vector3(mVelocity.x, mVelocity.y, 0) * dt;
                    // Landing needs downward velocity, so a coin starting at or below mHeight
                    // still rises first instead of stopping at once.
                    if (position.y <= mHeight && mVelocity.y < 0)
                    {
                        position.y = mHeight;
                        mState = STATE_ON_GROUND;
                    }
                    // Depth follows the ground height, e.g. mHeight 2 gives z 0.02.
                    position.z = mHeight / 100;
                    transform.position = position;
                    break;
                case STATE_ON_GROUND:
                    mSecondsOnGround += dt;
                    if (mSecondsOnGround >= SECONDS_ON_GROUND)
                    {
                        mState = STATE_ABSORBING;
                    }
                    break;
                case STATE_ABSORBING:
                    // The current z is kept, so only x and y move toward the counter.
                    Vector3 target = new Vector3(absorbX, absorbY, position.z);
                    // MoveTowards never overshoots, so the exact equality below is reached; at 25
                    // units/s and dt 0.02 each step covers 0.5.
                    transform.position = Vector3.MoveTowards(position, target, ABSORB_SPEED * dt);
                    if (transform.position == target)
                    {
                        collect();
                    }
                    break;
            }
        }

        private void collect()
        {
            mState = STATE_IDLE;
            if (mCurrencyType == ID.ID_GOLD && mGold != null)
            {
                GameData.getInstance().getCurrencyGroup().addGold(mGold);
            }
            // Clearing the amount means a later release without a new setGold pays nothing.
            mGold = null;
            gameObject.SetActive(false);
        }
    }
}
