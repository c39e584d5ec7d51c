/*
 * Holds one current value for a container described by a typed info object, together with the
 * predefined values it offers, the constraints a custom value must pass and, for value type id 9,
 * fuse configurations parsed from keystrings. A subclass must call Initialize or InitializeAsync
 * first. That step sets ValueType, fills the constraints and builds either the fuse configurations
 * or the predefined values from the subclass's parameter value infos. Setting Value, or calling
 * SetValueAsync, checks modifiability and value type. It then resolves the candidate against the
 * predefined list or validates it as a custom value, and raises ValueChanged, then the attached
 * observers, then PropertyChanged. Affiliated texts are stored per predefined key and work only
 * for value type id 10.
 */
using Ion.Sdk.Ddr;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// TInfo must supply the value data type, an identity and a parameter value info list, all of
    /// which Initialize and the type checks read through Info.
    /// </summary>
    public abstract class ValueContainer<TInfo> : Container<TInfo>, IValueContainer, INotifyPropertyChanged
      where TInfo : IValueInfo, IIdentifiableObject, IParameterValueInfoList
    {
        /// <summary>
        /// Current selection; null means no value is set. The Map attribute exposes it to the
        /// mapper under the property name "Value".
        /// </summary>
        [Map(Property = "Value")]
        private Value value;
        /// <summary>
        /// Affiliated text keyed by a predefined value's key, filled only through
        /// SetAffiliatedTextToValue.
        /// </summary>
        private Dictionary<string, string> affiliatedTextDictionary;
        /// <summary>
        /// Filled by Initialize or replaced wholesale by ReplacePredefinedValues. Order matters:
        /// the setter keeps the first key match and ResetToDefaultValue falls back to the first
        /// entry.
        /// </summary>
        private readonly List<Value> predefinedValuesList;
        private readonly List<Value.Constraint> constraints = new List<Value.Constraint>();
        /// <summary>
        /// Filled only when ValueType id is 9, in which case the predefined list stays empty.
        /// </summary>
        private readonly List<FuseConfig> fuseConfigs;
        /// <summary>
        /// Notified in attach order, after the ValueChanged event handlers.
        /// </summary>
        private readonly List<IValueObserver> valueObservers = new List<IValueObserver>();
        private bool isAvailable;

        /// <summary>
        /// Defaults to true, so obsolete infos are kept unless a subclass overrides this to return
        /// false.
        /// </summary>
        protected virtual bool AllowObsoleteValues => true;

        internal event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Used only by InitializeAsync to fetch the language list for keystring lookup.
        /// </summary>
        private IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        public abstract bool AllowsCustomValues { get; }

        protected IParameterValueTypeInfo ValueType { get; private set; }

        protected abstract IEnumerable<IParameterValueInfo> GetParameterValueInfoList();

        protected abstract Task<IEnumerable<IParameterValueInfo>> GetParameterValueInfoListAsync();

        private bool CheckCustomValue(Value value)
        {
            // All returns true on an empty sequence, so with no constraints every custom value
            // passes.
            return this.Constraints.All<Value.Constraint>((Func<Value.Constraint, bool>)(b => b.Evaluate(value)));
        }

        private async Task<bool> CheckCustomValueAsync(Value value)
        {
            // Starts every constraint evaluation and awaits them together, then requires all
            // results true. Unlike the synchronous check there is no short circuit, and a faulted
            // evaluation rethrows from the await.
            return (await Task.WhenAll<bool>(this.Constraints.Select<Value.Constraint, Task<bool>>((Func<Value.Constraint, Task<bool>>)(b => b.EvaluateAsync(value))))).All<bool>((Func<bool, bool>)(result => result));
        }

        private void FillConstraints()
        {
            // Appends whatever GetConstraints returns to the list that Constraints and both custom
            // value checks read.
            this.constraints.AddRange(this.GetConstraints());
        }

        protected virtual void OnPropertyChanged(
          [CallerMemberName] string propertyName = null)
        {
            // With no argument, CallerMemberName supplies the calling member's name as the
            // property name.
            this.PropertyChanged?.Invoke((object) this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Subclasses override this to supply their own constraints for FillConstraints.
        /// </summary>
        protected virtual IEnumerable<Value.Constraint> GetConstraints()
        {
            return (IEnumerable<Value.Constraint>) this.constraints;
        }

        protected virtual void Initialize()
        {
            // With no Info nothing is filled and ValueType stays null, so the Value setter,
            // SetValueAsync and the affiliated text methods would fail when they read
            // ValueType.Id.
            if (this.Info == null)
                return;
            this.FillConstraints();
            TInfo info = this.Info;
            this.ValueType = info.ValueDataType;
            // Type id 9 yields fuse configurations instead of predefined values, each parsed from
            // the info's keystring in the first listed language.
            if (this.ValueType.Id == 9)
            {
                // Keeps every info when AllowObsoleteValues is true, otherwise only those not
                // marked obsolete.
                foreach (IParameterValueInfo parameterValueInfo in this.GetParameterValueInfoList().Where<IParameterValueInfo>((Func<IParameterValueInfo, bool>)(a => this.AllowObsoleteValues || !((IObsoleteObject)a).IsObsolete)))
                {
                    FuseConfig fuseConfig = FuseConfig.FromText(((IKeyStringObject)parameterValueInfo).GetKeystring(DataDisplayInfos.LanguageInfoList.FirstOrDefault<LanguageInfo>()));
                    this.fuseConfigs.Add(fuseConfig);
                }
            }
            else
            {
                foreach (IParameterValueInfo parameterValueInfo in this.GetParameterValueInfoList().Where<IParameterValueInfo>((Func<IParameterValueInfo, bool>)(a => this.AllowObsoleteValues || !((IObsoleteObject)a).IsObsolete)))
                {
                    // Every other type id wraps each remaining info as a predefined value.
                    PredefinedValue predefinedValue = PredefinedValue.Create(parameterValueInfo);
                    this.predefinedValuesList.Add((Value)predefinedValue);
                }
            }
        }

        protected virtual async Task InitializeAsync()
        {
            if (this.Info == null)
                return;
            this.FillConstraints();
            // Same steps as Initialize, but the value type, infos, languages and keystrings are
            // all awaited.
            IParameterValueTypeInfo valueDataTypeAsync = await this.Info.GetValueDataTypeAsync();
            this.ValueType = valueDataTypeAsync;
            if (this.ValueType.Id == 9)
            {
                foreach (IParameterValueInfo parameterValueInfo in ((IEnumerable<IParameterValueInfo>) await this.GetParameterValueInfoListAsync()).Where<IParameterValueInfo>((Func<IParameterValueInfo, bool>) (a => this.AllowObsoleteValues || !((IObsoleteObject)a).IsObsolete)))
                {
                    // The language list is fetched from the async repository for each info, and
                    // its first entry is used.
                    LanguageInfo languageInfo = (await this.DataDisplayInfosAsync.GetAllLanguageInfos()).FirstOrDefault<LanguageInfo>();
                    string fileValue = await ((IKeyStringObject)parameterValueInfo).GetKeystringAsync(languageInfo);
                    FuseConfig fuseConfig = FuseConfig.FromText(fileValue);
                    this.fuseConfigs.Add(fuseConfig);
                }
            }
            else
            {
                foreach (IParameterValueInfo parameterValueInfo in ((IEnumerable<IParameterValueInfo>)await this.GetParameterValueInfoListAsync()).Where<IParameterValueInfo>((Func<IParameterValueInfo, bool>)(a => this.AllowObsoleteValues || !((IObsoleteObject)a).IsObsolete)))
                {
                    PredefinedValue predefinedValue = await PredefinedValue.CreateAsync(parameterValueInfo);
                    this.predefinedValuesList.Add((Value)predefinedValue);
                }
            }
        }

        /// <summary>
        /// Initialize is not called here, so the lists stay empty until the subclass runs it.
        /// </summary>
        protected ValueContainer(TInfo info, Region region)
          : base(info, region)
        {
            this.affiliatedTextDictionary = new Dictionary<string, string>();
            this.predefinedValuesList = new List<Value>();
            this.fuseConfigs = new List<FuseConfig>();
            // Goes through the setter, so PropertyChanged is raised for "IsAvailable", normally
            // with no subscribers yet.
            this.IsAvailable = true;
        }

        /// <summary>
        /// No duplicate check: attaching the same observer twice notifies it twice.
        /// </summary>
        internal void Attach(IValueObserver observer)
        {
            this.valueObservers.Add(observer);
        }

        internal void Dettach(IValueObserver observer)
        {
            // List.Remove drops only the first occurrence of the observer.
            this.valueObservers.Remove(observer);
        }

        internal virtual void OnValueChanged(ValueChangedEventArgs args)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            EventHandler<ValueChangedEventArgs> valueChanged = this.ValueChanged;
            if (valueChanged != null)
                valueChanged((object)this, args);
            // Attaching or detaching an observer from inside a notification changes the list
            // during enumeration, and List then throws InvalidOperationException.
            foreach (IValueObserver valueObserver in this.valueObservers)
                valueObserver.NotifyValueChanged((IValueContainer)this, args);
        }

        internal virtual async Task OnValueChangedAsync(ValueChangedEventArgs args)
        {
            EventHandler<ValueChangedEventArgs> valueChanged = this.ValueChanged;
            if (valueChanged != null)
                valueChanged((object)this, args);
            // Observers are awaited one after another, never concurrently.
            foreach (IValueObserver valueObserver in this.valueObservers)
                await valueObserver.NotifyValueChangedAsync((IValueContainer)this, args);
        }

        /// <summary>
        /// The current value is left as is, even if it is no longer in the new list.
        /// </summary>
        internal void ReplacePredefinedValues(IEnumerable<Value> values)
        {
            this.predefinedValuesList.Clear();
            this.predefinedValuesList.AddRange(values);
        }

        internal IEnumerable<FuseConfig> FuseConfigs => (IEnumerable<FuseConfig>)this.fuseConfigs;

        public Value Value
        {
            get
            {
                return this.value;
            }
            set
            {
                // Checks run in this order: modifiability, then value type, then the identity
                // shortcut.
                if (!this.IsModifiable)
                    throw new UnmodifiableException("Value is not modifiable");
                // Type ids 10 and 47 never accept a value, and ResetToDefaultValue skips them for
                // the same reason.
                if (this.ValueType.Id == 10 || this.ValueType.Id == 47)
                    throw new UnsettableException("Cannot set value on suppoted value type");
                Value oldValue = this.value;
                // Only a reference-identical value returns early. An equal but distinct instance
                // continues and raises the change events.
                if ((object)this.value == (object)value)
                    return;
                if (value == null)
                {
                    this.value = (Value)null;
                }
                else
                {
                    // Contains uses the Value type's equality. An override is stored as given,
                    // without the custom value checks.
                    if (this.predefinedValuesList.Contains(value) || value is PredefinedValueOverride)
                    {
                        this.value = value;
                    }
                    else
                    {
                        PredefinedValue predefinedValue = value as PredefinedValue;
                        // A different instance with a matching key is swapped for the list's own
                        // entry. For example, passing a new PredefinedValue with key "A" stores
                        // the listed value whose key is "A".
                        if (predefinedValue != null && this.predefinedValuesList.Exists((Predicate<Value>)(a => a.GetKey() == predefinedValue.GetKey())))
                        {
                            this.value = this.predefinedValuesList.First<Value>((Func<Value, bool>)(a => a.GetKey() == predefinedValue.GetKey()));
                        }
                        else
                        {
                            // The custom value ban applies only when predefined values exist. With
                            // an empty list, such as for type id 9, the value goes straight to the
                            // constraint check.
                            if (!this.AllowsCustomValues && this.predefinedValuesList.Count > 0)
                                throw new CustomValueNotAllowedException();
                            // The exception carries the rejected value's text, read with a null
                            // argument.
                            if (!this.CheckCustomValue(value))
                                throw new InvalidCustomValueException(value.GetText(null));
                            this.value = value;
                        }
                    }
                }

                // The old value was captured before assignment, so handlers receive both the new
                // and the previous value.
                this.OnValueChanged(new ValueChangedEventArgs(this.value, oldValue));
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Mirrors the Value setter but awaits the constraint checks and each observer's
        /// notification before raising PropertyChanged.
        /// </summary>
        public async Task SetValueAsync(Value value)
        {
            if (!this.IsModifiable)
                throw new UnmodifiableException("Value is not modifiable");
            if (this.ValueType.Id == 10 || this.ValueType.Id == 47)
                throw new UnsettableException("Cannot set value on suppoted value type");
            Value oldValue = this.value;
            if ((object)this.value == (object)value)
                return;
            if (value == null)
            {
                this.value = (Value)null;
            }
            else
            {
                if (this.predefinedValuesList.Contains(value) || value is PredefinedValueOverride)
                {
                    this.value = value;
                }
                else
                {
                    PredefinedValue predefinedValue = value as PredefinedValue;
                    if (predefinedValue != null && this.predefinedValuesList.Exists((Predicate<Value>)(a => a.GetKey() == predefinedValue.GetKey())))
                    {
                        this.value = this.predefinedValuesList.First<Value>((Func<Value, bool>)(a => a.GetKey() == predefinedValue.GetKey()));
                    }
                    else
                    {
                        if (!this.AllowsCustomValues && this.predefinedValuesList.Count > 0)
                            throw new CustomValueNotAllowedException();
                        if (!await this.CheckCustomValueAsync(value))
                            throw new InvalidCustomValueException(await value.GetTextAsync(null));
                        this.value = value;
                    }
                }
            }
            await this.OnValueChangedAsync(new ValueChangedEventArgs(this.value, oldValue));
            this.OnPropertyChanged("Value");
        }

        public void SetAffiliatedTextToValue(Value value, string text)
        {
            // Affiliated texts exist only for type id 10, the same type the Value setter rejects.
            if (this.ValueType.Id != 10)
                throw new UnsettableException(nameof(SetAffiliatedTextToValue));
            string key = value.GetKey();
            // The key must belong to a predefined value. An existing text for that key is
            // overwritten.
            if (this.predefinedValuesList.All<Value>((Func<Value, bool>)(a => a.GetKey() != key)))
                throw new CustomValueNotAllowedException();
            this.affiliatedTextDictionary[key] = text;
        }

        public string GetAffiliatedTextFromValue(Value value)
        {
            if (this.ValueType.Id != 10)
                throw new UnsettableException(nameof(GetAffiliatedTextFromValue));
            string key = value.GetKey();
            if (this.predefinedValuesList.All<Value>((Func<Value, bool>)(a => a.GetKey() != key)))
                throw new CustomValueNotAllowedException();
            string text;
            // Returns null when no text was stored for a valid key.
            return this.affiliatedTextDictionary.TryGetValue(key, out text) ? text : (string)null;
        }

        public IEnumerable<Value> PredefinedValues
        {
            get
            {
                return (IEnumerable<Value>)this.predefinedValuesList;
            }
        }

        public IEnumerable<Value.Constraint> Constraints
        {
            get
            {
                return (IEnumerable<Value.Constraint>)this.constraints;
            }
        }

        /// <summary>
        /// The value a text names: the predefined value with that key (or text), otherwise a custom value.
        /// </summary>
        internal Value ValueFromText(string text)
        {
            // A null text maps to no value rather than an empty custom value.
            if (text == null)
                return null;
            // Key matches win over text matches: if one entry has key "B" and another has text
            // "B", the first is returned. The fallback CustomValue is not validated here; that
            // happens when it is assigned.
            return this.predefinedValuesList.FirstOrDefault(a => a.GetKey() == text)
                ?? this.predefinedValuesList.FirstOrDefault(a => a.GetText(null) == text)
                ?? new CustomValue(text);
        }

        /// <summary>
        /// Yields false when Info or its data type is null, because the lifted comparison of null
        /// with an int is false.
        /// </summary>
        internal bool IsValueType(ValueDataType valueDataType) => this.Info?.ValueDataType?.Id == (int)valueDataType;

        internal async Task<bool> IsValueTypeAsync(ValueDataType valueDataType) =>
            this.Info != null && (await this.Info.GetValueDataTypeAsync())?.Id == (int)valueDataType;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns through the Value setter, so modifiability and the other setter checks still
        /// apply and can throw.
        /// </summary>
        public virtual void ResetToDefaultValue()
        {
            if (this.ValueType.Id == 10 || this.ValueType.Id == 47)
                return;
            if (this.predefinedValuesList.Count > 0)
            {
                // Uses the first entry flagged as default, otherwise the first entry in list
                // order.
                Value obj = this.predefinedValuesList.FirstOrDefault<Value>((Func<Value, bool>)(a => (a as PredefinedValue).IsDefaultValue)) ?? this.predefinedValuesList.FirstOrDefault<Value>();
                this.Value = obj;
            }
            else
                this.Value = (Value)null;
        }

        /// <summary>
        /// Same selection as ResetToDefaultValue, assigned through SetValueAsync so observers are
        /// awaited.
        /// </summary>
        public virtual async Task ResetToDefaultValueAsync()
        {
            if (this.ValueType.Id == 10 || this.ValueType.Id == 47)
                return;
            if (this.predefinedValuesList.Count > 0)
            {
                Value obj = this.predefinedValuesList.FirstOrDefault<Value>((Func<Value, bool>)(a => (a as PredefinedValue).IsDefaultValue)) ?? this.predefinedValuesList.FirstOrDefault<Value>();
                await this.SetValueAsync(obj);
            }
            else
                await this.SetValueAsync((Value)null);
        }

        public bool IsAvailable
        {
          get
          {
            return this.isAvailable;
          }
          // Raises PropertyChanged on every assignment, even when the value is unchanged.
          internal set
          {
            this.isAvailable = value;
            this.OnPropertyChanged("IsAvailable");
          }
        }
    }
}
