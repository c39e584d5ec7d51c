/*
 * Tests of the generic mapper. Map<TContext>.From(source).To(target) copies properties by name.
 * Type pairs are converted through converters registered in the context, and Map attributes can
 * rename, ignore, convert or redirect a member to a field. Extra objects passed to To reach the
 * converters as contexts. Enum values are matched by member name. Failures come back as
 * MappingException, which carries the field, the target type and the inner exception.
 */
using Ion.Sdk.Framework.Mapper;
using Xunit;

namespace Ion.Sdk.Tests.Ici
{
    public class MapperTests
    {
        internal enum Kind { Alpha, Beta }

        internal enum OtherKind { Beta, Gamma }

        internal sealed class Owner
        {
            public string Guid { get; set; }
        }

        internal sealed class Directory
        {
            public List<Owner> Owners { get; } = new List<Owner>();
        }

        /// <summary>Finds the owner in the Directory handed on by the caller, as the project model's converters do.</summary>
        internal sealed class StringToOwnerConverter : ValueConverter
        {
            public override object Convert(object value, Type targetType, params object[] contexts) =>
                contexts.OfType<Directory>().First().Owners.FirstOrDefault(a => a.Guid == (string)value);

            /// <summary>
            /// Going back only needs the owner itself, so no context objects are required.
            /// </summary>
            public override object ConvertBack(object value) => ((Owner)value).Guid;
        }

        internal sealed class TestContext : Context
        {
            public TestContext() => Add<string, Owner>(new StringToOwnerConverter());
        }

        internal sealed class Record
        {
            public string OwnerGuid { get; set; }
            public string Created { get; set; }
            public string Count { get; set; }
            public string Kind { get; set; }
        }

        internal sealed class Item
        {
            /// <summary>
            /// The setter is internal and Created's setter is private, so the mapper must be able
            /// to write through non-public setters.
            /// </summary>
            [Map(Source = "OwnerGuid")]
            public Owner Owner { get; internal set; }
            public DateTime Created { get; private set; }
            public int Count { get; set; }
            public Kind Kind { get; set; }
        }

        internal sealed class RecordBack
        {
            /// <summary>
            /// The attribute sits on the target side this time and names the source property Owner,
            /// so Owner is mapped to a string by ConvertBack.
            /// </summary>
            [Map(Source = "Owner")]
            public string OwnerGuid { get; set; }
            public string Created { get; set; }
            public string Count { get; set; }
            public string Kind { get; set; }
        }

        [Fact]
        public void MapsThroughTheContextsConvertersBothWaysWithTheCallersContextObjects()
        {
            var directory = new Directory();
            directory.Owners.Add(new Owner { Guid = "o1" });
            // Created, Count and Kind are all text. Kind is in lower case to show that enum names
            // are matched regardless of case.
            var record = new Record { OwnerGuid = "o1", Created = "05.03.2024 14:07:09", Count = "12", Kind = "beta" };

            // The directory given to To is what reaches the converter's contexts; Map<TestContext>
            // picks the converter set.
            var item = Map<TestContext>.From(record).To(new Item(), directory);
            var back = Map<TestContext>.From(item).To<RecordBack>();

            Assert.Same(directory.Owners[0], item.Owner);
            Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 9), item.Created);
            Assert.Equal(12, item.Count);
            Assert.Equal(Kind.Beta, item.Kind);
            // Every member is turned back into text. Created keeps the format it was read in, and
            // Kind comes back as the member name "Beta", not as the "beta" that was given.
            Assert.Equal(new[] { "o1", "05.03.2024 14:07:09", "12", "Beta" }, new[] { back.OwnerGuid, back.Created, back.Count, back.Kind });
        }

        internal sealed class PrefixConverter : ValueConverter
        {
            /// <summary>
            /// The prefixes show which direction ran: "to:" for Convert and "back:" for
            /// ConvertBack.
            /// </summary>
            public override object Convert(object value, Type targetType, params object[] contexts) => "to:" + value;

            public override object ConvertBack(object value) => "back:" + value;
        }

        internal sealed class Source
        {
            public string Name { get; set; } = "n";
            public string Other { get; set; } = "o";
            [Map(Ignore = true)]
            public string Hidden { get; set; } = "h";
            [Map(ValueConverter = typeof(PrefixConverter))]
            public string Converted { get; set; } = "c";
            public string Stored { get; set; } = "s";
        }

        internal sealed class Target
        {
            /// <summary>
            /// Ignore on the target side also leaves the target unset, even though the source has a
            /// Name.
            /// </summary>
            [Map(Ignore = true)]
            public string Name { get; set; }
            /// <summary>
            /// The value is taken from Other and run through Convert, so "o" becomes "to:o".
            /// </summary>
            [Map(Source = "Other", ValueConverter = typeof(PrefixConverter))]
            public string Renamed { get; set; }
            public string Hidden { get; set; }
            public string Converted { get; set; }
            /// <summary>
            /// The attribute sends the value for Stored into this field, so the throwing setter is
            /// never called and the getter returns "s".
            /// </summary>
            [Map(Property = "Stored")]
            private string stored;
            public string Stored { get => stored; set => throw new InvalidOperationException(); }
        }

        [Fact]
        public void HonoursIgnoreSourceConvertersBothWaysAndBackingFields()
        {
            var target = Map<Context>.From(new Source()).To<Target>();

            Assert.Null(target.Name);
            Assert.Null(target.Hidden);
            Assert.Equal("to:o", target.Renamed);
            Assert.Equal("back:c", target.Converted);
            Assert.Equal("s", target.Stored);
        }

        internal sealed class KindHolder
        {
            public OtherKind Kind { get; set; }
        }

        internal sealed class TextHolder
        {
            public string Kind { get; set; }
        }

        [Fact]
        public void ConvertsEnumsByMemberName()
        {
            // Beta goes from 1 in Kind to 0 in OtherKind, which confirms that the match is by name
            // and not by number.
            Assert.Equal(OtherKind.Beta, Map<Context>.From(new Item { Kind = Kind.Beta }).To<KindHolder>().Kind);
            Assert.Equal(Kind.Alpha, Map<Context>.From(new TextHolder { Kind = "ALPHA" }).To<Item>().Kind);

            // "Delta" is not a member name, so mapping fails, and FieldName names the property
            // that failed.
            var error = Assert.Throws<MappingException>(() => Map<Context>.From(new TextHolder { Kind = "Delta" }).To<Item>());
            Assert.Equal("Kind", error.FieldName);
            // Kind.Alpha has no member of that name in OtherKind, so mapping throws in this
            // direction too.
            Assert.Throws<MappingException>(() => Map<Context>.From(new Item { Kind = Kind.Alpha }).To<KindHolder>());
        }

        [Fact]
        public void FailingConversionsThrowMappingException()
        {
            // "twelve" cannot be parsed as an int. The exception names both the field and the
            // target type (the property is spelled TargeType).
            var unparsable = Assert.Throws<MappingException>(() => Map<Context>.From(new Record { Count = "twelve" }).To<Item>());
            Assert.Equal("Count", unparsable.FieldName);
            Assert.Equal(typeof(Item), unparsable.TargeType);

            // The base Context has no string-to-Owner converter, so this mapping fails on Owner.
            var noConverter = Assert.Throws<MappingException>(() => Map<Context>.From(new Record { OwnerGuid = "o1" }).To<Item>());
            Assert.Equal("Owner", noConverter.FieldName);

            // Here the converter exists but no Directory is passed, so the exception thrown by
            // First becomes the inner exception.
            var throwing = Assert.Throws<MappingException>(() => Map<TestContext>.From(new Record { OwnerGuid = "o1" }).To<Item>());
            Assert.IsType<InvalidOperationException>(throwing.InnerException);
        }
    }
}
