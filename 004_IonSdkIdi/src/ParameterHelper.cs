/*
 * Finds the child parameter that a predefined answer points to, and switches child parameters on
 * or off when an answer changes. GetChildParameter maps T to a child type, checks that the
 * answer's Info has that child type, and then looks up the child by BaseId.
 * HandlePossibleChildParameterVisibility calls it for the new and the previous value and sets
 * IsAvailable on what it finds.
 */
using Ion.Sdk.Ddr;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Idi
{
    internal static class ParameterHelper
    {
        /// <summary>
        /// Returns null when the answer has no Info, or when its child type is not the one for T;
        /// otherwise returns the first parameter whose BaseId equals the Info's ChildId, or null if
        /// none matches.
        /// </summary>
        public static T GetChildParameter<T>(PredefinedValue answer, IEnumerable<T> parameters)
            where T : ValueContainer<IParameterInfo>
        {
            if (typeof(T) == typeof(MeasurementParameter))
            {
                var childTypeId = ParameterChildType.MeasurementParameter;
                if (childTypeId == ParameterChildType.Null)
                    throw new ArgumentException(nameof(childTypeId));

                var predefinedValue = answer.Info;
                if (predefinedValue?.ChildTypeId != childTypeId) return null;

                return parameters.FirstOrDefault(c => c.BaseId == predefinedValue.ChildId);
            }

            // StructureObjectParameter children are matched against the DataBaseParameter child
            // type, not a type with the same name.
            if (typeof(T) == typeof(StructureObjectParameter))
            {
                var childTypeId = ParameterChildType.DataBaseParameter;
                if (childTypeId == ParameterChildType.Null)
                    throw new ArgumentException(nameof(childTypeId));

                var predefinedValue = answer.Info;
                if (predefinedValue?.ChildTypeId != childTypeId) return null;

                return parameters.FirstOrDefault(c => c.BaseId == predefinedValue.ChildId);
            }

            // Any T other than the two handled types is rejected.
            throw new ArgumentException(nameof(T));
        }

        /// <summary>
        /// Hides the child of value, then shows the child of lastRunValue; if both resolve to the
        /// same parameter, it ends up available, because the show step runs last.
        /// </summary>
        public static void HandlePossibleChildParameterVisibility<T>(Value lastRunValue, Value value, IEnumerable<T> parameters )
            where T : ValueContainer<IParameterInfo>
        {
            if (value is PredefinedValue valuePD &&
                GetChildParameter<T>(valuePD, parameters) is var hideChildParameter && hideChildParameter != null)
                hideChildParameter.IsAvailable = false;

            if (lastRunValue is PredefinedValue lastRunValuePD &&
                GetChildParameter<T>(lastRunValuePD, parameters) is var showChildParameter && showChildParameter != null)
                showChildParameter.IsAvailable = true;
        }
    }
}
