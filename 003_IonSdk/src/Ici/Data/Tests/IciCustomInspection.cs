/*
 * Custom inspection carrying a name, a scope and a data type id. It copies itself by mapping, then
 * copies its children recursively. The nested converter translates between a data type info object
 * and its integer id, in both directions.
 */
using System;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.MeasurementModels;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Tests
{
	internal class IciCustomInspection : IciInspection<IciCustomInspection>
	{
		#region Public properties

		public string Name { get; set; }
		public int Scope { get; set; }

		/// <summary>
		/// Filled from the source's DataTypeInfo through the converter below, which stores only the
		/// info's Id.
		/// </summary>
		[Map (Source = "DataTypeInfo", ValueConverter = typeof (DataTypeInfoToIntConverter))]
		public int DataType { get; set; }
		#endregion // Public properties

		#region Public methods

		public override IciTest Copy ()
		{
			var copy = Map<Context>
				.From (this)
				.To<IciCustomInspection> ();

			// Each child is copied through its own Copy. Parent is excluded from mapping, so the
			// copies' Parent is not set here.
			copy.InnerChildren.AddRange (this.InnerChildren.Select (o => o.Copy () as IciCustomInspection));
			return copy;
		}
		#endregion // Public methods

		internal sealed class DataTypeInfoToIntConverter : ValueConverter
		{
			#region Public methods

			public override object Convert (object value, Type targetType, params object[] parameters)
			{
				if (value is IMeasurementInspectionDataTypeInfo dataTypeInfo) {
					// Values that are not data type infos pass through unchanged.
					return dataTypeInfo.Id;
				}

				return value;
			}

			public override object ConvertBack (object value)
			{
				if (value is int intValue) {
					// Looks the id up in the known list and yields null when no entry matches.
					return DataDisplayInfos.MeasurementInspectionDataTypeInfoList.FirstOrDefault (b => b.Id == intValue);
				}

				return null;
			}
			#endregion // Public methods
		}
	}
}
