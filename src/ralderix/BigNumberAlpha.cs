/*
 * Stores a signed number as a double and a power of ten, and does arithmetic, comparison,
 * conversion and formatting on that pair. The constructors and arithmetic methods pass their raw
 * result through set, which picks the plain or mantissa form; addSigned first lines up two
 * operands by shifting the one with the smaller power. splitDigits expands the pair into decimal
 * digit strings for GetString and, for plain values, GetKKKString. The binary operators work on a
 * copy or on a new instance, so their operands stay unchanged.
 */
using System;
using System.Globalization;
using System.Text;

namespace ralderix
{
    /// <summary>
    /// A number of any size for gold, HP and damage: readableValue * 10^pow. Below 10^15 the value
    /// is a plain double with pow 0, so whole amounts stay exact; from 10^15 up readableValue is
    /// kept in [1, 10). Add, Subtract, Multiply, Divide and Clear change this instance; the operators
    /// and Pow return new ones. ToString and GetString give every digit and parse back exactly.
    /// </summary>
    public class BigNumberAlpha
    {
        /// <summary>
        /// set compares the decimal exponent against this, and the string constructor compares the
        /// count of whole digits.
        /// </summary>
        private const int PLAIN_DIGITS = 15;

        private double mValue;
        /// <summary>
        /// 0 for plain values; otherwise 15 or more.
        /// </summary>
        private int mPow;

        public BigNumberAlpha()
        {
        }

        public BigNumberAlpha(long pValue)
        {
            set(pValue, 0);
        }

        public BigNumberAlpha(float pValue)
        {
            set(pValue, 0);
        }

        public BigNumberAlpha(double pReadableValue, int pPow)
        {
            set(pReadableValue, pPow);
        }

        /// <summary>
        /// Reads a plain decimal text, with or without thousands commas; empty text is 0.
        /// </summary>
        public BigNumberAlpha(string pValue)
        {
            if (string.IsNullOrEmpty(pValue))
                return;
            // Commas and surrounding spaces go, the sign is taken off and put back at the end, and
            // leading zeros are dropped only to count the whole digits.
            string text = pValue.Replace(",", string.Empty).Trim();
            bool negative = text.StartsWith("-");
            if (negative)
                text = text.Substring(1);
            int dot = text.IndexOf('.');
            string intPart = (dot < 0 ? text : text.Substring(0, dot)).TrimStart('0');
            double value;
            int pow = 0;
            // Up to 15 whole digits parse directly, fraction included.
            if (intPart.Length <= PLAIN_DIGITS)
            {
                value = double.Parse(text, CultureInfo.InvariantCulture);
            }
            else
            {
                // For "12,345,678,901,234,567" the digits are 17 long, so value is
                // 1.2345678901234567 and pow 16, which set keeps as mantissa and exponent.
                string digits = intPart + (dot < 0 ? string.Empty : text.Substring(dot + 1));
                // Digits after the 40th lie far past double precision and are dropped.
                if (digits.Length > 40)
                    digits = digits.Substring(0, 40);
                value = double.Parse(digits.Substring(0, 1) + "." + digits.Substring(1), CultureInfo.InvariantCulture);
                pow = intPart.Length - 1;
            }
            set(negative ? -value : value, pow);
        }

        /// <summary>
        /// Used by the operators and Pow so that this instance is not changed.
        /// </summary>
        private BigNumberAlpha copy()
        {
            BigNumberAlpha result = new BigNumberAlpha();
            result.mValue = mValue;
            result.mPow = mPow;
            return result;
        }

        public static BigNumberAlpha One
        {
            // Each read builds a new instance, so Pow can change the One it gets in place without
            // touching any other caller's value.
            get { return new BigNumberAlpha(1L); }
        }

        public static BigNumberAlpha Two
        {
            get { return new BigNumberAlpha(2L); }
        }

        public static BigNumberAlpha Ten
        {
            get { return new BigNumberAlpha(10L); }
        }

        public static BigNumberAlpha OneHundred
        {
            get { return new BigNumberAlpha(100L); }
        }

        public static BigNumberAlpha Create(long pValue)
        {
            return new BigNumberAlpha(pValue);
        }

        public static BigNumberAlpha Create(float pValue)
        {
            return new BigNumberAlpha(pValue);
        }

        public static BigNumberAlpha Create(string pValue)
        {
            return new BigNumberAlpha(pValue);
        }

        public static BigNumberAlpha Max(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            // Returns one of the arguments itself, not a copy; on a tie, pA.
            return pA.CompareTo(pB) >= 0 ? pA : pB;
        }

        /// <summary>
        /// The leading part: the whole value below 10^15, otherwise the mantissa in [1, 10).
        /// </summary>
        public float readableValue
        {
            // Cast to float, so a plain 123456789 reads back as 123456792.
            get { return (float)mValue; }
        }

        public int pow
        {
            get { return mPow; }
        }

        public BigNumberAlpha Add(BigNumberAlpha pOther)
        {
            return addSigned(pOther, 1);
        }

        public BigNumberAlpha Subtract(BigNumberAlpha pOther)
        {
            return addSigned(pOther, -1);
        }

        public BigNumberAlpha Multiply(BigNumberAlpha pOther)
        {
            // Exponents are added as long, then set normalizes: 3 at 15 times 4 at 15 gives 12 at
            // 30, stored as 1.2 at 31; plain 10^8 times 10^8 gives 10^16, moved to mantissa 1 at
            // 16.
            return set(mValue * pOther.mValue, (long)mPow + pOther.mPow);
        }

        public BigNumberAlpha Divide(BigNumberAlpha pOther)
        {
            // A zero divisor gives an infinite or NaN value, which set keeps at pow 0.
            return set(mValue / pOther.mValue, (long)mPow - pOther.mPow);
        }

        public BigNumberAlpha Clear()
        {
            mValue = 0;
            mPow = 0;
            return this;
        }

        public BigNumberAlpha Pow(int pExponent)
        {
            // A negative exponent is the reciprocal of the positive power.
            if (pExponent < 0)
                return One.Divide(Pow(-pExponent));
            BigNumberAlpha result = One;
            // Squaring by bits: for 5 (binary 101) result takes x, factor becomes x² then x⁴, and
            // result ends as x·x⁴. The copy keeps this instance unchanged; exponent 0 returns One.
            BigNumberAlpha factor = copy();
            while (pExponent > 0)
            {
                if ((pExponent & 1) == 1)
                    result.Multiply(factor);
                pExponent >>= 1;
                if (pExponent > 0)
                    factor.Multiply(factor);
            }
            return result;
        }

        public int CompareTo(BigNumberAlpha pOther)
        {
            // Sign decides first; with equal signs a larger mPow means a larger size, since a
            // mantissa-form value is at least 10^15 and a plain one is below that. For negatives
            // the order flips: -2e20 at 20 against -5 at 0 returns -1.
            int sign = Math.Sign(mValue);
            int otherSign = Math.Sign(pOther.mValue);
            if (sign != otherSign)
                return sign.CompareTo(otherSign);
            if (mPow != pOther.mPow)
                return mPow > pOther.mPow ? sign : -sign;
            return mValue.CompareTo(pOther.mValue);
        }

        public int CompareTo(double pValue)
        {
            // Goes through set, so the double gets the same normal form before comparing.
            return CompareTo(new BigNumberAlpha(pValue, 0));
        }

        public int ToInt()
        {
            double value = toDouble();
            // Values past the int range saturate, including infinity from a huge pow; otherwise
            // the cast cuts the fraction toward zero.
            if (value >= int.MaxValue)
                return int.MaxValue;
            if (value <= int.MinValue)
                return int.MinValue;
            return (int)value;
        }

        public override string ToString()
        {
            return GetString(false);
        }

        /// <summary>
        /// Every digit, e.g. "1234567.5", or "1,234,567.5" with isCommaUsed.
        /// </summary>
        public string GetString(bool isCommaUsed)
        {
            string intPart;
            string fraction;
            bool negative = splitDigits(out intPart, out fraction);
            if (isCommaUsed)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < intPart.Length; i++)
                {
                    // A comma goes before each digit with a multiple of three digits after it:
                    // "1234567" gets commas before the 2 and the 5.
                    if (i > 0 && (intPart.Length - i) % 3 == 0)
                        builder.Append(',');
                    builder.Append(intPart[i]);
                }
                intPart = builder.ToString();
            }
            return (negative ? "-" : string.Empty) + intPart + (fraction.Length > 0 ? "." + fraction : string.Empty);
        }

        /// <summary>
        /// Short display with three significant digits and the game's units (as
        /// LogicGeneral.formatUnit): 999, 1.23K, 12.3M, 123B, 1.00T, then AA (16 digits), BB, … ZZ,
        /// AAA (94 digits). Below 1000 the whole part only.
        /// </summary>
        public string GetKKKString()
        {
            string digits;
            int length;
            bool negative = mValue < 0;
            // Plain values use their whole digits with the fraction dropped; mantissa values use
            // the mantissa digits with "00" added so there are at least three, and mPow + 1 as the
            // digit count.
            if (mPow == 0)
            {
                string fraction;
                splitDigits(out digits, out fraction);
                length = digits.Length;
            }
            else
            {
                digits = Math.Abs(mValue).ToString("R", CultureInfo.InvariantCulture).Replace(".", string.Empty) + "00";
                length = mPow + 1;
            }
            string sign = negative ? "-" : string.Empty;
            if (length <= 3)
                return sign + digits;
            // lead is the count of digits before the point: 1234567 has 7 digits, lead 1, text
            // "1.23", unit M. Digits are cut, not rounded, so 1239 shows 1.23K.
            int lead = (length - 1) % 3 + 1;
            string text = lead < 3 ? digits.Substring(0, lead) + "." + digits.Substring(lead, 3 - lead) : digits.Substring(0, 3);
            string unit;
            // Only mantissa values reach the letters. With 17 digits the letter index is (1 / 3) %
            // 26 = 0 and the count 1 / 78 + 2 = 2, so with lead 2 the text is "12.3AA".
            if (length > 15)
                unit = new string((char)('A' + (length - 16) / 3 % 26), (length - 16) / 78 + 2);
            else if (length > 12)
                unit = "T";
            else if (length > 9)
                unit = "B";
            else if (length > 6)
                unit = "M";
            else
                unit = "K";
            return sign + text + unit;
        }

        public static implicit operator BigNumberAlpha(int pValue)
        {
            // The int goes to the long constructor.
            return new BigNumberAlpha(pValue);
        }

        public static implicit operator float(BigNumberAlpha pValue)
        {
            // Values above float's range become infinity.
            return (float)pValue.toDouble();
        }

        public static BigNumberAlpha operator +(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return pA.copy().Add(pB);
        }

        public static BigNumberAlpha operator +(BigNumberAlpha pA, float pB)
        {
            return pA.copy().Add(new BigNumberAlpha(pB));
        }

        public static BigNumberAlpha operator -(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return pA.copy().Subtract(pB);
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return pA.copy().Multiply(pB);
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, float pB)
        {
            // 9.5 at 20 times 3 gives 28.5 at 20, which the constructor turns into 2.85 at 21.
            return new BigNumberAlpha(pA.mValue * pB, pA.mPow);
        }

        public static BigNumberAlpha operator *(float pA, BigNumberAlpha pB)
        {
            return pB * pA;
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, int pB)
        {
            return new BigNumberAlpha(pA.mValue * pB, pA.mPow);
        }

        public static BigNumberAlpha operator *(int pA, BigNumberAlpha pB)
        {
            return pB * pA;
        }

        public static BigNumberAlpha operator *(BigNumberAlpha pA, long pB)
        {
            return new BigNumberAlpha(pA.mValue * pB, pA.mPow);
        }

        public static BigNumberAlpha operator /(BigNumberAlpha pA, float pB)
        {
            return new BigNumberAlpha(pA.mValue / pB, pA.mPow);
        }

        public static BigNumberAlpha operator /(BigNumberAlpha pA, BigNumberAlpha pB)
        {
            return pA.copy().Divide(pB);
        }

        private BigNumberAlpha addSigned(BigNumberAlpha pOther, int pSign)
        {
            // The smaller-power operand is shifted down: 1.5 at 20 plus 5 at 18 adds 0.05 to give
            // 1.55 at 20.
            if (mPow >= pOther.mPow)
                return set(mValue + pSign * shift(pOther.mValue, pOther.mPow - mPow), mPow);
            // Plain 1000 plus 2 at 20 shifts 1000 down to 1e-17, which is lost against 2 in double
            // precision, leaving 2 at 20.
            return set(shift(mValue, mPow - pOther.mPow) + pSign * pOther.mValue, pOther.mPow);
        }

        /// <summary>
        /// pValue * 10^pPow, exact powers of ten up to 10^22.
        /// </summary>
        private static double shift(double pValue, long pPow)
        {
            if (pPow >= 0)
                return pValue * Math.Pow(10, pPow);
            // Math.Pow(10, 400) is infinity in double, so shifts that far down give 0 directly.
            return pPow < -400 ? 0 : pValue / Math.Pow(10, -pPow);
        }

        private BigNumberAlpha set(double pValue, long pPow)
        {
            if (pValue == 0 || double.IsNaN(pValue) || double.IsInfinity(pValue))
            {
                // Negative zero becomes 0; NaN and infinities are kept as they are, at pow 0.
                mValue = pValue == 0 ? 0 : pValue;
                mPow = 0;
                return this;
            }
            // Rounding in Log10 or the shift can leave the mantissa at 10 or below 1; the checks
            // below pull it back into [1, 10).
            int lead = (int)Math.Floor(Math.Log10(Math.Abs(pValue)));
            double mantissa = shift(pValue, -lead);
            long exponent = pPow + lead;
            if (Math.Abs(mantissa) >= 10)
            {
                mantissa /= 10;
                exponent++;
            }
            else if (Math.Abs(mantissa) < 1)
            {
                mantissa *= 10;
                exponent--;
            }
            if (exponent < PLAIN_DIGITS)
            {
                // The plain form is rebuilt from the original value, not the mantissa: set(123, 2)
                // has exponent 4 and stores 12300 at pow 0.
                mValue = shift(pValue, pPow);
                mPow = 0;
            }
            else
            {
                mValue = mantissa;
                mPow = (int)exponent;
            }
            return this;
        }

        private double toDouble()
        {
            // A pow above double's range gives infinity.
            return shift(mValue, mPow);
        }

        /// <summary>
        /// The plain decimal digits of the value, without sign; returns whether it is negative.
        /// </summary>
        private bool splitDigits(out string pIntPart, out string pFraction)
        {
            // The round-trip text can use E notation, such as "1E-05", whose exponent is folded
            // into the point position below.
            string text = mValue.ToString("R", CultureInfo.InvariantCulture);
            bool negative = text.StartsWith("-");
            if (negative)
                text = text.Substring(1);
            int exponent = mPow;
            int e = text.IndexOf('E');
            if (e >= 0)
            {
                exponent += int.Parse(text.Substring(e + 1), CultureInfo.InvariantCulture);
                text = text.Substring(0, e);
            }
            int dot = text.IndexOf('.');
            string digits = dot < 0 ? text : text.Remove(dot, 1);
            // point is where the decimal point falls in digits: 1.25 at pow 17 gives point 18, so
            // the whole part is "125" and 15 zeros; "1E-05" gives point -4, whole part "0" and
            // fraction "00001".
            int point = (dot < 0 ? text.Length : dot) + exponent;
            if (point <= 0)
            {
                pIntPart = "0";
                pFraction = new string('0', -point) + digits;
            }
            else if (point >= digits.Length)
            {
                pIntPart = digits + new string('0', point - digits.Length);
                pFraction = string.Empty;
            }
            else
            {
                pIntPart = digits.Substring(0, point);
                pFraction = digits.Substring(point);
            }
            // "0.5" yields a whole part of "0", which trims to empty and is put back as "0".
            pIntPart = pIntPart.TrimStart('0');
            if (pIntPart.Length == 0)
                pIntPart = "0";
            pFraction = pFraction.TrimEnd('0');
            return negative;
        }
    }
}
