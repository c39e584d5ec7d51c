/*
 * Holds small support types for the translators: a loader for XML embedded in this assembly, an
 * index pair exposed under several alias names, and plain data classes that describe MI3102
 * autotests as measurements linked to translation ids. None of these types calls another; each
 * only carries data or loads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
	class InternalXmlLoader
	{
		internal static XElement LoadXmlFileFromInternalResources(string fileName)
		{
			var resources = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
			// Matches by name suffix: no match returns null, and more than one resource ending
			// with fileName makes SingleOrDefault throw InvalidOperationException.
			var resourceFile = resources.SingleOrDefault((x) => x.EndsWith(fileName));
			if (string.IsNullOrEmpty(resourceFile))
			{
				return null;
			}
			using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceFile))
			{
				if(stream == null)
				{
					return null;
				}
				XElement document = XElement.Load(stream);
				stream.Close();
				return document;
			}
		}
	}

	class PossitionIndexesDefinitions
	{
        /// <summary>
        /// Two backing values: IndexOffset starts at 0 and StatusIndex at 1. The aliases d, Start,
        /// position, Status and MeasurementIndex read and write IndexOffset; c, DataStart and
        /// DefinedIndex read and write StatusIndex.
        /// </summary>
        public int IndexOffset { get; set; }
        public int StatusIndex { get; set; } = 1;

        // The same two indexes under the other names the translators use.
        public int d { get => IndexOffset; set => IndexOffset = value; }
        public int c { get => StatusIndex; set => StatusIndex = value; }
        public int Start { get => IndexOffset; set => IndexOffset = value; }
        public int position { get => IndexOffset; set => IndexOffset = value; }
        public int Status { get => IndexOffset; set => IndexOffset = value; }
        public int DataStart { get => StatusIndex; set => StatusIndex = value; }
        public int MeasurementIndex { get => IndexOffset; set => IndexOffset = value; }
        public int DefinedIndex { get => StatusIndex; set => StatusIndex = value; }
    }

	class Mi3102AutotestDefinition
	{
        public string Name { get; set; }
		public int AutoTestNumber { get; set; }
		public int MeasurementId{ get; set; }
		public List<Mi3102AutotestMeasurementTranlatorInfo> MeasurementTranlatorInfos { get; set; } = new List<Mi3102AutotestMeasurementTranlatorInfo>();
    }
	class Mi3102AutotestMeasurementTranlatorInfo
	{
        public int MeasurementId { get; set; }
        public List<Mi3102AutotestMeasurementLinkInfo> MeasurementLinks{ get; set; } = new List<Mi3102AutotestMeasurementLinkInfo>();

	}
	class Mi3102AutotestMeasurementLinkInfo 
	{
        public TranslatingEntityType EntityType { get; set; }
        public RegionChildMask RegionDependency { get; set; } = null;
        /// <summary>
        /// An EqualId marks a link to one translation id; the three-argument constructor leaves
        /// EqualId null and sets FromId and ToId instead.
        /// </summary>
        public int? EqualId { get; set; }
        public int FromId { get; set; }
        public int ToId { get; set; }

		/// <summary>
		/// Leaves EqualId and RegionDependency null and both range ids at 0, for setting through
		/// properties.
		/// </summary>
		public Mi3102AutotestMeasurementLinkInfo()
		{

		}
		public Mi3102AutotestMeasurementLinkInfo(TranslatingEntityType entityType, int translationId)
		{
            this.EntityType = entityType;
            this.EqualId = translationId;
        }
		public Mi3102AutotestMeasurementLinkInfo(TranslatingEntityType entityType, int fromId, int toId)
		{
            this.EntityType = entityType;
            EqualId = null;
            this.FromId = fromId;
            this.ToId = toId;
        }
	}
}
