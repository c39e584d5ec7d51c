using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.Tests.Nominals;
using Ion.Sdk.Ici.Data.Tests.Status;
using Ion.Sdk.Ici.Data.Tests.Status.Data;
using Ion.Sdk.Ici.Data.Tests.Values;
using Ion.Sdk.Idi;
using static Ion.Sdk.Ici.Communication.Standard.BaseTranslator.Util;
using Ion.Tools.Common.Extensions;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Common.Text.Extensions;
using Ion.Sdk.Ici.Data.Text;
using Ion.Sdk.Ici.Communication.Standard.StringCompare;
using static Ion.Sdk.Ici.Communication.Standard.StringCompare.StringCompare;
using Ion.Sdk.Idi.CommTranslate;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// Tells whether an entry is a measured test or an inspection check.
    /// </summary>
    internal enum TestType
    {
        Measurement,
        Inspection
    }
}
