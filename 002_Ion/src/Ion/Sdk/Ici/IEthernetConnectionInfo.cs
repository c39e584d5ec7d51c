/*
 * Connection info that adds the address and port of an Ethernet endpoint.
 */
namespace Ion.Sdk.Ici
{
    public interface IEthernetConnectionInfo : IConnectionInfo
    {
        string Address { get; }

        int Port { get; }
    }
}
