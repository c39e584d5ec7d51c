/*
 * Rebuilds the predefined-value lists of value containers from fuse catalog data, using the fuse
 * type picked in the local parameters. Configure and ConfigureAsync hand each target container to
 * ReplacePredefinedValues, which reads the container's fuse configs by type. It then takes either
 * the List path or the Value path. Both paths resolve the fuse type along the same chain: Table
 * config ids, then a local parameter container, then the child measurement-parameter container its
 * predefined value points to, then the fuse-type id that parameter's value points to. The
 * synchronous members use the obsolete repository and the async members use the async repository,
 * and both share the two lists copied at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
	/// <summary>
	///     Klasa sterująca wartościami predefiniowanymi na podstawie konfiguracji.
	/// </summary>
	/// <typeparam name="TInfo">Obsługiwany typ wartości</typeparam>
	internal class FuseConfigurator<TInfo>
		where TInfo : IValueInfo, IIdentifiableObject, IParameterValueInfoList
	{
		// Lista kontenerów na wartości parametrów
		private List<ValueContainer<IParameterInfo>> localParameterValueContainers;

		// Lista wszystkich kontenerów przechowujących obsługiwane rodzaje wartości
		private List<ValueContainer<TInfo>> fuseConfigurableValueContainers;

		/// <summary>
		/// Repository used only by the synchronous path, for fuse type lookup and the full fuse
		/// list that is then filtered in memory.
		/// </summary>
		[Obsolete]
		private static IInfoRepository DataDisplayInfos => InfoRepository.Default;

		/// <summary>
		/// Async repository used by the async path; it filters fuses by fuse type id in the call
		/// itself.
		/// </summary>
		private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

		/// <summary>
		///     Inicjuje nową instancję klasy <see cref="FuseConfigurator{TInfo}" />.
		/// </summary>
		/// <param name="localParameterValueContainers">Kontenery na wartości parametrów lokalnego sterownika</param>
		/// <param name="fuseConfigurableValueContainers">Wszystkie istniejące kontenery na wartości predefiniowane <typeparamref name="TInfo" /></param>
		public FuseConfigurator(IEnumerable<ValueContainer<IParameterInfo>> localParameterValueContainers,
			IEnumerable<ValueContainer<TInfo>> fuseConfigurableValueContainers)
		{
			// ToList takes a snapshot, so later changes to the caller's sequences are not seen,
			// and a null argument throws here rather than in Configure.
			this.localParameterValueContainers = localParameterValueContainers.ToList();
			this.fuseConfigurableValueContainers = fuseConfigurableValueContainers.ToList();
		}

		/// <summary>
		///     Konfiguruje wartości predefiniowane wartości na podstawie list/tablicy/konfiguracji
		/// </summary>
		public void Configure()
		{
			// With no target containers there is nothing to rebuild.
			if (this.fuseConfigurableValueContainers == null || !this.fuseConfigurableValueContainers.Any())
			{
				return;
			}

			// Without local parameters no fuse type can be resolved, so the targets are left
			// unchanged instead of being cleared.
			if (this.localParameterValueContainers == null || !this.localParameterValueContainers.Any())
			{
				return;
			}

			// Containers are processed one by one; a config exception thrown for one container
			// stops the loop, and the containers already processed keep their new values.
			foreach (ValueContainer<TInfo> valueContainer in this.fuseConfigurableValueContainers)
			{
				this.ReplacePredefinedValues(valueContainer);
			}
		}

		/// <summary>
		///     Konfiguruje wartości predefiniowane wartości na podstawie list/tablicy/konfiguracji
		/// </summary>
		public async Task ConfigureAsync()
		{
			if (this.fuseConfigurableValueContainers == null || !this.fuseConfigurableValueContainers.Any())
			{
				return;
			}

			if (this.localParameterValueContainers == null || !this.localParameterValueContainers.Any())
			{
				return;
			}

			foreach (ValueContainer<TInfo> valueContainer in this.fuseConfigurableValueContainers)
			{
				// Each container is awaited before the next starts, so the updates happen one at a
				// time in list order.
				await this.ReplacePredefinedValuesAsync(valueContainer);
			}
		}

		/// <summary>
		/// Follows one link: the given container's value must be a PredefinedValue whose info has a
		/// ChildId of type MeasurementParameter. The result is the local container whose BaseId
		/// equals that ChildId. The method returns null for a null input, a non-predefined value, a
		/// missing child or another child type.
		/// </summary>
		private ValueContainer<IParameterInfo> GetChildParameterValueContainer(ValueContainer<IParameterInfo> valueContainer)
		{
			PredefinedValue parameterValue = valueContainer?.Value as PredefinedValue;
			IParameterValueInfo parameterValueInfo = parameterValue?.Info;

			if (parameterValueInfo == null)
			{
				return null;
			}

			if (parameterValueInfo.ChildId != null && parameterValueInfo.ChildTypeId == ParameterChildType.MeasurementParameter)
			{
				// If several local containers share the id, the first one wins.
				return this.localParameterValueContainers.FirstOrDefault(x => x.BaseId == parameterValueInfo.ChildId);
			}

			return null;
		}

		/// <summary>
		/// The Table config must hold parameter ids, and more than one id is allowed only with Or
		/// association. The first id whose chain resolves through GetChildParameterValueContainer
		/// becomes the fuse type parameter; if none resolves, or Values is null, the result is
		/// null.
		/// </summary>
		private ValueContainer<IParameterInfo> GetFuseTypeParameter(FuseConfig tableFuseConfig)
		{
			if (tableFuseConfig.ValueType != FuseConfigValueType.Id)
			{
				throw new WrongFuseConfigValueTypeException(FuseConfigValueType.Id, tableFuseConfig.ValueType);
			}

			// A single id passes with any association, because the Or check runs only for two or
			// more values.
			if (tableFuseConfig.Values != null && tableFuseConfig.Values.Count() > 1)
			{
				if (tableFuseConfig.ValueAssociation != FuseConfigValueAssociation.Or)
				{
					throw new WrongFuseConfigValueAssociationException(FuseConfigValueAssociation.Or,
						tableFuseConfig.ValueAssociation);
				}
			}

			ValueContainer<IParameterInfo> fuseTypeParameter = null;

			if (tableFuseConfig.Values != null)
			{
				// Example: with Values [5, 9], if container 5 is missing or its value does not
				// lead to a measurement parameter, id 9 is tried; the loop stops at the first
				// non-null result.
				foreach (int value in tableFuseConfig.Values)
				{
					if (fuseTypeParameter != null)
					{
						break;
					}

					fuseTypeParameter = this.GetChildParameterValueContainer(
						this.localParameterValueContainers.FirstOrDefault(x => x.BaseId == value));
				}
			}

			return fuseTypeParameter;
		}

		/// <summary>
		/// The measurement parameter container's own current predefined value must point to a
		/// FuseType child; any other case yields null, and the caller then produces an empty list.
		/// </summary>
		private IFuseTypeInfo GetFuseTypeInfo(ValueContainer<IParameterInfo> fuseTypeParameter)
		{
			PredefinedValue parameterValue = fuseTypeParameter?.Value as PredefinedValue;
			IParameterValueInfo fuseTypeParameterValueInfo = parameterValue?.Info;

			if (fuseTypeParameterValueInfo == null || fuseTypeParameterValueInfo.ChildId == null ||
				fuseTypeParameterValueInfo.ChildTypeId != ParameterChildType.FuseType)
			{
				return null;
			}

			// Searches the whole synchronous fuse type list for an exact id match and returns null
			// if nothing matches.
			return FuseConfigurator<TInfo>.DataDisplayInfos.FuseTypeInfoList.FirstOrDefault(x => x.Id == fuseTypeParameterValueInfo.ChildId);
		}

		private Task<IFuseTypeInfo> GetFuseTypeInfoAsync(ValueContainer<IParameterInfo> fuseTypeParameter)
		{
			PredefinedValue parameterValue = fuseTypeParameter?.Value as PredefinedValue;
			IParameterValueInfo fuseTypeParameterValueInfo = parameterValue?.Info;

			if (fuseTypeParameterValueInfo == null || fuseTypeParameterValueInfo.ChildId == null ||
				fuseTypeParameterValueInfo.ChildTypeId != ParameterChildType.FuseType)
			{
				return Task.FromResult<IFuseTypeInfo>(null);
			}

			// ChildId was checked for null above, so .Value cannot throw here.
			return FuseConfigurator<TInfo>.DataDisplayInfosAsync.GetFuseTypeInfoById(fuseTypeParameterValueInfo.ChildId.Value);
		}

		/// <summary>
		/// List path: builds the distinct choices of one fuse property for the resolved fuse type.
		/// A single list value of 1 selects disconnection times ("ms"), and 0 selects rated
		/// currents ("A"). Any other number yields an empty list. A missing Table or List config
		/// throws, but an unresolvable fuse type quietly returns an empty list.
		/// </summary>
		private IEnumerable<Value> CalculateListPredefinedValues(FuseConfig tableFuseConfig, FuseConfig listFuseConfig,
			ValueContainer<TInfo> valueContainer)
		{
			if (tableFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.Table);
			}

			if (listFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.List);
			}

			List<Value> predefinedValues = new List<Value>();

			ValueContainer<IParameterInfo> fuseTypeParameter = this.GetFuseTypeParameter(tableFuseConfig);
			if (fuseTypeParameter == null)
			{
				return predefinedValues;
			}

			IFuseTypeInfo fuseTypeInfo = this.GetFuseTypeInfo(fuseTypeParameter);
			if (fuseTypeInfo == null)
			{
				return predefinedValues;
			}

			// This count check runs only after the fuse type has resolved, so a malformed List
			// config goes unreported while the fuse type is unresolved.
			if (listFuseConfig.Values.Count() != 1)
			{
				throw new WrongFuseConfigValueCountException(1, listFuseConfig.Values.Count());
			}

			List<IFuseInfo> fuseInfos = FuseConfigurator<TInfo>.DataDisplayInfos.FuseInfoList.Where(x => x.FuseType.Id == fuseTypeInfo.Id)
				.ToList();
			foreach (IFuseInfo fuseInfo in fuseInfos)
			{
				// Example: with mode 0 and fuses rated 10, 16, 10 in repository order, the result
				// is "10 A", "16 A", because each new text is compared against the keys already
				// added.
				int predefinedValueConfig = listFuseConfig.Values.First();

				if (predefinedValueConfig == 1)
				{
					if (!predefinedValues.Any(x => x.GetKey() == fuseInfo.DisconnectionTime + " ms"))
					{
						CustomPredefinedValue predefinedValue = new CustomPredefinedValue(fuseInfo.DisconnectionTime + " ms");
						predefinedValues.Add(predefinedValue);
					}

					continue;
				}

				// Modes other than 0 and 1 skip every fuse, which leaves the result empty.
				if (predefinedValueConfig != 0)
				{
					continue;
				}

				if (!predefinedValues.Any(x => x.GetKey() == fuseInfo.RatedCurrent + " A"))
				{
					CustomPredefinedValue predefinedValue = new CustomPredefinedValue(fuseInfo.RatedCurrent + " A");
					predefinedValues.Add(predefinedValue);
				}
			}

			return predefinedValues;
		}

		/// <summary>
		/// Same rules as CalculateListPredefinedValues, except that the fuse type and the fuses of
		/// that type come from the async repository.
		/// </summary>
		private async Task<IEnumerable<Value>> CalculateListPredefinedValuesAsync(FuseConfig tableFuseConfig, FuseConfig listFuseConfig,
			ValueContainer<TInfo> valueContainer)
		{
			if (tableFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.Table);
			}

			if (listFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.List);
			}

			List<Value> predefinedValues = new List<Value>();

			ValueContainer<IParameterInfo> fuseTypeParameter = this.GetFuseTypeParameter(tableFuseConfig);
			if (fuseTypeParameter == null)
			{
				return predefinedValues;
			}

			IFuseTypeInfo fuseTypeInfo = await this.GetFuseTypeInfoAsync(fuseTypeParameter);
			if (fuseTypeInfo == null)
			{
				return predefinedValues;
			}

			if (listFuseConfig.Values.Count() != 1)
			{
				throw new WrongFuseConfigValueCountException(1, listFuseConfig.Values.Count());
			}

			// Only fuses of the resolved type are fetched, so no further type filter is needed in
			// the loop.
			List<IFuseInfo> fuseInfos = (await FuseConfigurator<TInfo>.DataDisplayInfosAsync.GetFuseInfoListByFuseTypeId(fuseTypeInfo.Id)).ToList();
			foreach (IFuseInfo fuseInfo in fuseInfos)
			{
				int predefinedValueConfig = listFuseConfig.Values.First();

				if (predefinedValueConfig == 1)
				{
					if (!predefinedValues.Any(x => x.GetKey() == fuseInfo.DisconnectionTime + " ms"))
					{
						CustomPredefinedValue predefinedValue = new CustomPredefinedValue(fuseInfo.DisconnectionTime + " ms");
						predefinedValues.Add(predefinedValue);
					}

					continue;
				}

				if (predefinedValueConfig != 0)
				{
					continue;
				}

				if (!predefinedValues.Any(x => x.GetKey() == fuseInfo.RatedCurrent + " A"))
				{
					CustomPredefinedValue predefinedValue = new CustomPredefinedValue(fuseInfo.RatedCurrent + " A");
					predefinedValues.Add(predefinedValue);
				}
			}

			return predefinedValues;
		}

		/// <summary>
		/// Value path: finds the single fuse of the resolved type whose rated current and
		/// disconnection time equal the numbers currently held by two local parameters. It returns
		/// its value joined with the target's unit as the only entry. Every unmet lookup returns an
		/// empty list, and malformed Table or Value configs throw.
		/// </summary>
		private List<Value> CalculateValuePredefinedValues(FuseConfig tableFuseConfig, FuseConfig valueFuseConfig,
			FuseConfig condFuseConfig, FuseConfig multiplicatorFuseConfig, ValueContainer<TInfo> valueContainer)
		{
			if (tableFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.Table);
			}

			if (valueFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.Value);
			}

			List<Value> predefinedValues = new List<Value>();

			ValueContainer<IParameterInfo> fuseTypeParameter = this.GetFuseTypeParameter(tableFuseConfig);
			if (fuseTypeParameter == null)
			{
				return predefinedValues;
			}

			// A Cond config restricts this path to one fuse type parameter: the resolved
			// measurement parameter's BaseId must equal the first Cond value.
			if (condFuseConfig != null && fuseTypeParameter.BaseId != condFuseConfig.Values.First())
			{
				return predefinedValues;
			}

			IFuseTypeInfo fuseTypeInfo = this.GetFuseTypeInfo(fuseTypeParameter);
			if (fuseTypeInfo == null)
			{
				return predefinedValues;
			}

			// The Value config must name exactly two parameter ids joined by And; these checks
			// also run only after the fuse type has resolved.
			if (valueFuseConfig.Values.Count() != 2)
			{
				throw new WrongFuseConfigValueCountException(2, valueFuseConfig.Values.Count());
			}

			if (valueFuseConfig.ValueAssociation != FuseConfigValueAssociation.And)
			{
				throw new WrongFuseConfigValueAssociationException(FuseConfigValueAssociation.And, valueFuseConfig.ValueAssociation);
			}

			// Order matters: the last id is the rated-current parameter and the first is the
			// disconnection-time parameter, so for Values [40, 41] container 41 supplies the
			// current and container 40 the time.
			Value ratedCurrentValue = this.localParameterValueContainers.FirstOrDefault(x => x.BaseId == valueFuseConfig.Values.Last())?.Value;
			Value disconnectionTimeValue = this.localParameterValueContainers.FirstOrDefault(x => x.BaseId == valueFuseConfig.Values.First())?.Value;

			if (ratedCurrentValue == null || disconnectionTimeValue == null)
			{
				return predefinedValues;
			}

			// Both numbers are parsed from the values' key text by NumberWithUnitValueData.From,
			// and only the parsed Value is compared below.
			NumberWithUnitValueData ratedCurrent = NumberWithUnitValueData.From(ratedCurrentValue.GetKey());
			NumberWithUnitValueData disconnectionTime = NumberWithUnitValueData.From(disconnectionTimeValue.GetKey());

			// Matching uses exact equality on both properties, and the first fuse in repository
			// order is taken.
			IFuseInfo fuseInfo = FuseConfigurator<TInfo>.DataDisplayInfos.FuseInfoList.Where(x => x.FuseType.Id == fuseTypeInfo.Id)
				.Where(x => x.RatedCurrent == ratedCurrent.Value && x.DisconnectionTime == disconnectionTime.Value)
				.FirstOrDefault();

			if (fuseInfo == null)
			{
				return predefinedValues;
			}

			// The entry text is the fuse's Value, then " - ", then the target's unit coded value.
			predefinedValues.Add(new CustomPredefinedValue(fuseInfo.Value + " - " + valueContainer.Info.Unit.CodedValue));

			return predefinedValues;
		}

		private async Task<List<Value>> CalculateValuePredefinedValuesAsync(FuseConfig tableFuseConfig, FuseConfig valueFuseConfig,
			FuseConfig condFuseConfig, FuseConfig multiplicatorFuseConfig, ValueContainer<TInfo> valueContainer)
		{
			if (tableFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.Table);
			}

			if (valueFuseConfig == null)
			{
				throw new MissingFuseConfigTypeException(FuseConfigType.Value);
			}

			List<Value> predefinedValues = new List<Value>();

			ValueContainer<IParameterInfo> fuseTypeParameter = this.GetFuseTypeParameter(tableFuseConfig);
			if (fuseTypeParameter == null)
			{
				return predefinedValues;
			}

			if (condFuseConfig != null && fuseTypeParameter.BaseId != condFuseConfig.Values.First())
			{
				return predefinedValues;
			}

			IFuseTypeInfo fuseTypeInfo = await this.GetFuseTypeInfoAsync(fuseTypeParameter);
			if (fuseTypeInfo == null)
			{
				return predefinedValues;
			}

			if (valueFuseConfig.Values.Count() != 2)
			{
				throw new WrongFuseConfigValueCountException(2, valueFuseConfig.Values.Count());
			}

			if (valueFuseConfig.ValueAssociation != FuseConfigValueAssociation.And)
			{
				throw new WrongFuseConfigValueAssociationException(FuseConfigValueAssociation.And, valueFuseConfig.ValueAssociation);
			}

			Value ratedCurrentValue = this.localParameterValueContainers.FirstOrDefault(x => x.BaseId == valueFuseConfig.Values.Last())?.Value;
			Value disconnectionTimeValue = this.localParameterValueContainers.FirstOrDefault(x => x.BaseId == valueFuseConfig.Values.First())?.Value;

			if (ratedCurrentValue == null || disconnectionTimeValue == null)
			{
				return predefinedValues;
			}

			// The key text is parsed with FromAsync here, where the synchronous path uses From.
			NumberWithUnitValueData ratedCurrent = await NumberWithUnitValueData.FromAsync(ratedCurrentValue.GetKey());
			NumberWithUnitValueData disconnectionTime = await NumberWithUnitValueData.FromAsync(disconnectionTimeValue.GetKey());

			IFuseInfo fuseInfo = (await FuseConfigurator<TInfo>.DataDisplayInfosAsync.GetFuseInfoListByFuseTypeId(fuseTypeInfo.Id)).Where(x =>
					x.RatedCurrent == ratedCurrent.Value && x.DisconnectionTime == disconnectionTime.Value)
				.FirstOrDefault();

			if (fuseInfo == null)
			{
				return predefinedValues;
			}

			// The unit is loaded through GetUnitAsync, where the synchronous path reads Info.Unit.
			IUnitInfo unitInfo = await valueContainer.Info.GetUnitAsync();
			predefinedValues.Add(new CustomPredefinedValue(fuseInfo.Value + " - " + unitInfo.CodedValue));

			return predefinedValues;
		}

		/// <summary>
		/// Picks one path per container: when a List config exists it wins even if a Value config
		/// is also present. With neither config the container is not touched. Either path replaces
		/// the predefined values with the computed list, which clears the old choices when that
		/// list is empty.
		/// </summary>
		private void ReplacePredefinedValues(ValueContainer<TInfo> valueContainer)
		{
			List<Value> predefinedValues = null;

			FuseConfig tableFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Table);
			FuseConfig listFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.List);
			FuseConfig valueFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Value);

			if (listFuseConfig != null)
			{
				IEnumerable<Value> values = this.CalculateListPredefinedValues(tableFuseConfig, listFuseConfig, valueContainer);
				valueContainer.ReplacePredefinedValues(values);
			}
			else if (valueFuseConfig != null)
			{
				FuseConfig condFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Cond);
				FuseConfig multiplicatorFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Multiplicator);

				predefinedValues = this.CalculateValuePredefinedValues(tableFuseConfig, valueFuseConfig, condFuseConfig,
					multiplicatorFuseConfig, valueContainer);
				valueContainer.ReplacePredefinedValues(predefinedValues);

				// Auto-selection happens only on the Value path, only when a Multiplicator config
				// exists, and only when the lookup produced exactly one entry.
				if (
					// !DISCLAIMER!
					// Ustawienie wartości wg domyślnej konfiguracji powinno być dostępne wyłącznie
					// w przypadku wartości predefiniowanych. Logika UO wymusza, aby użytkownik w trakcie
					// pracy z aplikacją musiał wybrać wartość predefiniowaną i dopiero po niej mógł
					// wprowadzić własną wartość (custom value). W innym przypadku zmiany konfiguracji
					// mogłyby prowadzić do wielu przypadków błędów pracy aplikacji i niespójności danych.
					 multiplicatorFuseConfig != null && predefinedValues != null && predefinedValues.Count == 1)
				{
					// The single computed entry becomes the container's current value, which the
					// List path never does.
					valueContainer.Value = predefinedValues.FirstOrDefault();
				}
			}
		}

		/// <summary>
		/// Same dispatch as ReplacePredefinedValues, with the async calculations and repository.
		/// </summary>
		private async Task ReplacePredefinedValuesAsync(ValueContainer<TInfo> valueContainer)
		{
			FuseConfig tableFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Table);
			FuseConfig listFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.List);
			FuseConfig valueFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Value);

			if (listFuseConfig != null)
			{
				IEnumerable<Value> values = await this.CalculateListPredefinedValuesAsync(tableFuseConfig, listFuseConfig, valueContainer);
				valueContainer.ReplacePredefinedValues(values);
			}
			else if (valueFuseConfig != null)
			{
				List<Value> predefinedValues = null;

				FuseConfig condFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Cond);
				FuseConfig multiplicatorFuseConfig = valueContainer.FuseConfigs.FirstOrDefault(x => x.Type == FuseConfigType.Multiplicator);

				predefinedValues = await this.CalculateValuePredefinedValuesAsync(tableFuseConfig, valueFuseConfig, condFuseConfig,
					multiplicatorFuseConfig, valueContainer);
				valueContainer.ReplacePredefinedValues(predefinedValues);

				if (
					// !DISCLAIMER!
					// Ustawienie wartości wg domyślnej konfiguracji powinno być dostępne wyłącznie
					// w przypadku wartości predefiniowanych. Logika UO wymusza, aby użytkownik w trakcie
					// pracy z aplikacją musiał wybrć wartość predefiniowaną i dopiero po niej mógł
					// wprowadzić własną wartość (custom value). W innym przypadku zmiany konfiguracji
					// mogłyby prowadzić do wielu przypadków błędów pracy aplikacji i niespójności danych.
					 multiplicatorFuseConfig != null && predefinedValues != null && predefinedValues.Count == 1)
				{
					// The value is set through SetValueAsync, where the synchronous path assigns
					// the Value property.
					await valueContainer.SetValueAsync(predefinedValues.FirstOrDefault());
				}
			}
		}
	}
}
