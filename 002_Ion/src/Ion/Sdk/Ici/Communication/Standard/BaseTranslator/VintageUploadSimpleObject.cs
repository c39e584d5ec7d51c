/*
 * Plain holder pairing a name and identifier with one upload line's text.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    public class VintageUploadSimpleObject
    {
        public string Name { get; set; }
        public string GuId { get; set; }
        public string UploadLine { get; set; }
    }
}
