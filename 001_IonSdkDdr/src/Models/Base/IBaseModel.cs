namespace Ion.Sdk.Ddr.Models.Base
{
    /// <summary>
    /// Root of every model stored in a catalogue table.
    /// </summary>
    public interface IBaseModel
    {
    }
}
