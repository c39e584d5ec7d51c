/*
 * Decides whether an instrument holds a license matching its own profile code and, optionally, one
 * of the requested feature sets.
 */
namespace Ion.Sdk.Ici
{
    using System.Linq;

    public static class IInstrumentInfoExtensions
    {
        public static bool IsLicensed(this IInstrumentInfo instrumentInfo, params string[] featureSets)
        {
            // Only the concrete InstrumentInfo exposes properties, so any other implementation
            // counts as unlicensed.
            if (!(instrumentInfo is InstrumentInfo instrumentInfo1))
                return false;

            var profileCode = instrumentInfo1.GetProperty(InstrumentInfo.KnownIds.ProfileCode).Value;
            var licenses = instrumentInfo1.GetProperty(InstrumentInfo.KnownIds.License)?.Values.ToList();
            if (licenses is null)
                return false;

            foreach (var license in licenses.Where(it => it.StartsWith("ARS-", System.StringComparison.Ordinal)))
            {
                // A license is read by position: characters 4 to 7 give the profile code and 8 to
                // 11 the feature set, so "ARS-ABCD1234" yields ABCD and 1234.
                var lProfileCode = license.Substring(4, 4);
                var normalFeatureSets = license.Substring(8, 4);

                // With no feature sets requested, any feature set matches; otherwise one must
                // match exactly, case-sensitive.
                if (featureSets.Length != 0
                    && featureSets.All(it => string.Compare(it, normalFeatureSets, System.StringComparison.Ordinal) != 0))
                    continue;

                // Unlike the feature-set check, the profile code comparison ignores case.
                if (string.Compare(profileCode, lProfileCode, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
