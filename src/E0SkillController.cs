using UnityEngine;
using Spine.Unity;

namespace IdleDefense
{
    public class E0SkillController : BaseSkillController
    {
        public SkeletonAnimation skillFx;

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            // getSkill must find the behaviour equipped for this enemy, so this runs after
            // equipping.
            getSkill<E0DmgStunSkillBehavior>().setInfo(skillFx);
        }
    }
}
