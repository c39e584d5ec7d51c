/*
 * Immutable holder for a send timeout, a receive timeout and a retry count, fixed at construction;
 * units and use are left to the code that reads them.
 */
namespace Ion.Sdk.Ici.Communication
{
    internal class IppConnectionSettings
    {
        private readonly int sendTimeout;

        private readonly int receiveTimeout;

        private readonly int retries;

        public int SendTimeout => sendTimeout;

        public int ReceiveTimeout => receiveTimeout;

        public int Retries => retries;

        public IppConnectionSettings(int sendTimeout, int receiveTimeout, int retries)
        {
            this.sendTimeout = sendTimeout;
            this.receiveTimeout = receiveTimeout;
            this.retries = retries;
        }
    }
}
