using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Ion.Sdk.Idi
{
    public class GlobalParameters
    {
        #region Fields

        private static GlobalParameters instance;

        #endregion

        #region Properties

        internal ObservableCollection<MeasurementParameter> Collection { get; set; } = new ObservableCollection<MeasurementParameter>();

        #endregion

        #region Constructors

        static GlobalParameters()
        {
            instance = new GlobalParameters();
        }

        /// <summary>
        /// A private default constructor as this class has to be a singleton.
        /// </summary>
        private GlobalParameters()
        {

        }

        #endregion

        #region Public Methods

        public static GlobalParameters Instance => instance;

        /// <summary>
        /// Creates an instance of <see cref="GlobalParameters"/> object with specified parameters.
        /// </summary>
        /// <param name="source">An enumerable collection of <see cref="MeasurementParameter"/> objects.</param>
        public GlobalParameters(IEnumerable<MeasurementParameter> source)
        {
            Collection = new ObservableCollection<MeasurementParameter>(source);
        }

        /// <summary>
        /// Global value change event notifier.
        /// </summary>
        public event EventHandler<EventArgs> GlobalValueChanged;

        #endregion

        #region Internal Methods

        internal void OnGlobalValueChanged()
        {
            GlobalValueChanged?.Invoke(typeof(GlobalParameters), EventArgs.Empty);
        }

        /// <summary>
        /// Initializes the collection of global parameters.
        /// </summary>
        /// <param name="globalParams">The global parameters collection.</param>
        /// <param name="region">The regional settings to use.</param>
        public void Initialize(IEnumerable<GlobalParametersValue> globalParams, Region region)
        {
            // Replaces the shared Instance rather than this object's Collection, so a caller
            // holding an earlier Instance reference keeps the old set. ToList runs the query once,
            // before the swap.
            instance = new GlobalParameters((from GlobalParametersValue p in globalParams
                                            select MeasurementParameter.Create(p.Id, region)
                                            .SetValue(p.Value) into a
                                            where a.Info.IsGlobal
                                            select a).ToList());
        }

        /// <summary>
        /// Initializes the collection of global parameters.
        /// </summary>
        /// <param name="globalParams">The global parameters collection.</param>
        /// <param name="region">The regional settings to use.</param>
        public async Task InitializeAsync(IEnumerable<GlobalParametersValue> globalParams, Region region, CancellationToken token = default(CancellationToken))
        {
            List<MeasurementParameter> values = new List<MeasurementParameter>();
            foreach (GlobalParametersValue value in globalParams)
            {
                // Each parameter is created and then given its value in turn, so the input order
                // is kept and a failure leaves Instance unchanged. The token is not passed on to
                // these calls.
                MeasurementParameter parameter = await MeasurementParameter.CreateAsync(value.Id, region);
                parameter = await parameter.SetValueAsync(value.Value);

                // Only parameters whose Info marks them global are kept; the rest are dropped
                // without notice.
                if (parameter.Info.IsGlobal)
                {
                    values.Add(parameter);
                }
            }

            // As in Initialize, the swap happens only after the whole list is built, and
            // GlobalValueChanged is not raised.
            instance = new GlobalParameters(values);
        }

        /// <summary>
        /// Updates a global value.
        /// </summary>
        /// <param name="parameter">The parameter to update.</param>
        public void UpdateGlobalParameter(MeasurementParameter parameter)
        {
            MeasurementParameter p = GetById(parameter.BaseId);

            // When no parameter has this BaseId, p is null and Contains is false, so the parameter
            // goes to the add branch.
            if (Collection.Contains(p))
            {
                // A matching entry is replaced by the passed instance itself, while a new entry is
                // stored as a clone. Later changes to the caller's object therefore show up only
                // when it replaced an existing entry.
                Collection[Collection.IndexOf(p)] = parameter;
            }
            else
            {
                Collection.Add(parameter.Clone() as MeasurementParameter);
            }

            // Raised after every update, whether an entry was added or replaced, with
            // typeof(GlobalParameters) as the sender instead of an instance.
            OnGlobalValueChanged();
        }

        /// <summary>
        /// Updates a global value.
        /// </summary>
        /// <param name="parameter">The parameter to update.</param>
        public async Task UpdateGlobalParameterAsync(MeasurementParameter parameter)
        {
            MeasurementParameter p = GetById(parameter.BaseId);

            if (Collection.Contains(p))
            {
                Collection[Collection.IndexOf(p)] = parameter;
            }
            else
            {
                Collection.Add(await parameter.CloneAsync() as MeasurementParameter);
            }

            OnGlobalValueChanged();
        }

        #endregion

        /// <summary>
        /// Returns a clone of the collection of global parameters.
        /// </summary>
        public IEnumerable<GlobalParametersValue> GetCollection()
        {
            // A parameter with no value exports a null text rather than being skipped. ToList
            // takes a snapshot, so later changes to Collection do not affect the result.
            return Collection.Select(a => new GlobalParametersValue { Id = a.BaseId, Value = a.Value?.GetText() }).ToList();
        }

        /// <summary>
        /// Returns a clone of the collection of global parameters.
        /// </summary>
        /// <returns>An enumerable of <see cref="GlobalParametersValue"/> collection.</returns>
        public async Task<IEnumerable<GlobalParametersValue>> GetCollectionAsync()
        {
            List<GlobalParametersValue> collection = new List<GlobalParametersValue>();

            // Collection must not change while this loop awaits text, or the enumerator throws.
            foreach (MeasurementParameter mp in Collection)
            {
                GlobalParametersValue value = new GlobalParametersValue
                {
                    Id = mp.BaseId,
                    Value = mp.Value == null ? null : await mp.Value.GetTextAsync()
                };

                collection.Add(value);
            }

            return collection;
        }

        #region Private Methods

        internal MeasurementParameter GetById(int id)
        {
            // Returns the first match by BaseId, or null when none matches. If there are duplicate
            // ids, updates only ever reach the first one.
            return Collection.FirstOrDefault(a => a.BaseId == id);
        }

        #endregion

    }
}
