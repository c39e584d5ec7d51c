/*
 * Translation row that adds a nullable BaseId to TranslationModel's fields.
 */
namespace Ion.Sdk.Ddr.Models.LanguageTranslationModels
{
    using Ion.Sdk.Ddr.Models.Base;

    public class AttributeValueMeasurementLimitInfo : TranslationModel, IBaseTrModelWithBaseId
    {
        public int? BaseId { get; set; }
    }
}
