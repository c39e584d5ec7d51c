/*
 * Identifies a value data type by its numeric id and name.
 */
namespace Ion.Sdk.Ddr
{
    public interface IParameterValueTypeInfo
    {
        int Id { get; }
        string Name { get; }
    }
}
