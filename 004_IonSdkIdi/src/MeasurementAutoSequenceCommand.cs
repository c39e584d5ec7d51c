/*
 * Converts a measurement auto-sequence command between its domain form, which owns a list of
 * tests, and the Ici data model, with matching synchronous and asynchronous paths. ToObject and
 * ToObjectAsync map the command's own properties through the IdiContext mapper and then convert
 * each test by its concrete type into the matching Ici test model. From and FromAsync go the other
 * way: they require a Region among the context arguments and replace the current tests with
 * converted ones. A second initializer interface sets or returns the test list directly as an
 * IList<ITest>.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <inheritdoc />
    public class MeasurementAutoSequenceCommand :
        AutoSequenceCommand,
        IObjectInitializer<IciMeasurementAutoSequenceCommand>,
        IObjectInitializer<IList<ITest>>
    {
        /// <summary>
        /// Backing list shared by the public read-only Tests view, GetTests and both initializer
        /// interfaces.
        /// </summary>
        private List<ITest> tests { get; }

        /// <summary>
        /// Tests used for this measurement
        /// </summary>
        public IEnumerable<ITest> Tests => this.tests;

        /// <summary>
        /// Hands out the list instance itself, so additions by internal callers show up in Tests
        /// and in later conversions.
        /// </summary>
        internal List<ITest> GetTests() => this.tests;

        internal MeasurementAutoSequenceCommand() : base()
        {
            // Starts empty so the From methods can Clear and Add without a null check.
            this.tests = new List<ITest>();
        }

        IciMeasurementAutoSequenceCommand IObjectInitializer<IciMeasurementAutoSequenceCommand>.ToObject()
        {
            // The mapper copies the command's own fields, and the tests are then appended to
            // model.Tests one by one below.
            var model = Map<IdiContext>.From(this).To<IciMeasurementAutoSequenceCommand>();

            foreach (var test in this.Tests)
            {
                // Order is kept, but a test of any type other than these three adds nothing, so
                // the model can hold fewer tests than Tests.
                switch (test)
                {
                    case SingleTest v:
                        model.Tests.Add(
                            v.ToObject<Ici.Data.Tests.IciSingleTest>());
                        break;
                    case PredefinedInspection v:
                        model.Tests.Add(
                            v.ToObject<Ici.Data.Tests.IciPredefinedInspection>());
                        break;
                    case CustomInspection v:
                        model.Tests.Add(
                            v.ToObject<Ici.Data.Tests.IciCustomInspection>());
                        break;
                }
            }

            return model;
        }

        /// <summary>
        /// Each conversion is awaited before the next starts, so tests are converted one at a time
        /// and keep their order.
        /// </summary>
        async Task<IciMeasurementAutoSequenceCommand> IObjectInitializer<IciMeasurementAutoSequenceCommand>.ToObjectAsync()
        {
            var model = Map<IdiContext>.From(this).To<IciMeasurementAutoSequenceCommand>();

            foreach (var test in this.Tests)
            {
                switch (test)
                {
                    case SingleTest v:
                        model.Tests.Add(
                            await v.ToObjectAsync<Ici.Data.Tests.IciSingleTest>());
                        break;
                    case PredefinedInspection v:
                        model.Tests.Add(
                            await v.ToObjectAsync<Ici.Data.Tests.IciPredefinedInspection>());
                        break;
                    case CustomInspection v:
                        model.Tests.Add(
                            await v.ToObjectAsync<Ici.Data.Tests.IciCustomInspection>());
                        break;
                }
            }

            return model;
        }

        object IObjectInitializer<IciMeasurementAutoSequenceCommand>.From(IciMeasurementAutoSequenceCommand source, params object[] context)
        {
            // OfType drops null and non-Region arguments, so this takes the first Region passed,
            // or null when none is present.
            var region = context.OfType<Region?>().FirstOrDefault();

            if (region == null)
            {
                // The check runs before Clear, so a missing region leaves the current tests
                // untouched, even when the source holds no predefined inspection.
                throw new ArgumentException("Unable to handle command: region is missing", nameof(context));
            }

            // Replaces rather than appends, so calling From twice keeps only the second source's
            // tests.
            this.tests.Clear();

            foreach (var test in source.Tests)
            {
                switch (test)
                {
                    case Ici.Data.Tests.IciSingleTest v:
                        this.tests.Add(
                            SingleTest.From(v, context));
                        break;
                    case Ici.Data.Tests.IciPredefinedInspection v:
                        // Only predefined inspections receive the region; every test kind still
                        // gets the full context.
                        this.tests.Add(
                            PredefinedInspection.From(v, region.Value, context));
                        break;
                    case Ici.Data.Tests.IciCustomInspection v:
                        var c = CustomInspection.From(v, context);
                        this.tests.Add(c);
                        break;
                }
            }

            // Returns this instance so the caller receives the initialized command as an object.
            return this;
        }

        async Task<object> IObjectInitializer<IciMeasurementAutoSequenceCommand>.FromAsync(IciMeasurementAutoSequenceCommand source, params object[] context)
        {
            var region = context.OfType<Region?>().FirstOrDefault();

            if (region == null)
            {
                throw new ArgumentException("Unable to handle command: region is missing", nameof(context));
            }

            this.tests.Clear();

            foreach (var test in source.Tests)
            {
                switch (test)
                {
                    case Ici.Data.Tests.IciSingleTest v:
                        this.tests.Add(
                            await SingleTest.FromAsync(v, context));
                        break;
                    case Ici.Data.Tests.IciPredefinedInspection v:
                        this.tests.Add(
                            await PredefinedInspection.FromAsync(v, region.Value, context));
                        break;
                    case Ici.Data.Tests.IciCustomInspection v:
                        this.tests.Add(
                            await CustomInspection.FromAsync(v, context));
                        break;
                }
            }

            return this;
        }

        object IObjectInitializer<IList<ITest>>.From(IList<ITest> source, params object[] context)
        {
            this.tests.Clear();
            // Copies the references into the owned list, so later changes to the source list
            // itself do not reach this command.
            this.tests.AddRange(source);
            return this;
        }

        Task<object> IObjectInitializer<IList<ITest>>.FromAsync(IList<ITest> source, params object[] context)
        {
            this.tests.Clear();
            this.tests.AddRange(source);
            // Completes synchronously; no work is deferred.
            return Task.FromResult<object>(this);
        }

        /// <summary>
        /// Returns the owned list rather than a copy, so changes through the result alter this
        /// command's tests.
        /// </summary>
        IList<ITest> IObjectInitializer<IList<ITest>>.ToObject() => this.tests;

        Task<IList<ITest>> IObjectInitializer<IList<ITest>>.ToObjectAsync() => Task.FromResult<IList<ITest>>(this.tests);
    }
}
