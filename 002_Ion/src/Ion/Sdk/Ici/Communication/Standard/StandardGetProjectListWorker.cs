/*
 * Answers the project-list request without talking to the instrument. The list holds exactly one
 * project, built from StandardUtility.Defaults.PROJECT_NAME, and is returned as an already
 * completed task.
 */
namespace Ion.Sdk.Ici.Communication.Standard
{
    using Ion.Sdk.Ici.Data.Projects;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class StandardGetProjectListWorker : InstrumentChannelWorkerBase<IEnumerable<IciProjectInfo>>
    {
        #region Instrument Channel Worker

        private IEnumerable<IciProjectInfo> GetProjectList()
        {
            List<IciProjectInfo> list;

            list = new List<IciProjectInfo>();
            list.Add(IciProjectInfo.CreateFrom(StandardUtility.Defaults.PROJECT_NAME));

            return list;
        }

        /// <summary>
        /// No I/O happens here, so the task is finished on return and ShouldCancel is never
        /// consulted.
        /// </summary>
        protected override Task<IEnumerable<IciProjectInfo>> DoWork()
        {
            return Task.FromResult(this.GetProjectList());
        }

        #endregion

        public StandardGetProjectListWorker(InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
        }
    }
}
