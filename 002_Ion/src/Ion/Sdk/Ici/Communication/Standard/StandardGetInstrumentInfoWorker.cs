/*
 * Fetches the instrument's identity over the channel's IPP connection. DoWork runs the get-info
 * command inside IppTools.UseIppCommunication and turns the reply value into an InstrumentInfo
 * with InstrumentInfo.ParseFrom.
 */
namespace Ion.Sdk.Ici.Communication.Standard
{
    using Ion.Sdk.Ici.Communication.Ipp;
    using Ion.Sdk.Ipp;
    using System.Threading.Tasks;

    internal class StandardGetInstrumentInfoWorker : InstrumentChannelWorkerBase<InstrumentInfo>
    {
        #region Fields

        /// <summary>
        /// Connection supplied by the owning channel. The lambda below uses the connection that
        /// UseIppCommunication hands it, whose parameter shadows this field.
        /// </summary>
        private IppConnection ippConnection;

        #endregion


        #region Instrument Channel Worker

        private Task<InstrumentInfo> GetInstrumentInfo()
        {
            return IppTools.UseIppCommunication(this.ippConnection, ippConnection =>
               {
                   var result =
                       StandardUtility.Commands.CreateAndSendGetInfoCommand(ippConnection, ShouldCancel);

                   // On cancel, the base class's HandlePossibleCancelRequest gets a chance to act
                   // before the reply is parsed.
                   if (result.WasCanceled)
                   {
                       HandlePossibleCancelRequest();
                   }

                   return Task.FromResult(InstrumentInfo.ParseFrom(result.Value));
               });
        }

        protected override Task<InstrumentInfo> DoWork()
        {
            return this.GetInstrumentInfo();
        }

        #endregion

        #region Constructor

        public StandardGetInstrumentInfoWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

        #endregion
    }
}
