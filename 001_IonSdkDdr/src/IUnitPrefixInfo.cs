/*
 * Unit prefix with an identity, a name, a coded value and a double factor; it is translatable.
 */
namespace Ion.Sdk.Ddr
{
    public interface IUnitPrefixInfo : IIdentifiableObject , ITranslatable
    {
        string CodedValue { get; }
        double Factor { get; }
        string Name { get; }
    }
}
