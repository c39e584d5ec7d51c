/*
 * Resets a value container to its default. The default is the predefined value flagged as default,
 * else the first predefined value, else null when there are none. The value is assigned through
 * the Value property or through SetValueAsync.
 */
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public static class ValueContainerExtensions
    {
        public static void ResetToDefaultValue(this IValueContainer container)
        {
            // ToList enumerates PredefinedValues once, so the count check and the searches below
            // share one snapshot.
            var predefinedValues = container.PredefinedValues.ToList();

            if (predefinedValues.Count > 0)
            {
                // With items A and B where B is default, B is chosen; with neither flagged, A is
                // chosen.
                container.Value = predefinedValues.Where(item => (item as PredefinedValue).IsDefaultValue).FirstOrDefault() ?? predefinedValues.FirstOrDefault();
            }
            else
            {
                container.Value = null;
            }
        }

        public static async Task ResetToDefaultValueAsync(this IValueContainer container)
        {
            var predefinedValues = container.PredefinedValues.ToList();

            if (predefinedValues.Count > 0)
            {
                var defaultPredefinedValue = predefinedValues.Where(item => (item as PredefinedValue).IsDefaultValue).FirstOrDefault() ?? predefinedValues.FirstOrDefault();

                await container.SetValueAsync(defaultPredefinedValue ?? predefinedValues.FirstOrDefault());
            }
            else
            {
                // An empty list clears the container by setting null.
                await container.SetValueAsync(null);
            }
        }
    }
}
