using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
	[DebuggerDisplay("{" + nameof(Value.GetKey) + "()}")]
	public abstract class Value : ITranslatable
	{
		private string key = string.Empty;

		public bool IsAvailable { get; internal set; } = true;


		protected Value()
		{
		}

		protected Value(String key)
		{
			this.key = key;
		}


		internal virtual String GetKey()
		{
			return this.key;
		}

		public override string ToString()
		{
			return this.GetText();
		}

		public abstract String GetText(
			LanguageInfo languageInfo = null);

		public abstract Task<String> GetTextAsync(
			LanguageInfo languageInfo = null);


		protected virtual Task<String> GetKeyAsync()
		{
			return Task.FromResult(this.key);
		}

		protected virtual void Initialize()
		{
			this.key = this.GetKey();
		}

		protected virtual async Task InitializeAsync()
		{
			this.key = await this.GetKeyAsync();
		}


		public abstract class Constraint
		{
			protected Constraint()
			{
			}


			public abstract Boolean Evaluate(
				Value value);

			public abstract Task<Boolean> EvaluateAsync(
				Value value);


			public class Max : Constraint
			{
				private NumberWithUnitValueData reference;

				private Max()
				{
				}


				public static Max From(
					String referenceText)
				{
					return new Max
					{
						reference = NumberWithUnitValueData.From(referenceText)
					};
				}

				public static async Task<Max> FromAsync(
					String referenceText)
				{
					return new Max
					{
						reference = await NumberWithUnitValueData.FromAsync(referenceText)
					};
				}

				public override Boolean Evaluate(
					Value value)
				{
					Boolean result;

					var compareResult = NumberWithUnitValueData.From(value.GetKey()).CompareTo(this.reference);
					switch (compareResult)
					{
						case ValueDataCompareResult.Lesser:
						case ValueDataCompareResult.Equal:
							result = true;
							break;

						default:
							result = false;
							break;
					}

					return result;
				}

				public override async Task<Boolean> EvaluateAsync(
					Value value)
				{
					Boolean result;

					var valueWithUnitValueData = await NumberWithUnitValueData.FromAsync(await value.GetKeyAsync());
					var compareResult = await valueWithUnitValueData.CompareToAsync(this.reference);
					switch (compareResult)
					{
						case ValueDataCompareResult.Lesser:
						case ValueDataCompareResult.Equal:
							result = true;
							break;

						default:
							result = false;
							break;
					}

					return result;
				}
			}


			public class Min : Constraint
			{
				private NumberWithUnitValueData reference;

				private Min()
				{
				}


				public static Min From(
					String referenceText)
				{
					return new Min
					{
						reference = NumberWithUnitValueData.From(referenceText)
					};
				}

				public static async Task<Min> FromAsync(
					String referenceText)
				{
					return new Min
					{
						reference = await NumberWithUnitValueData.FromAsync(referenceText)
					};
				}

				public override Boolean Evaluate(
					Value value)
				{
					Boolean result;

					var compareResult = NumberWithUnitValueData.From(value.GetKey()).CompareTo(this.reference);
					switch (compareResult)
					{
						case ValueDataCompareResult.Greater:
						case ValueDataCompareResult.Equal:
							result = true;
							break;

						default:
							result = false;
							break;
					}

					return result;
				}

				public override async Task<Boolean> EvaluateAsync(
					Value value)
				{
					Boolean result;

					var valueWithUnitValueData = await NumberWithUnitValueData.FromAsync(await value.GetKeyAsync());
					var compareResult = await valueWithUnitValueData.CompareToAsync(this.reference);
					switch (compareResult)
					{
						case ValueDataCompareResult.Greater:
						case ValueDataCompareResult.Equal:
							result = true;
							break;

						default:
							result = false;
							break;
					}

					return result;
				}
			}
		}
	}
}
