using System;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace GameSetting
{
    /// <summary>
    /// Drag handler for items shown in a scroll list. A movable item is dragged itself; otherwise
    /// a copy is taken from the pool (filled through the clone callback) and dragged out, leaving
    /// the list item in place. The list stops scrolling during the drag.
    /// </summary>
    public class DragHandelerInScroll<T> : MyDragHandeler<T> where T : DragableItem
    {
        /// <summary>
        /// The copy being dragged out of the list, or null when the item itself moves.
        /// </summary>
        protected T mAltItem;

        private bool mMove;
        private ScrollRect mScrollRect;
        private Action<T, T> mOnCloneCreated;

        public void setUp(Camera pCamera, T pItem, bool pMove, ScrollRect pScrollRect, Transform pDragLayer, Pool<T> pPool, Action<T, T> pOnCloneCreated)
        {
            mCamera = pCamera;
            mItem = pItem;
            mMove = pMove;
            mScrollRect = pScrollRect;
            mDragLayer = pDragLayer;
            sItemPool = pPool;
            mOnCloneCreated = pOnCloneCreated;
        }

        public override void OnBeginDrag()
        {
            mAltItem = null;
            if (!mMove)
            {
                mAltItem = sItemPool.obtain();
                mOnCloneCreated(mAltItem, mItem);
                mAltItem.onCloned();
                mAltItem.transform.position = mItem.transform.position;
                itemBeingDragged = mAltItem;
            }
            mScrollRect.enabled = false;
            base.OnBeginDrag();
        }

        public override void OnEndDrag()
        {
            mScrollRect.enabled = true;
            base.OnEndDrag();
            mAltItem = null;
        }
    }
}
