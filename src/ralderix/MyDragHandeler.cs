using UnityEngine;
using UnityEngine.EventSystems;

namespace ralderix
{
    /// <summary>
    /// Drags its item while the pointer is held on it: press starts the drag (if the item allows
    /// it), the item follows the pointer on the drag layer, release drops it on the hovered Slot.
    /// An item dropped nowhere goes back to its slot, or to the pool when it had none.
    /// </summary>
    public class MyDragHandeler<T> : MonoBehaviour, IPointerDownHandler, IPointerUpHandler where T : DragableItem
    {
        /// <summary>
        /// The item being dragged (or about to be dropped), or null.
        /// </summary>
        public static T itemBeingDragged;

        /// <summary>
        /// Pool of the copies dragged out of lists; freeItem returns items to it.
        /// </summary>
        protected static Pool<T> sItemPool;

        protected T mItem;
        protected Camera mCamera;
        protected Transform mDragLayer;
        private bool mDragging;

        public static void freeItem(T pItem)
        {
            pItem.setDragging(false);
            sItemPool.free(pItem);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (mItem != null && mItem.isDragEnabled())
            {
                OnBeginDrag();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (mDragging)
            {
                OnEndDrag();
            }
        }

        public virtual void OnBeginDrag()
        {
            mDragging = true;
            if (itemBeingDragged == null)
            {
                itemBeingDragged = mItem;
            }
            itemBeingDragged.setDragging(true);
            itemBeingDragged.transform.SetParent(mDragLayer, true);
        }

        protected virtual void Update()
        {
            if (mDragging && itemBeingDragged != null)
            {
                Vector3 pointer = mCamera.ScreenToWorldPoint(Input.mousePosition);
                pointer.z = itemBeingDragged.transform.position.z;
                itemBeingDragged.transform.position = pointer;
            }
        }

        public virtual void OnEndDrag()
        {
            mDragging = false;
            T item = itemBeingDragged;
            if (item == null)
            {
                return;
            }
            Slot<T> target = Slot<T>.hoveredSlot;
            if (target != null)
            {
                target.OnDrop();
                return;
            }
            itemBeingDragged = null;
            Slot<T> home = item.slot as Slot<T>;
            if (home != null)
            {
                home.equipItem(item);
            }
            else
            {
                freeItem(item);
            }
        }
    }
}
