namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Interface for <see cref="Ion.Sdk.Ddr.Models.CommonModels.FormulaInfo" /> model.
    /// </summary>
    public interface IFormulaInfo : IIdentifiableObject
    {
        /// <summary>
        /// Gets the name of a model.
        /// </summary>
        /// <value>
        /// The name of a model.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the script of a model.
        /// </summary>
        /// <value>
        /// The script of a model.
        /// </value>
        string Script { get; }
    }
}
