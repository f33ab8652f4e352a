/*
 * Cycles a SpriteRenderer through a sprite array at a fixed per-frame interval, wrapping to the
 * first sprite; restart resets the timer and shows sprite 0.
 */
using UnityEngine;

namespace ralderix {
	public class AnimatedSprite : MonoBehaviour
	{
	    public SpriteRenderer spriteRenderer;
	    public Sprite[] frames;
	    

		public float secondsPerFrame;

		/// <summary>
		/// Index of the sprite the next elapsed interval will display.
		/// </summary>
		private int mCurrentFrame;
		private float mSecondsElapsed;

		public void setCurrentFrame(int pFrame){
		    mCurrentFrame = pFrame;
	        spriteRenderer.sprite = frames[mCurrentFrame];
		}

	    void Update()
	    {
	        if (spriteRenderer != null && secondsPerFrame > 0)
	        {
                float deltaTime = Time.deltaTime;
	            mSecondsElapsed += deltaTime;
	            if (mSecondsElapsed >= secondsPerFrame)
	            {
	                // Subtracting keeps surplus time, but only one frame advances per Update; for
	                // example, 0.25s elapsed at 0.1s per frame leaves 0.15.
	                mSecondsElapsed -= secondsPerFrame;
	                setCurrentFrame(mCurrentFrame);
	                mCurrentFrame++;
	                if (mCurrentFrame >= frames.Length)
	                {
	                    mCurrentFrame = 0;
	                }
	            }
	        }
	    }

	    public void restart()
	    {
            mSecondsElapsed = 0;
            setCurrentFrame(0);
        }
	}
}
