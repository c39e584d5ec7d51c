/*
 * Two text kinds, alphanumeric and numeric, numbered from 1 with no zero value.
 */
namespace Ion.Sdk.Ici
{
    public enum BlackBoxMessageTextTypes
    {
        Alphanumeric = 1,
        Numeric = 2,
    }
}
