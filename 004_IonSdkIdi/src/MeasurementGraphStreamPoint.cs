using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using Ion.Sdk.Framework;
using Ion.Sdk.Ddr;
using ici = Ion.Sdk.Ici.Data.Measurements;

namespace Ion.Sdk.Idi
{	
	/// <summary>
	/// A collection of point component values associated with a measurement graph
	/// stream. For example, an electron energy analyzer (EEA) stream may have
	/// two independent variables: kinetic energy and deflection angle, and one
	/// dependent variable: flux. Each of these data elements are accessible from
	/// each GraphPoints instance, and are ordered in the same order as listed by
	/// their name in the GraphStream object.
	/// </summary>
	public partial class MeasurementGraphStreamPoint : IObjectInitializer<ici.IciMeasurementGraphStreamPoint>, INotifyPropertyChanged
	{
		/// <summary>
		/// A Lazy instance that is used to ensure this point's underlying components
		/// are initialized from its serialized counterpart.
		/// </summary>
		private Lazy lazy;

		/// <summary>
		/// A list of the components. In the case that the the list does not contain
		/// components at the ready, this list is empty until the lazy instance loads
		/// them from their serialized counterparts.
		/// </summary>
		private List<Value> components;

		/// <summary>
		/// The GraphPoints component values.
		/// </summary>
		public IEnumerable<Value> Components => lazy.Get(components);

		/// <summary>
		/// The name of the graph point.
		/// </summary>
		public string Name { get; internal set; }
		
		/// <summary>
		/// Creates a new empty instance of GraphPoint.
		/// </summary>
		internal MeasurementGraphStreamPoint() : this(new List<Value>()) { }

		/// <summary>
		/// Creates an instance with the given component values.
		/// </summary>
		internal MeasurementGraphStreamPoint(List<Value> components)
		{
			this.components = components;
			lazy = new Lazy(() => { }, () => Task.CompletedTask);
		}
		
		#region IObjectInitializer Implementation
		
		/// <summary>
		/// Serializes the GraphStreamPoint into a the specified Ici data object.
		/// </summary>
		/// <returns>Serialized Ici data object.</returns>
		ici.IciMeasurementGraphStreamPoint IObjectInitializer<ici.IciMeasurementGraphStreamPoint>.ToObject()
		{
			var target = new ici.IciMeasurementGraphStreamPoint()
			{
				Name = Name,
			};
			target.Components.AddRange(Components.Select(a => a?.GetText()));
			return target;
		}
		
		/// <summary>
		/// Serializes the GraphStreamPoint into a the specified Ici data object.
		/// </summary>
		/// <returns>Serialized Ici data object.</returns>
		async Task<ici.IciMeasurementGraphStreamPoint> IObjectInitializer<ici.IciMeasurementGraphStreamPoint>.ToObjectAsync()
		{
			ici.IciMeasurementGraphStreamPoint ici = new ici.IciMeasurementGraphStreamPoint();
			ici.Name = Name;
			
			List<string> components = new List<string>();
			
			foreach (Value component in Components)
				components.Add(component == null ? null : await component.GetTextAsync());
			
			ici.Components.AddRange(components);
			
			return ici;
		}
		
		/// <summary> Deserializes the graph stream point from the specified data object. </summary>
		/// <param name="source">Source to deserialize the object from.</param>
		/// <param name="parameters">Additional parameters used to initialize this object.</param>
		/// <returns>The deserialized object.</returns>
		object IObjectInitializer<ici.IciMeasurementGraphStreamPoint>.From(ici.IciMeasurementGraphStreamPoint source, params object[] parameters)
		{
			Name = source.Name ?? string.Empty;
		
			Action loadAll = () =>
			{
				StringToValueConverter converter = new StringToValueConverter();
				
				components.Clear();
				
				components.AddRange(source.Components.Select(c => new { Text = c, Value = converter.Convert(c, typeof(Value)) as Value }).Select(dto => dto.Value));
			};
			
			lazy = new Lazy(loadAll, () => { loadAll(); return Task.CompletedTask; } );
			
			return this;
		}
		
		/// <summary> Deserializes the graph stream point from the specified data object. </summary>
		/// <param name="source">Source to deserialize the object from.</param>
		/// <param name="parameters">Additional parameters used to initialize this object.</param>
		/// <returns>This object.</returns>
		Task<object> IObjectInitializer<ici.IciMeasurementGraphStreamPoint>.FromAsync(ici.IciMeasurementGraphStreamPoint source, params object[] parameters) 
			=> Task.FromResult((this as IObjectInitializer<ici.IciMeasurementGraphStreamPoint>).From(source, parameters));
		
		#endregion
		
		#region Internal Methods
		
		/// <summary> Sets the component list. </summary>
		internal void SetComponents(List<Value> components)
		{
			if (components == null)
				throw new ArgumentNullException(nameof(components));
			if (components.Count != this.components.Count)
				throw new ArgumentException("The number of components must not change.", nameof(components));
		
			this.components = components;
			
			OnPropertyChanged(nameof(Components));
		}
		
		/// <summary> Sets the component list async. </summary>
		internal async Task SetComponentsAsync(List<Value> components)
		{
			if (components == null)
				throw new ArgumentNullException(nameof(components));
			if (components.Count != this.components.Count)
				throw new ArgumentException("The number of components must not change.", nameof(components));
		
			this.components = components;
			
			await OnPropertyChangedAsync(nameof(Components));
		}
		
		#endregion
		
		#region INotifyPropertyChanged Implementation

		/// <summary>
		/// Fires whenever a property on this instance is changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event for the property named 
		/// <paramref name="propertyName"/>.
		/// </summary>
		/// <param name="propertyName">
		/// A string representing the name of the property to raise notifications 
		/// for.
		/// </param>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));

			foreach (var observer in propertyObservers)
				observer.NotifyPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the PropertyChanged event for the property named 
		/// <paramref name="propertyName"/>.
		/// </summary>
		/// <param name="propertyName">
		/// A string representing the name of the property to raise notifications 
		/// for.
		/// </param>
		protected virtual async Task OnPropertyChangedAsync(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));

			foreach (var observer in propertyObservers)
				await observer.NotifyPropertyChangedAsync(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary> Used by stream point properties to attach observer so that it can notify the parent graph when it's properties are changed. </summary>
		internal void Attach(IPropertyObserver observer) => propertyObservers.Add(observer);

		/// <summary> Used by stream point properties to dettach observer so that after it's disposed. </summary>
		internal void Detach(IPropertyObserver observer) => propertyObservers.Remove(observer);
		
		/// <summary>
		/// List of property observers that have to be notified whenever this
		/// class's individual properties change.
		/// </summary>
		private readonly List<IPropertyObserver> propertyObservers = new List<IPropertyObserver>();

		#endregion
		
		#region Helper Nested Class
		
		internal class StatusPoint
		{
			private readonly MeasurementGraphStreamPoint point;
			private readonly int componentIndex;
			
			public MeasurementGraphStreamPoint Point => point;
			
			public StatusPoint(MeasurementGraphStreamPoint point, int componentIndex)
			{
				this.point = point;
				this.componentIndex = componentIndex;
			}
			
			public GeneralStatus GetStatus()
			{
				if (point.Components.Count() <= componentIndex || componentIndex < 0)
					return GeneralStatus.Unknown;
				
				string text = point.Components.ElementAt(componentIndex).GetText();
				
				if (textToGeneralStatus.TryGetValue(text, out GeneralStatus status))
					return status;
				else
					return GeneralStatus.Unknown;
			}

			public async Task<GeneralStatus> GetStatusAsync()
			{
				if (point.Components.Count() <= componentIndex || componentIndex < 0)
					return GeneralStatus.Unknown;
					
				string text = await point.Components.ElementAt(componentIndex).GetTextAsync();
				
				if (textToGeneralStatus.TryGetValue(text, out GeneralStatus status))
					return status;
				else
					return GeneralStatus.Unknown;
			}
			
			private static readonly Dictionary<string, GeneralStatus> textToGeneralStatus = new Dictionary<string, GeneralStatus>(StringComparer.OrdinalIgnoreCase)
			{
				{ "success", GeneralStatus.Success },
				{ "succes", GeneralStatus.Success },
				{ "succeed", GeneralStatus.Success },
				{ "warning", GeneralStatus.Warning },
				{ "unknown", GeneralStatus.Unknown },
				{ "failure", GeneralStatus.Failure },
				{ "fail", GeneralStatus.Critical },
				{ "error", GeneralStatus.Error },
			};
		}
		
		#endregion
	}
}
