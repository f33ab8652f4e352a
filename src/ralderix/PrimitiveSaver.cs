using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Plain values saved one per key in the player preferences and written to disk at once.
    /// </summary>
    public static class PrimitiveSaver
    {
        public static string loadString(string pKey, string pDefault)
        {
            return PlayerPrefs.GetString(pKey, pDefault);
        }

        public static void save(string pKey, string pValue)
        {
            PlayerPrefs.SetString(pKey, pValue);
            PlayerPrefs.Save();
        }
    }
}
