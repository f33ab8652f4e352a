/*
 * Keeps a list of values for a FunData record and converts it to saved text and back with two
 * converters that the subclasses pass in. load and resetData capture the list as it stands, once,
 * as the initial content, so values added before the first of those calls are what resetData
 * brings back.
 */
using System;
using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// A saved list of values, stored as one comma-separated text. Reads past the end give the
    /// default value; writes past the end fill the gap with it. resetData restores the content the
    /// list had when it was first loaded or reset (what its owner put in at construction).
    /// </summary>
    public abstract class ArrayData<T> : FunData
    {
        private List<T> mValues = new List<T>();
        /// <summary>
        /// Null until the first load or resetData, then fixed for the life of the object.
        /// </summary>
        private List<T> mInitialValues;
        private T mDefaultValue;
        private Func<T, string> mToText;
        private Func<string, T> mFromText;

        protected ArrayData(int pId, T pDefaultValue, Func<T, string> pToText, Func<string, T> pFromText) : base(pId)
        {
            mDefaultValue = pDefaultValue;
            mToText = pToText;
            mFromText = pFromText;
        }

        public void addValue(T pValue)
        {
            mValues.Add(pValue);
        }

        public void clearValue()
        {
            mValues.Clear();
        }

        public int getTotalValues()
        {
            return mValues.Count;
        }

        public int getIndexOf(T pValue)
        {
            return mValues.IndexOf(pValue);
        }

        public T getValueAt(int pIndex)
        {
            return pIndex >= 0 && pIndex < mValues.Count ? mValues[pIndex] : mDefaultValue;
        }

        public void setValueAt(int pIndex, T pValue)
        {
            // Pads with the default up to pIndex: with [5] and default 0, setValueAt(3, 9) gives
            // [5, 0, 0, 9]. pIndex must not be negative.
            while (mValues.Count <= pIndex)
                mValues.Add(mDefaultValue);
            mValues[pIndex] = pValue;
        }

        public List<T> listValues()
        {
            // A copy, so callers can't change the stored list through it.
            return new List<T>(mValues);
        }

        public override void save()
        {
            string[] parts = new string[mValues.Count];
            for (int i = 0; i < parts.Length; i++)
                parts[i] = mToText(mValues[i]);
            // An empty list saves as empty text, which load reads back as an empty list.
            saveText(string.Join(",", parts));
        }

        public override void load()
        {
            // Runs before the saved text replaces the list, so the captured content is what the
            // owner set up before loading.
            keepInitialValues();
            string text = loadText();
            if (text == null)
                return;
            mValues.Clear();
            // Needed because splitting empty text yields one empty part, which would become one
            // element.
            if (text.Length == 0)
                return;
            foreach (string part in text.Split(','))
                mValues.Add(mFromText(part));
        }

        public override void resetData()
        {
            keepInitialValues();
            mValues.Clear();
            // AddRange copies the elements, so later edits leave the initial content as it was.
            mValues.AddRange(mInitialValues);
        }

        private void keepInitialValues()
        {
            if (mInitialValues == null)
                mInitialValues = new List<T>(mValues);
        }
    }

    public class IntArrayString : ArrayData<int>
    {
        /// <summary>
        /// SavedText.fromInt turns a value into text and SavedText.toInt reads it back, matching
        /// the base parameter order.
        /// </summary>
        public IntArrayString(int pId, int pDefaultValue = 0) : base(pId, pDefaultValue, SavedText.fromInt, SavedText.toInt)
        {
        }

        public static IntArrayString create(int pId, int pDefaultValue = 0)
        {
            return new IntArrayString(pId, pDefaultValue);
        }
    }

    public class FloatArrayString : ArrayData<float>
    {
        public FloatArrayString(int pId, float pDefaultValue = 0) : base(pId, pDefaultValue, SavedText.fromFloat, SavedText.toFloat)
        {
        }

        public static FloatArrayString create(int pId, float pDefaultValue = 0)
        {
            return new FloatArrayString(pId, pDefaultValue);
        }
    }
}
