using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Provides a result object for asynchronous calls.
    /// </summary>
    /// <typeparam name="T">The type of the result object.</typeparam>
    public class WorkerFinishedEventArgs<T> : EventArgs, IWorkerFinishedEventArgs<T>
    {
        #region Member Fields

        private T result;
        private Exception exception;
        private bool wasCanceled;

        #endregion

        #region Properties

        /// <summary>
        /// This object is the result of the asynchronous call. If the operation failed
        /// this object is the default value of the specified type.
        /// </summary>
        public T Result
        {
            get { return result; }
        }
        /// <summary>
        /// The exception that was raised during the asynchronous call.
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
        }
        /// <summary>
        /// Indicates whether the asynchronous call was canceled.
        /// </summary>
        public bool WasCanceled
        {
            get { return wasCanceled; }
        }

        #endregion

        #region Constructor

        internal WorkerFinishedEventArgs(T result, Exception exception, bool wasCanceled)
        {
            this.result = result;
            this.exception = exception;
            this.wasCanceled = wasCanceled;
        }

        #endregion
    }
}
