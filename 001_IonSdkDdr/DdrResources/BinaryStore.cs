using System.IO;

namespace Ion.Sdk.DdrResources
{
    /// <summary>
    /// Reads the catalogue blobs embedded in this assembly. DataDisplayInfos creates it by name when
    /// Ion.Sdk.DdrResources.dll sits beside Ion.Sdk.dll and no BinaryStore.Default was set.
    /// </summary>
    public class BinaryStore : Ion.Sdk.Ddr.BinaryStore
    {
        public override Stream Read(string resourceName) =>
            typeof(BinaryStore).Assembly.GetManifestResourceStream(resourceName)
            ?? throw new FileNotFoundException("No catalogue blob embedded under this name.", resourceName);
    }
}
