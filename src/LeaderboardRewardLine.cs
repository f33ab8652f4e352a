/*
 * One reward tier line in the leaderboard's reward list. On each refresh it asks LeaderboardPanel
 * for the reward group at its scroll index. It then maps the group key to a medal icon and rank
 * label, fills a row of reward icons, and highlights the line when it matches the local player's
 * current reward group.
 */
using IdleDefense.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Components;

namespace IdleDefense
{
    public class LeaderboardRewardLine : OptimizedScrollItem
    {
        [SerializeField]
        private LeaderboardPanel mLeaderboardPanel;
        [SerializeField]
        private Image           mImgRankIcon;
        [SerializeField]
        private Text            mTxtRank;
        [SerializeField]
        private RectTransform   mRewardsContain;
        [SerializeField]
        private Image mHightLight;
        [SerializeField]
        private List<FullIcon>  mImgRewardIcons = new List<FullIcon>();

        /// <summary>
        /// Called when the scroll view binds this line to an index; it refreshes at once so the
        /// line never shows the tier of its previous index.
        /// </summary>
        public override void UpdateContent(int pIndex)
        {
            base.UpdateContent(pIndex);
            Refresh();
        }

        public override void Refresh()
        {
            // Any exception during the update is caught and discarded, so the line stops updating
            // at that step without the error reaching the scroll view.
            try
            {
                var reward = mLeaderboardPanel.getRewardOfRank(mIndex);
                // A null value means the index had no reward group, and the else branch hides the
                // line's contents.
                if (reward.Value != null)
                {
                    // The scale is reset first because only key 1 enlarges the icon, and a reused
                    // line could otherwise keep the 1.2 scale.
                    mImgRankIcon.transform.localScale = Vector2.one;
                    Sprite icon = null;
                    string rank = string.Empty;
                    // The key is the id_reward_group. Keys 1 to 3 get medal sprites, keys 4 to 9
                    // get text labels only, and any other key leaves the label empty with no icon.
                    switch (reward.Key)
                    {
                        case 1:
                            icon = SpritesCollection.instance.GetRankSprite("iconRankTop1");
                            rank = "Top 1";
                            mImgRankIcon.transform.localScale = Vector2.one * 1.2f;
                            break;
                        case 2:
                            icon = SpritesCollection.instance.GetRankSprite("iconRankTop2");
                            rank = "Top 2";
                            break;
                        case 3:
                            icon = SpritesCollection.instance.GetRankSprite("iconRankTop3");
                            rank = "Top 3";
                            break;
                        case 4:
                            rank = "Top 4-10";
                            break;
                        case 5:
                            rank = "Top 11-100";
                            break;
                        case 6:
                            rank = "Top 10%";
                            break;
                        case 7:
                            rank = "Top 25%";
                            break;
                        case 8:
                            rank = "Top 50%";
                            break;
                        case 9:
                            rank = "Participate";
                            break;
                        default:
                            break;
                    }
                    // As in the player row, the sprite is replaced only when found, and the image
                    // is disabled when no medal applies.
                    if (icon != null)
                    {
                        mImgRankIcon.sprite = icon;
                    }
                    mImgRankIcon.enabled = icon != null;

                    mTxtRank.enabled = true;
                    mTxtRank.text = rank;

                    // The container is hidden while its icons are rebuilt and shown again after
                    // the loop.
                    mRewardsContain.gameObject.SetActive(false);
                    mImgRewardIcons.Free();
                    // One icon is obtained under mRewardsContain per reward in the group. Each
                    // icon's amount is formatted with "#", so for example 1500 prints as 1500 with
                    // no separators.
                    for (int i = 0; i < reward.Value.Count; ++i)
                    {
                        WBReward itemReward = reward.Value[i];
                        FullIcon rwIcon = mImgRewardIcons.Obtain(mRewardsContain);
                        rwIcon.gameObject.gameObject.SetActive(true);
                        rwIcon.setIcon(LogicGeneral.getRewardIcon(itemReward.reward_type, itemReward.reward_id), itemReward.reward_amount.ToString("#"));
                    }
                    mRewardsContain.SetActive(true);

                    // Highlights the tier whose key equals the local player's id_reward_group, as
                    // stored by the panel's player rank request.
                    if (GameData.getInstance().onlineEventGroup.curWbPlayerRank.id_reward_group == reward.Key)
                    {
                        mHightLight.gameObject.SetActive(true);
                    }
                    else
                    {
                        mHightLight.gameObject.SetActive(false);
                    }
                }
                else
                {
                    mImgRankIcon.enabled = false;
                    mTxtRank.enabled = false;
                    mImgRewardIcons.Free();
                }
            }
            catch { }
        }
    }
}
