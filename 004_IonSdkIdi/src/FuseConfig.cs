/*
 * Parses one fuse config section of the form "[Type] value" into an object whose properties are
 * set only during parsing. FromText matches the bracketed type name and maps it to FuseConfigType
 * via Enum.Parse. It then passes the rest of the text to FillValueTypeAndValuesAndAssociation,
 * which switches on that type to read the value type name, the integer values and how they combine
 * (None, Or, And). Malformed input usually ends in ArgumentException, but a section that does not
 * match the pattern yields null, and bad numbers surface as int.Parse exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Holds IDi fuse.config configuration sections
    /// </summary>
    internal class FuseConfig
    {
        #region Private fields
        /// <summary>
        /// Backing store for Values, created in the constructor and appended to only by the fill
        /// step while parsing.
        /// </summary>
        private List<int> values;
        #endregion

        #region Private methodes
        /// <summary>
        /// Enum.Parse is used here without ignoring case, so it throws ArgumentException for a name
        /// the enum does not define.
        /// </summary>
        private static T GetEnumFrom<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Requires config.Type to be set already. Every branch except List first checks the
        /// "&lt;type&gt;=&lt;values&gt;" shape, then throws ArgumentException when the shape or the
        /// value type is not allowed for that Type.
        /// </summary>
        private static void FillValueTypeAndValuesAndAssociation(FuseConfig config, string value)
        {
            switch (config.Type)
            {
                case FuseConfigType.Table:
                    #region Table values
                    // Multiple values are separated by '|'
                    string tableValuePattern = @"
                        ^ # start
                            (?<ValueType>[A-Za-z]{1,}) # value type
                        = # values separator
                            (?<Values>.{1,}) # values
                        $ # end
                    ";
                    #endregion
                    // Unlike the Multiplicator, Cond and Value branches, Table accepts any
                    // FuseConfigValueType name once the shape matches.
                    Match tableValueResult = Regex.Match(value, tableValuePattern, RegexOptions.IgnorePatternWhitespace);

                    // Throw exception, if match is invalid
                    if (tableValueResult.Success == false)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    config.ValueType = GetEnumFrom<FuseConfigValueType>(tableValueResult.Groups["ValueType"].Value);
                    // Splits on a single '|' without dropping empty pieces, so "Id=3|7" gives
                    // [3,7], while "Id=3||7" leaves an empty piece that int.Parse rejects with
                    // FormatException rather than ArgumentException. NumberStyles.Any with no
                    // format provider parses using the current culture.
                    config.values.AddRange(from @on in tableValueResult.Groups["Values"].Value.Split('|') select int.Parse(@on, NumberStyles.Any));
                    // Two or more values are treated as alternatives: [3,7] gives Or, and a single
                    // value gives None.
                    config.ValueAssociation = config.values.Count > 1 ? FuseConfigValueAssociation.Or : FuseConfigValueAssociation.None;
                    break;
                case FuseConfigType.List:
                    // The whole value text, with no shape check, is taken as a
                    // FuseConfigListValues name. Its numeric enum value becomes the single stored
                    // value.
                    int listValue = (int)GetEnumFrom<FuseConfigListValues>(value);

                    config.ValueType = FuseConfigValueType.None;

                    // Set Values
                    config.values.Add(listValue);

                    // Set ValueAssoziation
                    config.ValueAssociation = FuseConfigValueAssociation.None;
                    break;
                case FuseConfigType.Multiplicator:
                    #region Multiplicator values
                    // Values are expected in the format "<type>=<value>||<value>&&<value>", eg. "GMPId=689||325||231&&323"
                    string multiplicatorValuePattern = @"
                        ^ # start
                            (?<ValueType>[A-Za-z]{1,}) # value type
                        = # values separator
                            (?<Values>.{1,}) # values
                        $ # end
                    ";
                    #endregion
                    // After the value type check below, the association is read from the whole
                    // value text, with '||' taking precedence over '&&'. So "GMPId=689||325&&323"
                    // becomes Or, and "Id=1|2" becomes None even though it yields two values.
                    // Values split on both '|' and '&' with empty pieces dropped, giving
                    // [689,325,323] for the first example.
                    Match multiplicatorValueResult = Regex.Match(value, multiplicatorValuePattern, RegexOptions.IgnorePatternWhitespace);

                    // Throw exception, if match is invalid
                    if (multiplicatorValueResult.Success == false)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    // Set ValueType
                    config.ValueType = GetEnumFrom<FuseConfigValueType>(multiplicatorValueResult.Groups["ValueType"].Value);
                    // Enum.Parse has already rejected unknown names, so this only narrows known
                    // names to the two allowed for Multiplicator.
                    switch (config.ValueType)
                    {
                        // Only these 2 ValueTypes are valid.
                        case FuseConfigValueType.Id:
                        case FuseConfigValueType.GMPId:
                            break;
                        default:
                            throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");
                    }

                    // Set ValueAssoziation
                    if (value.Contains(@"||"))
                        config.ValueAssociation = FuseConfigValueAssociation.Or;
                    else if (value.Contains(@"&&"))
                        config.ValueAssociation = FuseConfigValueAssociation.And;
                    else
                        config.ValueAssociation = FuseConfigValueAssociation.None;

                    // Set Values
                    config.values.AddRange(from @on in multiplicatorValueResult.Groups["Values"].Value.Split(new[] { '|', '&' }, StringSplitOptions.RemoveEmptyEntries) select int.Parse(@on, NumberStyles.Any));
                    break;
                case FuseConfigType.Cond:
                    #region Cond values
                    // Values are expected in the format "<type>=<value>", eg. "TableId=596"
                    string condValuePattern = @"
                        ^ # start
                            (?<ValueType>[A-Za-z]{1,}) # value type
                        = # values separator
                            (?<Values>.{1,}) # values
                        $ # end
                    ";
                    #endregion
                    // After the TableId check, the values group goes through plain int.Parse
                    // without NumberStyles.Any, so it must be a single integer such as 596.
                    // "596|597" throws FormatException.
                    Match condValueResult = Regex.Match(value, condValuePattern, RegexOptions.IgnorePatternWhitespace);

                    // Throw exception, if match is invalid
                    if (condValueResult.Success == false)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    // Set ValueType
                    config.ValueType = GetEnumFrom<FuseConfigValueType>(condValueResult.Groups["ValueType"].Value);
                    // Only TableId is a valid value type.
                    if (config.ValueType != FuseConfigValueType.TableId)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    // Set Values
                    config.values.Add(int.Parse(condValueResult.Groups["Values"].Value));

                    // Set ValueAssoziation
                    config.ValueAssociation = FuseConfigValueAssociation.None;
                    break;
                case FuseConfigType.Value:
                    #region Value values
                    // Values are expected in the format "<type>=(<value><&><value>)", eg. "Value=299&533"
                    string customValuePattern = @"
                        ^ # start
                            (?<ValueType>[A-Za-z]{1,}) # value type
                        = # values separator
                            (?<Values>.{1,}) # values
                        $ # end
                    ";
                    #endregion
                    // Values split on a single '&': "Value=299&533" gives [299,533].
                    // "Value=299&&533" leaves an empty piece that int.Parse rejects with
                    // FormatException before the count check, while "1&2&3" fails the count check
                    // with ArgumentException.
                    Match customValueResult = Regex.Match(value, customValuePattern, RegexOptions.IgnorePatternWhitespace);

                    // Throw exception, if match is invalid
                    if (customValueResult.Success == false)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    // Set ValueType
                    config.ValueType = GetEnumFrom<FuseConfigValueType>(customValueResult.Groups["ValueType"].Value);

                    // Only Value is a valid value type.
                    if (config.ValueType != FuseConfigValueType.Value)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    // Set Values
                    config.values.AddRange(from @on in customValueResult.Groups["Values"].Value.Split('&') select int.Parse(@on, NumberStyles.Any));

                    // There can only be two values.
                    if (config.values.Count != 2)
                        throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");

                    // Set ValueAssoziation
                    config.ValueAssociation = FuseConfigValueAssociation.And;
                    break;
                default:
                    // Any FuseConfigType without a branch above is rejected here, even though
                    // Enum.Parse accepted its name.
                    throw new ArgumentException($@"Failed to parse fuse config value '{value}'.");
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Type of fuse config value (ie. 'List', 'Table', etc.)
        /// </summary>
        public FuseConfigType Type { get; private set; }
        /// <summary>
        /// Type of fuse config value value (ie. 'Id', 'TableId', etc.)
        /// </summary>
        public FuseConfigValueType ValueType { get; private set; }

        /// <summary>
        /// Ids, etc. (may be multiple)
        /// </summary>
        public IEnumerable<int> Values { get => values; }

        /// <summary>
        /// Multiple values AND or OR associations
        /// </summary>
        public FuseConfigValueAssociation ValueAssociation { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so instances come only from FromText. The list must exist before the fill step
        /// calls Add or AddRange on it.
        /// </summary>
        private FuseConfig() { this.values = new List<int>(); }
        #endregion

        #region Public methods
        /// <summary>
        /// Parses a fuse config section from text
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        /// <param name="section">Fuse config string</param>
        public static FuseConfig FromText(string section)
        {
            // Null or empty text throws, whereas non-empty text that fails the section pattern
            // returns null below, so callers get two different failure signals.
            if (string.IsNullOrEmpty(section))
                throw new ArgumentException(Ddr.Resources.Idi.ExceptionNoSection);
            // Expects optional leading whitespace, then a letters-only type name in brackets such
            // as "[Table]", then the rest as the required value. Because .* is greedy, trailing
            // spaces stay in the captured value.
            string pattern = @"^\s*\[(?<conf_typeName>[A-Za-z]{1,})\]\s*(?<conf_requiredValue>.*)\s*$";
            Match result = Regex.Match(section, pattern, RegexOptions.IgnorePatternWhitespace);
            if (result.Success == false)
                return null;

            FuseConfig ret = new FuseConfig();

            string typeName = result.Groups["conf_typeName"].Value;
            string requiredValue = result.Groups["conf_requiredValue"].Value;

            // Type must be assigned before the fill call, which switches on it. An undefined type
            // name makes Enum.Parse throw ArgumentException.
            ret.Type = GetEnumFrom<FuseConfigType>(typeName);
            FillValueTypeAndValuesAndAssociation(ret, requiredValue);
            return ret;
        }
        #endregion
    }
}
