/*
 * Defines a contract for data objects that return a copy typed as T.
 */
namespace Ion.Sdk.Ici.Data
{
	internal interface IIciDataObject<T>
	{
		T Copy();
	}
}
