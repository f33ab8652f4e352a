using System;
using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// Brings the casino prize list in line with the roulette table (a JSON array): a prize already
    /// in the list is updated by id, a new one is added, and the list keeps the table's order.
    /// </summary>
    public class RouletteDataParser
    {
        [Serializable]
        private class RouletteRow
        {
            public int id;
            public string name;
            public int rewardType;
            public int rewardId;
            public int rewardAmount;
            public float rate;
        }

        public static void syncDatabase(string pPath, ref List<CasinoRewardDefinition> pList)
        {
            RouletteRow[] lRows = JsonHelper.getJsonArray<RouletteRow>(ParserUtils.getTextContent(pPath));
            List<CasinoRewardDefinition> lResult = new List<CasinoRewardDefinition>();
            for (int i = 0; i < lRows.Length; i++)
            {
                RouletteRow lRow = lRows[i];
                CasinoRewardDefinition lReward = pList.Find(pItem => pItem.id == lRow.id);
                if (lReward == null)
                {
                    lReward = new CasinoRewardDefinition();
                }
                lReward.init(lRow.id, lRow.name, lRow.rewardType, lRow.rewardId, lRow.rewardAmount, lRow.rate);
                lResult.Add(lReward);
            }
            pList = lResult;
        }
    }
}
