/*
 * Holds an autotest's type id, its measurement count and its status as plain integers.
 */
namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
	internal class EurotestXeAutotestObject
	{
		public int AutotestTypeId { get; set; }

		public int NumberOfMeasurementsInAutoTest { get; set; }

		public int AutotestStatus { get; set; }
	}
}
