using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// Copies the properties of a source object onto the settable properties of a target object with the same
    /// name, converting values with the <see cref="MapAttribute"/> converters or the converters of
    /// <typeparamref name="TContext"/>.
    /// </summary>
    /// <typeparam name="TContext">Context holding the converters between types.</typeparam>
    internal static class Map<TContext>
        where TContext : Context, new()
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly TContext context = new TContext();

        private static readonly ConcurrentDictionary<Type, ValueConverter> attributeConverters = new ConcurrentDictionary<Type, ValueConverter>();

        /// <summary>
        /// Starts a mapping from <paramref name="from"/>.
        /// </summary>
        /// <param name="from">Object whose properties are read.</param>
        public static Mapping From(object from)
        {
            return new Mapping(from);
        }

        /// <summary>
        /// A mapping from one source object.
        /// </summary>
        internal sealed class Mapping
        {
            private readonly object source;

            internal Mapping(object source)
            {
                this.source = source ?? throw new ArgumentNullException(nameof(source));
            }

            /// <summary>
            /// Maps onto a new instance of <typeparamref name="T"/>, made with its parameterless constructor.
            /// </summary>
            public T To<T>()
            {
                T target;
                try
                {
                    target = (T)Activator.CreateInstance(typeof(T), true);
                }
                catch (Exception e)
                {
                    throw Failure(null, source.GetType(), typeof(T), e);
                }

                return To(target);
            }

            /// <summary>
            /// Maps onto <paramref name="target"/>; <paramref name="contexts"/> are handed on to the converters,
            /// followed by the target itself.
            /// </summary>
            public T To<T>(T target, params object[] contexts)
            {
                if (target == null)
                    throw new ArgumentNullException(nameof(target));

                var converterContexts = (contexts ?? new object[0]).Concat(new object[] { target }).ToArray();
                var sourceType = source.GetType();
                var targetType = target.GetType();
                var backingFields = BackingFields(targetType);

                foreach (var property in Properties(targetType))
                {
                    backingFields.TryGetValue(property.Name, out var field);
                    var targetAttribute = GetMapAttribute(property) ?? (field == null ? null : GetMapAttribute(field));
                    if (targetAttribute?.Ignore == true || (field == null && property.SetMethod == null))
                        continue;

                    var sourceProperty = FindProperty(sourceType, targetAttribute?.Source) ?? FindProperty(sourceType, property.Name);
                    if (sourceProperty == null)
                        continue;

                    var sourceAttribute = GetMapAttribute(sourceProperty);
                    if (sourceAttribute?.Ignore == true)
                        continue;

                    try
                    {
                        var value = sourceProperty.GetValue(source);
                        if (!TryConvert(value, sourceProperty.PropertyType, field?.FieldType ?? property.PropertyType, targetAttribute, sourceAttribute, converterContexts, out var result))
                            continue;

                        if (field != null)
                            field.SetValue(target, result);
                        else
                            property.SetValue(target, result);
                    }
                    catch (Exception e) when (!(e is MappingException mapping) || mapping.FieldName == null)
                    {
                        throw Failure(property.Name, sourceType, targetType, e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                    }
                }

                return target;
            }
        }

        /// <summary>
        /// Converts <paramref name="value"/> for a property of <paramref name="targetType"/>; false when nothing
        /// is to be stored (a null for a non-nullable value type).
        /// </summary>
        private static bool TryConvert(object value, Type declaredSourceType, Type targetType, MapAttribute targetAttribute, MapAttribute sourceAttribute, object[] contexts, out object result)
        {
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            var acceptsNull = !targetType.IsValueType || type != targetType;
            object converted;

            if (targetAttribute?.ValueConverter != null)
                converted = GetAttributeConverter(targetAttribute.ValueConverter).Convert(value, targetType, contexts);
            else if (sourceAttribute?.ValueBackConverter != null)
                converted = GetAttributeConverter(sourceAttribute.ValueBackConverter).Convert(value, targetType, contexts);
            else if (sourceAttribute?.ValueConverter != null && GetAttributeConverter(sourceAttribute.ValueConverter).SupportsTwoWayConversion)
                converted = GetAttributeConverter(sourceAttribute.ValueConverter).ConvertBack(value);
            else if (value == null || type.IsInstanceOfType(value))
                converted = value;
            else
            {
                converted = ConvertWithContext(value, declaredSourceType, targetType, type, contexts);
                if (converted == null && !acceptsNull)
                    throw new MappingException($"'{value}' gives no {targetType.Name} value.", null);
            }

            result = converted;
            if (converted == null)
                return acceptsNull;

            if (!type.IsInstanceOfType(converted))
                throw new MappingException($"A {converted.GetType().Name} value cannot be stored as {targetType.Name}.", null);

            return true;
        }

        /// <summary>
        /// Uses the context's converter from the value's type (or a base type) to the target type, enums
        /// registered under <see cref="Enum"/>; else the converter registered the other way round with
        /// <see cref="ValueConverter.ConvertBack"/>; else an enum is converted by member name.
        /// </summary>
        private static object ConvertWithContext(object value, Type declaredSourceType, Type targetType, Type type, object[] contexts)
        {
            var sourceTypes = new List<Type>();
            for (var t = value.GetType(); t != null; t = t.BaseType)
                sourceTypes.Add(t);
            if (!sourceTypes.Contains(declaredSourceType))
                sourceTypes.Add(declaredSourceType);

            foreach (var sourceType in sourceTypes)
            {
                var converter = context.GetConverter(sourceType, targetType)
                    ?? context.GetConverter(sourceType, type)
                    ?? (type.IsEnum ? context.GetConverter(sourceType, typeof(Enum)) : null);
                if (converter != null)
                    return converter.Convert(value, targetType, contexts);
            }

            foreach (var sourceType in sourceTypes)
            {
                var converter = context.GetConverter(targetType, sourceType) ?? context.GetConverter(type, sourceType);
                if (converter != null && converter.SupportsTwoWayConversion)
                    return converter.ConvertBack(value);
            }

            if (type.IsEnum && value is Enum)
                return Enum.Parse(type, value.ToString(), true);

            throw new MappingException($"No converter from {value.GetType().Name} to {targetType.Name}.", null);
        }

        private static ValueConverter GetAttributeConverter(Type converterType)
        {
            return attributeConverters.GetOrAdd(converterType, t => (ValueConverter)Activator.CreateInstance(t, true));
        }

        private static MapAttribute GetMapAttribute(MemberInfo member)
        {
            return (MapAttribute)Attribute.GetCustomAttribute(member, typeof(MapAttribute), true);
        }

        /// <summary>
        /// Instance properties of the type and its base types, the most derived one of each name.
        /// </summary>
        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            var names = new HashSet<string>();
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var property in t.GetProperties(Members))
                {
                    if (property.GetIndexParameters().Length == 0 && names.Add(property.Name))
                        yield return property;
                }
            }
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            if (name == null)
                return null;

            return Properties(type).FirstOrDefault(p => p.Name == name && p.GetMethod != null);
        }

        /// <summary>
        /// Fields marked with <see cref="MapAttribute.Property"/>, keyed by that property: the mapper stores the
        /// property's value in the field.
        /// </summary>
        private static Dictionary<string, FieldInfo> BackingFields(Type type)
        {
            var fields = new Dictionary<string, FieldInfo>();
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(Members))
                {
                    var property = GetMapAttribute(field)?.Property;
                    if (property != null && !fields.ContainsKey(property))
                        fields[property] = field;
                }
            }

            return fields;
        }

        private static MappingException Failure(string fieldName, Type sourceType, Type targetType, Exception inner)
        {
            return new MappingException($"Mapping {sourceType.Name} to {targetType.Name} failed at '{fieldName}': {inner.Message}", inner)
            {
                FieldName = fieldName,
                SourceType = sourceType,
                TargeType = targetType,
            };
        }
    }
}
