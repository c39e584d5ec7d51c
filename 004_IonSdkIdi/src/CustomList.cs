/*
 * Holds an observable set of custom-list parameters and converts it to and from IciCustomList.
 * From replaces the contents of Parameters with one CustomListParameter per source entry and
 * copies that entry's values. ToObject builds a new IciCustomList from Parameters. The async
 * variants run the synchronous work and wrap its result in a completed task.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    public class CustomList : IObjectInitializer<IciCustomList>, INotifyPropertyChanged
    {
        IciCustomList IObjectInitializer<IciCustomList>.ToObject()
        {
            IciCustomList result = new IciCustomList();
            // ToList copies each value collection, so later edits to Values do not change the
            // returned object.
            result.AddRange(Parameters.Select(a => new IciCustomListParameter
            {
                ParameterId = a.Id,
                Values = a.Values.ToList()
            }));
            return result;
        }

        Task<IciCustomList> IObjectInitializer<IciCustomList>.ToObjectAsync()
        {
            return Task.FromResult(((IObjectInitializer<IciCustomList>)this).ToObject());
        }

        object IObjectInitializer<IciCustomList>.From(IciCustomList source, params object[] args)
        {
            // Clear on an ObservableCollection raises a Reset notification even when the
            // collection is already empty, and checking first avoids that notification.
            if (Parameters.Any())
            {
                Parameters.Clear();
            }
            foreach (IciCustomListParameter sourceItem in source)
            {
                // The parameter is built from the id alone, so its ParameterInfo is looked up only
                // when Info is first read.
                var parameter = new CustomListParameter(sourceItem.ParameterId);
                foreach (string value in sourceItem.Values)
                {
                    parameter.Values.Add(value);
                }
                Parameters.Add(parameter);
            }
            return this;
        }

        Task<object> IObjectInitializer<IciCustomList>.FromAsync(IciCustomList source, params object[] args)
        {
            return Task.FromResult(((IObjectInitializer<IciCustomList>)this).From(source, args));
        }

        public ObservableCollection<CustomListParameter> Parameters { get; } = new ObservableCollection<CustomListParameter>();


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from making it null
            // between the null check and the call.
            PropertyChangedEventHandler copy = PropertyChanged;
            copy?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
