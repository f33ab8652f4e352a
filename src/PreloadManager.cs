using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Lives in the loading scene and survives into the game: while the loading bar runs it makes the
    /// equipped troops, the enemies of the saved wave and the two towers, which the game scene then
    /// takes instead of creating them.
    /// </summary>
    public class PreloadManager : MonoBehaviour
    {
        private const int MAX_EQUIPPED_ALLIES = 5;
        private const int ENEMIES_PER_WORLD = 5;
        private const int TOTAL_ENEMY_PREFABS = 25;

        private static PreloadManager mInstance;
        public static PreloadManager instance
        {
            get { return mInstance; }
        }

        private Transform mHolder;
        private Dictionary<GameCharacterInfo, List<GameCharacterInfo>> mCharacters = new Dictionary<GameCharacterInfo, List<GameCharacterInfo>>();
        private TowerController mAlliesTower;
        private TowerController mEnemyTower;

        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(gameObject);
                // Made under an inactive holder, the copies stay asleep until the game takes them.
                mHolder = new GameObject("preloaded").transform;
                mHolder.SetParent(transform, false);
                mHolder.gameObject.SetActive(false);
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        public IEnumerator iEPreLoadTroops(Action<float> pProgress)
        {
            PrefabCollection prefabs = PrefabCollection.instance;
            IntArrayString equipped = GameData.getInstance().getGamePlayGroup().getEquippedAllies();
            List<GameCharacterInfo> toLoad = new List<GameCharacterInfo>();
            for (int i = 0; i < MAX_EQUIPPED_ALLIES; i++)
            {
                int alliesId = equipped.getValueAt(i);
                if (alliesId >= 0)
                {
                    toLoad.Add(prefabs.getAlliesPrefab(alliesId));
                }
            }
            yield return iELoad(toLoad, pProgress);
        }

        /// <summary>
        /// The enemies of the saved wave (with the enemy id shift of its world), then the towers.
        /// </summary>
        public IEnumerator iEPreloadEnemies(Action<float> pProgress)
        {
            PrefabCollection prefabs = PrefabCollection.instance;
            GameData gameData = GameData.getInstance();
            GamePlayGroup gamePlayGroup = gameData.getGamePlayGroup();
            int wave = Mathf.Max(1, gamePlayGroup.getCurrentWave());
            int world = (int)gamePlayGroup.onReachWave(wave).x;
            List<CharacterData> enemies = new List<CharacterData>();
            gameData.getEnemyWave(wave, true).fillEnemies(enemies, gameData.getEnemyGroup());
            List<GameCharacterInfo> toLoad = new List<GameCharacterInfo>();
            for (int i = 0; i < enemies.Count; i++)
            {
                int enemyId = (enemies[i].getId() + world * ENEMIES_PER_WORLD) % TOTAL_ENEMY_PREFABS;
                toLoad.Add(prefabs.getEnemyPrefab(enemyId));
            }
            yield return iELoad(toLoad, pProgress);
            mAlliesTower = Instantiate(prefabs.towerPrefab, mHolder, false);
            mAlliesTower.name = "alliesTower";
            mEnemyTower = Instantiate(prefabs.towerPrefab, mHolder, false);
            mEnemyTower.name = "enemyTower";
            pProgress(1f);
        }

        private IEnumerator iELoad(List<GameCharacterInfo> pPrefabs, Action<float> pProgress)
        {
            for (int i = 0; i < pPrefabs.Count; i++)
            {
                GameCharacterInfo prefab = pPrefabs[i];
                List<GameCharacterInfo> copies;
                if (!mCharacters.TryGetValue(prefab, out copies))
                {
                    copies = new List<GameCharacterInfo>();
                    mCharacters.Add(prefab, copies);
                }
                copies.Add(Instantiate(prefab, mHolder, false));
                pProgress((i + 1f) / pPrefabs.Count);
                yield return null;
            }
            pProgress(1f);
        }

        /// <summary>
        /// A preloaded copy of pPrefab, handed over (it leaves the preload), or null.
        /// </summary>
        public GameCharacterInfo takeCharacter(GameCharacterInfo pPrefab)
        {
            List<GameCharacterInfo> copies;
            if (mCharacters.TryGetValue(pPrefab, out copies) && copies.Count > 0)
            {
                GameCharacterInfo copy = copies[copies.Count - 1];
                copies.RemoveAt(copies.Count - 1);
                return copy;
            }
            return null;
        }

        /// <summary>
        /// The preloaded allied (pAllies) or enemy tower, awake, or null when none was made.
        /// </summary>
        public TowerController getTower(bool pAllies)
        {
            TowerController tower = pAllies ? mAlliesTower : mEnemyTower;
            if (tower != null && tower.transform.parent == mHolder)
            {
                tower.transform.SetParent(transform, false);
            }
            return tower;
        }
    }
}
