/*
 * Defines the fail variant of the after-end-of-test operation parameter, reporting the fixed
 * identifier 8 through its Id override.
 */
namespace Ion.Sdk.Idi
{
    public class FailOperationAfterEndOfTestAutoSequenceCommandParameter : OperationAfterEndOfTestAutoSequenceCommandParameter
    {
        internal const int ID = 8;
        /// <summary>
        /// Returning the constant keeps the static ID and the instance Id from disagreeing.
        /// </summary>
        protected internal override int Id => FailOperationAfterEndOfTestAutoSequenceCommandParameter.ID;

        internal FailOperationAfterEndOfTestAutoSequenceCommandParameter()
        {
        }
    }
}
