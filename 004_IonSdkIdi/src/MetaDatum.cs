namespace Ion.Sdk.Idi
{
	using System.Diagnostics;

	/// <summary>
	/// Represents an ID-object which is created with Meta-Data responses.
	/// </summary>
	[DebuggerDisplay("{Key} = {Value}")]
	public sealed class MetaDatum
	{
		#region Properties

		/// <summary>
		/// Gets or sets the key of the meta-information.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Gets or sets the value of the meta-information.
		/// </summary>
		public string Value { get; set; }

		#endregion Properties

	}
}
