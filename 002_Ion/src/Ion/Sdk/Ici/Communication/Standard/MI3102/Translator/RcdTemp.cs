/*
 * Three string properties that start as empty strings, so they are non-null unless set to null.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{

    internal class RcdTemp
    {
        public string Tip { get; set; } = string.Empty;

        public string Faza { get; set; } = string.Empty;

        public string Selektivnost { get; set; } = string.Empty;
    }
}
