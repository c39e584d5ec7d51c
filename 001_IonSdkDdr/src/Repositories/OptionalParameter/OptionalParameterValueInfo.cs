/*
 * Maps the eight members of OptionalParameterValueDataModel to protobuf field numbers 1 to 8 and
 * names its binary file.
 */
using Ion.Sdk.Ddr.Models.OptionalParameterModels;

namespace Ion.Sdk.Ddr.Repositories.OptionalParameter
{
	public class OptionalParameterValueInfo : GeneralLogicRepository<OptionalParameterValueDataModel>
	{
		/// <summary>
		/// Numbers follow call order, so OptionalParameterId is 1 and Notes is 8. Appending a
		/// member means changing the Notes call to index++ and adding the new one after it.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.OptionalParameterId));
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.ObjectId));
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.DataString));
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.DataDouble));
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.DataInt));
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.DataBool));
			metaType.Add(index++, nameof(OptionalParameterValueDataModel.DataBlob));
			metaType.Add(index, nameof(OptionalParameterValueDataModel.Notes));
		}

		protected override string Filename { get; } = "OptionalParameterValueBinary.bin";
	}
}
