using System.Globalization;

namespace ralderix
{
    /// <summary>
    /// One saved value, stored as text. setValue changes only the memory copy; save writes it to
    /// the saver.
    /// </summary>
    public abstract class ValueData<T> : FunData
    {
        private T mValue;
        private T mDefault;

        protected ValueData(int pId, T pDefault) : base(pId)
        {
            mValue = pDefault;
            mDefault = pDefault;
        }

        public T getValue()
        {
            return mValue;
        }

        public void setValue(T pValue)
        {
            mValue = pValue;
        }

        public override void save()
        {
            saveText(toText(mValue));
        }

        public override void load()
        {
            string text = loadText();
            if (text != null)
                mValue = fromText(text);
        }

        public override void resetData()
        {
            mValue = mDefault;
        }

        protected abstract string toText(T pValue);

        protected abstract T fromText(string pText);
    }

    public class IntegerData : ValueData<int>
    {
        public IntegerData(int pId, int pDefault = 0) : base(pId, pDefault)
        {
        }

        public static IntegerData create(int pId, int pDefault = 0)
        {
            return new IntegerData(pId, pDefault);
        }

        public void addValue(int pValue)
        {
            setValue(getValue() + pValue);
        }

        protected override string toText(int pValue)
        {
            return pValue.ToString(CultureInfo.InvariantCulture);
        }

        protected override int fromText(string pText)
        {
            return int.Parse(pText, CultureInfo.InvariantCulture);
        }
    }

    public class LongData : ValueData<long>
    {
        public LongData(int pId, long pDefault = 0) : base(pId, pDefault)
        {
        }

        public static LongData create(int pId, long pDefault = 0)
        {
            return new LongData(pId, pDefault);
        }

        public void addValue(long pValue)
        {
            setValue(getValue() + pValue);
        }

        protected override string toText(long pValue)
        {
            return pValue.ToString(CultureInfo.InvariantCulture);
        }

        protected override long fromText(string pText)
        {
            return long.Parse(pText, CultureInfo.InvariantCulture);
        }
    }

    public class FloatData : ValueData<float>
    {
        public FloatData(int pId, float pDefault = 0) : base(pId, pDefault)
        {
        }

        public static FloatData create(int pId, float pDefault = 0)
        {
            return new FloatData(pId, pDefault);
        }

        public void addValue(float pValue)
        {
            setValue(getValue() + pValue);
        }

        protected override string toText(float pValue)
        {
            return pValue.ToString("R", CultureInfo.InvariantCulture);
        }

        protected override float fromText(string pText)
        {
            return float.Parse(pText, CultureInfo.InvariantCulture);
        }
    }

    public class BoolData : ValueData<bool>
    {
        public BoolData(int pId, bool pDefault = false) : base(pId, pDefault)
        {
        }

        public static BoolData create(int pId, bool pDefault = false)
        {
            return new BoolData(pId, pDefault);
        }

        protected override string toText(bool pValue)
        {
            return pValue ? "1" : "0";
        }

        protected override bool fromText(string pText)
        {
            return pText == "1";
        }
    }

    public class StringData : ValueData<string>
    {
        public StringData(int pId, string pDefault = "") : base(pId, pDefault)
        {
        }

        public static StringData create(int pId, string pDefault = "")
        {
            return new StringData(pId, pDefault);
        }

        protected override string toText(string pValue)
        {
            return pValue ?? string.Empty;
        }

        protected override string fromText(string pText)
        {
            return pText;
        }
    }
}
