/*
 * Gives the inspector-assigned Spine effect to the E5BurningSkillBehavior after equipping, which
 * hides it until the skill activates.
 */
using Spine.Unity;

namespace IdleDefense
{
    public class E5SkillController : BaseSkillController
    {
        public SkeletonAnimation skillAnimation;

        //------------------------------------------------
        // -- PROTECTED REGION --
        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<E5BurningSkillBehavior>().setInfo(skillAnimation);
        }
    }
}
