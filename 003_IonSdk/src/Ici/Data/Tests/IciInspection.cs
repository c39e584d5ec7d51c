/*
 * Generic base for inspections that form a tree through Children and Parent. Its map attributes
 * rename source members or leave them out.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Tests
{
	internal abstract class IciInspection<T> : IciTest
		where T : IciInspection<T>
	{
		#region Public fields

		/// <summary>
		/// Children exposes this same list instance, so adding through either one changes both.
		/// </summary>
		protected readonly List<T> InnerChildren = new List<T> ();
		#endregion // Public fields

		#region Public properties

		public override string Guid { get; set; }
		public override string BaseGuid { get; set; }
		public override string InstrumentGuid { get; set; }

		[Map (Source = "User")]
		public override string UserGuid { get; set; }
		public DateTime? TestDateTime { get; set; }
		public string Comment { get; set; }
		public List<T> Children => this.InnerChildren;

		/// <summary>
		/// Left out of mapping, so a mapped copy does not point back to any parent.
		/// </summary>
		[Map (Ignore = true)]
		public T Parent { get; set; }

		/// <summary>
		/// Mapped from the source's Value, and NotSpecified until that assignment happens.
		/// </summary>
		[Map (Source = "Value")]
		public override GeneralStatus Status { get; set; } = GeneralStatus.NotSpecified;
		#endregion // Public properties
	}
}
