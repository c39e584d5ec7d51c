using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// This object is used by tasks to allow the task to indicate progress to the UI (and other listeners).
    /// </summary>
    public sealed class ProgressIndicator : INotifyPropertyChanged
    {
        public event EventHandler Started;
        public event EventHandler Finished;

        private bool _isBusy = false;
        private double _minimumValue = 0;
        private double _maximumValue = 0;
        private double _value = 0;
        private bool _isIndeterminate = false;
        private ProgressOperationMode _operationMode = ProgressOperationMode.Working;


        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        /// <value>The type of the operation.</value>
        public ProgressOperationMode OperationType
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get { return this._operationMode; }

            set
            {
                if (this._operationMode != value)
                {
                    this.SetProperty(ref this._operationMode, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the process is running.
        /// </summary>
        /// <value><c>true</c> if busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get { return this._isBusy; }

            set
            {
                if (this._isBusy != value)
                {
                    this.SetProperty(ref this._isBusy, value);

                    // Must call the reset AFTER updating the value so that the indeterminate state follows the new busy state.
                    this.Reset();

                    if (value)
                    {
                        this.OperationType = ProgressOperationMode.Working;
                        Started?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        Finished?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum percentage value of the progress (when the value of
        /// Value is the minimum value, this property's value represents 0% complete).
        /// </summary>
        /// <remarks>
        /// This value must be equal to or less than the <see cref="Maximum"/> value.
        /// </remarks>
        /// <value>Default value is 0 (0%).</value>
        public double Minimum
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get { return this._minimumValue; }

            set
            {
                if (Math.Abs(this._minimumValue - value) > 0 && value <= this._maximumValue)
                {
                    this.SetProperty(ref this._minimumValue, value);

                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum percentage of the progress (where the percentage when the value
        /// of Value is the maximum value is represented by this property).
        /// </summary>
        /// <remarks>
        /// This value must be equal to or greater than the <see cref="Minimum"/> value.
        /// </remarks>
        /// <value>Default value is 0.</value>
        public double Maximum
        {
            get { return this._maximumValue; }

            set
            {
                if (Math.Abs(this._maximumValue - value) > 0 && value >= this._minimumValue)
                {
                    this.SetProperty(ref this._maximumValue, value);

                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of this progress indicator.
        /// </summary>
        /// <remarks>
        /// This value will be validated to be between the minimum and maximum values inclusively.
        /// </remarks>
        /// <value>Default value is the miminum value.</value>
        public double Value
        {
            get { return this._value; }

            set
            {
                if (Math.Abs(this._value - value) > 0 && value >= this._minimumValue && value <= this._maximumValue)
                {
                    // a value can only be shown when the indicator is not indeterminate; this is set
                    // first, as leaving the indeterminate state puts the value back to the minimum
                    IsIndeterminate = false;

                    this.SetProperty(ref this._value, value);

                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the value, which is the percentage between 0 and 100 (inclusive) of completeness
        /// of the current operation. In other words, this value expresses the amount completed
        /// starting at the minimum value (0%) to the maximum value (100%).
        /// </summary>
        /// <value>
        /// The percent complete.
        /// </value>
        /// <remarks>
        /// This value is derived from the Minimum, Maximum and Value properties, and cannot be set.
        /// </remarks>
        public double PercentComplete
        {
            get
            {
                var differenceFirstPart = this._value - this._minimumValue;
                var differenceSecondPart = this._maximumValue - this._minimumValue;
                var isApproximately100 = Math.Abs(differenceSecondPart) < 0.001;

                bool calcZero = isApproximately100;

                return calcZero ? 0.0f : (double)(((differenceFirstPart / differenceSecondPart)) * 100.0f);
            }
        }

        /// <summary>
        /// Gets or sets whether the progress indicator is indeterminate in terms of width amount completed.
        /// </summary>
        /// <remarks>
        /// This value defaults to false.
        /// Setting this value to false will set the VALUE of the indicator to the Minimum Value property.
        /// </remarks>
        public bool IsIndeterminate
        {
            // ReSharper disable once ArrangeAccessorOwnerBody
            get { return this._isIndeterminate; }

            set
            {
                if (this._isIndeterminate != value)
                {
                    this.SetProperty(ref this._isIndeterminate, value);

                    if (!value)
                    {
                        this.Value = this._minimumValue;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the progress indicator by setting the value to the minimum and making it indeterminate while busy.
        /// </summary>
        public void Reset()
        {
            this.Value = this._minimumValue;

            this.IsIndeterminate = this._isBusy;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void SetProperty<T>(ref T propertyBackingValue, T value, [CallerMemberName] string propertyName = null)
        {
            propertyBackingValue = value;
            this.OnPropertyChanged(propertyName);
        }

        void OnPropertyChanged([CallerMemberName] string name = null)
        {
            var handler = this.PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
