/*
 * Opens named binary resources as readable streams; the folder implementation reads files under a
 * relative folder path.
 */
using System.IO;

namespace Ion.Sdk.Ddr
{
    public abstract class BinaryStore
    {
        public abstract Stream Read(string resourceName);

        /// <summary>
        /// No initializer, so it stays null until a store is assigned.
        /// </summary>
        public static BinaryStore Default { get; set; }

        protected BinaryStore() { }
    }

    internal class BinaryStoreFolder : BinaryStore
    {
        public string FolderPath { get; set; } = @".\BinMdls\";

        public override Stream Read(string resourceName)
        {
            return new FileStream(Path.Combine(FolderPath, resourceName), FileMode.Open, FileAccess.Read);
        }
    }
}
