/*
 * Predefined inspection identified by InspectionId, which mapping fills from the source's BaseId.
 */
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Tests
{
	internal class IciPredefinedInspection : IciInspection<IciPredefinedInspection>
	{
		#region Public properties

		[Map (Source = "BaseId")]
		public int InspectionId { get; set; }
		#endregion // Public properties

		#region Public methods

		public override IciTest Copy ()
		{
			var copy = Map<Context>
				.From (this)
				.To<IciPredefinedInspection> ();

			// Children are copied recursively, each through its own Copy, and appended to the
			// copy's list.
			copy.InnerChildren.AddRange (this.InnerChildren.Select (o => o.Copy () as IciPredefinedInspection));
			return copy;
		}
		#endregion // Public methods
	}
}
