// Stand-in for the device clipboard: a clipboard held in memory.
namespace ralderix
{
    /// <summary>
    /// The system clipboard as the game sees it: one text shared by the whole process.
    /// </summary>
    public static class UniClipboard
    {
        private static string sText = string.Empty;

        public static string GetText()
        {
            return sText;
        }

        public static void SetText(string pText)
        {
            sText = pText;
        }
    }
}
