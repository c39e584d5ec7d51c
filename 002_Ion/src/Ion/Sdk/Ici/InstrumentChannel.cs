/*
 * Provides the base for instrument channels: subclasses supply protocol-specific workers through
 * the protected abstract members, and the public members adapt them to the SDK's model types. The
 * internal wrappers check the disposed flag before asking the subclass for a worker. Public
 * members return a worker as it is or wrap it in WorkerProxy or WorkerProxyList, which convert the
 * finished result and forward progress and finish events. Members that take model objects first
 * convert them to their Ici form with ToObjectAsync, which is why they return a Task of a worker.
 * Close runs disposal while holding a single-slot semaphore that is also exposed as Locker.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici
{
    using System;

    internal abstract class InstrumentChannel : IDisposable, IInstrumentChannel
    {
        /// <summary>
        /// Supplied by the subclass and surfaced unchanged through the public CommunicationProtocol
        /// property.
        /// </summary>
        protected abstract ProtocolType _CommunicationProtocol { get; }

        /// <summary>
        /// Each abstract member returns a worker rather than a result; the wrappers below only
        /// obtain the worker and never run it, leaving ExecuteAsync or BeginExecute to the caller.
        /// </summary>
        protected abstract IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info);
        protected abstract IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info);
        protected abstract IInstrumentChannelWorker<IciAutoSequenceGroup> _DownloadAutotestGroup(IciAutoSequenceGroupInfo info);
        protected abstract IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info);
        protected abstract IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> _GetAutotestGroupList();
        /// <summary>
        /// Reached only through the public GetInstrumentInfo, which passes forceRefresh straight
        /// through.
        /// </summary>
        protected abstract IInstrumentChannelWorker<InstrumentInfo> _GetInstrumentInfo(bool forceRefresh = false);
        protected abstract IInstrumentChannelWorker<IEnumerable<IciProjectInfo>> _GetProjectList();
        protected abstract IInstrumentChannelWorker<bool> _IsLicensed();
        protected abstract IInstrumentChannelWorker<bool> _IsOnline();
        protected abstract IInstrumentChannelWorker<string> _UploadAutotestGroup(IciAutoSequenceGroup autosequenceGroup);
        /// <summary>
        /// A second upload path for the model-side AutoSequenceGroup type, chosen by overload
        /// resolution in UploadAutotestGroup.
        /// </summary>
        protected abstract IInstrumentChannelWorker<string> _UploadAutosequenceGroup(AutoSequenceGroup autosequenceGroup);
        protected abstract IInstrumentChannelWorker<bool> _SelectAutotestGroup(string autotestGroupName);
        protected abstract IInstrumentChannelWorker<bool> _UploadProject(IciProject project);
        protected abstract IInstrumentChannelWorker<bool> _UploadProject(Workspace project);
        protected abstract IInstrumentChannelWorker<bool> _UploadLicense(string licenseKey);
        /// <summary>
        /// The black-box test workers are handed back as the subclass creates them, without a proxy
        /// or result conversion.
        /// </summary>
        protected abstract IBlackBoxResultWorker<IciSingleTest> _StartSingleTest(IciSingleTest test, Channel.BlackBox.ISingleTestConfiguration configuration);
        protected abstract IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> _StartAutoSequence(string name, Channel.BlackBox.IAutoSequenceConfiguration configuration);
        protected abstract IInstrumentChannelWorker<int> _GetMaxPvModules();
        protected abstract IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules();
        protected abstract IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules);
        protected abstract IInstrumentChannelWorker<bool> _UploadCustomList(IciCustomList customList);
        protected abstract IInstrumentChannelWorker<IciCustomList> _DownloadCustomList();
        protected abstract IInstrumentChannelWorker<string> _DownloadLogs(string targetDir);

        /// <summary>
        /// Explicit interface implementation, so a using block ends in Close and takes the same
        /// semaphore path as a direct call.
        /// </summary>
        void IDisposable.Dispose()
        {
            Close();
        }

        /// <summary>
        /// The base override only sets the flag; a subclass override that does not call base leaves
        /// disposed false, and ThrowIfDisposed keeps letting calls through.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }

        /// <summary>
        /// Guards every internal wrapper and the public license, online and log members; once Close
        /// has run, they throw ObjectDisposedException instead of creating a worker.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (disposed) throw new ObjectDisposedException(ResourceTextDecoder.DecodeText("", 63665));
        }

        /// <summary>
        /// Initial and maximum count of one make this a mutex that async code can also await; Close
        /// holds it for the whole disposal.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim locker = new System.Threading.SemaphoreSlim(1, 1);
        protected bool disposed = false;

        protected internal InstrumentChannel()
        {
        }

        /// <summary>
        /// Exposes the same semaphore to other internal code so work can be serialized against
        /// Close.
        /// </summary>
        internal System.Threading.SemaphoreSlim Locker => locker;

        /// <summary>True in the async flow that holds <see cref="Locker"/>, so a worker run inside another's DoWork does not wait for it.</summary>
        internal System.Threading.AsyncLocal<bool> LockHeld { get; } = new System.Threading.AsyncLocal<bool>();

        /// <summary>
        /// Same shape as each wrapper down to DownloadIciCustomList: check disposal first, then
        /// delegate to the matching abstract member and return its worker unchanged.
        /// </summary>
        internal IInstrumentChannelWorker<bool> DeleteProject(IciProjectInfo info)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _DeleteProject(info);
            return worker;
        }

        internal IInstrumentChannelWorker<bool> DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _DeleteAutotestGroup(info);
            return worker;
        }

        internal IInstrumentChannelWorker<IciAutoSequenceGroup> DownloadAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            IInstrumentChannelWorker<IciAutoSequenceGroup> worker;
            ThrowIfDisposed();
            worker = _DownloadAutotestGroup(info);
            return worker;
        }

        internal IInstrumentChannelWorker<IciProject> DownloadProject(IciProjectInfo info)
        {
            IInstrumentChannelWorker<IciProject> worker;
            ThrowIfDisposed();
            worker = _DownloadProject(info);
            return worker;
        }

        internal IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> GetAutotestGroupList()
        {
            IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> worker;
            ThrowIfDisposed();
            worker = _GetAutotestGroupList();
            return worker;
        }

        internal IInstrumentChannelWorker<IEnumerable<IciProjectInfo>> GetProjectList()
        {
            IInstrumentChannelWorker<IEnumerable<IciProjectInfo>> worker;
            ThrowIfDisposed();
            worker = _GetProjectList();
            return worker;
        }

        internal IInstrumentChannelWorker<string> UploadAutotestGroup(IciAutoSequenceGroup autosequenceGroup)
        {
            IInstrumentChannelWorker<string> worker;
            ThrowIfDisposed();
            worker = _UploadAutotestGroup(autosequenceGroup);
            return worker;
        }

        /// <summary>
        /// Overload for the model-side group type; it routes to _UploadAutosequenceGroup, not
        /// _UploadAutotestGroup.
        /// </summary>
        internal IInstrumentChannelWorker<string> UploadAutotestGroup(AutoSequenceGroup autoSequenceGroup)
        {
            IInstrumentChannelWorker<string> worker;
            ThrowIfDisposed();
            worker = _UploadAutosequenceGroup(autoSequenceGroup);
            return worker;
        }

        internal IInstrumentChannelWorker<bool> SelectAutotestGroup(string autotestGroupName)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _SelectAutotestGroup(autotestGroupName);
            return worker;
        }

        internal IInstrumentChannelWorker<bool> UploadProject(IciProject project)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _UploadProject(project);
            return worker;
        }

        /// <summary>
        /// Passes the Workspace straight to the subclass without converting it to an IciProject
        /// first.
        /// </summary>
        internal IInstrumentChannelWorker<bool> UploadProject(Workspace workspace)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _UploadProject(workspace);
            return worker;
        }

        internal IBlackBoxResultWorker<IciSingleTest> StartSingleTest(IciSingleTest test, Channel.BlackBox.ISingleTestConfiguration configuration)
        {
            IBlackBoxResultWorker<IciSingleTest> worker;
            ThrowIfDisposed();
            worker = _StartSingleTest(test, configuration);
            return worker;
        }

        internal IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> StartAutoSequence(string name, Channel.BlackBox.IAutoSequenceConfiguration configuration)
        {
            IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> worker;
            ThrowIfDisposed();
            worker = _StartAutoSequence(name, configuration);
            return worker;
        }

        internal IInstrumentChannelWorker<int> GetMaxPvModules()
        {
            IInstrumentChannelWorker<int> worker;
            ThrowIfDisposed();
            worker = _GetMaxPvModules();
            return worker;
        }

        internal IInstrumentChannelWorker<IEnumerable<IciPvModule>> DownloadIciPvModules()
        {
            IInstrumentChannelWorker<IEnumerable<IciPvModule>> worker;
            ThrowIfDisposed();
            worker = _DownloadPvModules();
            return worker;
        }

        internal IInstrumentChannelWorker<bool> UploadIciPvModules(IEnumerable<IciPvModule> pvModules)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _UploadPvModules(pvModules);
            return worker;
        }

        internal IInstrumentChannelWorker<bool> UploadIciCustomList(IciCustomList customList)
        {
            IInstrumentChannelWorker<bool> worker;
            ThrowIfDisposed();
            worker = _UploadCustomList(customList);
            return worker;
        }

        internal IInstrumentChannelWorker<IciCustomList> DownloadIciCustomList()
        {
            IInstrumentChannelWorker<IciCustomList> worker;
            ThrowIfDisposed();
            worker = _DownloadCustomList();
            return worker;
        }

        /// <summary>
        /// Read-only view of the subclass's protocol.
        /// </summary>
        public ProtocolType CommunicationProtocol => _CommunicationProtocol;

        /// <summary>
        /// The conversion is an identity cast to the interface; wrapping still adds WorkerProxy's
        /// progress-indicator support and finish-event forwarding.
        /// </summary>
        public IInstrumentChannelWorker<IInstrumentInfo> GetInstrumentInfo(bool forceRefresh = false) =>
            new WorkerProxy<InstrumentInfo, IInstrumentInfo>(_GetInstrumentInfo(forceRefresh), info => info);

        /// <summary>
        /// Each IciProjectInfo in the finished list is turned into a WorkspaceInfo through its
        /// asynchronous FromAsync initializer.
        /// </summary>
        public IInstrumentChannelWorker<IEnumerable<WorkspaceInfo>> GetWorkspaceList() =>
            new WorkerProxyList<WorkspaceInfo, IciProjectInfo>(GetProjectList(), info =>
                new WorkspaceInfo().FromAsync(info));

        /// <summary>
        /// The conversion awaits before DeleteProject runs, so an ObjectDisposedException from the
        /// disposal check surfaces in the returned Task rather than being thrown at the call.
        /// </summary>
        public async Task<IInstrumentChannelWorker<bool>> DeleteWorkspace(WorkspaceInfo workspace)
        {
            var info = await ((IObjectInitializer<IciProjectInfo>)workspace).ToObjectAsync();
            return DeleteProject(info);
        }

        /// <summary>
        /// The conversion to Workspace happens only when the download finishes, inside the proxy,
        /// not here.
        /// </summary>
        public async Task<IInstrumentChannelWorker<Workspace>> DownloadWorkspace(WorkspaceInfo info)
        {
            var wsInfo = await ((IObjectInitializer<IciProjectInfo>)info).ToObjectAsync();
            var worker = DownloadProject(wsInfo);
            return new WorkerProxy<IciProject, Workspace>(worker, source => new Workspace().From(source));
        }

        /// <summary>
        /// Resolves to the Workspace overload of UploadProject.
        /// </summary>
        public IInstrumentChannelWorker<bool> UploadWorkspace(Workspace workspace) => UploadProject(workspace);

        /// <summary>
        /// Same convert-then-delegate pattern as DeleteWorkspace, for auto-sequence groups.
        /// </summary>
        public async Task<IInstrumentChannelWorker<bool>> DeleteAutoSequenceGroup(AutoSequenceGroupInfo group)
        {
            var info = await ((IObjectInitializer<IciAutoSequenceGroupInfo>)group).ToObjectAsync();
            return DeleteAutotestGroup(info);
        }

        /// <summary>
        /// Because the argument's static type is AutoSequenceGroup, this calls the overload that
        /// reaches _UploadAutosequenceGroup.
        /// </summary>
        public IInstrumentChannelWorker<string> UploadAutoSequenceGroup(AutoSequenceGroup group) => UploadAutotestGroup(group);

        public IInstrumentChannelWorker<bool> SelectAutoSequenceGroup(string autoSequenceGroupName) => SelectAutotestGroup(autoSequenceGroupName);

        /// <summary>
        /// The returned proxy builds an AutoSequenceGroup from the downloaded IciAutoSequenceGroup
        /// once the worker finishes.
        /// </summary>
        public async Task<IInstrumentChannelWorker<AutoSequenceGroup>> DownloadAutoSequenceGroup(AutoSequenceGroupInfo info)
        {
            var agInfo = await ((IObjectInitializer<IciAutoSequenceGroupInfo>)info).ToObjectAsync();
            var worker = DownloadAutotestGroup(agInfo);
            return new WorkerProxy<IciAutoSequenceGroup, AutoSequenceGroup>(worker, source => new AutoSequenceGroup().From(source));
        }

        /// <summary>
        /// Like GetWorkspaceList, each item is converted asynchronously and in order once the list
        /// arrives.
        /// </summary>
        public IInstrumentChannelWorker<IEnumerable<AutoSequenceGroupInfo>> GetAutoSequenceGroupList() =>
            new WorkerProxyList<AutoSequenceGroupInfo, IciAutoSequenceGroupInfo>(GetAutotestGroupList(), info =>
                new AutoSequenceGroupInfo().FromAsync(info));

        public IInstrumentChannelWorker<bool> IsLicensed()
        {
            ThrowIfDisposed();
            return _IsLicensed();
        }

        public IInstrumentChannelWorker<bool> IsOnline()
        {
            ThrowIfDisposed();
            return _IsOnline();
        }

        public IInstrumentChannelWorker<bool> UploadLicense(string licenseKey)
        {
            ThrowIfDisposed();
            return _UploadLicense(licenseKey);
        }

        /// <summary>
        /// The int-to-int identity proxy changes no value; it only adds IProgressReporter support
        /// to the worker.
        /// </summary>
        public IInstrumentChannelWorker<int> GetMaxPvModulesAllowed()
        {
            var worker = GetMaxPvModules();
            return new WorkerProxy<int, int>(worker, ct => ct);
        }

        /// <summary>
        /// PvModule.From is passed as a method group and must match Func&lt;IciPvModule,
        /// Task&lt;PvModule&gt;&gt;.
        /// </summary>
        public IInstrumentChannelWorker<IEnumerable<PvModule>> DownloadPvModules()
        {
            var worker = DownloadIciPvModules();
            return new WorkerProxyList<PvModule, IciPvModule>(
                worker, PvModule.From
            );
        }

        /// <summary>
        /// Modules are converted one at a time in input order, so the uploaded list keeps that
        /// order; an empty input uploads an empty list, and a null input makes the foreach throw
        /// inside the returned Task.
        /// </summary>
        public async Task<IInstrumentChannelWorker<bool>> UploadPvModules(IEnumerable<PvModule> pvModules)
        {
            var list = new List<IciPvModule>();
            foreach (var pvModule in pvModules)
            {
                var pvModInfo = await ((IObjectInitializer<IciPvModule>)pvModule).ToObjectAsync();
                list.Add(pvModInfo);
            }

            return UploadIciPvModules(list);
        }

        /// <summary>
        /// Converts the model list to its Ici form before the disposal check in UploadIciCustomList
        /// runs.
        /// </summary>
        public async Task<IInstrumentChannelWorker<bool>> UploadCustomList(CustomList customList)
        {
            var listInfo = await ((IObjectInitializer<IciCustomList>)customList).ToObjectAsync();
            return UploadIciCustomList(listInfo);
        }

        public IInstrumentChannelWorker<CustomList> DownloadCustomList()
        {
            var worker = DownloadIciCustomList();
            return new WorkerProxy<IciCustomList, CustomList>(
                worker,
                source => new CustomList().From(source)
            );
        }

        public IInstrumentChannelWorker<string> DownloadLogs(string targetDir)
        {
            ThrowIfDisposed();
            return _DownloadLogs(targetDir);
        }

        /// <summary>
        /// Blocks synchronously until the semaphore is free, so Close waits for any holder of
        /// Locker. Calling it again just repeats the disposal under the lock.
        /// </summary>
        public void Close()
        {
            locker.Wait();
            try
            {
                Dispose(true);
                // Placed inside the try so the semaphore is released even if an override of
                // Dispose(bool) throws.
                GC.SuppressFinalize(this);
            }
            finally
            {
                locker.Release();
            }
        }

        /// <summary>
        /// Wraps a worker of one result type, converts its result with createResult, and drives an
        /// optional ProgressIndicator: determinate percentages during transfer, indeterminate while
        /// converting.
        /// </summary>
        private class WorkerProxy<TSource, TResult> : IInstrumentChannelWorker<TResult>, IProgressReporter
        {
            private readonly IInstrumentChannelWorker<TSource> worker;
            private readonly Func<TSource, TResult> createResult;

            public WorkerProxy(IInstrumentChannelWorker<TSource> worker, Func<TSource, TResult> createResult)
            {
                this.worker = worker;
                this.createResult = createResult;
                // Subscribes as soon as it is constructed, so events raised by the inner worker
                // after this point reach the proxy's own subscribers.
                worker.Finished += Worker_Finished;
                worker.Progress += Worker_Progress;
            }

            public event EventHandler<IWorkerFinishedEventArgs<TResult>> Finished;
            public event EventHandler<IWorkerProgressEventArgs> Progress;

            /// <summary>
            /// The indicator is set to a determinate transfer before the await; GenerateResult then
            /// switches it to indeterminate loading for the conversion.
            /// </summary>
            public async Task<TResult> ExecuteAsync()
            {
                if (progress != null)
                {
                    progress.OperationType = ProgressOperationMode.TransferingData;
                    progress.IsIndeterminate = false;
                }
                var source = await worker.ExecuteAsync();
                var result = GenerateResult(source);
                return result;
            }

            /// <summary>
            /// Only starts the inner worker; the converted result arrives through the Finished
            /// event via Worker_Finished.
            /// </summary>
            public void BeginExecute()
            {
                if (progress != null)
                {
                    progress.OperationType = ProgressOperationMode.TransferingData;
                    progress.IsIndeterminate = false;
                }
                worker.BeginExecute();
            }

            public bool IsInProgress => worker.IsInProgress;

            public void Cancel() => worker.Cancel();

            ProgressIndicator progress = null;
            /// <summary>
            /// Explicit interface member, so callers must cast to IProgressReporter to attach an
            /// indicator; passing null detaches it.
            /// </summary>
            void IProgressReporter.Use(ProgressIndicator progress)
            {
                this.progress = progress;
                // A maximum of 100 lets worker percentages be used as values directly, so a report
                // of 40 shows 40 of 100.
                if (progress != null) this.progress.Maximum = 100;
            }

            private void Worker_Progress(object sender, IWorkerProgressEventArgs e)
            {
                // The indicator is updated before the event is forwarded, so subscribers see the
                // matching indicator state.
                if (progress != null) progress.Value = e.Percentage;
                Progress?.Invoke(this, e);
            }

            private void Worker_Finished(object sender, IWorkerFinishedEventArgs<TSource> e)
            {
                // Conversion runs only for a successful, uncanceled result; otherwise the default
                // TResult is sent along with the original exception and cancel flag.
                if (e.Exception == null && !e.WasCanceled)
                {
                    TResult result;
                    try
                    {
                        result = GenerateResult(e.Result);
                    }
                    catch (Exception ex)
                    {
                        // A result that can't be converted fails the operation instead of the worker's thread.
                        Finished?.Invoke(this, new WorkerFinishedEventArgs<TResult>(default, ex, false));
                        return;
                    }
                    // On this branch e.Exception is null and e.WasCanceled is false, so both are
                    // passed on unchanged.
                    Finished?.Invoke(this, new WorkerFinishedEventArgs<TResult>(result, e.Exception, e.WasCanceled));
                }
                else
                {
                    Finished?.Invoke(this, new WorkerFinishedEventArgs<TResult>(default, e.Exception, e.WasCanceled));
                }
            }

            /// <summary>
            /// Shared by ExecuteAsync and Worker_Finished, so both paths set the indicator to
            /// loading before converting.
            /// </summary>
            private TResult GenerateResult(TSource source)
            {
                if (progress != null)
                {
                    progress.OperationType = ProgressOperationMode.LoadingData;
                    progress.IsIndeterminate = true;
                }
                return createResult(source);
            }
        }

        /// <summary>
        /// Type parameters run result-then-source, the opposite order from WorkerProxy. It does not
        /// implement IProgressReporter, so list workers only forward progress events and drive no
        /// indicator.
        /// </summary>
        private class WorkerProxyList<TResult, TSource> : IInstrumentChannelWorker<IEnumerable<TResult>>
            where TResult : IObjectInitializer<TSource>
        {
            private IInstrumentChannelWorker<IEnumerable<TSource>> worker;
            /// <summary>
            /// The converter is asynchronous, so each item may await its own initialization.
            /// </summary>
            private readonly Func<TSource, Task<TResult>> createResult;

            public WorkerProxyList(IInstrumentChannelWorker<IEnumerable<TSource>> worker,
                Func<TSource, Task<TResult>> createResult)
            {
                this.worker = worker;
                this.createResult = createResult;
                worker.Finished += Worker_Finished;
                worker.Progress += Worker_Progress;
            }

            public event EventHandler<IWorkerFinishedEventArgs<IEnumerable<TResult>>> Finished;
            public event EventHandler<IWorkerProgressEventArgs> Progress;

            /// <summary>
            /// Converts the whole list after the inner worker completes; nothing is converted while
            /// the transfer is in progress.
            /// </summary>
            public async Task<IEnumerable<TResult>> ExecuteAsync()
            {
                var sourceResults = await worker.ExecuteAsync();
                var results = await GenerateResultsList(sourceResults);
                return results;
            }

            public void BeginExecute() => worker.BeginExecute();

            public bool IsInProgress => worker.IsInProgress;

            public void Cancel() => worker.Cancel();

            private void Worker_Progress(object sender, IWorkerProgressEventArgs e) => Progress?.Invoke(this, e);

            /// <summary>
            /// An async void handler, so the catch below is what turns a conversion failure into a
            /// Finished event with a null result, the exception and WasCanceled false.
            /// </summary>
            private async void Worker_Finished(object sender, IWorkerFinishedEventArgs<IEnumerable<TSource>> e)
            {
                List<TResult> results = null;
                try
                {
                    // A failed or canceled inner worker yields a null list, with its exception and
                    // cancel flag forwarded unchanged.
                    results = e.Exception == null && !e.WasCanceled ? await GenerateResultsList(e.Result) : null;
                }
                catch (Exception ex)
                {
                    Finished?.Invoke(this, new WorkerFinishedEventArgs<IEnumerable<TResult>>(null, ex, false));
                    return;
                }
                Finished?.Invoke(
                    this,
                    new WorkerFinishedEventArgs<IEnumerable<TResult>>(results, e.Exception, e.WasCanceled)
                );
            }

            /// <summary>
            /// Awaits each conversion in turn, so results keep the source order; an empty source
            /// returns an empty list.
            /// </summary>
            private async Task<List<TResult>> GenerateResultsList(IEnumerable<TSource> sourceResults)
            {
                var results = new List<TResult>();
                foreach (var source in sourceResults)
                {
                    var result = await createResult(source);
                    results.Add(result);
                }

                return results;
            }
        }
    }
}
