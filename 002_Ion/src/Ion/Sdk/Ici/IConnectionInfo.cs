namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The connection to an instrument: an <see cref="ISerialConnectionInfo" /> or an <see cref="IEthernetConnectionInfo" />.
    /// </summary>
    public interface IConnectionInfo
    {
    }
}
