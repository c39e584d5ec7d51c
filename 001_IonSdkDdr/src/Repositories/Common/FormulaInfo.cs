/*
 * Repository for formulas that registers Id, Name, Script and IsObsolete as protobuf-net fields 1
 * to 4, in line order.
 */
using Ion.Sdk.Ddr.Models.CommonModels;
using ProtoBuf.Meta;

namespace Ion.Sdk.Ddr.Repositories.Common
{
	public class FormulaInfo : GeneralLogicRepository<Models.CommonModels.FormulaInfo>
	{
		protected override void FillMetaType(MetaType metaType)
		{
			// Field numbers follow line order, so inserting a line shifts every later number and
			// data already written would map onto the wrong members.
			int i = 1;
			metaType.Add(i++, nameof(Models.CommonModels.FormulaInfo.Id));
			metaType.Add(i++, nameof(Models.CommonModels.FormulaInfo.Name));
			metaType.Add(i++, nameof(Models.CommonModels.FormulaInfo.Script));
			metaType.Add(i, nameof(Models.CommonModels.FormulaInfo.IsObsolete));
		}

		protected override string Filename { get; } = "FormulaInfoBinary.bin";
	}
}
