using UnityEngine;

namespace IdleDefense
{
    public class ParserUtils
    {
        /// <summary>
        /// Reads a text asset from Resources. Files read only once pass pUnload to free the asset
        /// after reading.
        /// </summary>
        public static string getTextContent(string pPath, bool pUnload = false)
        {
            TextAsset lAsset = Resources.Load<TextAsset>(pPath);
            string lText = lAsset.text;
            if (pUnload)
            {
                Resources.UnloadAsset(lAsset);
            }
            return lText;
        }
    }
}
