using Ion.Sdk.Ddr.Interfaces;
using Ion.Sdk.Ddr.Models.Base;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Базовый класс обертки.
	/// </summary>
	public abstract class BaseWrapper<T> : IInfo<T> where T : IModel {
		/// <summary>
		///     Базовая модель.
		/// </summary>
		protected T BaseModel = default!;

		/// <inheritdoc />
		public int Id => BaseModel.Id;

		/// <inheritdoc />
		public string Name => BaseModel.Name;

		/// <inheritdoc />
		public void SetModel(T model) {
			// Id and Name read this model, so SetModel must run before they are used.
			BaseModel = model;
		}
	}

	/// <summary>
	///     Базовый класс обертки.
	/// </summary>
	public abstract class BaseGuIdWrapper<T> : IInfo<T> where T : IGuIdModel {
		/// <summary>
		///     Базовая модель.
		/// </summary>
		protected T BaseModel = default!;

		/// <inheritdoc />
		public string GuId => BaseModel.GuId;

		/// <inheritdoc />
		public void SetModel(T model) {
			// GuId reads this model, so SetModel must run first.
			BaseModel = model;
		}
	}
}
