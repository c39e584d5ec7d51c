/*
 * Abstract base for per-language translation rows, where LangId selects the language of Caption,
 * Description and Notes.
 */
namespace Ion.Sdk.Ddr.Models.Base
{
    public abstract class TranslationModel : Model
    {
        public int LangId { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public string Notes { get; set; }
    }
}
