/*
 * Holds one parsed measurement record: operator, function, location, the raw text it came from,
 * dates, a GUID string and an optional autotest. Children lets records nest into a tree. The
 * constructor creates empty lists for the three collections, so they start non-null.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
	internal class EurotestXeObject
	{
		public string OperatorName { get; set; }

		public string EncodedFunctionName { get; set; }

		public string LocationName { get; set; }

		public string OriginalStringLine { get; set; }

		public string OriginalStringChunk { get; set; }

		public List<LevelIndexAndType> IndexLevelsAndTypes { get; set; }

		public EurotestXeAutotestObject Autotest { get; set; }

		public DateTime MeasurementDateTime { get; set; }

		public string MeasurementGuId { get; set; }

		public EurotestXeObject()
		{
			this.IndexLevelsAndTypes = new List<LevelIndexAndType>();
			this.Children = new List<EurotestXeObject>();
			this.MeasurementLines = new List<string[]>();
		}

		public DateTime ReTestDateTime { get; set; }

		public int Id { get; set; }

		public List<EurotestXeObject> Children { get; set; }

		public List<string[]> MeasurementLines { get; set; }
	}
}
