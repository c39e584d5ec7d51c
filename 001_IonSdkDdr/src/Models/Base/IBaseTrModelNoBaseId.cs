namespace Ion.Sdk.Ddr.Models.Base
{
    /// <summary>
    /// Marks a translation model keyed by language and Id only, without a base id.
    /// </summary>
    public interface IBaseTrModelNoBaseId
    {
    }
}
