using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// The game's string table. The text holds one "key=text" per line; keys are text numbers or
    /// names. An unknown key throws.
    /// </summary>
    public class Lang
    {
        private static Dictionary<string, string> mTexts = new Dictionary<string, string>();

        public static void load(string pContent)
        {
            mTexts.Clear();
            string[] lLines = pContent.Split('\n');
            for (int i = 0; i < lLines.Length; i++)
            {
                string lLine = lLines[i].TrimEnd('\r');
                int lSplit = lLine.IndexOf('=');
                if (lSplit > 0)
                {
                    mTexts[lLine.Substring(0, lSplit).Trim()] = lLine.Substring(lSplit + 1);
                }
            }
        }

        public static string get(int pId)
        {
            return get(pId.ToString());
        }

        public static string get(string pKey)
        {
            return mTexts[pKey];
        }
    }
}
