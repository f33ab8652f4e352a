using System;
using UnityEngine;

namespace ralderix
{
    public static class EmailUtil
    {
        /// <summary>
        /// Opens the device's mail app with a prefilled message through a mailto: link. Empty cc
        /// entries are left out.
        /// </summary>
        public static void sendEmailByDefaultApp(string pSubject, string pBody, string pTo, string[] pCc)
        {
            string url = "mailto:" + pTo + "?subject=" + Uri.EscapeDataString(pSubject) + "&body=" + Uri.EscapeDataString(pBody);
            string cc = string.Join(",", Array.FindAll(pCc, address => !string.IsNullOrEmpty(address)));
            if (cc.Length > 0)
            {
                url += "&cc=" + cc;
            }
            Application.OpenURL(url);
        }
    }
}
