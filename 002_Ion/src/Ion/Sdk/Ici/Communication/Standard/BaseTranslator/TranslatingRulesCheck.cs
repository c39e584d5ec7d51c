using System;
using Ion.Sdk.Ici.Data;


namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// A number of functions to check on the input data to see if they are valid and then alter the data if required.
    /// </summary>
    class TranslatingRulesCheck
    {
        /// <summary>
        /// Checks the specified value to see if it is already empty of it starts with %%%ValueToBeDefined and returns 'true'
        /// </summary>
        /// <param name="value">string to check</param>
        /// <returns>bool to say can skip</returns>
        public static bool CanBeSkipedOnEmpty(string value)
        {
            if (string.IsNullOrEmpty(value))
                return true;
            if (IsEmpty(value))
                return true;
            if (value.StartsWith("%%%ValueToBeDefinedAt"))
                return true;
            if (value.Equals("%%%NoXcalAssociated") |
                value.Equals("%%%NoXcalAssociated:") |
                value.Equals("%%%AssetWasDetachedFromTraceabilityInSpecifiedSet") |
                value.Equals("%%%ValueNotSetAt") |
                value.Equals("%%%BadModuleIDForSpecifiedPosition:0_JustProvidedEnvironment") |
                value.Equals("%%%ValueNotSetAtNode") |
                value.Equals("%%%NoXcalAssociated:0_NoCalibrationPropertyOfInstrumentComponent") |
                value.Equals("%%%NoXcalAssociated:0_NoCalibrationPropertyComponent") |
                value.Equals("%%%ValueNotSet") |
                value.Equals("%%%ValueNotSetAtNode:_EnvironmentalConditions,SoftwareVersion") |
                value.Equals("%%%ValueNotSetAtNode:_EnvironmentalConditions,FirmwareVersion") |
                value.Equals(ResourceTextDecoder.DecodeText("", 60405)))
                return true;
            return false;
        }

        /// <summary>
        /// Checks the specified value to see if it is already empty
        /// </summary>
        public static bool IsEmpty(string value)
        {
            if (value.StartsWith("%%%ValueToBeDefinedAt"))
                return true;
            if (value.StartsWith("0000-01-01"))

                return true;
            return false;
        }

        /// <summary>
        /// Replaces the path separators in the value with encoded markers and then replaces further encoded fragments.
        /// </summary>
        /// <param name="dataIn">string in</param>
        public static string ReplaceEncodedValues(string dataIn)
        {
            if (dataIn.StartsWith("\\\\") | dataIn.StartsWith("\\"))
                dataIn = dataIn.Substring(1, dataIn.Length - 1);
            if (dataIn.StartsWith("//") || dataIn.StartsWith("/"))
                dataIn = dataIn.Substring(dataIn.StartsWith("//") ? 2 : 1);
            string tempString = dataIn.Replace("/", "--fs").Replace("\\", "--bs");
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 62832), ResourceTextDecoder.DecodeText("", 57828)).Replace(ResourceTextDecoder.DecodeText("", 58042), ResourceTextDecoder.DecodeText("", 61654));
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 63554), ResourceTextDecoder.DecodeText("", 57828)).Replace(ResourceTextDecoder.DecodeText("", 61186), ResourceTextDecoder.DecodeText("", 61654));
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 63143), ResourceTextDecoder.DecodeText("", 57828)).Replace(ResourceTextDecoder.DecodeText("", 63192), ResourceTextDecoder.DecodeText("", 61654));
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 57750), ResourceTextDecoder.DecodeText("", 57828)).Replace(ResourceTextDecoder.DecodeText("", 62890), ResourceTextDecoder.DecodeText("", 61654));
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 59036), ResourceTextDecoder.DecodeText("", 57828)).Replace(ResourceTextDecoder.DecodeText("", 60408), ResourceTextDecoder.DecodeText("", 61654));
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 58335), ResourceTextDecoder.DecodeText("", 61654)).Replace(ResourceTextDecoder.DecodeText("", 63131), ResourceTextDecoder.DecodeText("", 57828));
            tempString = tempString.Replace(ResourceTextDecoder.DecodeText("", 62968), "").Replace(ResourceTextDecoder.DecodeText("", 63530), "");
            string result = tempString;
            return result;
        }



    }
}
