/*
 * Turns a non-negative decimal string and a unit prefix into a normalized pair of significant
 * digits and a power of ten, so values written with different prefixes compare by value. The
 * constructor drops leading and trailing zeros and tracks the power of the first significant
 * digit. The operators compare that power first and the digits second.
 */
using System;
using System.Text;

using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    internal struct ComparableNumber
    {
        /// <summary>
        /// Significant digits with no leading or trailing zeros; empty for zero.
        /// </summary>
        private string digits;
        /// <summary>
        /// Power of ten of the first significant digit, prefix included.
        /// </summary>
        private int exponent;

        public static bool operator ==(ComparableNumber x, ComparableNumber y)
        {
            return x.exponent == y.exponent && x.digits == y.digits;
        }

        public static bool operator !=(ComparableNumber x, ComparableNumber y)
        {
            return !(x == y);
        }

        /// <summary>
        /// The leading digit is never zero, so a higher exponent always means a larger value; only
        /// equal exponents reach the digit-by-digit loop.
        /// </summary>
        public static bool operator <(ComparableNumber x, ComparableNumber y)
        {
            if (x.exponent < y.exponent)
            {
                return true;
            }

            if (x.exponent > y.exponent)
            {
                return false;
            }

            int i = x.digits.Length;
            int j = y.digits.Length;
            for (int k = 0; k < i && k < j; k++)
            {
                char c = x.digits[k];
                char d = y.digits[k];
                if (c < d)
                {
                    return true;
                }

                if (c > d)
                {
                    return false;
                }
            }

            // When one digit string is a prefix of the other, the longer one has extra nonzero
            // digits and is larger.
            return i < j;
        }

        public static bool operator >(ComparableNumber x, ComparableNumber y)
        {
            return y < x;
        }

        public bool Equals(ComparableNumber a)
        {
            return this == a;
        }

        public override bool Equals(object a)
        {
            return (!(a is ComparableNumber) ? false : this == (ComparableNumber)a);
        }

        /// <summary>
        /// Reads the same two fields as equality, so equal values hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return this.digits.GetHashCode() ^ this.exponent.GetHashCode();
        }

        public ComparableNumber(string a, IUnitPrefixInfo b)
        {
            StringBuilder sb;
            int i = 0;
            bool flag = true;
            sb = new StringBuilder();
            if (b == null)
            {
                throw new ArgumentNullException();
            }
            // Example: "12.5" with factor 1000 starts at 3, gains one for the second integer
            // digit, and ends as digits "125" with exponent 4, meaning 1.25e4.
            this.exponent = (int)System.Math.Log10(b.Factor);
            bool flag1 = false;
            while (i < a.Length)
            {
                if (!flag1)
                {
                    // Commas pass this check but match no branch below, so they are skipped before
                    // the decimal point.
                    if ((a[i] < '0' || a[i] > '9') && a[i] != ',' && a[i] != '.')
                    {
                        throw new ArgumentException();
                    }
                    if (flag && a[i] == '0')
                    {
                    }
                    else if (a[i] >= '0' && a[i] <= '9')
                    {
                        sb.Append(a[i]);
                        if (flag)
                        {
                            flag = false;
                        }
                        else
                        {
                            this.exponent = this.exponent + 1;
                        }
                    }
                    else if (a[i] == '.')
                    {
                        flag1 = true;
                    }
                }
                else
                {
                    // After the point only digits are accepted, so a second point or a comma
                    // throws.
                    if (a[i] < '0' || a[i] > '9')
                    {
                        throw new ArgumentException();
                    }
                    // Example: "0.05" steps the exponent to -1 on the zero and -2 on the five,
                    // leaving digits "5".
                    if (flag && a[i] == '0')
                    {
                        this.exponent = this.exponent - 1;
                    }
                    else
                    {
                        sb.Append(a[i]);
                        if (flag)
                        {
                            this.exponent = this.exponent - 1;
                            flag = false;
                        }
                    }
                }
                i++;
            }
            // The first kept digit is never zero, so this loop stops before the builder empties.
            if (sb.Length > 0 && sb[sb.Length - 1] == '0')
            {
                while (sb[sb.Length - 1] == '0')
                {
                    sb.Remove(sb.Length - 1, 1);
                }
            }
            this.digits = sb.ToString();
            // Zero has no significant digit, so it takes the lowest exponent and ranks below
            // every positive value whatever its prefix or notation.
            if (sb.Length == 0)
            {
                this.exponent = int.MinValue;
            }
        }
    }
}
