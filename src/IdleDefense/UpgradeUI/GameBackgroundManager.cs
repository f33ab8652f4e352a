using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense.UpgradeUI
{
    /// <summary>
    /// Shows the battle background: a world background in normal mode, the boss's arena in boss mode.
    /// Each background is made once from the prefab collection and hidden while another shows.
    /// </summary>
    public class GameBackgroundManager : MonoBehaviour
    {
        private Dictionary<int, BackgroundController> mBackgrounds = new Dictionary<int, BackgroundController>();
        private BackgroundController mCurrentBackground;

        public void setCurrentBackground(int pBackgroundId, int pGameMode)
        {
            bool bossMode = pGameMode == GameManager.GAME_MODE_BOSS;
            int key = bossMode ? -1 - pBackgroundId : pBackgroundId;
            BackgroundController background;
            if (!mBackgrounds.TryGetValue(key, out background))
            {
                PrefabCollection prefabs = PrefabCollection.instance;
                background = Instantiate(bossMode ? prefabs.bossbackgrounds[pBackgroundId] : prefabs.backgrounds[pBackgroundId], transform, false);
                background.setIndex(pBackgroundId);
                background.setFollowCamera(GameManager.instance.cameraFollower.viewCamera);
                mBackgrounds.Add(key, background);
            }
            if (mCurrentBackground != background)
            {
                if (mCurrentBackground != null)
                {
                    mCurrentBackground.gameObject.SetActive(false);
                }
                background.gameObject.SetActive(true);
                mCurrentBackground = background;
            }
        }
    }
}
