using System;

namespace IdleDefense.Server
{
    /// <summary>
    /// One world-boss reward as the server sends it. Field names follow the JSON keys. Rewards with
    /// the same id_reward_group are paid to the same band of ranks.
    /// </summary>
    [Serializable]
    public class WBReward
    {
        public int id_reward_group;
        public int reward_type;
        public int reward_id;
        public float reward_amount;
    }
}
