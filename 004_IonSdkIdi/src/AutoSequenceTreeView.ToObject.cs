using Ion.Sdk.Framework.Mapper;
using Ion.Sdk.Ici.Data.AutoSequences;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public partial class AutoSequenceTreeView
    {
        /// <summary>
        /// The tree as the flat node list of the Ici class; each node names its parent.
        /// </summary>
        IciAutoSequenceTreeView IObjectInitializer<IciAutoSequenceTreeView>.ToObject()
        {
            var target = new IciAutoSequenceTreeView();
            target.Nodes.AddRange(children.MakeAFlatList().Select(a => Map<IdiContext>.From(a).To<IciAutoSequenceTreeViewNode>()));
            return target;
        }

        Task<IciAutoSequenceTreeView> IObjectInitializer<IciAutoSequenceTreeView>.ToObjectAsync()
        {
            return Task.FromResult(((IObjectInitializer<IciAutoSequenceTreeView>)this).ToObject());
        }
    }
}
