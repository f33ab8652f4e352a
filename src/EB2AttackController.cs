using UnityEngine;

namespace IdleDefense
{
    // EB2 attack controller
    //  - target is hidden for a moment, then shown again and hit
    public class EB2AttackController : EB1AttackController
    {
        //------------------------------------------------
        // -- PROTECTED REGION --
        protected override Vector3 getTargetHitDeviation()
        {
            // Aims the hand at the target's base with no height offset.
            return Vector3.zero;
        }

        //------------------------------------------------
        // -- PUBLIC METHODS --
        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            // hide target
            GameCharacterController target = pAttackTactics.target;
            // The target is taken out of action and hidden for 0.5 s; damage and the end of hand
            // tracking wait until then.
            target.setCharacterReady(false);
            ralderix.UIHelper.setVisible(target, false);
            // Cancels leftover tweens so the hidden target does not keep sliding.
            LeanTween.cancel(target.gameObject);
            LeanTween.delayedCall(0.5f, () =>
            {
                mAttackReachedEvent = true;
                target.setCharacterReady(true);
                // show target and hit
                ralderix.UIHelper.setVisible(target, true);
                // Runs the base damage directly, skipping EB1's knockback tweens.
                baseReleaseDamage(pInfo, pAttackTactics);
            });
        }
    }
}
