/*
 * Parses strings such as ">12.5 kV" into a qualifier ('<', '>' or none), a minus flag, the
 * number's magnitude text and a unit plus unit prefix looked up in a shared repository, and then
 * compares and combines such values. From and FromAsync are the entry points: each builds an
 * instance from the text and then runs the sync or async parse, which differ only in which
 * repository they query. Divide, CalculateSum and Multiply re-parse the stored magnitudes as
 * invariant-culture doubles, reapply the sign and build a new instance via CreateFrom. CompareTo
 * and CompareToAsync order two values by sign, infinity, magnitude and qualifier, and the
 * three-argument CompareTo checks a value against a percentage tolerance band.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using System.Linq;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Each instance is filled once, by From, FromAsync or CreateFrom, and never changes
    /// afterwards; invalid input still yields an instance, with IsValid false.
    /// </summary>
    internal class NumberWithUnitValueData : IValueData
    {
        /// <summary>
        /// Unanchored, so the first position where it can match is used. Group 1 is an optional
        /// '&lt;' or '&gt;' (the named group inside it is numbered 5 and is not read), group 2 an
        /// optional minus, group 3 a run of digits, commas and dots, or else the literal "!=F",
        /// which is not captured. Then comes one optional space, and group 4 takes the rest as unit
        /// text.
        /// </summary>
        private static readonly Regex validationRegex = new Regex(@"((?<normal>>|<))?(-?)(?>(?:([0-9\,\.]+)|!=F))\u0020?(.*)", RegexOptions.Compiled);

        /// <summary>
        /// Number text that Parse and FromAsync compare against group 3 to set IsInfinite.
        /// </summary>
        private readonly string INF_TEXT = "NINF";

        /// <summary>
        /// Magnitude of the value without its minus sign, as captured by the regex or written by
        /// CreateFrom; null until parsed.
        /// </summary>
        private string number;
        /// <summary>
        /// Qualifier of the value; stays None unless group 1 captured '&lt;' or '&gt;'.
        /// </summary>
        private Sign sign;
        /// <summary>
        /// The raw input text; ToText returns it unchanged.
        /// </summary>
        private string text;

        /// <summary>
        /// Repository used by the async parse path, while Parse uses the sync one below, so both
        /// must hold the same unit and prefix data for the two paths to agree.
        /// </summary>
        private IInfoRepositoryAsync DataDisplayInfosAsync
        {
            get
            {
                return InfoRepositoryAsync.Default;
            }
        }

        private IInfoRepository DataDisplayInfos
        {
            get
            {
                return InfoRepository.Default;
            }
        }

        /// <summary>
        /// Splits unit text into a unit suffix and a prefix before it. Units are tried longest
        /// coded value first, so if both "Wh" and "h" exist, "kWh" matches "Wh" and leaves "k" as
        /// prefix text. Empty input yields the NONE unit and prefix, which are null if the lists
        /// lack them. The method returns null when no unit ends the text, or when prefix text
        /// remains but no prefix's coded value occurs in it.
        /// </summary>
        private Tuple<IUnitInfo, IUnitPrefixInfo> GetUnitAndPrefixInfo(string unitAndPrefixText)
        {
            if (string.IsNullOrEmpty(unitAndPrefixText))
            {
                var unitInfo = DataDisplayInfos.UnitInfoList.FirstOrDefault(x => x.Id == UnitId.NONE);
                var prefixInfo = DataDisplayInfos.UnitPrefixInfoList.FirstOrDefault(x => x.Id == UnitId.NONE);
                return new Tuple<IUnitInfo, IUnitPrefixInfo>(unitInfo, prefixInfo);
            }

            IUnitInfo unitInfo1 = DataDisplayInfos.UnitInfoList.OrderByDescending(cv => string.IsNullOrEmpty(cv.CodedValue) ? 0 : cv.CodedValue.Length).FirstOrDefault(mp => !string.IsNullOrEmpty(mp.CodedValue) && unitAndPrefixText.EndsWith(mp.CodedValue));

            if (unitInfo1 == null)
            {
                return null;
            }

            string prefixText = unitAndPrefixText.Substring(0, unitAndPrefixText.Length - unitInfo1.CodedValue.Length);

            IUnitPrefixInfo unitPrefixInfo = null;

            // With leftover prefix text, the first prefix in list order whose coded value is
            // contained in it wins, so list order decides between overlapping codes.
            unitPrefixInfo = string.IsNullOrEmpty(prefixText) ? DataDisplayInfos.UnitPrefixInfoList.FirstOrDefault(p => p.Id == UnitId.NONE) : (DataDisplayInfos.UnitPrefixInfoList.FirstOrDefault(p => !string.IsNullOrEmpty(p.CodedValue) && prefixText.Contains(p.CodedValue)));

            if (unitPrefixInfo == null)
            {
                return null;
            }
            
            return new Tuple<IUnitInfo, IUnitPrefixInfo>(unitInfo1, unitPrefixInfo);
        }

        /// <summary>
        /// Same algorithm as GetUnitAndPrefixInfo, but the data comes from the async repository;
        /// keep both in step.
        /// </summary>
        private async Task<Tuple<IUnitInfo, IUnitPrefixInfo>> GetUnitAndPrefixInfoAsync(string unitAndPrefixText)
        {
            if (string.IsNullOrEmpty(unitAndPrefixText))
            {
                var unitInfo = await DataDisplayInfosAsync.GetUnitInfoById(UnitId.NONE);
                var prefixInfo = await DataDisplayInfosAsync.GetUnitPrefixInfoById(UnitId.NONE);
                return new Tuple<IUnitInfo, IUnitPrefixInfo>(unitInfo, prefixInfo);
            }

            var allUnits = await DataDisplayInfosAsync.GetAllUnitInfos();
            IUnitInfo unitInfo1 = allUnits.OrderByDescending(cv => string.IsNullOrEmpty(cv.CodedValue) ? 0 : cv.CodedValue.Length).FirstOrDefault(mp => !string.IsNullOrEmpty(mp.CodedValue) && unitAndPrefixText.EndsWith(mp.CodedValue));
            
            if (unitInfo1 == null)
            {
                return null;
            }

            string prefixText = unitAndPrefixText.Substring(0, unitAndPrefixText.Length - unitInfo1.CodedValue.Length);

            IUnitPrefixInfo unitPrefixInfo = null;

            if (string.IsNullOrEmpty(prefixText))
            {
                unitPrefixInfo = await DataDisplayInfosAsync.GetUnitPrefixInfoById(UnitId.NONE);
            }
            else
            {
                var allPrefixesInfos = await DataDisplayInfosAsync.GetAllUnitPrefixInfos();
                unitPrefixInfo = allPrefixesInfos.FirstOrDefault(p => !string.IsNullOrEmpty(p.CodedValue) && prefixText.Contains(p.CodedValue));
            }

            if (unitPrefixInfo == null)
            {
                return null;
            }

            return new Tuple<IUnitInfo, IUnitPrefixInfo>(unitInfo1, unitPrefixInfo);
        }

        /// <summary>
        /// Orders two values whose magnitudes are equal by their qualifiers. For example "&lt;5"
        /// against "5" or "&gt;5" is Lesser, "&gt;5" against "5" or "&lt;5" is Greater, and "5"
        /// against "&lt;5" or "&gt;5" is Uncomparable, because the bounded value could lie on
        /// either side.
        /// </summary>
        private ValueDataCompareResult SignCompareEqualValue(Sign baseSign, Sign comparedToSign)
        {
            if (baseSign == comparedToSign)
            {
                return ValueDataCompareResult.Equal;
            }

            if (baseSign == Sign.LesserThan && comparedToSign == Sign.None)
            {
                return ValueDataCompareResult.Lesser;
            }

            if (baseSign == Sign.LesserThan && comparedToSign == Sign.GreaterThan)
            {
                return ValueDataCompareResult.Lesser;
            }

            if (baseSign == Sign.GreaterThan && comparedToSign == Sign.None || baseSign == Sign.GreaterThan && comparedToSign == Sign.LesserThan)
            {
                return ValueDataCompareResult.Greater;
            }

            return ValueDataCompareResult.Uncomparable;
        }

        /// <summary>
        /// Used when the base value's magnitude is the higher one. The base counts as Greater only
        /// if it is exact or a lower bound ('&gt;') and the other is exact or an upper bound
        /// ('&lt;'). For example, "&lt;10" against "5" is Uncomparable, since the first could be
        /// below 5.
        /// </summary>
        private ValueDataCompareResult SignCompareHigher(Sign baseSign, Sign comparedToSign)
        {
            if (baseSign == Sign.None && (comparedToSign == Sign.None || comparedToSign == Sign.LesserThan))
            {
                return ValueDataCompareResult.Greater;
            }

            if (baseSign == Sign.GreaterThan && (comparedToSign == Sign.None || comparedToSign == Sign.LesserThan))
            {
                return ValueDataCompareResult.Greater;
            }

            return ValueDataCompareResult.Uncomparable;
        }

        /// <summary>
        /// isTrueRegular tells whether this value is the numerically higher one. If not, the
        /// arguments are swapped, and a Greater for the other side is reported as Lesser, while
        /// Uncomparable passes through.
        /// </summary>
        private ValueDataCompareResult SignCompareNotEqual(Sign baseSign, Sign comparedToSign, bool isTrueRegular = true)
        {
            if (isTrueRegular)
            {
                return SignCompareHigher(baseSign, comparedToSign);
            }

            ValueDataCompareResult result = SignCompareHigher(comparedToSign, baseSign);
            if (result != ValueDataCompareResult.Uncomparable)
            {
                result = ValueDataCompareResult.Lesser;
            }

            return result;
        }

        private void Parse()
        {
            // A null text is matched as empty, so Match never gets null; the IsNullOrEmpty test
            // below then rejects it.
            Match match = validationRegex.Match(text ?? string.Empty);

            if (string.IsNullOrEmpty(text) || !match.Success)
            {
                IsValid = false;
                return;
            }

            IsValid = true;

            if (match.Groups[1].Success)
            {
                // The enum values of LesserThan and GreaterThan are the character codes of '<' and
                // '>', so the captured character converts straight to the enum.
                sign = (Sign) match.Groups[1].Value[0];
            }

            if (match.Groups[2].Success)
            {
                IsNegative = match.Groups[2].Value == '-'.ToString();
            }

            if (match.Groups[3].Success)
            {
                // Only the magnitude is kept; the minus sign lives in IsNegative, so number never
                // carries a sign.
                number = match.Groups[3].Value.Trim();

                if (number == INF_TEXT)
                {
                    IsInfinite = true;
                }
                else if (number.StartsWith("!="))
                {
                    IsSpecial = true;
                }
            }

            // An empty unit remainder goes through GetUnitAndPrefixInfo, which resolves it to the
            // NONE unit and prefix; unknown unit text makes the whole value invalid.
            if (match.Groups[4].Success)
            {
                var tuple = GetUnitAndPrefixInfo(match.Groups[4].Value.TrimStart());
                if (tuple == null)
                {
                    IsValid = false;
                    return;
                }

                UnitInfo = tuple.Item1;
                UnitPrefixInfo = tuple.Item2;
            }
            else
            {
                UnitPrefixInfo = DataDisplayInfos.UnitPrefixInfoList.FirstOrDefault(p => p.Id == UnitId.NONE);
                UnitInfo = DataDisplayInfos.UnitInfoList.FirstOrDefault(ui => ui.Id == UnitId.NONE);
            }
        }

        /// <summary>
        /// Async twin of Parse that sets the same fields in the same order; any change to one must
        /// be made to the other.
        /// </summary>
        private async Task FromAsync()
        {
            Match match = validationRegex.Match(text ?? string.Empty);

            if (string.IsNullOrEmpty(text) || !match.Success)
            {
                IsValid = false;
                return;
            }

            IsValid = true;

            if (match.Groups[1].Success)
            {
                sign = (Sign)match.Groups[1].Value[0];
            }

            if (match.Groups[2].Success)
            {
                IsNegative = match.Groups[2].Value == '-'.ToString();
            }

            if (match.Groups[3].Success)
            {
                number = match.Groups[3].Value.Trim();

                if (number == INF_TEXT)
                {
                    IsInfinite = true;
                }
                else if (number.StartsWith("!="))
                {
                    IsSpecial = true;
                }
            }

            if (match.Groups[4].Success)
            {
                var tuple = await GetUnitAndPrefixInfoAsync(match.Groups[4].Value.TrimStart());
                if (tuple == null)
                {
                    IsValid = false;
                    return;
                }

                UnitInfo = tuple.Item1;
                UnitPrefixInfo = tuple.Item2;
            }
            else
            {
                UnitPrefixInfo = await DataDisplayInfosAsync.GetUnitPrefixInfoById(UnitId.NONE);
                UnitInfo = await DataDisplayInfosAsync.GetUnitInfoById(UnitId.NONE);
            }
        }

        /// <summary>
        /// Both values need non-null unit and prefix info, the same unit Id, no special marker and
        /// a non-empty magnitude. Prefixes may differ, since the magnitude comparison is given each
        /// side's prefix.
        /// </summary>
        private bool IsComparableTo(NumberWithUnitValueData data)
        {
            if (data == null)
            {
                return false;
            }

            if (UnitInfo == null || data.UnitInfo == null)
            {
                return false;
            }

            if (UnitPrefixInfo == null || data.UnitPrefixInfo == null)
            {
                return false;
            }

            if (UnitInfo.Id != data.UnitInfo.Id)
            {
                return false;
            }

            if (IsSpecial || data.IsSpecial)
            {
                return false;
            }

            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(data.number))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the result of an arithmetic method. The text is the invariant-culture value, a
        /// space, then the prefix and unit codes of originalValueData; for example -5 with unit
        /// code "m" and an empty prefix code gives "-5 m". The number is stored as its absolute
        /// value with the sign in IsNegative. IsSpecial keeps its default false, and the result is
        /// valid only when both unit and prefix info are present.
        /// </summary>
        private NumberWithUnitValueData CreateFrom(double value, NumberWithUnitValueData originalValueData)
        {
            var data = new NumberWithUnitValueData
            {
                text = value.ToString(CultureInfo.InvariantCulture) + " " + originalValueData.UnitPrefixInfo?.CodedValue + originalValueData.UnitInfo?.CodedValue,
                number = Math.Abs(value).ToString(CultureInfo.InvariantCulture),
                UnitInfo = originalValueData.UnitInfo,
                UnitPrefixInfo = originalValueData.UnitPrefixInfo,
                IsNegative = value < 0,
                IsInfinite = false,
                sign = Sign.None,
                IsValid = originalValueData.UnitInfo != null && originalValueData.UnitPrefixInfo != null
            };
            return data;
        }

        /// <summary>
        /// Checks if the data has value unit.
        /// </summary>
        private bool HasUnit()
        {
            // A null unit and the NONE unit both count as having no unit.
            return UnitInfo != null && !(UnitInfo.Id == UnitId.NONE);
        }

        public bool IsValid { get; private set; }

        /// <summary>
        /// Rebuilds the qualifier character that Parse stripped off: '&gt;' for GreaterThan, '&lt;'
        /// for LesserThan, and empty otherwise.
        /// </summary>
        internal string ValuePrefix
        {
            get
            {
                if (sign == Sign.GreaterThan)
                    return "\u003E";

                if (sign == Sign.LesserThan)
                    return "\u003C";

                return string.Empty;
            }
        }

        /// <summary>
        /// Magnitude text only; callers must apply IsNegative themselves, as the tolerance
        /// CompareTo does.
        /// </summary>
        internal string Value
        {
            get
            {
                return number;
            }
        }

        internal IUnitInfo UnitInfo { get; private set; }

        internal IUnitPrefixInfo UnitPrefixInfo { get; private set; }

        internal bool IsNegative { get; private set; }

        internal bool IsInfinite { get; private set; }

        internal bool IsSpecial { get; private set; }

        /// <summary>
        /// The divisor's unit may be NONE (Id -1) or equal to this unit; any other mismatch returns
        /// null. Prefix factors are not applied, and the result keeps this value's unit and prefix.
        /// </summary>
        public IValueData Divide(IValueData data)
        {
            var valueData = data as NumberWithUnitValueData;
            if (valueData == null)
            {
                return null;
            }

            if (IsSpecial || valueData.IsSpecial)
            {
                return null;
            }

            if (UnitInfo == null && valueData.UnitInfo != null || UnitPrefixInfo == null && valueData.UnitPrefixInfo != null)
            {
                return null;
            }


            if (UnitInfo != null && valueData.UnitInfo != null)
            {
                if (valueData.UnitInfo.Id == -1)
                {

                }
                else if (UnitInfo.Id == valueData.UnitInfo.Id)
                {

                }
                else if (UnitInfo.Id != valueData.UnitInfo.Id)
                {
                    return null;
                }
            }

            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(valueData.number))
            {
                return null;
            }

            double firstValue;
            if (!double.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out firstValue))
            {
                return null;
            }

            if (IsNegative)
            {
                firstValue = firstValue * -1;
            }

            double secondValue;
            if (!double.TryParse(valueData.number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out secondValue))
            {
                return null;
            }

            double result;
            // Division by zero yields an infinity signed by the dividend alone; a zero dividend
            // counts as non-negative here, so 0 / 0 gives positive infinity.
            if (secondValue.Equals(0))
            {
                result = firstValue < 0 ? double.NegativeInfinity : double.PositiveInfinity;
            }
            else
            {
                if (valueData.IsNegative)
                {
                    secondValue = secondValue * -1;
                }

                result = firstValue / secondValue;
            }

            return CreateFrom(result, this);
        }

        /// <summary>
        /// Adds values of the same unit Id and returns the sum in this value's prefix and unit, or
        /// null when a side is special, lacks a magnitude or has text that will not parse.
        /// </summary>
        public IValueData CalculateSum(IValueData data)
        {
            var valueData = data as NumberWithUnitValueData;
            if (valueData == null)
            {
                return null;
            }

            if (IsSpecial || valueData.IsSpecial)
            {
                return null;
            }

            if (UnitInfo == null && valueData.UnitInfo != null || UnitPrefixInfo == null && valueData.UnitPrefixInfo != null)
            {
                return null;
            }

            if (UnitInfo != null && valueData.UnitInfo != null && this.UnitInfo.Id != valueData.UnitInfo.Id)
            {
                return null;
            }

            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(valueData.number))
            {
                return null;
            }

            double firstValue;
            if (!double.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out firstValue))
            {
                return null;
            }

            if (IsNegative)
            {
                firstValue = firstValue * -1;
            }

            double secondValue;
            if (!double.TryParse(valueData.number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out secondValue))
            {
                return null;
            }

            if (valueData.IsNegative)
            {
                secondValue = secondValue * -1;
            }

            // Rescales the second value into this value's prefix. For example, if the other prefix
            // factor is 1000 and this one's is 1, then 2 becomes 2000. A missing prefix counts as
            // factor 1.
            secondValue = secondValue * (valueData.UnitPrefixInfo?.Factor ?? 1) / (UnitPrefixInfo?.Factor ?? 1);
            double result = firstValue + secondValue;
            return CreateFrom(result, this);
        }

        public string ToText()
        {
            return text;
        }

        /// <summary>
        /// A TextValueData argument is first parsed with From; any other non-matching type leaves
        /// the operand null, which IsComparableTo reports as Uncomparable.
        /// </summary>
        public ValueDataCompareResult CompareTo(IValueData data)
        {
            var unitValueData = data as NumberWithUnitValueData;
            if (unitValueData == null)
            {
                var textVD = data as TextValueData;
                if (textVD != null)
                {
                    unitValueData = From(textVD.ToText());
                }
            }
            if (!IsComparableTo(unitValueData))
            {
                return ValueDataCompareResult.Uncomparable;
            }

            // Opposite signs decide at once, whatever the magnitudes, before infinity or
            // magnitudes are looked at.
            if (IsNegative && !unitValueData.IsNegative)
            {
                return ValueDataCompareResult.Lesser;
            }
            if (!IsNegative && unitValueData.IsNegative)
            {
                return ValueDataCompareResult.Greater;
            }

            // Reached only with equal signs, so an infinite value is treated as the larger
            // magnitude.
            if (IsInfinite && unitValueData.IsInfinite)
            {
                return ValueDataCompareResult.Equal;
            }
            if (IsInfinite && !unitValueData.IsInfinite)
            {
                return ValueDataCompareResult.Greater;
            }
            if (!IsInfinite && unitValueData.IsInfinite)
            {
                return ValueDataCompareResult.Lesser;
            }

            var thisComparableNumber = new ComparableNumber(number, UnitPrefixInfo);
            var anotherComparableNumber = new ComparableNumber(unitValueData.number, unitValueData.UnitPrefixInfo);

            if (thisComparableNumber == anotherComparableNumber)
            {
                return SignCompareEqualValue(sign, unitValueData.sign);
            }

            // The ComparableNumber values hold unsigned magnitudes, so for two negatives the
            // larger magnitude is the smaller value. For example, -10 against -5: 10 > 5 gives
            // true, which is inverted to false, so this side is treated as the lower one.
            bool isTrueRegular = thisComparableNumber > anotherComparableNumber;
            if (IsNegative)
            {
                isTrueRegular = !isTrueRegular;
            }

            return SignCompareNotEqual(sign, unitValueData.sign, isTrueRegular);
        }

        /// <summary>
        /// Same steps as CompareTo, except that text operands are parsed through FromAsync.
        /// </summary>
        public async Task<ValueDataCompareResult> CompareToAsync(IValueData data)
        {
            NumberWithUnitValueData unitValueData = data as NumberWithUnitValueData;
            if (unitValueData == null)
            {
                var textVD = data as TextValueData;
                if (textVD != null)
                {
                    unitValueData = await FromAsync(textVD.ToText());
                }
            }
            if (!IsComparableTo(unitValueData))
            {
                return ValueDataCompareResult.Uncomparable;
            }

            if (IsNegative && !unitValueData.IsNegative)
            {
                return ValueDataCompareResult.Lesser;
            }
            if (!IsNegative && unitValueData.IsNegative)
            {
                return ValueDataCompareResult.Greater;
            }

            if (IsInfinite && unitValueData.IsInfinite)
            {
                return ValueDataCompareResult.Equal;
            }
            if (IsInfinite && !unitValueData.IsInfinite)
            {
                return ValueDataCompareResult.Greater;
            }
            if (!IsInfinite && unitValueData.IsInfinite)
            {
                return ValueDataCompareResult.Lesser;
            }

            var thisComparableNumber = new ComparableNumber(number, UnitPrefixInfo);
            var anotherComparableNumber = new ComparableNumber(unitValueData.number, unitValueData.UnitPrefixInfo);

            if (thisComparableNumber == anotherComparableNumber)
            {
                return SignCompareEqualValue(sign, unitValueData.sign);
            }

            bool isTrueRegular = thisComparableNumber > anotherComparableNumber;
            if (IsNegative)
            {
                isTrueRegular = !isTrueRegular;
            }

            return SignCompareNotEqual(sign, unitValueData.sign, isTrueRegular);
        }

        /// <summary>
        /// Both tolerances must carry the PERCENT unit, and a null tolerance fails that check too.
        /// Only tolerance magnitudes are read, so their signs and prefixes are ignored. Target and
        /// measured value are signed and scaled by their prefix factors before forming the band.
        /// </summary>
        public GeneralStatus CompareTo(IValueData data, IValueData toleranceLower, IValueData toleranceUpper)
        {
            NumberWithUnitValueData target = data as NumberWithUnitValueData;
            NumberWithUnitValueData lowerTolerance = toleranceLower as NumberWithUnitValueData;
            NumberWithUnitValueData upperTolerance = toleranceUpper as NumberWithUnitValueData;

            if (target == null || !IsComparableTo(target)) { return GeneralStatus.UNDEF; }
            if (lowerTolerance?.UnitInfo?.Id != UnitId.PERCENT) { return GeneralStatus.UNDEF; }
            if (upperTolerance?.UnitInfo?.Id != UnitId.PERCENT) { return GeneralStatus.UNDEF; }

            if( !double.TryParse(target.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double compareTargetValue)) { return GeneralStatus.UNDEF; }
            if( !double.TryParse(                   Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double     measuredValue )) { return GeneralStatus.UNDEF; }

            if( !double.TryParse(lowerTolerance.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double lowerPercent  )) { return GeneralStatus.UNDEF; }
            if( !double.TryParse(upperTolerance.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double upperPercent  )) { return GeneralStatus.UNDEF; }

            compareTargetValue *= (target.IsNegative ? -1 : 1) * target.UnitPrefixInfo.Factor;
            measuredValue      *= (       IsNegative ? -1 : 1) *        UnitPrefixInfo.Factor;

            // The band widths use the target's absolute value, so a negative target still widens
            // downwards by the lower percent. For example, target 100 with 5 and 10 percent gives
            // the band from 95 to 110.
            double lowerValue = compareTargetValue - Math.Abs(compareTargetValue) * (lowerPercent / 100);
            double upperValue = compareTargetValue + Math.Abs(compareTargetValue) * (upperPercent / 100);

            // Both bounds are exclusive, so a measured value exactly on 95 or 110 is NOK.
            if( lowerValue < measuredValue && upperValue > measuredValue ) { return GeneralStatus.OK; }

            return GeneralStatus.NOK;
        }

        /// <summary>
        /// Symmetric band: the one tolerance serves as both the lower and the upper percent.
        /// </summary>
        public GeneralStatus CompareTo(IValueData data, IValueData tolerance)
        {
            return CompareTo(data, tolerance, tolerance);
        }

        /// <summary>
        /// Either side may have the NONE unit (Id -1); two different real units return null. Prefix
        /// factors are not applied to the product.
        /// </summary>
        public IValueData Multiply(IValueData data)
        {
            var valueData = data as NumberWithUnitValueData;
            if (valueData == null)
            {
                return null;
            }

            if (IsSpecial || valueData.IsSpecial)
            {
                return null;
            }

            if (UnitInfo == null && valueData.UnitInfo != null || UnitPrefixInfo == null && valueData.UnitPrefixInfo != null)
            {
                return null;
            }

            if (UnitInfo != null && valueData.UnitInfo != null)
            {
                if (UnitInfo.Id == -1 || valueData.UnitInfo.Id == -1)
                {

                }
                else if (UnitInfo.Id != valueData.UnitInfo.Id)
                {
                    return null;
                }
            }

            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(valueData.number))
            {
                return null;
            }

            double firstValue;
            if (!double.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out firstValue))
            {
                return null;
            }

            if (IsNegative)
            {
                firstValue = firstValue * -1;
            }

            double secondValue;
            if (!double.TryParse(valueData.number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out secondValue))
            {
                return null;
            }

            if (valueData.IsNegative)
            {
                secondValue = secondValue * -1;
            }

            double result = firstValue * secondValue;

            // The product takes this value's unit and prefix unless only the other side has a
            // unit; for example "2" times "3 V" gives 6 with the unit "V".
            NumberWithUnitValueData originalValueData = this;
            if (!this.HasUnit() && valueData.HasUnit())
            {
                originalValueData = valueData;
            }

            return CreateFrom(result, originalValueData);
        }

        /// <summary>
        /// Resets every field so that the parse methods start from a known state; IsValid stays
        /// false until a parse succeeds.
        /// </summary>
        private NumberWithUnitValueData(string text)
        {
            this.text = text;
            number = null;
            UnitInfo = null;
            UnitPrefixInfo = null;
            IsNegative = false;
            IsSpecial = false;
            IsInfinite = false;
            sign = Sign.None;
            IsValid = false;
        }

        /// <summary>
        /// Used only by CreateFrom's object initializer, which sets every field it needs.
        /// </summary>
        private NumberWithUnitValueData()
        {
        }

        /// <summary>
        /// Always returns an instance, even for unparsable text; callers must check IsValid.
        /// </summary>
        public static NumberWithUnitValueData From(string text)
        {
            var data = new NumberWithUnitValueData(text);
            data.Parse();
            return data;
        }

        public static async Task<NumberWithUnitValueData> FromAsync(string text)
        {
            var data = new NumberWithUnitValueData(text);
            await data.FromAsync();
            return data;
        }

        /// <summary>
        /// The members' values are character codes, which lets Parse cast the captured qualifier
        /// character directly.
        /// </summary>
        private enum Sign
        {
            LesserThan = 60,
            GreaterThan = 62,
            Minus = 45,
            None = 46
        }

        /// <summary>
        /// NONE matches the literal -1 used in Divide and Multiply; PERCENT is the unit required
        /// for tolerances in CompareTo.
        /// </summary>
        internal static class UnitId
        {
            public const int NONE = -1;
            public const int PERCENT = 12;
        }
    }
}
