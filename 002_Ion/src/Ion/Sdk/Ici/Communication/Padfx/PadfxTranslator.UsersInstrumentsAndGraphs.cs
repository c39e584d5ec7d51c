using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Keyword = global::XmlHelpers.FormatTags;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    /// <summary>
    /// Provides methods to map PADFx-Message Xml elements to ICI objects.
    /// </summary>
    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// Fills users of the project.
        /// </summary>
        /// <param name="databaseElement"> The PADFx-Message database element. </param>
        /// <param name="project"> The <see cref="IciProject"/> which will contains the users. </param>
        public static void FillUsers(XElement databaseElement, IciProject project)
        {
            XElement userTableElement = databaseElement.Element("UserTable");
            if (userTableElement == null)
            {
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            project.Users.AddRange
            (
                from itemElement in userTableElement.Descendants("UserItem")
                select new
                {
                    Element = itemElement,
                    User = new IciUser { Guid = (string)itemElement.Element(Keyword.Guid), Name = (string)itemElement.Element(Keyword.Name) }
                }
                into tuple
                where !string.IsNullOrEmpty(tuple.User.Guid)
                select tuple.User
            );
        }

        /// <summary>
        /// Fills data of the project.
        /// </summary>
        /// <param name="databaseElement"> The PADFx-Message database element. </param>
        /// <param name="project"> The <see cref="IciProject"/> which will contains the data. </param>
        public static void FillData(XElement databaseElement, IciProject project)
        {
            List<Tuple<IciStructureObject, string>> tupleList = new List<Tuple<IciStructureObject, string>>();
            XmlHelpers.GetChildElements(databaseElement, Keyword.ObjectTable, Keyword.ObjectItem, elements => tupleList.AddRange(elements.Select(ExtractStructureObject)));

            foreach (Tuple<IciStructureObject, string> tuple in tupleList)
            {
                IciStructureObject child = tuple.Item1;
                string parentGuid = tuple.Item2;

                if (string.IsNullOrEmpty(parentGuid) || parentGuid == ResourceTextDecoder.DecodeText("", 62028) || parentGuid == ResourceTextDecoder.DecodeText("", 61658))
                {
                    // No parent specified.
                    project.StructureObjects.Add(child);
                    continue;
                }

                // Search the referenced parent object.
                Tuple<IciStructureObject, string> referencedTuple = tupleList.FirstOrDefault(par => par.Item1.Guid == parentGuid);
                IciStructureObject referencedParent = referencedTuple?.Item1;
                if (referencedParent != null)
                {
                    child.Parent = referencedParent;
                    referencedParent.Children.Add(child);
                }
            }
        }

        /// <summary>
        /// Asynchronously fills data of the project.
        /// </summary>
        /// <param name="databaseElement"> The PADFx-Message database element. </param>
        /// <param name="project"> The <see cref="IciProject"/> which will contains the data. </param>
        /// <returns> Awaitable Task. </returns>
        public static async Task FillDataAsync(XElement databaseElement, IciProject project) => await Task.Run(() => FillData(databaseElement, project));

        /// <summary>
        /// Fills instruments performing a specified operation to each instrument.
        /// </summary>
        /// <param name="databaseElement"> The PADFx-Message database element. </param>
        /// <param name="project"> The <see cref="IciProject"/> which will contains the instruments. </param>
        public static void FillInstruments(XElement databaseElement, IciProject project)
        {
            XmlHelpers.GetChildElements(databaseElement, Keyword.InstrumentTable, Keyword.InstrumentItem, elements =>
            {
                foreach (XElement element in elements)
                {
                    project.Instruments.Add(ExtractInstrument(element));
                }
            });
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for a <see cref="IciInstrument"/> object.
        /// </summary>
        /// <param name="instrument"> The instrument. </param>
        /// <returns> An Xml <see cref="XElement" /> for the <see cref="IciInstrument"/>. </returns>
        public static XElement GenerateInstrument(IciInstrument instrument)
        {
            return new XElement(Keyword.InstrumentItem,
               string.IsNullOrEmpty(instrument.Guid) ? null : new XElement(Keyword.Guid, instrument.Guid),
               string.IsNullOrEmpty(instrument.HardwareVersion) ? null : new XElement(Keyword.HardwareVersion, instrument.HardwareVersion),
               string.IsNullOrEmpty(instrument.Name) ? null : new XElement(Keyword.Name, instrument.Name),
               string.IsNullOrEmpty(instrument.MiName) ? null : new XElement(Keyword.MIName, instrument.MiName),
               string.IsNullOrEmpty(instrument.SoftwareVersion) ? null : new XElement(Keyword.SoftwareVersion, instrument.SoftwareVersion),
               string.IsNullOrEmpty(instrument.UserData) ? null : new XElement(Keyword.UserData, instrument.UserData),
               string.IsNullOrEmpty(instrument.SerialNumber) ? null : new XElement(Keyword.SerialNumber, instrument.SerialNumber),
               new XElement(Keyword.CalibrationDate, instrument.CalibrationDate.ToString(Ion.Sdk.Utils.DateTimeFormat.LongDateTime, System.Globalization.CultureInfo.InvariantCulture)),
               string.IsNullOrEmpty(instrument.ProfileCode) ? null : new XElement(Keyword.ProfileCode, instrument.ProfileCode)
            );
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for a collection of <see cref="IciInstrument"/> objects.
        /// </summary>
        /// <param name="instruments"> The instruments. </param>
        /// <returns> An Xml <see cref="XElement" /> for the <see cref="IciInstrument"/> objects. </returns>
        public static XElement GenerateInstruments(IEnumerable<IciInstrument> instruments)
        {
            return new XElement(Keyword.InstrumentTable, instruments.Select(GenerateInstrument));
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for a collection of <see cref="IciUser"/> objects.
        /// </summary>
        /// <param name="project"> The project to get the users from. </param>
        /// <returns> An Xml <see cref="XElement" /> for the <see cref="IciUser"/> objects. </returns>
        public static XElement GenerateUsers(IciProject project)
        {
            if (project.Users.Count == 0)
            {
                return null;
            }

            return new XElement(Keyword.UserTable, project.Users.Select(item => new XElement(Keyword.UserItem,
                                new XElement(Keyword.Guid, item.Guid ?? string.Empty),
                                new XElement(Keyword.Name, item.Name ?? string.Empty)
                           )));
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for an <see cref="IciMeasurementGraphStreamPoint"/> object.
        /// </summary>
        /// <param name="measurementPoint"> The measurement point. </param>
        /// <returns> An Xml <see cref="XElement" /> for the measurement point. </returns>
        public static XElement GenerateMeasurementGraphStreamPoint(IciMeasurementGraphStreamPoint measurementPoint)
        {
            // The components of a point.
            XElement pointComponentsElement = new XElement(Keyword.PointElementComponents, string.Join(";", measurementPoint.Components.ToArray()));

            return pointComponentsElement;
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for an <see cref="IciMeasurementGraphStreamAxis"/> object.
        /// </summary>
        /// <param name="measurementAxis"> The measurement axis. </param>
        /// <returns> An Xml <see cref="XElement" /> for the measurement axis. </returns>
        public static XElement GenerateMeasurementGraphAxis(IciMeasurementGraphStreamAxis measurementAxis)
        {
            // Axis.
            XElement axisElement = new XElement(Keyword.AxisElement,
                new XAttribute(Keyword.AxisElementAxisId, measurementAxis.AxisId),
                string.IsNullOrEmpty(measurementAxis.Min) ? null : new XElement(Keyword.AxisElementMin, measurementAxis.Min),
                string.IsNullOrEmpty(measurementAxis.Max) ? null : new XElement(Keyword.AxisElementMax, measurementAxis.Max)
            );

            return axisElement;
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for an <see cref="IciMeasurementGraphStream"/> object.
        /// </summary>
        /// <param name="measurementStream"> The measurement graph stream. </param>
        /// <returns> An Xml <see cref="XElement" /> for the measurement graph stream. </returns>
        public static XElement GenerateMeasurementGraphStream(IciMeasurementGraphStream measurementStream)
        {
            // There are no points => Stream is not sent.
            if (!measurementStream.Points.Any())
            {
                return null;
            }

            // Stream.
            XElement streamElement = new XElement(Keyword.StreamElement,
                new XAttribute(Keyword.StreamElementStreamId, measurementStream.StreamId),
                measurementStream.Axes.Any() ? new XElement(Keyword.StreamElementAxisElements, measurementStream.Axes.Select(GenerateMeasurementGraphAxis)) : null,
                new XElement(Keyword.StreamElementPointElements, measurementStream.Points.Select(GenerateMeasurementGraphStreamPoint))
            );

            return streamElement;
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for an <see cref="IciMeasurementGraph"/> object.
        /// </summary>
        /// <param name="measurementGraph"> The measurement graph. </param>
        /// <returns> An Xml <see cref="XElement" /> for the <see cref="IciMeasurementGraph"/>. </returns>
        public static XElement GenerateMeasurementGraph(IciMeasurementGraph measurementGraph)
        {
            // Measurement graph.
            XElement graphElement = new XElement(Keyword.MeasurementGraph,
                new XElement(Keyword.MeasurementGraphElementGraphId, measurementGraph.GraphId),
                new XElement(Keyword.MeasurementGraphElementStreamElements, measurementGraph.Streams.Select(GenerateMeasurementGraphStream))
            );

            return graphElement;
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for an <see cref="IciMeasurementResult"/> object.
        /// </summary>
        /// <param name="measurementResult"> The measurement result. </param>
        /// <returns> An Xml <see cref="XElement" /> for the <see cref="IciMeasurementResult"/>. </returns>
        public static XElement GenerateMeasurementResult(IciMeasurementResult measurementResult)
        {
            // Measurement result element.
            XElement resultElement = new XElement(Keyword.ResultItem,
                new XAttribute(Keyword.ResultItemResultId, measurementResult.ResultId),
                new XElement(Keyword.ResultItemValue, measurementResult.Value),
                new XElement(Keyword.ResultItemStatus, ((int)measurementResult.Status).ToString())
            );

            return resultElement;
        }

        /// <summary>
        /// Generates an Xml <see cref="XElement" /> for an <see cref="IciMeasurementLimit"/> object.
        /// </summary>
        /// <param name="measurementLimit"> The measurement limit. </param>
        /// <returns> An Xml <see cref="XElement" /> for the <see cref="IciMeasurementLimit"/>. </returns>
        public static XElement GenerateMeasurementLimit(IciMeasurementLimit measurementLimit)
        {
            XElement limitElement = new XElement(Keyword.MeasurementLimitItem,
                new XAttribute(Keyword.MeasurementLimitItemLimitId, measurementLimit.LimitId),
                new XElement(Keyword.MeasurementLimitItemValue, measurementLimit.Value)
            );

            return limitElement;
        }
    }
}
