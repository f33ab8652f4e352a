/*
 * Shows a long vertical list of objective rows using only a small pool of ObjectiveProgress items:
 * enough to fill the mask plus mNumBuffer extra. On each scrollbar change, the pooled rows are
 * moved and rebound to the data indices now in view. Rows are laid out downward from mStartPos in
 * steps of mPrefabSize. setParentPanel must run before setUp, which reads the prefab size through
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
    public class ObjectiveScrollview : MonoBehaviour
    {
        [SerializeField] private ScrollRect mScrollRect;

        [SerializeField] private List<ObjectiveProgress> listItems = new List<ObjectiveProgress>();

        [SerializeField] private RectTransform mContainer;
        [SerializeField] private RectTransform mMaskRT;

        [SerializeField] private int mNum;
        [SerializeField] private int mSpacing;
        private int mNumBuffer = 2;

        private int mNumVisible;

        private float mContainerHalfSize;
        private float mPrefabSize;
        private int mNumItems;

        /// <summary>
        /// Keyed by each row's RectTransform instance id. Element 0 holds the data index the row
        /// currently shows, and element 1 holds its slot in the pool.
        /// </summary>
        private Dictionary<int, int[]> mItemDict = new Dictionary<int, int[]>();

        private Vector3 mStartPos;
        private Vector3 mOffsetVec;
        private RectTransform mPrefabRT;

        private ObjectivePanel mObjectivePanel;
        private int mDataType;

        private List<RectTransform> mListItemsRect = new List<RectTransform>();


        void Awake()
        {
            mScrollRect.verticalScrollbar.onValueChanged.AddListener(onVerticalScrollbarValueChanged);
        }

        void Start()
        {

        }

        public void setParentPanel(ObjectivePanel pObjectivePanel)
        {
            this.mObjectivePanel = pObjectivePanel;
            if (mPrefabRT == null)
            {
                mPrefabRT = mObjectivePanel.getRootPrefab().GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Sizes the container for pGridSize rows, e.g. a row height of 100 with spacing 10 and 20
        /// rows gives a container 2200 high, then fills the pool.
        /// </summary>
        public void setUp(int pDataType, int pGridSize)
        {
            mDataType = pDataType;
            this.mNum = pGridSize;
            mContainer.anchoredPosition3D = Vector3.zero;
            Vector2 size = mPrefabRT.rect.size;
            mPrefabSize = size.y + mSpacing;
            mContainer.sizeDelta = new Vector2(size.x, mPrefabSize * mNum);
            mContainerHalfSize = mContainer.rect.size.y * 0.5f;
            // Number of rows that fit in the mask, rounded up: a 600-high mask with 110 per row
            // gives 6.
            mNumVisible = Mathf.CeilToInt(mMaskRT.rect.size.y / mPrefabSize);
            mOffsetVec = Vector3.down;
            // Centre of the first row: half a row height below the container's top edge.
            mStartPos = mContainer.anchoredPosition3D - mOffsetVec * mContainerHalfSize + mOffsetVec * size.y * 0.5f;
            mNumItems = Mathf.Min(mNum, mNumVisible + mNumBuffer);
            mItemDict = new Dictionary<int, int[]>();
            listItems.Free();
            for (int i = 0; i < mNumItems; i++)
            {
                ObjectiveProgress quest = listItems.Obtain(mContainer);
                RectTransform rt = quest.GetComponent<RectTransform>();
                rt.anchoredPosition3D = mStartPos + mOffsetVec * i * mPrefabSize;
                mListItemsRect.Add(rt);
                mItemDict.Add(rt.GetInstanceID(), new int[] { i, i });
                quest.setUp(mObjectivePanel);
                quest.SetInfo(i, mDataType, true);
                quest.SetActive(true);
            }

            // Moves the container down by half its height less half the mask's height, e.g. 800
            // for a 2200 container and a 600 mask.
            mContainer.anchoredPosition3D += mOffsetVec * (mContainerHalfSize - mMaskRT.rect.size.y * 0.5f);
        }


        private void onVerticalScrollbarValueChanged(float pNormalPos)
        {
            // Inverts the scrollbar value so that 0 means the top of the list.
            pNormalPos = 1f - pNormalPos;
            // First visible data index minus the buffer: with 20 rows, 6 visible and a value of
            // 0.5, ceil(0.5 × 14) = 7, so itemIndex is 5.
            int iStart = Mathf.CeilToInt(pNormalPos * (mNum - mNumVisible));
            int itemIndex = Mathf.Max(0, iStart - mNumBuffer);
            // Starting at slot itemIndex mod mNumItems and wrapping around keeps each slot i on
            // data indices equal to i modulo mNumItems. With 8 pooled items in the example, slots
            // 5 to 7 take indices 5 to 7 and slots 0 to 4 take 8 to 12, so rows that already hold
            // their index skip rebinding in SetInfo.
            int changedIndex = (itemIndex) % mNumItems;
            int dataIndex = itemIndex;
            for (int i = changedIndex; i < mNumItems; i++)
            {
                moveItemByIndex(mListItemsRect[i], dataIndex);
                listItems[i].SetInfo(dataIndex, mDataType);
                dataIndex++;
            }

            for (int i = 0; i < changedIndex; i++)
            {
                moveItemByIndex(mListItemsRect[i], dataIndex);
                listItems[i].SetInfo(dataIndex, mDataType);
                dataIndex++;
            }
        }

        private void moveItemByIndex(RectTransform item, int index)
        {
            int instanceID = item.GetInstanceID();
            mItemDict[instanceID][0] = index;
            item.anchoredPosition3D = mStartPos + mOffsetVec * index * mPrefabSize;
        }

        public void setTarget(int pTargetIndex)
        {
            CoroutineUtil.StartCoroutine(iETargetTo(pTargetIndex));
        }

        /// <summary>
        /// Waits one frame, then scrolls so pTargetIndex sits at the matching fraction of the list
        /// and refreshes the rows directly. For indices above 3 it also sets the content's y to
        /// (pTargetIndex + 1) row heights plus 175.
        /// </summary>
        private IEnumerator iETargetTo(int pTargetIndex)
        {
            yield return null;
            float normalize = pTargetIndex / (float)mNum;
            mScrollRect.verticalNormalizedPosition = 1f - normalize;
            onVerticalScrollbarValueChanged(1f - normalize);
            if (pTargetIndex > 3)
            {
                float posY = mPrefabRT.rect.height * (pTargetIndex + 1) + 175f;
                mScrollRect.content.SetY(posY);
            }
        }
    }
}
