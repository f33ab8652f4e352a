/*
 * A single leaderboard row that shows a player's rank, name and score. The panel's scroll view
 * uses it as an item that pulls its data from the panel by index, and the panel also feeds the
 * local player's row directly through setInfo.
 */
using IdleDefense.Server;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities.Common;
using Utilities.Components;
using ralderix;

namespace IdleDefense
{
    public class LeaderboardPlayerInfo : OptimizedScrollItem
    {
        [SerializeField]
        private LeaderboardPanel mLeaderboardPanel;
        [SerializeField]
        private Image mImgRankIcon;
        [SerializeField]
        private Text mTxtRank;
        [SerializeField]
        private Text mTxtName;
        [SerializeField]
        private Text mTxtScore;
        [SerializeField]
        private Image mImgBackground;
        [SerializeField]
        private Color mLightColor;
        [SerializeField]
        private Color mDarkColork;

        /// <summary>
        /// Reuse of the item for a new index triggers a full Refresh, so the background stripe and
        /// data always match the index.
        /// </summary>
        public override void UpdateContent(int pIndex)
        {
            base.UpdateContent(pIndex);
            Refresh();
        }

        /// <summary>
        /// A null result hides every field. Ranks 1 to 3 get a medal sprite, and rank 1 is scaled
        /// to 1.2; other ranks hide the icon image.
        /// </summary>
        public void setInfo(WBLeaderboardResult pInfo)
        {
            if (pInfo != null)
            {
                Sprite icon = null;
                if (pInfo.rank == 1)
                {
                    icon = SpritesCollection.instance.GetRankSprite("iconRankTop1");
                }
                else if (pInfo.rank == 2)
                {
                    icon = SpritesCollection.instance.GetRankSprite("iconRankTop2");
                }
                else if (pInfo.rank == 3)
                {
                    icon = SpritesCollection.instance.GetRankSprite("iconRankTop3");
                }
                // The sprite is assigned only when one was found, so a row without a medal keeps
                // its old sprite but has the image disabled.
                if (icon != null)
                {
                    mImgRankIcon.sprite = icon;
                }
                mImgRankIcon.enabled = icon != null;
                mImgRankIcon.transform.localScale = pInfo.rank == 1 ? Vector2.one * 1.2f : Vector2.one;

                mTxtRank.enabled = true;
                // A rank of zero or below shows "--" instead of a number.
                mTxtRank.text = pInfo.rank > 0 ? pInfo.rank.ToString() : "--";

                mTxtName.enabled = true;
                mTxtName.text = pInfo.displayName;

                mTxtScore.enabled = true;
                // The score is rebuilt from its readable part and power and formatted with
                // GetKKKString, not taken from a single number field.
                BigNumberAlpha score = new BigNumberAlpha(pInfo.score_readable, pInfo.score_pow);
                mTxtScore.text = score.GetKKKString();
            }
            else
            {
                mImgRankIcon.enabled = false;
                mTxtRank.enabled = false;
                mTxtName.enabled = false;
                mTxtScore.enabled = false;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Even indices get the dark colour and odd ones the light colour, so rows alternate as
            // they scroll.
            if (mIndex % 2 == 0)
            {
                mImgBackground.color = mDarkColork;
            }
            else
            {
                mImgBackground.color = mLightColor;
            }
            WBLeaderboardResult info = mLeaderboardPanel.getPlayerInfo(mIndex);
            // With no data for this index, the previous content is left as it was and only the
            // background changes.
            if (info != null)
            {
                setInfo(info);
            }
        }
    }
}
