using IdleDefense.UpgradeUI;

namespace IdleDefense
{
    /// <summary>
    /// Hero 1's skill controller: hands the rabbit prefab to the summoning skill once it is equipped.
    /// </summary>
    public class A1SkillController : BaseSkillController
    {
        public A1Rabbit rabbitPrefab;

        protected override void onSkillPostEquip()
        {
            base.onSkillPostEquip();
            getSkill<A1SummonRabbitSkillBehavior>().setInfo(rabbitPrefab);
        }
    }
}
