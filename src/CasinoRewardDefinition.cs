/*
 * A plain holder for one casino prize: its id, name, reward type, reward id, amount and rate, all
 * set together through init. getIcon asks LogicGeneral for the sprite the first time it is needed
 * and reuses it on later calls.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class CasinoRewardDefinition
	{
        public int id;
        public string name;
        public int rewardType;
        public int rewardId;
        public int rewardAmount;
        public float rate;

        private Sprite mSprite;

        public CasinoRewardDefinition()
		{
		}

        public void init(int pId, string pName, int pRewardType, int pRwardId, int pAmount, float pRate)
        {
            id = pId;
            name = pName;
            rewardType = pRewardType;
            rewardId = pRwardId;
            rewardAmount = pAmount;
            rate = pRate;
        }

        public Sprite getIcon()
        {
            if(mSprite != null)
            {
                return mSprite;
            }
            // A null result is not kept, so the lookup runs again on the next call.
            mSprite = LogicGeneral.getRewardIcon(rewardType, rewardId);
            return mSprite;
        }
    }
}
