/*
 * Builds an axis title of the form "text [unit]" from the measurement result info tied to a graph
 * axis, in a synchronous and an asynchronous form that follow the same steps. When no language is
 * given, the configured default is used. The title is empty when the axis has no info, or when its
 * associated object is not a MeasurementResultInfo.
 */
using System;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    public static class MeasurementGraphExtensions
    {
        public static string GetTitle(this MeasurementGraphStreamAxis axis, LanguageInfo language = null)
        {
            if (language == null)
                language = Configuration.DefaultLanguage;

            string title = string.Empty;

            if (axis.Info?.AssociatedObject is MeasurementResultInfo info)
            {
                string unit = info.Unit.DisplayValue;

                // When DisplayUnitAndPrefix is set, the prefix's text in the chosen language
                // replaces the unit's display value inside the brackets.
                if (info.DisplayUnitAndPrefix)
                    unit = info.UnitPrefix.GetText(language);

                title = $"{info.GetText(language)} [{unit}]";
            }

            return title;
        }

        public static async Task<string> GetTitleAsync(this MeasurementGraphStreamAxis axis, LanguageInfo language = null)
        {
            if (language == null)
                language = await Configuration.GetDefaultLanguageAsync();

            string title = string.Empty;

            // A null Info short-circuits to null, so the pattern fails and the title stays empty.
            if ((axis.Info != null ? await axis.Info.GetAssociatedObjectAsync() : null) is MeasurementResultInfo info)
            {
                string unit = (await info.GetUnitAsync()).DisplayValue;

                if (info.DisplayUnitAndPrefix)
                    unit = await (await info.GetUnitPrefixAsync()).GetTextAsync(language);

                title = $"{await info.GetTextAsync(language)} [{unit}]";
            }

            return title;
        }
    }
}
