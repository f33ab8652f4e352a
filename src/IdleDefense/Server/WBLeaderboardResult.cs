using System;

namespace IdleDefense.Server
{
    /// <summary>
    /// One player's world-boss standing as the server sends it. Field names follow the JSON keys.
    /// The score is a BigNumberAlpha split into score_readable and score_pow. A rank of 0 or less
    /// means the player has no place yet. Lists sort by rank.
    /// </summary>
    [Serializable]
    public class WBLeaderboardResult : IComparable<WBLeaderboardResult>
    {
        public int rank;
        public string displayName;
        public double score_readable;
        public int score_pow;
        public int id_reward_group;
        public int claim_status;

        public int CompareTo(WBLeaderboardResult pOther)
        {
            return rank.CompareTo(pOther.rank);
        }
    }
}
