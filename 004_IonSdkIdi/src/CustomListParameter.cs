/*
 * Pairs a parameter id with an observable list of string values and supplies the matching
 * ParameterInfo on demand. That info is either passed to the constructor or found by id in
 * DataDisplayInfos.ParameterInfoList the first time Info is read.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    public class CustomListParameter : IInfoObject<ParameterInfo>
    {
        private ParameterInfo info;
        private readonly System.Lazy<ParameterInfo> resolveParameterInfo;

        public int Id { get; }
        public object GetInfo() => Info;
        public ParameterInfo Info
        {
            get
            {
                // An unmatched id leaves info null, but the Lazy caches that null result, so the
                // search runs only once.
                return info ??= resolveParameterInfo.Value;
            }
        }

        public ObservableCollection<string> Values { get; } = new ObservableCollection<string>();

        public CustomListParameter(int parameterId)
        {
            Id = parameterId;
            resolveParameterInfo = new System.Lazy<ParameterInfo>(() => DataDisplayInfos.ParameterInfoList.FirstOrDefault(a => a.Id == Id));
        }

        public CustomListParameter(ParameterInfo info) : this(info.Id)
        {
            this.info = info;
        }
    }
}
