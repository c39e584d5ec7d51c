namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Represents an object which can be keystring.
    /// </summary>
    public interface IKeyStringObject
    {
        /// <summary>
        /// Gets the keystring of a model.
        /// </summary>
        /// <param name="languageInfo">The information of the language.</param>
        /// <returns>Return the name of property which is keystring.</returns>
        string GetKeystring(LanguageInfo languageInfo);
    }
}
