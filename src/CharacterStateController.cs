/*
 * Holds the integer state of a character and notifies one listener whenever the state actually
 * changes. CHARACTER_STATE lists the state values. A new controller starts at 0, which is IDLE.
 */
using UnityEngine;

namespace IdleDefense
{
    public class CHARACTER_STATE
    {
        public const int IDLE = 0;
        public const int MOVE = 1;
        public const int ATTACK = 2;
        public const int DIE = 3;
        public const int BLOCK = 4;
        public const int STORE = 5;
        public const int SKILL = 6;
    }

    public class CharacterStateController : MonoBehaviour
    {
        private event CharacterStateChangeDelegate mStateChange;
        public delegate void CharacterStateChangeDelegate(int pState);

        private int mCurrentState;

        public int getCurrentState()
        {
            return mCurrentState;
        }

        /// <summary>
        /// Setting the current state again does nothing, so the handler fires only on a real
        /// change.
        /// </summary>
        public void setCurrentState(int pState)
        {
            if (mCurrentState != pState)
            {
                mCurrentState = pState;
                if (mStateChange != null)
                {
                    mStateChange(mCurrentState);
                }
            }
        }

        public bool isDead()
        {
            return isState(CHARACTER_STATE.DIE);
        }

        public bool isState(int pState)
        {
            return getCurrentState() == pState;
        }

        public bool notState(int pState)
        {
            return !isState(pState);
        }

		/// <summary>
		/// Removes every existing handler before adding pHandler, so at most one listener is
		/// attached at a time.
		/// </summary>
		public void addStateChangeHandler(CharacterStateChangeDelegate pHandler)
		{
			if (mStateChange != null)
			{
				System.Delegate[] handlers = mStateChange.GetInvocationList();
				for (int i = 0, icount = handlers.Length; i < icount; i++)
				{
					mStateChange -= (CharacterStateChangeDelegate)handlers[i];
				}
			}

			mStateChange += pHandler;
		}
    }
}
