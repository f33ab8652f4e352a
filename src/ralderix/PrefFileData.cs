using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Device storage for whole texts, one per key, kept in the player preferences.
    /// </summary>
    public class PrefFileData
    {
        public static PrefFileData create()
        {
            return new PrefFileData();
        }

        public string loadText(string pKey)
        {
            return PlayerPrefs.GetString(pKey, string.Empty);
        }

        public void saveText(string pKey, string pText)
        {
            PlayerPrefs.SetString(pKey, pText);
        }

        public void deleteText(string pKey)
        {
            PlayerPrefs.DeleteKey(pKey);
        }

        public void commit()
        {
            PlayerPrefs.Save();
        }
    }
}
