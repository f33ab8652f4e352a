using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// One hit: who deals it, how much, and whether it is critical or an area hit (area hits cannot
    /// be evaded and are not returned).
    /// </summary>
    public class AttackInfo
    {
        public GameCharacterController attacker;
        public BigNumberAlpha damage;
        public bool crit;
        public bool isAoe;

        public AttackInfo(GameCharacterController pAttacker, BigNumberAlpha pDamage, bool pCrit = false, bool isAoe = false)
        {
            attacker = pAttacker;
            damage = pDamage;
            crit = pCrit;
            this.isAoe = isAoe;
        }
    }

    /// <summary>
    /// The plan of one attack: its target and the weapon used.
    /// </summary>
    public class AttackTactics
    {
        public GameCharacterController target;
        public AttackData attackData;
        public bool crit;

        public AttackTactics(GameCharacterController pTarget, AttackData pAttackData)
        {
            target = pTarget;
            attackData = pAttackData;
        }
    }
}
