/*
 * Describes a named, sized resource whose bytes can be read synchronously or asynchronously.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Data.Projects
{
	internal interface IResource
	{
		string Name { get; }

		string RelativePath { get; }

		long Length { get; }

		byte[] Read();

		Task<byte[]> ReadAsync();
	}
}
