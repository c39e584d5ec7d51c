/*
 * Abstract base whose concrete subclasses must each produce a copy of themselves.
 */
namespace Ion.Sdk.Ici.Data
{
	internal abstract class IciDataObject<T> : IIciDataObject<T>
	{
		#region Public methods

		public abstract T Copy ();
		#endregion // Public methods
	}
}
