namespace IdleDefense
{
    /// <summary>
    /// Names a character's animations by kind: each kind holds the animation name followed by the
    /// names of the events that animation carries.
    /// </summary>
    public class AnimCfg
    {
        public enum Config
        {
            IDLE,
            MOVE,
            ATTACK,
            SKILL,
            DIE,
            REBORN
        }

        public const int IDLE = (int)Config.IDLE;
        public const int MOVE = (int)Config.MOVE;
        public const int ATTACK = (int)Config.ATTACK;
        public const int SKILL = (int)Config.SKILL;
        public const int DIE = (int)Config.DIE;
        public const int REBORN = (int)Config.REBORN;

        public static readonly AnimCfg CHARACTER = new AnimCfg(new string[][] {
            new string[] { "idle" }, new string[] { "run" }, new string[] { "attack", "attack" },
            new string[] { "skill", "skill" }, new string[] { "die" }, null });

        // A fallen tower turns to the other side: the allied one turns evil (idle2), the enemy one
        // is reborn good (idle1) with a dust burst.
        public static readonly AnimCfg ALLIES_TOWER = new AnimCfg(new string[][] {
            new string[] { "idle1" }, null, new string[] { "attack", "attack" }, null,
            new string[] { "die" }, new string[] { "reborn", "dust" } });

        public static readonly AnimCfg ENEMY_TOWER = new AnimCfg(new string[][] {
            new string[] { "idle2" }, null, new string[] { "attack", "attack" }, null,
            new string[] { "reborn", "dust" }, new string[] { "reborn", "dust" } });

        private string[][] mEntries;

        public AnimCfg(string[][] pEntries)
        {
            mEntries = pEntries;
        }

        /// <summary>
        /// The animation name of a kind, or null when the character has none.
        /// </summary>
        public string @get(int pKind)
        {
            string[] entry = mEntries[pKind];
            return entry != null ? entry[0] : null;
        }

        /// <summary>
        /// True when pValues (animation name, then event name) match the kind's entry.
        /// </summary>
        public bool isConfig(int pKind, params string[] pValues)
        {
            string[] entry = mEntries[pKind];
            if (entry == null || pValues.Length > entry.Length)
            {
                return false;
            }
            for (int i = 0; i < pValues.Length; i++)
            {
                if (entry[i] != pValues[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The event names the animation pAnimationName carries under any kind.
        /// </summary>
        public void getEvents(string pAnimationName, System.Collections.Generic.List<string> pEvents)
        {
            pEvents.Clear();
            for (int i = 0; i < mEntries.Length; i++)
            {
                string[] entry = mEntries[i];
                if (entry != null && entry[0] == pAnimationName)
                {
                    for (int j = 1; j < entry.Length; j++)
                    {
                        if (!pEvents.Contains(entry[j]))
                        {
                            pEvents.Add(entry[j]);
                        }
                    }
                }
            }
        }
    }

    public class AnimType
    {
        public const int REBORN = AnimCfg.REBORN;
    }
}
