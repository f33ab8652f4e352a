/*
 * Exposes settings as static properties over FreeSaver's key-value store. Each getter loads a
 * fixed key, with a default for when nothing has been saved, and each setter stores the value
 * under that key. Nothing is cached here, so every read and write goes through FreeSaver.
 */
namespace IdleDefense
{

    using ralderix;

    public class FreeData
    {
        public static bool enableMusic
        {
            get { return FreeSaver.instance.loadBool("enable_music", true); }
            set { FreeSaver.instance.save("enable_music", value); }
        }

        public static bool enableSFX
        {
            get { return FreeSaver.instance.loadBool("enable_sfx", true); }
            set { FreeSaver.instance.save("enable_sfx", value); }
        }

        public static bool enableNotification
        {
            get { return FreeSaver.instance.loadBool("enable_notification", true); }
            set { FreeSaver.instance.save("enable_notification", value); }
        }

        public static string language
        {
            get { return FreeSaver.instance.load("language", "english"); }
            set { FreeSaver.instance.save("language", value); }
        }

        public static string lastBackUp
        {
            get { return FreeSaver.instance.load("lastBackUp", string.Empty); }
            set { FreeSaver.instance.save("lastBackUp", value); }
        }

        public static string lastUserId
        {
            get { return FreeSaver.instance.load("playServiceUserId", string.Empty); }
            // The only setter here that also calls the parameterless FreeSaver.save() right after
            // storing its value.
            set { FreeSaver.instance.save("playServiceUserId", value); FreeSaver.instance.save(); }
        }

        public static string lastTimeAddViewAd
        {
            get { return FreeSaver.instance.load("lastTimeAddViewAd", string.Empty); }
            set { FreeSaver.instance.save("lastTimeAddViewAd", value); }
        }

        public static int remainingViewAd
        {
            // -1 comes back when nothing has been saved, which is distinct from a saved count of
            // 0.
            get { return FreeSaver.instance.loadInt("remainingViewAd", -1); }
            set { FreeSaver.instance.save("remainingViewAd", value); }
        }

        public static int playerId
        {
            // A player id that was never saved reads as -1.
            get { return FreeSaver.instance.loadInt("playerId", -1); }
            set { FreeSaver.instance.save("playerId", value); }
        }

        public static string testUserId
        {
            get { return FreeSaver.instance.load("testUserId", string.Empty); }
            set { FreeSaver.instance.save("testUserId", value); }
        }

        public static string testUsername
        {
            get { return FreeSaver.instance.load("testUsername", string.Empty); }
            set { FreeSaver.instance.save("testUsername", value); }
        }

        public static bool checkedkRealtimeDatabase
        {
            // The key is prefixed with GPlayManager.userId as it is at the moment of the call, so
            // each user id reads and writes its own flag.
            get { return FreeSaver.instance.loadBool(GPlayManager.userId + "checkRealtimeDatabase", false); }
            set { FreeSaver.instance.save(GPlayManager.userId + "checkRealtimeDatabase", value); }
        }
    }

}
