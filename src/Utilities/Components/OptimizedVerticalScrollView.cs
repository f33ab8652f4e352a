using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Utilities.Components
{
    /// <summary>
    /// Vertical list that shows any number of rows with a few recycled items: the content is as
    /// tall as all rows, and the items are moved to and refilled for the rows in view.
    /// </summary>
    public class OptimizedVerticalScrollView : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect mScrollRect;
        [SerializeField]
        private OptimizedScrollItem mItemTemplate;
        [SerializeField]
        private float mItemHeight = 100f;
        [SerializeField]
        private int mVisibleItems = 8;

        private readonly List<OptimizedScrollItem> mItems = new List<OptimizedScrollItem>();
        private int mCount;
        private int mFirstIndex = -1;

        /// <summary>
        /// Sets the number of rows, scrolls to the top and fills the items from row 0.
        /// </summary>
        public void Initialize(int pCount)
        {
            mCount = pCount;
            mItemTemplate.gameObject.SetActive(false);
            int needed = Mathf.Min(pCount, mVisibleItems + 1);
            while (mItems.Count < needed)
            {
                mItems.Add(Instantiate(mItemTemplate, mScrollRect.content, false));
            }
            for (int i = 0; i < mItems.Count; i++)
            {
                mItems[i].gameObject.SetActive(i < needed);
            }
            RectTransform content = mScrollRect.content;
            content.sizeDelta = new Vector2(content.sizeDelta.x, pCount * mItemHeight);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0f);
            mFirstIndex = -1;
            placeItems();
        }

        /// <summary>
        /// The items in use.
        /// </summary>
        public List<OptimizedScrollItem> GetListItem()
        {
            return mItems.FindAll(item => item.gameObject.activeSelf);
        }

        private void Update()
        {
            placeItems();
        }

        private void placeItems()
        {
            int used = Mathf.Min(mCount, mVisibleItems + 1);
            int first = Mathf.Clamp(Mathf.FloorToInt(mScrollRect.content.anchoredPosition.y / mItemHeight), 0, Mathf.Max(0, mCount - used));
            if (first == mFirstIndex)
            {
                return;
            }
            mFirstIndex = first;
            for (int i = 0; i < used; i++)
            {
                OptimizedScrollItem item = mItems[i];
                Vector3 position = item.transform.localPosition;
                item.transform.localPosition = new Vector3(position.x, -(first + i) * mItemHeight, position.z);
                item.UpdateContent(first + i);
            }
        }
    }
}
