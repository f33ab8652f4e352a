using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// A tree node of saved data: children are saved under this group's key plus their ids. The
    /// group itself saves its number of children, read back by getLastChildAdded after load, so
    /// lists that grow at run time can be rebuilt.
    /// </summary>
    public class DataGroup : FunData
    {
        private List<FunData> mChildDatas = new List<FunData>();
        private int mLastChildAdded;

        public DataGroup(int pId) : base(pId)
        {
        }

        /// <summary>
        /// A root group: its key is pKey and its tree is saved through pSaver.
        /// </summary>
        public DataGroup(string pKey, OneKeyDataSaver pSaver) : base(pKey, pSaver)
        {
        }

        public static DataGroup create(int pId)
        {
            return new DataGroup(pId);
        }

        public T addData<T>(T pData) where T : FunData
        {
            pData.setParent(this);
            mChildDatas.Add(pData);
            return pData;
        }

        public List<FunData> getChildDatas()
        {
            return mChildDatas;
        }

        public int size()
        {
            return mChildDatas.Count;
        }

        public int getLastChildAdded()
        {
            return mLastChildAdded;
        }

        public bool containsId(int pId)
        {
            return indexOfId(pId) >= 0;
        }

        public T getDataById<T>(int pId) where T : FunData
        {
            int index = indexOfId(pId);
            return index >= 0 ? (T)mChildDatas[index] : null;
        }

        /// <summary>Null past the end: callers ask whether an entry exists (ArtifactView: index 0 of the myth list).</summary>
        public T getDataByIndex<T>(int pIndex) where T : FunData
        {
            return pIndex >= 0 && pIndex < mChildDatas.Count ? (T)mChildDatas[pIndex] : null;
        }

        public void deleteDataByIndex(int pIndex)
        {
            mChildDatas[pIndex].clearData();
            mChildDatas.RemoveAt(pIndex);
        }

        private int indexOfId(int pId)
        {
            for (int i = 0; i < mChildDatas.Count; i++)
            {
                if (mChildDatas[i].getId() == pId)
                    return i;
            }
            return -1;
        }

        public override void load()
        {
            string text = loadText();
            if (text != null)
                mLastChildAdded = int.Parse(text);
            for (int i = 0; i < mChildDatas.Count; i++)
                mChildDatas[i].load();
        }

        public override void postLoad()
        {
            for (int i = 0; i < mChildDatas.Count; i++)
                mChildDatas[i].postLoad();
        }

        public override void save()
        {
            OneKeyDataSaver saver = getDataSaver();
            if (saver == null)
                return;
            // The saver writes the device copy once, when the outermost group save ends.
            saver.beginBatch();
            try
            {
                for (int i = 0; i < mChildDatas.Count; i++)
                    mChildDatas[i].save();
                mLastChildAdded = mChildDatas.Count;
                saveText(mLastChildAdded.ToString());
            }
            finally
            {
                saver.endBatch();
            }
        }

        public override void resetData()
        {
            for (int i = 0; i < mChildDatas.Count; i++)
                mChildDatas[i].resetData();
        }

        /// <summary>
        /// Empties the group: every child is cleared and removed.
        /// </summary>
        public override void clearData()
        {
            for (int i = 0; i < mChildDatas.Count; i++)
                mChildDatas[i].clearData();
            mChildDatas.Clear();
            mLastChildAdded = 0;
            base.clearData();
        }
    }
}
