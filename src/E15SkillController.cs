/*
 * Passes the inspector's left and right breath effects to the equipped E15PoisonSkillBehavior once
 * equipping is done.
 */
using UnityEngine;

namespace IdleDefense
{
    public class E15SkillController : BaseSkillController
    {
        public Transform skillFxLeft;
        public Transform skillFxRight;

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<E15PoisonSkillBehavior>().setInfo(skillFxLeft, skillFxRight);
        }
    }
}
