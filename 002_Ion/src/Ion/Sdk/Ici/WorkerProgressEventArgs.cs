using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Provides a progress object for asynchronous call progress.
    /// </summary>
    public class WorkerProgressEventArgs : EventArgs, IWorkerProgressEventArgs
    {
        private int percentage;

        /// <summary>
        /// The percentage completed of an asynchronous operation.
        /// </summary>
        public int Percentage
        {
            get
            {
                return percentage;
            }
        }

        internal WorkerProgressEventArgs(int percentage)
        {
            this.percentage = percentage;
        }
    }
}
