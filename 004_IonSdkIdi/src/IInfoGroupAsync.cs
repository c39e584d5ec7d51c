/*
 * Asynchronous lookup whose task yields info objects of type TInfo.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi;

internal interface IInfoGroupAsync
{
	Task<IEnumerable<TInfo>> GetListAsync<TInfo>();
}
