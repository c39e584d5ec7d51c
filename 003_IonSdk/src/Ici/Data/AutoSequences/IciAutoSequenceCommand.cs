namespace Ion.Sdk.Ici.Data.AutoSequences {
    /// <summary>
    /// Base for all commands in a header, step or footer; Index is kept by every copy through the
    /// base constructor.
    /// </summary>
    abstract class IciAutoSequenceCommand : IciDataObject<IciAutoSequenceCommand> {
        /// <summary>
        /// Type name that marks a measurement command in project files.
        /// </summary>
        internal const string MeasurementCheck = nameof(MeasurementCheck);

        public int Index { get; set; }

        internal IciAutoSequenceCommand() { }

        internal IciAutoSequenceCommand(IciAutoSequenceCommand source) => Index = source.Index;
    }
}
