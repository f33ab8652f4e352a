/*
 * Keeps one saved value per id in memory and turns it to and from text with the two converters
 * each subclass hands to the base constructor. save writes the current value's text through
 * saveText. load replaces the memory copy only when loadText gives non-null text, so a missing
 * entry keeps the default or whatever setValue put there. resetData restores the construction
 * default without writing anything. SavedText gives the number types invariant-culture texts, so
 * text saved under one locale parses back under any other.
 */
using System;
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
        /// <summary>
        /// The two converters must undo each other for every stored value, because load runs
        /// mFromText on exactly what save wrote with mToText.
        /// </summary>
        private Func<T, string> mToText;
        private Func<string, T> mFromText;

        protected ValueData(int pId, T pDefault, Func<T, string> pToText, Func<string, T> pFromText) : base(pId)
        {
            mValue = pDefault;
            mDefault = pDefault;
            mToText = pToText;
            mFromText = pFromText;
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
            saveText(mToText(mValue));
        }

        public override void load()
        {
            string text = loadText();
            // A null text leaves mValue as it is. For the number types, malformed text makes Parse
            // throw FormatException before the assignment, so the old value also stays.
            if (text != null)
                mValue = mFromText(text);
        }

        public override void resetData()
        {
            // Only the memory copy changes; the saved text stays until save runs again.
            mValue = mDefault;
        }
    }

    /// <summary>
    /// The text forms of saved numbers, shared by the value and the array data.
    /// </summary>
    internal static class SavedText
    {
        public static string fromInt(int pValue)
        {
            return pValue.ToString(CultureInfo.InvariantCulture);
        }

        public static int toInt(string pText)
        {
            return int.Parse(pText, CultureInfo.InvariantCulture);
        }

        public static string fromLong(long pValue)
        {
            return pValue.ToString(CultureInfo.InvariantCulture);
        }

        public static long toLong(string pText)
        {
            return long.Parse(pText, CultureInfo.InvariantCulture);
        }

        public static string fromFloat(float pValue)
        {
            // "R" round-trips, so 0.1f saves as "0.1" and parses back to the identical float. The
            // invariant culture always writes '.', where a German culture would write "0,1" and
            // fail to parse elsewhere.
            return pValue.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float toFloat(string pText)
        {
            return float.Parse(pText, CultureInfo.InvariantCulture);
        }
    }

    public class IntegerData : ValueData<int>
    {
        public IntegerData(int pId, int pDefault = 0) : base(pId, pDefault, SavedText.fromInt, SavedText.toInt)
        {
        }

        public static IntegerData create(int pId, int pDefault = 0)
        {
            return new IntegerData(pId, pDefault);
        }

        public void addValue(int pValue)
        {
            // In the default unchecked context a sum past the int range wraps, e.g. 2147483647 + 1
            // gives -2147483648.
            setValue(getValue() + pValue);
        }
    }

    public class LongData : ValueData<long>
    {
        public LongData(int pId, long pDefault = 0) : base(pId, pDefault, SavedText.fromLong, SavedText.toLong)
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
    }

    public class FloatData : ValueData<float>
    {
        public FloatData(int pId, float pDefault = 0) : base(pId, pDefault, SavedText.fromFloat, SavedText.toFloat)
        {
        }

        public static FloatData create(int pId, float pDefault = 0)
        {
            return new FloatData(pId, pDefault);
        }

        public void addValue(float pValue)
        {
            // Float addition rounds, so small steps on large totals are lost, e.g. 16777216f + 1
            // stays 16777216f.
            setValue(getValue() + pValue);
        }
    }

    public class BoolData : ValueData<bool>
    {
        /// <summary>
        /// Only the text "1" loads as true; any other text, "true" included, loads as false.
        /// </summary>
        public BoolData(int pId, bool pDefault = false) : base(pId, pDefault, pValue => pValue ? "1" : "0", pText => pText == "1")
        {
        }

        public static BoolData create(int pId, bool pDefault = false)
        {
            return new BoolData(pId, pDefault);
        }
    }

    public class StringData : ValueData<string>
    {
        /// <summary>
        /// A null value saves as empty text, so after a save and load it comes back as "".
        /// </summary>
        public StringData(int pId, string pDefault = "") : base(pId, pDefault, pValue => pValue ?? string.Empty, pText => pText)
        {
        }

        public static StringData create(int pId, string pDefault = "")
        {
            return new StringData(pId, pDefault);
        }
    }
}
