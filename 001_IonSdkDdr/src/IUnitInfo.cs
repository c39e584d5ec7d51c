/*
 * Unit with an identity, a name, and coded and display values, translatable per language.
 */
namespace Ion.Sdk.Ddr
{
    public interface IUnitInfo : IIdentifiableObject , ITranslatable
    {
        string CodedValue { get; }
        string DisplayValue { get; }
        string Name { get; }
    }
}
