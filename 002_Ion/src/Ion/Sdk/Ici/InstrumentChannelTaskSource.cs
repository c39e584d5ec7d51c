/*
 * Turns an instrument channel's event-driven workers into awaitable tasks. Each public operation
 * gets a worker from the channel, either directly or by awaiting a task that yields it. It wraps
 * the worker in a private ChannelOperation, which hooks the worker's Finished and Progress events,
 * then starts the worker and returns a task that the Finished event completes. A progress
 * indicator set through Use is handed to every operation started afterwards, and some operations
 * also set its operation mode. Dispose closes the underlying channel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using Ion.Sdk.Shared;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// A disposable task source over an instrument channel.
    /// 
    /// The disposal of an instance of this class closes it's instrument channel.
    /// </summary>
    public sealed class InstrumentChannelTaskSource : IDisposable, IProgressReporter
    {
        /// <summary>
        /// Set once in the constructor and never null after that; every operation and Dispose go
        /// through this one channel.
        /// </summary>
        private readonly IInstrumentChannel _instrumentChannel;

        /// <summary>
        /// Gives Dispose its access to the channel.
        /// </summary>
        internal IInstrumentChannel Channel
        {
            get { return _instrumentChannel; }
        }

        public InstrumentChannelTaskSource(IInstrumentChannel instrumentChannel)
        {
            if (instrumentChannel == null) throw new ArgumentNullException(nameof(instrumentChannel));
            _instrumentChannel = instrumentChannel;
        }

        /// <summary>
        /// Null until Use is called. It is read only when an operation starts, so later calls to
        /// Use do not affect operations already running. Concurrent operations given the same
        /// indicator write over each other's values.
        /// </summary>
        ProgressIndicator _progressIndicator = null;

        #region InstrumentChannel methods

        public Task<IInstrumentInfo> GetInstrumentInfo(bool forceRefresh = false)
        {
            // The ChannelOperation constructor attaches the worker's events before BeginExecute
            // runs below, so even a finish raised during BeginExecute completes the task.
            var source = new ChannelOperation<IInstrumentInfo>(_instrumentChannel.GetInstrumentInfo(forceRefresh));
            if (_progressIndicator != null)
            {
                // Attach the indicator before starting, so progress events from the first moment
                // reach it.
                source.Use(_progressIndicator);
                // Only the info, workspace-list and workspace transfer operations set a mode. The
                // other operations leave whatever mode the previous operation set.
                _progressIndicator.OperationType = ProgressOperationMode.RetrievingData;
            }
            source.Worker.BeginExecute();
            // Returned without awaiting; a failure or cancellation reported by the worker surfaces
            // through this task, not as a thrown exception here.
            return source.Completion.Task;
        }
        public Task<IEnumerable<WorkspaceInfo>> GetWorkspaces()
        {
            var source = new ChannelOperation<IEnumerable<WorkspaceInfo>>(_instrumentChannel.GetWorkspaceList());
            if (_progressIndicator != null)
            {
                source.Use(_progressIndicator);
                _progressIndicator.OperationType = ProgressOperationMode.RetrievingData;
            }
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }

        public async Task<Workspace> DownloadWorkspace(WorkspaceInfo info)
        {
            // Here the channel hands back the worker asynchronously, so it is awaited first. If
            // that call fails, the exception propagates before any ChannelOperation is created or
            // any progress is shown.
            IInstrumentChannelWorker<Workspace> worker = await _instrumentChannel.DownloadWorkspace(info);
            var source = new ChannelOperation<Workspace>(worker);
            if (_progressIndicator != null)
            {
                source.Use(_progressIndicator);
                _progressIndicator.OperationType = ProgressOperationMode.TransferingData;
            }
            source.Worker.BeginExecute();
            // Awaited rather than returned, because this method is async and must yield the result
            // itself.
            return await source.Completion.Task;
        }
        public Task<bool> UploadWorkspace(Workspace workspace)
        {
            var source = new ChannelOperation<bool>(_instrumentChannel.UploadWorkspace(workspace));
            if (_progressIndicator != null)
            {
                source.Use(_progressIndicator);
                _progressIndicator.OperationType = ProgressOperationMode.TransferingData;
            }
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public async Task<bool> DeleteWorkspace(WorkspaceInfo workspace)
        {
            IInstrumentChannelWorker<bool> worker = await _instrumentChannel.DeleteWorkspace(workspace);
            var source = new ChannelOperation<bool>(worker);
            // No operation mode is set here, so the indicator keeps the mode of the previous
            // operation.
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return await source.Completion.Task;
        }

        public Task<IEnumerable<AutoSequenceGroupInfo>> GetAutoSequenceGroups()
        {
            var source = new ChannelOperation<IEnumerable<AutoSequenceGroupInfo>>(_instrumentChannel.GetAutoSequenceGroupList());
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public async Task<AutoSequenceGroup> DownloadAutoSequenceGroup(AutoSequenceGroupInfo info)
        {
            IInstrumentChannelWorker<AutoSequenceGroup> worker =
              await _instrumentChannel.DownloadAutoSequenceGroup(info);
            var source = new ChannelOperation<AutoSequenceGroup>(worker);
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return await source.Completion.Task;
        }
        /// <summary>
        /// The only operation that accepts a cancellation token. A null token means no cancellation
        /// callback is registered.
        /// </summary>
        public Task<string> UploadAutoSequenceGroup(AutoSequenceGroup group, CancellationToken? cancellationToken = null)
        {
            // The token goes to ChannelOperation, which registers a callback that cancels the
            // worker while it is in progress.
            var source = new ChannelOperation<string>(_instrumentChannel.UploadAutoSequenceGroup(group), cancellationToken);
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public async Task<bool> DeleteAutoSequenceGroup(AutoSequenceGroupInfo info)
        {
            IInstrumentChannelWorker<bool> worker = await _instrumentChannel.DeleteAutoSequenceGroup(info);
            var source = new ChannelOperation<bool>(worker);
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return await source.Completion.Task;
        }
        public Task<bool> SelectAutoSequenceGroup(string autoSequenceGroupName)
        {
            var source = new ChannelOperation<bool>(_instrumentChannel.SelectAutoSequenceGroup(autoSequenceGroupName));
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }

        /// <summary>
        /// The key is passed to the channel unchanged; the bool comes from the worker's Finished
        /// result.
        /// </summary>
        public Task<bool> UploadLicense(string licenseKey)
        {
            var source = new ChannelOperation<bool>(_instrumentChannel.UploadLicense(licenseKey));
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public Task<bool> IsLicensed()
        {
            var source = new ChannelOperation<bool>(_instrumentChannel.IsLicensed());
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public Task<bool> IsOnline()
        {
            var source = new ChannelOperation<bool>(_instrumentChannel.IsOnline());
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }

        public Task<CustomList> DownloadCustomList()
        {
            var source = new ChannelOperation<CustomList>(_instrumentChannel.DownloadCustomList());
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public async Task<bool> UploadCustomList(CustomList customList)
        {
            // Same two-step pattern as DownloadWorkspace: the worker itself arrives asynchronously
            // before progress can be attached.
            IInstrumentChannelWorker<bool> worker = await _instrumentChannel.UploadCustomList(customList);
            var source = new ChannelOperation<bool>(worker);
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return await source.Completion.Task;
        }
        public Task<int> GetMaxPvModulesAllowed()
        {
            // Uses the same wrapper as every other operation, even for a single int result.
            var source = new ChannelOperation<int>(_instrumentChannel.GetMaxPvModulesAllowed());
            if (_progressIndicator != null)
                source.Use(_progressIndicator);

            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public Task<IEnumerable<PvModule>> DownloadPvModules()
        {
            var source = new ChannelOperation<IEnumerable<PvModule>>(_instrumentChannel.DownloadPvModules());
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        public async Task<bool> UploadPvModules(IEnumerable<PvModule> modules)
        {
            IInstrumentChannelWorker<bool> worker = await _instrumentChannel.UploadPvModules(modules);
            var source = new ChannelOperation<bool>(worker);
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return await source.Completion.Task;
        }
        public Task<string> DownloadLogs(string targetDir = null)
        {
            // A null targetDir is passed through to the channel as is; the returned string is the
            // worker's result.
            var source = new ChannelOperation<string>(_instrumentChannel.DownloadLogs(targetDir));
            if (_progressIndicator != null)
                source.Use(_progressIndicator);
            source.Worker.BeginExecute();
            return source.Completion.Task;
        }
        #endregion // InstrumentChannel methods

        #region IProgressReporter
        /// <summary>
        /// Stores the indicator for future operations. Passing null stops progress reporting for
        /// operations started afterwards.
        /// </summary>
        public void Use(ProgressIndicator progress)
        {
            _progressIndicator = progress;
        }
        #endregion // IProgressReporter

        /// <summary>
        /// Disposes instrument channel
        /// </summary>
        public void Dispose()
        {
            // Only closes the channel. Tasks already handed out are completed, if at all, by their
            // workers' Finished events.
            this.Channel.Close();
        }

        #region Helper classes

        /// <summary>
        /// Adapts one worker to one task. It completes the TaskCompletionSource when Finished
        /// fires, forwards percentage progress to an optional indicator and links an optional
        /// cancellation token to the worker.
        /// </summary>
        private sealed class ChannelOperation<T0> : IProgressReporter
        {
            /// <summary>
            /// One TaskCompletionSource per operation; OperationFinished sets it exactly once and
            /// then unhooks its events.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private readonly TaskCompletionSource<T0> _taskCompletionSource = new TaskCompletionSource<T0>();
            public TaskCompletionSource<T0> Completion
            {
                get { return _taskCompletionSource; }
            }
            private readonly CancellationToken? _cancellationToken = null;
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private readonly IInstrumentChannelWorker<T0> _worker;
            /// <summary>
            /// Exposed so the outer class can call BeginExecute after the indicator has been
            /// attached.
            /// </summary>
            public IInstrumentChannelWorker<T0> Worker { get { return this._worker; } }

            #region progress bar indication logic
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            private ProgressIndicator _progress;

            private ProgressIndicator _UseProgressIndicator
            {
                get { return _progress; }
                set { _progress = value; }
            }
            /// <summary>
            /// Null is ignored here, so this method can never clear an indicator once set.
            /// </summary>
            public void Use(ProgressIndicator progress)
            {
                if (progress != null) _progress = progress;
            }
            #endregion // progress bar indication logic
            
            /// <summary>
            /// Events are subscribed here, before the outer class starts the worker, so no Finished
            /// or Progress event is missed.
            /// </summary>
            public ChannelOperation(IInstrumentChannelWorker<T0> worker, CancellationToken? cancellationToken = null)
            {
                _cancellationToken = cancellationToken;
                _worker = worker;
                _worker.Finished += OperationFinished;
                _worker.Progress += OperationProgressed;

                // If the token is already canceled, Register runs OperationCanceled immediately,
                // before BeginExecute has been called.
                if (_cancellationToken != null)
                    _cancellationToken.Value.Register(OperationCanceled);
            }
            /// <summary>
            /// Cancellation takes priority over an exception, and an exception over a result. For
            /// example, a finish with WasCanceled true and an exception set yields a canceled task,
            /// and the exception is dropped.
            /// </summary>
            private void OperationFinished(object sender, IWorkerFinishedEventArgs<T0> e)
            {
                if (e.WasCanceled)
                    _taskCompletionSource.SetCanceled();
                else if (e.Exception != null)
                    _taskCompletionSource.SetException(e.Exception);
                else
                    _taskCompletionSource.SetResult(e.Result);
                // detach events
                _worker.Finished -= OperationFinished;
                // Unhooking stops later events from this worker from reaching this operation after
                // its task is completed.
                _worker.Progress -= OperationProgressed;

                if (_progress == null) return;
                // On finish the indicator is switched to indeterminate; its last Value and Maximum
                // are left as they were.
                _progress.IsIndeterminate = true;
            }
            private void OperationProgressed(object sender, IWorkerProgressEventArgs e)
            {
                if (_progress != null)
                {
                    // Maximum is reset on every event so Value reads as a percentage; a Percentage
                    // of 45 shows as 45 out of 100.
                    _progress.Maximum = 100;
                    _progress.Value = e.Percentage;
                }
            }

            /// <summary>
            /// Runs when the token is canceled. It cancels the worker only if the worker reports
            /// being in progress; otherwise it does nothing and the task waits for Finished.
            /// </summary>
            private void OperationCanceled()
            {
                if (this._worker != null)
                {
                    if (this._worker.IsInProgress)
                        this._worker.Cancel();
                }
            }
        }
        #endregion // Helper classes
    }
}
