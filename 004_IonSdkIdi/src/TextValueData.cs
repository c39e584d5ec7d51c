/*
 * Wraps a string as an IValueData that supports only ordering against other text values. CompareTo
 * and CompareToAsync share the same ordinal logic, and the async form wraps its result in a
 * completed task. The range and two-value comparisons always report an evaluation error, and the
 * arithmetic members throw.
 */
using System;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    internal class TextValueData : IValueData
    {
        private readonly string text;

        public TextValueData(string text)
        {
            this.text = text;
            // A null text is kept but marks the data invalid. Comparisons still run on it.
            IsValid = text != null;
        }

        public bool IsValid { get; }

        public ValueDataCompareResult CompareTo(IValueData other)
        {
            // Any other IValueData type, including null, is reported as uncomparable rather than
            // throwing.
            if (!(other is TextValueData))
            {
                return ValueDataCompareResult.Uncomparable;
            }

            var otherData = ((TextValueData)other).text;
            // Ordinal comparison uses character codes and ignores culture and case. For example,
            // "B" sorts before "a" (66 < 97), so the result is Lesser.
            int comparison = string.CompareOrdinal(text, otherData);
            if (comparison == 0)
            {
                return ValueDataCompareResult.Equal;
            }

            return comparison < 0 ? ValueDataCompareResult.Lesser : ValueDataCompareResult.Greater;
        }

        /// <summary>
        /// Completes synchronously, and nothing is awaited.
        /// </summary>
        public Task<ValueDataCompareResult> CompareToAsync(IValueData other)
        {
            if (!(other is TextValueData))
            {
                return Task.FromResult(ValueDataCompareResult.Uncomparable);
            }

            var otherData = ((TextValueData)other).text;
            int comparison = string.CompareOrdinal(text, otherData);
            if (comparison == 0)
            {
                return Task.FromResult(ValueDataCompareResult.Equal);
            }

            return Task.FromResult(comparison < 0 ? ValueDataCompareResult.Lesser : ValueDataCompareResult.Greater);
        }

        public GeneralStatus CompareTo(IValueData value, IValueData from, IValueData to)
        {
            // Reports an error for every input instead of comparing.
            return GeneralStatus.Evaluationerror;
        }

        public GeneralStatus CompareTo(IValueData value, IValueData other)
        {
            return GeneralStatus.Evaluationerror;
        }

        public IValueData Multiply(IValueData a)
        {
            // Text has no arithmetic, so Multiply, Divide and CalculateSum all throw.
            throw new InvalidOperationException();
        }

        public IValueData Divide(IValueData a)
        {
            throw new InvalidOperationException();
        }

        public IValueData CalculateSum(IValueData value)
        {
            throw new InvalidOperationException();
        }

        public string ToText()
        {
            // Returns the wrapped text unchanged, which is null when the data is invalid.
            return text;
        }
    }
}
