namespace Ion.Sdk.Ici
{
    internal abstract partial class BlackBoxResponse
    {
        /// <summary>
        /// Marks the responses of a single test ("ST ...").
        /// </summary>
        internal interface ISingleTestResponse
        {
        }

        /// <summary>
        /// Marks the responses of an inspection ("IS ...").
        /// </summary>
        internal interface IInspectionResponse
        {
        }

        /// <summary>
        /// Marks the responses of an auto sequence ("AT ...").
        /// </summary>
        internal interface IAutoSequenceResponse
        {
        }
    }
}
