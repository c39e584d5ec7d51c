/*
 * User record with a guid and a name. Copy maps its properties onto a newly created IciUser and
 * returns that new instance.
 */
using System.Diagnostics;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data
{
	[DebuggerDisplay ("IciUser: [{Name}]")]
	internal class IciUser : IciDataObject<IciUser>
	{
		#region Properties

		public string Guid { get; internal set; }
		public string Name { get; internal set; }
		#endregion // Properties

		public override IciUser Copy ()
		{
			return Map<Context>
				.From (this)
				.To<IciUser> (new IciUser ());
		}
	}
}
