/*
 * Abstract copyable base that gives each subclass instance its own freshly created BoolDefines.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;

namespace Ion.Sdk.Ici.Data
{
	internal abstract class IciStructurePropertyExtender<T> : IciDataObject<T>
	{
		internal VintageBoolDefines BoolDefines { get; set; } = new VintageBoolDefines ();
	}
}
