/*
 * Turns the text at pPath into ArtifactBonus objects. JsonHelper first turns that text into
 * ArtifactBonusRow records. Each row's fields then go to ArtifactBonus.create, the addToBase flag
 * is set afterwards, and the bonus is appended to the caller's list.
 */
using System;
using System.Collections.Generic;

namespace IdleDefense
{
    /// <summary>
    /// Reads the artifact bonus table, a JSON array with one row per buff id.
    /// </summary>
    public class BuffDataParser
    {
        [Serializable]
        private class ArtifactBonusRow
        {
            public int id;
            public int imageId;
            public int start;
            public float step;
            public int valuePerStep;
            public int maximum;
            /// <summary>
            /// The only field with a non-default initial value; it is not an argument of create and
            /// is applied separately through setAddToBase.
            /// </summary>
            public bool addToBase = true;
            public bool primary;
            public int textId;
            public int nameTextId;
            public bool visible;
            public int rarity;
        }

        /// <summary>
        /// Appends in file order and does not clear pList first, so existing entries stay ahead of
        /// the new ones.
        /// </summary>
        public static void parserArtifactBonus(string pPath, List<ArtifactBonus> pList)
        {
            ArtifactBonusRow[] lRows = JsonHelper.getJsonArray<ArtifactBonusRow>(ParserUtils.getTextContent(pPath));
            for (int i = 0; i < lRows.Length; i++)
            {
                ArtifactBonusRow lRow = lRows[i];
                ArtifactBonus lBonus = ArtifactBonus.create(lRow.id, lRow.imageId, lRow.start, lRow.step, lRow.valuePerStep,
                    lRow.maximum, lRow.primary, lRow.textId, lRow.nameTextId, lRow.visible, lRow.rarity);
                // Set after create because create takes no addToBase argument; every bonus gets
                // the row's flag before it is added.
                lBonus.setAddToBase(lRow.addToBase);
                pList.Add(lBonus);
            }
        }
    }
}
