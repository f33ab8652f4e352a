/*
 * Shows a world boss event leaderboard: a scrolling list of player rows, the local player's own
 * row, and a list of reward tiers. Enabling the panel asks RServer for the rows, the player's rank
 * and the rewards, then reloads the rows every 30 seconds. Each server callback fills a list field
 * and re-initializes a scroll view. The scroll items then call back into getPlayerInfo or
 * getRewardOfRank with their own index to fetch what they draw.
 */
using Firebase.Database;
using IdleDefense.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Components;

namespace IdleDefense
{
    public class LeaderboardPanel : BasePanel
    {
        /// <summary>
        /// Chooses which query fills the player list: Top uses wbGetLeaderboardTop into
        /// mListTopPlayers, and Around uses wbGetLeaderboardAround into mListAroundPlayers;
        /// getPlayerInfo reads from the same list.
        /// </summary>
        public enum LeaderboardType
        {
            Top,
            Around
        }

        [SerializeField]
        private GameObject mImgLoading;
        [SerializeField]
        private OptimizedVerticalScrollView mPlayerScrollView;
        [SerializeField]
        private OptimizedVerticalScrollView mRewardSCrollView;
        [SerializeField]
        private LeaderboardPlayerInfo mCurPlayerInfo;
        /// <summary>
        /// Set in the inspector; no shown code changes it, so both loading and getPlayerInfo act on
        /// this value.
        /// </summary>
        [SerializeField]
        private LeaderboardType mLeaderboardType;

        /// <summary>
        /// Both player lists survive between reloads, so when a request fails or returns null the
        /// rows keep the last data that was received.
        /// </summary>
        private List<WBLeaderboardResult> mListTopPlayers = new List<WBLeaderboardResult>();
        private List<WBLeaderboardResult> mListAroundPlayers = new List<WBLeaderboardResult>();
        /// <summary>
        /// Reward groups are kept as key/list pairs in the order each id_reward_group first
        /// arrived, so the scroll index maps directly to a tier.
        /// </summary>
        private List<KeyValuePair<int, List<WBReward>>> mListRewards = new List<KeyValuePair<int, List<WBReward>>>();


        private GameData mGameData { get { return GameData.getInstance(); } }
        private OnlineEventGroup mOnlineEventGroup { get { return mGameData.onlineEventGroup; } }

        /// <summary>
        /// Loads run before the reload coroutine starts, so the first fetch happens at once rather
        /// than after the 30 second wait; Unity stops the coroutine when the object is disabled,
        /// and the next enable starts a new one.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            loadLeaderboard(mLeaderboardType);
            loadRewards();
            StartCoroutine(iEReload());
        }

        /// <summary>
        /// Loops for as long as the coroutine runs, re-fetching only the player list; rewards and
        /// the scroll views' other state are not reloaded here.
        /// </summary>
        private IEnumerator iEReload()
        {
            while (true)
            {
                yield return new WaitForSeconds(30f);
                loadLeaderboard(mLeaderboardType);
            }
        }

        private void loadLeaderboard(LeaderboardType pType)
        {
            // Hides the list until there is data, so an empty view is not shown while the first
            // request is pending.
            mPlayerScrollView.SetActive(mListAroundPlayers.Count > 0);
            if (mLeaderboardType == LeaderboardType.Around)
            {
                mImgLoading.SetActive(true);
                // The loading image stays visible until this callback runs, whether or not the
                // request succeeded.
                RServer.wbGetLeaderboardAround(mOnlineEventGroup.curWBEvent.id_event, (success, results) =>
                {
                    mImgLoading.SetActive(false);
                    if ((success) && (results != null))
                    {
                        // A fresh list replaces the old one before sorting, so rows from an
                        // earlier reload are not mixed with the new results.
                        mListAroundPlayers = new List<WBLeaderboardResult>();
                        mListAroundPlayers.AddRange(results);
                        mListAroundPlayers.Sort();
                    }
                    // Blank entries pad a short list. With 3 results, 3 blanks are added for 6
                    // rows in total. With 6 to 9 results the loop does not run, and with 10 or
                    // more the check skips it.
                    if (mListAroundPlayers.Count < 10)
                    {
                        for (int i = mListAroundPlayers.Count; i < 6; ++i)
                        {
                            mListAroundPlayers.Add(new WBLeaderboardResult());
                        }
                    }
                    // Initialize is given the new count before the items are refreshed, so each
                    // visible item asks getPlayerInfo for an index that is within the list.
                    mPlayerScrollView.Initialize(mListAroundPlayers.Count);
                    mPlayerScrollView.SetActive(true);
                    foreach (OptimizedScrollItem item in mPlayerScrollView.GetListItem())
                    {
                        item.Refresh();
                    }
                });
            }
            else if (mLeaderboardType == LeaderboardType.Top)
            {
                mImgLoading.SetActive(true);
                RServer.wbGetLeaderboardTop(mOnlineEventGroup.curWBEvent.id_event, (success, results) =>
                {
                    mImgLoading.SetActive(false);
                    if ((success) && (results != null))
                    {
                        mListTopPlayers = new List<WBLeaderboardResult>();
                        mListTopPlayers.AddRange(results);
                        mListTopPlayers.Sort();
                    }
                    if (mListTopPlayers.Count < 10)
                    {
                        for (int i = mListTopPlayers.Count; i < 6; ++i)
                        {
                            mListTopPlayers.Add(new WBLeaderboardResult());
                        }
                    }
                    mPlayerScrollView.Initialize(mListTopPlayers.Count);
                    mPlayerScrollView.SetActive(true);
                    foreach (OptimizedScrollItem item in mPlayerScrollView.GetListItem())
                    {
                        item.Refresh();
                    }
                });

            }
            // The player's own rank is requested in either mode. Only the first result is used,
            // and it is stored on the event group before the player row reads it back.
            RServer.wbGetLeaderboardPlayer(mOnlineEventGroup.curWBEvent.id_event, (success, results) =>
            {
                if ((success) && (results != null) && (results.Length > 0))
                {
                    mOnlineEventGroup.setCurPlayerRank(results[0]);
                    mCurPlayerInfo.setInfo(mOnlineEventGroup.curWbPlayerRank);
                }
            });
            // Runs before the callback above returns, so the player row first shows the cached
            // rank and is overwritten when the server replies.
            mCurPlayerInfo.setInfo(mOnlineEventGroup.curWbPlayerRank);
        }

        /// <summary>
        /// Rewards are fetched only while the cached list is empty. After one successful load,
        /// later enables reuse it, and a failed request leaves it empty so the next enable tries
        /// again.
        /// </summary>
        private void loadRewards()
        {
            mRewardSCrollView.SetActive(mListRewards.Count > 0);
            if (mListRewards.Count == 0)
            {
                RServer.wbGetAllRewards(mOnlineEventGroup.curWBEvent.id_event, (success, results) =>
                {
                    if (success)
                    {
                        // The list is replaced only on success, and a success with null results
                        // still initializes the scroll view with zero items.
                        mListRewards = new List<KeyValuePair<int, List<WBReward>>>();
                        if (results != null)
                        {
                            foreach (WBReward itemReward in results)
                            {
                                // Groups rewards by id_reward_group in arrival order. For example,
                                // group ids 1, 1, 2 give two pairs: key 1 holding two rewards and
                                // key 2 holding one.
                                bool isExist = false;
                                foreach (KeyValuePair<int, List<WBReward>> groupReward in mListRewards)
                                {
                                    if (groupReward.Key == itemReward.id_reward_group)
                                    {
                                        isExist = true;
                                        break;
                                    }
                                }
                                if (!isExist)
                                {
                                    mListRewards.Add(new KeyValuePair<int, List<WBReward>>(itemReward.id_reward_group, new List<WBReward>()));
                                }
                                foreach (KeyValuePair<int, List<WBReward>> groupReward in mListRewards)
                                {
                                    if (groupReward.Key == itemReward.id_reward_group)
                                    {
                                        groupReward.Value.Add(itemReward);
                                    }
                                }
                            }
                        }
                        mRewardSCrollView.Initialize(mListRewards.Count);
                        mRewardSCrollView.SetActive(true);
                        foreach (OptimizedScrollItem item in mRewardSCrollView.GetListItem())
                        {
                            item.Refresh();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Returns null for an index outside the active list, which LeaderboardPlayerInfo.Refresh
        /// treats as nothing to draw.
        /// </summary>
        public WBLeaderboardResult getPlayerInfo(int pIndex)
        {
            if (mLeaderboardType == LeaderboardType.Around)
            {
                if ((pIndex >= 0) && (pIndex < mListAroundPlayers.Count))
                {
                    return mListAroundPlayers[pIndex];
                }
            }
            else if (mLeaderboardType == LeaderboardType.Top)
            {
                if ((pIndex >= 0) && (pIndex < mListTopPlayers.Count))
                {
                    return mListTopPlayers[pIndex];
                }
            }
            return null;
        }

        /// <summary>
        /// An out-of-range index yields key 0 with a null list; LeaderboardRewardLine checks the
        /// null value to hide its contents.
        /// </summary>
        public KeyValuePair<int, List<WBReward>> getRewardOfRank(int pIndex)
        {
            if ((pIndex >= 0) && (pIndex < mListRewards.Count))
            {
                return mListRewards[pIndex];
            }
            return new KeyValuePair<int, List<WBReward>>(0, null);
        }
    }
}
