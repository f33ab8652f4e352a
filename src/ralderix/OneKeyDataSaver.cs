using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// The whole save as one key/value map, stored as one text (JSON {data:[{key,value}]}) under one
    /// key of the device storage. Every change is written to the storage right away (once per
    /// group save); commit flushes the storage to disk.
    /// </summary>
    public class OneKeyDataSaver
    {
        private string mKey;
        private PrefFileData mStorage;
        private Dictionary<string, string> mValues = new Dictionary<string, string>();
        private int mBatchDepth;
        private bool mChanged;

        private OneKeyDataSaver(string pKey, PrefFileData pStorage)
        {
            mKey = pKey;
            mStorage = pStorage;
        }

        public static OneKeyDataSaver create(string pKey, PrefFileData pStorage)
        {
            OneKeyDataSaver saver = new OneKeyDataSaver(pKey, pStorage);
            saver.loadTextContent();
            return saver;
        }

        /// <summary>
        /// The whole save as text, in the form JsonUtility gives for a SaveKeyValueList (written
        /// here directly, as it is rewritten on every change); empty when nothing is saved.
        /// </summary>
        public string getFullDataContent()
        {
            if (mValues.Count == 0)
                return string.Empty;
            StringBuilder builder = new StringBuilder("{\"data\":[");
            bool first = true;
            foreach (KeyValuePair<string, string> pair in mValues)
            {
                builder.Append(first ? "{\"key\":" : ",{\"key\":");
                appendJsonString(builder, pair.Key);
                builder.Append(",\"value\":");
                appendJsonString(builder, pair.Value);
                builder.Append('}');
                first = false;
            }
            return builder.Append("]}").ToString();
        }

        /// <summary>
        /// Writes the entries of a full save text over the current ones and stores the result;
        /// entries the text lacks are kept (clearData first to drop them).
        /// </summary>
        public void saveTextContent(string pContent)
        {
            foreach (SaveKeyValue pair in parse(pContent))
                mValues[pair.key] = pair.value;
            store();
        }

        /// <summary>
        /// Replaces the map with what the device storage holds.
        /// </summary>
        public void loadTextContent()
        {
            mValues.Clear();
            foreach (SaveKeyValue pair in parse(mStorage.loadText(mKey)))
                mValues[pair.key] = pair.value;
            mChanged = false;
            RLog.log("save '" + mKey + "' loaded: " + mValues.Count + " entries");
        }

        public void clearData()
        {
            mValues.Clear();
            mChanged = false;
            mStorage.deleteText(mKey);
            RLog.log("save '" + mKey + "' cleared");
        }

        public void commit()
        {
            mStorage.commit();
        }

        internal string getValue(string pKey)
        {
            string value;
            return mValues.TryGetValue(pKey, out value) ? value : null;
        }

        internal void setValue(string pKey, string pValue)
        {
            mValues[pKey] = pValue;
            onChanged();
        }

        internal void deleteValue(string pKey)
        {
            if (mValues.Remove(pKey))
                onChanged();
        }

        internal void beginBatch()
        {
            mBatchDepth++;
        }

        internal void endBatch()
        {
            mBatchDepth--;
            if (mBatchDepth == 0 && mChanged)
                store();
        }

        private void onChanged()
        {
            mChanged = true;
            if (mBatchDepth == 0)
                store();
        }

        private void store()
        {
            mChanged = false;
            mStorage.saveText(mKey, getFullDataContent());
        }

        private static void appendJsonString(StringBuilder pBuilder, string pText)
        {
            pBuilder.Append('"');
            foreach (char c in pText)
            {
                if (c == '"' || c == '\\')
                    pBuilder.Append('\\').Append(c);
                else if (c < ' ')
                    pBuilder.Append("\\u").Append(((int)c).ToString("x4"));
                else
                    pBuilder.Append(c);
            }
            pBuilder.Append('"');
        }

        private static List<SaveKeyValue> parse(string pContent)
        {
            if (string.IsNullOrEmpty(pContent))
                return new List<SaveKeyValue>();
            return JsonUtility.FromJson<SaveKeyValueList>(pContent).data;
        }
    }
}
