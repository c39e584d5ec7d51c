/*
 * Parses instrument properties from text lines of the form "id.value" and serves them back by id,
 * as flat id/value pairs, or as named entries. Lines that repeat an id are merged into one
 * Property that holds several values. ParseFrom first gathers values per id in a dictionary and
 * then builds one Property per id; License values keep only part of each value. Names for the
 * IInstrumentInfo view come from KnownIds, and Copy builds a new InstrumentInfo with a copy of
 * each Property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ion.Sdk.Ici.Data;

namespace Ion.Sdk.Ici
{
    internal class InstrumentInfo : IciDataObject<InstrumentInfo>, IInstrumentInfo
    {
        /// <summary>
        /// The message joins the type name and the id, so id 7 gives "MissingPropertyException 7.".
        /// </summary>
        public class MissingPropertyException : Exception
        {
            public MissingPropertyException(int id)
                : base(nameof(MissingPropertyException) + " " + id + ".")
            {
            }
        }

        /// <summary>
        /// Numeric ids as they appear before the '.' in serialized lines, together with their
        /// display names.
        /// </summary>
        public static class KnownIds
        {
            public static int InstrumentCode = 1;
            public static int InstrumentName = 2;
            public static int InstrumentMiName = 3;
            public static int FirmwareVersion = 4;
            public static int HardwareVersion = 5;
            public static int Language = 6;
            public static int SerialNumber = 7;
            public static int CompanyData = 8;
            public static int UserData = 9;

            public static int DocumentationVersion = 10;
            public static int DateOfCalibration = 11;
            public static int NumberOfMemoryLevels = 12;
            public static int IppProtocolVersion = 13;
            public static int ProfileCode = 14;
            public static int DataDisplayRulesVersion = 15;
            public static int MemoryLevelSystemVersion = 16;
            public static int License = 17;
            public static int CommunicationProtocolVersion = 18;
            public static int Password = 19;

            public static int InstrumentId = 20;
            public static int InventoryCode = 21;
            public static int FuseTableVersion = 22;
            public static int MainUnitHardware = 23;
            public static int BlackBoxProtocolVersion = 24;
            public static int AdapterCode = 25;
            public static int ZanataTranslationsVersion = 26;
            public static int WBMFirmwareVersion = 27;

            /// <summary>
            /// Static field initializers run in textual order, so the id fields above are already
            /// set when this table is built; two entries with the same id would make type
            /// initialization throw.
            /// </summary>
            private static readonly Dictionary<int, string> propertyNamesById = new Dictionary<int, string>
            {
                { InstrumentCode, "Instrument Code" },
                { InstrumentName, "Instrument name" },
                { InstrumentMiName, "Mi name in memory" },
                { FirmwareVersion, "Firmware version" },
                { HardwareVersion, "Hardware version" },
                { Language, "Language" },
                { SerialNumber, "Serial number" },
                { CompanyData, "Company data" },
                { UserData, "User data" },
                { DocumentationVersion, "Documentation version" },
                { DateOfCalibration, "Date of Calibration" },
                { NumberOfMemoryLevels, "Number of Memory Levels" },
                { IppProtocolVersion, "IPP Protocol version" },
                { ProfileCode, "Profile code" },
                { DataDisplayRulesVersion, "Data Display Rules version" },
                { MemoryLevelSystemVersion, "Memory level system version" },
                { License, "License" },
                { CommunicationProtocolVersion, "Communication protocol version" },
                { Password, "Password" },
                { InstrumentId, "Instrument ID" },
                { InventoryCode, "Inventory Code" },
                { FuseTableVersion, "Fuse Table Version" },
                { MainUnitHardware, "Main Unit Hardware" },
                { BlackBoxProtocolVersion, "Black Box Protocol Version" },
                { AdapterCode, "Adapter Code" },
                { ZanataTranslationsVersion, "Zanata Translation Version" },
                { WBMFirmwareVersion, "WBM Firmware Version"}
            };

            /// <summary>
            /// An id missing from the table, such as 99, yields "Unknown Property" instead of
            /// throwing, so properties with unlisted ids can still be shown.
            /// </summary>
            internal static string GetName(int id) => propertyNamesById.ContainsKey(id) ? propertyNamesById[id] : "Unknown Property";
        }

        [DebuggerDisplay("{Id}; {Value}")]
        public class Property : IciDataObject<Property>
        {
            private int id;
            private List<string> values;

            public int Id => id;

            /// <summary>
            /// Returns the first value, or null when the property has no values.
            /// </summary>
            public string Value => values.FirstOrDefault();

            /// <summary>
            /// True only for two or more values; a property with one value is read through Value.
            /// </summary>
            public bool HasMultipleValues => values.Count > 1;

            public IEnumerable<string> Values => values;

            /// <summary>
            /// The constructor copies the values into a new list, so the copy and the original do
            /// not share a list; the strings themselves are shared.
            /// </summary>
            public override Property Copy() => new Property(id, values);

            internal Property(int id, IEnumerable<string> values)
            {
                this.id = id;

                // The capacity is set to the number of values; Count() and AddRange each enumerate
                // the sequence, so a lazy projection passed in runs twice.
                this.values = new List<string>(values.Count());
                this.values.AddRange(values);
            }
        }

        /// <summary>
        /// Only the starting capacity of the list; it still grows past 40 properties.
        /// </summary>
        public const int DEFAULT_CAPACITY = 40;

        private List<Property> properties;

        public int NumberOfProperties => properties.Count;

        /// <summary>
        /// Linear search that returns the first property with a matching id, or null when there is
        /// none.
        /// </summary>
        public Property GetProperty(int id)
        {
            Property result = null;
            result = properties.FirstOrDefault(p => p.Id == id);
            return result;
        }

        public IEnumerable<Property> AllProperties => properties;

        public override InstrumentInfo Copy() => new InstrumentInfo(this);

        /// <summary>
        /// For example, id 4 with values "1.0" and "2.0" gives the pair ("Firmware version", "1.0"
        /// + newline + "2.0").
        /// </summary>
        IEnumerable<KeyValuePair<string, string>> IInstrumentInfo.GetAllProperties()
            => properties.Select(property => new KeyValuePair<string, string>(KnownIds.GetName(property.Id), string.Join(Environment.NewLine, property.Values)));

        /// <summary>
        /// Flattens multi-value properties: a property with three values gives three pairs that
        /// share its id.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> GetAllRawProperties()
        {
            List<KeyValuePair<int, string>> rawProperties = new List<KeyValuePair<int, string>>();
            foreach (Property property in properties)
            {
                int id = property.Id;
                foreach (string value in property.Values)
                {
                    rawProperties.Add(new KeyValuePair<int, string>(id, value));
                }
            }

            return rawProperties;
        }

        internal InstrumentInfo()
        {
            properties = new List<Property>(DEFAULT_CAPACITY);
        }

        internal static InstrumentInfo ParseFrom(IEnumerable<string> serializedPropertyLines)
        {
            InstrumentInfo result = new InstrumentInfo();

            Dictionary<int, List<string>> allProperties = new Dictionary<int, List<string>>();
            foreach (string line in serializedPropertyLines)
            {
                int pos = line.IndexOf('.');
                bool ready = pos >= 0;
                if (ready)
                {
                    string idStr = line.Substring(0, pos);
                    string value = line.Substring(pos + 1);
                    // A non-numeric id such as "x.1" makes int.Parse throw, and the whole parse
                    // fails with no result.
                    int id = int.Parse(idStr);
                    bool isNewId = !allProperties.ContainsKey(id);
                    if (isNewId)
                    {
                        allProperties.Add(id, new List<string>());
                    }
                    // Values for a repeated id are added to that id's list in the order the lines
                    // arrive.
                    allProperties[id].Add(value);
                }
            }

            foreach (int id in allProperties.Keys)
            {
                if (id == KnownIds.License)
                {
                    // Split(':')[1] keeps the text between the first and second colon, so "a:b:c"
                    // becomes "b"; a License value with no colon throws IndexOutOfRangeException
                    // when the Property constructor enumerates it.
                    result.properties.Add(new Property(id, allProperties[id].Select(item => item.Split(':')[1])));
                    continue;
                }

                result.properties.Add(new Property(id, allProperties[id]));
            }

            return result;
        }

        /// <summary>
        /// this() creates a fresh property list, and each Property is copied into it, so the new
        /// object holds its own Property instances.
        /// </summary>
        internal InstrumentInfo(InstrumentInfo info)
            : this()
        {
            foreach (Property property in info.properties)
            {
                properties.Add(property.Copy());
            }
        }
    }
}
