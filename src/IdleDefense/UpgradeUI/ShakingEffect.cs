using UnityEngine;

namespace IdleDefense.UpgradeUI
{
    /// <summary>
    /// Shakes a transform (the battle camera) by a random offset that fades out over the shake.
    /// The offset is taken off again each frame, so whatever else moves the transform is kept.
    /// </summary>
    public class ShakingEffect
    {
        private const float OFFSET_PER_INTENSITY = 0.2f;

        private Transform mTarget;
        private Vector3 mOffset;
        private float mDuration;
        private float mSecondsRemain;
        private float mIntensity;

        public static ShakingEffect create(Transform pTarget)
        {
            ShakingEffect effect = new ShakingEffect();
            effect.mTarget = pTarget;
            return effect;
        }

        public void shake(float pDuration, float pIntensity)
        {
            mDuration = pDuration;
            mSecondsRemain = pDuration;
            mIntensity = pIntensity;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            mTarget.position -= mOffset;
            mOffset = Vector3.zero;
            if (mSecondsRemain > 0)
            {
                mSecondsRemain -= pSecondsElapsed;
                if (mSecondsRemain > 0)
                {
                    float power = mIntensity * OFFSET_PER_INTENSITY * mSecondsRemain / mDuration;
                    mOffset = new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0);
                    mTarget.position += mOffset;
                }
            }
        }
    }
}
