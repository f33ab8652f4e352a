using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// The make-up of one enemy wave: how many of each enemy id (the array index) come in. The
    /// whole wave is sent at once; GameManager picks lane and spot for each enemy.
    /// </summary>
    public class WaveData
    {
        private int[] mQuantities;

        public static WaveData create(int[] pQuantities)
        {
            WaveData result = new WaveData();
            result.mQuantities = pQuantities;
            return result;
        }

        /// <summary>
        /// Fills pSpawned with the enemies of this wave, replacing what it held.
        /// </summary>
        public void spawn(GameManager pGameManager, List<GameCharacterController> pSpawned)
        {
            pSpawned.Clear();
            for (int id = 0; id < mQuantities.Length; id++)
            {
                for (int i = 0; i < mQuantities[id]; i++)
                {
                    GameCharacterController enemy = pGameManager.spawnEnemy(id);
                    if (enemy != null)
                    {
                        pSpawned.Add(enemy);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the data of every enemy of the wave to pEnemies.
        /// </summary>
        public void fillEnemies(List<CharacterData> pEnemies, EnemiesGroup pEnemiesGroup)
        {
            for (int id = 0; id < mQuantities.Length; id++)
            {
                CharacterData data = pEnemiesGroup.getUnitById(id);
                for (int i = 0; data != null && i < mQuantities[id]; i++)
                {
                    pEnemies.Add(data);
                }
            }
        }
    }
}
