namespace ralderix
{
    /// <summary>
    /// One piece of saved data: an id inside its parent group. Its save key is the path of ids from
    /// the root group (e.g. "g0.3.1"); data outside a tree with a saver is kept in memory only.
    /// </summary>
    public class FunData
    {
        private int mId;
        private FunData mParent;
        private string mRootKey;
        private OneKeyDataSaver mSaver;

        public FunData(int pId)
        {
            mId = pId;
        }

        protected FunData(string pRootKey, OneKeyDataSaver pSaver)
        {
            mRootKey = pRootKey;
            mSaver = pSaver;
        }

        public int getId()
        {
            return mId;
        }

        internal void setParent(FunData pParent)
        {
            mParent = pParent;
        }

        public OneKeyDataSaver getDataSaver()
        {
            if (mSaver != null)
                return mSaver;
            return mParent != null ? mParent.getDataSaver() : null;
        }

        protected string getKey()
        {
            if (mRootKey != null)
                return mRootKey;
            return mParent.getKey() + "." + mId;
        }

        public virtual void load()
        {
        }

        public virtual void postLoad()
        {
        }

        public virtual void save()
        {
        }

        public virtual void resetData()
        {
        }

        /// <summary>
        /// Back to the default value, with the saved entry removed.
        /// </summary>
        public virtual void clearData()
        {
            resetData();
            OneKeyDataSaver saver = getDataSaver();
            if (saver != null)
                saver.deleteValue(getKey());
        }

        /// <summary>
        /// Writes the whole save to the device now.
        /// </summary>
        public void commit()
        {
            OneKeyDataSaver saver = getDataSaver();
            if (saver != null)
                saver.commit();
        }

        protected void saveText(string pText)
        {
            OneKeyDataSaver saver = getDataSaver();
            if (saver != null)
                saver.setValue(getKey(), pText);
        }

        /// <summary>
        /// The saved text, or null when nothing is saved under this key.
        /// </summary>
        protected string loadText()
        {
            OneKeyDataSaver saver = getDataSaver();
            return saver != null ? saver.getValue(getKey()) : null;
        }
    }
}
