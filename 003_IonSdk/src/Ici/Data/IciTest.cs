/*
 * Abstract copyable test record. Subclasses must expose identifiers linking it to a base, an
 * instrument and a user, plus a status.
 */
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici.Data
{
	internal abstract class IciTest : IciDataObject<IciTest>
	{
		#region Public properties

		public abstract string Guid { get; set; }
		public abstract string BaseGuid { get; set; }
		public abstract string InstrumentGuid { get; set; }
		public abstract string UserGuid { get; set; }
		public abstract GeneralStatus Status { get; set; }
		#endregion // Public properties
	}
}
