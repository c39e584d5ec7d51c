using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Communication
{
    /// <summary>
    ///     Baseclass for implementation of Instrument channel workers.
    /// </summary>
    /// <typeparam name="T">Result type.</typeparam>
    public abstract class InstrumentChannelWorkerBase<T> : IInstrumentChannelWorker<T>
    {
        bool isInProgress;
        object locker;
        bool wasCanceled;
        bool wasCancelRequested;
        InstrumentChannel instrumentChannel;

        /// <inheritdoc />
        public bool IsInProgress
        {
            get
            {
                lock (locker)
                {
                    return isInProgress;
                }
            }
        }

        /// <inheritdoc />
        public bool WasCanceled
        {
            get
            {
                lock (locker)
                {
                    return wasCanceled;
                }
            }

            protected set
            {
                lock (locker)
                {
                    wasCanceled = value;
                }
            }
        }

        /// <summary>
        /// Acts as a test-and-set under locker. It returns false when the flag already held the
        /// value, which lets a second start be detected and rejected.
        /// </summary>
        bool SetIsInProgress(bool value)
        {
            bool changed = true;

            lock (locker)
            {
                if (isInProgress == value)
                {
                    changed = false;
                }

                isInProgress = value;
            }

            return changed;
        }

        /// <summary>
        /// A null channel means DoWork runs without any channel lock. Otherwise, workers sharing
        /// the same channel take the same Locker until their DoWork task ends, so their work does not overlap.
        /// </summary>
        async Task<T> LockChannelIfNecesseryAndDoWork()
        {
            if (instrumentChannel != null && !instrumentChannel.LockHeld.Value)
            {
                await instrumentChannel.Locker.WaitAsync();
                instrumentChannel.LockHeld.Value = true;
                try
                {
                    return await DoWork();
                }
                finally
                {
                    instrumentChannel.Locker.Release();
                }
            }
            else
            {
                return await DoWork();
            }
        }

        /// <inheritdoc />
        public async Task<T> ExecuteAsync()
        {
            // A call made while a run is in progress throws here and leaves that run's state
            // untouched.
            if (!SetIsInProgress(true))
            {
                throw new WorkerAlreadyInProgressException();
            }

            // Clears the flags left by an earlier run, so an old cancel request cannot abort or
            // mark this run.
            WasCancelRequested = false;

            WasCanceled = false;

            try
            {
                return await LockChannelIfNecesseryAndDoWork();
            }
            finally
            {
                // Runs once the work has ended, even when DoWork throws, so the worker can be started again.
                SetIsInProgress(false);
            }
        }

        /// <inheritdoc />
        public void BeginExecute()
        {
            if (!SetIsInProgress(true))
            {
                throw new WorkerAlreadyInProgressException();
            }

            WasCancelRequested = false;

            WasCanceled = false;

            // Exceptions are caught inside the work item and passed through Finished, so none
            // escapes onto the pool thread.
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception exception = null;
                T result = default(T);

                try
                {
                    // Blocks the pool thread until the task completes, so the flag is cleared and
                    // Finished is raised only after the work has ended.
                    result = LockChannelIfNecesseryAndDoWork().GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    exception = e;
                }
                finally
                {
                    SetIsInProgress(false);
                }

                // This is raised after the in-progress flag is cleared, so a handler may start the
                // worker again. WasCanceled is true here only if HandlePossibleCancelRequest threw
                // during this run.
                OnFinished(new WorkerFinishedEventArgs<T>(result, exception, WasCanceled));
            });
        }

        /// <inheritdoc />
        public void Cancel()
        {
            // Only records a request; the work stops only where DoWork checks for it.
            if (!IsInProgress)
            {
                throw new WorkerNotInProgressException();
            }

            if (!WasCancelRequested)
            {
                WasCancelRequested = true;
            }
        }

        /// <summary>
        ///     Occurs when the instrument channel worker task is finished, with results of the operation.
        /// </summary>
        public event EventHandler<IWorkerFinishedEventArgs<T>> Finished;

        /// <summary>
        ///     Occurs when the instrument channel worker task progress has progressed.
        /// </summary>
        public event EventHandler<IWorkerProgressEventArgs> Progress;

        /// <summary>
        ///     Performs the auctual work.
        /// </summary>
        protected abstract Task<T> DoWork();

        /// <summary>
        ///     Raises the <see cref="E:Finished" /> event.
        /// </summary>
        /// <param name="e">
        ///     A <see cref="IWorkerFinishedEventArgs{T}" /> that contains the result of the instrument channel
        ///     worker finished event.
        /// </param>
        protected void OnFinished(WorkerFinishedEventArgs<T> e)
        {
            Finished?.Invoke(this, e);
        }

        /// <summary>
        ///     Raises the <see cref="E:Progress" /> event.
        /// </summary>
        /// <param name="e">
        ///     A <see cref="IWorkerProgressEventArgs" /> that contains the
        ///     <see cref="IWorkerProgressEventArgs.ProgressPercentage" /> of the instrument channel worker progress event,
        ///     if any.
        /// </param>
        protected void OnProgress(WorkerProgressEventArgs e)
        {
            Progress?.Invoke(this, e);
        }

        /// <summary>
        ///     Throws a <see cref="WorkerProgressCanceledException" /> if cancellation was requested.
        ///     Any exception thrown in this method will result in an aborted execution task.
        /// </summary>
        protected void HandlePossibleCancelRequest()
        {
            if (WasCancelRequested)
            {
                // Set before throwing so that Finished reports the run as canceled.
                WasCanceled = true;

                throw new WorkerProgressCanceledException();
            }
        }

        protected void ReportProgress(int percentage)
        {
            OnProgress(new WorkerProgressEventArgs(percentage));
        }

        /// <summary>
        /// Lets DoWork poll without throwing. When DoWork uses only this, WasCanceled stays false.
        /// </summary>
        protected bool ShouldCancel()
        {
            return WasCancelRequested;
        }

        protected bool WasCancelRequested
        {
            get
            {
                lock (locker)
                {
                    return wasCancelRequested;
                }
            }

            set
            {
                lock (locker)
                {
                    wasCancelRequested = value;
                }
            }
        }

        /// <summary>
        /// The channel may be null; the work then runs without a channel lock.
        /// </summary>
        internal InstrumentChannelWorkerBase(InstrumentChannel instrumentChannel)
        {
            this.instrumentChannel = instrumentChannel;

            wasCanceled = false;
            wasCancelRequested = false;
            locker = new object();
        }
    }
}
