/*
 * Lists the projects stored on an instrument over an IPP connection. The parameterless DoWork
 * override passes the connection given to the constructor to IppTools.UseIppCommunication, which
 * runs the private DoWork overload. That overload checks the license, sends a get-list-of-projects
 * command and builds an IciProjectInfo from each reply item tagged as project text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

internal class IppProjectListWorker : InstrumentChannelWorkerBase<IEnumerable<IciProjectInfo>>
{
    private IppConnection connection;

    protected override Task<IEnumerable<IciProjectInfo>> DoWork()
    {
        return IppTools.UseIppCommunication(connection, DoWork);
    }

    public IppProjectListWorker(IppConnection connection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        this.connection = connection;
    }

    private Task<IEnumerable<IciProjectInfo>> DoWork(IppConnection client)
    {
        // The license check runs before any command is sent and gets the same cancellation
        // callbacks as the command.
        IppTools.CheckLicense(client, ShouldCancel, HandlePossibleCancelRequest);

        List<IciProjectInfo> projInfos = new List<IciProjectInfo>();
        var getProjectNames = IppUtility.Commands.CreateGetListOfProjectsCommand();

        var res = IppTools.SendCommand(client, getProjectNames, ShouldCancel, ReportProgress);
        // An error is checked before cancellation, so an errored reply always throws, and the
        // exception carries no inner exception.
        if (res.WasError)
            throw new InstrumentChannelCommunicationException(default(Exception));
        if (res.WasCanceled)
            HandlePossibleCancelRequest();

        try
        {
            foreach (var item in res.Value)
            {
                // Items with any other tag are skipped, so an empty reply, or one with no project
                // text items, yields an empty list.
                if (item.Tag == IppUtility.Tags.PROJECT_TEXT)
                    projInfos.Add(IciProjectInfo.CreateFrom(item.Value));
            }

            ReportProgress(100);

            return Task.FromResult(projInfos.AsEnumerable());
        }
        catch (Exception ex)
        {
            // Any failure while reading the reply items, such as one thrown by CreateFrom, is
            // rethrown wrapped as a communication exception.
            throw new InstrumentChannelCommunicationException(ex);
        }
    }

}
