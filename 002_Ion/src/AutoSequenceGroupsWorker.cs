/*
 * Reads the list of auto-sequence groups from an instrument over an IPP connection. DoWork passes
 * the stored connection and the one-argument read method to IppTools.UseIppCommunication, which
 * supplies the connection the read works on. The read checks the license, sends the
 * list-of-projects command and turns each reply value tagged AUTOTEST_TEXT into a group info. It
 * reports 100 percent progress once the list is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ipp;

internal class AutoSequenceGroupsWorker : InstrumentChannelWorkerBase<IEnumerable<IciAutoSequenceGroupInfo>>
{
    private IppConnection ippConnection;

    /// <summary>
    /// C# picks the overload that takes an IppConnection as the delegate, because that overload
    /// matches the delegate's signature.
    /// </summary>
    private Task<IEnumerable<IciAutoSequenceGroupInfo>> ReadAutoSequenceGroupsInfo() =>
        IppTools.UseIppCommunication(this.ippConnection,
                                     this.ReadAutoSequenceGroupsInfo);

    protected override Task<IEnumerable<IciAutoSequenceGroupInfo>> DoWork() =>
        this.ReadAutoSequenceGroupsInfo();

    public AutoSequenceGroupsWorker(IppConnection ippConnection,
                                    InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
    }

    private Task<IEnumerable<IciAutoSequenceGroupInfo>> ReadAutoSequenceGroupsInfo(IppConnection pippConnection)
    {
        var autoSequenceGroupsInfo = new List<IciAutoSequenceGroupInfo>();

        var cmdListOfProjects = IppUtility.Commands.CreateGetListOfProjectsCommand();

        // The license check runs before any command is sent, and it gets the cancel check and a
        // callback that handles a cancel request.
        IppTools.CheckLicense(pippConnection, this.ShouldCancel, () => this.HandlePossibleCancelRequest());

        var result = IppTools.SendCommand(pippConnection, cmdListOfProjects, this.ShouldCancel, this.ReportProgress);
        // An error reply ends the read with a communication exception before the cancel case is
        // looked at.
        if (result.WasError)
        {
            throw new InstrumentChannelCommunicationException();
        }
        if (result.WasCanceled)
        {
            this.HandlePossibleCancelRequest();
        }

        // Any exception raised while building the list, including one thrown by CreateFrom, is
        // wrapped in InstrumentChannelCommunicationException.
        try
        {
            foreach (var taggedValue in result.Value)
            {
                // Values with any other tag are skipped, so a reply with no AUTOTEST_TEXT entries
                // yields an empty list rather than an error.
                if (taggedValue.Tag == IppUtility.Tags.AUTOTEST_TEXT)
                {
                    autoSequenceGroupsInfo.Add(IciAutoSequenceGroupInfo.CreateFrom(taggedValue.Value));
                }
            }
            this.ReportProgress(100);

            return Task.FromResult((IEnumerable<IciAutoSequenceGroupInfo>)autoSequenceGroupsInfo.AsEnumerable());
        }
        catch (System.Exception ex)
        {
            throw new Ion.Sdk.Ici.InstrumentChannelCommunicationException(ex);
        }
    }
}
