using System;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// An item that can be dragged by a MyDragHandeler and equipped into a Slot.
    /// </summary>
    public class DragableItem : MonoBehaviour
    {
        private bool mEquipped;
        private bool mDragEnabled = true;
        private CanvasGroup mCanvasGroup;
        private Action<DragableItem, bool> mOnEquipStateChange;

        /// <summary>
        /// The Slot holding this item, or null.
        /// </summary>
        internal MonoBehaviour slot { get; set; }

        public bool isEquippToASlot()
        {
            return slot != null;
        }

        /// <summary>
        /// The state-change listener hears only real changes.
        /// </summary>
        public virtual void setEquipped(bool pEquipped)
        {
            bool changed = mEquipped != pEquipped;
            mEquipped = pEquipped;
            if (changed && mOnEquipStateChange != null)
            {
                mOnEquipStateChange(this, pEquipped);
            }
        }

        public void setOnEquipStateChange(Action<DragableItem, bool> pListener)
        {
            mOnEquipStateChange = pListener;
        }

        public void setDragEnabled(bool pEnabled)
        {
            mDragEnabled = pEnabled;
        }

        public bool isDragEnabled()
        {
            return mDragEnabled;
        }

        /// <summary>
        /// The group is made see-through and click-through while the item is dragged, so the slot
        /// under the pointer receives the pointer events.
        /// </summary>
        public void setCanvasGroup(CanvasGroup pCanvasGroup)
        {
            mCanvasGroup = pCanvasGroup;
        }

        internal void setDragging(bool pDragging)
        {
            if (mCanvasGroup != null)
            {
                mCanvasGroup.alpha = pDragging ? 0.6f : 1f;
                mCanvasGroup.blocksRaycasts = !pDragging;
            }
        }

        /// <summary>
        /// Called on a copy made to be dragged out of a list, after it got the original's data.
        /// </summary>
        public virtual void onCloned()
        {
        }
    }
}
