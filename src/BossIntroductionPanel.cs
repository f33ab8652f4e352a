/*
 * A boss overview panel. On initialize it rebuilds one card per boss fight, sorting solo bosses
 * and world bosses into separate pooled lists. It also shows an optional leaderboard child panel,
 * which is hidden when the panel starts and again whenever the panel is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities.Common;

namespace IdleDefense
{
    public class BossIntroductionPanel : BasePanel
    {
        /// <summary>
        /// Asks the game data singleton again on every access, so no manager reference is cached
        /// here.
        /// </summary>
        private BossFightManager mBossFightManager
        {
            get
            {
                return GameData.getInstance().getBossFightManager();
            }
        }

        /// <summary>
        /// The entry at index 0 must exist, because setUpBigBosses uses its parent as the parent
        /// for every pooled card.
        /// </summary>
        [SerializeField]
        private List<SoloBossInfoShow> mBossesInfo;

        [SerializeField]
        private List<WorldBossInfoShow> mWorldBossesInfo;

        [SerializeField]
        private LeaderboardPanel mLeaderboardPanel;

        /// <summary>
        /// Runs the leaderboard's own setup once, then hides it until showLeaderboard is called.
        /// </summary>
        private void Start()
        {
            mLeaderboardPanel.initialize();
            mLeaderboardPanel.SetActive(false);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            mLeaderboardPanel.SetActive(false);
        }

        internal List<SoloBossInfoShow> getBossShows()
        {
            return mBossesInfo;
        }

        public override void initialize()
        {
            base.initialize();
            setUpBigBosses();
        }

        /// <summary>
        /// SetAsLastSibling draws the leaderboard above its siblings. The Contains check keeps the
        /// panel from being pushed onto the mChildren stack twice when it is opened again.
        /// </summary>
        public void showLeaderboard()
        {
            mLeaderboardPanel.gameObject.SetActive(true);
            mLeaderboardPanel.transform.SetAsLastSibling();
            if (!mChildren.Contains(mLeaderboardPanel))
            {
                mChildren.Push(mLeaderboardPanel);
            }
        }

        /// <summary>
        /// Frees both pools first so a repeated initialize does not stack old cards on new ones. It
        /// then walks every fight index from 0 to getTotalUnits minus 1.
        /// </summary>
        private void setUpBigBosses()
        {
            mBossesInfo.Free();
            mWorldBossesInfo.Free();
            int totalUnits = mBossFightManager.getTotalUnits();
            for (int i = 0; i < totalUnits; i++)
            {
                BossFightInfo bossFightInfoByIndex = mBossFightManager.getBossFightInfoByIndex(i);
                if (!bossFightInfoByIndex.getCharacterData().isWorldBoss())
                {
                    SoloBossInfoShow soloBossInfoShow = mBossesInfo.Obtain(mBossesInfo[0].transform.parent);
                    soloBossInfoShow.setData(bossFightInfoByIndex);
                    soloBossInfoShow.SetActive(true);
                }
                else if (GameConfig.enableWorldBoss)
                {
                    WorldBossInfoShow worldBossInfoShow = mWorldBossesInfo.Obtain(mWorldBossesInfo[0].transform.parent);
                    worldBossInfoShow.setData(bossFightInfoByIndex);
                    worldBossInfoShow.SetActive(true);
                }
            }
        }
    }
}
