/*
 * Holds the date window and on/off switch that limit which structure objects a risk analysis
 * counts, and converts these settings to and from key/value metadata entries. ToObject emits an
 * entry only for a set value, under keys built from a shared prefix and the property name, and
 * From reads the same keys back, so a saved filter restores through From. Dates are written and
 * parsed with one shared exact format and the invariant culture, which keeps the text independent
 * of the machine's culture. The async members wrap the synchronous ones in completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Shared;


namespace Ion.Sdk.Idi
    {
    public partial class RiskAnalysis
        {
        public sealed partial class Filter : IObjectInitializer<IEnumerable<MetaDatum>>, IMetadatumObject
            {
            /// <summary>
            /// Prefix shared by every metadata key this class writes and reads; changing it stops
            /// From finding entries saved under the old prefix.
            /// </summary>
            private const string SettingBaseKey = "RiskAnalysis:Filter:";

            public bool Disabled { get; set; } = false;

            /// <summary>
            /// Settable only through the constructor or From, so the window changes after
            /// construction only by loading metadata.
            /// </summary>
            public DateTime? DateFrom { get; private set; }
            public DateTime? DateTo { get; private set; }

            public Filter()
                {
                }

            /// <summary>
            /// A filter of the tests dated within the window; a null end leaves that side open.
            /// </summary>
            public Filter(DateTime? dateFrom, DateTime? dateTo)
                {
                DateFrom = dateFrom;
                DateTo = dateTo;
                }



            /// <summary>
            /// Lists the same three keys that ToObject and From build inline; a key renamed in one
            /// place must be renamed in the others.
            /// </summary>
            string[] IMetadatumObject.Keys { get; } = new string[3] { $"{SettingBaseKey}{nameof(Disabled)}", $"{SettingBaseKey}{nameof(DateFrom)}", $"{SettingBaseKey}{nameof(DateTo)}" };

            public List<MetaDatum> SaveTo(List<MetaDatum> metadataList)
                {
                return metadataList.Save(this);
                }

            public Task<List<MetaDatum>> SaveToAsync(List<MetaDatum> metadataList)
                {
                return metadataList.SaveAsync(this);
                }


            IEnumerable<MetaDatum> IObjectInitializer<IEnumerable<MetaDatum>>.ToObject()
                {
                // Disabled is written only when true, so false leaves no entry and From then keeps
                // whatever value the target already holds.
                if (Disabled)
                    yield return new MetaDatum { Key = $"{SettingBaseKey}{nameof(Disabled)}", Value = Disabled.ToString() };

                if (DateFrom is not null)
                    yield return new MetaDatum { Key = $"{SettingBaseKey}{nameof(DateFrom)}", Value = DateFrom.Value.ToString(DateTimeParseFactory.TryParseDateTimeExactFormat, System.Globalization.CultureInfo.InvariantCulture) };

                if (DateTo is not null)
                    yield return new MetaDatum { Key = $"{SettingBaseKey}{nameof(DateTo)}", Value = DateTo.Value.ToString(DateTimeParseFactory.TryParseDateTimeExactFormat, System.Globalization.CultureInfo.InvariantCulture) };
                }

            Task<IEnumerable<MetaDatum>> IObjectInitializer<IEnumerable<MetaDatum>>.ToObjectAsync()
                {
                return Task.FromResult(((IObjectInitializer<IEnumerable<MetaDatum>>)this).ToObject());
                }


            object IObjectInitializer<IEnumerable<MetaDatum>>.From(IEnumerable<MetaDatum> metadataList, params object[] args)
                {
                // A null list leaves the current values as they are and still returns the
                // instance.
                if (metadataList is null)
                    return this;

                var list = metadataList.ToList();

                // For each key the first matching entry wins if duplicated, null entries are
                // skipped, and a missing or unparsable value leaves the property unchanged rather
                // than resetting it.
                if (bool.TryParse(list.FirstOrDefault(a => a?.Key == $"{SettingBaseKey}{nameof(Disabled)}")?.Value, out var disabled))
                    Disabled = disabled;

                if (DateTimeParseFactory.TryParseDateTimeExact(list.FirstOrDefault(a => a?.Key == $"{SettingBaseKey}{nameof(DateFrom)}")?.Value, out var dateFrom))
                    DateFrom = dateFrom;

                if (DateTimeParseFactory.TryParseDateTimeExact(list.FirstOrDefault(a => a?.Key == $"{SettingBaseKey}{nameof(DateTo)}")?.Value, out var dateTo))
                    DateTo = dateTo;

                return this;
                }

            Task<object> IObjectInitializer<IEnumerable<MetaDatum>>.FromAsync(IEnumerable<MetaDatum> metadataList, params object[] args)
                {
                return Task.FromResult(((IObjectInitializer<IEnumerable<MetaDatum>>)this).From(metadataList, args));
                }

            public static Filter From(IEnumerable<MetaDatum> metadataList)
                {
                // Starts from a new Filter with no window and Disabled false, so any key absent
                // from the list keeps those defaults.
                return ObjectInitializerExtensions.From<IEnumerable<MetaDatum>, Filter>(new Filter(), metadataList);
                }

            public static Task<Filter> FromAsync(IEnumerable<MetaDatum> metadataList)
                {
                return ObjectInitializerExtensions.FromAsync<IEnumerable<MetaDatum>, Filter>(new Filter(), metadataList);
                }
            }
        }
    }
