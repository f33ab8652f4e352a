/*
 * Shows an item's index in a Text and renames its GameObject to that index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.Components
{
    public class OptimizedScrollItemTest : OptimizedScrollItem
    {
        public Text mTxtIndex;

        public override void UpdateContent(int pIndex)
        {
            // Stores the index so GetIndex returns it.
            base.UpdateContent(pIndex);
            name = pIndex.ToString();
            mTxtIndex.text = pIndex.ToString();
        }
    }
}
