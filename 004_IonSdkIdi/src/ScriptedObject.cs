/*
 * Wraps a value container as a scriptable object with an identifier, a value and a status. The
 * constructor stores the container and at once asks the subclass for its identifier and value
 * info, so those overrides run before any subclass constructor body. Value reads and writes pass
 * straight to the container. ResolveValue turns incoming value data into a predefined or custom
 * value, and GetValueData turns the current value back into data by its data-type id. The nested
 * Index stores objects by identifier under a lock, and MeasurementMember binds the base to
 * measurement members.
 */
using Ion.Sdk.Ddr;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Idi
{
    internal abstract class ScriptedObject : IScriptedObject
    {
        #region IScriptedObject implementation

        public string Identifier { get; private set; }

        public Value Value
        {
            get { return ValueContainer.Value; }
            set { ValueContainer.Value = value; }
        }

        public virtual GeneralStatus Status { get; set; }

        #endregion IScriptedObject implementation

        private IValueInfo valueInfo;

        protected readonly IValueContainer ValueContainer;

        protected ScriptedObject(IValueContainer container)
        {
            ValueContainer = container;
            // Initialize calls abstract members from the base constructor, so overrides must rely
            // only on ValueContainer and not on fields that a derived constructor sets.
            Initialize();
        }

        /// <summary>
        /// Sets the settable status of the object.
        /// </summary>
        public abstract void SetAvailable(bool isAvailable);

        /// <summary>
        /// Sets the settable status of a specific value
        /// attribute of the object.
        /// </summary>
        public abstract void SetAvailable(string attributeName, bool isAvailable);

        /// <summary>
        /// Resolves the object's current value from a value data object.
        /// </summary>
        /// <param name="valueData">A value data object.</param>
        public virtual void ResolveValue(IValueData valueData)
        {
            // Get the DDR object from the predefined values based on the
            // given value data, or - if no DDR object exists - create a
            // custom value object.
            Value value = null;
            // The loop does not stop at a match, so if several predefined values have the same
            // text, the last one wins.
            foreach (Value ddrValue in ValueContainer.PredefinedValues)
                if (string.CompareOrdinal(ddrValue.GetText(null), valueData?.ToText()) == 0)
                    value = ddrValue;

            // With no match, null data clears the value, while other data is wrapped as custom
            // text. For example, text "42" with no predefined "42" becomes CustomValue("42").
            Value = value != null || valueData == null ? value : new CustomValue(valueData.ToText());
        }

        internal virtual IValueData GetValueData()
        {
            // valueInfo is read once during construction, so a null result from GetValueInfo means
            // this object never produces value data.
            if (valueInfo == null)
                return null;

            // Id 4 yields text data from the value key. Ids 5, 6 and 7 build number-with-unit
            // data, and an absent value gives an empty string. Any other id yields null.
            switch (valueInfo.ValueDataType.Id)
            {
                case 4:
                    return new TextValueData(Value?.GetKey());
                case 5:
                case 6:
                case 7:
                    return NumberWithUnitValueData.From(Value?.GetKey() ?? string.Empty);
                default:
                    return null;
            }
        }

        internal IValueContainer GetValueContainer() => ValueContainer;

        private void Initialize()
        {
            Identifier = CreateIdentifier();
            valueInfo = GetValueInfo();
        }

        protected abstract string CreateIdentifier();

        protected abstract IValueInfo GetValueInfo();

        #region Nested types: MeasurementMember.cs

        internal sealed class Index
        {
            private readonly Dictionary<string, IScriptedObject> index = new Dictionary<string, IScriptedObject>();

            public IScriptedObject this[string identifier]
            {
                get
                {
                    // An unknown identifier returns null instead of throwing.
                    lock (index)
                        return index.TryGetValue(identifier, out IScriptedObject scriptedObject) ? scriptedObject : null;
                }
            }

            public IInfoObject Owner { get; }

            public Index(IInfoObject owner)
            {
                Owner = owner;
            }

            public void Clear()
            {
                lock (index)
                    index.Clear();
            }

            public void Add(IScriptedObject scriptedObject)
            {
                if (scriptedObject == null)
                    throw new ArgumentNullException(nameof(scriptedObject));

                // Assigning through the indexer replaces an entry that has the same identifier
                // rather than throwing on a duplicate.
                lock (index)
                    index[scriptedObject.Identifier] = scriptedObject;
            }

            public void Add(IScriptedObjectProvider scriptedObjectProvider)
            {
                if (scriptedObjectProvider == null)
                    throw new ArgumentNullException(nameof(scriptedObjectProvider));

                var scriptedObject = scriptedObjectProvider.GetScriptedObject();
                // A provider that returns no object leaves the index unchanged.
                if (scriptedObject != null)
                    Add(scriptedObject);
            }

            public void Remove(IScriptedObject scriptedObject)
            {
                // Removal goes by identifier, so it drops whichever object is stored under that
                // identifier, even if it is a different instance.
                if (scriptedObject == null)
                    return;

                lock (index)
                    if (index.ContainsKey(scriptedObject.Identifier))
                        index.Remove(scriptedObject.Identifier);
            }
        }

        public abstract class MeasurementMember : ScriptedObject
        {
            protected MeasurementMember(IMeasurementMember container) : base(container) { }
            /// <summary>
            /// The cast holds because the only constructor accepts an IMeasurementMember.
            /// </summary>
            protected override IValueInfo GetValueInfo() => ((IMeasurementMember)ValueContainer).Info;
            public override void SetAvailable(string attributeName, bool isAvailable)
            {
                // Only the first predefined value whose text equals the attribute name is changed.
                // An unknown name does nothing.
                var value = ValueContainer.PredefinedValues.FirstOrDefault(c => c.GetText(null) == attributeName);
                if(value != null)
                    value.IsAvailable = isAvailable;
            }
            internal abstract Measurement GetMeasurement();
        }

        #endregion Nested types: MeasurementMember.cs

        internal interface IIndexProvider
        {
            Index GetIndex();
        }
    }
}
