using UnityEngine;

namespace Utilities.Components
{
    /// <summary>
    /// Base item of the recycling list. An index of -1 means no index has been assigned yet.
    /// </summary>
    public class OptimizedScrollItem : MonoBehaviour
    {
        /// <summary>
        /// Index of the Item
        /// </summary>
        protected int mIndex = -1;

        public virtual void UpdateContent(int pIndex)
        {
            mIndex = pIndex;
        }

        /// <summary>
        /// Redraws the item for its current index; items showing data override it.
        /// </summary>
        public virtual void Refresh()
        {
        }

        public int GetIndex()
        {
            return mIndex;
        }
    }
}
