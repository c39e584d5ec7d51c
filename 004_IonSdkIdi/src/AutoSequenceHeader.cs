/*
 * Converts auto-sequence headers and their properties between the Ici data objects and these Idi
 * objects. AutoSequenceHeader copies its scalar members through Mapper.Map<IdiContext> and reads
 * its command list through a Lazy that holds a sync and an async loader; From installs loaders
 * that rebuild the list from the source commands. AutoSequenceProperty.From picks a concrete
 * property type from a table keyed by type name, and ToObject writes the text and type name back.
 * The collection refuses a second property with the same type name, and the boolean and string
 * bases keep a typed value in step with the text.
 */
namespace Ion.Sdk.Idi
{
    #region using

    using Data = Ion.Sdk.Ici.Data;
    using Ddr;
    using Framework;
    using Mapper = Ion.Sdk.Framework.Mapper;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    #endregion

    public class AutoSequenceHeader : IObjectInitializer<Data.AutoSequences.IciAutoSequenceHeader>
    {
        #region fields

        /// <summary>
        /// Holds the sync and async loaders; the constructor's no-op loaders leave a directly built
        /// header with its empty list until From replaces them.
        /// </summary>
        Lazy lazy;
        string name;
        string description;
        string image;
        Configurator configurator;
        /// <summary>
        /// One list instance for the header's whole life: LoadAll clears and refills it instead of
        /// replacing it.
        /// </summary>
        AutoSequenceCommand.AutoSequenceCommandList commands;

        #endregion

        #region Properties

        public string Name
        {
            get { return this.name; }
            internal set { this.name = value; }
        }
        public string Description
        {
            get { return this.description; }
            internal set { this.description = value; }
        }
        public string Image
        {
            get { return this.image; }
            internal set { this.image = value; }
        }
        public Configurator Configurator
        {
            get { return this.configurator; }
            internal set { this.configurator = value; }
        }
        public IEnumerable<AutoSequenceCommand> Commands
        {
            get
            {
                // Reads go through lazy.Get, so whatever loader From installed is involved before
                // the list is handed out.
                return this.lazy.Get(this.commands);
            }
        }
        internal AutoSequenceCommand.AutoSequenceCommandList GetCommands() => this.lazy.Get(this.commands);

        #endregion

        #region ctor

        internal AutoSequenceHeader()
        {
            this.lazy = new Lazy(() => { }, () => Task.CompletedTask);

            this.commands = new AutoSequenceCommand.AutoSequenceCommandList();
        }

        #endregion

        #region moethods

        #region IObjectInitializer

        /// <summary>
        /// Maps the scalar members, then converts each command with ToSimpleObject and drops null
        /// results; the anonymous pair keeps each converted value so it is computed once per
        /// command, and order is kept.
        /// </summary>
        Data.AutoSequences.IciAutoSequenceHeader IObjectInitializer<Data.AutoSequences.IciAutoSequenceHeader>.ToObject()
        {
            var result = Mapper.Map<IdiContext>.From(this).To<Data.AutoSequences.IciAutoSequenceHeader>();

            result.Commands.AddRange(
                from c in Commands
                select new { c, v = AutoSequenceCommand.ToSimpleObject(c) } into c
                where c.v != null
                select c.v);
            return result;
        }

        /// <summary>
        /// Awaits each command conversion in turn, so conversions never overlap, and null results
        /// are skipped as in the sync path.
        /// </summary>
        async Task<Data.AutoSequences.IciAutoSequenceHeader> IObjectInitializer<Data.AutoSequences.IciAutoSequenceHeader>.ToObjectAsync()
        {
            var result = Mapper.Map<IdiContext>.From(this).To<Data.AutoSequences.IciAutoSequenceHeader>();
            foreach (var command in this.Commands) {
                var sc = await AutoSequenceCommand.ToSimpleObjectAsync(command);

                if (sc != null) result.Commands.Add(sc);
            }
            return result;
        }

        /// <summary>
        /// Precondition: context must contain a Region; it is checked before any mapping, so a
        /// missing Region throws and leaves the header untouched.
        /// </summary>
        object IObjectInitializer<Data.AutoSequences.IciAutoSequenceHeader>.From(Data.AutoSequences.IciAutoSequenceHeader source, params object[] context)
        {
            var region = context.OfType<Region?>().FirstOrDefault();

            if (!region.HasValue)
                throw new ArgumentException("<NULL>", nameof(region));

            // The same context is passed on, so mapping and command loading see the same Region.
            Mapper.Map<IdiContext>.From(source).To(this, context);

            // Clearing first means running the loader more than once does not duplicate commands;
            // it captures source and context, so the commands it loads are those of the source
            // when it runs.
            void LoadAll()
            {
                this.commands.Clear();
                this.commands.AddRange(
                    AutoSequenceCommand.From(
                        source.Commands,
                        context));
            }
            // The async loader does the same work synchronously and returns an already completed
            // task.
            Task Load()
            {
                LoadAll();
                return Task.CompletedTask;
            }
            // Replaced only after mapping succeeds, so the old loaders stay if mapping throws.
            this.lazy = new Lazy(LoadAll, Load);

            return this;
        }

        /// <summary>
        /// Not async: From runs synchronously, and an exception such as a missing Region is thrown
        /// from this call instead of through the returned task.
        /// </summary>
        Task<object> IObjectInitializer<Data.AutoSequences.IciAutoSequenceHeader>.FromAsync(Data.AutoSequences.IciAutoSequenceHeader source, params object[] context)
            => Task.FromResult((this as IObjectInitializer<Data.AutoSequences.IciAutoSequenceHeader>).From(source, context));

        #endregion

        #endregion
    }

    public class AutoSequencePropertyAllreadyExistsInCollectionException : Exception
    {
        internal AutoSequencePropertyAllreadyExistsInCollectionException(string typeName)
            : base($"Property of type {typeName} allready exists in collection")
        {
        }
    }

    public class UnknownAutoSequencePropertyException : Exception
    {
        internal UnknownAutoSequencePropertyException(string typeName) : base($"Property is unknown. You might have to update your software. TypeName: {typeName}")
        {
        }
    }

    /// <summary>
    /// Keeps at most one property per TypeName; Contains and Remove compare items themselves, not
    /// type names.
    /// </summary>
    class AutoSequencePropertyCollection : ICollection<IAutoSequencePropertyData>
    {
        readonly List<IAutoSequencePropertyData> list;

        public int Count => this.list.Count;

        public bool IsReadOnly => false;

        public void Add(IAutoSequencePropertyData item)
        {
            // Linear scan by type name; adding a second LockAutoSequenceProperty throws even if
            // its value differs.
            if(this.list.Any(b => b.TypeName == item.TypeName)) {
                throw new AutoSequencePropertyAllreadyExistsInCollectionException(item.TypeName);
            }

            this.list.Add(item);
        }

        /// <summary>
        /// Items are added one by one, so items before a duplicate stay in the collection when the
        /// exception is thrown.
        /// </summary>
        public void AddRange(IEnumerable<IAutoSequencePropertyData> items)
        {
            foreach (var item in items) {
                this.Add(item);
            }
        }

        public void Clear() => this.list.Clear();

        public bool Contains(IAutoSequencePropertyData item) => this.list.Contains(item);

        public void CopyTo(IAutoSequencePropertyData[] array, int arrayIndex) => this.list.CopyTo(array, arrayIndex);


        public bool Remove(IAutoSequencePropertyData item) => this.list.Remove(item);


        public IEnumerator<IAutoSequencePropertyData> GetEnumerator() => this.list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.list.GetEnumerator();

        internal AutoSequencePropertyCollection()
        {
            this.list = new List<IAutoSequencePropertyData>();
        }
    }

    public abstract class AutoSequenceProperty : TextProperty, IAutoSequencePropertyData
    {
        #region IAutoSequencePropertyData Members

        /// <summary>
        /// The name stored in TypeName on the data object and used to pick a factory when reading
        /// it back.
        /// </summary>
        protected abstract string GetTypeName();

        string IAutoSequencePropertyData.TypeName => this.GetTypeName();

        #endregion

        #region ctor

        protected internal AutoSequenceProperty()
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Value is null when no value was set, so an unset property is written without text; the
        /// explicit cast throws InvalidCastException for items that don't implement
        /// IAutoSequencePropertyData.
        /// </summary>
        internal static Data.AutoSequences.IciAutoSequenceProperty ToObject(IAutoSequenceProperty item)
        {
            var plugin = (IAutoSequencePropertyData)item;

            return new Data.AutoSequences.IciAutoSequenceProperty() {
                Value = (plugin != null && plugin.IsValueSet ? (string)plugin.Text : null),
                TypeName = plugin.TypeName
            };
        }

        #region resolvers

        /// <summary>
        /// Maps stored type names to factories; a property type missing here is read back as
        /// UnknownAutoSequenceProperty carrying the raw type name.
        /// </summary>
        static readonly Dictionary<string, Func<IAutoSequencePropertyData>> propertyResolvers = new Dictionary<string, Func<IAutoSequencePropertyData>>
        {
            { LockAutoSequenceProperty.TYPE_NAME , () => new LockAutoSequenceProperty() },
            { ReadonlyAutoSequenceProperty.TYPE_NAME , () => new ReadonlyAutoSequenceProperty() },
            { ShortcutAutoSequenceProperty.TYPE_NAME , () => new ShortcutAutoSequenceProperty() },
            { ModifiedAutoSequenceProperty.TYPE_NAME , () => new ModifiedAutoSequenceProperty() },
            { UniqueShortcutAutoSequenceProperty.TYPE_NAME , () => new UniqueShortcutAutoSequenceProperty() },
            { TouchPretestDisabledAutoSequenceProperty.TYPE_NAME , () => new TouchPretestDisabledAutoSequenceProperty() },
            { SwitchAdapterAutoSequenceProperty.TYPE_NAME , () => new SwitchAdapterAutoSequenceProperty() },
            { InstructedPersonAutoSequenceProperty.TYPE_NAME , () => new InstructedPersonAutoSequenceProperty() },
            { SwitchChannelsAutoSequenceProperty.TYPE_NAME , () => new SwitchChannelsAutoSequenceProperty() },
            { OptimizerAutoSequenceProperty.TYPE_NAME , () => new OptimizerAutoSequenceProperty() }
        };

        #endregion

        /// <summary>
        /// A null TypeName makes ContainsKey throw ArgumentNullException; a null or empty Value
        /// keeps the property's default text instead of overwriting it.
        /// </summary>
        internal static IAutoSequencePropertyData From(Data.AutoSequences.IciAutoSequenceProperty source)
        {
            var prop = propertyResolvers.ContainsKey(source.TypeName) ?
                propertyResolvers[source.TypeName].Invoke() :
                new UnknownAutoSequenceProperty(source.TypeName);

            Mapper.Map<IdiContext>.From(source).To(prop);

            if (!string.IsNullOrEmpty(source.Value))
                prop.Text = source.Value;

            // Guards against a mapping that cleared the type name, since the property could then
            // not be matched again when written back.
            if (string.IsNullOrEmpty(prop.TypeName)) {
                throw new Exception("Mapped property has no TypeName! " + (source.TypeName ?? "<NULL>"));
            }

            return prop;
        }

        #endregion
    }
    /// <summary>
    /// Keeps a bool field and the inherited text in step: the setter pushes text, and text set from
    /// outside is parsed back into the field.
    /// </summary>
    public abstract class BooleanAutoSequenceProperty : AutoSequenceProperty, IProperty<bool>
    {
        #region fields

        bool defaultValue;
        bool value;

        #endregion

        protected bool Value
        {
            get { return this.value; }
            set
            {
                // Only a change calls SetText; with defaultValue false the constructor's
                // assignment equals the initial false, so no text is set, while true changes false
                // to true and sets "True".
                if (this.Value != value) {
                    this.value = value;

                    this.SetText(value.ToString());
                }
            }
        }
        #region ctor

        protected internal BooleanAutoSequenceProperty()
        {
        }
        protected internal BooleanAutoSequenceProperty(bool defaultValue)
        {
            this.defaultValue = defaultValue;
            this.Value = defaultValue;
        }

        #endregion

        #region methods

        /// <summary>
        /// "False" unless the constructor was given true.
        /// </summary>
        protected override string GetDefaultText() => this.defaultValue.ToString();

        /// <summary>
        /// Writes the field directly so SetText is not re-entered; bool.TryParse accepts "True" or
        /// "false" in any case, and text such as "yes" falls back to the default.
        /// </summary>
        protected override void OnTextSet(string text) => this.value = bool.TryParse(text, out var v) ? v : this.defaultValue;

        #endregion

        bool IProperty<bool>.Value { get => Value; set => Value = value; }
    }
    public abstract class StringAutoSequenceProperty : AutoSequenceProperty, IProperty<string>
    {
        /// <summary>
        /// Stored only as text, so the value and the text cannot disagree.
        /// </summary>
        public string Value
        {
            get { return ((ITextProperty)this).Text; }
            internal set { ((ITextProperty)this).Text = value; }
        }

        string IProperty<string>.Value { get => this.Value; set => this.Value = value; }

        #region methods

        protected override string GetDefaultText() => this.defaultText;

        #endregion

        /// <summary>
        /// Empty unless a default is passed to the constructor.
        /// </summary>
        readonly string defaultText = string.Empty;

        #region ctor

        protected internal StringAutoSequenceProperty()
        {
        }
        protected internal StringAutoSequenceProperty(string defaultText)
        {
            this.defaultText = defaultText;
        }

        #endregion
    }

    /// <summary>
    /// Has no constructor taking a default, so its default is false.
    /// </summary>
    public class LockAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        public bool ShouldLock
        {
            get { return this.Value; }
            internal set { this.Value = value; }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }

        /// <summary>
        /// The key is the class name itself, so renaming the class changes the stored name and
        /// stops older data from matching.
        /// </summary>
        internal static readonly string TYPE_NAME = $"{nameof(LockAutoSequenceProperty)}";
    }

    public class SwitchAdapterAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        /// <summary>
        /// Stored in data, so changing it stops existing records from resolving to this type.
        /// </summary>
        internal const string TYPE_NAME = "SwitchAdapter";

        public bool IsSwitchAdapter
        {
            get { return this.Value; }
            internal set { this.Value = value; }
        }

        protected override string GetTypeName() => TYPE_NAME;
    }
    public class InstructedPersonAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        internal const string TYPE_NAME = "InstructedPerson";

        /// <summary>
        /// Passes false explicitly, which gives "False" as default text and leaves the value false.
        /// </summary>
        public InstructedPersonAutoSequenceProperty() : base(false) { }

        protected override string GetTypeName() => TYPE_NAME;

        public bool IsInstructedPerson
        {
            get { return this.Value; }
            internal set { this.Value = value; }
        }
    }
}
