using Ion.Sdk.Ddr;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// An answer of an inspection that its data type offers; its enum value is the status it gives.
    /// </summary>
    public class PredefinedInspectionValue : Value
    {
        internal PredefinedInspectionValue(IMeasurementInspectionDataTypePredefinedValueInfo info) : base(info.Name)
        {
            Info = info;
        }

        public IMeasurementInspectionDataTypePredefinedValueInfo Info { get; }

        internal GeneralStatus Status => (GeneralStatus)Info.EnumValue;

        public override string GetText(LanguageInfo languageInfo = null) => Info.GetText(languageInfo);

        public override Task<string> GetTextAsync(LanguageInfo languageInfo = null) => Task.FromResult(GetText(languageInfo));
    }

    /// <summary>
    /// An answer of an inspection that its data type does not offer: only its status is known.
    /// </summary>
    public class UnknownInspectionValue : Value
    {
        internal UnknownInspectionValue(GeneralStatus status) : base(status.ToString())
        {
            Status = status;
        }

        internal GeneralStatus Status { get; }

        public override string GetText(LanguageInfo languageInfo = null) => Status.ToString();

        public override Task<string> GetTextAsync(LanguageInfo languageInfo = null) => Task.FromResult(GetText(languageInfo));
    }
}
