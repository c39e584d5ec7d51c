/*
 * Generic group keyed by GuId and tied to an integer SoId. It declares its own Name because
 * GuIdModel provides none.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("SoGenericGroupInfo: GuId = {GuId}; Name = {Name}")]
    public class SoGenericGroupInfo : GuIdModel, IGuIdLargeModelToDict
    {
        public string Name { get; set; }

        public int SoId { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }
    }
}
