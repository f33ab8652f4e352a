/*
 * Keeps the world boss event state between sessions. The event definition and the player's
 * leaderboard entry are stored as JSON strings, alongside a submitted-score flag, the latest score
 * text and a ticket group. postLoad rebuilds the live objects from those strings, so it must run
 * before any setter that calls curWBEvent.set. Server data arrives through initWBEvent or
 * setWBEvent and setCurPlayerRank. A fight consumes a ticket in wbEventStartFight and stores its
 * outcome in wbEventSaveFightResult.
 */
using System;
using IdleDefense.Server;
using ralderix;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
    public class OnlineEventGroup : DataGroup

    {
        /// <summary>
        /// Values of the leaderboard claim_status; only WB_CLAIMED_REWARD is compared here.
        /// </summary>
        private const int WB_DOES_NOT_HAVE_REWARD = 0;
        private const int WB_HAVE_REWARD = 1;
        private const int WB_CLAIMED_REWARD = 2;

        private StringData mWBEventJson;
        private StringData mWBPlayerRankJson;
        private BoolData mSubmitedScore;
        private DataGroup mTicketGroup;
        private StringData mWbLastestScore;
        
        public System.Action onCurRankChanged;
        
        public OnlineEventGroup(int pId) : base(pId)
        {
            mWBEventJson = this.addData(StringData.create(0));
            mSubmitedScore = this.addData(BoolData.create(2, true));
            mWBPlayerRankJson = this.addData(StringData.create(3));
            mWbLastestScore = this.addData(StringData.create(4, "0"));
            
            // Tickets live in a nested group with id 5 so they are saved with this group;
            // wbEventTicket is its child id 0.
            mTicketGroup = this.addData(DataGroup.create(5));
            wbEventTicket = mTicketGroup.addData(new OnlineEventTicketGroup(0));
        }


        public bool submitedScore
        {
            get => mSubmitedScore.getValue();
            set => mSubmitedScore.setValue(value);
        }

        public OnlineEventTicketGroup wbEventTicket { get; private set; }
        public string wbLastestScore => mWbLastestScore.getValue();

        public WBEventDefinition curWBEvent { get; private set; }

        public WBLeaderboardResult curWbPlayerRank { get; private set; }

        private DateTime? mNow => RServer.getCurrentTime();

        public override void postLoad()
        {
            base.postLoad();
            curWBEvent = new WBEventDefinition();
            // An empty string restores an event through set(null), which gives id 0, instead of
            // parsing.
            if (string.IsNullOrEmpty(mWBEventJson.getValue()))
            {
                curWBEvent.set(null);
            }
            else
            {
                curWBEvent.set(JsonUtility.FromJson<WBEventDefinition>(mWBEventJson.getValue()));
            }

            if (string.IsNullOrEmpty(mWBPlayerRankJson.getValue()))
            {
                // A missing entry becomes an empty result object, so curWbPlayerRank is not null
                // after load.
                curWbPlayerRank = new WBLeaderboardResult();
            }
            else
            {
                curWbPlayerRank = JsonUtility.FromJson<WBLeaderboardResult>(mWBPlayerRankJson.getValue());
            }
        }

        public void initWBEvent(WBEventDefinition pWBEvent, DateTime pNow)
        {
            // Fills the tickets to the maximum before regen, so a new event starts with a full
            // stock and regen only stamps the time.
            curWBEvent.set(pWBEvent);
            mWBEventJson.setValue(JsonUtility.ToJson(curWBEvent));
            wbEventTicket.refresh();
            wbEventTicket.regen();
          
            var bossInfo = GameData.getInstance().getBossFightManager().getWorldBossInfo();
            bossInfo.resetBoss();
        }


        public void setWBEvent(WBEventDefinition pWBEvent)
        {
            // Unlike initWBEvent, this keeps the current ticket count and the boss state.
            curWBEvent.set(pWBEvent);
            mWBEventJson.setValue(JsonUtility.ToJson(curWBEvent));
            wbEventTicket.regen();
        }

        public void setCurPlayerRank(WBLeaderboardResult pCurRank)
        {
            mWBPlayerRankJson.setValue(JsonUtility.ToJson(pCurRank));
            curWbPlayerRank = pCurRank;
            // The rank is stored before the callback runs, so listeners read the new value.
            onCurRankChanged.Raise();
        }

        public bool canFightWB()
        {
            // Without a server time, the fight is refused.
            if (mNow == null) return false;
            var now = mNow.Value;
            
            // Needs the event window to be open and at least one ticket.
            return curWBEvent.isAvaiable(now) && wbEventTicket.quantity > 0;
        }

        public bool canClaimRewards()
        {
            // Needs a positive score and a status other than claimed; for example, claim_status 1
            // with score 100 is claimable.
            return curWbPlayerRank != null && curWbPlayerRank.score_readable > 0 && curWbPlayerRank.claim_status != WB_CLAIMED_REWARD;
        }

        public void wbEventStartFight()
        {
            wbEventTicket.use(1);
            // Stays false until a ranked result arrives in wbEventSaveFightResult.
            mSubmitedScore.setValue(false);
        }


        public void wbEventSaveFightResult(WBLeaderboardResult pResult, BigNumberAlpha pLastestScore)
        {
            // A result without a positive rank leaves the stored rank and the submitted flag
            // unchanged, but the latest score is still recorded.
            if (pResult != null && pResult.rank > 0)
            {
                setCurPlayerRank(pResult);
                submitedScore = true;
            }

            mWbLastestScore.setValue(pLastestScore.ToString());
        }

        public void SetClaimedStatus()
        {
            // Changes the loaded entry and writes it back to the stored JSON, so canClaimRewards
            // returns false after a reload.
            curWbPlayerRank.claim_status = WB_CLAIMED_REWARD;
            mWBPlayerRankJson.setValue(JsonUtility.ToJson(curWbPlayerRank));
        }
    }
}
