using Ion.Sdk.Ddr.Interfaces;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Родительская обертка для объекта CompProp.
	/// </summary>
	public abstract class CompPropWrapper<T> : IInfoProp<T> {
		/// <summary>
		///     Модель характеристики.
		/// </summary>
		protected T ComPropModel = default!;

		/// <inheritdoc />
		public void SetModel(T model) {
			// The model stays default until this is called.
			ComPropModel = model;
		}
	}
}
