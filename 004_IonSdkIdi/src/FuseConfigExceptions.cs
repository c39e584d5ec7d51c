namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Exceptions
    /// </summary>
    public class MissingFuseConfigTypeException : System.Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Fuse config type</param>
        internal MissingFuseConfigTypeException(FuseConfigType type) : base(string.Format(Ddr.Resources.Idi.ExceptionMissingType, type)) { }
    }

    /// <summary>
    /// Exceptions
    /// </summary>
    public class WrongFuseConfigValueTypeException : System.Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type1">Fuse config value type</param>
        /// <param name="type2">Fuse config value type</param>
        internal WrongFuseConfigValueTypeException(FuseConfigValueType type1, FuseConfigValueType type2) : base(string.Format(Ddr.Resources.Idi.ExceptionValueType, type1, type2)) { }
    }

    /// <summary>
    /// Exceptions
    /// </summary>
    public class WrongFuseConfigValueAssociationException : System.Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type1">Fuse config value association</param>
        /// <param name="type2">Fuse config value association</param>
        internal WrongFuseConfigValueAssociationException(FuseConfigValueAssociation type1, FuseConfigValueAssociation type2) : base(string.Format(Ddr.Resources.Idi.ExceptionValueAssociation, type1, type2)) { }
    }

    /// <summary>
    /// Exceptions
    /// </summary>
    public class WrongFuseConfigValueCountException : System.Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type1">Expected</param>
        /// <param name="type2">Given</param>
        internal WrongFuseConfigValueCountException(int type1, int type2) : base(string.Format(Ddr.Resources.Idi.ExceptionValueCount, type1, type2)) { }
    }
}
