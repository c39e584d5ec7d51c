using System.Linq;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement
    {
        #region ValueObserver

        /// <summary>
        /// Allows to observe the change from an ValueObserver.
        /// </summary>
        /// <param name="source">The source witch raises the event.</param>
        /// <param name="e">Event arguments who provide additional information.</param>
        public void RegisterForValueChanged(object source, ValueChangedEventArgs e)
        {
            // Events that arrive after disposal are ignored.
            if (this.disposeChecker.NotDisposed(this))
            {
                // synchronous handling
                this.ParameterPropertyChanged(source, e);
            }
        }
        #endregion
    }
}
