/*
 * Abstract parameter base that holds an id, mapped from a source member named BaseId, and lets
 * each subclass decide through HasValue whether a value is set.
 */
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Common
{
    internal abstract class IciBaseParameter : IciStructurePropertyExtender<IciBaseParameter>
    {
        [Map(Source = "BaseId")]
        public int ParameterId { get; set; }

        protected IciBaseParameter(int parameterId)
        {
            ParameterId = parameterId;
        }

        internal IciBaseParameter(IciBaseParameter other)
            : this(other.ParameterId)
        {
        }
        internal abstract bool HasValue { get; }
    }
}
