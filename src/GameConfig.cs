/*
 * Holds build flags read through static methods. Because RELEASE is true, isLogEnable,
 * isCharacterDebugEnable and isTutorialSkip all return false, whatever the other constants hold.
 */
namespace IdleDefense
{

    public class GameConfig
    {
        private const bool RELEASE = true;
        private const bool LOG_ENABLE = true;
        private const bool CHARACTER_DEBUG_ENABLE = true;
        private const bool TUTORIAL_SKIP = false;
        /// <summary>
        /// Unlike the const flags, these static fields can be changed at runtime.
        /// </summary>
        public static bool simulateOffline = false;
        public static bool enableWorldBoss = false;
        public static bool enableFabricEvent = false;

        public static string emailTo = "support@studio.example";
        public static string emailCCTo = string.Empty;

        public static bool isRelease()
        {
            return RELEASE;
        }

        public static bool isLogEnable()
        {
            // Each debug switch needs both a non-release build and its own constant set.
            return !isRelease() && LOG_ENABLE;
        }

        public static bool isCharacterDebugEnable()
        {
            return !isRelease() && CHARACTER_DEBUG_ENABLE;
        }

        public static bool isTutorialSkip()
        {
            return !isRelease() && TUTORIAL_SKIP; ;
        }
    }
}
