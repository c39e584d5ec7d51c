/*
 * Tells protobuf-net which members of OptionalParameterDataModel to serialize, with fixed field
 * numbers 1 to 17, and names the binary file for these records.
 */
using Ion.Sdk.Ddr.Models.OptionalParameterModels;

namespace Ion.Sdk.Ddr.Repositories.OptionalParameter
{
	public class OptionalParameterInfo : GeneralLogicRepository<OptionalParameterDataModel>
	{
		/// <summary>
		/// Field numbers come from the order of the calls. Moving or inserting a line renumbers
		/// every later member, and existing .bin data would then load into the wrong members. To
		/// add a member, append it and change the last call from index to index++.
		/// </summary>
		protected override void FillMetaType(ProtoBuf.Meta.MetaType metaType)
		{
			int index = 1;//indices always start at 1
			metaType.Add(index++, nameof(OptionalParameterDataModel.Id));
			metaType.Add(index++, nameof(OptionalParameterDataModel.Name));
			metaType.Add(index++, nameof(OptionalParameterDataModel.XmlString));
			metaType.Add(index++, nameof(OptionalParameterDataModel.DataType));
			metaType.Add(index++, nameof(OptionalParameterDataModel.TypeInt));
			metaType.Add(index++, nameof(OptionalParameterDataModel.TypeDouble));
			metaType.Add(index++, nameof(OptionalParameterDataModel.TypeBool));
			metaType.Add(index++, nameof(OptionalParameterDataModel.TypeString));
			metaType.Add(index++, nameof(OptionalParameterDataModel.MaxValue));
			metaType.Add(index++, nameof(OptionalParameterDataModel.MinValue));
			metaType.Add(index++, nameof(OptionalParameterDataModel.MaxLength));
			metaType.Add(index++, nameof(OptionalParameterDataModel.AssociatedClientDefId));
			metaType.Add(index++, nameof(OptionalParameterDataModel.Order));
			metaType.Add(index++, nameof(OptionalParameterDataModel.ValueType));
			metaType.Add(index++, nameof(OptionalParameterDataModel.ObjectClassId));
			metaType.Add(index++, nameof(OptionalParameterDataModel.PopulatesObjectAttributeId));
			metaType.Add(index, nameof(OptionalParameterDataModel.Notes));
		}

		/// <summary>
		/// Differs from the Filename of every other repository in this group, so each keeps its
		/// records apart.
		/// </summary>
		protected override string Filename { get; } = "OptionalParameterBinary.bin";
	}
}
