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
            list.Add(IciProjectInfo.CreateFrom("A|/root/Attester|83c13bec34e44ba988a8a6f492b3ce4b|2020-12-10T15:48:44.1707618+01:00"));

            return list;
        }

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
