using System;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Object pool: obtain hands out a free item or makes a new one with the creator; free takes
    /// an item back (a component item's GameObject is deactivated).
    /// </summary>
    public class Pool<T> where T : class
    {
        private readonly Func<Pool<T>, T> mCreator;
        private readonly Stack<T> mFree = new Stack<T>();
        private readonly HashSet<T> mUsed = new HashSet<T>();
        private Action<Pool<T>, T> mOnObtain;

        private Pool(Func<Pool<T>, T> pCreator)
        {
            mCreator = pCreator;
        }

        public static Pool<T> create(Func<Pool<T>, T> pCreator)
        {
            return new Pool<T>(pCreator);
        }

        /// <summary>
        /// Called with every item handed out by obtain.
        /// </summary>
        public void setOnObtainListener(Action<Pool<T>, T> pListener)
        {
            mOnObtain = pListener;
        }

        public T obtain()
        {
            T item = mFree.Count > 0 ? mFree.Pop() : mCreator(this);
            mUsed.Add(item);
            if (mOnObtain != null)
            {
                mOnObtain(this, item);
            }
            return item;
        }

        /// <summary>
        /// False when the item was not handed out by this pool (or is already free).
        /// </summary>
        public bool free(T pItem)
        {
            if (!mUsed.Remove(pItem))
            {
                return false;
            }
            var component = pItem as Component;
            if (component != null)
            {
                component.gameObject.SetActive(false);
            }
            mFree.Push(pItem);
            return true;
        }
    }
}
