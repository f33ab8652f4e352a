using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ralderix
{
    /// <summary>
    /// A place that holds one DragableItem. Dropping the dragged item here equips it; an item
    /// already here goes to the dragged item's old slot, or back to the drag pool.
    /// </summary>
    public class Slot<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler where T : DragableItem
    {
        /// <summary>
        /// The slot under the pointer while an item is dragged, or null.
        /// </summary>
        public static Slot<T> hoveredSlot { get; private set; }

        private T mItem;
        private Action<Slot<T>, T, bool> mOnSlotItemChanged;

        public T getCurrentItem()
        {
            return mItem;
        }

        /// <summary>
        /// Called with (slot, item, true) when an item is equipped here and (slot, item, false)
        /// when it leaves.
        /// </summary>
        public void setOnSlotItemChanged(Action<Slot<T>, T, bool> pListener)
        {
            mOnSlotItemChanged = pListener;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (MyDragHandeler<T>.itemBeingDragged != null)
            {
                hoveredSlot = this;
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (hoveredSlot == this)
            {
                hoveredSlot = null;
            }
        }

        /// <summary>
        /// Equips MyDragHandeler.itemBeingDragged here and ends the drag.
        /// </summary>
        public virtual void OnDrop()
        {
            T item = MyDragHandeler<T>.itemBeingDragged;
            MyDragHandeler<T>.itemBeingDragged = null;
            hoveredSlot = null;
            if (item == null || item == mItem)
            {
                return;
            }
            Slot<T> from = item.slot as Slot<T>;
            if (from != null)
            {
                from.unEquipItem();
            }
            T previous = mItem;
            if (previous != null)
            {
                unEquipItem();
                if (from != null)
                {
                    from.equipItem(previous);
                }
                else
                {
                    MyDragHandeler<T>.freeItem(previous);
                }
            }
            equipItem(item);
        }

        public void equipItem(T pItem)
        {
            mItem = pItem;
            pItem.slot = this;
            pItem.transform.SetParent(transform, false);
            pItem.transform.localPosition = Vector3.zero;
            pItem.setDragging(false);
            pItem.setEquipped(true);
            if (mOnSlotItemChanged != null)
            {
                mOnSlotItemChanged(this, pItem, true);
            }
        }

        public void unEquipItem()
        {
            T item = mItem;
            if (item == null)
            {
                return;
            }
            mItem = null;
            item.slot = null;
            item.setEquipped(false);
            if (mOnSlotItemChanged != null)
            {
                mOnSlotItemChanged(this, item, false);
            }
        }
    }
}
