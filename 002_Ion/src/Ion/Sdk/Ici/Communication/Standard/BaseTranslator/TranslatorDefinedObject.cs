/*
 * Base for objects that turn a string array of device data into an IciTest. Each subclass
 * implements TranslateFromString. The settable TranslateFunction delegate takes the same inputs
 * plus the object itself, so a routine can be attached from outside, and it reports problems into
 * the shared error list. Ids and the display name are fixed at construction.
 */
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal abstract class TranslatorDefinedObject
    {
        internal delegate void TranslateFunctionCallBack(TranslatorDefinedObject baseObject, int? protVer, IciTest test, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors);

        internal TranslateFunctionCallBack TranslateFunction { get; set; }

        public PossitionIndexesDefinitions PossitionIndexes { get; set; }
        public ToggleState TestType { get; set; }

        /// <summary>
        /// Readonly only fixes the list reference, so callers can still add or remove ids.
        /// </summary>
        public readonly List<int> FunctionIds = new List<int>();
        public readonly List<int> SubFunctionIds = new List<int>();

        public int DataDisplayFunctionId { get; private set; }
        public string DataDisplayFunctionName { get; private set; }

        /// <summary>
        /// Copies both id sequences and gives every instance its own PossitionIndexes, and AddRange
        /// throws ArgumentNullException if either sequence is null.
        /// </summary>
        protected TranslatorDefinedObject(IEnumerable<int> functionIds, IEnumerable<int> subFunctionIds, int dataDisplayFunctId, string name)
        {
            SubFunctionIds.AddRange(subFunctionIds);
            PossitionIndexes = new PossitionIndexesDefinitions();
            DataDisplayFunctionId = dataDisplayFunctId;
            DataDisplayFunctionName = name;
            FunctionIds.AddRange(functionIds);
        }

        public abstract IciTest TranslateFromString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors, ToggleState testType);
    }
}
