/*
 * Length limits for a structure object: 36 for its GUID and 21 for its name.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
#pragma warning disable 1591
    class Mi3102DownloadUploadLimitations
    {
        public const int StructureObjectGuIdLenghtLimit = 36;
        public const int StructureObjectNameLenghtLimit = 21;
    }
#pragma warning restore 1591
}
