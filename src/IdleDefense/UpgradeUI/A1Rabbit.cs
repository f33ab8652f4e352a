namespace IdleDefense.UpgradeUI
{
    /// <summary>
    /// A rabbit summoned by hero 1's skill. It fights like a troop but belongs to no slot: the
    /// battle frees rabbits at once when a tower falls and does not count them as real troops.
    /// </summary>
    [UnityEngine.RequireComponent(typeof(GameCharacterInfo))]
    public class A1Rabbit : GameCharacterController
    {
    }
}
