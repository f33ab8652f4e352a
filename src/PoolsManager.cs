/*
 * Hands out battle characters from per-prefab pools, keeps two army lists plus a list of every
 * character obtained and not yet freed, and runs each frame's character updates. createPools must
 * be called first, since obtaining, freeing, updating, the boss warning and bounty coins all go
 * through the GameManager it stores. Hit effects are pooled per prefab and thinned out in fast
 * mode or off screen. The boss warning and the bounty coins are kept apart from those pools and
 * reused on their own.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// The battle's characters and one-time effects: creates them from the prefab collection (or
    /// takes the preloaded ones), keeps the armies, updates every character each frame and takes
    /// them back when they are freed. A dead character stays in its army (not targetable) until it
    /// is freed after its death animation.
    /// </summary>
    public class PoolsManager : MonoBehaviour
    {
        /// <summary>
        /// In fast mode obtainHitFx refuses new effects once 12 are playing across all effect pools
        /// together.
        /// </summary>
        private const int MAX_FX_WHEN_FAST = 12;
        /// <summary>
        /// Only the horizontal distance between effect and camera is compared with this.
        /// </summary>
        private const float FX_VIEW_DISTANCE = 20f;
        /// <summary>
        /// Bounty gold is split evenly over this many coins.
        /// </summary>
        private const int COINS_PER_BOUNTY = 3;
        private const float BOSS_WARNING_SECONDS = 2.5f;

        /// <summary>
        /// Overwritten by PrefabCollection.instance in createPools.
        /// </summary>
        public PrefabCollection prefabCollection;
        public Transform battleView;

        private GameManager mGameManager;
        /// <summary>
        /// Freed, hidden characters waiting for reuse, keyed by the prefab they were made from.
        /// </summary>
        private Dictionary<GameCharacterInfo, List<GameCharacterController>> mCharacterPools = new Dictionary<GameCharacterInfo, List<GameCharacterController>>();
        /// <summary>
        /// Every character this manager created, mapped to its prefab; entries are never removed,
        /// so the map also tells free whether a character belongs here.
        /// </summary>
        private Dictionary<GameCharacterController, GameCharacterInfo> mPrefabs = new Dictionary<GameCharacterController, GameCharacterInfo>();
        /// <summary>
        /// Obtained and not yet freed, including characters that have died.
        /// </summary>
        private List<GameCharacterController> mActiveCharacters = new List<GameCharacterController>();
        private List<GameCharacterController> mAliveTroops = new List<GameCharacterController>();
        private List<GameCharacterController> mAliveEnemies = new List<GameCharacterController>();
        /// <summary>
        /// Reused every frame as a snapshot of what to update.
        /// </summary>
        private List<GameCharacterController> mUpdateBuffer = new List<GameCharacterController>();
        /// <summary>
        /// Keyed by effect prefab; an instance counts as free whenever its GameObject is inactive.
        /// </summary>
        private Dictionary<Transform, List<OneTimeFxController>> mFxPools = new Dictionary<Transform, List<OneTimeFxController>>();
        private List<A11Gold> mGolds = new List<A11Gold>();
        private OneTimeFxController mBossWarning;
        /// <summary>
        /// Set by updateOnScreenFx and read by obtainHitFx.
        /// </summary>
        private bool mFastMode;

        public void createPools(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            prefabCollection = PrefabCollection.instance;
        }

        public List<GameCharacterController> getAliveTroops()
        {
            return mAliveTroops;
        }

        public List<GameCharacterController> getAliveEnemies()
        {
            return mAliveEnemies;
        }

        /// <summary>
        /// The living troop furthest toward the enemy, or null.
        /// </summary>
        public GameCharacterController getFarestAllies()
        {
            GameCharacterController farest = null;
            for (int i = 0; i < mAliveTroops.Count; i++)
            {
                GameCharacterController troop = mAliveTroops[i];
                // A dead troop stays in mAliveTroops until free removes it, so it must be skipped
                // here.
                if (troop.getCharacterState().isDead())
                {
                    continue;
                }
                // Largest x wins; on a tie the earlier troop in the list is kept.
                if (farest == null || troop.transform.position.x > farest.transform.position.x)
                {
                    farest = troop;
                }
            }
            return farest;
        }

        public GameCharacterController obtainAllies(int pId)
        {
            return obtainCharacter(prefabCollection.getAlliesPrefab(pId), GameCharacterType.ALLIES);
        }

        public GameCharacterController obtainEnemy(int pId)
        {
            return obtainCharacter(prefabCollection.getEnemyPrefab(pId), GameCharacterType.ENEMY);
        }

        public GameCharacterController obtainBossEnemy(int pId)
        {
            return obtainCharacter(prefabCollection.eBoss[pId], GameCharacterType.ENEMY);
        }

        /// <summary>
        /// A character made from pPrefab, joined to the army of pCharacterType.
        /// </summary>
        public GameCharacterController obtainCharacter(GameCharacterInfo pPrefab, GameCharacterType pCharacterType)
        {
            List<GameCharacterController> pool = getCharacterPool(pPrefab);
            GameCharacterController character;
            if (pool.Count > 0)
            {
                // Taken from the end of the pool, so removal does not shift the list and the most
                // recently freed instance comes back first.
                character = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                character = createCharacter(pPrefab);
            }
            // The type is set on every obtain, new or reused, so one prefab can serve either side;
            // it decides which army list the character joins.
            character.setCharacterType(pCharacterType);
            character.onItemObtain();
            mActiveCharacters.Add(character);
            (pCharacterType == GameCharacterType.ALLIES ? mAliveTroops : mAliveEnemies).Add(character);
            return character;
        }

        private GameCharacterController createCharacter(GameCharacterInfo pPrefab)
        {
            // A preloaded instance is used when PreloadManager exists and has one; otherwise a new
            // copy is instantiated.
            GameCharacterInfo info = PreloadManager.instance != null ? PreloadManager.instance.takeCharacter(pPrefab) : null;
            if (info == null)
            {
                info = Instantiate(pPrefab, battleView, false);
            }
            // Preloaded instances may sit elsewhere, so every new character is put under
            // battleView, keeping its local transform values.
            info.transform.SetParent(battleView, false);
            info.gameObject.SetActive(true);
            GameCharacterController character = info.GetComponent<GameCharacterController>();
            // onCreate runs once per instance; later reuse from the pool only calls onItemObtain.
            character.onCreate(mGameManager, info);
            mPrefabs.Add(character, pPrefab);
            return character;
        }

        private List<GameCharacterController> getCharacterPool(GameCharacterInfo pPrefab)
        {
            List<GameCharacterController> pool;
            if (!mCharacterPools.TryGetValue(pPrefab, out pool))
            {
                pool = new List<GameCharacterController>();
                mCharacterPools.Add(pPrefab, pool);
            }
            return pool;
        }

        public bool isPooled(GameCharacterController pCharacter)
        {
            return mPrefabs.ContainsKey(pCharacter);
        }

        private void removeFromArmy(GameCharacterController pCharacter)
        {
            // The manager is told only when the character was actually in a list, so removing the
            // same character twice notifies it once.
            if (mAliveTroops.Remove(pCharacter))
            {
                mGameManager.onAlliesRemovedFromList(pCharacter);
            }
            else if (mAliveEnemies.Remove(pCharacter))
            {
                mGameManager.onEnemyRemovedFromList(pCharacter);
            }
        }

        /// <summary>
        /// Takes a character back: out of its army, hidden, ready to be obtained again.
        /// </summary>
        public void free(GameCharacterController pCharacter)
        {
            // Army removal comes first and happens even for characters this manager did not
            // create.
            removeFromArmy(pCharacter);
            GameCharacterInfo prefab;
            if (!mPrefabs.TryGetValue(pCharacter, out prefab))
            {
                // A character not made here is only hidden and never enters a pool.
                pCharacter.gameObject.SetActive(false);
                return;
            }
            // A second free of the same character finds it gone from the active list and does not
            // add it to the pool twice.
            if (mActiveCharacters.Remove(pCharacter))
            {
                pCharacter.onItemFree();
                pCharacter.gameObject.SetActive(false);
                getCharacterPool(prefab).Add(pCharacter);
            }
        }

        public void freeAll()
        {
            // free removes entries from mActiveCharacters, so walking backwards keeps the indices
            // still to visit valid.
            for (int i = mActiveCharacters.Count - 1; i >= 0; i--)
            {
                free(mActiveCharacters[i]);
            }
            // Effects are only hidden and stay in their pools; the boss warning and the coins are
            // not in mFxPools and are left as they are.
            foreach (List<OneTimeFxController> fxList in mFxPools.Values)
            {
                for (int i = 0; i < fxList.Count; i++)
                {
                    fxList[i].hide();
                }
            }
        }

        public void freeAllEnemies()
        {
            for (int i = mActiveCharacters.Count - 1; i >= 0; i--)
            {
                if (mActiveCharacters[i].getCharacterType() == GameCharacterType.ENEMY)
                {
                    free(mActiveCharacters[i]);
                }
            }
        }

        /// <summary>
        /// One frame of every character on the field and of the two towers.
        /// </summary>
        public void onManagedUpdate(float pSecondsElapsed)
        {
            // Iterating a copy lets mActiveCharacters change during updates without breaking the
            // loop; a character obtained during this frame waits until the next one.
            mUpdateBuffer.Clear();
            mUpdateBuffer.Add(mGameManager.getOpponentTower(GameCharacterType.ALLIES));
            mUpdateBuffer.Add(mGameManager.getOpponentTower(GameCharacterType.ENEMY));
            mUpdateBuffer.AddRange(mActiveCharacters);
            for (int i = 0; i < mUpdateBuffer.Count; i++)
            {
                GameCharacterController character = mUpdateBuffer[i];
                // The two towers in slots 0 and 1 always update; any other character updates only
                // if it is still active when its turn comes, so one freed earlier in the same
                // frame is skipped.
                if (i < 2 || mActiveCharacters.Contains(character))
                {
                    character.updateCharacter(pSecondsElapsed);
                }
            }
        }

        /// <summary>
        /// A free instance of the effect pPrefab, or null while the game runs fast and enough effects
        /// are on screen.
        /// </summary>
        public OneTimeFxController obtainHitFx(Transform pPrefab)
        {
            List<OneTimeFxController> pool;
            if (!mFxPools.TryGetValue(pPrefab, out pool))
            {
                pool = new List<OneTimeFxController>();
                mFxPools.Add(pPrefab, pool);
            }
            // The pool for pPrefab is created before this limit is checked, so it exists even when
            // null is returned.
            if (mFastMode && countPlayingFx() >= MAX_FX_WHEN_FAST)
            {
                return null;
            }
            for (int i = 0; i < pool.Count; i++)
            {
                if (!pool[i].isPlaying())
                {
                    return pool[i];
                }
            }
            Transform instance = Instantiate(pPrefab, battleView, false);
            // The new instance is hidden and already in the pool, so asking again before show is
            // called hands back this same instance.
            instance.gameObject.SetActive(false);
            OneTimeFxController fx = instance.GetComponent<OneTimeFxController>();
            if (fx == null)
            {
                // A prefab without the component gets one with the default lifeTime of 1 second.
                fx = instance.gameObject.AddComponent<OneTimeFxController>();
            }
            pool.Add(fx);
            return fx;
        }

        private int countPlayingFx()
        {
            int count = 0;
            foreach (List<OneTimeFxController> fxList in mFxPools.Values)
            {
                for (int i = 0; i < fxList.Count; i++)
                {
                    if (fxList[i].isPlaying())
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Remembers whether the game runs fast and hides the effects that left the camera.
        /// </summary>
        public void updateOnScreenFx(bool pFastMode, Vector3 pCameraPosition)
        {
            mFastMode = pFastMode;
            foreach (List<OneTimeFxController> fxList in mFxPools.Values)
            {
                for (int i = 0; i < fxList.Count; i++)
                {
                    OneTimeFxController fx = fxList[i];
                    // Only effects still playing are checked, and they are hidden once they are
                    // more than FX_VIEW_DISTANCE to the left or right of the camera.
                    if (fx.isPlaying() && Mathf.Abs(fx.transform.position.x - pCameraPosition.x) > FX_VIEW_DISTANCE)
                    {
                        fx.hide();
                    }
                }
            }
        }

        /// <summary>
        /// Plays the "boss is coming" effect in the middle of the view.
        /// </summary>
        public void showBossWarning()
        {
            // Created on first use and then reused for every warning.
            if (mBossWarning == null)
            {
                createBossWarning();
            }
            Vector3 cameraPosition = mGameManager.cameraFollower.viewCamera.transform.position;
            // z is forced to 0, and sorting order 10000 puts it above effects shown with lower
            // orders.
            mBossWarning.show(new Vector3(cameraPosition.x, cameraPosition.y, 0), 10000);
        }

        private void createBossWarning()
        {
            // Parented to this manager rather than battleView, so freeAll does not reach it.
            Transform warning = Instantiate(prefabCollection.fxBossComing.transform, transform, false);
            mBossWarning = warning.gameObject.AddComponent<OneTimeFxController>();
            mBossWarning.lifeTime = BOSS_WARNING_SECONDS;
            warning.gameObject.SetActive(false);
        }

        /// <summary>
        /// Throws pGold from pFrom as coins that fall and fly to the gold counter, which they pay.
        /// </summary>
        public void throwBountyGold(Vector3 pFrom, BigNumberAlpha pGold)
        {
            Camera camera = mGameManager.cameraFollower.viewCamera;
            Vector2 cameraSize = UIHelper.getCameraSize(camera);
            Vector3 cameraPosition = camera.transform.position;
            // Example: 300 gold becomes three coins of 100 each.
            BigNumberAlpha goldPerCoin = pGold / (float)COINS_PER_BOUNTY;
            for (int i = 0; i < COINS_PER_BOUNTY; i++)
            {
                A11Gold coin = obtainGold();
                coin.setGold(goldPerCoin);
                coin.transform.position = pFrom;
                // With cameraSize taken as the full view size, the coins fly to a point 1.5 units
                // in from the left edge and 1 unit down from the top edge of the view.
                coin.absorbX = cameraPosition.x - cameraSize.x * 0.5f + 1.5f;
                coin.absorbY = cameraPosition.y + cameraSize.y * 0.5f - 1f;
                // Each coin gets its own random sideways and upward start speed, so the three
                // spread apart.
                coin.startVx = Random.Range(-2.5f, 2.5f);
                coin.startVy = Random.Range(6f, 9f);
                // Set 0.5 to 1 unit below the point the coin starts from.
                coin.mHeight = pFrom.y - Random.Range(0.5f, 1f);
                coin.release(ID.ID_GOLD, false);
            }
        }

        private A11Gold obtainGold()
        {
            for (int i = 0; i < mGolds.Count; i++)
            {
                // Any coin whose GameObject is inactive is reused; otherwise a new one is added to
                // mGolds.
                if (!mGolds[i].gameObject.activeSelf)
                {
                    return mGolds[i];
                }
            }
            A11Gold coin = Instantiate(prefabCollection.bountyGold, battleView, false);
            mGolds.Add(coin);
            return coin;
        }

        public Pool<Transform> createTransformPool(Component pPrefab, Transform pParent)
        {
            return createTransformPoolHelper(pPrefab.transform, pParent);
        }

        /// <summary>
        /// A pool of copies of pPrefab under pParent, shown when obtained.
        /// </summary>
        public static Pool<Transform> createTransformPoolHelper(Transform pPrefab, Transform pParent)
        {
            // The pool's factory makes hidden copies under pParent, and the obtain listener shows
            // each item as it is handed out; being static, it keeps no state of this manager.
            Pool<Transform> pool = Pool<Transform>.create(pPool =>
            {
                Transform instance = Instantiate(pPrefab, pParent, false);
                instance.gameObject.SetActive(false);
                return instance;
            });
            pool.setOnObtainListener((pPool, pItem) => pItem.gameObject.SetActive(true));
            return pool;
        }
    }
}
