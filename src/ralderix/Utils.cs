using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Formatting, colour, icon and shuffle helpers shared by the game's screens.
    /// </summary>
    public static class Utils
    {
        private static readonly System.Random sRandom = new System.Random();

        public static string formatString(string pFormat, params object[] pArgs)
        {
            return string.Format(pFormat, pArgs);
        }

        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha defaults to opaque.
        /// </summary>
        public static Color hexToColor(this string pHex)
        {
            string hex = pHex.TrimStart('#');
            byte r = Convert.ToByte(hex.Substring(0, 2), 16);
            byte g = Convert.ToByte(hex.Substring(2, 2), 16);
            byte b = Convert.ToByte(hex.Substring(4, 2), 16);
            byte a = hex.Length >= 8 ? Convert.ToByte(hex.Substring(6, 2), 16) : (byte)255;
            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// "HH:MM:SS" with hours not wrapped at a day. With pHideZeroHour an hour part of zero is
        /// left out ("MM:SS"). Negative times show as zero.
        /// </summary>
        public static string FormatTimeHHMMss(float pSeconds, bool pHideZeroHour = false)
        {
            long total = pSeconds > 0 ? (long)pSeconds : 0;
            long hours = total / 3600;
            long minutes = (total % 3600) / 60;
            long seconds = total % 60;
            if (pHideZeroHour && hours == 0)
            {
                return string.Format("{0:00}:{1:00}", minutes, seconds);
            }
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        /// <summary>
        /// "Nd HH:MM:SS" when at least a day remains, otherwise FormatTimeHHMMss.
        /// </summary>
        public static string FormatTimeDayHHMMss(float pSeconds, bool pHideZeroHour = false)
        {
            long total = pSeconds > 0 ? (long)pSeconds : 0;
            long days = total / 86400;
            if (days == 0)
            {
                return FormatTimeHHMMss(total, pHideZeroHour);
            }
            return string.Format("{0}d {1}", days, FormatTimeHHMMss(total % 86400));
        }

        /// <summary>
        /// Spelled-out duration such as "1h 30m" or "45s"; zero parts are left out.
        /// </summary>
        public static string FormatTimeHMsFull2(float pSeconds)
        {
            long total = pSeconds > 0 ? (long)pSeconds : 0;
            var builder = new StringBuilder();
            appendPart(builder, total / 3600, "h");
            appendPart(builder, (total % 3600) / 60, "m");
            appendPart(builder, total % 60, "s");
            return builder.Length > 0 ? builder.ToString() : "0s";
        }

        private static void appendPart(StringBuilder pBuilder, long pValue, string pUnit)
        {
            if (pValue > 0)
            {
                if (pBuilder.Length > 0)
                {
                    pBuilder.Append(' ');
                }
                pBuilder.Append(pValue).Append(pUnit);
            }
        }

        /// <summary>
        /// Splits a formatted amount such as "12.5K" into its leading number ("12.5") and the rest
        /// ("K").
        /// </summary>
        public static void SeparateStringAndNum(string pValue, out string pNumber, out string pText)
        {
            int index = 0;
            while (index < pValue.Length && (char.IsDigit(pValue[index]) || pValue[index] == '.' || pValue[index] == '-'))
            {
                index++;
            }
            pNumber = pValue.Substring(0, index);
            pText = pValue.Substring(index);
        }

        /// <summary>
        /// For a timer of pPeriod seconds that finished with pRemainSeconds (zero or negative when
        /// it ran over): the key is the number of whole periods completed (at least one) and the
        /// value the seconds left until the next one.
        /// </summary>
        public static KeyValuePair<int, long> calcModSeconds(int pPeriod, long pRemainSeconds)
        {
            long overrun = pRemainSeconds < 0 ? -pRemainSeconds : 0;
            int periods = 1 + (int)(overrun / pPeriod);
            long remain = pPeriod - overrun % pPeriod;
            return new KeyValuePair<int, long>(periods, remain);
        }

        public static void collectGC()
        {
            GC.Collect();
        }

        /// <summary>
        /// The artifact list holds an icon named "artifactIcon{id}" and a symbol named
        /// "artifactSymbol{id}" for each image id.
        /// </summary>
        public static Sprite getArtifactIcon(int pImageId, bool pSymbol)
        {
            string name = string.Format(pSymbol ? "artifactSymbol{0}" : "artifactIcon{0}", pImageId);
            return IdleDefense.SpritesCollection.instance.GetArtifactIcon(name);
        }

        public static int getArtifactIconIndex(Sprite pIcon)
        {
            return IdleDefense.SpritesCollection.instance.artifactIcons.IndexOf(pIcon);
        }

        /// <summary>
        /// Icon of the character's active skill, or null when it has none.
        /// </summary>
        public static Sprite getSkillIcon(IdleDefense.CharacterData pCharacter)
        {
            IdleDefense.HeroSkill skills = pCharacter.getSkillData();
            IdleDefense.SkillData skill = skills != null ? skills.getActiveSkill() : null;
            return skill != null ? IdleDefense.SpritesCollection.instance.GetSkillIcon(skill.getSkillIconName()) : null;
        }

        public static string createEmailSubject()
        {
            return string.Format("{0} {1} - crash report", Application.productName, Application.version);
        }

        public static string createEmailContent(string pContent)
        {
            return string.Format("{0}\n\n---\nVersion: {1}\nPlatform: {2}", pContent, Application.version, Application.platform);
        }

        public static void shuffle<T>(IList<T> pList)
        {
            sRandom.Shuffle(pList);
        }

        /// <summary>
        /// Fisher-Yates shuffle in place.
        /// </summary>
        public static void Shuffle<T>(this System.Random pRandom, IList<T> pList)
        {
            for (int i = pList.Count - 1; i > 0; i--)
            {
                int j = pRandom.Next(i + 1);
                T temp = pList[i];
                pList[i] = pList[j];
                pList[j] = temp;
            }
        }
    }
}
