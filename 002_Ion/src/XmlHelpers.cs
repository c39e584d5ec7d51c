/*
 * Reads typed values out of LINQ to XML elements and attributes, selects child elements under a
 * named container, writes documents with fixed writer settings, and stamps a 16-bit checksum
 * attribute onto a saved document. Each reader hands its value to the caller's Action instead of
 * returning it, so a missing, empty or unparseable node leaves the caller's target untouched. The
 * Async variants either finish synchronously and return a completed task or await the caller's
 * callback. UpdateChecksumAttribute serializes through SaveDocument, hashes those bytes with
 * ComputeChecksum and writes the result back, and VerifyChecksum matches only bytes that hash the
 * same way. The nested FormatTags class holds element and attribute names, many of them aliases of
 * one another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ipp;

/// <summary>
/// Holds no state beyond the checksum suffix; every method works only on the element, document,
/// stream or bytes it is given.
/// </summary>
internal static class XmlHelpers
{
    /// <summary>
    /// Decoded once when the class initializes and appended to the hashed text in ComputeChecksum,
    /// so changing it changes every checksum produced and every one VerifyChecksum will accept.
    /// </summary>
    private static readonly string ChecksumSuffix = ResourceTextDecoder.DecodeText("", 61511);

    /// <summary>
    /// Handles only XElement and XAttribute sources; any other T returns without calling back. For
    /// a value-type T the null check never matches, and the casts below then yield null, so it also
    /// returns silently.
    /// </summary>
    public static void ReadTextValue<T>(Action<string> callback, T source)
    {
        if (source == null)
        {
            return;
        }

        string text = null;
        // T is unconstrained, so the value is boxed to object before the as-casts; a direct
        // conversion from T to XElement would not compile.
        XElement element = (object)source as XElement;
        if (element != null)
        {
            // IsEmpty is true only for an element written with no content, such as <a/>, which
            // gives no callback, while <a></a> is not empty and delivers "". Value joins all
            // descendant text, so <a>1<b>2</b></a> yields "12".
            if (!element.IsEmpty)
            {
                text = element.Value;
            }
        }
        else
        {
            XAttribute attribute = (object)source as XAttribute;
            if (attribute == null)
            {
                return;
            }

            // An attribute's Value is never null, so any attribute reaches the callback.
            text = attribute.Value;
        }

        // Only an element with no content leaves text null at this point.
        if (text != null)
        {
            callback(text);
        }
    }

    /// <summary>
    /// Collects the text through ReadTextValue into a captured local rather than parsing inside
    /// that callback, so a null source, an element with no content or a foreign type all stop at
    /// the null check.
    /// </summary>
    public static void ReadIntValue<T>(Action<int> callback, T source)
    {
        string text = null;
        ReadTextValue<T>(value => text = value, source);
        if (text == null)
        {
            return;
        }

        int result;
        // With no culture argument, int.TryParse uses the current culture and integer style: " 42
        // " and "-7" parse, while "4.2", "0x10" and "3000000000" (above Int32.MaxValue) fail and
        // the callback is skipped.
        if (int.TryParse(text, out result))
        {
            callback(result);
        }
    }

    /// <summary>
    /// Same flow as ReadIntValue but unsigned: "3000000000" succeeds here, while "-1" fails and
    /// gives no callback.
    /// </summary>
    public static void ReadUintValue<T>(Action<uint> callback, T source)
    {
        string text = null;
        ReadTextValue<T>(value => text = value, source);
        if (text == null)
        {
            return;
        }

        uint result;
        if (uint.TryParse(text, out result))
        {
            callback(result);
        }
    }

    /// <summary>
    /// The callback type is nullable, yet it only ever receives a parsed, non-null date; failure to
    /// parse means no call at all.
    /// </summary>
    public static void ReadDateValue<T>(Action<DateTime?> callback, T source)
    {
        string text = null;
        ReadTextValue<T>(value => text = value, source);
        if (text == null)
        {
            return;
        }

        // Both format strings are decoded on every call and tried under the invariant culture, so
        // a text matching either one is read the same way on any machine.
        string[] formats = new string[] { ResourceTextDecoder.DecodeText("", 59615), ResourceTextDecoder.DecodeText("", 62998) };
        DateTime date;
        if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            callback(date);
            return;
        }

        // The fallback parse uses the current culture, so for text that matched neither exact
        // format, the order of day and month and whether parsing succeeds at all follow the
        // machine's regional settings.
        if (DateTime.TryParse(text, out date))
        {
            callback(date);
        }
    }

    /// <summary>
    /// Finds the first direct child of root named elementName and passes its children to the
    /// callback; a missing container or no matching children means no call. root must not be null,
    /// and both names are plain strings, so they only match elements in no namespace.
    /// </summary>
    public static void GetChildElements(XElement root, string elementName, string childName, Action<IEnumerable<XElement>> callback)
    {
        XElement container = root.Element(elementName);
        if (container == null)
        {
            return;
        }

        // A null childName selects every child element, otherwise only children with that exact
        // name. ToList fixes the set before the callback, so the callback can add or remove
        // children of the container without disturbing the list it was given.
        List<XElement> children = (childName == null ? container.Elements() : container.Elements(childName)).ToList();
        if (children.Any())
        {
            callback(children);
        }
    }

    /// <summary>
    /// Runs ReadTextValue synchronously; the callback has already run, or been skipped, by the time
    /// the completed task is returned.
    /// </summary>
    public static Task TryGetAttributeStringAsync(Action<string> callback, XAttribute source)
    {
        ReadTextValue(callback, source);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Same synchronous wrapper as TryGetAttributeStringAsync, for element text; an element with no
    /// content gives no callback.
    /// </summary>
    public static Task TryGetValueStringAsync(Action<string> callback, XElement source)
    {
        ReadTextValue(callback, source);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Synchronous wrapper over GetChildElements, so a null childName still means all children
    /// here.
    /// </summary>
    public static Task TryGetElementsAsync(XElement root, string elementName, string childName, Action<IEnumerable<XElement>> callback)
    {
        GetChildElements(root, elementName, childName, callback);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike GetChildElements, childName goes straight to Elements; a null string converts to a
    /// null XName, for which Elements yields nothing, so null ends without a callback instead of
    /// selecting all children.
    /// </summary>
    public static async Task GetChildElementsAsync(XElement root, string elementName, string childName, Func<IEnumerable<XElement>, Task> callback)
    {
        XElement container = root.Element(elementName);
        if (container == null)
        {
            return;
        }

        List<XElement> children = container.Elements(childName).ToList();
        if (children.Any())
        {
            // The callback is awaited, so this task completes only after the caller's asynchronous
            // work on the children, and exceptions from it surface through the returned task.
            await callback(children);
        }
    }

    /// <summary>
    /// Keeps children whose local name appears in names, comparing ordinally and ignoring
    /// namespaces, unlike the name lookups above. Output keeps document order, not the order of
    /// names; a name listed twice does not duplicate an element; names is only read when the
    /// container has children.
    /// </summary>
    public static void FilterChildElements(XElement root, string elementName, string[] names, Action<IEnumerable<XElement>> callback)
    {
        XElement container = root.Element(elementName);
        if (container == null)
        {
            return;
        }

        List<XElement> children = container.Elements().Where(child => names.Contains(child.Name.LocalName)).ToList();
        if (children.Any())
        {
            callback(children);
        }
    }

    /// <summary>
    /// Asynchronous twin of FilterChildElements with the same selection rules; the returned task
    /// ends after the caller's awaited work on the filtered children.
    /// </summary>
    public static async Task FilterChildElementsAsync(XElement root, string elementName, string[] names, Func<IEnumerable<XElement>, Task> callback)
    {
        XElement container = root.Element(elementName);
        if (container == null)
        {
            return;
        }

        List<XElement> children = container.Elements().Where(child => names.Contains(child.Name.LocalName)).ToList();
        if (children.Any())
        {
            await callback(children);
        }
    }

    /// <summary>
    /// The three decoded texts fill the XDeclaration's version, encoding and standalone fields in
    /// that order, and root becomes the document's only top-level element.
    /// </summary>
    public static XDocument CreateDocument(XElement root)
    {
        return new XDocument(
            new XDeclaration(ResourceTextDecoder.DecodeText("", 63716), ResourceTextDecoder.DecodeText("", 58004), ResourceTextDecoder.DecodeText("", 59158)),
            root);
    }

    /// <summary>
    /// Fixes the output layout, and the bytes produced here are what UpdateChecksumAttribute
    /// hashes, so any change to these settings changes the checksum of an otherwise identical
    /// document.
    /// </summary>
    public static void SaveDocument(XDocument document, Stream stream)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        // The parameterless UTF8Encoding emits no byte order mark, so the output begins directly
        // with the XML text.
        settings.Encoding = new UTF8Encoding();
        settings.ConformanceLevel = ConformanceLevel.Document;
        // None leaves line breaks inside text and attribute values as they are; NewLineChars below
        // governs only the breaks the writer adds for indentation.
        settings.NewLineHandling = NewLineHandling.None;
        settings.NewLineChars = ResourceTextDecoder.DecodeText("", 62344);
        settings.IndentChars = "";
        // Indenting with an empty IndentChars puts each element on its own line, separated by
        // NewLineChars, with no leading whitespace.
        settings.Indent = true;

        // XmlWriterSettings leaves CloseOutput false by default, so disposing the writer flushes
        // it into the stream but leaves the caller's stream open.
        XmlWriter writer = XmlWriter.Create(stream, settings);
        try
        {
            document.Save(writer);
        }
        finally
        {
            // Dispose flushes buffered output; without it the stream could hold only part of the
            // document.
            if (writer != null)
            {
                ((IDisposable)writer).Dispose();
            }
        }
    }

    /// <summary>
    /// Hashes a slice of the UTF-8 text chosen by markers built around rootName, appends
    /// ChecksumSuffix, and returns the Crc16 result formatted and lowercased. If either of the
    /// first two markers is absent, IndexOf returns -1 and Substring throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string ComputeChecksum(byte[] data, string rootName)
    {
        string text = Encoding.UTF8.GetString(data);
        // Cuts the text at the first occurrence of the marker formed from rootName between two
        // decoded texts, so everything from that point on stays out of the hash.
        string content = text.Substring(0, text.IndexOf(ResourceTextDecoder.DecodeText("", 63012) + rootName + ResourceTextDecoder.DecodeText("", 59959)));
        // Within what remains, drops everything before the first occurrence of the second marker
        // formed from rootName, so the slice now starts at that marker.
        content = content.Substring(content.IndexOf(ResourceTextDecoder.DecodeText("", 57814) + rootName));
        // Then removes text up to and including the first character of the first occurrence of the
        // decoded text that also ends the cut-off marker; if that text is absent, -1 plus 1 gives
        // 0 and nothing is removed.
        content = content.Substring(content.IndexOf(ResourceTextDecoder.DecodeText("", 59959)) + 1) + ChecksumSuffix;
        Crc16 crc = new Crc16();
        // The slice is encoded back to UTF-8 before hashing, and the result is a ushort, so it
        // lies between 0 and 65535.
        ushort value = crc.CalculateCrc16((IList<byte>)Encoding.UTF8.GetBytes(content));
        // Lowercasing makes the text comparable with VerifyChecksum's lowercased expected value,
        // whatever letter case the decoded format produces.
        return value.ToString(ResourceTextDecoder.DecodeText("", 62321)).ToLowerInvariant();
    }

    /// <summary>
    /// Recomputes from the raw bytes and compares lowercase text, so an expected value differing
    /// only in letter case still matches; expected must not be null, and bytes missing a required
    /// marker throw from ComputeChecksum instead of returning false.
    /// </summary>
    public static bool VerifyChecksum(byte[] data, string rootName, string expected)
    {
        return ComputeChecksum(data, rootName) == expected.ToLowerInvariant();
    }

    /// <summary>
    /// The checksum is taken from the document as it stands before the attribute is set, so calling
    /// this again hashes a document that already carries the previous value.
    /// </summary>
    public static void UpdateChecksumAttribute(XDocument document, string rootName)
    {
        // ToArray copies out exactly the bytes SaveDocument wrote into the in-memory stream.
        MemoryStream stream = new MemoryStream();
        try
        {
            SaveDocument(document, stream);
            // Exceptions from ComputeChecksum, such as a missing marker, are not caught here and
            // propagate after the stream is disposed.
            string checksum = ComputeChecksum(stream.ToArray(), rootName);
            try
            {
                // SetAttributeValue adds or replaces the attribute. If the document has no
                // top-level element named rootName, Element returns null, and the resulting
                // exception is swallowed, leaving the document unchanged.
                document.Element(rootName).SetAttributeValue(ResourceTextDecoder.DecodeText("", 58051), checksum);
            }
            catch
            {
            }
        }
        finally
        {
            if (stream != null)
            {
                ((IDisposable)stream).Dispose();
            }
        }
    }

    /// <summary>
    /// Constants resolve at compile time, and many entries alias others, so changing a base value
    /// such as HeaderTag also changes every alias built on it. Several different names share one
    /// text: NameTag and ShortNameTag are both "N", ParentIdTag and ProcessIdTag both "PID", and
    /// TypeTag, TypeLabelTag and DataTypeTag all "Type", so an element written under one is read
    /// under the others.
    /// </summary>
    public static class FormatTags
    {
        public const string DataTag = "Data";
        public const string HeaderTag = "Header";
        public const string MetaDatasTag = "Meta-Datas";
        public const string LogTag = "Log";
        public const string UsTag = "Us";
        public const string UTag = "U";
        public const string UserGuidTag = "UGuId";
        public const string DatabaseTag = "Database";
        public const string TreeViewTag = "TreeView";
        public const string NodeTag = "Node";
        public const string LinkTag = "Link";
        public const string IsShortcutTag = "IsShortcut";
        public const string FormatVersionTag = "FormatVersion";
        public const string RegionIdTag = "RegionId";
        public const string ChildRegionIdTag = "ChildRegionId";
        public const string FileCreatorTag = "FileCreator";
        public const string AssemblyVersionTag = "AssemblyVersion";
        public const string FileOwnerTag = "FileOwner";
        public const string DatabaseVersionTag = "DatabaseVersion";
        public const string LastUsedDatabaseVersionTag = "LastUsedDatabaseVersion";
        public const string LastSavedDateTag = "LastSavedDate";
        public const string MdTag = "Md";
        /// <summary>
        /// KeyTag and LowerTypeTag are lowercase, and XML names are case-sensitive, so "type" and
        /// TypeTag's "Type" are different names.
        /// </summary>
        public const string KeyTag = "key";
        public const string MessageTag = "Message";
        public const string TypeTag = "Type";
        public const string IdTag = "Id";
        public const string GuidTag = "Guid";
        public const string NameTag = "N";
        public const string DescriptionTag = "Description";
        public const string ImageTag = "Image";
        public const string LowerTypeTag = "type";
        public const string TypeLabelTag = "Type";
        public const string IndexTag = "Index";
        public const string CountTag = "Count";
        public const string ValueTag = "V";
        public const string GroupValueTag = "GV";
        public const string GroupValueTypeTag = "GVTy";
        public const string AtIdTag = "AtId";
        public const string CodeTag = "C";
        public const string SourceTag = "S";
        public const string RawIvTag = "RawIV";
        public const string SortOrderTag = "SO";
        public const string ObjectIdTag = "OID";
        public const string ParentIdTag = "PID";
        public const string PartTag = "P";
        public const string PartsTag = "Ps";
        public const string AttributeTag = "A";
        public const string AttributesTag = "As";
        public const string MethodTag = "M";
        public const string MethodsTag = "Ms";
        public const string MethodIdTag = "MID";
        public const string BlockIdTag = "BID";
        public const string RuleTag = "R";
        public const string RulesTag = "Rs";
        public const string MethodParamTag = "MP";
        public const string MethodParamsTag = "MPs";
        public const string InspectionGuidTag = "IGuId";
        public const string InspectionGuidsTag = "IGuIds";
        public const string InspectionDefinitionsTag = "InspectionDefinitions";
        public const string InspectionTypeTag = "IT";
        public const string ChildInspectionTypeTag = "CIT";
        public const string ScopeTag = "Scope";
        public const string ShortNameTag = "N";
        public const string ProcessIdTag = "PID";
        public const string DataTypeTag = "Type";
        public const string DataTypeCodeTag = "dTp";
        public const string InspectionIdTag = "IID";
        public const string DateTimeTag = "DT";
        public const string InspectionBlocksTag = "IBs";
        public const string InspectionBlockTag = "IB";
        public const string GroupsTag = "Gs";
        public const string GroupTag = "G";
        public const string GroupIdTag = "GID";
        public const string SubTestsTag = "STs";
        public const string SubTestTag = "ST";
        public const string AxesTag = "AXs";
        public const string AxisTag = "AX";
        public const string MaxTag = "Max";
        public const string MinTag = "Min";
        public const string AxisTypeTag = "AXType";
        public const string PointsTag = "PTs";
        public const string PointTag = "PT";
        /// <summary>
        /// The only char constant in this block; unlike the tags, it can be passed wherever a char
        /// is required.
        /// </summary>
        public const char ListSeparatorChar = ';';
        public const string LimitTag = "L";
        public const string LimitsTag = "Ls";
        public const string AtTemplatesTag = "AT_templates";
        public const string AtTag = "AT";
        public const string AtsTag = "ATs";
        public const string AtHeaderTag = "AT_Header";
        public const string AtFooterTag = "AT_Footer";
        public const string StepTag = "Step";
        public const string StepsTag = "Steps";
        public const string PropTag = "Prop";
        public const string PropsTag = "Props";
        public const string CommandTag = "Command";
        public const string CommandsTag = "Commands";
        public const string CpTag = "CP";
        public const string CpsTag = "CPs";
        public const string OtfTag = "OTF";
        public const string StepKeyTag = "Step";
        public const string InspectionTag = "I";
        public const string IsTag = "Is";
        public const string SerialTag = "ISer";
        public const string InspectionNameTag = "INm";
        public const string InspectionMinNameTag = "IMiNm";
        public const string InspectionCodeTag = "ICode";
        public const string CalibrationDateTag = "ICalD";
        public const string SoftwareVersionTag = "ISwV";
        public const string HardwareVersionTag = "IHwV";
        public const string LanguageTag = "ILang";
        public const string FileIdTag = "IFiD";
        public const string UserIdTag = "IUsD";
        public const string DocumentVersionTag = "IDocV";
        public const string PartCodeTag = "IPCode";
        public const string MethodCountTag = "MC";
        public const string ChildNodeTag = "CN";
        public const string ChildNodesTag = "CNs";
        public const string BlockFieldTag = "BF";
        public const string BlockFieldsTag = "BFs";

        // The tag names the padfx and atmpx translators write and read. Their callers name this class
        // Keyword, PadfxConstants, PadfxSchema, PadfxContainer, Xml, Grammar, Configuration and Constants.
        public const string RootElement = "padfx";
        public const string Guid = "Guid";
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Type = "Type";
        public const string Value = "Value";
        /// <summary>
        /// From here many names alias the short tags above; Header, HostInformation and
        /// HEADER_ELEMENT all resolve to "Header" and move together with HeaderTag.
        /// </summary>
        public const string Header = HeaderTag;
        public const string Region = RegionIdTag;
        /// <summary>
        /// Language is set to ChildRegionIdTag, so it names the same "ChildRegionId" element as
        /// CHILD_REGION_ID_ELEMENT.
        /// </summary>
        public const string Language = ChildRegionIdTag;
        public const string Creator = "Creator";
        public const string IonSmartQcVersion = AssemblyVersionTag;
        public const string Owner = "Owner";
        public const string DatabaseVersion = DatabaseVersionTag;
        public const string LastUsedDataDisplayVersion = "LastUsedDataDisplayVersion";
        public const string SavedDate = LastSavedDateTag;
        public const string Metadata = "Metadata";
        public const string Property = "Property";
        public const string Log = LogTag;
        public const string Message = MessageTag;
        public const string Data = DataTag;
        /// <summary>
        /// ObjectTable and ObjectItem are second names for Data and StructureObject, and each pair
        /// serializes identically.
        /// </summary>
        public const string ObjectTable = Data;
        public const string StructureObject = "StructureObject";
        public const string ObjectItem = StructureObject;
        public const string StructureObjectId = "StructureObjectID";
        public const string StructureObjectName = Name;
        public const string StructureObjectParent = "ParentStructureObjectGuid";
        public const string RootParentData = "";
        public const string StructureObjectParameters = "Parameters";
        public const string StructureObjectTests = "Tests";
        public const string StructureObjectAttachments = "Resources";
        public const string StructureObjectComment = "Comment";
        public const string InstrumentTable = "Instruments";
        public const string InstrumentItem = "Instrument";
        public const string HardwareVersion = "HardwareVersion";
        public const string MIName = "MiName";
        public const string SoftwareVersion = "SoftwareVersion";
        public const string UserData = "UserData";
        public const string SerialNumber = "SerialNumber";
        public const string CalibrationDate = "CalibrationDate";
        public const string ProfileCode = "ProfileCode";
        public const string UserTable = "UserTable";
        public const string UserItem = "UserItem";
        public const string SingleTest = "SingleTest";
        public const string PredefinedInspection = "PredefinedInspection";
        public const string CustomInspection = "CustomInspection";
        public const string AutoSequence = "AutoSequence";
        public const string AbstractInspection = "AbstractInspection";
        public const string InspectionId = "InspectionId";
        /// <summary>
        /// Measurement resolves to "SingleTest", and MeasurementGuid and MeasurementBaseGuid both
        /// resolve to "Guid", so they name the same element.
        /// </summary>
        public const string Measurement = SingleTest;
        public const string MeasurementGuid = Guid;
        public const string MeasurementPlanningId = Id;
        public const string MeasurementBaseGuid = Guid;
        public const string MeasurementInstrumentGuids = "InstrumentGuids";
        public const string MeasurementInstrumentGuid = "InstrID";
        public const string MeasurementUserGuid = Creator;
        public const string MeasurementParameters = "Params";
        public const string MeasurementParameter = "Param";
        public const string MeasurementParameterId = Id;
        public const string MeasurementParameterValue = Value;
        public const string MeasurementParameterWithGenericValue = MeasurementParameter;
        /// <summary>
        /// This is "ID" while MeasurementParameterId is "Id"; since XML names are case-sensitive,
        /// these are distinct names for the same "Param" element.
        /// </summary>
        public const string MeasurementParameterWithGenericValueId = "ID";
        public const string MeasurementParameterWithGenericValueValues = "GenericValue";
        public const string MeasurementParameterWithGenericValueType = Type;
        public const string MeasurementParameterGenericValue = Value;
        public const string MeasurementParameterGenericValueId = Id;
        public const string MeasurementLimits = "Limits";
        public const string MeasurementResults = "Results";
        public const string MeasurementGraphs = "Graphs";
        public const string MeasurementStatus = "Status";
        public const string MeasurementComment = StructureObjectComment;
        public const string MeasurementGraph = "Graph";
        public const string MeasurementGraphElementGraphId = "GraphId";
        public const string MeasurementGraphElementStreamElements = "Stream";
        /// <summary>
        /// StreamElement equals MeasurementGraphElementStreamElements and AxisElement equals
        /// StreamElementAxisElements, so the collection and item names share one text.
        /// </summary>
        public const string StreamElement = "Stream";
        public const string StreamElementStreamId = Id;
        public const string StreamElementAxisElements = "Axis";
        public const string StreamElementPointElements = "Point";
        public const string AxisElement = "Axis";
        public const string AxisElementAxisId = Id;
        public const string AxisElementMin = MinTag;
        public const string AxisElementMax = MaxTag;
        public const string PointElementComponents = "Point";
        public const string ResultItem = "Result";
        public const string ResultItemResultId = Id;
        public const string ResultItemValue = Value;
        public const string ResultItemStatus = MeasurementStatus;
        public const string MeasurementLimitItem = "Limit";
        public const string MeasurementLimitItemLimitId = Id;
        public const string MeasurementLimitItemValue = Value;
        public const string PredefinedInspectionGuid = Guid;
        public const string PredefinedInspectionPlanningId = InspectionId;
        public const string PredefinedInspectionBaseGuid = "BaseGuid";
        public const string PredefinedInspectionInstrumentGuid = "InstrumentGuid";
        public const string PredefinedInspectionUserGuid = "UserGuid";
        public const string PredefinedInspectionTestDateTime = "TestDateTime";
        public const string PredefinedInspectionResult = MeasurementStatus;
        public const string PredefinedInspectionComment = StructureObjectComment;
        public const string PredefinedInspectionChildren = "Children";
        public const string PredefinedInspectionChild = AbstractInspection;
        public const string PredefinedInspectionChildId = Id;
        public const string PredefinedInspectionChildValue = Value;

        /// <summary>
        /// Members that share a name with an outer constant, such as Guid and Name, are qualified
        /// with FormatTags, because an unqualified Guid inside this class would refer to itself and
        /// fail to compile as a circular definition.
        /// </summary>
        public static class TestInspection
        {
            public const string Self = AbstractInspection;
            public const string ParentGuid = "ParentGuid";
            public const string Guid = FormatTags.Guid;
            public const string Name = FormatTags.Name;
            public const string Scope = ScopeTag;
            public const string BaseGuid = PredefinedInspectionBaseGuid;
            public const string TestDateTime = PredefinedInspectionTestDateTime;
            public const string Status = MeasurementStatus;
            public const string Comment = StructureObjectComment;
            public const string Tests = PredefinedInspectionChildren;
        }

        /// <summary>
        /// Reuses TestInspection.ParentGuid, so both inspection groups name the parent link
        /// "ParentGuid"; PredefinedValueInfoDefaultIndex is an int, not a tag.
        /// </summary>
        public static class TestCustomInspection
        {
            public const string Self = CustomInspection;
            public const string Guid = FormatTags.Guid;
            public const string ParentGuid = TestInspection.ParentGuid;
            public const string GuidDefaultValue = "";
            public const string Name = FormatTags.Name;
            public const string Scope = ScopeTag;
            public const string BaseGuid = PredefinedInspectionBaseGuid;
            public const string InstrumentGuid = PredefinedInspectionInstrumentGuid;
            public const string UserGuid = PredefinedInspectionUserGuid;
            public const string TestDateTime = PredefinedInspectionTestDateTime;
            public const string Status = MeasurementStatus;
            public const string Comment = StructureObjectComment;
            public const string Tests = PredefinedInspectionChildren;
            public const string DataType = "DataType";
            public const string ValueList = FormatTags.Value;
            public const int PredefinedValueInfoDefaultIndex = 0;
        }

        /// <summary>
        /// TestType and DefaultType are lowercase texts; "command" differs from CommandTag's
        /// "Command" only by case, so as XML text they are different strings.
        /// </summary>
        public static class AutoTest
        {
            public static class Command
            {
                public const string Self = CommandTag;
                public const string Type = FormatTags.Type;
                public const string TestType = "measurement";
                public const string DefaultType = "command";
                public const string Index = IndexTag;
                public const string Id = FormatTags.Id;
                public const string Parameters = "Parameters";
                public const string Tests = StructureObjectTests;
            }

            public static class CommandParameter
            {
                public const string Self = MeasurementParameter;
                /// <summary>
                /// "ID" here matches MeasurementParameterWithGenericValueId, not FormatTags.Id,
                /// while Self is the same "Param" name.
                /// </summary>
                public const string Id = "ID";
                public const string Value = FormatTags.Value;
                public const string OnTheFly = "OnTheFly";
            }
        }

        /// <summary>
        /// Value3 aliases Value1, so both are "Parameter"; Result resolves to "Status" through
        /// MeasurementStatus.
        /// </summary>
        public static class Tag
        {
            public const string AutoSequence = FormatTags.AutoSequence;
            public const string Version = "Version";
            public const string BaseGuid = PredefinedInspectionBaseGuid;
            public const string InstrumentGuid = PredefinedInspectionInstrumentGuid;
            public const string Properties = "Properties";
            public const string Steps = StepsTag;
            public const string Step = StepTag;
            public const string Index = IndexTag;
            public const string StepCount = CountTag;
            public const string Commands = CommandsTag;
            public const string Result = MeasurementStatus;
            public const string AutoTestComment = StructureObjectComment;
            public const string Attachment = "Resource";
            public const string Value = FormatTags.Value;
            public const string Value1 = "Parameter";
            public const string Value2 = "Values";
            public const string Value3 = Value1;
        }

        /// <summary>
        /// Id here is "ParameterId", while ValueId carries the shared "Id" name.
        /// </summary>
        public static class Attribute
        {
            public const string Guid = FormatTags.Guid;
            public const string Id = "ParameterId";
            public const string Type = FormatTags.Type;
            public const string ValueId = FormatTags.Id;
        }

        /// <summary>
        /// MainResource evaluates to "main.padfx".
        /// </summary>
        public static class Filenames
        {
            public const string ExtensionMain = ".padfx";
            public const string MainResource = "main" + ExtensionMain;
        }

        /// <summary>
        /// Constant initializers may refer to constants declared later, so this still evaluates to
        /// "main.xml".
        /// </summary>
        public const string PART_PROJECT_MAIN_FILENAME = "main" + EXTENSION;
        public const string EXTENSION = ".xml";
        public const string AUTOSEQUENCEGROUP_ELEMENT = AtTemplatesTag;
        public const string CONTENT = "id";
        public const string HEADER_ELEMENT = HeaderTag;
        public const string DATABASE_VERSION_ELEMENT = DatabaseVersionTag;
        public const string MASTER_REGION_ID_ELEMENT = RegionIdTag;
        public const string CHILD_REGION_ID_ELEMENT = ChildRegionIdTag;
        public const string GUID_ELEMENT = GuidTag;
        public const string CREATOR_ELEMENT = FileCreatorTag;
        public const string OWNER_ELEMENT = FileOwnerTag;
        public const string ASSEMBLY_VERSION_ELEMENT = AssemblyVersionTag;
        public const string VERSION_ELEMENT = FormatVersionTag;
        public const string CREATIONDATE_ELEMENT = LastSavedDateTag;
        public const string TREEVIEW_ELEMENT = TreeViewTag;
        public const string TREEVIEW_NODE_ELEMENT = NodeTag;
        public const string NODE_ID_ATTRIBUTE = IdTag;
        public const string NODE_TYPE_ELEMENT = TypeTag;
        public const string NODE_PARENTID_ELEMENT = ParentIdTag;
        public const string NODE_NAME_ELEMENT = NameTag;
        public const string NODE_LINK_ELEMENT = LinkTag;
        public const string NODE_ISSHORTCUT_ELEMENT = IsShortcutTag;
        public const string DATA_ELEMENT = DataTag;
        public const string DATA_AUTOSEQUENCES_ELEMENT = AtsTag;
        public const string DATA_AUTOSEQUENCE_ELEMENT = AutoSequence;
        /// <summary>
        /// Explorer resolves to "InspectionDefinitions", and the names below map onto header tags:
        /// FirmwareVersion to "DatabaseVersion", Pixel to "FileOwner", AgentName to "FileCreator",
        /// AgentVersion to "AssemblyVersion" and TimestampUtc to "LastSavedDate".
        /// </summary>
        public const string Explorer = InspectionDefinitionsTag;
        public const string HostInformation = HeaderTag;
        public const string FirmwareVersion = DatabaseVersionTag;
        public const string Pixel = FileOwnerTag;
        public const string AgentName = FileCreatorTag;
        public const string AgentVersion = AssemblyVersionTag;
        public const string FxStdValueSetVersion = LastUsedDatabaseVersionTag;
        public const string TimestampUtc = LastSavedDateTag;
        /// <summary>
        /// Resolves to "Data", the same name as DATA_ELEMENT, Data and ObjectTable.
        /// </summary>
        public const string CustomInspections = DataTag;
    }
}
