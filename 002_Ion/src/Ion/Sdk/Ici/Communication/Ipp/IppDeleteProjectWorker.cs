/*
 * Deletes a project's directory on the instrument over an IPP connection and yields true unless
 * the delete reports an error. DoWork calls DeleteProject with the stored projectInfo; inside
 * IppTools.UseIppCommunication the license is checked before info.FullPath is removed.
 */
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Data.Projects;


namespace Ion.Sdk.Ici.Communication.Ipp
{
    class IppDeleteProjectWorker : InstrumentChannelWorkerBase<bool>
    {
        IppConnection ippConnection;
        IciProjectInfo projectInfo;

        public IppDeleteProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }

        bool DeleteProject(IciProjectInfo info)
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                IppCommandResult<bool> result = IppTools.DeleteDirectory(ippConnection, info.FullPath, ShouldCancel);
                // A canceled delete goes to HandlePossibleCancelRequest; if that returns, flow
                // continues to the progress report and the error check below.
                if (result.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                ReportProgress(100);

                if (result.WasError)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return DeleteProject(projectInfo);
        }
    }
}
