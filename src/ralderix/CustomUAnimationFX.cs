using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Drives an Animator whose states are chosen by one integer parameter: play(n) sets it to n.
    /// </summary>
    public class CustomUAnimationFX : MonoBehaviour
    {
        [SerializeField]
        private Animator mAnimator;
        [SerializeField]
        private string mStateParameter = "state";

        public void play(int pState)
        {
            mAnimator.SetInteger(mStateParameter, pState);
        }
    }
}
