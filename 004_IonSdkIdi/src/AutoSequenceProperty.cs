/*
 * Defines concrete auto-sequence property kinds, each of which gives a boolean or string base
 * class its type name by overriding GetTypeName. Most of them also expose the inherited Value
 * under a name of their own. Where such a named property exists, writes are allowed only from
 * inside the assembly. The known kinds build their names once, in static fields passed through
 * LowerCamelCase. UnknownAutoSequenceProperty instead carries whatever name its creator supplies.
 */
using Ion.Shared.Ajeless.Extensions;

namespace Ion.Sdk.Idi
{
    public class ModifiedAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        /// <summary>
        /// Built once when the class is first used. GetTypeName returns this same string on every
        /// call.
        /// </summary>
        internal static readonly string TYPE_NAME = "Modified".LowerCamelCase();

        public bool Modified
        {
            get
            {
                return Value;
            }
            internal set
            {
                Value = value;
            }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }

    public class ReadonlyAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        internal static readonly string TYPE_NAME = "Readonly".LowerCamelCase();

        public bool IsReadonly
        {
            get
            {
                return Value;
            }
            internal set
            {
                Value = value;
            }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }

    public class OptimizerAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        /// <summary>
        /// The name is built from "TestOptimization", which matches the property below rather than
        /// the class name.
        /// </summary>
        internal static readonly string TYPE_NAME = "TestOptimization".LowerCamelCase();

        public bool TestOptimization
        {
            get
            {
                return Value;
            }
            internal set
            {
                Value = value;
            }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }

    public class ShortcutAutoSequenceProperty : StringAutoSequenceProperty
    {
        internal static readonly string TYPE_NAME = "Shortcut".LowerCamelCase();

        public string Shortcut {
            get {
                return Value;
            }
            internal set {
                Value = value;
            }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }

    public class UniqueShortcutAutoSequenceProperty : StringAutoSequenceProperty
    {
        internal static readonly string TYPE_NAME = "UniqueShortcut".LowerCamelCase();

        /// <summary>
        /// Unlike Shortcut, the getter is internal too, so code outside the assembly cannot read
        /// the value by this name.
        /// </summary>
        internal string UniqueShortcut {
            get {
                return Value;
            }
            set {
                Value = value;
            }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }

    /// <summary>
    /// Supplies only its type name and adds no accessor of its own over the inherited boolean
    /// value.
    /// </summary>
    public class TouchPretestDisabledAutoSequenceProperty : BooleanAutoSequenceProperty
    {
        internal static readonly string TYPE_NAME = "TouchPretestDisabled".LowerCamelCase();

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }

    public class UnknownAutoSequenceProperty : StringAutoSequenceProperty
    {
        /// <summary>
        /// Set only in the constructor and returned unchanged by GetTypeName, without the
        /// LowerCamelCase step the known kinds use.
        /// </summary>
        private readonly string typeName;

        protected override string GetTypeName()
        {
            return typeName;
        }

        public UnknownAutoSequenceProperty (string typename)
        {
            typeName = typename;
        }
    }

}
