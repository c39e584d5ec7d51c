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

internal static class XmlHelpers
{
    private static readonly string ChecksumSuffix = ResourceTextDecoder.DecodeText("", 61511);

    public static void ReadTextValue<T>(Action<string> callback, T source)
    {
        if (source == null)
        {
            return;
        }

        string text = null;
        XElement element = (object)source as XElement;
        if (element != null)
        {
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

            text = attribute.Value;
        }

        if (text != null)
        {
            callback(text);
        }
    }

    public static void ReadIntValue<T>(Action<int> callback, T source)
    {
        string text = null;
        ReadTextValue<T>(value => text = value, source);
        if (text == null)
        {
            return;
        }

        int result;
        if (int.TryParse(text, out result))
        {
            callback(result);
        }
    }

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

    public static void ReadDateValue<T>(Action<DateTime?> callback, T source)
    {
        string text = null;
        ReadTextValue<T>(value => text = value, source);
        if (text == null)
        {
            return;
        }

        string[] formats = new string[] { ResourceTextDecoder.DecodeText("", 59615), ResourceTextDecoder.DecodeText("", 62998) };
        DateTime date;
        if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            callback(date);
            return;
        }

        if (DateTime.TryParse(text, out date))
        {
            callback(date);
        }
    }

    public static void GetChildElements(XElement root, string elementName, string childName, Action<IEnumerable<XElement>> callback)
    {
        XElement container = root.Element(elementName);
        if (container == null)
        {
            return;
        }

        List<XElement> children = container.Elements(childName).ToList();
        if (children.Any())
        {
            callback(children);
        }
    }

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
            await callback(children);
        }
    }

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

    public static XDocument CreateDocument(XElement root)
    {
        return new XDocument(
            new XDeclaration(ResourceTextDecoder.DecodeText("", 63716), ResourceTextDecoder.DecodeText("", 58004), ResourceTextDecoder.DecodeText("", 59158)),
            root);
    }

    public static void SaveDocument(XDocument document, Stream stream)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = new UTF8Encoding();
        settings.ConformanceLevel = ConformanceLevel.Document;
        settings.NewLineHandling = NewLineHandling.None;
        settings.NewLineChars = ResourceTextDecoder.DecodeText("", 62344);
        settings.IndentChars = "";
        settings.Indent = true;

        XmlWriter writer = XmlWriter.Create(stream, settings);
        try
        {
            document.Save(writer);
        }
        finally
        {
            if (writer != null)
            {
                ((IDisposable)writer).Dispose();
            }
        }
    }

    public static string ComputeChecksum(byte[] data, string rootName)
    {
        string text = Encoding.UTF8.GetString(data);
        string content = text.Substring(0, text.IndexOf(ResourceTextDecoder.DecodeText("", 63012) + rootName + ResourceTextDecoder.DecodeText("", 59959)));
        content = content.Substring(content.IndexOf(ResourceTextDecoder.DecodeText("", 57814) + rootName));
        content = content.Substring(content.IndexOf(ResourceTextDecoder.DecodeText("", 59959)) + 1) + ChecksumSuffix;
        Crc16 crc = new Crc16();
        ushort value = crc.CalculateCrc16((IList<byte>)Encoding.UTF8.GetBytes(content));
        return value.ToString(ResourceTextDecoder.DecodeText("", 62321)).ToLowerInvariant();
    }

    public static bool VerifyChecksum(byte[] data, string rootName, string expected)
    {
        return ComputeChecksum(data, rootName) == expected.ToLowerInvariant();
    }

    public static void UpdateChecksumAttribute(XDocument document, string rootName)
    {
        MemoryStream stream = new MemoryStream();
        try
        {
            SaveDocument(document, stream);
            string checksum = ComputeChecksum(stream.ToArray(), rootName);
            try
            {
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
    }
}
