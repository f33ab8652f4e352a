/*
 * Hands the inspector-assigned bullet prefab to the E20MinionThrowSkillBehavior after equipping,
 * which makes that behavior create its bullet pool.
 */
namespace IdleDefense
{
    public class E20SkillController : BaseSkillController
    {
        public E20Bullet bulletPrefab;

        //------------------------------------------------
        // -- PROTECTED REGION --
        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<E20MinionThrowSkillBehavior>().setInfo(bulletPrefab);
        }
    }
}
