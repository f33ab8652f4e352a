/*
 * Builds the enemy unit group, filling it from Data/Enemies when constructed.
 */
namespace IdleDefense
{
    public class EnemiesGroup : UnitGroup
    {
        public EnemiesGroup(int pId) : base(pId)
        {
            CharacterDataParser.parser("Data/Enemies", this);
        }
    }
}
