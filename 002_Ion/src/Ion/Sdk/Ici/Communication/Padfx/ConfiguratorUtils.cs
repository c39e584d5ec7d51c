/*
 * Asks the shared interop API whether a measurement id requires a configurator, after the static
 * constructor runs interop setup once.
 */
namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static class ConfiguratorUtils
    {
        static ConfiguratorUtils()
        {
            Shared.Interop.Setup();
        }

        public static bool Measurement_RequiresConfigurator(int measurementId)
        {
            return Shared.Interop.Api.Measurement_RequiresConfigurator(measurementId);
        }
    }
}
