/*
 * Describes one axis of a graph stream. It holds its value data type both as an id and as a
 * ParameterValueTypeInfo object, and it takes part in parent/child handling through IChildObject.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;
    [DebuggerDisplay("MeasurementGraphStreamAxisInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
    public class MeasurementGraphStreamAxisInfo : Model, IChildObject
    {
        public int ValueDataTypeId { get; set; }
        public int AssociatedObjectTypeId { get; set; }
        public int AssociatedObjectId { get; set; }
        public bool IsObsolete { get; set; }
        public int StreamId { get; set; }
        public string KeyStringName { get; set; }
        public string Caption { get; set; }
        public ParameterValueTypeInfo ValueDataType { get; set; }

		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();
        /// <summary>
        /// Reports StreamId as the parent for IChildObject. StreamId is a non-nullable int, so this
        /// never returns null, and an unset stream gives 0.
        /// </summary>
        public int? ParentId => StreamId;
    }
}
